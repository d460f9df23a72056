/*
 * Keeps the player's missions: up to three normal missions and one current special mission, all
 * created from job table rows and persisted as JSON in local storage. The constructor loads the
 * saved missions, and Init tops up the normal list and replaces an expired special mission.
 * Gameplay code then feeds progress through the Collect and Max methods, queries finished
 * missions, and completes or rerolls them. Progress changes stay in memory until a method that
 * calls SaveMission runs. Timestamps are in milliseconds, as the *1000 conversions show.
 */
using System;
using System.Collections.Generic;
using BaseClass;
using LitJson;
using UnityEngine;
using XChange;
public class MissionManager : Singleton<MissionManager>
{
    // id 1
    // type 是类型练习 车辆练习 过关练习
    // 完成时间 0
    // 是否完成 false
    public List<NormalMission> NormalMissions { get; set; }

    /// <summary>
    /// Loaded as null when nothing is stored; the special-mission methods and GetCompleteMission
    /// with type 1 or 2 read it without a null check, so they need it set, which Init arranges when
    /// the table yields a row.
    /// </summary>
    public SpecialMission CurSpecialMission;
    /// <summary>
    /// Raised when a special mission is created and cleared by GuideManager.CheckIsGuide; while it
    /// is set, IsCreateMCar returns false.
    /// </summary>
    public bool IsNewSpecial;

    public MissionManager()
    {
        NormalMissions = new List<NormalMission>();
        // Replaces the empty list created on the line above with the stored list, or with a new
        // empty one.
        NormalMissions = LocalDataTool.GetSecretString("NormalMissions", new List<NormalMission>());

        CurSpecialMission = LocalDataTool.GetSecretString("CurSpecialMission", (SpecialMission) null);

        IsNewSpecial = false;
    }

    public void Init()
    {
        // One AddMission(0) per missing slot; a null table row leaves that slot unfilled.
        if (NormalMissions.Count < 3)
        {
            for (int i = NormalMissions.Count; i < 3; i++)
            {
                AddMission(0);
            }
        }

        long time = Global.GetTime();
        // A RefreshTime of 0, which SMissionRefreshTime returns for unhandled days, is always in
        // the past, so such a mission is replaced on the next Init.
        if (CurSpecialMission == null || time >= CurSpecialMission.RefreshTime)
        {
            AddMission(1);
        }
    }

    public void ClearOneGameData()
    {
        NormalMissions.ForEach(mission =>
        {
            // Type 0 progress that has not reached its target is reset, so such missions must be
            // finished within one game; nothing is saved here.
            if (mission.Type == 0 && mission.Pro < mission.Quest)
            {
                mission.Pro = 0;
            }
        });
    }

    public void AddMission(int type)
    {
        if (type == 0)
        {
            // Normal missions are capped at three; any type other than 0 is treated as special.
            if (NormalMissions.Count >= 3)
            {
                return;
            }

            JobData data = TableManager.Instance.JobTable.GetRNMission();
            if (data == null)
            {
                return;
            }
            else
            {
                NormalMissions.Add(CreateNMission(data));
            }
        }
        else
        {
            JobData data = TableManager.Instance.JobTable.GetRSMission();

            if (data == null)
            {
                return;
            }

            IsNewSpecial = true;
            CurSpecialMission = CreateSMission(data);
        }

        // Only reached when a mission was added; a null table row returns before saving.
        SaveMission();
    }

    public void CompleteNMission(string id)
    {
        for (int i = 0; i < NormalMissions.Count; i++)
        {
            if (NormalMissions[i].Id == id)
            {
                NormalMissions[i].IsCompleted = true;
                // Turns the stored table duration into an absolute expiry, treating it as seconds:
                // 3600 becomes now + 3,600,000.
                NormalMissions[i].RefreshTime = Global.GetTime() + NormalMissions[i].RefreshTime * 1000;
                if (!GuideManager.Instance.IsGuided(GuideId.MissionComplete))
                {
                    GuideManager.Instance.SetGuideState(GuideId.MissionComplete, true);
                }

                TrackEvent.Event("NormalMissionComplete");
            }
        }

        SaveMission();
    }

