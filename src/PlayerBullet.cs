/*
 * Player gun bullet that shows a named model as a child, flies forward each physics step and
 * returns itself when off screen, invisible or touching a wall.
 */
using UnityEngine;

public class PlayerBullet : BulletBase
{
	public GameObject CurModel;
		

    public void Init(float atk, string modelName)
	{
        Init(atk);
        SetModel(modelName);
    }

    public override void Init(float atk)
    {
        base.Init(atk);
        MoveSpeed = new Speed(0f, 0, 0.2f);
        MoveSpeed.IsMileScale = false;
    }



	void SetModel (string modelName)
	{
        if (CurModel == null)
        {
            CurModel = AssetController.Instance.GetBulletModel(modelName);
        }
        else
        {
            // An existing model whose name contains the requested one is kept, so no pool traffic
            // happens.
            if (CurModel.name.Contains(modelName))
            {
                return;
            }
            // The old model returns to the pool before the new one is fetched.
            ObjectPoolManager.Instance.Push(CurModel);
            CurModel = null;
            CurModel = AssetController.Instance.GetBulletModel(modelName);

        }


		CurModel.transform.SetParent(transform);
		CurModel.transform.localPosition = Vector3.zero;		
		CurModel.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// 出屏回收
	/// </summary>
	void OnBecameInvisible ()
	{
		Destroy();
	}



	void FixedUpdate()
	{
		transform.position += MoveSpeed.speed;

		if (GameConfigManager.Instance.CheckIsOutScreen(transform, 0))
		{
			Destroy();
		}

	}
		

    void OnTriggerEnter(Collider other)
    {
        // Only walls are handled here; this bullet applies no enemy damage itself.
        if (other.gameObject.CompareTag(EnumConfig.TagConfig.Wall))
        {
            Destroy();
        }
    }



}
