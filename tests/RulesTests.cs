// Rules of the engine-side classes: speed scaling, parsing, number formats, timers, asset caches, sound, tweens, events.
using BaseClass;
using FairyGUI;
using Tool;
using UnityEngine;
using XChange;
using Xunit;
using EventType = BaseClass.EventType;

public class RulesTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts on a fresh save.
    /// </summary>
    public RulesTests()
    {
        Fixture.FreshSave();
    }

    [Fact]
    public void SpeedScalesByMileAndGameSpeedCappedAtFiveThenByTimeScale()
    {
        // The mile multiplier is set to 2 and the game speed to 3. They are static, so finally
        // restores them.
        TimerController timer = Fixture.Timer();
        Speed.MileScale = 2;
        Speed.SpeedScale = 3;
        try
        {
            Speed s = new Speed(0, 0, 1);
            // With only the mile scale: 1 × 2 = 2.
            Assert.Equal(2f, s.z, 4);
            s.IsSpeedScale = true;
            // Both scales give 1 × 2 × 3 = 6, which is capped at 5.
            Assert.Equal(5f, s.speed.z, 4);
            s.IsMileScale = false;
            // Without the mile scale: 1 × 3 = 3.
            Assert.Equal(3f, s.z, 4);
            timer.TimeScale = 0.5f;
            // speed also follows the timer's time scale, 3 × 0.5 = 1.5, while noScaleSpeed stays
            // at the raw 1.
            Assert.Equal(1.5f, s.speed.z, 4);
            Assert.Equal(1f, s.noScaleSpeed.z, 4);
        }
        finally
        {
            Speed.MileScale = 1;
            Speed.SpeedScale = 1;
            timer.TimeScale = 1;
        }
    }

    [Fact]
    public void ConvertUtilsSplitsAndParsesAndRpgLinesAddTheirLane()
    {
        // The separator defaults to ':' for these parsers and to ',' for GetIntListByString.
        Assert.Equal(new long[] { 50001, 250 }, ConvertUtils.GetTArrByString<long>("50001:250"));
        Assert.Equal(new List<float> { 3f, 0.5f }, ConvertUtils.GetTListByString<float>("3:0.5", ':'));
        // Empty pieces between separators are kept.
        Assert.Equal(new List<string> { "a", "", "b" }, ConvertUtils.GetStringListByString("a;;b", ';'));
        Assert.Equal(new List<int> { 1, 20 }, ConvertUtils.GetIntListByString("1,20"));
        // An empty string does not give an empty list; it throws FormatException.
        Assert.Throws<FormatException>(() => ConvertUtils.GetIntListByString(""));

        // RpgTable turns each "delay:x" cell into [delay, x, lane]; "—" cells are empty slots.
        RpgTable rpg = new RpgTable();
        rpg.Table = new Dictionary<string, RpgData>
        {
            ["t"] = new RpgData
            {
                Id = "t",
                LineOne = new List<string> { "3:0.5", "—" },
                LineTwo = new List<string>(),
                LineThree = new List<string>(),
                LineFour = new List<string>(),
                LineFive = new List<string> { "1:2" },
            },
        };
        // LineOne cells get lane -2 and LineFive cells lane 2. The dash cell and the empty lines
        // add nothing, so two rows come back.
        List<List<float>> all = rpg.GetAllRpg("t");
        Assert.Equal(2, all.Count);
        Assert.Equal(new List<float> { 3f, 0.5f, -2f }, all[0]);
        Assert.Equal(new List<float> { 1f, 2f, 2f }, all[1]);
        // An unknown id gives an empty list, not an exception.
        Assert.Empty(rpg.GetAllRpg("missing"));
    }

    [Fact]
    public void NumberFormatsGroupThousandsAndShortenWithUnits()
    {
        Assert.Equal("123", Global.SetNum("123"));
        // Up to six digits the number is only grouped. Longer ones lose three digits per unit
        // without rounding: 1234567 → 1,234K and 1234567890 → 1,234M.
        Assert.Equal("1,234", Global.SetNum("1234"));
        Assert.Equal("123,456", Global.SetNum("123456"));
        Assert.Equal("1,234K", Global.SetNum("1234567"));
        Assert.Equal("1,234M", Global.SetNum("1234567890"));

        Assert.Equal("999", Global.SetNumToKMB("999"));
        // There are at most two decimals, and trailing zeros are dropped: 1234 → 1.23K, 1000 → 1K,
        // 1234567 → 1.23M.
        Assert.Equal("1.23K", Global.SetNumToKMB("1234"));
        Assert.Equal("1K", Global.SetNumToKMB("1000"));
        Assert.Equal("1.23M", Global.SetNumToKMB("1234567"));
        // Past the last unit the unit stays Q and the digits grow.
        Assert.Equal("12345.67Q", Global.SetNumToKMB("12345678901234567890"));
    }

    [Fact]
    public void TimerRunsOnTheNextTickThenEveryIntervalForItsCount()
    {
        TimerController timer = Fixture.Timer();
        object owner = new object();
        int runs = 0, done = 0, once = 0, onceDone = 0, endless = 0, endlessDone = 0;
        // Count 3 runs three times and then calls done. Count 0 runs once and calls done. Count -1
        // never stops and never calls done.
        timer.AddTimer(owner, 0.1f, 3, () => runs++, false, () => done++);
        timer.AddTimer(owner, 0.1f, 0, () => once++, false, () => onceDone++);
        timer.AddTimer(owner, 0.1f, -1, () => endless++, false, () => endlessDone++);

        // The first run comes on the very next frame, not after the 0.1 s interval, and 0.06 s
        // later it has not run again.
        PlayerLoop.Frame();
        Assert.Equal(1, runs);
        PlayerLoop.Run(0.06f);
        Assert.Equal(1, runs);

        PlayerLoop.Run(1f);
        Assert.Equal(3, runs);
        Assert.Equal(1, done);
        Assert.Equal(1, once);
        Assert.Equal(1, onceDone);
        // About ten 0.1 s runs fit in the 1.06 s so far; the range allows for frame timing.
        Assert.InRange(endless, 9, 12);
        Assert.Equal(0, endlessDone);
        timer.Remove(owner);
    }

    [Fact]
    public void PausedTimerKeepsItsRemainingWaitAndScaledTimersFollowTimeScale()
    {
        TimerController timer = Fixture.Timer();
        object owner = new object();
        int runs = 0;
        int id = timer.AddTimer(owner, 0.1f, -1, () => runs++, false);
        PlayerLoop.Run(0.04f);
        // The first run lands within the first 0.04 s.
        Assert.Equal(1, runs);

        timer.Pause(id);
        // The 0.5 s passes while paused, which would otherwise give about five runs.
        PlayerLoop.Run(0.5f);
        Assert.Equal(1, runs);
        timer.Resume(id);
        // After resuming, 0.04 s is too little for the next run and 0.12 s is enough.
        PlayerLoop.Run(0.04f);
        Assert.Equal(1, runs);
        PlayerLoop.Run(0.08f);
        Assert.Equal(2, runs);
        timer.Remove(owner);

        // A delay on the scaled clock takes twice as long at half speed.
        int fired = 0;
        // At half speed, 0.1 s of scaled time takes 0.2 s: nothing has fired at 0.14 s, and it has
        // fired by 0.24 s.
        timer.TimeScale = 0.5f;
        try
        {
            timer.AddDelayTimer(owner, 0.1f, () => fired++);
            PlayerLoop.Run(0.14f);
            Assert.Equal(0, fired);
            PlayerLoop.Run(0.1f);
            Assert.Equal(1, fired);
        }
        finally
        {
            timer.TimeScale = 1;
        }
    }

    [Fact]
    public void TimersAreRemovedByIdOwnerOrActionAndAllAtOnce()
    {
        TimerController timer = Fixture.Timer();
        object a = new object(), b = new object();
        int ra = 0, ra2 = 0, rb = 0, rid = 0, late = 0;
        Action fa = () => ra++;
        timer.AddTimer(a, 0f, -1, fa, false);
        timer.AddTimer(a, 0f, -1, fa, false); // same owner and action: replaces the first
        timer.AddTimer(a, 0f, -1, () => ra2++, false);
        int id = timer.AddTimer(b, 0f, -1, () => rid++, false);
        timer.AddTimer(b, 0f, -1, () => rb++, false);
        // Interval 0 runs every frame. After one frame each of the four live timers has run once,
        // and the replaced one does not add a second run to ra.
        PlayerLoop.Frame();
        Assert.Equal((1, 1, 1, 1), (ra, ra2, rid, rb));

        // Removing by id stops only rid.
        timer.Remove(id);
        PlayerLoop.Frame();
        Assert.Equal((2, 2, 1, 2), (ra, ra2, rid, rb));

        // Removing by owner and action stops only fa of a.
        timer.Remove(a, fa);
        PlayerLoop.Frame();
        Assert.Equal((2, 3, 1, 3), (ra, ra2, rid, rb));

        // Removing by owner stops everything of b.
        timer.Remove(b);
        PlayerLoop.Frame();
        Assert.Equal((2, 4, 1, 3), (ra, ra2, rid, rb));

        // RemoveAll drops every timer at the next tick, also one added after the call.
        timer.RemoveAll();
        timer.AddTimer(new object(), 0f, -1, () => late++, false);
        PlayerLoop.Run(0.1f);
        Assert.Equal((4, 0), (ra2, late));

        // Two delayed actions of one owner both run; the same one again replaces it.
        int d1 = 0, d2 = 0;
        Action fd = () => d1++;
        timer.AddDelayTimer(b, 0.05f, fd);
        timer.AddDelayTimer(b, 0.05f, fd);
        timer.AddDelayTimer(b, 0.05f, () => d2++);
        PlayerLoop.Run(0.1f);
        Assert.Equal((1, 1), (d1, d2));
    }

    [Fact]
    public void CarTexturesAreCachedPerSkinAndAPoolRefillsUnderTheNameAskedFor()
    {
        TableManager.Instance.Init();
        GameObject holder = new GameObject("Assets");
        holder.SetActive(false); // only its caches are used, not its Awake
        AssetController assets = holder.AddComponent<AssetController>();
        // Textures are cached per car and skin: skin 1 is a different texture, and asking without
        // a skin gives the same object as skin 0.
        Texture skin0 = assets.GetPlayerCarTexture("301000", "0");
        Assert.NotNull(skin0);
        Assert.NotSame(skin0, assets.GetPlayerCarTexture("301000", "1"));
        Assert.Same(skin0, assets.GetPlayerCarTexture("301000"));

        GameObject prefab = new GameObject("PoolPrefab");
        // The pool name differs from the prefab's name, and the second pop must still give an
        // object.
        Assert.NotNull(ObjectPoolManager.Instance.SafePop("PoolOfAnotherName", prefab));
        Assert.NotNull(ObjectPoolManager.Instance.SafePop("PoolOfAnotherName", prefab));
    }

    [Fact]
    public void ClockGivesUnixTimeAndACountLeavesOutItsPauses()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // GetTime is Unix milliseconds within a second of the system clock. GetTodayTime is
        // today's local midnight in the same unit.
        Assert.InRange(Global.GetTime(), now - 1000, now + 1000);
        Assert.Equal(new DateTimeOffset(DateTime.Today).ToUnixTimeMilliseconds(), Global.GetTodayTime());

        Fixture.Timer();
        TimeCountTool.StartCount("run");
        PlayerLoop.Run(0.2f);
        TimeCountTool.PauseCount("run");
        PlayerLoop.Run(0.5f);
        TimeCountTool.PauseCount("run"); // already paused
        TimeCountTool.ResumeCount("run");
        PlayerLoop.Run(0.3f);
        TimeCountTool.ResumeCount("run"); // not paused
        PlayerLoop.Run(0.1f);
        TimeCountTool.EndCount("run");
        TimeCountTool.ResumeCount("run"); // ended
        PlayerLoop.Run(0.4f);
        // Counted: 0.2 + 0.3 + 0.1 = 0.6 s. The 0.5 s pause and the 0.4 s after the end are left
        // out, and the repeated pause and the two out-of-place resumes change nothing.
        Assert.Equal(0.6f, TimeCountTool.GetCountTime("run"), 3);
    }

    [Fact]
    public void SoundCallsBackOnceWhenItsLatestPlayEndsAfterItsDelay()
    {
        SoundData music = GameObject.Instantiate(Resources.Load<GameObject>("Sound/MainBGM")).GetComponent<SoundData>(); // 60 s
        int first = 0, second = 0, effect = 0;
        // With a 2 s delay, the second play, started at 30 s, ends at 30 + 2 + 60 = 92 s. So it is
        // still playing at 91 s and has called back by 93 s. The second ResumeData replaces the
        // first callback, so first never runs.
        music.delay = 2;
        music.ResumeData(() => first++);
        PlayerLoop.Run(30f);
        music.ResumeData(() => second++);
        PlayerLoop.Run(61f);
        Assert.True(music.IsPlaying);
        Assert.Equal((0, 0), (first, second));
        PlayerLoop.Run(2f);
        Assert.Equal((0, 1), (first, second));

        // A clip played through SoundService calls back once when it ends.
        SoundService.sharedInstance.PlayClip("MainBGM", () => effect++);
        PlayerLoop.Run(61f);
        Assert.Equal(1, effect);
    }

    [Fact]
    public void UpDateValueCountsTheTextUpOverTime()
    {
        Fixture.Timer();
        GTextField text = new GTextField();
        // Counting from 0 to 5000 over 1 s: halfway, the text is near 2500 and already grouped
        // with a comma. After 1.1 s it ends on exactly 5,000.
        Global.UpDateValue(text, 1f, 0, 5000);
        PlayerLoop.Run(0.5f);
        Assert.Contains(",", text.text);
        Assert.InRange(int.Parse(text.text.Replace(",", "")), 2300, 2700);
        PlayerLoop.Run(0.6f);
        Assert.Equal("5,000", text.text);
    }

    [Fact]
    public void ListenerMayRemoveItselfDuringABroadcast()
    {
        List<string> calls = new List<string>();
        Action first = () => calls.Add("first");
        Action last = () => calls.Add("last");
        Action self = null;
        self = () =>
        {
            calls.Add("self");
            EventCenter.RemoveListener(EventType.ResurgenceResume, self);
        };
        EventCenter.AddListener(EventType.ResurgenceResume, first);
        EventCenter.AddListener(EventType.ResurgenceResume, self);
        EventCenter.AddListener(EventType.ResurgenceResume, last);
        try
        {
            // In the first broadcast all three run in order, including self, which removes itself.
            // The second broadcast runs only first and last.
            EventCenter.Broadcast(EventType.ResurgenceResume);
            EventCenter.Broadcast(EventType.ResurgenceResume);
            Assert.Equal(new[] { "first", "self", "last", "first", "last" }, calls);
        }
        finally
        {
            EventCenter.RemoveListener(EventType.ResurgenceResume, first);
            EventCenter.RemoveListener(EventType.ResurgenceResume, last);
        }
        // With every listener removed, a broadcast and a repeated RemoveListener leave calls at 5
        // without throwing.
        EventCenter.Broadcast(EventType.ResurgenceResume);
        EventCenter.RemoveListener(EventType.ResurgenceResume, first);
        Assert.Equal(5, calls.Count);
    }
}
