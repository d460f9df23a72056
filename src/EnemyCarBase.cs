/*
 * Shared behaviour for pooled enemy cars: each drives toward the player, can be damaged only after
 * crossing a full-show depth, takes hits from player bullets, and on death plays effects, drops
 * currency and props, and goes back to the pool. Subclasses set HpPro before calling Init, which
 * scales health by the run's progress, and may override PropDrop. There are three exits: Destroy
 * (silent pooling on Clear or off-screen), CarDestroy (kill with explosion and drops) and CarFly
 * (knock-away spin, then pooling). IsDestroy guards each exit, so listeners are removed and the
 * car is pooled once per life.
 */
using UnityEngine;
using BaseClass;
using XChange;
using DG.Tweening;
using EventType = BaseClass.EventType;

public abstract class EnemyCarBase : MoveableGameObject
{
    protected HpBar HpBar;
    protected float Atk;
    protected bool IsFullShow;
    protected bool IsDestroy;

    protected float _maxHp;
    protected float _curHp;

    /// <summary>
    /// Health multiplier from the enemy table; subclasses assign it before base.Init, because Init
    /// reads it when computing _maxHp.
    /// </summary>
    protected float HpPro = 1;
    protected SoundType _destorySound = SoundType.Explosion_1;

    private void OnTriggerEnter(Collider other)
    {
        // A player bullet is consumed and shows a hit effect even before the car is fully shown,
        // but it deals damage only after that.
        if (other.gameObject.CompareTag(EnumConfig.TagConfig.PlayerBullet))
        {
            if (IsFullShow)
            {
                BeAttack(other.gameObject.GetComponent<BulletBase>().Atk);
            }

            EffectManager.Instance.PlayCarHit(other.gameObject.transform.position);
            other.gameObject.GetComponent<BulletBase>().Destroy();
        }
    }

    private void FixedUpdate()
    {
        if (IsDestroy)
        {
            return;
        }

        transform.position += MoveSpeed.speed;

        // Until the car reaches FullShowPosZ it keeps its entry speed; on crossing it switches to
        // the normal enemy speed and skips the off-screen check for that tick.
        if (!IsFullShow)
        {
            if (transform.position.z <= GameConfigManager.Instance.FullShowPosZ)
            {
                IsFullShow = true;
                MoveSpeed.speed = GameConfigManager.Instance.EnemyCarSpeed;
                return;
            }
        }

        if (GameConfigManager.Instance.CheckIsOutScreen(transform, 1))
        {
            Destroy();
        }
    }

    public virtual void Init()
    {
        // Clears rotation left over from a CarFly spin, since the object comes back from the pool.
        gameObject.transform.rotation = Quaternion.identity;
        EventCenter.AddListener(EventType.Clear, Destroy);
        EventCenter.AddListener(EventType.FullAttackKill, FullAttackKill);
        IsFullShow = false;
        IsDestroy = false;
        float[] band = GameController.Instance.EnemyCarHpBase;
        // Health interpolates from band[0] to band[1] by the value GetMilePro returns, is scaled
        // by HpPro and is rounded down; e.g. band {100, 300}, GetMilePro 0.5 and HpPro 1.2 give
        // floor((0.5*200+100)*1.2) = 240.
        _maxHp = Mathf.Floor(((GameController.Instance.GetMilePro() * 10 / 10f) * (band[1] - band[0]) + band[0]) * HpPro);
        Atk = 1;

        _curHp = _maxHp;
        MoveSpeed = new Speed(GameConfigManager.Instance.BaseSpeed);
        MoveSpeed.IsSpeedScale = true;
        // The bar is looked up once and kept across pool cycles; it stays hidden until the first
        // hit that does not kill.
        HpBar = HpBar ?? GetComponentInChildren<HpBar>();
        HpBar.Pro = 1;
        HpBar.gameObject.SetActive(false);

    }

