/*
 * Flies straight by a fixed per-step speed vector, damages the first enemy car it enters and
 * returns itself on that hit or once it leaves the screen.
 */
using UnityEngine;

public class BoomBullet : BulletBase
{

    public void Init(float atk)
    {
        base.Init(atk);
        MoveSpeed = new Speed(0f, 0, 0.3f);
        MoveSpeed.IsMileScale = false;
    }


    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag(EnumConfig.TagConfig.EnemyCar))
        {
            other.gameObject.GetComponent<EnemyCarBase>().BeAttack(Atk);

			Destroy();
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
