/*
 * Plays pooled or cached visual effects at world positions or under given transforms, and records
 * each effect it starts in one of three lists so a later time-scale change can retune it. Most
 * pooled effects register their pool on first use, pop an instance, set its speed to
 * TimerController.Instance.TimeScale before playing, and schedule a delay timer that hands it back
 * through RecycleEffect. A few effects are single cached instances that are switched on and off
 * with SetActive instead of being pooled. RecycleSingleEffect, RecycleEffect and DestroyEffect
 * share one type code that picks which list the object is dropped from.
 */
using System.Collections.Generic;
using BaseClass;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// 特效管理器
/// </summary>
public class EffectManager : Singleton<EffectManager>
{
    /// <summary>
    /// Each name field stays null until its prefab is first loaded from Resources and a pool is
    /// registered under the prefab's name; after that the value is the key passed to NotSafePop.
    /// </summary>
    private string _bulletHitName;
    /// <summary>
    /// Cached single instances, created on the first request and then reused by reactivating the
    /// same object rather than pooling it.
    /// </summary>
    private GameObject _atkHitEffect;
    /// <summary>
    /// Holds the loaded prefab rather than a scene instance; AddHpEffect instantiates a new copy
    /// from it on every call.
    /// </summary>
    private GameObject _hpEffect;
    private GameObject _fastRun;
    private GameObject _magnet;
    private GameObject _shield;
    private string _warnEffectName;
    private string _followFire;
    private string _boomFire;
    private string _funnelOut;
    private string _winPoom;

    /// <summary>
    /// Live effects by kind, matching the type codes used by the recycle methods: 0 for
    /// particle-only, 1 for animator-only and 2 for mixed effects that need both speeds changed.
    /// </summary>
    private List<GameObject> _particleEffects = new List<GameObject>();
    private List<GameObject> _animatorEffects = new List<GameObject>();
    private List<GameObject> _mixEffects = new List<GameObject>();

    public void PlayCarExplosion(Vector3 pos)
    {
        // SafePop is given the prefab as well as its name, while the NotSafePop calls below rely
        // on a pool registered beforehand.
        GameObject effect = ObjectPoolManager.Instance.SafePop(AssetController.Instance.CarExplosionEffect.name, AssetController.Instance.CarExplosionEffect);
        if (effect != null)
        {
            effect.transform.position = pos;
            // Parents the explosion under the first child of the road group's transform once it
            // has been placed.
            effect.transform.SetParent(GameController.Instance.RoadGroup.transform.GetChild(0));
            ParticleSystem particle = effect.GetComponent<ParticleSystem>();
            // Speed is set before Play so the effect starts at the current time scale; later
            // changes reach it through TimeScaleChange while it stays in _particleEffects.
            ChangeParticleEffectSpeed(effect, TimerController.Instance.TimeScale);
            particle.Play();
            _particleEffects.Add(effect);
            // The recycle delay is the main module's duration, so the timer follows the particle
            // length set on the prefab.
            TimerController.Instance.AddDelayTimer(effect, particle.main.duration, () =>
            {
                RecycleEffect(effect);
            });
        }
    }

    public void PlayCarHit(Vector3 pos) 
    {
        if (_bulletHitName == null)
        {
            GameObject effextPrefab = Resources.Load<GameObject>("Effect/Prefab/bullet_hit");
            _bulletHitName = effextPrefab.name;
            ObjectPoolManager.Instance.AddPool(effextPrefab, _bulletHitName);
        }
        // This hit effect is not added to any list, so TimeScaleChange does not touch it; after
        // 0.5 seconds RecycleEffect finds nothing to remove from _particleEffects and only pushes
        // it back to the pool.
        GameObject effect = ObjectPoolManager.Instance.NotSafePop(_bulletHitName);
        if (effect != null)
        {
            effect.transform.position = pos;
            ParticleSystem particle = effect.GetComponent<ParticleSystem>();
            particle.Play();
            TimerController.Instance.AddDelayTimer(effect, 0.5f, () =>
            {
                RecycleEffect(effect);
            });
        }
    }

