/*
 * Runs one play session of a lane-based driving game. Init resets the road segments, camera and
 * player car before a level. StartGame loads the level's tables and zeroes the per-run counters.
 * AddMiles, fed the current speed, advances distance, difficulty and the switch to WaitComplete.
 * Roads are a fixed list that ResetRoad recycles from front to back, and each recycled segment
 * gets new enemy cars from CreateEnemy. Touch events from EventCenter control time: a press
 * restores full speed and a release slows time down and then opens the pause panel. EndGame and
 * CompleteGame bank gold and diamonds through CountGame. Instance is set in Awake, so other
 * components can reach this controller once it has woken.
 */
using UnityEngine;
using BaseClass;
using EnumConfig;
using System.Collections.Generic;
using DG.Tweening;
using XChange;
using EventType = BaseClass.EventType;

public class GameController : MonoBehaviour, InputInterface
{
    public GameObject RoadGroup;
    public GameObject PlayerCar;
    /// <summary>
    /// Indexed by scene id: ChangeScene hides SceneBacks[CurSceneId] and shows SceneBacks[id], so
    /// every id passed there must be a valid index.
    /// </summary>
    public GameObject[] SceneBacks;
    [Tooltip("每一段道路之间z的距离")]
    public float RoadDisZ = 15f;

    public string ChestId { get; set; } = string.Empty;
    public string UnlockCarId { get; set; } = string.Empty;
    [HideInInspector]
    public List<string> StartPropArr = new List<string>();
    /// <summary>
    /// Level countdown for CountIsDiamondLevel; -1 means the countdown has not been started yet.
    /// </summary>
    private int _nextDiamondLevel = -1;
    /// <summary>
    /// A percentage: CountDropDiamond compares it against a roll in [0, 100).
    /// </summary>
    private float _diamondDropPro = .1f;
    private int _maxDiamond = 2;
	private float _runMiles = 0;
	private float _completeMiles = 0;
    /// <summary>
    /// Holds progress in whole tenths (milePro * 10, truncated) at the last fire-enemy wave, so at
    /// most one wave spawns per tenth of the level.
    /// </summary>
    private int _lastFireEnemyMile = 0;
    /// <summary>
    /// Set by AddMiles at certain progress points and cleared by CreateEnemy when it spawns a
    /// fire-enemy wave.
    /// </summary>
    private bool _nextOutGunCar = false;
    public bool BeAttacked { get; set; } = false;
    public long CurGold { get; set; } = 0;
    public int CurDiamond { get; set; } = 0;
    public int SpecialNum { get; set; } = 0;
    public long NextSpecialTime { get; set; } = 0;
    public List<string> ObstacleIdList { get; set; }
    public float[] EnemyCarHpBase { get; set; }
    public int CurSceneId { get; set; } = 0;
    public int IsShowEnd { get; set; } = 0;

    public int ResurgenceTimes { get; set; } = 0;
	public static GameController Instance;
    private List<GameObject> _roadList = new List<GameObject>();
    /// <summary>
    /// Exclusive upper bound of the car-type roll in CreateEnemy. Each HP car lowers it by 2, which
    /// shrinks the share of rolls at 90 or above.
    /// </summary>
    private int _enemyCreatePro = 100;
    /// <summary>
    /// Lanes used by the previous spawn band; the next band tries to avoid them.
    /// </summary>
    private List<int> _carUseLine = new List<int>();
    void Awake()
	{
		Instance = this;
	}

