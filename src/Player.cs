/*
 * Drives the player's car during a run. It turns touch events into sideways movement and tilt,
 * starts and stops the main gun, sub gun and up to two funnel helpers, and reacts to trigger hits
 * from obstacles, props, enemy bullets, enemy cars and the finish line. Init derives attack,
 * health, gold multiplier and speed from the car table row and the owned car's upgrade levels, and
 * the rest of the class reads these fields. Timed effects such as the attack boost, funnels,
 * magnet, nitrogen run, revival invincibility and special items are TimeBuff entries in the
 * BuffManager, and each entry's end callback undoes what its pickup changed. Whether a
 * FastRun-tagged buff is active controls invincibility, input blocking and part of the collision
 * handling.
 */
using System;
using System.Resources;
using UnityEngine;
using Random = System.Random;
using DG.Tweening;
using LitJson;
using MoreMountains.NiceVibrations;
using BaseClass;
using EventType = BaseClass.EventType;
using XChange;

public class Player : MoveableGameObject, InputInterface
{
    public GameObject Model;
    /// <summary>
    /// Local offset under RotateNode used for the car model and for each effect parented there, so
    /// they line up with the car.
    /// </summary>
    private Vector3 _zeroPos = new Vector3(0, 0, 0.567f);
    public BuffManager BuffManager;

    public GameObject SubGun;
    public GameObject RotateNode;
    public GameObject EndTrailEffect;
    public GameObject[] Skills;

    private int _curShowId;
    private string _curCarId;
    private PlayerCarData _playerCarData;
    private CarData _carData;

    /// <summary>
    /// Normal trigger box size. FastRunEffect enlarges the collider, and both its buff end callback
    /// and ChangeShow put this size back.
    /// </summary>
    private Vector3 colliderSize = new Vector3(0.51f, 0.6f, 1.16f);

    /// <summary>
    /// Shot count and attack handed to the main gun. ReSetShoot rebuilds both from _baseAtk and the
    /// gun tier whenever shooting starts or the attack buff starts or ends.
    /// </summary>
    private int _bulletNum;
    private float _baseAtk;
    private float _atk;
    /// <summary>
    /// Multiplier for picked-up gold. Init sets it from the table's Coins percentage, AddDoubleGold
    /// doubles it and SpecialProp adds a bonus for a limited time.
    /// </summary>
    private float _goldPro;
    private float _curHp;
    /// <summary>
    /// Shield points are spent before health. Each AddShield call adds 30.
    /// </summary>
    private float _curShield;
    private float _maxHp;
    private float _curSpeed;
    private bool _isInvincible;
    /// <summary>
    /// Counts Finish trigger hits: the first starts the win sequence and later ones run the closing
    /// camera animation.
    /// </summary>
    private int _finishTimes;

    /// <summary>
    /// While true, InputOnMouseHold ignores finger movement; it is set during the 0.5 second
    /// nitrogen intro.
    /// </summary>
    private bool _noMove;

    /// <summary>
    /// Funnel slots, null when empty. GetFunnel fills them and FunnelOut empties them.
    /// </summary>
    private Funnel _leftFunnel;
    private Funnel _rightFunnel;

    private SubGun _subGun;
    private MainGun _mainGun;

    /// <summary>
    /// Large car model shown during a nitrogen run. It is instantiated on first use and reused
    /// afterwards.
    /// </summary>
    private GameObject _bigCarModel;
    private float _needMoveX;

    
    /// <summary>
    /// Builds the buff manager and caches both guns before Start calls Init, which uses the two gun
    /// components.
    /// </summary>
    private void Awake()
    {
        BuffManager = new BuffManager(gameObject);
        _subGun = GetComponent<SubGun>();
        _mainGun = GetComponentInChildren<MainGun>();
    }

    private void Start()
    {
        // Touch events from the game UI reach the InputInterface methods below, which drive
        // shooting and steering.
        EventCenter.AddListener(EventType.GameUiTouchBegin, InputOnMouseDown);
        EventCenter.AddListener(EventType.GameUiTouchEnd, InputOnMouseUp);
        EventCenter.AddListener(EventType.GameUiTouchMove, InputOnMouseHold);
        
        Init(Singleton<RoleDataManager>.Instance.CurCarId);
    }

    private void OnTriggerEnter(Collider other)
    {
        var obj = other.gameObject;
        if (obj.CompareTag(EnumConfig.TagConfig.Obstacle))
        {
            // Obstacles whose name contains CloseCheck only add a near-miss mission tick. Other
            // obstacles are exploded and hidden while the car is invincible, and kill the car
            // otherwise.
            if (other.gameObject.name.Contains("CloseCheck"))
                Singleton<MissionManager>.Instance.CollectMissionNum(3, 1);
            else if (CheckIsInvincible())
            {
                Singleton<EffectManager>.Instance.PlayCarExplosion(obj.transform.position);
                obj.SetActive(false);
                
            }
            else
                PlayerDie();
        }
        else if (obj.CompareTag(EnumConfig.TagConfig.Prop))
        {
            // The effect is applied before the prop is released, because currency and mission
            // props are read through the passed object.
            PropEffect(other.gameObject.GetComponent<PropBase>().GetPropType(), other.gameObject);
            other.gameObject.GetComponent<PropBase>().Destroy();
        }
        else if (obj.CompareTag(EnumConfig.TagConfig.EnemyBullet))
        {
            BeAttack(other.gameObject.GetComponent<BulletBase>().GetAtk());
            other.gameObject.GetComponent<BulletBase>().Destroy();
        }
        else if (obj.CompareTag(EnumConfig.TagConfig.EnemyCar))
        {
            // Outside a nitrogen run an enemy car deals floor(20 × (1 + mile progress)) damage and
            // is destroyed; a progress of 0.35 gives 27. During the run it is knocked away
            // instead.
            if (!BuffManager.HasBuff(BuffTagTypes.FastRun))
            {
                BeAttack(Mathf.Floor(20 * (1 + GameController.Instance.GetMilePro())));
                other.gameObject.GetComponent<EnemyCarBase>().CarDestroy();
            }
            else
            {
                // 0 when the enemy is to the player's left, otherwise 1; CarFly receives this
                // value.
                int status;
                if (other.transform.position.x < transform.position.x)
                    status = 0;
                else
                    status = 1;
                other.gameObject.GetComponent<EnemyCarBase>().CarFly(status);
            }
        }

        else if (obj.CompareTag(EnumConfig.TagConfig.Finish))
        {
            // The finish line only has an effect in the completion states checked inside
            // CompleteAni.
            CompleteAni();
        }
    }