    public GameObject PlayAtkHit()
    {
        if (_atkHitEffect == null) 
        {
            // Instantiated once and kept; later calls reactivate the same object and restart its
            // particles.
            _atkHitEffect = GameObject.Instantiate(Resources.Load<GameObject>("Effect/Prefab/Special_buff_3003"));
        }
        if (_atkHitEffect != null)
        {
            _atkHitEffect.SetActive(true);
            ParticleSystem particle = _atkHitEffect.GetComponent<ParticleSystem>();
            ChangeParticleEffectSpeed(_atkHitEffect, TimerController.Instance.TimeScale);
            particle.Play();
            _particleEffects.Add(_atkHitEffect);
        }
        return _atkHitEffect;
    }

    public GameObject AddHpEffect(Transform transform, Vector3 pos)
    {
        if (_hpEffect == null) 
        {
            _hpEffect = Resources.Load<GameObject>("Effect/Prefab/Special_buff_3002");
        }
        // A new instance on each call, placed at pos relative to the given parent and handed to
        // RecycleEffect three seconds later.
        GameObject effect = GameObject.Instantiate(_hpEffect);
        effect.transform.SetParent(transform);
        effect.transform.localPosition = pos;
        ParticleSystem particle = effect.GetComponent<ParticleSystem>();
        ChangeParticleEffectSpeed(effect, TimerController.Instance.TimeScale);
        particle.Play();
        _particleEffects.Add(effect);
        TimerController.Instance.AddDelayTimer(effect, 3f, () =>
        {
            RecycleEffect(effect);
        });
        return effect;
    }
    public GameObject PlayFastRun()
    {
        if (_fastRun == null) 
        {
            _fastRun = GameObject.Instantiate(Resources.Load<GameObject>("Effect/Prefab/Special_skill_4002"));
        }
        if (_fastRun != null)
        {
            _fastRun.SetActive(true);
            ParticleSystem particle = _fastRun.GetComponent<ParticleSystem>();
            // Speeds are set as a mixed effect, so both its particle systems and its animators
            // follow the time scale.
            ChangeMixEffectSpeed(_fastRun, TimerController.Instance.TimeScale);
            particle.Play();
            _mixEffects.Add(_fastRun);
        }
        return _fastRun;
    }
    public void RecycleFastRun()
    {
        if (_fastRun != null) 
        {
            // Type 2 removes it from _mixEffects; the object is only deactivated, not pooled, so
            // the cached _fastRun is still there for the next PlayFastRun.
            RecycleSingleEffect(_fastRun, 2);
        }
    }
    public GameObject PlayMagnet()
    {
        if (_magnet == null)
        {
            _magnet = GameObject.Instantiate(Resources.Load<GameObject>("Effect/Prefab/Special_buff_3004"));
        }
        if (_magnet != null)
        {
            _magnet.SetActive(true);
            ParticleSystem particle = _magnet.GetComponent<ParticleSystem>();
            ChangeParticleEffectSpeed(_magnet, TimerController.Instance.TimeScale);
            particle.Play();
            _particleEffects.Add(_magnet);
        }
        return _magnet;
    }
    public GameObject PlayShield()
    {
        if (_shield == null)
        {
            _shield = GameObject.Instantiate(Resources.Load<GameObject>("Effect/Prefab/Special_buff_3001"));
        }
        if (_shield != null)
        {
            _shield.SetActive(true);
            ChangeMixEffectSpeed(_shield, TimerController.Instance.TimeScale);
            _mixEffects.Add(_shield);
        }
        return _shield;
    }
    public void RecycleShield()
    {
        if (_shield != null)
        {
            // As in RecycleFastRun, the shield is deactivated and removed from _mixEffects while
            // the cached instance is kept.
            RecycleSingleEffect(_shield, 2);
        }
    }