    public void CompleteSMission()
    {
        string nextId = CurSpecialMission.NextMissionId;
        int proNum = CurSpecialMission.TotalPro;
        
        TrackEvent.Event("SpecialMissionComplete");
        // At the last slot the same mission id repeats instead of advancing. With TotalNum 5,
        // TotalPro 3 moves to NextMissionId with TotalPro 4, while TotalPro 4 repeats the current
        // id and the clamp keeps it at 4.
        if (CurSpecialMission.TotalPro >= CurSpecialMission.TotalNum - 1)
        {
            nextId = CurSpecialMission.Id;
        }
        
        // GetMission(nextId) must return a row, since CreateSMission reads its fields.
        CurSpecialMission = CreateSMission(TableManager.Instance.JobTable.GetMission(nextId));
        CurSpecialMission.TotalPro = proNum + 1;
        CurSpecialMission.TotalPro = Mathf.Clamp(CurSpecialMission.TotalPro, 0, CurSpecialMission.TotalNum - 1);

        SaveMission();
    }

    // 渠道中刷新时调用
    public SpecialMission RefreshSMission()
    {
        // Flags the outgoing mission before swapping in a random one; nothing is saved here.
        CurSpecialMission.IsCompleteAll = true;
        CurSpecialMission = CreateSMission(TableManager.Instance.JobTable.GetRSMission());

        return CurSpecialMission;
    }

    public NormalMission RefreshNMission(string id)
    {
        // If id is not found, index stays 0 and the first mission is returned unchanged. So is
        // the mission when the table has no other to offer.
        int index = 0;
        for (int i = 0; i < NormalMissions.Count; i++)
        {
            NormalMission missionData = NormalMissions[i];
            if (missionData.Id == id)
            {
                index = i;
                JobData data = TableManager.Instance.JobTable.GetRNMission();
                if (data != null)
                {
                    NormalMissions[i] = CreateNMission(data);
                }
                break;
            }
        }

        // Saves even when no mission was replaced.
        SaveMission();
        return NormalMissions[index];
    }


    // 获取特殊任务的刷新时间戳
    public long SMissionRefreshTime(int missionDay)
    {
        // Each day adds 24*60*60*1000 ms to the start of today.
        int nowDay = (int) Global.GetDayOfWeek();
        long time = 0;
        // Day 1 expires on day 3 and day 3 on day 5, e.g. missionDay 1 on nowDay 1 gives today
        // plus 2 days.
        if (missionDay == 1 || missionDay == 3)
        {
            time = Global.GetTodayTime() + (missionDay - nowDay + 2) * 24 * 60 * 60 * 1000;
        }
        else if (missionDay == 5 && nowDay == 0)
        {
            time = Global.GetTomorrowTime();
        }
        else if (missionDay == 5)
        {
            if (nowDay == 5 || nowDay == 6)
            {
                time = Global.GetTodayTime() + (missionDay - nowDay + 3) * 24 * 60 * 60 * 1000;
            }
        }

        return time;
    }

    // 刷新工坊特殊任务车辆
    public bool IsCreateMCar()
    {
        if (CurSpecialMission == null)
        {
            return false;
        }
        else
        {
            // A special mission car is only wanted while the special mission is unfinished,
            // IsNewSpecial is clear and the player is level 3 or above.
            return CurSpecialMission.Pro < CurSpecialMission.Quest && !IsNewSpecial &&
                   RoleDataManager.Instance.CurLevel >= 3;
        }
    }