    /// <summary>
    /// Resets per-run state from the table row and upgrade levels. For example, GunAtt 5 at main
    /// gun level 4 gives base attack 20, armor level 3 with table Hp 100 gives 130 health, and
    /// Coins 120 gives a gold multiplier of 1.2.
    /// </summary>
    public void Init(string carId)
    {
        ResetQuaternion();
        _isInvincible = false;
        _playerCarData = Singleton<TableManager>.Instance.PlayerCarTable.GetData(carId);
        _carData = Singleton<RoleDataManager>.Instance.GetCarData(carId);
        _baseAtk = _playerCarData.GunAtt * _carData.MainGunLevel;
        _maxHp = _carData.ArmorLevel * 10 + _playerCarData.Hp;
        _curShield = 0;
        _finishTimes = 0;
        _curHp = _maxHp;
        _goldPro = _playerCarData.Coins/100f;
        // Speed × (0.55 + 0.03 × gun level) / 3600. Speed 120 at level 5 gives 120 × 0.70 / 3600 ≈
        // 0.0233, and AddMiles adds a tenth of this on each 0.1 second tick.
        _curSpeed = _playerCarData.Speed * (0.55f + _carData.MainGunLevel * 0.03f) / 3600f;
        // Both guns are initialised after the car data above has been loaded, because they receive
        // it.
        _subGun.Init(_carData, _playerCarData);
        _mainGun.Init(_carData.MainGunLevel);
        _curCarId = carId;
        EndTrailEffect.SetActive(false);
    }

    /// <summary>
    /// Replaces the shown model with the one for carId and applies the current skin's texture
    /// through a MaterialPropertyBlock, which overrides the texture for this renderer only and
    /// leaves the shared material unchanged.
    /// </summary>
    public void SetModel(string carId)
    {
        Destroy(Model);
        Model = AssetController.Instance.GetPlayerCarModel(carId);
        Model.transform.SetParent(RotateNode.transform);
        Model.transform.localPosition = _zeroPos;
        Model.transform.localRotation = Singleton<GameConfigManager>.Instance.BaseRotation;

        var mesh = Model.GetComponent<MeshRenderer>();
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        mesh.GetPropertyBlock(block);
        block.SetTexture("_MainTex",AssetController.Instance.GetPlayerCarTexture(carId, Singleton<RoleDataManager>.Instance.CurSkinId));
        mesh.SetPropertyBlock(block);

        var carData = Singleton<RoleDataManager>.Instance.GetCarData(carId);
        // Gun tier: levels 1–4 give 1, 5–8 give 2, 9–12 give 3, 13–15 give 4, and 16 is forced to
        // 5, because (16 − 1) / 4 + 1 would give 4.
        var texId = (carData.MainGunLevel == 16 ? 4 : (carData.MainGunLevel - 1) / 4) + 1;
        _mainGun.SetGunModel(texId, carData.MainGunLevel);

        // The sub gun object is shown only if it has been bought.
        SubGun.SetActive(carData.IsBuySubGun);

        _subGun.SetTex(carData.SubGunLevel);
    }

    public void StartGame()
    {
        Init(Singleton<RoleDataManager>.Instance.CurCarId);
        // Mileage ticks every 0.1 seconds, which matches the 0.1 factor inside AddMiles.
        TimerController.Instance.AddTimer(gameObject, 0.1f, -1, AddMiles, true, true);
    }

    public void StartShoot()
    {
        // ReSetShoot runs first so the main gun starts with the current bullet count and attack,
        // including any attack buff.
        ReSetShoot();
        _mainGun.StartShoot(_bulletNum, _atk);
        _subGun.StartShoot();
        // Funnel slots may be empty.
        if (_leftFunnel)
            _leftFunnel.StartShoot();
        if (_rightFunnel)
            _rightFunnel.StartShoot();
    }

    public void CancelShoot()
    {
        _mainGun.CancelShoot();
        _subGun.CancelShoot();
        if (_leftFunnel)
            _leftFunnel.CancelShoot();
        if (_rightFunnel)
            _rightFunnel.CancelShoot();
    }

    /// <summary>
    /// 点击
    /// </summary>
    public void InputOnMouseDown()
    {
        // During a nitrogen run or special phase a touch neither shoots nor sets the steering
        // anchor.
        if(BuffManager.HasBuff(BuffTagTypes.FastRun) ||Singleton<GameConfigManager>.Instance.IsInSpecial)
            return;
        
        StartShoot();
        // InputOnMouseHold measures movement from this position.
        _lastMousePos = InputController.Instance.GetFingerPos();
    }
    /// <summary>
    /// 松开
    /// </summary>
    public void InputOnMouseUp()
    {
        CancelShoot();
        
        // ChangeRotation(0) adds no tilt but restarts the short timer that eases the car back to
        // level.
        _lastMousePos = new Vector3();
        ChangeRotation(0f);
    }