    public GameObject PlayWarn(Transform transform)
    {
        if (_warnEffectName == null)
        {
            GameObject effextPrefab = Resources.Load<GameObject>("Effect/Prefab/Special_public_5002");
            _warnEffectName = effextPrefab.name;
            ObjectPoolManager.Instance.AddPool(effextPrefab, _warnEffectName);
        }
        // Returned without any timer, so the caller decides when it is recycled.
        GameObject effect = ObjectPoolManager.Instance.NotSafePop(_warnEffectName);
        if (effect != null)
        {
            effect.transform.SetParent(transform);
            // Centers the effect on the parent along x while keeping the local y and z the
            // instance already had.
            effect.transform.localPosition = new Vector3(0, effect.transform.localPosition.y, effect.transform.localPosition.z);
            ParticleSystem particle = effect.GetComponent<ParticleSystem>();
            ChangeParticleEffectSpeed(effect, TimerController.Instance.TimeScale);
            particle.Play();
            _particleEffects.Add(effect);
        }
        return effect;
    }

    public GameObject GetFire(Transform transform, Vector3 pos)
    {
        // Popped from the pool under the fire asset's name and stopped, so the caller decides when
        // it plays; it is not tracked in any list, so time-scale changes skip it.
        GameObject effect = ObjectPoolManager.Instance.NotSafePop(AssetController.Instance.Fire.name);
        effect.GetComponent<ParticleSystem>().Stop();
        effect.transform.SetParent(transform);
        effect.transform.localPosition = pos;

        return effect;
    }

    public void PlayFunnelFire(Vector3 pos, EnumConfig.FunnelType type) 
    {
        // Each funnel type has its own pool, registered the first time that type is played.
        string gameObjName = string.Empty;
        if (type == EnumConfig.FunnelType.FollowFunnel)
        {
            if (_followFire == null)
            {
                GameObject effextPrefab = Resources.Load<GameObject>("Effect/Prefab/Special_aircraft_2100");
                _followFire = effextPrefab.name;
                ObjectPoolManager.Instance.AddPool(effextPrefab, _followFire);
            }
            gameObjName = _followFire;
        }
        else if (type == EnumConfig.FunnelType.BoomFunnel) 
        {
            if (_boomFire == null)
            {
                GameObject effextPrefab = Resources.Load<GameObject>("Effect/Prefab/Special_aircraft_2300");
                _boomFire = effextPrefab.name;
                ObjectPoolManager.Instance.AddPool(effextPrefab, _boomFire);
            }
            gameObjName = _boomFire;
        }
        GameObject effect = ObjectPoolManager.Instance.NotSafePop(gameObjName);
        if (effect != null)
        {
            effect.transform.position = pos;
            ChangeParticleEffectSpeed(effect, TimerController.Instance.TimeScale);
            _particleEffects.Add(effect);
            // Both funnel effects are recycled after a fixed 1.5 seconds, whatever their particle
            // duration.
            TimerController.Instance.AddDelayTimer(effect, 1.5f, () =>
             {
                 this.RecycleEffect(effect);
             });
        }
    }

    public void PlayFunnelOut(Vector3 pos) 
    {
        if (_funnelOut == null)
        {
            GameObject effextPrefab = Resources.Load<GameObject>("Effect/Prefab/Special_aircraft_2000");
            _funnelOut = effextPrefab.name;
            ObjectPoolManager.Instance.AddPool(effextPrefab, _funnelOut);
        }

        GameObject effect = ObjectPoolManager.Instance.NotSafePop(_funnelOut);
        if (effect != null)
        {
            effect.transform.position = pos;
            ChangeParticleEffectSpeed(effect, TimerController.Instance.TimeScale);
            _particleEffects.Add(effect);
            TimerController.Instance.AddDelayTimer(effect, 1.5f, () =>
            {
                this.RecycleEffect(effect);
            });
        }
    }

