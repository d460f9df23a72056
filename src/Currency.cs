/*
 * Currency pickup that drifts, spins and can home on the player's car. Init must run first, since
 * IsInit gates FixedUpdate. It subscribes ClearDestroy to the Clear event, sets a random speed,
 * picks a pooled model by type and value and starts the spin timer. Each physics step moves it,
 * shifts its z speed by _aZSeed times the time scale while above _maxZSpeed, steers it at the car
 * when near a magnet or homing in the special mode, and destroys it once off screen.
 */
using BaseClass;
using UnityEngine;
using EventType = BaseClass.EventType;

public class Currency : PropBase
{
    public long Value;

    public EnumConfig.CurrencyType CurrencyType = EnumConfig.CurrencyType.Gold;

    public GameObject effect;

    private bool _isHoming;

    public void Init(long value, EnumConfig.CurrencyType currencyType)
    {
        EventCenter.AddListener(EventType.Clear, ClearDestroy);
        Value = value;
        IsInit = true;
        CurrencyType = currencyType;
        PropType = EnumConfig.PropType.Currency;
        // The extra effect is turned on for diamonds and explicitly off for every other type.
        effect.SetActive(CurrencyType == EnumConfig.CurrencyType.Diamond);
        // RandomSpeed must come before RandomCircle, because the spin rate is derived from
        // MoveSpeed's x.
        RandomSpeed();
        SetModel();
        RandomCircle();
        // _isHoming is reset here so a reused instance does not start already homing.
        _isHoming = false;
        if (Singleton<GameConfigManager>.Instance.IsInSpecial)
        {
            // In the special mode homing begins 0.8 after Init; outside it only the magnet check
            // pulls the coin.
            TimerController.Instance.AddDelayTimer(gameObject, 0.8f, () => { _isHoming = true; }, true, true);
        }
    }

    public void SetModel()
    {
        // The previous model returns to the pool before a new one is fetched, so repeated SetModel
        // calls do not stack models.
        if (CurModel != null)
        {
            ObjectPoolManager.Instance.Push(CurModel);
        }
        CurModel = AssetController.Instance.GetPropModel(GetModelString());
        CurModel.transform.SetParent(transform);
        CurModel.transform.localPosition = Vector3.zero;
        CurModel.transform.localRotation = Singleton<GameConfigManager>.Instance.BaseRotation;
    }

    protected override void RandomCircle()
    {
        // Spin grows with the x start speed relative to the top of its range: x 2 with
        // _xStartSpeed[1] 4 gives a rate between 1.5 and 2.
        var spinRate = Random.Range(MoveSpeed.noScaleSpeed.x / _xStartSpeed[1] * 3f, MoveSpeed.noScaleSpeed.x / _xStartSpeed[1] * 4f);
        _circleSpeed = new Speed(spinRate, spinRate,0f);
        _circleSpeed.IsMileScale = false;
        _timerId = TimerController.Instance.AddTimer(gameObject, 0.02f, -1,
            () => { gameObject.transform.Rotate(_circleSpeed.speed); }, isTimeScale: true);
    }

    protected void RandomSpeed()
    {
        // The special mode doubles both random components.
        MoveSpeed = Singleton<GameConfigManager>.Instance.IsInSpecial ? 
                        new Speed(Random.Range(_xStartSpeed[0], _xStartSpeed[1]) * 2f, 0f, Random.Range(_zStartSpeed[0], _zStartSpeed[1])* 2f) : 
                        new Speed(Random.Range(_xStartSpeed[0], _xStartSpeed[1]), 0f, Random.Range(_zStartSpeed[0], _zStartSpeed[1]));
        MoveSpeed.IsMileScale = false;
    }

    private void FixedUpdate()
    {
        if (!IsInit) return;
        transform.position += MoveSpeed.speed;
        MoveSpeed.z = MoveSpeed.noScaleSpeed.z - (MoveSpeed.noScaleSpeed.z <= _maxZSpeed ? 0f : _aZSeed * TimerController.Instance.TimeScale);
        if (Singleton<GameConfigManager>.Instance.CheckIsNextToMagnet(transform, GameController.Instance.PlayerCar.transform) || (Singleton<GameConfigManager>.Instance.IsInSpecial && _isHoming))
        {
            var dis = transform.position - GameController.Instance.PlayerCar.transform.position;
            // dis points from car to coin, so its flattened direction times -0.5 moves the coin
            // 0.5 per step straight toward the car, ignoring height.
            MoveSpeed.speed = new Vector3(dis.x, 0f, dis.z).normalized * -0.5f;
        }
        if (Singleton<GameConfigManager>.Instance.CheckIsOutScreen(transform, 2))
        {
            Destroy();
        }
    }

    private string GetModelString()
    {
        if (CurrencyType == EnumConfig.CurrencyType.Diamond)
        {
            return "Item_1002";
        }

        // For gold, values of 8 and up pick one model and lower values the other.
        return Value >= 8 ? "Item_1001" : "Item_1000";
    }

    public override void Destroy()
    {
        // Init added ClearDestroy, not Destroy, so the base removal alone would leave it behind.
        EventCenter.RemoveListener(EventType.Clear, ClearDestroy);
        base.Destroy();
    }

    private void ClearDestroy()
    {
        // In the special mode the Clear event leaves currency in place.
        if (!Singleton<GameConfigManager>.Instance.IsInSpecial)
        {
            Destroy();
        }
    }
}
