/*
 * Enemy projectile that moves by its set speed each physics tick and returns to the pool when it
 * leaves the screen, becomes invisible, or a Clear or FullAttackKill event fires.
 */
using UnityEngine;
using BaseClass;
using EventType = BaseClass.EventType;

public class EnemyBullet : BulletBase
{
    public override void Init(float atk)
    {
        base.Init(atk);
        EventCenter.AddListener(EventType.FullAttackKill, Destroy);
    }

    private void OnBecameInvisible()
    {
        Destroy();
    }

    private void FixedUpdate()
    {
        transform.position += MoveSpeed.speed;

        if (GameConfigManager.Instance.CheckIsOutScreen(transform, 0))
        {
            Destroy();
        }
    }

    /// <summary>
    /// Repeats the base cleanup instead of calling it, so both listeners are removed before the
    /// single pool push.
    /// </summary>
    public override void Destroy()
    {
        if (IsDestroy)
        {
            return;
        }

        EventCenter.RemoveListener(EventType.Clear, Destroy);
        EventCenter.RemoveListener(EventType.FullAttackKill, Destroy);
        IsDestroy = true;
        ObjectPoolManager.Instance.Push(gameObject);
    }
}
