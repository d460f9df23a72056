// Missions and chests: claiming what a run reached, a chest won and opened; MissionManager's
// rules and the chest rolls kept by RoleDataManager.
using System.Text.RegularExpressions;
using BaseClass;
using Xunit;

public class MissionTests
{
    private readonly MissionManager _missions = MissionManager.Instance;
    private readonly JobTable _jobs;

    public MissionTests()
    {
        Fixture.FreshSave();
        Fixture.GameData();
        GuideManager.Instance.Init();
        _jobs = TableManager.Instance.JobTable;
        NewMissions(); // a new player's
    }

    [Fact]
    public void MissionsReachedInARunAreClaimedIntoTheBalancesAndTheRedDotGoes()
    {
        string prefs = HostRun.NewPrefsDir();
        string run = HostRun.Run("wait 5; click LogonPanel startBtn; wait 3; touch down; touch move 190; wait 70; " +
            "click ClearingPanel OnClick; wait 5; click CompletePanel CompletedWindow/OkBtn; wait 3; show", prefs);
        Assert.Contains("[analytics] FinishLevel 1", run);
        Assert.Contains("JRedImg image", HostRun.Last(run, "LogonPanel"));

        // One claim a start: the panel takes no second tap within half a second of real time.
        string claim = "wait 5; show; click LogonPanel JBtn; wait 2; click JopPanel ItemsList/1/CompleteBtn; wait 0.5; show; wait 3; " +
            "click JopPanel OKBtn; wait 1; show";
        string first = HostRun.Run(claim, prefs);
        string second = HostRun.Run(claim, prefs);
        Assert.Equal(2, (first + second).Split("Event NormalMissionComplete").Length - 1);

        string before = first.Substring(0, first.IndexOf("[JopPanel]"));
        string after = HostRun.Last(second, "LogonPanel");
        Dictionary<string, long> got = Acquired(first);
        foreach (KeyValuePair<string, long> pair in Acquired(second))
        {
            got[pair.Key] = got.GetValueOrDefault(pair.Key) + pair.Value;
        }
        Assert.True(got.Count > 0);
        Assert.Equal(Shown(before, "CPText") + got.GetValueOrDefault("Money1"), Shown(after, "CPText"));
        Assert.Equal(Shown(before, "ZSText") + got.GetValueOrDefault("Diamond1"), Shown(after, "ZSText"));
        // Both claimed rows now count down to their refresh, and nothing is left to claim.
        Assert.Equal(2, Regex.Matches(HostRun.Last(second, "JopPanel"), @"TimeDataText text ""59m \d+s""").Count);
        Assert.DoesNotContain("JRedImg", after);

        // A special mission reached: a second tap before its window refreshes claims nothing, and
        // a tap on a row not reached leaves it as it was.
        _missions.CurSpecialMission.Pro = _missions.CurSpecialMission.Quest;
        _missions.SaveMission();
        LocalDataTool.SaveData();
        string special = HostRun.Run("wait 5; click LogonPanel JBtn; wait 2; sleep 3; click JopPanel ItemsList/1; sleep 0.6; "
            + "click JopPanel ItemsList/0; wait 1; sleep 0.6; click JopPanel ItemsList/0; wait 3; show",
            Environment.GetEnvironmentVariable("PLAYERPREFS_DIR"));
        Assert.Single(Regex.Matches(special, "Event SpecialMissionComplete"));
        Assert.DoesNotContain("TaskHui", special);
    }

