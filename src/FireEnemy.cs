/*
 * Enemy that aims a cannon at the player and fires bursts of enemy bullets once within 20 units.
 * It holds a road lane until it reaches z 20 and then frees it through RoadManager; both Destroy
 * and CarFlyDestroy also free the lane and remove the car's timers. Firing uses two levels of
 * timer: an endless 3-second timer calls RandomSpeed, which schedules three Shoot calls 0.3
 * seconds apart.
 */
using UnityEngine;
using BaseClass;
using XChange;

public class FireEnemy : EnemyCarBase
{
    public GameObject Connon;//炮台

    private bool _isCanShoot; //是否射击中
    /// <summary>
    /// -3 marks that no lane is held; FixedUpdate checks it before releasing.
    /// </summary>
    private int _useLine = -3; //使用的车道

    private void Start()
    {
        Init();
    }

    public override void Init()
    {
        HpPro = TableManager.Instance.EnemyHpTable.CurEnemyHpData.AttackEnemy / 100f;
        base.Init();
        // Set after base.Init, which assigns 1, so fired bullets carry 30.
        Atk = 30;
        _isCanShoot = false;
        IsFullShow = false;
    }

    //设置使用的车道
    public void SetUseLine(int useLine)
    {
        _useLine = useLine;
    }

    //发射炮弹
    public void Shoot()
    {
        if (GameController.Instance.PlayerCar.GetComponent<Player>().BuffManager.HasBuff(BuffTagTypes.FastRun))
        {
            return;
        }

        // Within 2 units ahead of the player the car stops its sideways drift and cancels all of
        // its timers; _isCanShoot stays true, so firing does not restart.
        if (transform.position.z - GameController.Instance.PlayerCar.transform.position.z < 2f)
        {
            MoveSpeed.x = 0;
            TimerController.Instance.Remove(gameObject);
            return;
        }

        GameObject obj = ObjectPoolManager.Instance.NotSafePop(AssetController.Instance.EnemyBullet.name);
        EnemyBullet bulletTemp = obj.GetComponent<EnemyBullet>();
        // The bullet starts slightly above the car, faces along the cannon and moves 0.2 per tick
        // along the cannon's forward, without mile scaling.
        bulletTemp.transform.SetPositionAndRotation(transform.position + new Vector3(0, 0.291f, 0), Connon.transform.rotation);
        bulletTemp.Init(Atk);
        bulletTemp.MoveSpeed = new Speed(Connon.transform.forward * 0.2f);
        bulletTemp.MoveSpeed.IsMileScale = false;
    }

    public void OilCarAttack()
    {
        // Each call removes 30% of max health: from full, three calls leave 10% and the fourth
        // kills.
        _curHp -= _maxHp * 0.3f;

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

    //车辆销毁
    public override void CarFlyDestroy()
    {
        base.CarFlyDestroy();
        RoadManager.Instance.RemoveUseLine(_useLine);
        _useLine = -3;
        TimerController.Instance.Remove(gameObject);
    }

    public override void Destroy()
    {
        if (IsDestroy)
        {
            return;
        }

        base.Destroy();
        RoadManager.Instance.RemoveUseLine(_useLine);
        _useLine = -3;
        TimerController.Instance.Remove(gameObject);
    }

    private void FixedUpdate()
    {
        if (IsDestroy)
        {
            return;
        }



        // Moves by its own speed with x clamped to -2..2, unlike the base class, which adds the
        // speed directly.
        float toX = Mathf.Clamp(transform.position.x + MoveSpeed.x, -2, 2);
        float toZ = transform.position.z + MoveSpeed.z;
        transform.position = new Vector3(toX, transform.position.y, toZ);

        //炮台朝向自机车辆
        Vector3 dir = GameController.Instance.PlayerCar.transform.position - transform.position;
        Quaternion rotation = Quaternion.LookRotation(dir);
        // Turns 10% of the remaining angle toward the player each tick.
        Connon.transform.rotation = Quaternion.Lerp(Connon.transform.rotation, rotation, 0.1f);

        if (!IsFullShow)
        {
            // Uses a fixed depth of 20 for full show; on arrival the car slows to a tenth of the
            // enemy speed.
            if (transform.position.z <= 20)
            {
                IsFullShow = true;
                MoveSpeed.speed = GameConfigManager.Instance.EnemyCarSpeed * 0.1f;
                MoveSpeed.IsMileScale = true;
                return;
            }
        }

        if (_useLine != -3)
        {
            if (transform.position.z <= 20)
            {
                RoadManager.Instance.RemoveUseLine(_useLine);
                _useLine = -3;
            }
        }

        // The first time the player is within 20 units in z, an endless 3-second timer starts; the
        // five-argument AddTimer replaces a matching timer, and _isCanShoot keeps this branch from
        // running again.
        if (Mathf.Abs(GameController.Instance.PlayerCar.transform.position.z - transform.position.z) < 20 && !_isCanShoot)
        {
            _isCanShoot = true;
            TimerController.Instance.AddTimer(gameObject, 3f, -1, RandomSpeed, true);
            return;
        }

        if (GameConfigManager.Instance.CheckIsOutScreen(transform, 1))
        {
            Destroy();
        }
    }

    //随机子弹频率
    private void RandomSpeed()
    {
        // Each 3-second run queues a burst of three shots, 0.3 scaled seconds apart.
        TimerController.Instance.AddTimer(gameObject, 0.3f, 3, Shoot, true);
    }
}
