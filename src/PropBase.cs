/*
 * Pooled pickup that drifts on its own speed, with its z speed falling each tick to a floor. The
 * magnet pulls it in, it bounces off walls and it spins about y. RandomCircle reads the x speed
 * set by RandomSpeed, so it must run after it. IsInit gates movement and triggers; Destroy clears
 * it, returns the model and stops the spin timer.
 */
using UnityEngine;
using BaseClass;
using XChange;
using EventType = BaseClass.EventType;

public class PropBase : MoveableGameObject
{
    protected GameObject CurModel;
    public EnumConfig.PropType PropType;
    protected bool IsInit;
    protected Speed _circleSpeed;
    /// <summary>
    /// Id of the spin timer, which Destroy uses to remove that timer alone.
    /// </summary>
    protected int _timerId;

    public float[] _xStartSpeed = new float[] { -0.06f, 0.06f };
    public float[] _zStartSpeed = new float[] { 0f, 0.08f };
    /// <summary>
    /// Floor for the z speed; _aZSeed is how much the z speed falls per tick at TimeScale 1.
    /// </summary>
    public float _maxZSpeed = 0f - 0.4f;
    public float _aZSeed = 0.003f;
    private float _lastTriggerTime;

    public EnumConfig.PropType GetPropType()
    {
        return PropType;
    }

    public virtual void Destroy()
    {
        EventCenter.RemoveListener(EventType.Clear, Destroy);
        IsInit = false;
        _lastTriggerTime = 0;

        if (CurModel != null)
        {
            ObjectPoolManager.Instance.Push(CurModel);
            CurModel = null;
        }

        TimerController.Instance.Remove(_timerId);
        // Skips the pool push when the object is already inactive.
        if (!gameObject.activeSelf)
        {
            return;
        }

        ObjectPoolManager.Instance.Push(gameObject);
    }

    protected void RandomSpeed()
    {
        // Picks x in -0.06..0.06 and z in 0..0.08 per tick.
        MoveSpeed = new Speed(Random.Range(_xStartSpeed[0], _xStartSpeed[1]), 0, Random.Range(_zStartSpeed[0], _zStartSpeed[1]));  //自身速度
        MoveSpeed.IsMileScale = false;
    }

    //随机旋转
    protected virtual void RandomCircle()
    {
        if (PropType == EnumConfig.PropType.Nitrogen)
        {
            _circleSpeed = new Speed(0, 0, 0);
            transform.rotation = Quaternion.identity;
            return;
        }

        // Spin about y is the x speed divided by the 0.06 maximum, times 4, in degrees per
        // 0.02-second run; e.g. x 0.03 gives 2, and the sign follows the drift direction.
        _circleSpeed = new Speed(0, (MoveSpeed.noScaleSpeed.x / _xStartSpeed[1]) * 4f, 0);
        _circleSpeed.IsMileScale = false;
        _timerId = TimerController.Instance.AddTimer(gameObject, 0.02f, -1, () => { gameObject.transform.Rotate(_circleSpeed.speed); }, true);
    }

    private void FixedUpdate()
    {
        if (!IsInit)
        {
            return;
        }

        transform.position += MoveSpeed.speed;

        // The z speed drops by _aZSeed*TimeScale each tick until it reaches -0.4; from 0.08 at
        // TimeScale 1 that takes 160 ticks.
        MoveSpeed.z = MoveSpeed.noScaleSpeed.z - (MoveSpeed.noScaleSpeed.z <= _maxZSpeed ? 0 : (_aZSeed * TimerController.Instance.TimeScale));

        // Near the magnet the prop heads straight at the player at 0.2 per tick in the xz plane,
        // replacing the drift while it stays in range.
        if (GameConfigManager.Instance.CheckIsNextToMagnet(transform, GameController.Instance.PlayerCar.transform))
        {
            Vector3 dir = transform.position - GameController.Instance.PlayerCar.transform.position;
            MoveSpeed.speed = new Vector3(dir.x, 0, dir.z).normalized * (-0.2f);
        }


        if (GameConfigManager.Instance.CheckIsOutScreen(transform, 2))
        {
            Destroy();
        }
    }

    //碰撞盒触发器
    private void OnTriggerEnter(Collider other)
    {
        // Triggers within 0.5 scaled seconds of the last one are ignored, so one wall contact
        // flips the direction once.
        if (!IsInit || (TimerController.Instance.RunScaleTime - _lastTriggerTime) < 0.5f)
        {
            return;
        }

        _lastTriggerTime = TimerController.Instance.RunScaleTime;
        if (other.gameObject.CompareTag(EnumConfig.TagConfig.Wall))
        {
            // Hitting a wall mirrors both the drift and the spin.
            MoveSpeed.x = MoveSpeed.noScaleSpeed.x * -1;
            _circleSpeed.x = _circleSpeed.noScaleSpeed.x * -1;
        }
    }

    //碰撞盒触发器
    private void OnTriggerExit(Collider other)
    {
        if (!IsInit || (TimerController.Instance.RunScaleTime - _lastTriggerTime) < 0.5f)
        {
            return;
        }

        // On exit the stamp is pushed 5 seconds ahead, which blocks further wall flips for 5.5
        // scaled seconds.
        _lastTriggerTime = TimerController.Instance.RunScaleTime + 5;
        if (other.gameObject.CompareTag(EnumConfig.TagConfig.Wall))
        {
            MoveSpeed.x = MoveSpeed.noScaleSpeed.x * -1;
            _circleSpeed.x = _circleSpeed.noScaleSpeed.x * -1;
        }
    }
}
