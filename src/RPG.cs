/*
 * Rocket hazard with a two-second warning: Init shows a warning effect and keeps the rocket
 * hidden, then a delayed timer reveals the rocket and sets its speed. It is removed with Unity's
 * Destroy rather than the pool, and OnDestroy removes its timers, listeners and effect.
 */
using UnityEngine;
using BaseClass;
using EventType = BaseClass.EventType;

public class RPG : MoveableGameObject
{
    public GameObject Rpg;
    public GameObject Particle;

    private int _type;//-1预警，1攻击，2瞄准追踪
    private GameObject effect;

    public void Init(int type) //RPG初始化
    {
        Rpg.SetActive(false);
        Particle.SetActive(false);

        _type = type;
        EventCenter.AddListener(EventType.Clear, DestroyRpg);
        EventCenter.AddListener(EventType.FullAttackKill, DestroyRpg);
        MoveSpeed = new Speed(Vector3.zero);
        MoveSpeed.IsMileScale = false; //停止移动

        // The delay runs on the scaled clock and does not replace other delay timers of this
        // object.
        TimerController.Instance.AddDelayTimer(gameObject, 2f, () =>
        {
            Rpg.SetActive(true);
            Particle.SetActive(true);
            _type = 1;
            // Attack speed is the base speed plus an extra -0.3 in z per tick.
            MoveSpeed.speed = GameConfigManager.Instance.BaseSpeed + new Vector3(0, 0, -0.3f);
        }, true, false);

        effect = EffectManager.Instance.PlayWarn(transform);
    }

    private void FixedUpdate()
    {
        if (Rpg.activeSelf)
        {

            // Only the rocket child moves; the root stays where it was spawned unless it is
            // tracking.
            Rpg.transform.position += MoveSpeed.speed;
        }

        if (_type == 2)
        {
            // Tracking mode eases the root 10% toward the player's x each tick.
            transform.position = Vector3.Lerp(transform.position, new Vector3(GameController.Instance.PlayerCar.transform.position.x, transform.position.y, transform.position.z), 0.1f);
        }

        // The object is destroyed once the root's z drops below -18.
        if (transform.position.z < -18)
        {
            DestroyRpg();
        }
    }

    private void OnDestroy()
    {
        TimerController.Instance.Remove(gameObject);
        EventCenter.RemoveListener(EventType.Clear, DestroyRpg);
        EventCenter.RemoveListener(EventType.FullAttackKill, DestroyRpg);

        EffectManager.Instance.DestroyEffect(effect, 0);
    }

    public void DestroyRpg()
    {
        Destroy(gameObject);
    }
}
