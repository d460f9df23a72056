/*
 * Moves an armour shot forward by its speed vector every physics step and damages each enemy car
 * it enters, returning itself only once it leaves the screen.
 */
using UnityEngine;

public class ArmourBullet : BulletBase
{

    public void Init(float atk)
    {
        base.Init(atk);
        MoveSpeed = new Speed(0f, 0, 0.2f);
        MoveSpeed.IsMileScale = false;
        transform.rotation = Quaternion.identity;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag(EnumConfig.TagConfig.EnemyCar))
        {
            // The shot is not removed on a hit, so it can damage every car along its path.
            other.gameObject.GetComponent<EnemyCarBase>().BeAttack(Atk);
        }
    }

    void FixedUpdate()
    {
        transform.position += MoveSpeed.speed;

        if (GameConfigManager.Instance.CheckIsOutScreen(transform, 0))
        {
            Destroy();
        }

    }
}