    [Fact]
    public void ChestWonAtLevelFiveOpensOnceThroughTheAdAndStaysGone()
    {
        // A player at level 5, saved by the game's own code: gems for the revives, missions as a
        // start makes them, and the missions guide seen (it would come before the chest).
        string prefs = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
        RoleDataManager.Instance.CurLevel = 5;
        RoleDataManager.Instance.Diamond = 200;
        UnityEngine.Random.InitState(1);
        NewMissions();
        GuideManager.Instance.SetGuideState(GuideId.MissionComplete, true);
        LocalDataTool.SaveData();

        // The start opens the menu alone (the rating comes as level 4 ends); the car breaks down
        // now and then on the way and is revived for gems (a tap with no revive offered does nothing).
        string revives = string.Concat(Enumerable.Repeat("; wait 2; click ResurgencePanel ResurgenceBtn", 90));
        string run = HostRun.Run("wait 5; click LogonPanel startBtn; wait 1; touch down" + revives +
            "; click ClearingPanel OnClick; wait 5; click CompletePanel CompletedWindow/OkBtn; wait 3; show; " +
            "click LogonPanel ChestList/0; wait 1; show; click PreviewPanel PreviewWindow/OpenBtn; wait 0.5; show; wait 3; show", prefs);
        Assert.Contains("[analytics] FinishLevel 5", run);
        Assert.DoesNotContain("[RatePanel]", run);
        string before = run.Substring(0, run.IndexOf("[PreviewPanel]"));
        Assert.Contains("LevelText text \"Level 6\"", before);
        Assert.Contains("ChestList/0 button \"x1\"", before);
        Assert.Matches(@"ChestList/0/icon loader Giftbox_\d+", before);
        Assert.Single(Regex.Matches(run, @"\[ads\] rewarded ad watched"));

        // What came in is what the chest rolled within the ranges the preview showed.
        Dictionary<string, long> got = Acquired(run);
        Assert.NotEmpty(got);
        MatchCollection ranges = Regex.Matches(HostRun.Last(run, "PreviewPanel"), @"RDList/(\d+)/Icon loader (\w+)\s+PreviewWindow/RDList/\1/ValueText text ""([\d,]+)-([\d,]+)""");
        Assert.Equal(ranges.Select(m => m.Groups[2].Value).Order(), got.Keys.Order());
        foreach (Match range in ranges)
        {
            Assert.InRange(got[range.Groups[2].Value], long.Parse(range.Groups[3].Value.Replace(",", "")), long.Parse(range.Groups[4].Value.Replace(",", "")));
        }
        string after = HostRun.Last(run, "LogonPanel");
        Assert.Equal(Shown(before, "CPText") + got.GetValueOrDefault("Money1"), Shown(after, "CPText"));
        Assert.Equal(Shown(before, "ZSText") + got.GetValueOrDefault("Diamond1"), Shown(after, "ZSText"));
        Assert.DoesNotContain("ChestList/0", after);

        string restarted = HostRun.Run("wait 5; show", prefs);
        Assert.DoesNotContain("ChestList/0", restarted);
        Assert.Equal(Shown(after, "CPText"), Shown(restarted, "CPText"));
    }

    [Fact]
    public void ProgressCountsItsOwnKindAndOneRunGoalsResetWhenShort()
    {
        NormalMission distance = Mission("400000"); // type 0: 150 m in one run
        NormalMission kills = Mission("400001");    // type 0: 20 cars in one run
        NormalMission coins = Mission("400004");    // type 1: 200 coins in all
        _missions.NormalMissions = new List<NormalMission> { distance, kills, coins };

        _missions.CollectMissionNum(2, 5);
        _missions.CollectMissionNum(6, 150);
        _missions.MaxMissionNum(1, 149);
        Assert.Equal((0, 5, 150), (distance.Pro, kills.Pro, coins.Pro));
        _missions.MaxMissionNum(1, 180);
        Assert.Equal(180, distance.Pro);

        SpecialMission special = _missions.CurSpecialMission;
        _missions.CollectSpecialMission("303000", 2);
        _missions.CollectSpecialMission(special.CollectPropId, 2);
        Assert.Equal(2, special.Pro);

        // The end of a run: one-run goals not reached start again, the rest keep their progress.
        _missions.ClearOneGameData();
        Assert.Equal((180, 0, 150), (distance.Pro, kills.Pro, coins.Pro));
        Assert.Equal("400000", _missions.GetCompleteMission(2));
        Assert.False(_missions.CheckMissionComplete("400004"));
    }