    public virtual void BeAttack(float atk)
    {
        // A hit that does not kill shows the bar at the remaining fraction, e.g. 180 of 240 left
        // gives Pro 0.75.
        _curHp -= atk;

        if (_curHp <= 0)
        {
            CarDestroy();
        }
        else
        {
            HpBar.gameObject.SetActive(true);
            HpBar.Pro = _curHp / _maxHp;
        }
    }

    //道具掉落
    public virtual void PropDrop()
    {
        // Currency drops on every call; the prop roll below is skipped in special mode or while
        // waiting for completion.
        CurrencyDrop();
        if (GameConfigManager.Instance.IsInSpecial || GameConfigManager.Instance.CheckGameState(EnumConfig.GameState.WaitComplete))
        {
            return;
        }

        // Integer Random.Range excludes the upper bound, so each "< n" test over 0..99 is an n
        // percent chance. A prop is rolled 20% of the time; 10% of those go to the rare branch
        // (Special or Nitrogen) and 90% to the common one.
        if (Random.Range(0, 100) < 20)
        {
            EnumConfig.PropType type = EnumConfig.PropType.Magnet;
            if (Random.Range(0, 100) < 10)
            {
                if (GameController.Instance.GetMilePro() > 0.95f)
                {
                    return;
                }

                // Special needs fewer than three already dropped, the cooldown passed and level 10
                // or more; a drop raises the count and sets the next allowed time 20000 ahead on
                // Global.GetTime's clock. If any gate fails, nothing drops.
                if (Random.Range(0, 100) < 50)
                {
                    if (GameController.Instance.SpecialNum >= 3 || Global.GetTime() < GameController.Instance.NextSpecialTime || RoleDataManager.Instance.CurLevel < 10)
                    {
                        return;
                    }

                    type = EnumConfig.PropType.Special;
                    GameController.Instance.SpecialNum++;
                    GameController.Instance.NextSpecialTime = Global.GetTime() + 20000L;
                }
                else
                {
                    if (RoleDataManager.Instance.CurLevel < 2)
                    {
                        return;
                    }

                    type = EnumConfig.PropType.Nitrogen;
                }
            }
            else
            {
                // Common branch: Funnel 20% if the player owns any, otherwise AtkHit 30%, then 40%
                // nothing, else Magnet; with no funnels, Magnet is 0.7*0.6 = 42% of this branch.
                if (RoleDataManager.Instance.GetFunnelNum() > 0 && Random.Range(0, 100) < 20)
                {
                    type = EnumConfig.PropType.Funnel;
                }
                else if (Random.Range(0, 100) < 30)
                {
                    type = EnumConfig.PropType.AtkHit;
                }
                else if (Random.Range(0, 100) < 40)
                {
                    return;
                }
                else
                {
                    type = EnumConfig.PropType.Magnet;
                }
            }

            // The prop appears at the car's x and z at a fixed height of 0.5.
            GameObject obj = ObjectPoolManager.Instance.NotSafePop(AssetController.Instance.PropPrefab.name);
            obj.GetComponent<Prop>().Init(type);
            obj.transform.position = new Vector3(transform.position.x, 0.5f, transform.position.z);
        }
    }

    public virtual void CurrencyDrop()
    {
        // In special mode the gold is split into two piles and integer division rounds down, e.g.
        // a roll of 7 gives two piles of 3.
        int pileCount = GameConfigManager.Instance.IsInSpecial ? 2 : 1;
        for (int i = 0; i < pileCount; i++)
        {
            // Random.Range(5, 11) yields 5 to 10 inclusive.
            int num = (Random.Range(5, 11) / pileCount);
            GameObject obj = ObjectPoolManager.Instance.NotSafePop(AssetController.Instance.CurrencyPrefab.name);
            obj.GetComponent<Currency>().Init(num, EnumConfig.CurrencyType.Gold);
            obj.transform.position = new Vector3(transform.position.x, 0.5f, transform.position.z);
        }

        // A diamond is added whenever CountDropDiamond returns true, apart from the gold roll.
        if (GameController.Instance.CountDropDiamond())
        {
            GameObject obj = ObjectPoolManager.Instance.NotSafePop(AssetController.Instance.CurrencyPrefab.name);
            obj.GetComponent<Currency>().Init(1, EnumConfig.CurrencyType.Diamond);
            obj.transform.position = new Vector3(transform.position.x, 0.5f, transform.position.z);
        }
    }

