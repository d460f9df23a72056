/*
 * Pooled projectile base: Init zeroes movement, stores the damage value and subscribes Destroy to
 * the Clear event, and Destroy unsubscribes and returns the object to the pool.
 */
using UnityEngine;
using BaseClass;
using EventType = BaseClass.EventType;

public class BulletBase : MoveableGameObject
{
    public float Atk { get; set; }

    /// <summary>
    /// Guards Destroy so that a hit and a Clear event in the same frame push the bullet to the pool
    /// once; Init resets it when the object is reused.
    /// </summary>
    protected bool IsDestroy;
    private float _isFullShow;

    public virtual void Init(float atk)
    {
        MoveSpeed = new Speed(0, 0, 0);
        EventCenter.AddListener(EventType.Clear, Destroy);
        Atk = atk;
        IsDestroy = false;
    }

    public virtual void Destroy()
    {
        if (IsDestroy)
        {
            return;
        }

        EventCenter.RemoveListener(EventType.Clear, Destroy);
        IsDestroy = true;
        ObjectPoolManager.Instance.Push(gameObject);
    }

    public float GetAtk()
    {
        return Atk;
    }
}