    [Fact]
    public void ClaimingEndsTheMissionUntilItsRefreshTimeAndTheSpecialChainAdvances()
    {
        NormalMission distance = Mission("400000");
        _missions.NormalMissions = new List<NormalMission> { distance };
        distance.Pro = 150;
        Assert.True(_missions.CheckMissionComplete("400000"));

        long now = Global.GetTime();
        _missions.CompleteNMission("400000");
        Assert.True(distance.IsCompleted);
        Assert.InRange(distance.RefreshTime, now + 3600 * 1000, now + 3600 * 1000 + 5000);
        Assert.False(_missions.CheckMissionComplete("400000"));
        Assert.Equal(string.Empty, _missions.GetCompleteMission(2));
        Assert.True(GuideManager.Instance.IsGuided(GuideId.MissionComplete));

        // A chain of three: each claim moves to the next one, the last one repeats.
        SpecialMission first = _missions.CurSpecialMission;
        Assert.Equal(3, first.TotalNum);
        first.Pro = first.Quest;
        Assert.Equal(first.Id, _missions.GetCompleteMission(2));
        _missions.CompleteSMission();
        SpecialMission second = _missions.CurSpecialMission;
        Assert.Equal((first.NextMissionId, 1, 0), (second.Id, second.TotalPro, second.Pro));
        Assert.Equal(int.Parse(_jobs.GetMission(second.Id).Complete[2]), second.Quest);
        _missions.CompleteSMission();
        string last = _missions.CurSpecialMission.Id;
        Assert.Equal(second.NextMissionId, last);
        _missions.CompleteSMission();
        Assert.Equal((last, 2), (_missions.CurSpecialMission.Id, _missions.CurSpecialMission.TotalPro));
    }

    [Fact]
    public void RefreshOffersAMissionOfAnotherKindAndInitRenewsWhatIsDue()
    {
        List<string> kinds = _missions.NormalMissions.Select(m => m.QuestType.ToString()).ToList();
        string old = _missions.NormalMissions[1].Id;
        NormalMission fresh = _missions.RefreshNMission(old);
        Assert.Same(fresh, _missions.NormalMissions[1]);
        Assert.DoesNotContain(fresh.QuestType.ToString(), kinds);
        Assert.Equal((0, false), (fresh.Pro, fresh.IsCompleted));
        // A new mission's RefreshTime is still the table's duration in seconds.
        Assert.Equal(long.Parse(_jobs.GetMission(fresh.Id).RefreshTime), fresh.RefreshTime);
        // Only missions up to the player's level are offered: at level 1 none of level 4 or 5.
        Assert.All(_missions.NormalMissions, m => Assert.True(_jobs.GetMission(m.Id).Level <= 1));

        // Init tops the list up to three and keeps a special mission until its time has come.
        _missions.NormalMissions.RemoveAt(0);
        SpecialMission special = _missions.CurSpecialMission;
        special.Pro = 4;
        _missions.Init();
        Assert.Equal(3, _missions.NormalMissions.Count);
        Assert.Same(special, _missions.CurSpecialMission);
        special.RefreshTime = Global.GetTime() - 1;
        _missions.Init();
        Assert.NotSame(special, _missions.CurSpecialMission);
        Assert.Equal(0, _missions.CurSpecialMission.Pro);
        Assert.True(_missions.CurSpecialMission.RefreshTime > Global.GetTime());
        Assert.True(_missions.IsNewSpecial);

        // With no other mission in the table, a refresh keeps the one it has.
        NormalMission kept = _missions.NormalMissions[0];
        _jobs.Table = _missions.NormalMissions.ToDictionary(m => m.Id, m => _jobs.GetMission(m.Id));
        Assert.Same(kept, _missions.RefreshNMission(kept.Id));
    }

