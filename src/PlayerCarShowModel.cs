/*
 * Builds a display model of the player's car. SetModel(string) loads the car's data, falling back
 * to a default CarData when none is found, then rebuilds the body, main gun and sub gun in that
 * order. Both gun methods return early while CarModel is null, so the body must be built first.
 * SetModel(attribute) refreshes just one gun from the stored data, and other attributes do
 * nothing.
 */
using UnityEngine;

public class PlayerCarShowModel : MonoBehaviour
{
    public GameObject CarModel;
    public GameObject MainGun;
    public GameObject SubGun;
    public GameObject[] GunModelArr;
    [HideInInspector] public string _carId;
    public CarData _carData;

    public void SetModel(string carId)
    {
        _carId = carId;
        _carData = BaseClass.Singleton<RoleDataManager>.Instance.GetCarData(carId);
        if (_carData == null)
        {
            _carData = new CarData();
        }

        SetCarModel();
        SetMainGunModel();
        SetSubGunModel();
    }
    
    public void SetModel(EnumConfig.CarAttribute attribute)
    {
        switch (attribute)
        {
            case EnumConfig.CarAttribute.MainGun:
                SetMainGunModel();
                break;
            case EnumConfig.CarAttribute.SubGun:
                SetSubGunModel();
                break;
            default: break;
        }
    }

    public void SetCarModel()
    {
        Destroy(CarModel);
        CarModel = AssetController.Instance.GetPlayerCarModel(_carId);
        if (CarModel == null)
        {
            return;
        }
        CarModel.transform.SetParent(transform);
        CarModel.transform.localPosition = Vector3.zero;
        CarModel.layer = 5;
        
        var meshRenderer = CarModel.GetComponent<MeshRenderer>();
        var matPropertyBlock = new MaterialPropertyBlock();
        meshRenderer.GetPropertyBlock(matPropertyBlock);
        // The texture follows the currently selected skin id and goes through a property block, so
        // the shared material stays untouched.
        matPropertyBlock.SetTexture("_MainTex", AssetController.Instance.GetPlayerCarTexture(_carId, BaseClass.Singleton<RoleDataManager>.Instance.CurSkinId));
        meshRenderer.SetPropertyBlock(matPropertyBlock);
    }

    public void SetMainGunModel()
    {
        if (CarModel == null)
        {
            return;
        }
        
        Destroy(MainGun);

        int level = _carData.MainGunLevel;
        // Levels 1 to 4 give model 1, 5 to 8 model 2, 9 to 12 model 3, 13 to 15 give 4 and level
        // 16 gives 5; the clamp below turns 4 and 5 into 3, so every level from 9 up uses the
        // third model.
        int modelId = (level == 16 ? 4 : (level - 1) / 4) + 1;
        modelId = modelId > 3 ? 3 : modelId;
        MainGun = Instantiate(GunModelArr[modelId - 1]);
        MainGun.transform.SetParent(transform);
        MainGun.transform.localPosition = new Vector3(0f, 0.067f, 0.013f);
        MainGun.transform.localRotation = Quaternion.identity;
        MainGun.layer = 5;

        int baseLevel = _carData.MainGunLevel;
        // Level 1 uses suffix 0; from level 2 suffixes cycle 1 to 5, so level 2 gives 1, level 6
        // gives 5 and level 7 gives 1 again.
        string tex = "Texture/Gun/Gun_301000_" +  (baseLevel == 1  ? 0 : (baseLevel - 2) % 5 + 1);
        var skin = MainGun.GetComponentInChildren<SkinnedMeshRenderer>();
        var matPropertyBlock = new MaterialPropertyBlock();
        skin.GetPropertyBlock(matPropertyBlock);
        matPropertyBlock.SetTexture("_MainTex", Resources.Load<Texture>(tex));
        skin.SetPropertyBlock(matPropertyBlock);
        
        MainGun.GetComponent<Animator>().Play("Update");
    }
    
    public void SetSubGunModel()
    {
        if (CarModel == null)
        {
            return;
        }
        
        // Unlike the main gun, SubGun is reused rather than recreated: it is hidden when not
        // bought and retextured in place otherwise.
        if (!_carData.IsBuySubGun)
        {
            SubGun.SetActive(false);
        }
        else
        {
            SubGun.SetActive(true);
            int level = _carData.SubGunLevel;
            // Same level-to-suffix cycle as the main gun texture.
            string tex = "Texture/Gun/Extragun_301000_" + (level == 1  ? 0 : (level - 2) % 5 + 1);
            var tex2D = Resources.Load<Texture>(tex);
            // Both barrel children, at indices 0 and 1, receive the same texture.
            var meshRenderer = SubGun.transform.GetChild(0).GetComponent<MeshRenderer>();
            var matPropertyBlock = new MaterialPropertyBlock();
            meshRenderer.GetPropertyBlock(matPropertyBlock);
            matPropertyBlock.SetTexture("_MainTex", tex2D);
            meshRenderer.SetPropertyBlock(matPropertyBlock);
            var meshRenderer1 = SubGun.transform.GetChild(1).GetComponent<MeshRenderer>();
            var matPropertyBlock1 = new MaterialPropertyBlock();
            meshRenderer1.GetPropertyBlock(matPropertyBlock1);
            matPropertyBlock1.SetTexture("_MainTex", tex2D);
            meshRenderer1.SetPropertyBlock(matPropertyBlock1);
        }
    }
}