    public float CameraMaxMoveX = 0.05f;
    private Vector3 _lastMousePos = Vector3.zero;
    /// <summary>
    /// 按住
    /// </summary>
    public void InputOnMouseHold()
    {
        var pos = transform.position;
        var curMousePos = InputController.Instance.GetFingerPos();
        if (_noMove)
            return;
        // The car moves by the same horizontal distance as the finger and stays within ±2.5. For
        // example, at x 2.4 a delta of 0.3 stops at 2.5.
        var moveX = curMousePos.x - _lastMousePos.x;
        ChangeRotation(moveX);
        transform.position = new Vector3(Mathf.Clamp(pos.x + moveX,-2.5f, 2.5f), pos.y, pos.z);
        _lastMousePos = curMousePos;
    }

    private void FixedUpdate()
    {
        if (!BuffManager.HasBuff(BuffTagTypes.FastRun))
        {
        }
    }

    /// <summary>
    /// Id of the pending ChangeRotationBack timer; it is Int32.MinValue before any timer has been
    /// created.
    /// </summary>
    private int _timerId = Int32.MinValue;
    /// <summary>
    /// Tilt limits in degrees. SetMaxRotation overwrites both for forms 0 and 1 on every
    /// ChangeRotation call.
    /// </summary>
    private float _maxAngleY = 10f;
    public float _maxAngleZ = 13f;
    
    /// <summary>
    /// Time a full-limit tilt takes to return to level; smaller tilts return in proportionally less
    /// time.
    /// </summary>
    private float _changeRotationTime = 0.22f;
    private float moveSpeed = 1f;
    /// <summary>
    /// Adds a tilt increment that follows the finger delta, then schedules the return to level.
    /// </summary>
    private void ChangeRotation(float moveX)
    {
        SetMaxRotation();
        TimerController.Instance.Remove(_timerId);
        
        DOTween.Kill(EnumConfig.DoTweenId.CarChangeRotate);
        DOTween.Kill(EnumConfig.DoTweenId.FunnelChangeRotate);

        // Form 0 with moveX 0.05 gives Y = 10 × 0.05 = 0.5° and Z = 0, because the Z limit is 0 in
        // that form. A moveX of 2 would give 20°, which the next lines clamp to 10°.
        var angleTempY = _maxAngleY * (moveX / moveSpeed);
        var angleTempZ = -_maxAngleZ * (moveX / moveSpeed);

        angleTempY = Mathf.Abs(angleTempY) > _maxAngleY ? _maxAngleY * Global.GetSign(angleTempY) : angleTempY;
        angleTempZ = Mathf.Abs(angleTempZ) > _maxAngleZ ? _maxAngleZ * Global.GetSign(angleTempZ) : angleTempZ;

        // Euler angles are converted to signed degrees (355 becomes −5) so their size and
        // direction can be compared with the increment.
        var curNodeAngleY = GetAngle(RotateNode.transform.rotation.eulerAngles.y);
        var curNodeAngleZ = GetAngle(RotateNode.transform.rotation.eulerAngles.z);
        //只允许最大左右倾
        angleTempY =  (Mathf.Abs(curNodeAngleY) < _maxAngleY || Global.HasOppositeSigns(curNodeAngleY, angleTempY)) ? angleTempY : 0;
        angleTempZ =  (Mathf.Abs(curNodeAngleZ) < _maxAngleZ || Global.HasOppositeSigns(curNodeAngleZ, angleTempZ)) ? angleTempZ : 0;
        // Rotate adds to the current rotation instead of setting it, which is why the limit check
        // above is needed. Repeated moves in one direction stop adding tilt once the limit is
        // reached, while moves back toward level still apply.
        RotateNode.transform.Rotate(new Vector3(0, angleTempY, angleTempZ));
        // Funnels receive the Y increment as a fraction of the limit.
        ChangeFunnelRotation(angleTempY / _maxAngleY);

        // Each call removes the previous timer first, so the return to level starts only after
        // 0.04 seconds pass with no further ChangeRotation call.
        _timerId = TimerController.Instance.AddDelayTimer(gameObject, 0.04f, ChangeRotationBack, true, true);
    }

    /// <summary>
    /// Tweens RotateNode back to zero over a time proportional to the current tilt. In form 0 a Y
    /// tilt of 5° takes 5 / 10 × 0.22 = 0.11 seconds. For forms other than 0 and 1 returnTime stays
    /// 0, so the node is set level at once.
    /// </summary>
    private void ChangeRotationBack()
    {
        DOTween.Kill(EnumConfig.DoTweenId.CarChangeRotate);
        DOTween.Kill(EnumConfig.DoTweenId.FunnelChangeRotate);

        float returnTime = 0;

        if (_curShowId == 0)
        {
            var curNodeAngleY = RotateNode.transform.rotation.eulerAngles.y;
            curNodeAngleY = GetAngle(curNodeAngleY);
            
            returnTime = Mathf.Abs(curNodeAngleY) / _maxAngleY * _changeRotationTime;
        }
        else if (_curShowId == 1)
        {
            var curNodeAngleZ = RotateNode.transform.rotation.eulerAngles.z;
            curNodeAngleZ = GetAngle(curNodeAngleZ);
            
            returnTime = Mathf.Abs(curNodeAngleZ) / _maxAngleZ * _changeRotationTime;
            
        }
        RotateNode.transform.DORotate(Vector3.zero, returnTime).SetId(EnumConfig.DoTweenId.CarChangeRotate);
        // Funnels reset over the same duration as the car.
        ChangeFunnelRotation(returnTime, 1);
    }

    /// <summary>
    /// Form 0 tilts on Y only, with a Z limit of 0; form 1 tilts on both axes. Other ids keep the
    /// limits that were last set.
    /// </summary>
    private void SetMaxRotation()
    {
        if (_curShowId == 0)
        {
            _maxAngleY = 10f;
            _maxAngleZ = 0f;
        }
        else if (_curShowId == 1)
        {
            _maxAngleY = 8f;
            _maxAngleZ = 10f;
        }
    }

