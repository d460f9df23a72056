/*
 * Drives one funnel weapon of a given FunnelType. Init reads its attack, bullet id and model from
 * tables and must run before StartShoot. FunnelIn slides the funnel into place and starts
 * shooting. FunnelOut stops shooting, dissolves the model and returns the funnel to the pool. The
 * two laser types keep one pooled LaserBullet in Laser, while the other three fire pooled bullets
 * from repeating timers keyed on this gameObject, which CancelShoot removes by the same callback.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Funnel : MonoBehaviour,ShootInterface
{
	public GameObject CurModel;

    private EnumConfig.FunnelType _funnelType = EnumConfig.FunnelType.FollowFunnel;
    /// <summary>
    /// ChangeRotation rotates by this vector times its argument, for example 0.5 gives (0, 7.5,
    /// -8.5).
    /// </summary>
    private Vector3 _changeAngle = new Vector3(0f, 15f, -17f);
    private string _bulletSource;
    /// <summary>
    /// Holds the live laser or null; it is shared by both laser types so only one exists per
    /// funnel.
    /// </summary>
    private GameObject Laser;

    public float Atk { get; set; }

    public void Init(EnumConfig.FunnelType funnelType, float atk)
	{             
        transform.localRotation = Quaternion.identity;
        string funnelId = Global.GetEnumValueString(funnelType);
        FunnelInfoData funnelDat = BaseClass.Singleton<RoleDataManager>.Instance.GetFunnelInfoData(funnelId);

        FunnelData data = BaseClass.Singleton<TableManager>.Instance.FunnelTable.GetFunnelData((int)funnelType);
        // For example Level 2, Attack 50, AttackBasic 100 and EnemyCarHpBase[0] 1000 give
        // floor((2*50+100)/1000*1000) = 200.
        Atk = Mathf.Floor((funnelDat.Level * data.Attack + data.AttackBasic) / 1000f * GameController.Instance.EnemyCarHpBase[0]);
        
    	_funnelType = funnelType;    
        
		_bulletSource = BaseClass.Singleton<TableManager>.Instance.FunnelTable.GetBulletId((int)funnelType);
        string modelId = BaseClass.Singleton<TableManager>.Instance.FunnelTable.GetModelId((int)funnelType);
        SetModel(modelId);      
	}

	public void FunnelIn()
	{
		// Shooting starts only after the 0.1 second slide to local z -0.068 completes.
		transform.DOLocalMoveZ(-0.068f, 0.1f).onComplete = () =>
		{
			StartShoot();
		};
	}

	public void FunnelOut()
	{
        BaseClass.Singleton<EffectManager>.Instance.PlayFunnelOut(transform.position);
	    // The dissolve acts on the first child of the model, matching what SetModel resets.
	    MeshRenderer meshRenderer = CurModel.transform.GetChild(0).GetComponent<MeshRenderer>();
	    MaterialPropertyBlock matPropertyBlock = new MaterialPropertyBlock();
        meshRenderer.GetPropertyBlock(matPropertyBlock);
	    float _dissolvePercentage = 0;
 
	    // Runs 50 ticks 0.02 seconds apart, raising the threshold by 0.02 each to reach 1.0, then
	    // clears this object's timers and pools the funnel.
	    TimerController.Instance.AddTimer(gameObject, 0.02f, 50, () =>
	                                      {
	                                          _dissolvePercentage += 0.02f;
	                                          matPropertyBlock.SetFloat("_DissolveThreshold", _dissolvePercentage);
	                                          meshRenderer.SetPropertyBlock(matPropertyBlock);
	                                      } ,true,()=>
                                          {
                                              TimerController.Instance.Remove(gameObject);
                                              Destroy();
                                          });
	    // Runs at once, so firing stops before the dissolve finishes.
	    CancelShoot();
	}

    public EnumConfig.FunnelType GetFunnelType()
    {
        return _funnelType;
    }

	public void StartShoot()
	{
	    // Outside a game, no timer or laser is created.
	    if (!GameConfigManager.Instance.IsInGame())
	        return;
		if (_funnelType == EnumConfig.FunnelType.LaserFunnel)
		{
			LaserShoot();
		}
		else if (_funnelType == EnumConfig.FunnelType.CutLaserFunnel)
		{
			CutLaserMove();
		}
		else if (_funnelType == EnumConfig.FunnelType.ArmorFunnel)
		{
			// Periods are 0.2, 0.25 and 0.3 seconds for armour, follow and boom shots.
			TimerController.Instance.AddTimer(gameObject, 0.2f, -1, ArmorShoot, true);
		}
		else if (_funnelType == EnumConfig.FunnelType.FollowFunnel)
		{
			TimerController.Instance.AddTimer(gameObject, 0.25f, -1, FollowShoot, true);
		}
		else if (_funnelType == EnumConfig.FunnelType.BoomFunnel)
		{
			TimerController.Instance.AddTimer(gameObject, 0.3f, -1, BoomShoot, true);
		}
	}

    public void CancelShoot()
    {
        if (_funnelType == EnumConfig.FunnelType.LaserFunnel)
        {
            CancelLaser();
        }
        else if (_funnelType == EnumConfig.FunnelType.CutLaserFunnel)
        {
            CancelCutLaser();
        }
		else if (_funnelType == EnumConfig.FunnelType.ArmorFunnel)
		{
			// Removing by the same method group clears only that shot callback for this
			// gameObject.
			TimerController.Instance.Remove(gameObject, ArmorShoot);
		}
		else if (_funnelType == EnumConfig.FunnelType.FollowFunnel)
		{
			TimerController.Instance.Remove(gameObject, FollowShoot);
		}
		else if (_funnelType == EnumConfig.FunnelType.BoomFunnel)
		{
			TimerController.Instance.Remove(gameObject, BoomShoot);
		}
    }

	public void ChangeRotation(float angleTemp)
	{
        // The cut laser's rotation belongs to the CutLaserMove sequence, so outside rotation is
        // ignored.
        if (_funnelType == EnumConfig.FunnelType.CutLaserFunnel)
            return;
		transform.Rotate(_changeAngle * angleTemp);
	}

	public void ResetRotation(float time)
	{
        if (_funnelType == EnumConfig.FunnelType.CutLaserFunnel)
            return;
		transform.DORotate(Vector3.zero, time).SetId(EnumConfig.DoTweenId.FunnelChangeRotate);
	}

	 #region 五种类型的漏斗行为

	void LaserShoot()
	{          
        // A second StartShoot keeps the existing laser instead of popping another.
        if (Laser != null)
        {
            return;
        }
        Laser = ObjectPoolManager.Instance.SafePopWithPath(_bulletSource, AssetController.BulletSourcePath + _bulletSource);
        Laser.GetComponent<LaserBullet>().Init(Atk);
        // The funnel's parent holds the laser, so it does not follow the funnel's own rotation,
        // and it sits 0.32 ahead in world z.
        Laser.transform.SetParent(transform.parent);
        Laser.transform.localRotation = Quaternion.identity;
        Laser.transform.position = transform.position + new Vector3(0, 0, 0.32f);
	}

    void CancelLaser()
    {
        if (Laser != null)
        {
            Laser.GetComponent<LaserBullet>().Destroy();
            Laser = null;
        }
    }

    void CutLaserMove()
    {
        // Kills any earlier sweep by id so repeated calls do not stack sequences.
        DOTween.Kill(EnumConfig.DoTweenId.CutLaserMove);

        Sequence seq = DOTween.Sequence();
        // The sweep turns to yaw -10 in 1 second, to +10 in 2 seconds, then back to 0 in 1 second,
        // looping endlessly.
        seq.Append(gameObject.transform.DORotate(new Vector3(0f, -10f, 0f), 1f)
               .SetEase(Ease.Linear));
        seq.Append(gameObject.transform.DORotate(new Vector3(0f, 10f, 0f), 2f)
               .SetEase(Ease.Linear));
        seq.Append(gameObject.transform.DORotate(new Vector3(0f, 0f, 0f), 1f)
               .SetEase(Ease.Linear));
        seq.SetEase(Ease.Linear).SetLoops(-1);
        seq.Play();
        seq.SetId(EnumConfig.DoTweenId.CutLaserMove);

        if (Laser != null)
        {
            return;
        }
        Laser = ObjectPoolManager.Instance.SafePopWithPath(_bulletSource, AssetController.BulletSourcePath + _bulletSource);
        Laser.GetComponent<LaserBullet>().Init(Atk);
        // Parenting to the funnel itself makes the laser swing with the sweep.
        Laser.transform.SetParent(transform);
        Laser.transform.localRotation = Quaternion.identity;
        Laser.transform.localPosition = Vector3.zero + new Vector3(0, 0, 0.32f);
    }

    void CancelCutLaser()
    {
        CancelLaser();
        DOTween.Kill(EnumConfig.DoTweenId.CutLaserMove);
    }

	void ArmorShoot()
	{
		// Two shots per tick, at x -0.1 for i = 1 and +0.1 for i = 0, 0.5 ahead.
		for (int i = 1; i >= 0; i--)
		{
            GameObject armor = ObjectPoolManager.Instance.SafePopWithPath(_bulletSource, AssetController.BulletSourcePath + _bulletSource);
            armor.GetComponent<ArmourBullet>().Init(Atk);
            armor.transform.position = transform.position + new Vector3(i == 1 ? -0.1f : 0.1f, 0f, 0.5f);
		}
	}

	void FollowShoot()
	{
        GameObject bullet = ObjectPoolManager.Instance.SafePopWithPath(_bulletSource, AssetController.BulletSourcePath + _bulletSource);
        // The position is set before Init, so the bullet starts its homing from the muzzle point.
        bullet.transform.position = transform.position + new Vector3(0, 0, 0.5f);
        bullet.GetComponent<FollowBullet>().Init(Atk);
        BaseClass.Singleton<EffectManager>.Instance.PlayFunnelFire(transform.position + new Vector3(0, 0, 0.5f), EnumConfig.FunnelType.FollowFunnel);
	}

	void BoomShoot()
	{
	    for (int i = 1; i >= 0; i--)
	    {
	        GameObject bullet = ObjectPoolManager.Instance.SafePopWithPath(_bulletSource, AssetController.BulletSourcePath + _bulletSource);
            bullet.GetComponent<BoomBullet>().Init(Atk);
            // Boom shots sit 0.1 lower than armour shots, with a fire effect at each muzzle.
            bullet.transform.position = transform.position + new Vector3(i == 1 ? -0.1f : 0.1f, -0.1f, 0.5f);
            BaseClass.Singleton<EffectManager>.Instance.PlayFunnelFire(transform.position + new Vector3(i == 1 ? -0.1f : 0.1f, -0.1f, 0.5f), EnumConfig.FunnelType.BoomFunnel);
        }
	}

	#endregion

	public void Shoot()
	{
		
	}

	public void Destroy()
	{
        // Returns the funnel to the pool rather than destroying it.
        ObjectPoolManager.Instance.Push(gameObject);
	}

    void SetModel(string modelId)
    {
        if (CurModel != null)
        {
            // Any previous model goes back to the pool before the new one is popped.
            ObjectPoolManager.Instance.Push(CurModel);
        }
        CurModel = ObjectPoolManager.Instance.SafePopWithPath(modelId, AssetController.FunnelModelPath + modelId);
        CurModel.transform.SetParent(transform);
        CurModel.transform.localRotation = Quaternion.identity;
        CurModel.transform.localPosition = Vector3.zero;

        //溶解特效初始化
        MeshRenderer meshRenderer = CurModel.transform.GetChild(0).GetComponent<MeshRenderer>();
        MaterialPropertyBlock matPropertyBlock = new MaterialPropertyBlock();
        meshRenderer.GetPropertyBlock(matPropertyBlock);
        // Pooled models may come back fully dissolved from FunnelOut, so the threshold is reset to
        // 0 here.
        matPropertyBlock.SetFloat("_DissolveThreshold", 0);
        meshRenderer.SetPropertyBlock(matPropertyBlock);
    
    }
}
