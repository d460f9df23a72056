/*
 * Stores a raw velocity and scales it on every read. Reads through speed, x, y and z multiply it
 * by a factor built from the static MileScale and SpeedScale, each used only when its flag is set.
 * That factor is capped at 5 and then multiplied by TimerController's TimeScale. Writes store
 * values unscaled, and noScaleSpeed returns them as stored. Because the scales are static,
 * changing them rescales every Speed at once.
 */
using UnityEngine;

/// <summary>
/// 速度类
/// </summary>
public class Speed
{
    //单位：の速度
    public static float MileScale = 1;

    public static float MaxMileScale = 2;
    //速度整体比例
    public static float SpeedScale = 1;
    //是否受单位速度影响
    public bool IsMileScale = true;
    //是否受全局速度影响
    public bool IsSpeedScale = false;
    //初速度
    private Vector3 _speed;

    /// <summary>
    /// 效速度(受单位速度和游戏速度影响)
    /// 速度赋值(专速度不受单位速度和游戏速度影响的值)
    /// </summary>
    public Vector3 speed
    {
        set
        {
            _speed = value;
        }
        get
        {
            return _speed * GetScale();
        }
    }

    /// <summary>
    /// 无单位速度影响速度
    /// </summary>
    public Vector3 noScaleSpeed
    {
        get
        {
            return _speed;
        }
    }

    public float x
    {
        get
        {
            return _speed.x * GetScale();
        }
        set
        {
            _speed.x = value;
        }
    }

    public float y
    {
        get
        {
            return _speed.y * GetScale();
        }
        set
        {
            _speed.y = value;
        }
    }

    public float z
    {
        get
        {
            return _speed.z * GetScale();
        }
        set
        {
            _speed.z = value;
        }
    }

    public Speed(float x, float y, float z)
    {
        // The setter stores the vector unscaled, so construction never calls TimerController.
        this.speed = new Vector3(x, y, z);
    }

    public Speed(Vector3 spe)
    {
        this.speed = spe;
    }

    //速度sacle比例
    private float GetScale()
    {
        // With MileScale 2, IsMileScale true and IsSpeedScale false, the factor is 2 * 1 = 2; with
        // SpeedScale 4 also enabled it becomes 8, which the next step cuts to 5.
        float endSacle = ((IsMileScale ? MileScale : 1) * (IsSpeedScale ? SpeedScale : 1));

        //限速
        endSacle = (endSacle >= 5 ? 5 : endSacle);

        // A TimeScale of 0 makes every scaled read zero while the stored values stay intact.
        return endSacle * TimerController.Instance.TimeScale;
    }
}