    /// <summary>
    /// With type 0 the value is a tilt ratio passed to ChangeRotation; with any other type it is a
    /// duration passed to ResetRotation.
    /// </summary>
    private void ChangeFunnelRotation(float angleTemp, int type = 0)
    {
        if (type == 0)
        {
            if (_leftFunnel != null)
            {
                _leftFunnel.ChangeRotation(angleTemp);
            }
            if (_rightFunnel != null)
            {
                _rightFunnel.ChangeRotation(angleTemp);
            }
        }
        else
        {
            if (_leftFunnel != null)
            {
                _leftFunnel.ResetRotation(angleTemp);
            }
            if (_rightFunnel != null)
            {
                _rightFunnel.ResetRotation(angleTemp);
            }
        }
    }

    /// <summary>
    /// Maps Unity's 0–360 Euler values to −180..180, so 350 becomes −10 and 10 stays 10.
    /// </summary>
    private float GetAngle(float angle)
    {
        return angle > 180 ? angle - 360 : angle;
    }
    
    /// <summary>
    /// Outside InGame and GamePause, only currency and mission props still take effect. Every prop
    /// except currency adds one to mission counter 4. Only the currency and mission cases use the
    /// passed object.
    /// </summary>
    public void PropEffect(EnumConfig.PropType propType, GameObject gameObject = null)
    {
        if (!Singleton<GameConfigManager>.Instance.CheckGameState(EnumConfig.GameState.InGame, EnumConfig.GameState.GamePause)
            && propType != EnumConfig.PropType.Currency
            && propType != EnumConfig.PropType.Mission)
            return;
        //数据统计
        if(propType != EnumConfig.PropType.Currency)
            Singleton<MissionManager>.Instance.CollectMissionNum(4, 1);
        switch (propType)
        {
            //货币
            case EnumConfig.PropType.Currency:
                GetCurrency(gameObject);
                break;
            //子弹爆破
            case EnumConfig.PropType.AtkHit:
                SoundService.sharedInstance.PlayCilp(SoundType.Fight_get_attack,0.5f);
                AddAtkBuff();
                break;
            //漏斗车
            case EnumConfig.PropType.Funnel:
                SoundService.sharedInstance.PlayCilp(SoundType.Fight_get_RD,0.5f);
                // RoleDataManager picks the funnel type at random.
                GetFunnel(Singleton<RoleDataManager>.Instance.GetRandomFunnel());
                break;
            //加血包
            case EnumConfig.PropType.HpBag:
                SoundService.sharedInstance.PlayCilp(SoundType.Fight_get_hp,0.5f);
                AddHpBuff();
                break;
            //磁铁
            case EnumConfig.PropType.Magnet:
                SoundService.sharedInstance.PlayCilp(SoundType.Fight_get_magnet,0.5f);
                AddMagnet();
                break;
            //氮气
            case EnumConfig.PropType.Nitrogen:
                SoundService.sharedInstance.PlayCilp(SoundType.Fight_get_sprint,0.5f);
                AddFastestSpeedEffect();
                break;
            //任务道具
            case EnumConfig.PropType.Mission:
                SoundService.sharedInstance.PlayCilp(SoundType.Fight_get_item,0.5f);
                CollectProp(gameObject);
                break;
            //特别道具
            case EnumConfig.PropType.Special:
                SoundService.sharedInstance.PlayCilp(SoundType.Fight_get_RD,0.5f);
                SpecialProp();
                break;
        }
    }

    /// <summary>
    /// Current attack, including the attack buff, as last computed by ReSetShoot.
    /// </summary>
    public float GetAtk()
    {
        return _atk;
    }
    /// <summary>
    /// 清除子物体
    /// </summary>
    public void Clear()
    {
        // Stops all guns, clears buffs and the shield effect, and resets the touch anchor.
        // PlayerDie calls this after reporting the failure.
        CancelShoot();
        BuffManager.ClearBuff();
        Singleton<EffectManager>.Instance.RecycleShield();
        _lastMousePos = Vector3.zero;
    }
    /// <summary>
    /// 重置主角车四元数
    /// </summary>
    public void ResetQuaternion()
    {
        // A zero-duration DORotate levels the car node.
        RotateNode.transform.DORotate(Vector3.zero, 0f);
        
    }

    /// <summary>
    /// 复活
    /// </summary>
    public void Resurgence()
    {
        // Grants invincibility and full health, places the car 2 units back and glides it to z 0
        // over 1 second. A 5-second Resurgence buff turns invincibility off when it ends.
        _isInvincible = true;
        _curHp = _maxHp;
        //流程复活
        gameObject.transform.position = new Vector3(0, 0, -2.0f);
        gameObject.SetActive(true);
        gameObject.transform.DOMoveZ(0, 1);
        Singleton<UIManager>.Instance.PlayingPanel.UpdateHpPro(1);
        
        var buff = new TimeBuff(BuffId.Resurgence, () =>
        {
            _isInvincible = false;
        }, 5);
        buff.BuffExistType = BuffExistTypes.Refresh;
        buff.BuffNumType = BuffNumTypes.OnlyOne;
        buff.BuffTagType = BuffTagTypes.All;
        BuffManager.AddBuff(BuffId.Resurgence, buff);
    }
    /// <summary>
    /// 改变形态
    /// </summary>
    public void ChangeShow(int id)
    {
        // Id 0 is the normal car form. Any other id shows Skills[id − 1], so id 1 uses Skills[0],
        // the object SpecialProp hands to the helicopter.
        _curShowId = id;
        if (id == 0)
        {
            StartShoot();
            SubGun.SetActive(_carData.IsBuySubGun);
            Model.SetActive(true);
            _mainGun.gameObject.SetActive(true);
            // AddShield adds 30 and the next line takes it away again, so the stored shield value
            // is unchanged; only the shield effect that was recycled when the car form was left is
            // shown again.
            if (_curShield > 0)
            {
                AddShield();
                _curShield -= 30;
            }
            
            foreach (var skill in Skills)
            {
                skill.SetActive(false);
            }
        }
        else
        {
            CancelShoot();
            Singleton<EffectManager>.Instance.RecycleShield();
            Skills[id - 1].SetActive(true);
            SubGun.SetActive(false);
            Model.SetActive(false);
            _mainGun.gameObject.SetActive(false);

            // Leaving the car form during a nitrogen run undoes the run directly: both run buffs
            // are removed, the collider, camera height and depth, and speed scale are restored,
            // and the big car is hidden with its timers removed.
            if (BuffManager.HasBuff(BuffTagTypes.FastRun))
            {
                //以免逃脱
                _noMove = false;
                
                BuffManager.RemoveBuff(BuffId.FastRunBuff);
                BuffManager.RemoveBuff(BuffId.StartFastRunBuff);
                GetComponent<BoxCollider>().size = colliderSize;
                Singleton<EffectManager>.Instance.RecycleFastRun();
                
                var pos = Camera.main.transform.position;
                Camera.main.transform.position = new Vector3(Camera.main.transform.position.x,
                    Singleton<GameConfigManager>.Instance.CameraStartPos.y,
                    Singleton<GameConfigManager>.Instance.CameraStartPos.z);

                Speed.SpeedScale = 1f;
                _bigCarModel.SetActive(false);
                TimerController.Instance.Remove(_bigCarModel);
            }
            
            BuffManager.ClearBuff();
        }
    }

