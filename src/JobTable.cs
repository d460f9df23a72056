/*
 * Loads job templates from the JobInfo asset into a dictionary keyed by id and serves them in
 * several ways. It looks jobs up by id, picks a random normal job the player qualifies for, picks
 * a random special job for the weekday, counts jobs per type, and turns rewards into currency
 * pairs. Random picks build a candidate list and pass it to Global.ArrRandom.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BaseClass;
using Tool;

/// <summary>
/// 任务数据管理类
/// </summary>
public class JobTable 
{
    //所有任务数据
    public Dictionary<string, JobData> Table = new Dictionary<string, JobData>();

    public JobTable()
    {
        // Null entries are skipped; a repeated Id makes Dictionary.Add throw.
        JobInfo data = Resources.Load<ScriptableObject>("ScripTableObject/JobInfo") as JobInfo;
        data.Data.ForEach(d =>
        {
            if (d != null)
            {
                this.Table.Add(d.Id, d);
            }
        });
    }

    /// <summary>
    /// 通过ID获取对应任务模板
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public JobData GetMission(string id)
    {
        JobData d;
        if (this.Table.TryGetValue(id, out d))
        {
            return d;
        }
        // A missing id is logged as a warning and yields null.
        LogTool.Warn("(GetMission) do not find job " + id);
        return null;
    }

    /// <summary>
    /// 随机获取普通任务
    /// </summary>
    /// <returns></returns>
    public JobData GetRNMission()
    {
        int level = Singleton<RoleDataManager>.Instance.CurLevel;
        List<JobData> dataList = new List<JobData>();
        foreach (KeyValuePair<string, JobData> item in this.Table)
        {
            JobData data =  item.Value;
            // A candidate must be unlocked by the player's current level and have Type 0 or 1. It
            // must not already be among NormalMissions, and no current mission may have a
            // QuestType matching, as text, the job's first Complete entry.
            if (level >= data.Level)
            {
                if(data.Type == 0 || data.Type == 1)
                {
                    bool excluded = false;
                    Singleton<MissionManager>.Instance.NormalMissions.ForEach(mission =>
                    {
                        if (mission != null)
                        {
                            if (mission.Id == data.Id || mission.QuestType.ToString() == data.Complete[0])
                            {
                                excluded = true;
                            }
                        }
                    });
                    if (!excluded)
                    {
                        dataList.Add(data);
                    }
                }
            }
        }

        return Global.ArrRandom(dataList);
    }

    /// <summary>
    /// 随机获取特殊任务
    /// </summary>
    /// <returns></returns>
    public JobData GetRSMission()
    {
        int index = 1;
        // Maps the weekday to a refresh group: Monday and Tuesday give 1, Wednesday and Thursday
        // give 3, and Friday to Sunday give 5.
        switch (Global.GetDayOfWeek())
        {
            case DayOfWeek.Monday:
            case DayOfWeek.Tuesday:
                index = 1;
                break;
            case DayOfWeek.Wednesday:
            case DayOfWeek.Thursday:
                index = 3;
                break;
            case DayOfWeek.Sunday:
            case DayOfWeek.Friday:
            case DayOfWeek.Saturday:
                index = 5;
                break;
            default:
                index = 1;
                break;
        }
        List<JobData> dataList = new List<JobData>();
        int type = -1;
        foreach (KeyValuePair<string, JobData> item in this.Table)
        {
            JobData data = item.Value;
            // type holds the type of the last job added. A job whose type equals the one just
            // added, in enumeration order, is skipped, but a job of that type coming after a
            // different one is still added.
            if(data != null && data.RefreshTime == index.ToString() && data.Type != type)
            {
                dataList.Add(data);
                type = data.Type;
            }
        }

        return Global.ArrRandom(dataList);
    }

    /// <summary>
    /// 获取特定任务类型的总数
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetSpecTotal(int type)
    {
        // Counts every job whose Type equals the argument; the result is 0 when none match.
        int totle = 0;
        foreach (KeyValuePair<string, JobData> item in this.Table)
        {
            if(item.Value.Type == type)
            {
                totle++;
            }
        }
        return totle;
    }
    /// <summary>
    /// 获取任务完成奖励
    /// </summary>
    /// <param name="id">任务ID</param>
    /// <returns></returns>
    public List<long[]> GetMissionReward(string id)
    {
        List<long[]> rewardList = new List<long[]>();
        JobData data;
        if (this.Table.TryGetValue(id, out data))
        {
            // The gold base is the car-level value for the player's current level, truncated to
            // int.
            int goldReward = (int)Singleton<TableManager>.Instance.PlayerCarTable.GetCarLevel10(Singleton<RoleDataManager>.Instance.CurLevel);
            data.Reward.ForEach(rewardStr => {
                // Each reward is "type:amount". Money becomes Gold at amount thousandths of the
                // base, so a base of 20000 and an amount of 500 give 10000. Truck becomes
                // Gasoline, and other types are dropped.
                int[] reward = ConvertUtils.GetTArrByString<int>(rewardStr, ':');
                if (reward[0] == (int)RewardType.Money)
                {
                    rewardList.Add(new long[] { (long)EnumConfig.CurrencyType.Gold, (long)(goldReward * (reward[1] / 1000f)) });
                }
                else if (reward[0] == (int)RewardType.Diamond)
                {
                    rewardList.Add(new long[] { (long)EnumConfig.CurrencyType.Diamond, reward[1] });
                }
                else if (reward[0] == (int)RewardType.Chip)
                {
                    rewardList.Add(new long[] { (long)EnumConfig.CurrencyType.Chip, reward[1] });
                }
                else if (reward[0] == (int)RewardType.Truck)
                {
                    rewardList.Add(new long[] { (long)EnumConfig.CurrencyType.Gasoline, reward[1] });
                }
            });
        }
        // An unknown id returns an empty list.
        return rewardList;
    }
}