    // 用于查找已完成任务
    // type: 0 - 查找普通任务 1 - 查找特殊任务 2 - 都查找
    public string GetCompleteMission(int type)
    {
        // Later matches overwrite id, so the last matching normal mission wins, and with type 2 a
        // finished special mission overrides any normal one; an empty string means none.
        string id = string.Empty;
        if (type != 1)
        {
            NormalMissions.ForEach(mission =>
            {
                if (mission.IsCompleted == false && mission.Pro >= mission.Quest)
                {
                    id = mission.Id;
                }
            });
        }

        if (type != 0)
        {
            if (CurSpecialMission.IsCompleteAll == false && CurSpecialMission.Pro >= CurSpecialMission.Quest)
            {
                id = CurSpecialMission.Id;
            }
        }

        return id;
    }

    public bool CheckMissionComplete(string id)
    {
        if (CurSpecialMission.Id == id && CurSpecialMission.Pro >= CurSpecialMission.Quest &&
            CurSpecialMission.IsCompleteAll == false)
        {
            return true;
        }

        bool isComplete = false;
        NormalMissions.ForEach(mission =>
        {
            if (mission.Id == id && mission.Pro >= mission.Quest && mission.IsCompleted == false)
            {
                isComplete = true;
            }
        });

        return isComplete;
    }

    public int GetNorMisIndex(string id)
    {
        for (int i = 0; i < NormalMissions.Count; i++)
        {
            NormalMission mission = NormalMissions[i];
            if (mission.Id == id)
            {
                return i;
            }
        }

        return -1;
    }

    // 收集类任务进度
    public void CollectMissionNum(int type, int num = 1)
    {
        NormalMissions.ForEach(mission =>
        {
            // Adds to every normal mission of that quest type, completed ones included, with no
            // cap: Quest 10 and Pro 9 plus num 3 gives 12.
            if (mission.QuestType == type)
            {
                mission.Pro += num;
            }
        });
    }


    public void MaxMissionNum(int type, int value)
    {
        NormalMissions.ForEach(mission =>
        {
            // Record-style progress: Pro jumps to value only once value reaches Quest, so with
            // Quest 100 a value of 80 is ignored and 120 is stored.
            if (mission.QuestType == type && value >= mission.Quest)
            {
                mission.Pro = value;
            }
        });
    }

    public void CollectSpecialMission(string id, int num = 1)
    {
        if (CurSpecialMission.CollectPropId == id)
        {
            CurSpecialMission.Pro += num;
        }
    }


    public void SaveMission()
    {
        LocalDataTool.SetSecretString("NormalMissions", JsonMapper.ToJson(NormalMissions));
        // A null special mission is not written, so the stored one keeps its last value.
        if (CurSpecialMission != null)
        {
            LocalDataTool.SetSecretString("CurSpecialMission", JsonMapper.ToJson(CurSpecialMission));
        }
    }


    private NormalMission CreateNMission(JobData data)
    {
        // Complete holds the quest type, then the target; RefreshTime keeps the raw table number
        // until CompleteNMission converts it.
        return new NormalMission()
        {
            Id = data.Id,
            NameId = data.Name,
            DecId = data.Des1,
            Pro = 0,
            QuestType = int.Parse(data.Complete[0]),
            Quest = int.Parse(data.Complete[1]),
            IsCompleted = false,
            Type = data.Type,
            RefreshTime = int.Parse(data.RefreshTime),
        };
    }

    private SpecialMission CreateSMission(JobData data)
    {
        // Here Complete[1] is the prop to collect and Complete[2] the target; RefreshTime becomes
        // an absolute timestamp derived from the row's day number.
        return new SpecialMission()
        {
            Id = data.Id,
            NameId = data.Name,
            DecId = data.Des1,
            Pro = 0,
            Quest = int.Parse(data.Complete[2]),
            CollectPropId = data.Complete[1],
            Type = data.Type,
            TotalNum = TableManager.Instance.JobTable.GetSpecTotal(data.Type),
            TotalPro = 0,
            RefreshTime = SMissionRefreshTime(int.Parse(data.RefreshTime)),
            IsCompleteAll = false,
            NextMissionId = data.NextJob
        };
    }
}