    /// <summary>
    /// 完成动画
    /// </summary>
    private void CompleteAni()
    {
        // Does nothing unless the game is waiting for or in completion.
        if (!Singleton<GameConfigManager>.Instance.CheckGameState(EnumConfig.GameState.WaitComplete,
            EnumConfig.GameState.GameComplete))
            return;
        // First finish hit: stops music and shooting, recalls the funnels, clears buffs, switches
        // to GameComplete and centres the car.
        if (_finishTimes == 0)
        {
            SoundService.sharedInstance.StopBGM("BGM");
            
            SoundService.sharedInstance.PlayCilp(SoundType.Fight_win,0.5f);
            FunnelOut(BuffId.Resurgence);
            DOTween.Kill(EnumConfig.DoTweenId.MouseUp);
            BuffManager.ClearBuff();
            CancelShoot();
            Singleton<GameConfigManager>.Instance.ChangeGameState(EnumConfig.GameState.GameComplete);
            // The duration grows with distance from the centre: the car takes 1 second from x 2.5
            // and half a second from x 1.25.
            gameObject.transform.DOMoveX(0, Mathf.Abs(gameObject.transform.position.x) / 2.5f * 1f);
            var times = 0;
            // Four win effects 0.4 seconds apart at z 28.01, 32.01, 36.01 and 40.01. The closure
            // captures times, so each tick reads the value the previous tick left.
            TimerController.Instance.AddTimer(gameObject, 0.4f, 4,
                () =>
                {
                    Singleton<EffectManager>.Instance.PlayWinPoom(new Vector3(0, -1.5f, 28.01f + times * 4));
                    times++;
                }, false);
            Singleton<UIManager>.Instance.CloseWindow(UiEnum.PausePanel);
            TimerController.Instance.TimeScale = 1;
        _finishTimes++;
        }
        else
        {
            // Later finish hits run nested steps in order. Time slows to 0.1; after the 1.0 delay
            // the trail shows and time scale eases back to 1 over 0.5 seconds. Then the Complete
            // animation plays while the field of view tweens to 40 over 1 second. Finally time
            // freezes, and 0.5 seconds later the trail hides and CompleteGame is called.
            TimerController.Instance.TimeScale = 0.1f;
            TimerController.Instance.AddDelayTimer(gameObject, 1.0f, () =>
            {
                EndTrailEffect.SetActive(true);
                DOTween.To(() => TimerController.Instance.TimeScale, (x) => TimerController.Instance.TimeScale = x,
                    1.0f, 0.5f).onComplete = () =>
                {
                    gameObject.GetComponent<Animator>().enabled = true;
                    gameObject.GetComponent<Animator>().Play("Complete");
                    DOTween.To(() => Camera.main.fieldOfView,
                        x => Camera.main.fieldOfView = x, 40, 1.0f).onComplete = () =>
                    {
                        gameObject.GetComponent<Animator>().enabled = false;
                        TimerController.Instance.TimeScale = 0.0f;
                        TimerController.Instance.AddDelayTimer(EndTrailEffect, 0.5f, () =>
                        {
                            EndTrailEffect.SetActive(false);
                            GameController.Instance.CompleteGame();
                        }, false, true);
                    };
                };
            }, false, false);
        }
    }

    /// <summary>
    /// 被击中
    /// </summary>
    private void BeAttack(float atk)
    {
        // The shield takes the whole hit even when the hit is larger than it. A shield of 20 hit
        // for 50 ends at −30 with health unchanged, and the next hit goes to health.
        if (CheckIsInvincible() || Singleton<GameConfigManager>.Instance.CheckGameState(EnumConfig.GameState.GameComplete))
            return;
        MMVibrationManager.Haptic(HapticTypes.HeavyImpact);
        if (_curShield > 0)
        {
            _curShield -= atk;
            if (_curShield <= 0)
            {
                Singleton<EffectManager>.Instance.RecycleShield();
            }
        }
        else
        {
            // BeAttacked is set only when health, not shield, takes the hit.
            GameController.Instance.BeAttacked = true;
            _curHp -= atk;
        }
        // The UI receives the health fraction; for example, 65 of 130 gives 0.5.
        Singleton<UIManager>.Instance.PlayingPanel.UpdateHpPro(_curHp/_maxHp);
        
        if (_curHp <= 0)
        {
            PlayerDie();
        }
    }