    [Fact]
    public void SavedMissionsLoadAsTheyWereAndRunProgressOnlyWhenSaved()
    {
        _missions.NormalMissions[0].Pro = 3;
        _missions.CompleteNMission(_missions.NormalMissions[0].Id); // saves
        _missions.CurSpecialMission.Pro = 6;
        _missions.CollectMissionNum(_missions.NormalMissions[2].QuestType, 7);

        // Progress of a run is written when the run ends (ClearingPanel saves).
        MissionManager unsaved = new MissionManager();
        Assert.Equal(0, unsaved.NormalMissions[2].Pro);

        _missions.SaveMission();
        MissionManager loaded = new MissionManager();
        Assert.Equal(Fields(_missions.NormalMissions), Fields(loaded.NormalMissions));
        SpecialMission a = _missions.CurSpecialMission;
        SpecialMission b = loaded.CurSpecialMission;
        Assert.Equal((a.Id, a.Pro, a.Quest, a.TotalPro, a.TotalNum, a.RefreshTime, a.NextMissionId, a.CollectPropId),
            (b.Id, b.Pro, b.Quest, b.TotalPro, b.TotalNum, b.RefreshTime, b.NextMissionId, b.CollectPropId));
    }

    [Fact]
    public void ChestsWonAreRolledWithinTheirRangesAndKeptByType()
    {
        RoleDataManager role = RoleDataManager.Instance;
        ChestTable chests = TableManager.Instance.chestTable;
        role.CurLevel = 6; // a chest won by finishing level 5
        UnityEngine.Random.InitState(3);
        foreach (GiftBoxData box in chests.Table.Values)
        {
            List<long[]> min = chests.GetChestMinData(box.Id);
            List<long[]> max = chests.GetChestMaxData(box.Id);
            for (int n = 0; n < 50; n++)
            {
                role.AddChestData(box.Id);
            }
            List<ChestData> held = role.GetChestData(box.Type);
            Assert.Equal(50, held.Count);
            foreach (ChestData chest in held)
            {
                Assert.Equal((box.Id, box.Name), (chest.ID, chest.NameID));
                for (int i = 0; i < min.Count; i++)
                {
                    string id = min[i][0].ToString();
                    Assert.Equal(new List<long> { min[i][1], max[i][1] }, chest.RewardRangeDic[id]);
                    Assert.InRange(chest.ChestDataDic[id], min[i][1], max[i][1]);
                    Assert.Equal(new[] { min[i][0], chest.ChestDataDic[id] }, chest.rewardList[i]);
                }
            }
            // Fifty rolls reach more than one amount.
            Assert.True(held.Select(c => c.rewardList[0][1]).Distinct().Count() > 1);
        }
    }

    // The missions as the first start makes them, for the player's level.
    private void NewMissions()
    {
        _missions.NormalMissions = new List<NormalMission>();
        _missions.CurSpecialMission = null;
        _missions.Init();
    }

    private NormalMission Mission(string id)
    {
        JobData data = _jobs.GetMission(id);
        return new NormalMission
        {
            Id = id, NameId = data.Name, DecId = data.Des1, Type = data.Type,
            QuestType = int.Parse(data.Complete[0]), Quest = int.Parse(data.Complete[1]),
            RefreshTime = long.Parse(data.RefreshTime),
        };
    }

    /// <summary>
    /// The first number a named text shows ("1,342" → 1342; "7/5" → 7).
    /// </summary>
    private static long Shown(string screen, string name)
    {
        return long.Parse(Regex.Match(screen, name + @" text ""([\d,]+)").Groups[1].Value.Replace(",", ""));
    }

    /// <summary>
    /// What AcquirePanel showed coming in, by icon.
    /// </summary>
    private static Dictionary<string, long> Acquired(string output)
    {
        Dictionary<string, long> got = new Dictionary<string, long>();
        foreach (Match m in Regex.Matches(output, @"ShowItemList/(\d+)/Icon loader (\w+)\s+ShowItemList/\1/NumValue text ""([\d,]+)"""))
        {
            got[m.Groups[2].Value] = long.Parse(m.Groups[3].Value.Replace(",", ""));
        }
        return got;
    }

    private static List<string> Fields(List<NormalMission> missions)
    {
        return missions.Select(m => $"{m.Id} {m.Type} {m.QuestType} {m.Pro}/{m.Quest} {m.IsCompleted} {m.RefreshTime}").ToList();
    }
}