    void Start()
    {
        // InputController broadcasts these three events only while in game and with a single
        // touch.
        EventCenter.AddListener(EventType.GameUiTouchBegin, InputOnMouseDown);
        EventCenter.AddListener(EventType.GameUiTouchEnd, InputOnMouseUp);
        EventCenter.AddListener(EventType.GameUiTouchMove, InputOnMouseHold);
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.TopPanel, UiLayer.MiddleHigh, UiPackageEnum.LogonPackge);
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.LogonPanel, UiLayer.Low, UiPackageEnum.LogonPackge);
        Init();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            PlayerCar.GetComponent<Player>().SpecialProp();
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            PlayerCar.GetComponent<Player>().PropEffect(PropType.Nitrogen);
        }
    }

    /// <summary>
    /// Puts the road segments back at even spacing, resets the speed and time scales, sets the
    /// state to Normal, and parks the car at z 4.69. StartGame later slides the car to z 0.
    /// </summary>
    public void Init()
    {
        InitRoad();
        SetRoadIndex();
        PlayerCar.SetActive(true);
        SetCarModel(Singleton<RoleDataManager>.Instance.CurCarId);
        Speed.MileScale = 1;
        Speed.SpeedScale = 1;
        TimerController.Instance.TimeScale = 1;
        _runMiles = 0;
        NextSpecialTime = 0;
        Singleton<GameConfigManager>.Instance.CurGameState = GameState.Normal;
        PlayerCar.transform.position = new Vector3(0, 0, 4.69f);
        PlayerCar.transform.rotation = Quaternion.identity;
        PlayerCar.GetComponent<Player>().ResetQuaternion();
        Camera.main.transform.position = Singleton<GameConfigManager>.Instance.CameraStartPos;
        CurSceneId = 0;
        Camera.main.fieldOfView = Singleton<GameConfigManager>.Instance.CameraFOV;
    }

    /// <summary>
    /// Every table lookup here uses RoleDataManager.CurLevel, so the level must be set before this
    /// call. CountIsDiamondLevel runs first so that the diamond cap and drop rate are ready before
    /// any enemy can drop loot.
    /// </summary>
    public void StartGame()
    {
        CountIsDiamondLevel();
        _completeMiles = Singleton<TableManager>.Instance.MapLevelTable.GetCompleteMile(Singleton<RoleDataManager>.Instance.CurLevel);
        EnemyCarHpBase = Singleton<TableManager>.Instance.EnemyHpTable.GetEnemyHp(Singleton<RoleDataManager>.Instance.CurLevel, Singleton<RoleDataManager>.Instance.CurCarId);
        Singleton<TableManager>.Instance.EnemyHpTable.SetHpData(Singleton<RoleDataManager>.Instance.CurLevel);
        ObstacleIdList = Singleton<TableManager>.Instance.MapLevelTable.GetObstacleId(Singleton<RoleDataManager>.Instance.CurLevel);
        Singleton<RoleDataManager>.Instance.CurEnemyId = Singleton<TableManager>.Instance.PlayerCarTable.GetEnemyId(Singleton<RoleDataManager>.Instance.CurCarId);
        PlayerCar.GetComponent<Player>().StartGame();
        _enemyCreatePro = 100;
        _lastFireEnemyMile = 0;
        _nextOutGunCar = false;
        CurGold = 0;
        CurDiamond = 0;
        SpecialNum = 0;
        IsShowEnd = 0;
        ResurgenceTimes = 0;
        BeAttacked = false;
        // The car slides from the z 4.69 set in Init to 0 over half a second.
        PlayerCar.transform.DOMoveZ(0, 0.5f);

        Singleton<RoadManager>.Instance.Init();

        TrackEvent.StartLevel((Singleton<RoleDataManager>.Instance.CurLevel).ToString());
    }

    /// <summary>
    /// Only the first failure while in game acts; later calls return early. The lift-finger tween
    /// is killed before the time scale is set to 0.1, so that tween can neither overwrite the
    /// slow-motion value nor open the pause panel.
    /// </summary>
    public void FailedGame()
    {
        if (!Singleton<GameConfigManager>.Instance.IsInGame())
        {
            return;
        }
        DOTween.Kill(DoTweenId.MouseUp);
        TimerController.Instance.TimeScale = .1f;
        Singleton<GameConfigManager>.Instance.ChangeGameState(GameState.GameEnd);
    }

    /// <summary>
    /// Freezes the game timer completely and banks the run's loot. CurLevel is left unchanged, so
    /// the same level is played again.
    /// </summary>
    public void EndGame()
    {
        TimerController.Instance.TimeScale = 0f;
        CountGame();
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.ClearingPanel, UiLayer.Middle, UiPackageEnum.ClearingPackage);
        TrackEvent.FailLevel(Singleton<RoleDataManager>.Instance.CurLevel.ToString());

    }

    /// <summary>
    /// CountGame and the finish event run before CurLevel++, so both use the level just cleared.
    /// The clearing panel opens after the increment.
    /// </summary>
    public void CompleteGame()
    {
        CountGame();
        Singleton<MissionManager>.Instance.CollectMissionNum(7, 1);
        PlayerCar.GetComponent<Player>().Clear();
        TrackEvent.FinishLevel(Singleton<RoleDataManager>.Instance.CurLevel.ToString());
        Singleton<RoleDataManager>.Instance.CurLevel++;
        EventCenter.Broadcast(EventType.Clear);
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.ClearingPanel, UiLayer.Middle, UiPackageEnum.ClearingPackage);
    }

    /// <summary>
    /// Removes every timer owned by this object, such as pending RPG launches, and jumps any
    /// lift-finger tween to its end. Mission 1 gets the distance times 100 as an int through
    /// MaxMissionNum.
    /// </summary>
    private void CountGame()
    {
        TimerController.Instance.Remove(gameObject);
        DOTween.Complete(DoTweenId.MouseUp);
        Singleton<RoleDataManager>.Instance.Gold += CurGold;
        Singleton<RoleDataManager>.Instance.Diamond += CurDiamond;
        Singleton<MissionManager>.Instance.MaxMissionNum(1, (int)(_runMiles * 100));
    }

    public void SetCarModel(string carId)
    {
        PlayerCar.GetComponent<Player>().SetModel(carId);
    }

    /// <summary>
    /// Distance grows by speed times the timer's scale, so slow motion slows progress as well.
    /// </summary>
    public void AddMiles(float curSpeed)
    {
        if (Singleton<GameConfigManager>.Instance.CheckGameState(GameState.InGame))
        {
            _runMiles += curSpeed * TimerController.Instance.TimeScale;
            Singleton<UIManager>.Instance.PlayingPanel.UpdateScore(_runMiles, GetMilePro());
            HardChange();
            // The divisor is 10 minus the level's index in its chapter divided by 3 and floored.
            // At index 6 the divisor is 8, so the flag is set whenever whole-percent progress is
            // 0, 8, 16 and so on.
            if (((int)(_runMiles / _completeMiles * 100) % (10 - Mathf.FloorToInt(Singleton<TableManager>.Instance.MapLevelTable.GetLevelIndexInChapter(Singleton<RoleDataManager>.Instance.CurLevel) / 3))) == 0)
            {
                _nextOutGunCar = true;
            }
            // Completion is held back while in special mode. The run only moves to WaitComplete
            // once special mode has ended.
            if (_runMiles >= _completeMiles && !Singleton<GameConfigManager>.Instance.IsInSpecial)
            {
                Singleton<GameConfigManager>.Instance.ChangeGameState(GameState.WaitComplete);
            }
        }

    }

    public void AddGold(long value)
    {
        CurGold += value;
        Singleton<UIManager>.Instance.PlayingPanel.UpdateGold(CurGold.ToString());
        // Mission 6 counts gold collected; the long amount is cast to int.
        Singleton<MissionManager>.Instance.CollectMissionNum(6, (int)value);
    }

    public void AddDiamond(int value)
    {
        CurDiamond += value;
    }

    /// <summary>
    /// Only decides whether a drop happens; it does not add to CurDiamond. Normally the rate is 0.1
    /// (one roll in a thousand). On a diamond level it starts at 1, and each hit lowers it by 0.2,
    /// to 0.8, then 0.6, and so on, floored at 0.1.
    /// </summary>
    public bool CountDropDiamond()
    {
        if (CurDiamond >= _maxDiamond)
        {
            return false;
        }
        if (Random.Range(0, 100.0f) < _diamondDropPro)
        {
            _diamondDropPro -= .2f;
            _diamondDropPro = _diamondDropPro <= .1f ? .1f : _diamondDropPro;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Progress as a fraction of the level distance; it keeps growing past 1 after the completion
    /// point.
    /// </summary>
    public float GetMilePro()
    {
        return _runMiles / _completeMiles;
    }

    /// <summary>
    /// Works like a conveyor belt: the front segment is moved to RoadDisZ past the back one.
    /// lastRoad is read before the removal, so it is the true tail.
    /// </summary>
    public void ResetRoad()
    {
        GameObject firstRoad = _roadList[0];
        GameObject lastRoad = _roadList[_roadList.Count - 1];
        _roadList.RemoveAt(0);
        firstRoad.transform.position = new Vector3(lastRoad.transform.position.x, lastRoad.transform.position.y, lastRoad.transform.position.z + RoadDisZ);
        _roadList.Add(firstRoad);
        firstRoad.GetComponent<Road>().SetDecoration();
        firstRoad.GetComponent<Road>().SetObstacle();
        // The finish line only appears once no fire enemy is still ahead of the player, so those
        // enemies have to be passed before the level can end.
        if (Singleton<GameConfigManager>.Instance.CheckGameState(GameState.WaitComplete) && !CheckIsHaveFireEnemy())
        {
            firstRoad.GetComponent<Road>().SetEnd();
        }
        CreateEnemy(lastRoad.transform.position.z + RoadDisZ);
        SetRoadIndex();
    }

    /// <summary>
    /// Looks for objects tagged EnemyCar that carry a FireEnemy component and sit at a greater z
    /// than the player car.
    /// </summary>
    public bool CheckIsHaveFireEnemy()
    {
        var fireEnemyArr = GameObject.FindGameObjectsWithTag(TagConfig.EnemyCar);
        for (int i = fireEnemyArr.Length - 1; i >= 0; i--)
        {
            var fireEnemy = fireEnemyArr[i];
            if (fireEnemy != null && fireEnemy.GetComponent<FireEnemy>() != null)
            {
                if (fireEnemy.transform.position.z > PlayerCar.transform.position.z)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Spawns one road length beyond the current tail segment.
    /// </summary>
    public void CreateEnemy()
    {
        GameObject lastRoad = _roadList[_roadList.Count - 1];
        CreateEnemy(lastRoad.transform.position.z + RoadDisZ);
    }

    /// <summary>
    /// Does nothing while waiting to complete, below level 7, or in special mode. Each table row
    /// gives a launch delay in [0] and a mode in [1]. Mode 1 fires at the fixed x in [2]; any other
    /// mode aims at the player's x at launch time. Rockets appear at y 0.5 and z 20.
    /// </summary>
    public void CreateRpg(string id)
    {
        if (Singleton<GameConfigManager>.Instance.CheckGameState(GameState.WaitComplete) || Singleton<RoleDataManager>.Instance.CurLevel < 7 || Singleton<GameConfigManager>.Instance.IsInSpecial)
        {
            return;
        }
        float time = TimerController.Instance.RunTime;
        var rpgList = Singleton<TableManager>.Instance.RpgTable.GetAllRpg(id);
        rpgList.ForEach((floats) =>
        {
            // time keeps the latest launch moment. With RunTime 10 and delays 1 and 3 it ends at
            // 13, so RpgEndTime becomes 17. With no rows it stays at RunTime.
            time = System.Math.Max(time, TimerController.Instance.RunTime + floats[0]);
            TimerController.Instance.AddDelayTimer(gameObject, floats[0], () =>
            {
                // The state is checked again at launch, because the run may have ended or changed
                // mode during the delay.
                if (Singleton<GameConfigManager>.Instance.CheckGameState(GameState.WaitComplete) || !Singleton<GameConfigManager>.Instance.IsInGame() || Singleton<GameConfigManager>.Instance.IsInSpecial) { return; }
                XChange.SoundService.sharedInstance.PlayCilp(SoundType.Caveat2, 0.5f);
                GameObject rpg = Instantiate(AssetController.Instance.Rpg);
                rpg.transform.position = new Vector3(floats[1] == 1 ? floats[2] : PlayerCar.transform.position.x, .5f, 20);
                rpg.GetComponent<RPG>().Init((int)floats[1]);
            }, true);
        });
        // RoadManager's RPG window ends 4 seconds after the last rocket is due: the current run time
        // plus the longest delay.
        Singleton<RoadManager>.Instance.RpgEndTime = time + 4;
    }

    /// <summary>
    /// Kills the lift-finger tween first so it cannot change the time scale during the switch, then
    /// freezes time while the backdrop is swapped. Scene 1 doubles SpeedScale and scene 0 leaves
    /// special mode.
    /// </summary>
    public void ChangeScene(int id)
    {
        DOTween.Kill(DoTweenId.MouseUp);
        PlayerCar.GetComponent<Player>().ChangeShow(id);
        TimerController.Instance.TimeScale = 0f;
        SceneBacks[CurSceneId].SetActive(false);
        SceneBacks[id].SetActive(true);
        CurSceneId = id;
        EventCenter.Broadcast(EventType.Clear);
        if (id == 1)
        {
            Speed.SpeedScale = 2f;
        }
        else if (id == 0)
        {
            Singleton<GameConfigManager>.Instance.IsInSpecial = false;
        }
        // Lane reservations are cleared and every segment is reset. Enemies are then spawned on
        // segments at least 5 units ahead of the player; CreateEnemy still returns early unless
        // the state is InGame.
        Singleton<RoadManager>.Instance.ClearUseLine();
        _roadList.ForEach((road) =>
        {
            road.GetComponent<Road>().ResetScene();
            if (road.transform.position.z - PlayerCar.transform.position.z >= 5)
            {
                CreateEnemy(road.transform.position.z);
            }
        });
        TimerController.Instance.AddDelayTimer(this.gameObject, 0.1f, () =>
        {
            _roadList.ForEach((road) =>
            {
                var oneRoad = road.GetComponent<Road>();
            });
            // If the pause panel is open, time goes back to the slowed 0.02 that a lifted finger
            // leaves it at. Otherwise it eases back to 1 over half a second.
            if (!Singleton<UIManager>.Instance.IsWindowOpen(UiEnum.PausePanel))
            {
                DOTween.To(() => TimerController.Instance.TimeScale, x => TimerController.Instance.TimeScale = x, 1, 0.5f);
            }
            else
            {
                TimerController.Instance.TimeScale = 0.02f;
            }
            Singleton<UIManager>.Instance.CloseWindow(UiEnum.ChangeSceneMaskPanel);
        }, false);
    }

    /// <summary>
    /// Counts down levels until the next diamond level. The first call picks 2 to 5 (the int Range
    /// excludes 6). If it picks 3, the next three starts count 2, 1 and 0, and the start after that
    /// is a diamond level. On a diamond level the cap is 3 + chapter / 2 (chapter 4 gives 5) and
    /// the drop rate is 1%.
    /// </summary>
    private void CountIsDiamondLevel()
    {
        _diamondDropPro = .1f;
        _maxDiamond = 2;
        if (_nextDiamondLevel == -1)
        {
            _nextDiamondLevel = UnityEngine.Random.Range(2, 6);
        }
        else if (_nextDiamondLevel == 0)
        {
            _maxDiamond = 3 + Singleton<TableManager>.Instance.MapLevelTable.GetCurChapter(Singleton<RoleDataManager>.Instance.CurLevel) / 2;
            _diamondDropPro = 1f;
            _nextDiamondLevel = UnityEngine.Random.Range(2, 6);
        }
        else
        {
            _nextDiamondLevel--;
        }
    }

    /// <summary>
    /// Uses the children of RoadGroup in hierarchy order and clears obstacles and end markers left
    /// from a previous run.
    /// </summary>
    private void InitRoad()
    {
        _roadList.Clear();
        for (var i = 0; i < RoadGroup.transform.childCount; i++)
        {
            var road = RoadGroup.transform.GetChild(i).gameObject;
            road.transform.position = new Vector3(0f, 0f, i * RoadDisZ);
            var oneRoad = road.GetComponent<Road>();
            oneRoad.SetIndex(i);
            oneRoad.SetDecoration();
            oneRoad.RemoveObstacle();
            oneRoad.CancelEnd();
            _roadList.Add(road);
        }
    }

    /// <summary>
    /// After recycling, this renumbers the segments so each index matches its list position, with
    /// the front segment at 0.
    /// </summary>
    private void SetRoadIndex()
    {
        int index = 0;
        _roadList.ForEach((road) =>
        {
            road.GetComponent<Road>().SetIndex(index);
            index++;
        });
    }

    /// <summary>
    /// The first press while in ClickStart starts the run and applies the start props. Every press
    /// closes the pause panel, stops the slow-down tween and restores full time speed.
    /// </summary>
    public void InputOnMouseDown()
    {
        if (Singleton<GameConfigManager>.Instance.CheckGameState(GameState.ClickStart))
        {
            Singleton<GameConfigManager>.Instance.ChangeGameState(GameState.InGame);
            UseStartProp();
        }
        HidePauseUi();
        DOTween.Kill(DoTweenId.MouseUp);
        TimerController.Instance.TimeScale = 1;
    }

    public void InputOnMouseHold()
    {
    }

    /// <summary>
    /// Eases time from its current scale to 0.02 over 1.5 seconds and opens the pause panel at the
    /// end. The MouseUp id lets other methods kill or complete this tween.
    /// </summary>
    public void InputOnMouseUp()
    {
        DOTween.To(() => TimerController.Instance.TimeScale, x => TimerController.Instance.TimeScale = x, 0.02f, 1.5f).SetId(DoTweenId.MouseUp).onComplete = ShowPauseUi;
    }

    private void ShowPauseUi()
    {
        // Reuses the panel instance if it is already open; otherwise opens a new one.
        if (Singleton<UIManager>.Instance.TryGetOpeningWindow(UiEnum.PausePanel, out PausePanel pausePanel))
        {
            pausePanel.Open();
        }
        else
        {
            Singleton<UIManager>.Instance.OpenWindow(UiEnum.PausePanel, UiLayer.Middle, UiPackageEnum.PausePackage);
        }
    }

    private void HidePauseUi()
    {
        if (Singleton<UIManager>.Instance.TryGetOpeningWindow(UiEnum.PausePanel, out PausePanel pausePanel))
        {
            pausePanel.Close();
        }
    }
    /// <summary>
    /// MileScale rises linearly and reaches its maximum at half the level distance. With a maximum
    /// of 3 and a level of 1000, a distance of 250 gives 1.5, 500 or more gives 3, and 100 gives
    /// 0.6, which is clamped to 1.
    /// </summary>
    public void HardChange()
    {
        Speed.MileScale = Mathf.Clamp(_runMiles * 2 / _completeMiles * Speed.MaxMileScale, 1, Speed.MaxMileScale);

    }

    /// <summary>
    /// Each recognized id applies one effect and logs it; other ids are ignored. Clearing the list
    /// means the props are used only once.
    /// </summary>
    private void UseStartProp()
    {
        StartPropArr.ForEach((propId) =>
        {
            if (propId == "303002")
            {
                PlayerCar.GetComponent<Player>().AddShield();
                TrackEvent.Event("UseStartProp", "Shield");
            }
            else if (propId == "303001")
            {
                PlayerCar.GetComponent<Player>().AddDoubleGold();
                TrackEvent.Event("UseStartProp", "DoubleGold");
            }
            else if (propId == "303000")
            {
                PlayerCar.GetComponent<Player>().AddStartRunEffect();
                TrackEvent.Event("UseStartProp", "StartRun");
            }
        });
        StartPropArr.Clear();
    }

    /// <summary>
    /// Opens the mask panel with argument 1 and registers a repeating timer on the helicopter
    /// object. Each tick fires four follow bullets at x offsets -1, -0.4, 0.4 and 1 from the
    /// helicopter. When the timer finishes, timers keyed to the helicopter are removed, the mask is
    /// opened with 0, and SpeedScale returns to 1 after 0.2 seconds.
    /// </summary>
    public void Helicopter(GameObject helicopter)
    {
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.ChangeSceneMaskPanel, UiLayer.High, UiPackageEnum.PublicPackage, 1);
        var bulletSource = Singleton<TableManager>.Instance.FunnelTable.GetBulletId((int)FunnelType.FollowFunnel);

        TimerController.Instance.AddTimer(helicopter, 0.2f, 35, () =>
        {
            var posList = new float[] { -1, -.4f, .4f, 1 };
            for (int i = 0; i < 4; i++)
            {
                GameObject bullet = ObjectPoolManager.Instance.SafePopWithPath(bulletSource, AssetController.BulletSourcePath + bulletSource);
                bullet.transform.position = new Vector3(helicopter.transform.position.x + posList[i], 1.7f, .2f);
                bullet.GetComponent<FollowBullet>().Init(100000);
            };
        }, true, () =>
        {
            TimerController.Instance.Remove(helicopter);
            Singleton<UIManager>.Instance.OpenWindow(UiEnum.ChangeSceneMaskPanel, UiLayer.High, UiPackageEnum.PublicPackage, 0);
            TimerController.Instance.AddDelayTimer(helicopter, 0.2f, () =>
            {
                Speed.SpeedScale = 1;
                TimerController.Instance.Remove(helicopter);
            }, false, true);
        }, 0.2f, false);
    }

    /// <summary>
    /// Performs at most one action per call, in priority order. At level 5 only the one-time rate
    /// panel is considered; a stored flag keeps it from showing again. Otherwise the first pending
    /// guide starts, or else a pending chest is shown from level 5 on and then cleared.
    /// </summary>
    public void IsGuide()
    {
        if (Singleton<RoleDataManager>.Instance.CurLevel == 5)
        {
            if (LocalDataTool.GetSecretString("ShowRatePanel", string.Empty) == string.Empty)
            {
                Singleton<UIManager>.Instance.OpenWindow(UiEnum.RatePanel, UiLayer.Middle, UiPackageEnum.OptionPackage);
                LocalDataTool.SetSecretString("ShowRatePanel", "1");
            }
            
        }
        else if (Singleton<GuideManager>.Instance.CheckIsGuide(GuideId.Modified, 0))
        {
            Singleton<GuideManager>.Instance.StartGuide(GuideId.Modified);
        }
        else if (Singleton<GuideManager>.Instance.CheckIsGuide(GuideId.Aircraft, 0))
        {
            Singleton<GuideManager>.Instance.StartGuide(GuideId.Aircraft);
        }
        else if (Singleton<GuideManager>.Instance.CheckIsGuide(GuideId.SpecialProp1, 0))
        {
            Singleton<GuideManager>.Instance.StartGuide(GuideId.SpecialProp1);
        }
        else if (Singleton<GuideManager>.Instance.CheckIsGuide(GuideId.SpecialProp2, 0))
        {
            Singleton<GuideManager>.Instance.StartGuide(GuideId.SpecialProp2);
        }
        else if (Singleton<GuideManager>.Instance.CheckIsGuide(GuideId.SpecialProp3, 0))
        {
            Singleton<GuideManager>.Instance.StartGuide(GuideId.SpecialProp3);
        }
        else if (Singleton<GuideManager>.Instance.CheckIsGuide(GuideId.SpecialMission, 0))
        {
            Singleton<GuideManager>.Instance.StartGuide(GuideId.SpecialMission);
        }
        else if (Singleton<GuideManager>.Instance.CheckIsGuide(GuideId.MissionComplete, 0))
        {
            Singleton<GuideManager>.Instance.StartGuide(GuideId.MissionComplete);
        }
        else if (Singleton<GuideManager>.Instance.CheckIsGuide(GuideId.BuyNewCar, 0))
        {
            Singleton<GuideManager>.Instance.StartGuide(GuideId.BuyNewCar);
        }
        else if (ChestId != string.Empty && Singleton<RoleDataManager>.Instance.CurLevel >= 5)
        {
            Singleton<UIManager>.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).ShowBoxOut(ChestId);
            ChestId = string.Empty;
        }
    }

    /// <summary>
    /// Spawns two bands of cars around z. Band 0 falls roughly between -10 and -2, band 1 between
    /// -5 and 7. Each band prefers lanes the previous band did not use. Outside special mode a band
    /// has 1 to 2 + percent/30 cars; at 65% that is 1 to 4. Special mode gives 3 or 4. Spawning
    /// stops early when RoadManager has no free lanes.
    /// </summary>
    private void CreateEnemy(float z)
    {
        if (!Singleton<GameConfigManager>.Instance.CheckGameState(GameState.InGame)) { return; }
        for (int i = 0; i < 2; i++)
        {
            // Copy the previous band's lanes before clearing them, because both GetRandomLine and
            // the z ranges below need that list.
            var lastCarUseLines = Global.DeepCopy(_carUseLine);
            _carUseLine.Clear();
            int minEnemyNum = 1;
            int maxEnemyNum = 2;
            float pro = _runMiles / _completeMiles;
            maxEnemyNum += (int)(pro * 100) / 30;
            int createCarNum = Singleton<GameConfigManager>.Instance.IsInSpecial ? UnityEngine.Random.Range(3, 5) : UnityEngine.Random.Range(minEnemyNum, maxEnemyNum + 1);
            var canUseLine = Singleton<RoadManager>.Instance.GetCanUseLine();
            var selectEnemyIdList = new List<string>();
            var useLineDir = new Dictionary<int, int>();
            // Fire waves start from level 2 and are only considered for a band's first pick, since
            // this flag is cleared after it.
            bool isInit = Singleton<RoleDataManager>.Instance.CurLevel >= 2;
            int specialCar = 1;
            while (createCarNum > 0)
            {
                if (canUseLine.Count < 1)
                {
                    break;
                }
                int createPos = GetRandomLine(lastCarUseLines, canUseLine);

                if (useLineDir.ContainsKey(createPos))
                {
                    useLineDir[createPos]++;
                }
                else
                {
                    useLineDir.Add(createPos, 1);
                }
                canUseLine.Remove(createPos);
                _carUseLine.Add(createPos);
                var milePro = GetMilePro();
                // A wave needs the first band, at least 20% progress, the flag from AddMiles, and
                // a new tenth of progress. The number of fire cars is Range(floor(p/0.4),
                // floor(p/0.2)), where the upper bound is excluded: at p = 0.5 it is always 1, and
                // at p = 0.3 it is 0.
                if (isInit && milePro >= .2 && _nextOutGunCar && _lastFireEnemyMile != (int)(milePro * 10) && selectEnemyIdList.Count <= Mathf.FloorToInt(milePro / .2f) && i == 0)
                {
                    _nextOutGunCar = false;
                    var num = UnityEngine.Random.Range(Mathf.FloorToInt(milePro / .4f), Mathf.FloorToInt(milePro / .2f));
                    isInit = false;
                    for (int j = 0; j < num; j++)
                    {
                        selectEnemyIdList.Add(AssetController.Instance.FireEnemyPrefab.name);
                        createCarNum--;

                    }
                    _lastFireEnemyMile = (int)(milePro * 10);
                }
                else
                {
                    createCarNum--;
                    isInit = false;
                    string enemyId;
                    // Roll in [0, _enemyCreatePro): below 65 gives a normal car, 65 to 79 an oil
                    // car, 80 to 89 a money car. Rolls of 90 or more give an HP car only after the
                    // player has been attacked. Once the bound drops to 90, no HP cars appear.
                    int num = UnityEngine.Random.Range(0, _enemyCreatePro);
                    if (num < 65)
                    {
                        // A mission car replaces a normal car at most once per band, when the
                        // extra roll lands on 901 to 999.
                        if (Singleton<MissionManager>.Instance.IsCreateMCar() && !Singleton<GameConfigManager>.Instance.IsInSpecial && specialCar > 0 && UnityEngine.Random.Range(0, 1000) > 900)
                        {
                            specialCar--;
                            enemyId = AssetController.Instance.MissionEnemyPrefab.name;
                        }
                        else 
                        {
                            enemyId = AssetController.Instance.NormalEnemyCarPrefab.name;
                        }
                    }
                    else if (num < 80)
                    {
                        enemyId = AssetController.Instance.OilCarPrefab.name;
                    }
                    else if (num < 90)
                    {
                        enemyId = AssetController.Instance.MoneyCarPrefab.name;
                    }
                    else if (BeAttacked)
                    {
                        enemyId = AssetController.Instance.HpCarPrefab.name;
                        _enemyCreatePro -= 2;
                    }
                    else
                    {
                        enemyId = AssetController.Instance.NormalEnemyCarPrefab.name;
                    }
                    selectEnemyIdList.Add(enemyId);
                }
            }
            // Each lane gets one randomly chosen car from the selected ids. The z margin is half
            // the car's collider y divided by 0.05, times the base z speed, halved. This keeps
            // cars on a lane reused from the last band clear of each other.
            Speed speed = new Speed(Singleton<GameConfigManager>.Instance.BaseSpeed);
            foreach (var item in useLineDir)
            {
                if (selectEnemyIdList.Count <= 0)
                {
                    break;
                }
                for (int k = 0; k < item.Value; k++)
                {
                    string enemyId = selectEnemyIdList[UnityEngine.Random.Range(0, selectEnemyIdList.Count)];
                    selectEnemyIdList.Remove(enemyId);
                    GameObject enemyCar = ObjectPoolManager.Instance.NotSafePop(enemyId);
                    enemyCar.GetComponent<EnemyCarBase>().Init();
                    if (enemyId == AssetController.Instance.FireEnemyPrefab.name)
                    {
                        // Fire cars reserve their lane with RoadManager so later picks skip it.
                        Singleton<RoadManager>.Instance.AddUseLine(item.Key);
                        enemyCar.GetComponent<FireEnemy>().SetUseLine(item.Key);
                    }
                    var posZ = 0f;
                    var offset = enemyCar.GetComponent<BoxCollider>().size.y * .5f;
                    var boderSize = offset / .05f;
                    var posZOffset = Mathf.Abs(speed.z * boderSize) * .5f;
                    if (i == 0)
                    {
                        var zOffset = lastCarUseLines.Contains(item.Key) ? -7 + posZOffset : -10;
                        posZ = UnityEngine.Random.Range(zOffset, -2 - posZOffset);
                    }
                    else if (i == 1)
                    {
                        var zOffset = lastCarUseLines.Contains(item.Key) ? 2 + posZOffset : -5;

                        posZ = UnityEngine.Random.Range(zOffset, 7 - posZOffset);
                    }
                    enemyCar.transform.position = new Vector3(item.Key, 0, z + posZ);
                }
            }
        }
    }

    /// <summary>
    /// Returns a random lane from leftLines that the last band did not use. If every remaining lane
    /// was used, any remaining lane is picked. The caller removes the chosen lane.
    /// </summary>
    private int GetRandomLine(List<int> lastCarUseLines, List<int> leftLines)
    {
        if (lastCarUseLines.Count == 0)
        {
            return Global.ArrRandom<int>(leftLines);
        }
        else
        {
            var cacheLines = new List<int>();
            foreach (var lineId in leftLines)
            {
                if (!lastCarUseLines.Contains(lineId))
                {
                    cacheLines.Add(lineId);
                }
            }
            return cacheLines.Count > 0 ? Global.ArrRandom(cacheLines) : Global.ArrRandom(leftLines);
        }
    }
}