    /// <summary>
    /// Obstacle hits call this directly, and BeAttack calls it when health runs out. It uses the
    /// same invincibility and completion guard as BeAttack. The failure is reported before Clear
    /// runs, and the car is hidden and exploded at its last position. After 2 seconds time scale
    /// drops to 0 and the revival panel opens; Resurgence reactivates the car.
    /// </summary>
    private void PlayerDie()
    {
        if (CheckIsInvincible() || Singleton<GameConfigManager>.Instance.CheckGameState(EnumConfig.GameState.GameComplete))
            return;
        MMVibrationManager.Haptic(HapticTypes.Failure);
        CancelShoot();
        ResetQuaternion();
        GameController.Instance.FailedGame();
        Clear();
        gameObject.SetActive(false);
        Singleton<EffectManager>.Instance.PlayCarExplosion(transform.position);
        TimerController.Instance.AddDelayTimer(gameObject, 2, () =>
        {
            TimerController.Instance.TimeScale = 0;
            Singleton<UIManager>.Instance.OpenWindow(UiEnum.ResurgencePanel, UiLayer.Middle, UiPackageEnum.ClearingPackage);
        }, false, true);
    }

    /// <summary>
    /// 获取货币类道具
    /// </summary>
    private void GetCurrency(GameObject currency)
    {
        // Gold is scaled by _goldPro and truncated: a value of 10 at multiplier 1.5 adds 15.
        // Diamonds are added unscaled.
        var cur = currency.GetComponent<Currency>();
        switch (cur.CurrencyType)
        {
            case EnumConfig.CurrencyType.Gold:
                GameController.Instance.AddGold((long)(cur.Value * _goldPro));
                SoundService.sharedInstance.PlayCilp(SoundType.Fight_get_coins,0.5f);
                break;
            case EnumConfig.CurrencyType.Diamond:
                GameController.Instance.AddDiamond((int)cur.Value);
                SoundService.sharedInstance.PlayCilp(SoundType.Fight_get_gems,0.5f);
                break;
        }
    }

    /// <summary>
    /// Reports the mission prop's id to its special mission.
    /// </summary>
    private void CollectProp(GameObject prop)
    {
        Singleton<MissionManager>.Instance.CollectSpecialMission(prop.GetComponent<MissionProp>().GetPropId(), 1);
    }

    /// <summary>
    /// 重置射击模式
    /// </summary>
    private int ReSetShoot()
    {
        var extraAtk = 0;
        var texId = (_carData.MainGunLevel == 16 ? 4 : (_carData.MainGunLevel - 1) / 4) + 1;
        _bulletNum = texId;
        // The attack buff adds one bullet and 1 attack. Gun level 6 with base attack 30 gives tier
        // 2, so 3 bullets at attack 31.
        if (BuffManager.HasBuff(BuffId.AtkBuff))
        {
            extraAtk = 1;
            _bulletNum += 1;
        }
        _atk = _baseAtk + extraAtk;
        _mainGun.ResetShoot(_bulletNum,_atk);

        return texId;
    }

    /// <summary>
    /// 计算路程
    /// </summary>
    private void AddMiles()
    {
        // No mileage during the nitrogen pickup buff or the special phase. The start run uses
        // StartFastRunBuff, so mileage keeps counting during it.
        if (BuffManager.HasBuff(BuffId.FastRunBuff) || Singleton<GameConfigManager>.Instance.IsInSpecial)
            return;
        GameController.Instance.AddMiles(_curSpeed * 0.1f);
    }

    /// <summary>
    /// 检查是否无敌
    /// </summary>
    /// <returns></returns>
    private bool CheckIsInvincible()
    {
        // Three separate sources make the car invincible: revival, the special phase, and any
        // FastRun-tagged buff.
        return _isInvincible || Singleton<GameConfigManager>.Instance.IsInSpecial || BuffManager.HasBuff(BuffTagTypes.FastRun);
    }

    /// <summary>
    /// 漏斗车
    /// </summary>
    private void GetFunnel(EnumConfig.FunnelType funnelType)
    {
        // Fills the left slot first, then the right, each with a pooled funnel at the current
        // attack. When both are occupied, the pickup extends one of the existing funnel buffs
        // instead of spawning another.
        Singleton<MissionManager>.Instance.CollectMissionNum(8, 1);
        var leftFunnelBuff = (TimeBuff)BuffManager.GetBuff(BuffId.LeftFunnel);
        var rightFunnelBuff = (TimeBuff)BuffManager.GetBuff(BuffId.RightFunnel);
        BuffId newBuffId;
        if (leftFunnelBuff == null)
        {
            var obj = ObjectPoolManager.Instance.NotSafePop(AssetController.Instance.FunnelPrefab.name);
            obj.transform.parent = transform;
            obj.transform.localPosition = new Vector3(-1, 0.5f, -2.4f);
            _leftFunnel = obj.GetComponent<Funnel>();
            _leftFunnel.Init(funnelType,_atk);
            _leftFunnel.FunnelIn();
            newBuffId = BuffId.LeftFunnel;
        }
        else if (rightFunnelBuff == null)
        {
            var obj = ObjectPoolManager.Instance.NotSafePop(AssetController.Instance.FunnelPrefab.name);
            obj.transform.parent = transform;
            obj.transform.localPosition = new Vector3(1, 0.5f, -2.4f); 
            _rightFunnel = obj.GetComponent<Funnel>();
            _rightFunnel.Init(funnelType,_atk);
            _rightFunnel.FunnelIn();
            newBuffId = BuffId.RightFunnel;
        }
        else if (leftFunnelBuff.EndTime < rightFunnelBuff.EndTime)
        {
            newBuffId = BuffId.LeftFunnel;
        }
        else
        {
            newBuffId = BuffId.RightFunnel;
        }

        // The 10-second buff's end callback recalls the funnel in its slot through FunnelOut.
        var buff = new TimeBuff(newBuffId, () =>
        {
            FunnelOut(newBuffId);
        }, 10);
        buff.BuffExistType = BuffExistTypes.Add;
        buff.BuffNumType = BuffNumTypes.OnlyOne;
        buff.BuffTagType = BuffTagTypes.All;
        BuffManager.AddBuff(newBuffId, buff);
    }

