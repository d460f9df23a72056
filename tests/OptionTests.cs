// Options, sign-in and rating, the tutorial guides and fuel: through the host, and GuideManager's
// start conditions in-process.
using System.Text.RegularExpressions;
using BaseClass;

/// <summary>
/// Each host test gives its runs a new PlayerPrefs folder of their own and passes it to every later
/// HostRun.Run, so a second run loads what the first one saved.
/// </summary>
public class OptionTests
{
    [Fact]
    public void MuteAndLanguageAreKeptAcrossARestart()
    {
        string prefs = HostRun.NewPrefsDir();
        // SoundsBtn is tapped once, turning sound off, and LastOneBtn steps the language back by
        // one.
        string first = HostRun.Run("wait 3; click TopPanel OptionBth; wait 1; click OptionPanel OptionWindow/SoundsBtn; "
            + "click OptionPanel OptionWindow/LastOneBtn; wait 1; show", prefs);
        // English is the last of three languages: one step back is traditional Chinese, and the
        // open menu's level text and labels follow at once.
        Assert.Contains("LevelText text \"第1關\"", first);
        Assert.Contains("startBtn button \"開始\"", first);

        string second = HostRun.Run("wait 3; click TopPanel OptionBth; wait 1; show", prefs);
        Assert.Contains("LevelText text \"第1關\"", second);
        // The newline right after the label means SoundsBtn is printed without " selected", so the
        // sound-off tap outlived the restart while MusicBtn kept its selected state.
        Assert.Contains("OptionWindow/SoundsBtn button \"音效\"\n", second);
        Assert.Contains("OptionWindow/MusicBtn button \"音樂\" selected", second);
    }

    [Fact]
    public void SignInRewardsOnceAndRatingDropsItsButtonForGood()
    {
        string prefs = HostRun.NewPrefsDir();
        // BtnList/0 is tapped twice and the script then taps RatePanel's RateNowBtn; a single
        // [signin] line means only one of those taps signed in.
        string first = HostRun.Run("wait 3; click TopPanel OptionBth; wait 1; click OptionPanel OptionWindow/BtnList/0; "
            + "wait 1; show; click OptionPanel OptionWindow/BtnList/0; wait 1; click RatePanel RateNowBtn; wait 1; show", prefs);
        Assert.Single(Regex.Matches(first, @"\[signin\]"));
        // A new player starts with 10 gems, so 30 here is 10 plus one sign-in reward of 20.
        Assert.Contains("ZSText text \"30\"", first);
        Assert.Contains("OptionWindow/BtnList/0 button \"OK\"", HostRun.Last(first, "OptionPanel"));

        string second = HostRun.Run("wait 3; click TopPanel OptionBth; wait 1; show", prefs);
        // Still 30 after the restart, so the reward was saved once and not paid again.
        Assert.Contains("ZSText text \"30\"", second);
        Assert.Contains("OptionWindow/BtnList/0 button \"OK\"", second);
        Assert.DoesNotContain("Facebook", second);
        Assert.DoesNotContain("Rate us", second);
    }

    [Fact]
    public void NewPlayerGuidePressesStartAndDoesNotComeBack()
    {
        string prefs = HostRun.NewPrefsDir();
        string first = HostRun.Run("wait 3; show; click GuideClickPanel SquareClick; wait 1; show", prefs);
        // The output is split at the first GuideClickPanel print: the part before it is the menu
        // with the guide up, and the part after it follows the tap through the guide's hole.
        string menu = first.Substring(0, first.IndexOf("[GuideClickPanel]"));
        Assert.Contains("[GuidePanel]", menu);
        string after = first.Substring(first.IndexOf("[GuideClickPanel]"));
        Assert.Contains("[analytics] StartLevel 1", after);
        Assert.DoesNotContain("[GuidePanel]", after);

        string second = HostRun.Run("wait 3; show", prefs);
        Assert.Contains("[LogonPanel]", second);
        Assert.DoesNotContain("[GuidePanel]", second);
    }

    [Fact]
    public void StartAtEmptyTankIsRefusedAndTheTopBarShowsTheWait()
    {
        string prefs = HostRun.NewPrefsDir();
        string runs = "";
        // Five starts drain the 5/5 tank one at a time, so run i reads 5 - i before tapping start,
        // for example 3/5 on the third run.
        for (int i = 0; i < 5; i++)
        {
            // Each start loads the fuel the one before saved.
            string run = HostRun.Run("wait 3; show; click LogonPanel startBtn; wait 1", prefs);
            Assert.Contains($"GLText text \"{5 - i}/5\"", run);
            runs += run;
        }
        // Each start moves the "tank full" notification on by 30 minutes.
        int[] delays = Regex.Matches(runs, @"\[push\] scheduled 1 in (\d+) s").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        Assert.Equal(5, delays.Length);
        for (int i = 0; i < 5; i++)
        {
            // For example, the third start (i = 2) must report between 3540 and 3600 s; the 60 s
            // margin covers the real time the earlier host runs took.
            Assert.InRange(delays[i], 1800 * (i + 1) - 60, 1800 * (i + 1));
        }

        string empty = HostRun.Run("wait 3; show; click LogonPanel startBtn; wait 1; show", prefs);
        // With the tank empty, GLText shows a countdown instead of a count, and 29:xx means less
        // than 30 minutes are left.
        Assert.Matches("GLText text \"29:[0-5][0-9]\"", empty);
        Assert.Contains("TypeText text \"Not enough fuel\"", empty);
        Assert.DoesNotContain("StartLevel", empty);
    }

