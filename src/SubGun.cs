/*
 * Fires the car's side-gun bullets. Init reads the sub-gun level; when the sub gun is not bought
 * it leaves _level at -1, which makes StartShoot and CancelShoot do nothing. Otherwise the level
 * fixes the bullet name, the number of barrel pairs and the damage, and two muzzle fire effects
 * are created. StartShoot runs Shoot on a repeating 0.1 timer and plays the effects; each Shoot
 * spawns mirrored left and right bullet pairs, and Update keeps the effects pinned at their
 * offsets.
 */
using System.Collections.Generic;
using UnityEngine;

public class SubGun : MonoBehaviour
{
    public GameObject GunLeft;
    public GameObject GunRight;
    public string BulletName { get; set; } = "bullet_1";
    private int _level = -1;
    private int _bulletNum = 0;
    private float _baseAtk;
    private float _atk;
    //开火位置
    private Vector3 _firePos = new Vector3(0f, 0.22f, 0.92f);
    //两枪管开火位置距离车转折点的距离的一半
    private float _fireX = 0.44f;
    private List<GameObject> _fireList = new List<GameObject>();
    private float barrelSpacing = 0.11f;//枪口间距
    private float sxFix = 0.02f;//四个枪管射击x偏移
    private float dxFix = -0.06f;//五个枪管射击x偏移
    private float zFix = 0.5f;
    
    public void Init(CarData _carData, PlayerCarData playerCarData)
    {
        //根据等级设置开启的枪管个数
        if (!_carData.IsBuySubGun)
        {
            _level = -1;
            return;
        }
        _level = _carData.SubGunLevel;
        // Level 1 gives bullet_1 and levels 2 to 6 give bullet_1 to bullet_5, after which the
        // cycle repeats.
        BulletName = "bullet_" + (_level == 1  ? 1 : (_level - 2) % 5 + 1);
        // Levels 1 to 5 fire one pair per shot, 6 to 10 two, 11 to 15 three.
        _bulletNum = (_level - 1) / 5 + 1;
        // Damage grows linearly: level 3 with ExtraGunAtt 10 gives 30.
        _baseAtk = _level * playerCarData.ExtraGunAtt;
        _atk = _baseAtk;
        //设置枪口位置
        SetFirePos();
    }

    public void SetTex(int level)
    {
        //设置主贴图
        string tex = "Texture/Gun/Extragun_301000_" + (level == 1  ? 0 : (level - 2) % 5 + 1);
        var tex2D = Resources.Load<Texture>(tex);
        var meshRenderer = GunLeft.GetComponent<MeshRenderer>();
        meshRenderer.material.SetTexture("_MainTex", tex2D);
        var meshRenderer1 = GunRight.GetComponent<MeshRenderer>();
        var matPropertyBlock1 = new MaterialPropertyBlock();
        meshRenderer1.GetPropertyBlock(matPropertyBlock1);
        matPropertyBlock1.SetTexture("_MainTex", tex2D);
        meshRenderer1.SetPropertyBlock(matPropertyBlock1);
    }

    public void StartShoot() //开始射击
    {
        if (_level != -1)
        {
            TimerController.Instance.AddTimer(gameObject,0.1f, -1, Shoot, true);
            _fireList.ForEach(fire => fire.GetComponent<ParticleSystem>().Play());
        }
    }

    public void CancelShoot() //取消射击
    {
        if (_level != -1)
        {
            TimerController.Instance.Remove(gameObject, Shoot);
            _fireList.ForEach(fire => fire.GetComponent<ParticleSystem>().Stop());
        }
    }

    public void Shoot() 
    {
        int count = _bulletNum;
        // Odd count: the first pair sits at z 0 and each later pair steps right by barrelSpacing and back
        // by 0.055. For count 3, x is -0.09, giving pairs at -0.09, 0.02 and 0.13.
        if (count % 2 == 1)
        {
            float x = -Mathf.Floor((count - 1) / 2) * barrelSpacing + sxFix;
            CreateBullet(x, 0f, 1);//右
            CreateBullet(x, 0f, -1);//左
            for (var i = 1; i < count; i++)
            {
                CreateBullet(x + i * barrelSpacing, zFix * barrelSpacing * i, 1);
                CreateBullet(x + i * barrelSpacing, zFix * barrelSpacing * i, -1);
            }
        }
        else
        {
            // Even count: count 2 gives x = -(0 + 1) * 0.11 - 0.06 = -0.17, and with the 0.15
            // shift the pairs sit at -0.02 and 0.09, the second 0.055 further back.
            float x = -(Mathf.Floor((count - 1) / 2) + 1) * barrelSpacing + dxFix;
            for (var i = 0; i < count; i++)
            {
                CreateBullet(x + i * barrelSpacing + 0.15f, zFix * barrelSpacing * i, 1);
                CreateBullet(x + i * barrelSpacing + 0.15f, zFix * barrelSpacing * i, -1);
            }
        }
    }

    private void CreateBullet(float x, float z, int direction)
    {
        var go = ObjectPoolManager.Instance.NotSafePop(AssetController.Instance.PlayerBullet.name);
        var bullet = go.GetComponent<PlayerBullet>();
        bullet.Init(_atk, BulletName);
        // direction 1 is the right side and -1 the left: x is mirrored and pushed 0.6 outward, and
        // z is subtracted from 0.8 so later pairs start further back.
        go.transform.position = transform.position + new Vector3(x * direction + 0.6f * direction, 0.291f, 0.8f - z);
        // Each side is yawed 20 degrees outward and moves 0.2 along that heading.
        go.transform.eulerAngles = new Vector3(0f, 20 * direction, 0f);
        bullet.MoveSpeed = new Speed(go.transform.forward.normalized * 0.2f);
        bullet.MoveSpeed.IsMileScale = false;
    }

    private void Update()
    {
        // Indexes the first two effects whenever any exist, which holds because SetFirePos always
        // adds them as a pair.
        if (_fireList.Count != 0)
        {
            _fireList[0].transform.localPosition = _firePos + new Vector3(-_fireX, 0f, 0f);
            _fireList[1].transform.localPosition = _firePos + new Vector3(_fireX, 0f, 0f);
        }
    }

    private void SetFirePos() //设置射击位置的特效
    {
        // The effects are created once, so later Init calls reuse them.
        if (_fireList.Count == 0)
        {
            // The effects are placed under the first child, mirrored at -_fireX and _fireX.
            _fireList.Add(BaseClass.Singleton<EffectManager>.Instance.GetFire(transform.GetChild(0).transform, _firePos + new Vector3(-_fireX, 0f, 0f)));
            _fireList.Add(BaseClass.Singleton<EffectManager>.Instance.GetFire(transform.GetChild(0).transform, _firePos + new Vector3(_fireX, 0f, 0f)));
        }
    }
}