    /// <summary>
    /// Any id other than the two funnel ids, such as the Resurgence id that CompleteAni passes,
    /// recalls both funnels.
    /// </summary>
    private void FunnelOut(BuffId buffId)
    {
        if (buffId == BuffId.LeftFunnel)
        {
            if (_leftFunnel != null)
            {
                _leftFunnel.FunnelOut();
            }
            _leftFunnel = null;
        }
        else if (buffId == BuffId.RightFunnel)
        {
            if (_rightFunnel != null)
            {
                _rightFunnel.FunnelOut();
            }
            _rightFunnel = null;
        }
        else
        {
            if (_leftFunnel != null)
            {
                _leftFunnel.FunnelOut();
            }

            if (_rightFunnel != null)
            {
                _rightFunnel.FunnelOut();
            }

            _leftFunnel = null;
            _rightFunnel = null;
        }
    }
    
    /// <summary>
    /// 子弹爆破
    /// </summary>
    private void AddAtkBuff()
    {
        var effect = Singleton<EffectManager>.Instance.PlayAtkHit();
        var dataName = Global.GetEnumValueString(EnumConfig.PropType.AtkHit);
        var dataTime = Singleton<TableManager>.Instance.PropTable.GetPropTime(dataName);

        // Duration grows by 0.5 seconds per workshop level above 1: table time 8 at level 3 gives
        // 9 seconds.
        var time = dataTime + (Singleton<RoleDataManager>.Instance.GetWorkShopLevel(dataName) - 1) * 0.5f;
        effect.transform.SetParent(RotateNode.transform);
        effect.transform.localPosition = _zeroPos;
        effect.transform.localRotation = Quaternion.identity;
        var buffId = BuffId.AtkBuff;
        var buff = new TimeBuff(buffId, () =>
        {
            ReSetShoot();
            Singleton<EffectManager>.Instance.RecycleSingleEffect(effect, 0);
        }, time);
        buff.BuffExistType = BuffExistTypes.Refresh;
        buff.BuffNumType = BuffNumTypes.OnlyOne;
        buff.BuffTagType = BuffTagTypes.AtkBuff;
        BuffManager.AddBuff(buffId, buff);
        // Runs after AddBuff so that HasBuff(AtkBuff) already reports the buff and the extra
        // bullet and attack are applied.
        ReSetShoot();
    }
    
    /// <summary>
    /// 加血包
    /// </summary>
    private void AddHpBuff()
    {
        var effect = Singleton<EffectManager>.Instance.AddHpEffect(RotateNode.transform,_zeroPos);
        var dataName = Global.GetEnumValueString(EnumConfig.PropType.HpBag);
        // Heals 10 per workshop level and is capped at max health: level 2 adds 20.
        _curHp += Singleton<RoleDataManager>.Instance.GetWorkShopLevel(dataName) * 10;
        _curHp = _curHp >= _maxHp ? _maxHp : _curHp;
        Singleton<UIManager>.Instance.PlayingPanel.UpdateHpPro(_curHp/_maxHp);
        effect.transform.localRotation = Quaternion.identity;
    }
    
    /// <summary>
    /// 磁铁
    /// </summary>
    private void AddMagnet()
    {
        var effect = Singleton<EffectManager>.Instance.PlayMagnet();
        effect.transform.SetParent(RotateNode.transform);
        effect.transform.localPosition = _zeroPos;
        effect.transform.localRotation = Quaternion.identity;
        var buffId = BuffId.MagnetBuff;
        // Other code reads IsHaveMagnet; the buff's end callback clears it and recycles the
        // effect.
        Singleton<GameConfigManager>.Instance.IsHaveMagnet = true;
        var buff = new TimeBuff(buffId, () =>
        {
            Singleton<GameConfigManager>.Instance.IsHaveMagnet = false;
            Singleton<EffectManager>.Instance.RecycleSingleEffect(effect, 0);
        }, Singleton<TableManager>.Instance.PropTable.GetPropTime(Global.GetEnumValueString(EnumConfig.PropType.Magnet)));
        // Magnet range is 2 plus 0.1 per workshop level, so level 5 gives 2.5.
        Singleton<GameConfigManager>.Instance.MagnetDis =
            Singleton<RoleDataManager>.Instance.GetWorkShopLevel(
                Global.GetEnumValueString(EnumConfig.PropType.Magnet)) * 0.1f + 2;
        buff.BuffExistType = BuffExistTypes.Refresh;
        buff.BuffNumType = BuffNumTypes.OnlyOne;
        buff.BuffTagType = BuffTagTypes.All;
        BuffManager.AddBuff(buffId, buff);
    }

    /// <summary>
    /// 氮气
    /// </summary>
    private void AddFastestSpeedEffect()
    {
        // A nitrogen pickup is ignored during the start run.
        if (BuffManager.HasBuff(BuffId.StartFastRunBuff))
            return;
        var dataName = Global.GetEnumValueString(EnumConfig.PropType.Nitrogen);
        var dataTime = Singleton<TableManager>.Instance.PropTable.GetPropTime(dataName);
        // Table time 5 at workshop level 3 gives 5 + 0.2 + 1.5 = 6.7 seconds.
        var time = dataTime + (Singleton<RoleDataManager>.Instance.GetWorkShopLevel(dataName) - 1) * 0.1f + 1.5f;
        FastRunEffect(time, BuffId.FastRunBuff);
    }

    public void AddStartRunEffect()
    {
        // The run at race start lasts a fixed 10 seconds and uses its own buff id.
        FastRunEffect(10, BuffId.StartFastRunBuff);
    }
    