    [Fact]
    public void GuidesStartAtTheirLevelOnceAndOnlyOneAtATime()
    {
        Fixture.FreshSave();
        Fixture.GameData();
        GuideManager guide = Singleton<GuideManager>.Instance;
        guide.Init();
        // EndGuide right after Init leaves no guide running, because a running guide holds the
        // others off and would spoil the level checks.
        guide.EndGuide();
        RoleDataManager role = RoleDataManager.Instance;
        MissionManager missions = MissionManager.Instance;

        // Level guides start at exactly their level, at step 0 only.
        var gates = new[] { (GuideId.NewPlayer, 1), (GuideId.Modified, 2), (GuideId.Aircraft, 4), (GuideId.SpecialProp1, 10),
            (GuideId.SpecialProp2, 30), (GuideId.SpecialProp3, 50), (GuideId.BuyNewCar, 21) };
        foreach ((GuideId id, int level) in gates)
        {
            role.CurLevel = level;
            Assert.True(guide.CheckIsGuide(id, 0), id.ToString());
            Assert.False(guide.CheckIsGuide(id, 1), id.ToString());
            // A check one level past fails, so each gate is an exact level and not a minimum.
            role.CurLevel = level + 1;
            Assert.False(guide.CheckIsGuide(id, 0), id.ToString());
        }

        // The special-mission guide: only past level 1, once per new mission.
        missions.IsNewSpecial = true;
        role.CurLevel = 1;
        Assert.False(guide.CheckIsGuide(GuideId.SpecialMission, 0));
        role.CurLevel = 3;
        Assert.True(guide.CheckIsGuide(GuideId.SpecialMission, 0));
        // Asked twice with nothing changed in between, it answers true only the first time.
        Assert.False(guide.CheckIsGuide(GuideId.SpecialMission, 0));

        // The mission guide: while a normal mission can be claimed.
        missions.NormalMissions.ForEach(m => { m.IsCompleted = false; m.Pro = 0; });
        Assert.False(guide.CheckIsGuide(GuideId.MissionComplete, 0));
        missions.NormalMissions[0].Pro = missions.NormalMissions[0].Quest;
        Assert.True(guide.CheckIsGuide(GuideId.MissionComplete, 0));

        // A running guide holds the others off and answers for its next step only.
        role.CurLevel = 1;
        UIManager.Instance.OpenWindow(UiEnum.LogonPanel, UiLayer.Low, UiPackageEnum.LogonPackge);
        guide.StartGuide(GuideId.NewPlayer);
        FairyGUI.GObject hole = UIManager.Instance.GetOpenedWindow<GuideClickPanel>(UiEnum.GuideClickPanel).contentPane.GetChild("SquareClick");
        FairyGUI.GButton start = UIManager.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).startBtn;
        // The click hole is the same size as startBtn, so a tap through the guide can only land on
        // the start button.
        Assert.Equal((start.width, start.height), (hole.width, hole.height));
        Assert.False(guide.CheckIsGuide(GuideId.MissionComplete, 0));
        Assert.True(guide.CheckIsGuide(GuideId.NewPlayer, 1));
        Assert.False(guide.CheckIsGuide(GuideId.NewPlayer, 0));

        // Finished, it is saved and never comes back; the next guide may start.
        guide.CompleteStepGuide();
        // Calling Init after CompleteStepGuide shows that the finished guide survives a reload,
        // and that MissionComplete, held off before, can now start.
        guide.Init();
        Assert.False(guide.CheckIsGuide(GuideId.NewPlayer, 0));
        Assert.True(guide.CheckIsGuide(GuideId.MissionComplete, 0));
        // Closing these windows and resetting the first mission's progress undoes what this test
        // did to the shared singletons, which other in-process tests use again.
        UIManager.Instance.CloseWindow(UiEnum.GuidePanel);
        UIManager.Instance.CloseWindow(UiEnum.GuideClickPanel);
        UIManager.Instance.CloseWindow(UiEnum.LogonPanel);
        missions.NormalMissions[0].Pro = 0;
    }
}