    public void PlayWinPoom(Vector3 pos) 
    {
        if (_winPoom == null)
        {
            GameObject effextPrefab = Resources.Load<GameObject>("Effect/Prefab/Special_public_5007");
            _winPoom = effextPrefab.name;
            ObjectPoolManager.Instance.AddPool(effextPrefab, _winPoom);
        }

        GameObject effect = ObjectPoolManager.Instance.NotSafePop(_winPoom);
        if (effect != null)
        {
            ChangeParticleEffectSpeed(effect, TimerController.Instance.TimeScale);
            ParticleSystem particle = effect.GetComponent<ParticleSystem>();
            _particleEffects.Add(effect);
            particle.Play();
            TimerController.Instance.Remove(effect);
            TimerController.Instance.AddDelayTimer(effect, 4f, () =>
            {
                this.RecycleEffect(effect);
            });
        }
    }

    /// <summary>
    /// Drops the effect from the list chosen by type (0 particle, 1 animator, any other value
    /// mixed) and only deactivates it, leaving it outside the pool.
    /// </summary>
    public void RecycleSingleEffect(GameObject effect, int type = 0) 
    {
        if (type == 0)
        {
            _particleEffects.Remove(effect);
        }
        else if (type == 1)
        {
            _animatorEffects.Remove(effect);
        }
        else
        {
            _mixEffects.Remove(effect);
        }
        effect.SetActive(false);
    }
    /// <summary>
    /// 回收
    /// </summary>
    /// <param name="effect"></param>
    /// <param name="type">0.粒子特效 1.动画特效  2.混合特效</param>
    public void RecycleEffect(GameObject effect, int type = 0) 
    {
        if (type == 0)
        {
            _particleEffects.Remove(effect);
        }
        else if (type == 1)
        {
            _animatorEffects.Remove(effect);
        }
        else 
        {
            _mixEffects.Remove(effect);
        }
        // Unlike RecycleSingleEffect, this returns the object to the object pool so a later pop
        // can reuse it.
        ObjectPoolManager.Instance.Push(effect);
    }
    /// <summary>
    /// 销毁
    /// </summary>
    /// <param name="effect"></param>
    /// <param name="type">0.粒子特效 1.动画特效  2.混合特效</param>
    public void DestroyEffect(GameObject effect, int type = 0)
    {
        if (type == 0)
        {
            _particleEffects.Remove(effect);
        }
        else if (type == 1)
        {
            _animatorEffects.Remove(effect);
        }
        else
        {
            _mixEffects.Remove(effect);
        }
        // Destroys the object outright, so it can no longer be popped or reactivated.
        Object.Destroy(effect);
    }

    /// <summary>
    /// Applies a new time scale to every tracked effect; a scale of 0.5, for example, sets
    /// simulationSpeed and Animator.speed to 0.5 so the effects run at half speed.
    /// </summary>
    public void TimeScaleChange(float scale) 
    {
        _particleEffects.ForEach((effect) =>
        {
            ChangeParticleEffectSpeed(effect, scale);
        });
        _animatorEffects.ForEach((effect) =>
        {
            ChangeAnimationEffectSpeed(effect, scale);
        });
        _mixEffects.ForEach((effect) =>
        {
            ChangeMixEffectSpeed(effect, scale);
        });
    }

    private void ChangeParticleEffectSpeed(GameObject effect, float scale)
    {
        // GetComponentsInChildren includes the root object, so the root and every active child
        // system get the same speed.
        var allParticles = effect.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < allParticles.Length; i++)
        {
            // MainModule is a struct, but its setters write through to the ParticleSystem, so
            // assigning on this local copy takes effect.
            ParticleSystem.MainModule mainModule = allParticles[i].main;
            mainModule.simulationSpeed = scale;
        }
    }

    private void ChangeAnimationEffectSpeed(GameObject effect, float scale)
    {
        var allAnimators = effect.GetComponentsInChildren<Animator>();
        for (int i = 0; i < allAnimators.Length; i++)
        {
            allAnimators[i].speed = scale;
        }
    }
    /// <summary>
    /// Mixed effects get both updates, so their particle and animator speeds stay in step.
    /// </summary>
    private void ChangeMixEffectSpeed(GameObject effect, float scale)
    {
        ChangeParticleEffectSpeed(effect, scale);
        ChangeAnimationEffectSpeed(effect, scale);
    }
}