    /// <summary>
    /// 加速度效果
    /// </summary>
    private void FastRunEffect(float time, BuffId buffId)
    {
        // Shooting stops for the run and resumes in the buff's end callback.
        CancelShoot();
        
        // The intro runs only when no FastRun-tagged buff is active. A second pickup during a run
        // skips it and only adds the buff again.
        if (BuffManager.GetCurBuffs(BuffTagTypes.FastRun).Count == 0)
        {
            DOTween.Complete(EnumConfig.DoTweenId.NitrogenCamMoveX);
            DOTween.Complete(EnumConfig.DoTweenId.NitrogenCamMoveZ);
            _bigCarModel = _bigCarModel == null ? Instantiate(AssetController.Instance.PlayBigCar) : _bigCarModel;
            
            _bigCarModel.SetActive(true);
            _bigCarModel.transform.SetParent(RotateNode.transform);
            _bigCarModel.transform.localPosition = _zeroPos;
            _bigCarModel.transform.localRotation = Quaternion.identity;
            _bigCarModel.GetComponent<Animator>().Play("Show0");
            TimerController.Instance.Remove(_bigCarModel);
            
            DOTween.Kill(EnumConfig.DoTweenId.MouseUp);
            //摇镜头
            TimerController.Instance.TimeScale = 0.1f;
            Camera.main.transform.DOMove(Singleton<GameConfigManager>.Instance.CameraNitrogenPos, 0.5f);
            //无法移动
            _noMove = true;
            TimerController.Instance.AddDelayTimer(_bigCarModel, 0.5f, () =>
            {
                //重新开始
                _noMove = false;
                var effect = Singleton<EffectManager>.Instance.PlayFastRun();
                effect.SetActive(true);
                effect.transform.SetParent(RotateNode.transform);
                effect.transform.localPosition = _zeroPos;
                effect.transform.localRotation = Quaternion.identity;
                TimerController.Instance.TimeScale = 1;
                DOTween.To(() => Speed.SpeedScale, x => Speed.SpeedScale = x, 5f / Speed.MileScale, 0.5f);
            }, false, false);
        }

        // The collider is enlarged for the run whether or not the intro ran.
        GetComponent<BoxCollider>().size = new Vector3(1.49f, 0.6f, 3.37f);

        // End callback: restores shooting and the collider, plays the big car's Hide animation,
        // broadcasts FullAttackKill, moves the camera back to its start height and depth, eases
        // SpeedScale back to 1 and deactivates the big car 1.1 seconds later.
        var buff = new TimeBuff(buffId, () =>
        {
            StartShoot();
            GetComponent<BoxCollider>().size = colliderSize;
            _bigCarModel.GetComponent<Animator>().Play("Hide");
            EventCenter.Broadcast(EventType.FullAttackKill);
            Camera.main.transform.DOMoveY(Singleton<GameConfigManager>.Instance.CameraStartPos.y, 0.5f)
                .SetId(EnumConfig.DoTweenId.NitrogenCamMoveX);
            
            Camera.main.transform.DOMoveZ(Singleton<GameConfigManager>.Instance.CameraStartPos.z, 0.5f)
                .SetId(EnumConfig.DoTweenId.NitrogenCamMoveZ);
            Singleton<EffectManager>.Instance.RecycleFastRun();
            DOTween.To(() => Speed.SpeedScale, x => Speed.SpeedScale = x, 1f, 0.5f);

            TimerController.Instance.Remove(_bigCarModel);
            TimerController.Instance.AddDelayTimer(_bigCarModel, 1.1f,
                () => { _bigCarModel.SetActive(false); }, true, true);
        }, time);
        
        buff.BuffExistType = BuffExistTypes.Refresh;
        buff.BuffNumType = BuffNumTypes.OnlyOne;
        buff.BuffTagType = BuffTagTypes.FastRun;
        BuffManager.AddBuff(buffId, buff);
    }

    /// <summary>
    /// 护盾
    /// </summary>
    public void AddShield()
    {
        // Each call adds 30 shield points and attaches a new shield effect to the car node.
        var effect = Singleton<EffectManager>.Instance.PlayShield();
        _curShield += 30;
        effect.transform.SetParent(RotateNode.transform);
        effect.transform.localPosition = _zeroPos;
        effect.transform.localRotation = Quaternion.identity;
    }

    public void AddDoubleGold()
    {
        // Repeated calls stack, so two calls quadruple the multiplier; Init resets it from the
        // table.
        _goldPro *= 2;
    }
    /// <summary>
    /// 神秘道具
    /// </summary>
    public void SpecialProp()
    {
        // Only one special phase can run at a time. If no random special is returned, the item
        // with id "303003" is used instead.
        if (Singleton<GameConfigManager>.Instance.IsInSpecial)
            return;
        var buffId = BuffId.SpecialPropBuff;
        Singleton<GameConfigManager>.Instance.IsInSpecial = true;

        var proData = Singleton<TableManager>.Instance.PropTable.GetRandomSpecial();
        proData = proData ?? Singleton<TableManager>.Instance.PropTable.GetProData("303003");
        
        // Adds 0.25 per workshop level of the chosen item to the gold multiplier for 7 seconds
        // (level 2 adds 0.5), and sets the magnet range to 0.
        var value = Singleton<RoleDataManager>.Instance.GetWorkShopLevel(proData.Id) * 0.25f;

        Singleton<GameConfigManager>.Instance.MagnetDis = 0;
        _goldPro += value;
        var buff = new TimeBuff(buffId, () =>
        {
            _goldPro -= value;
            // The helicopter's special phase ends when the scene changes back; any other item's
            // ends here.
            if (proData.Id != "303003")
                Singleton<GameConfigManager>.Instance.IsInSpecial = false;
        }, 7);
        buff.BuffExistType = BuffExistTypes.Refresh;
        buff.BuffNumType = BuffNumTypes.OnlyOne;
        buff.BuffTagType = BuffTagTypes.All;
        BuffManager.AddBuff(buffId, buff);

        // Item "303003" starts the helicopter sequence with Skills[0].
        if (proData.Id == "303003")
        {
            GameController.Instance.Helicopter(Skills[0]);
        }
    }
}