    //车辆销毁
    public virtual void CarFlyDestroy()
    {
        // Completion callback of the spin timer started in CarFly; it reports the same
        // CollectMissionNum(2, 1) as CarDestroy.
        ObjectPoolManager.Instance.Push(gameObject);

        MissionManager.Instance.CollectMissionNum(2, 1);
    }

    //车辆销毁
    public virtual void CarDestroy()
    {
        SoundService.sharedInstance.PlayCilp(_destorySound, 1f);
        // Kills before full show or after the car has left play are ignored, so drops and the
        // mission count do not happen twice.
        if (!IsFullShow || IsDestroy)
        {
            return;
        }

        MissionManager.Instance.CollectMissionNum(2, 1);

        EffectManager.Instance.PlayCarExplosion(transform.position);

        // Drops use the car's current position, so they are spawned before Destroy pools it.
        PropDrop();
        Destroy();
    }

    //满屏攻击销毁
    public virtual void FullAttackKill()
    {
        // Affects cars whose z is at most 20 units ahead of the player, including those behind it;
        // CarDestroy still ignores cars not yet fully shown.
        if (transform.position.z - GameController.Instance.PlayerCar.transform.position.z <= 20f)
        {
            CarDestroy();
        }
    }

    public virtual void Destroy()
    {
        if (IsDestroy)
        {
            return;
        }

        EventCenter.RemoveListener(EventType.Clear, Destroy);
        EventCenter.RemoveListener(EventType.FullAttackKill, FullAttackKill);
        IsDestroy = true;
        ObjectPoolManager.Instance.Push(gameObject);
    }

    /// <summary>
    /// Knock-away: listeners are removed and IsDestroy is set at once, which stops FixedUpdate
    /// movement and turns Clear, Destroy and CarDestroy into no-ops during the flight.
    /// </summary>
    public virtual void CarFly(int type)
    {
        if (IsDestroy)
        {
            return;
        }

        EventCenter.RemoveListener(EventType.Clear, Destroy);
        EventCenter.RemoveListener(EventType.FullAttackKill, FullAttackKill);

        PropDrop();
        // With type 0, dir is 1 and the car drifts toward negative x (-1.5 to -0.5); any other
        // type mirrors both the spin and the drift.
        int dir = type == 0 ? 1 : -1;
        IsDestroy = true;
        MoveSpeed.speed = Vector3.zero;
        // Each spin component is a tenth of its random range, in degrees per timer run; e.g. spinZ
        // lies between 3 and 5 times dir.
        float spinX = (Random.Range(-150f, -200f) / 10f);
        float spinY = (Random.Range(10f, 20f) * dir / 10f);
        float spinZ = (Random.Range(30f, 50f) * dir / 10f);
        Speed speed = new Speed(spinX, spinY, spinZ);
        speed.IsMileScale = false;
        speed.IsSpeedScale = false;
        float toX = (type == 0 ? Random.Range(-1.5f, -0.5f) : Random.Range(0.5f, 1.5f));
        // Rotates every 0.02 scaled seconds for 50 runs, about one second, then CarFlyDestroy
        // pools the car; meanwhile DOTween moves it up 3 to 4 units and back 8 in z over 0.8
        // seconds.
        TimerController.Instance.AddTimer(gameObject, 0.02f, 50, () => { gameObject.transform.Rotate(speed.speed); }, true, CarFlyDestroy);
        gameObject.transform.DOMove(gameObject.transform.position + new Vector3(toX, Random.Range(3f, 4f), -8), 0.8f).SetEase(DG.Tweening.Ease.Linear);
    }

    public float GetAtk()
    {
        return Atk;
    }
}
