// Playing a level and losing a run, typed into the host; the run's rules in-process.
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayTests
{
    // Past the new-player guide (its tap presses Start) to the prepare screen, then the first touch.
    private const string ToRun = "wait 5; click GuideClickPanel SquareClick; wait 1; touch down";

    /// <summary>
    /// Swerving across all five lanes for the given seconds (a sweep is 8 frames, 0.16 s): the
    /// car rams the traffic beside it until it breaks down (seed 1: after about 19 s).
    /// </summary>
    private static string Swerve(int seconds)
    {
        // One sweep is eight moves of 190: two right, four left, two right. That sums to 2·190 −
        // 4·190 + 2·190 = 0, so each sweep ends where it began and the sweeps can be chained.
        string sweep = "; touch move 190; touch move 190" + string.Concat(Enumerable.Repeat("; touch move -190", 4)) + "; touch move 190; touch move 190";
        // There are 1 / 0.16 = 6.25 = 25 / 4 sweeps a second, and multiplying before dividing
        // keeps the integer math close. Swerve(20) gives 500 / 4 = 125 sweeps (20 s), while
        // Swerve(7) gives 175 / 4 = 43 sweeps, about 6.9 s.
        return string.Concat(Enumerable.Repeat(sweep, seconds * 25 / 4));
    }

    [Fact]
    public void LevelOnePlayedToTheEndLeadsToTheMenuAtLevelTwoWithGoldAndRewards()
    {
        // One script drives the whole level. It shows the prepare screen, then shows 10 s and 20 s
        // into the run and again after 80 s. Then it taps the clearing panel and clicks the
        // completion panel's OK button, with shows between the steps.
        string output = HostRun.Run("wait 5; click GuideClickPanel SquareClick; wait 1; show; touch down; wait 10; show; scene; wait 10; show; wait 35; scene; wait 25; show; "
            + "click ClearingPanel OnClick; wait 0.5; show; wait 2.5; show; click CompletePanel CompletedWindow/OkBtn; wait 1; show");
        // Splitting on the playing panel's header makes shows[0] everything before its first
        // appearance (the prepare screen). Each later entry runs from one appearance to the next,
        // so the indices follow the order of the shows that print that panel.
        string[] shows = output.Split("[PlayingPanel]");
        Assert.Contains("[PreparePanel]", shows[0]);
        Assert.Contains("ItemList/2/BoostsText text \"Shield\"", shows[0]);
        Assert.DoesNotContain("[TopPanel]", shows[0]);
        Assert.Contains("EnemyCar NormalEnemyCarPrefab(Clone)", shows[1]);
        Assert.Contains("PlayerBullet PlayerBullet(Clone) (0, 0.29,", shows[1]);
        // The score is 322 at 10 s and 644 at 20 s, exactly twice as much, so it grows at a steady
        // rate through the run.
        Assert.Contains("ScoreText text \"322\"", shows[1]);
        Assert.Contains("ScoreText text \"644\"", shows[2]);
        // Traffic thickens with progress: up to two cars a wave before 30 %, up to five from 90 %.
        Assert.True(Regex.Matches(shows[2], "EnemyCar ").Count >= 15);
        Assert.Contains("[analytics] FinishLevel 1", output);
        Assert.Contains("[ClearingPanel]", shows[3]);
        Assert.Contains("DataWindow/GoldText text \"53\"", shows[3]);
        Assert.Contains("TipText text \"Tap to continue\"", shows[3]);
        Assert.Contains("[LoadPanel]", shows[4]);
        Assert.Contains("CompletedWindow/RewardList/0/ValueText text \"100\"", output);
        // The menu assertions use HostRun.Last's LogonPanel text, so they see the menu after the
        // completion panel has closed; the check for no [CompletePanel] confirms that.
        string menu = HostRun.Last(output, "LogonPanel");
        Assert.Contains("LevelText text \"Level 2\"", menu);
        Assert.Contains("GLText text \"5/5\"", menu);
        // 153 is the 53 on the clearing panel's gold text plus the 100 reward listed on the
        // completion panel.
        Assert.Contains("CPText text \"153\"", menu);
        Assert.DoesNotContain("[CompletePanel]", menu);
    }

    [Fact]
    public void LiftedFingerPausesAfterTheSlowdownAndATouchResumes()
    {
        // The finger is lifted 5 s into the run, with shows 1 s and 2 s later. It is then put down
        // again, with shows 1 s and 2 s after that.
        string output = HostRun.Run(ToRun + "; wait 5; touch up; wait 1; show; wait 1; show; touch down; wait 1; show; wait 1; show");
        string[] shows = output.Split("[PlayingPanel]");
        // There is no pause panel 1 s after the lift, but there is one at 2 s, so the pause waits
        // for the slowdown to end.
        Assert.DoesNotContain("[PausePanel]", shows[1]);
        Assert.Contains("[PausePanel]", shows[2]);
        Assert.Contains("TaskList/0/TaskNameText text \"[0/3]Supply Line I\"", shows[2]);
        Assert.Contains("TaskList/3/TipText text \"Collect 200 coins\"", shows[2]);
        Assert.DoesNotContain("[PausePanel]", shows[3]);
        // Time crawls to a stop, then runs at full speed again (32 a second).
        Assert.Contains("ScoreText text \"175\"", shows[1]);
        Assert.Contains("ScoreText text \"175\"", shows[2]);
        // 175 → 208 → 240 is 33 and then 32 per second after the touch, so full speed is back
        // within the first second.
        Assert.Contains("ScoreText text \"208\"", shows[3]);
        Assert.Contains("ScoreText text \"240\"", shows[4]);
    }

    [Fact]
    public void PauseRowsAndSpecialWindowSlideHomeAlsoWhenOpenedAgainMidSlide()
    {
        // This test runs in-process and opens the pause panel directly through UIManager instead
        // of through a script.
        Fixture.StartGame();
        MissionManager.Instance.NormalMissions.ForEach(m => m.IsCompleted = false); // earlier tests' claims kept in memory
        UIManager.Instance.OpenWindow(UiEnum.PausePanel, UiLayer.Middle, UiPackageEnum.PausePackage);
        PausePanel pause = UIManager.Instance.GetOpenedWindow<PausePanel>(UiEnum.PausePanel);
        // Closing 0.3 s into the opening slide and reopening at once is the mid-slide case. The 2
        // s run then gives the second slide time to finish.
        PlayerLoop.Run(0.3f);
        UIManager.Instance.CloseWindow(UiEnum.PausePanel);
        UIManager.Instance.OpenWindow(UiEnum.PausePanel, UiLayer.Middle, UiPackageEnum.PausePackage);
        PlayerLoop.Run(2);
        // The special window (first in the list) and each of the three rows end where they belong.
        FairyGUI.GList list = pause.contentPane.GetChild("TaskList").asList;
        Assert.Equal(new float[] { 0, 0, 0, 0 }, new[] { list.GetChildAt(0) }.Concat(pause.Items).Select(row => row.x));
        UIManager.Instance.CloseWindow(UiEnum.PausePanel);
    }

    [Fact]
    public void SpecialPropFlightEndsAndTheRunGoesOnAsDoesTheNitrogenBoost()
    {
        // Key A 5 s into the run starts the special phase, and the change-scene mask shows 0.3 s
        // later. After 10 s more, key S starts the boost, and scene dumps follow 1 s and 11 s
        // after it.
        string output = HostRun.Run(ToRun + "; wait 5; key A; wait 0.3; show; wait 10; show; key S; wait 1; scene; wait 10; show; scene");
        string[] shows = output.Split("[PlayingPanel]");
        Assert.Contains("[ChangeSceneMaskPanel]", shows[1]);
        Assert.Contains("ScoreText text \"161\"", shows[1]);
        // The helicopter's 7 s of fire is over: the backdrop is back, time and distance run on.
        Assert.DoesNotContain("[ChangeSceneMaskPanel]", shows[2]);
        Assert.Contains("ScoreText text \"235\"", shows[2]);
        Assert.Contains("GoldText text \"402\"", shows[2]);
        // The boost lifts the camera, and when it is over the camera is back where it started.
        Assert.Contains("MainCamera Main Camera (0, 8.07, -7.79)", shows[2]);
        Assert.Contains("MainCamera Main Camera (0, 7.6, -6.35)", shows[3]);
    }

    [Fact]
    public void CarDestroyedIsRevivedForGemsAndTheLevelIsFinished()
    {
        // Swerve(20) rams the car into a breakdown, and 2 s later the show finds the revive panel.
        // The revive is paid, and after about 60 s more play the level's end panels are clicked
        // through.
        string output = HostRun.Run(ToRun + Swerve(20) + "; wait 2; show; click ResurgencePanel ResurgenceBtn; wait 1; touch up; touch down; wait 3; show; scene; "
            + "wait 60; click ClearingPanel OnClick; wait 3; click CompletePanel CompletedWindow/OkBtn; wait 1; show");
        string[] shows = output.Split("[PlayingPanel]");
        // HP below zero (−14.55) is shown as it is, not clamped at 0.
        Assert.Contains("HPbar progress -14.55/100", shows[1]);
        Assert.Contains("[ResurgencePanel]", shows[1]);
        Assert.Contains("ZSText text \"10\"", shows[1]);
        // After the revive, HP is full again. Level progress is already at 38.83 % 3 s later, so
        // it carries on rather than restarting. The car stands in the middle lane at x 0.
        Assert.Contains("HPbar progress 100/100", shows[2]);
        Assert.Contains("LevelProgressBar progress 38.83/100", shows[2]);
        Assert.Contains("Player PlayerCar (0, 0, 0)", shows[2]);
        Assert.Contains("[analytics] FinishLevel 1", output);
        Assert.DoesNotContain("FailLevel", output);
        string menu = HostRun.Last(output, "LogonPanel");
        Assert.Contains("LevelText text \"Level 2\"", menu);
        // 10 gems for the revive; the level's rewards (100 gold, chips, fuel) are banked.
        Assert.Contains("ZSText text \"0\"", menu);
        Assert.Contains("CPText text \"319\"", menu);
    }

    [Fact]
    public void WithoutGemsTheShopHoldsTheCountdownAndGivingUpKeepsTheLevelAndBanksTheGold()
    {
        // The first revive spends the gems, and Swerve(7) then breaks the car down again with none
        // left. The second revive tap opens the shop instead, and the shows 0.5 s and 3.5 s later
        // check that the countdown holds at 3 while the shop is open.
        string output = HostRun.Run(ToRun + Swerve(20) + "; wait 2; click ResurgencePanel ResurgenceBtn; wait 1; touch up; touch down" + Swerve(7)
            + "; wait 2; click ResurgencePanel ResurgenceBtn; wait 0.5; show; wait 3; show; click GoShopPanel BG; wait 1.5; show; "
            + "click ResurgencePanel GiveUpBtn; wait 2; show; click ClearingPanel OnClick; wait 3; show; scene");
        string[] shows = output.Split("[PlayingPanel]");
        Assert.Contains("TypeText text \"Not enough gems\"", shows[1]);
        Assert.Contains("CountDownText text \"3\"", shows[1]);
        Assert.Contains("ZSText text \"0\"", shows[1]);
        Assert.Contains("CountDownText text \"3\"", shows[2]);
        // Once the shop's background is tapped, the shop closes and the revive panel stays. 1.5 s
        // later its countdown has moved on from 3.
        Assert.DoesNotContain("[GoShopPanel]", shows[3]);
        Assert.Contains("[ResurgencePanel]", shows[3]);
        Assert.DoesNotContain("CountDownText text \"3\"", shows[3]);
        Assert.Contains("[analytics] FailLevel 1", output);
        // Giving up records a failed level, yet the run's 149 gold reaches the menu unchanged,
        // with no reward added, and the level stays at 1.
        Assert.Contains("DataWindow/GoldText text \"149\"", shows[4]);
        string menu = HostRun.Last(output, "LogonPanel");
        Assert.Contains("LevelText text \"Level 1\"", menu);
        Assert.Contains("CPText text \"149\"", menu);
        Assert.Contains("ZSText text \"0\"", menu);
        // The car is back at the start line, ready for the next run.
        Assert.Contains("Player PlayerCar (0, 0, 4.69)", menu);
    }

    // A GameController without its scene (inactive: no Start), for its rules alone.
    private static GameController Game()
    {
        // The three fixture calls run before AddComponent, so the controller starts against a
        // fresh save, loaded game data and a timer. Because the object is inactive, Unity also
        // holds back its Awake.
        Fixture.FreshSave();
        Fixture.GameData();
        Fixture.Timer();
        GameObject go = new GameObject("GameController");
        go.SetActive(false);
        return go.AddComponent<GameController>();
    }

    private static object Call(GameController game, string method, params object[] args)
    {
        // Reaches non-public instance methods by name. A wrong name makes GetMethod return null,
        // so Invoke throws NullReferenceException; an overloaded name throws
        // AmbiguousMatchException.
        return typeof(GameController).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game, args);
    }

    private static void Set(GameController game, string field, object value)
    {
        typeof(GameController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, value);
    }

    private static T Get<T>(GameController game, string field)
    {
        // The cast unboxes, so T must be the field's exact type: Get<int> on a float field throws
        // InvalidCastException.
        return (T)typeof(GameController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
    }

    [Fact]
    public void LiftFingerSlowdownIsKilledByTheNextTouch()
    {
        GameController game = Game();
        TimerController timer = TimerController.Instance;
        try
        {
            game.InputOnMouseUp();
            PlayerLoop.Run(0.5f);
            Assert.InRange(timer.TimeScale, 0.03f, 0.99f);
            // The touch sets the scale straight back to 1. Two seconds later it is still 1 with no
            // pause panel, so the slowdown was stopped, not just overridden for a moment.
            game.InputOnMouseDown();
            Assert.Equal(1f, timer.TimeScale);
            PlayerLoop.Run(2f);
            Assert.Equal(1f, timer.TimeScale);
            Assert.False(UIManager.Instance.IsWindowOpen(UiEnum.PausePanel));
        }
        finally
        {
            // Full speed is restored for later tests. Destroy takes effect at the end of a frame,
            // which PlayerLoop.Frame runs.
            timer.TimeScale = 1;
            UnityEngine.Object.Destroy(game.gameObject);
            PlayerLoop.Frame();
        }
    }

    [Fact]
    public void TimedBuffsKeepTheirTimeWhateverOtherObjectsMakeBuffManagersAndStackingOnesEachKeepAnEntry()
    {
        Fixture.Timer();
        GameObject owner = new GameObject("BuffOwner"), other = new GameObject("OtherOwner");
        try
        {
            BuffManager buffs = new BuffManager(owner);
            PlayerLoop.Run(0.5f);
            buffs.AddBuff(BuffId.MagnetBuff, new TimeBuff(BuffId.MagnetBuff, null, 1));
            new BuffManager(other);
            // The buff was added 0.5 s after the first manager, and the second manager is made in
            // between. Expiry counts from AddBuff: the 1 s buff is still there after 0.8 s and
            // gone after 1.1 s.
            PlayerLoop.Run(0.8f);
            Assert.True(buffs.HasBuff(BuffId.MagnetBuff));
            PlayerLoop.Run(0.3f);
            Assert.False(buffs.HasBuff(BuffId.MagnetBuff));

            // Two stacking buffs of one id in the same tick each keep an entry.
            for (int i = 0; i < 2; i++)
            {
                // Numbers-type AtkBuffs are the stacking kind here, and both are added without a
                // tick between them.
                TimeBuff atk = new TimeBuff(BuffId.AtkBuff, null, 1) { BuffNumType = BuffNumTypes.Numbers };
                atk.ChangeBuffId(BuffId.AtkBuff);
                buffs.AddBuff(BuffId.AtkBuff, atk);
            }
            Assert.Equal(2, buffs.GetCurBuffs(BuffTagTypes.All).Count);
        }
        finally
        {
            // Removing by owner drops any timers the buff managers registered under these objects.
            TimerController.Instance.Remove(owner);
            TimerController.Instance.Remove(other);
        }
    }

    [Fact]
    public void MysteryItemOtherThanTheHelicopterEndsItsSpecialPhaseAfterSevenSeconds()
    {
        Game();
        GameObject go = new GameObject("Player");
        Player player = go.AddComponent<Player>();
        go.SetActive(false); // Awake's buffs only, no Start
        RoleDataManager.Instance.CurLevel = 30;
        UnityEngine.Random.InitState(2); // picks 303004
        try
        {
            player.SpecialProp();
            Assert.True(GameConfigManager.Instance.IsInSpecial);
            // The phase is still on at 6.9 s and off at 7.1 s, so it ends between the two, at 7 s.
            PlayerLoop.Run(6.9f);
            Assert.True(GameConfigManager.Instance.IsInSpecial);
            PlayerLoop.Run(0.2f);
            Assert.False(GameConfigManager.Instance.IsInSpecial);
        }
        finally
        {
            // This is reset in finally so a failed assert does not leave later tests in the
            // special phase.
            GameConfigManager.Instance.IsInSpecial = false;
            TimerController.Instance.Remove(go);
            UnityEngine.Object.Destroy(go);
        }
    }

    [Fact]
    public void PatternsHandOutEachRpgWithItsObstacleAndAFireEnemyFreesItsLaneOnce()
    {
        // The shared controller instance and game state are saved first and put back in finally,
        // so later tests see them unchanged.
        GameController game = Game(), before = GameController.Instance;
        GameController.Instance = game;
        game.PlayerCar = new GameObject("PlayerCar");
        EnumConfig.GameState state = GameConfigManager.Instance.CurGameState;
        GameConfigManager.Instance.CurGameState = EnumConfig.GameState.InGame;
        RoadManager roads = RoadManager.Instance;
        GameObject car = new GameObject("FireEnemy");
        car.SetActive(false);
        try
        {
            // Pattern 203004: obstacles Obstacle_M, 0, 0 with rpgs 0, 204000, 0.
            Set(game, "_runMiles", 5f);
            Set(game, "_completeMiles", 10f);
            game.ObstacleIdList = new List<string> { "203004" };
            RoleDataManager.Instance.CurLevel = 10;
            roads.Init();
            roads.ClearUseLine();
            string obstacle, rpg;
            // Calls go on while all five lanes are free, at most 100 times. Each hands out an
            // empty pair, and the loop ends once a lane is taken.
            for (int i = 0; i < 100 && roads.GetCanUseLine().Count == 5; i++)
            {
                roads.GetObstacle(out obstacle, out rpg); // the call that loads the pattern hands out neither
                Assert.Equal(("", ""), (obstacle, rpg));
            }
            List<string> got = new List<string>();
            for (int i = 0; i < 3; i++)
            {
                // The next three calls hand out the pattern's cells in order, each obstacle paired
                // with its rpg: Obstacle_M with none, 0 with 204000, and 0 with none.
                roads.GetObstacle(out obstacle, out rpg);
                got.Add(obstacle + "/" + rpg);
            }
            Assert.Equal(new[] { "Obstacle_M/", "0/204000", "0/" }, got);

            // A fire enemy holding lane -1 lets it go once it is at z 20 or nearer, and not again.
            FireEnemy fire = car.AddComponent<FireEnemy>();
            fire.Connon = new GameObject("Connon");
            fire.MoveSpeed = new Speed(0, 0, 0);
            // A zero MoveSpeed keeps the car at z 15, inside the 20 limit, on every step.
            car.transform.position = new Vector3(-1, 0, 15);
            roads.ClearUseLine();
            roads.AddUseLine(-1);
            fire.SetUseLine(-1);
            MethodInfo step = typeof(FireEnemy).GetMethod("FixedUpdate", BindingFlags.NonPublic | BindingFlags.Instance);
            // After two steps, lane -1 is among the free lanes.
            step.Invoke(fire, null);
            step.Invoke(fire, null);
            Assert.Contains(-1, roads.GetCanUseLine());
            roads.AddUseLine(-1); // another fire enemy's
            step.Invoke(fire, null);
            Assert.DoesNotContain(-1, roads.GetCanUseLine());
        }
        finally
        {
            TimerController.Instance.Remove(car);
            roads.ClearUseLine();
            GameConfigManager.Instance.CurGameState = state;
            GameController.Instance = before;
        }
    }

    [Fact]
    public void CoinTakenBackToThePoolNoLongerListensForTheClear()
    {
        Game();
        // A new inactive AssetController is installed so the coin's calls reach a fresh instance;
        // the old one is restored in finally.
        AssetController before = AssetController.Instance;
        GameObject assets = new GameObject("AssetController");
        assets.SetActive(false);
        AssetController.Instance = assets.AddComponent<AssetController>();
        Currency coin = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefab/Scene/CurrencyPrefab")).GetComponent<Currency>();
        // EventCenter keeps its listeners in a private static dictionary, which is read here
        // through reflection.
        var events = (Dictionary<BaseClass.EventType, Action>)typeof(BaseClass.EventCenter)
            .GetField("_events", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        try
        {
            // Two full Init and Destroy rounds are run: a listener added by the second Init must
            // also be gone after its Destroy.
            for (int i = 0; i < 2; i++)
            {
                coin.Init(5, EnumConfig.CurrencyType.Gold);
                coin.Destroy();
            }
            // A null entry means no listeners are left and counts as an empty list. Each
            // delegate's Target is the object it is bound to, so finding the coin there would mean
            // it still listens.
            Delegate[] listeners = events[BaseClass.EventType.Clear]?.GetInvocationList() ?? new Delegate[0];
            Assert.DoesNotContain(coin, listeners.Select(d => d.Target));
        }
        finally
        {
            TimerController.Instance.Remove(coin.gameObject);
            AssetController.Instance = before;
        }
    }

    [Fact]
    public void RoadKeepsOneModelOfEachSceneHoweverOftenTheSceneChanges()
    {
        GameController game = Game(), before = GameController.Instance;
        AssetController assetsBefore = AssetController.Instance;
        GameController.Instance = game;
        GameObject assets = new GameObject("AssetController");
        assets.SetActive(false);
        AssetController.Instance = assets.AddComponent<AssetController>();
        // Both scene roads are loaded so that ResetScene can build either one.
        AssetController.Instance.Roads = new[] { "Scene0Road", "Scene1Road" }.Select(n => Resources.Load<GameObject>("Prefab/Scene/" + n)).ToArray();
        GameObject go = new GameObject("Road");
        go.SetActive(false);
        Road road = go.AddComponent<Road>();
        // The road starts with a Scene0Road child as its current model.
        road.CurModel = new GameObject("Scene0Road");
        road.CurModel.transform.SetParent(go.transform);
        try
        {
            foreach (int scene in new[] { 1, 0, 1, 0, 1 })
            {
                game.CurSceneId = scene;
                road.ResetScene();
            }
            // Children are matched by prefix because instantiated copies carry a suffix such as
            // (Clone). Exactly one Scene1Road child after three switches to scene 1 means the
            // models did not pile up.
            Assert.Equal(1, Enumerable.Range(0, go.transform.childCount).Count(i => go.transform.GetChild(i).name.StartsWith("Scene1Road")));
            Assert.Equal("Scene1Road", road.CurModel.name);
        }
        finally
        {
            GameController.Instance = before;
            AssetController.Instance = assetsBefore;
        }
    }

    [Fact]
    public void NewWaveTakesLanesThePreviousWaveLeftFreeAndAnyLaneWhenNoneIs()
    {
        GameController game = Game();
        UnityEngine.Random.InitState(3);
        List<int> lanes = new List<int> { -2, -1, 0, 1, 2 };
        HashSet<int> picked = new HashSet<int>();
        for (int i = 0; i < 50; i++)
        {
            // The first list is the previous wave's lanes and the second the lanes to choose from.
            // With -1, 0 and 1 taken before, 50 draws give only -2 and 2.
            picked.Add((int)Call(game, "GetRandomLine", new List<int> { -1, 0, 1 }, lanes));
        }
        Assert.Equal(new HashSet<int> { -2, 2 }, picked);

        picked.Clear();
        for (int i = 0; i < 100; i++)
        {
            // When the previous wave took every lane, either offered lane (0 or 1) can come. When
            // it took none, either -2 or 2 can come.
            picked.Add((int)Call(game, "GetRandomLine", new List<int> { -2, -1, 0, 1, 2 }, new List<int> { 0, 1 }));
            picked.Add((int)Call(game, "GetRandomLine", new List<int>(), new List<int> { -2, 2 }));
        }
        // The union {-2, 0, 1, 2} shows that both cases draw from the offered list and never give
        // -1.
        Assert.Equal(new HashSet<int> { -2, 0, 1, 2 }, picked);
    }

    [Fact]
    public void TrafficSpeedsUpWithDistanceToItsMaximumAtHalfTheLevel()
    {
        GameController game = Game();
        Set(game, "_completeMiles", 8f);
        try
        {
            // With 8 miles in the level: 1 mile keeps a scale of 1, 3 miles gives 1.5, 4 miles
            // (half) gives 2, and 7 miles stays at 2. GetMilePro is miles run over the total, e.g.
            // 3 / 8 = 0.375.
            foreach ((float miles, float scale) in new[] { (1f, 1f), (3f, 1.5f), (4f, 2f), (7f, 2f) })
            {
                Set(game, "_runMiles", miles);
                game.HardChange();
                Assert.Equal(scale, Speed.MileScale, 4);
                Assert.Equal(miles / 8f, game.GetMilePro(), 4);
            }
        }
        finally
        {
            // MileScale is static, so it is reset for the other tests.
            Speed.MileScale = 1;
        }
    }

    [Fact]
    public void GemsDropAtOneInAThousandUpToTwoAndOnEveryFewRunsAtOneInAHundredUpToMore()
    {
        GameController game = Game();
        // At the normal chance, 100000 rolls should give about 100 drops, and 70 to 130 allows for
        // chance. The chance values read as percent: 0.1 for one in a thousand, 1 for one in a
        // hundred.
        UnityEngine.Random.InitState(5);
        int drops = Enumerable.Range(0, 100000).Count(_ => game.CountDropDiamond());
        Assert.InRange(drops, 70, 130);
        // With 2 gems already dropped, the normal cap is reached, and 10000 rolls give none.
        game.CurDiamond = 2;
        Assert.DoesNotContain(true, Enumerable.Range(0, 10000).Select(_ => game.CountDropDiamond()));

        // The first run draws 2 to 5 runs to wait; the run after them is a gem run.
        RoleDataManager.Instance.CurLevel = 45;
        // The runs counted are the first draw, its 2 to 5 waiting runs and the gem run, so from 1
        // + 2 + 1 = 4 to 1 + 5 + 1 = 7. The bound of 10 only stops a loop that never leaves 2.
        int runs = 0;
        do
        {
            Call(game, "CountIsDiamondLevel");
            runs++;
        }
        while (Get<int>(game, "_maxDiamond") == 2 && runs < 10);
        Assert.InRange(runs, 4, 7);
        Assert.Equal(4, Get<int>(game, "_maxDiamond")); // 3 + chapter 3 / 2
        Assert.Equal(1f, Get<float>(game, "_diamondDropPro"));
        game.CurDiamond = 0;
        // At 1 %, a drop within 1000 rolls is all but certain: the chance of missing is 0.99^1000,
        // about 0.00004.
        int rolls = 1;
        while (!game.CountDropDiamond() && rolls < 2000)
        {
            rolls++;
        }
        Assert.InRange(rolls, 1, 1000);
        // Each drop lowers the chance by 0.2, down to the normal 0.1.
        Assert.Equal(0.8f, Get<float>(game, "_diamondDropPro"), 4);
        // Four gems reach the gem run's raised cap, so no more drop.
        game.CurDiamond = 4;
        Assert.DoesNotContain(true, Enumerable.Range(0, 10000).Select(_ => game.CountDropDiamond()));
        // The next run draws a fresh wait instead of a gem run, so the cap and chance go back to 2
        // and 0.1.
        Call(game, "CountIsDiamondLevel");
        Assert.Equal(2, Get<int>(game, "_maxDiamond"));
        Assert.Equal(0.1f, Get<float>(game, "_diamondDropPro"), 4);
    }
}
