using UnityEngine;

public class LaserBullet : BulletBase {

	//表示激光的基础对象
	public GameObject Line;

	//表示末端特效
	public GameObject FXef;

	//初始缩放倍率X
	public float ScaleX = 0.1f;

	//初始缩放倍率Z
	public float ScaleZ = 0.1f;

	float _laserDis = 30f;

    public void Init(float atk)
	{
        base.Init(atk);
    }


	// Update is called once per frame
	void Update ()
	{
		//最终激光缩放程度 每帧更新
		Vector3 scale = Vector3.zero;
		scale.x = ScaleX;
		scale.z = ScaleZ;

		RaycastHit hit;
		float distance = Raycast(0, transform.position, out hit);
		// A distance of 0 means no enemy car was found along the beam, so the beam is drawn at its
		// full 30 units.
		if (0 != distance)
		{
			if (distance > _laserDis)
			{
				scale.y = _laserDis;
				FXef.SetActive (false);
			}
			else
			{
				scale.y = distance;
				FXef.transform.position = hit.point;
				FXef.SetActive (true);

				// The beam is drawn up to 30 units but only deals damage within 20. Damage is
				// applied on every Update while the car stays in range.
				if (distance < 20f)
				{
					// A non-zero distance comes only from a ray that ended on an EnemyCar, so hit
					// is that car here.
					hit.collider.gameObject.GetComponent<EnemyCarBase>().BeAttack(Atk);
				}
			}
		}
		else
		{
			scale.y = _laserDis;
			FXef.SetActive (false);
		}
			
		//每帧更新激光结尾特效的位置以及长度
		Line.transform.localScale = scale;
	}

	/// <summary>
	/// Raycast射线检测 若碰撞到物体就返回距离 若没有碰撞到返回0
	/// </summary>
	/// <returns>The raycast.</returns>
	float Raycast(float dis, Vector3 pos, out RaycastHit hit)
	{
		//Physics 类射线检测的是世界坐标
		if (Physics.Raycast(pos, transform.forward, out hit))
		{
			// Once the accumulated distance passes 30, the search gives up and reports no hit.
			if (dis > 30)
			{
				return 0;
			}
            if (!hit.collider.gameObject.CompareTag(EnumConfig.TagConfig.EnemyCar))
			{
				// On a non-enemy object the ray goes on along the beam from just inside the hit
				// point (a ray does not hit the collider it starts in) and adds the distance covered
				// so far.
				return Raycast(hit.distance+dis, hit.point + transform.forward * 0.01f, out hit);
			}
			else
			{
				return hit.distance + dis;
			}
		}
		else
		{
			return 0;
		}
	}


}
