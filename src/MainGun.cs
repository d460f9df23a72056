/*
 * Fires the player's main gun. Init picks a bullet model name from the level. SetGunModel swaps
 * the gun model, its texture and muzzle flashes for a bullet count. StartShoot plays the flashes
 * and fires a row of pooled PlayerBullets every 0.1 seconds from a timer until CancelShoot.
 * Bullets and flash points share one spacing rule, 0.14 apart and centred on the gun.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainGun : MonoBehaviour
{
	public GameObject CurGunModel;
	public string BulletName { get; set; } = "bullet_1";
	public GameObject[] GunModelArr;
	public GameObject Fire;
    List<GameObject> _fireList = new List<GameObject>();
    Vector3 _firePos = new Vector3(0f, 0.354f, 0.758f);

	private int _lastBulletNum = 0;
	private int _bulletNum = 0;
	private float _atk = 0;



	//换装
	public void Init (int level)
	{
	    // Level 1 and level 2 give bullet_1, level 6 gives bullet_5 and level 7 wraps back to
	    // bullet_1.
	    BulletName = "bullet_" + (level == 1 ? 1 : ((level-2) % 5+1));
	}

    public void SetGunModel(int bulletNum, int level)
    {
        if (bulletNum == _lastBulletNum)
        {
            return;
        }
        // The uncapped count is kept for Shoot, while the model and flash points below are capped
        // at 3.
        _bulletNum = bulletNum;

        bulletNum = bulletNum > 3 ? 3 : bulletNum;
        Destroy(CurGunModel);

        // The array is indexed by count minus one, so it needs three entries and a count of at
        // least 1.
        CurGunModel = Instantiate(GunModelArr[bulletNum - 1]);
        CurGunModel.transform.SetParent(transform);
        CurGunModel.transform.localPosition = new Vector3(0, 0.067f, 0.013f);
        CurGunModel.transform.localRotation = Quaternion.identity;
        SetFirePos(bulletNum);

        // Level 1 uses suffix 0, and higher levels cycle through 1 to 5 like the bullet name.
        string path = "Texture/Gun/Gun_301000_" + (level == 1 ? 0 : ((level - 2) % 5 + 1));
        Texture texture = Resources.Load<Texture>(path);

        SkinnedMeshRenderer mr = CurGunModel.GetComponentInChildren<SkinnedMeshRenderer>();
        mr.material.SetTexture("_MainTex", texture);

    }




	//开始射击
	public void StartShoot (int bulletnum, float atk)
	{
		_bulletNum = bulletnum;
		_atk = atk;
        _fireList.ForEach(fire => fire.GetComponent<ParticleSystem>().Play());

		TimerController.Instance.AddTimer (gameObject, 0.1f, -1, Shoot, true);
	}

	//射击
	public void Shoot () 
	{
        XChange.SoundService.sharedInstance.PlayCilp1(SoundType.Fight_bullet,1f);
	    int bulletNum = _bulletNum;
	    float gap = 0.14f;
        //子弹数量为奇数
	    if (bulletNum % 2 == 1)
	    {
	        // Odd counts centre on zero, so 3 gives -0.14, 0 and 0.14; (bulletNum - 1) / 2 is
	        // already integer division.
	        float firstX = -Mathf.Floor((bulletNum - 1) / 2) * gap;	        
            CreateBullet(firstX);
	        for (int i = 1; i < bulletNum; i++)
	        {
                CreateBullet(firstX + i * gap);
	        }
	    }
        else
        {
            // Even counts straddle zero, so 4 gives -0.21, -0.07, 0.07 and 0.21, and a count of 0
            // fires nothing.
            float firstX = -(Mathf.Floor((bulletNum - 1) / 2) + 1) * gap + 0.07f;
            for (int i = 0; i < bulletNum; i++)
            {
                CreateBullet(firstX + i * gap);
            }
        }
	}

	/// <summary>
	/// 取消射击
	/// </summary>
	public void CancelShoot () 
	{
        _fireList.ForEach(fire => fire.GetComponent<ParticleSystem>().Stop());
		TimerController.Instance.Remove (gameObject, Shoot);
	}

	public void ResetShoot (int bulletnum, float atk)
	{
		// Changes the count and attack for later ticks without restarting the timer.
		_bulletNum = bulletnum;
		_atk = atk;
	}

	#region //子弹

	/// <summary>
	/// 创建子弹
	/// </summary>
	void CreateBullet (float x)
	{
		GameObject bulletObj = ObjectPoolManager.Instance.NotSafePop (AssetController.Instance.PlayerBullet.name);

		// The spawn point is 0.291 up and 1 ahead of the gun in world axes.
		bulletObj.transform.position = transform.position + new Vector3 (x, 0.291f, 1f);
		bulletObj.transform.rotation = Quaternion.identity;

		PlayerBullet bullet = bulletObj.GetComponent<PlayerBullet> ();
        bullet.Init(_atk, BulletName);

	}
	#endregion

    void SetFirePos(int bulletNum)
    {
        // Old flashes are recycled before new ones are placed, so a count change never leaves
        // extras.
        _fireList.ForEach(fire => BaseClass.Singleton<EffectManager>.Instance.RecycleEffect(fire, 0));
        _fireList.Clear();

        int num = bulletNum;
        float gap = 0.14f;
        //子弹数量为奇数
        if (num % 2 == 1)
        {
            float firstX = -Mathf.Floor((num - 1) / 2) * gap;
            _fireList.Add(BaseClass.Singleton<EffectManager>.Instance.GetFire(transform, _firePos + new Vector3(firstX, 0, 0)));
            for (int i = 1; i < num; i++)
            {
                _fireList.Add(BaseClass.Singleton<EffectManager>.Instance.GetFire(transform, _firePos + new Vector3(firstX + i * gap, 0, 0)));
            }
        }
        else
        {
            float firstX = -(Mathf.Floor((num - 1) / 2) + 1) * gap + 0.07f;
            for (int i = 0; i < num; i++)
            {
                _fireList.Add(BaseClass.Singleton<EffectManager>.Instance.GetFire(transform, _firePos + new Vector3(firstX + i * gap, 0, 0)));
            }
        }
    }
}
