/*
 * Homing shot that picks a random enemy car at start and picks again whenever that car is gone or
 * inactive. Each physics step it turns toward the target in capped steps and moves along its speed
 * vector. Early in flight it may take one random yaw kick. It damages the first enemy car it
 * enters and returns itself then, or when it leaves the screen with margin 2.
 */
using UnityEngine;

public class FollowBullet : BulletBase
{
	public GameObject _target;

	private float _startTime = 0;
	private bool _isRandom;


	public void Init(float atk)
	{
        base.Init(atk);
		MoveSpeed = new Speed(0f, 0, 0.3f);
		MoveSpeed.IsMileScale = false;
        transform.rotation = Quaternion.identity;
		// Flight time is measured from this value, which gates both steering and the random kick.
		_startTime = TimerController.Instance.RunTime;
		_isRandom = false;

        FindTarget();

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
        if (!_target || !_target.activeSelf)
        {
            FindTarget();
        }
		float dt = TimerController.Instance.RunTime - _startTime;

		// For the first 0.2 seconds the bullet keeps its initial course before homing starts.
		if (_target && dt > 0.2f)
		{
			Vector3 raycastDirection = _target.transform.position - transform.position;
			Quaternion rotationEnemt = Quaternion.LookRotation(raycastDirection);
			float angleX = ChangAngle(rotationEnemt.eulerAngles.x - transform.eulerAngles.x);
			// Yaw is corrected only while the target is within 0.5 units vertically; otherwise
			// only pitch and roll turn.
			float angleY = Mathf.Abs(raycastDirection.y) <= 0.5f ? ChangAngle(rotationEnemt.eulerAngles.y - transform.eulerAngles.y) : 0f;
			float angleZ = ChangAngle(rotationEnemt.eulerAngles.z - transform.eulerAngles.z);
			transform.eulerAngles += new Vector3(GetAngle(angleX), GetAngle(angleY), GetAngle(angleZ));
			// Speed is rebuilt from the new facing, so turning also redirects movement at a fixed
			// length of 0.3.
			MoveSpeed.speed = transform.forward.normalized * 0.3f;
		}

		// Random.Range is drawn again each step, so this fires on an early step; RandomCircle
		// itself runs its body once.
		if (dt > Random.Range(0f, 0.1f))
		{
			RandomCircle();
		}

		transform.position += MoveSpeed.speed;

        if (GameConfigManager.Instance.CheckIsOutScreen(transform, 2))
		{
			Destroy();
		}
	}

    void FindTarget()
    {
        GameObject[] carList = GameObject.FindGameObjectsWithTag(EnumConfig.TagConfig.EnemyCar);
        _target = Global.ArrRandom<GameObject>(carList);
    }

	float ChangAngle(float angle)
	{
		// Magnitudes above 180 are turned into the shorter way round, -(360 - |angle|). The result
		// is then scaled by Global.GetSign(angle).
		float sign = Global.GetSign(angle);
		angle = Mathf.Abs(angle) % 360f;
		if (angle > 180)
		{
			return -(360 - angle) * sign;
		}
		else
		{
			return angle * sign;
		}
	}

	float GetAngle(float angle)
	{
		// Caps each axis turn at 5 degrees per step, for example 12 becomes 5 times the sign while
		// -3 passes through unchanged.
		return Mathf.Abs(angle) > 5f ? 5f * Global.GetSign(angle) : angle;
	}

	void RandomCircle()
	{
		if (_isRandom)
			return;
		_isRandom = true;
		// The int overload returns 0, 1 or 2, so one bullet in three keeps its course.
		if (Random.Range(0, 3) < 1)
			return;
		// Sets an absolute rotation of yaw only, replacing any earlier steering.
		Quaternion rotationEnemt = Quaternion.Euler(0, Random.Range(-15f, 15f), 0);
		transform.rotation = rotationEnemt;
		MoveSpeed.speed = transform.forward.normalized * 0.3f;
	}
}
