/*
 * Boots the game's managers, registers object pools and hands out model, texture and UI assets.
 * Awake initializes config, tables and player data, and creates pools for the Inspector prefabs.
 * Start fills those pools and builds hidden currency widgets through Preload, then initializes
 * Purchasing, TrackEvent, the ad controller, XChangeAnalysis and JPushTool. The Get methods either
 * pop a pooled instance keyed by model id, or load the prefab from Resources, register a pool
 * under that id and instantiate a fresh copy. Loaded prefabs and textures are cached in
 * dictionaries that are never cleared, and failed loads are cached as null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using BaseClass;
using DG.Tweening;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using XChange;

/// <summary>
/// The static Instance is assigned in Awake, so another component reading it from its own Awake may
/// find it unset, depending on script execution order.
/// </summary>
public class AssetController : MonoBehaviour
{
    public static readonly string BulletSourcePath = "Prefab/Funnel/Bullet/";

    /// <summary>
    /// Prefabs assigned in the Inspector; most get a pool in Awake, while Rpg, PlayBigCar,
    /// CarShowModel, GameEndSign, Roads and CarExplosionEffect are not pooled here.
    /// </summary>
    [Tooltip("浮游炮")] public GameObject FunnelPrefab;

    [Tooltip("敌方车")] public GameObject NormalEnemyCarPrefab;

    [Tooltip("医疗车")] public GameObject HpCarPrefab;

    [Tooltip("现金车")] public GameObject MoneyCarPrefab;

    [Tooltip("油罐车")] public GameObject OilCarPrefab;

    [Tooltip("敌方发射子弹的车")] public GameObject FireEnemyPrefab;

    [Tooltip("任务车")] public GameObject MissionEnemyPrefab;

    [Tooltip("玩家子弹")] public GameObject PlayerBullet;

    [Tooltip("敌方子弹")] public GameObject EnemyBullet;

    [Tooltip("道具")] public GameObject PropPrefab;

    [Tooltip("钱")] public GameObject CurrencyPrefab;

    [Tooltip("任务道具")] public GameObject MissionPrefab;

    [Tooltip("Rpg")] public GameObject Rpg;

    [Tooltip("玩家装甲车")] public GameObject PlayBigCar;

    [Tooltip("车展示")] public GameObject CarShowModel;

    [Tooltip("终点标志")] public GameObject GameEndSign;

    [Tooltip("直升机")] public GameObject Helicopter;

    [Tooltip("道路")] public GameObject[] Roads;

    [Tooltip("车爆炸特效")] public GameObject CarExplosionEffect;

    [Tooltip("枪口火焰")] public GameObject Fire;

    private static readonly string PlayerBulletModelPath = "Effect/Prefab/";

    public static readonly string FunnelModelPath = "Prefab/Funnel/";

    private static readonly string PlayerCarResourcePath = "Prefab/PlayerCarModelPrefab/";

    private static readonly string PlayerCarTextureResourcePath = "Texture/Player/";

    private static readonly string EnemyCarResourcePath = "Prefab/EnemyCarModelPrefab/";

    private static readonly string PropResourcePath = "Prefab/Prop/";

    /// <summary>
    /// When set, saved role data is wiped in Awake before RoleDataManager is initialized.
    /// </summary>
    public bool IsClearData;

    public static AssetController Instance;

    /// <summary>
    /// Prefab cache keyed by model id and shared by GetPlayerCarModel and GetFunnelMode; a missing
    /// resource is stored as null and is not reloaded.
    /// </summary>
    private readonly Dictionary<string, GameObject> _modelDictionary = new Dictionary<string, GameObject>();

    /// <summary>
    /// Texture cache shared by car skins and GetShaiziTex, whose keys have the forms modelId_index
    /// and Item_1003_index.
    /// </summary>
    private readonly Dictionary<string, Texture> _textureDictionary = new Dictionary<string, Texture>();

    /// <summary>
    /// Hidden currency widgets built by CreatItem, one per currency type; Dictionary.Add throws if
    /// a type is created twice.
    /// </summary>
    public Dictionary<EnumConfig.CurrencyType, GComponent> CurrencyItemDic = new Dictionary<EnumConfig.CurrencyType, GComponent>();
    /// <summary>
    /// Hidden ShowItem widgets built in Preload, keyed by a currency enum value or a raw item id.
    /// </summary>
    public Dictionary<int, GComponent> ShowComponentDic = new Dictionary<int, GComponent>();

    /// <summary>
    /// The order matters: GameConfigManager is set up first, TableManager before the role, mission,
    /// UI and guide managers, and the optional data wipe before RoleDataManager.Init.
    /// </summary>
    private void Awake()
    {
        Singleton<GameConfigManager>.Instance.Init();
        Instance = this;
        ObjectPoolManager.Instance.AddPool(NormalEnemyCarPrefab);
        ObjectPoolManager.Instance.AddPool(MissionEnemyPrefab);
        ObjectPoolManager.Instance.AddPool(FireEnemyPrefab);
        ObjectPoolManager.Instance.AddPool(HpCarPrefab);
        ObjectPoolManager.Instance.AddPool(MoneyCarPrefab);
        ObjectPoolManager.Instance.AddPool(OilCarPrefab);
        ObjectPoolManager.Instance.AddPool(PlayerBullet);
        ObjectPoolManager.Instance.AddPool(EnemyBullet);
        ObjectPoolManager.Instance.AddPool(FunnelPrefab);
        ObjectPoolManager.Instance.AddPool(PropPrefab);
        ObjectPoolManager.Instance.AddPool(CurrencyPrefab);
        ObjectPoolManager.Instance.AddPool(MissionPrefab);
        ObjectPoolManager.Instance.AddPool(Fire);
        ObjectPoolManager.Instance.AddPool(Helicopter);
        Singleton<TableManager>.Instance.Init();
        if (IsClearData)
        {
            Singleton<RoleDataManager>.Instance.ClearData();
        }

        Singleton<RoleDataManager>.Instance.Init();
        Singleton<MissionManager>.Instance.Init();
        Singleton<UIManager>.Instance.PreloadUi();
        Singleton<GuideManager>.Instance.Init();
    }

    private void Start()
    {
        // Preload contains no await, so it completes before the service initializations below run.
        Preload();
        
        Purchasing.Instance.Init();
        TrackEvent.Init();
        XchangeAd.AdsGroupController.Instance.Init(gameObject);
        XchangeAd.AdsGroupController.Instance.LocalDataInit();
        XChangeAnalysis.Init();
        // If the loading panel is still open, it is told the scene has finished loading only after
        // preloading and service setup are done.
        if (Singleton<UIManager>.Instance.IsWindowOpen(UiEnum.LoadPanel))
        {
            Singleton<UIManager>.Instance.GetOpenedWindow<LoadPanel>(UiEnum.LoadPanel).LoadSceneComplete();
        }

        JPushTool.Init();

    }

    /// <summary>
    /// Maps carId to a model id through the player car table and loads the prefab from the player
    /// car folder once. Each call returns a new instance, or null when no such resource exists.
    /// </summary>
    public GameObject GetPlayerCarModel(string carId)
    {
        var modelId = Singleton<TableManager>.Instance.PlayerCarTable.GetModelId(carId);
        if (!_modelDictionary.TryGetValue(modelId, out var prefab))
        {
            prefab = Resources.Load<GameObject>(PlayerCarResourcePath + modelId);
            _modelDictionary.Add(modelId, prefab);
        }

        return prefab == null ? null : Instantiate(prefab);
    }

    /// <summary>
    /// Instantiates the show model and lets its PlayerCarShowModel component select the car by
    /// carId.
    /// </summary>
    public GameObject GetPlayerCarShowModel(string carId)
    {
        var model = Instantiate(CarShowModel);
        model.GetComponent<PlayerCarShowModel>().SetModel(carId);
        return model;
    }

    /// <summary>
    /// Looks funnelId up in the player car table and loads it from the player car folder. Because
    /// it shares _modelDictionary with GetPlayerCarModel, a funnel and a car with the same model id
    /// reuse one prefab.
    /// </summary>
    public GameObject GetFunnelMode(string funnelId)
    {
        var modelId = Singleton<TableManager>.Instance.PlayerCarTable.GetModelId(funnelId);
        if (!_modelDictionary.TryGetValue(modelId, out var prefab))
        {
            prefab = Resources.Load<GameObject>(PlayerCarResourcePath + modelId);
            _modelDictionary.Add(modelId, prefab);
        }

        return Instantiate(prefab);
    }

    public Texture GetPlayerCarTexture(string carId, string texIndex = "0")
    {
        // The key is the model id, "_" and texIndex; for model id M and the default index it is
        // "M_0", loaded from Texture/Player/M_0 and cached even when null.
        var texId = Singleton<TableManager>.Instance.PlayerCarTable.GetModelId(carId) + "_" + texIndex;
        if (!_textureDictionary.TryGetValue(texId, out var tex))
        {
            tex = Resources.Load<Texture>(PlayerCarTextureResourcePath + texId);
            _textureDictionary.Add(texId, tex);
        }

        return tex;
    }

    /// <summary>
    /// Returns a pooled enemy car when one is available. Otherwise it loads the prefab, registers a
    /// pool under modelId and instantiates a new copy, so callers must push the object back for it
    /// to be reused.
    /// </summary>
    public GameObject GetEnemyCarModel(string modelId)
    {
        //获取对象池对象
        var o = ObjectPoolManager.Instance.NotSafePop(modelId);

        //如果对象池对象为空则获取基础敌车模型
        if (o == null)
        {
            var enemyCar = Resources.Load<GameObject>(EnemyCarResourcePath + modelId);
            ObjectPoolManager.Instance.AddPool(enemyCar, modelId);
            if (enemyCar == null)
            {
                return null;
            }

            o = Instantiate(enemyCar);
        }

        return o;
    }


    public GameObject GetPropModel(EnumConfig.PropType propType, string propId = "")
    {
        // An empty propId falls back to the prop type's enum value string as the table key;
        // otherwise propId itself is looked up.
        var modelId = Singleton<TableManager>.Instance.PropTable
            .GetPropModelId(propId == string.Empty ? Global.GetEnumValueString(propType) : propId);
        var o = ObjectPoolManager.Instance.NotSafePop(modelId);
        if (o == null)
        {
            var propObject = Resources.Load<GameObject>(PropResourcePath + modelId);
            ObjectPoolManager.Instance.AddPool(propObject, modelId);
            if (propObject == null)
            {
                return null;
            }

            o = Instantiate(propObject);
        }

        return o;
    }

    /// <summary>
    /// Follows the same pool-or-load path as the other overload, but takes the model id directly
    /// and skips the prop table.
    /// </summary>
    public GameObject GetPropModel(string modelId)
    {
        var o = ObjectPoolManager.Instance.NotSafePop(modelId);
        if (o == null)
        {
            var propObject = Resources.Load<GameObject>(PropResourcePath + modelId);
            ObjectPoolManager.Instance.AddPool(propObject, modelId);
            o = Instantiate(propObject);
        }

        return o;
    }

    public Texture GetShaiziTex(int index)
    {
        // For index 3 the name is "Item_1003_3", loaded from Texture/Prop/ and cached in the
        // shared texture dictionary.
        var textureName = "Item_1003_" + index;
        if (_textureDictionary.TryGetValue(textureName, out var value))
        {
            return value;
        }

        var texture = Resources.Load<Texture>("Texture/Prop/" + textureName);
        _textureDictionary.Add(textureName, texture);
        return texture;
    }

    /// <summary>
    /// Follows the same pool-or-load path as GetEnemyCarModel, loading from the Effect/Prefab/
    /// folder.
    /// </summary>
    public GameObject GetBulletModel(string modelId)
    {
        var o = ObjectPoolManager.Instance.NotSafePop(modelId);
        if (o == null)
        {
            var bulletObject = Resources.Load<GameObject>(PlayerBulletModelPath + modelId);
            ObjectPoolManager.Instance.AddPool(bulletObject, modelId);
            o = Instantiate(bulletObject);
        }

        return o;
    }

    /// <summary>
    /// Contains no await, so despite async void it runs synchronously. Calling it twice would throw
    /// from Dictionary.Add on the duplicate widget keys.
    /// </summary>
    public async void Preload()
    {
        // Two instances of each of the four basic car prefabs are pushed into their pools, so the
        // first spawns can pop ready objects.
        for (var i = 0; i < 2; i++)
        {
            ObjectPoolManager.Instance.Push(Instantiate(NormalEnemyCarPrefab));
            ObjectPoolManager.Instance.Push(Instantiate(OilCarPrefab));
            ObjectPoolManager.Instance.Push(Instantiate(MoneyCarPrefab));
            ObjectPoolManager.Instance.Push(Instantiate(HpCarPrefab));
        }

        //预加载地图配置中的障碍物
        ObstaclePreload();
        //预加载音频
        XChange.SoundService.sharedInstance.PreloadSound();
        // Indices 0 to 3 cover every case in CreatItem's switch.
        for (int i = 0; i < 4; i++)
        {
            CreatItem(i);
        }

        // types and icons are parallel arrays matched by index and must stay the same length; for
        // example, index 4 pairs id 303000 with Shop_icon_303000.
        int[] types =
        {
            (int)EnumConfig.CurrencyType.Diamond, (int)EnumConfig.CurrencyType.Gold, (int)EnumConfig.CurrencyType.Chip, (int)EnumConfig.CurrencyType.Gasoline, 303000, 303001, 303002
        };
        var icons = new string[] { "Diamond1", "Money1", "Chip1", "Gasoline1", "Shop_icon_303000", "Shop_icon_303001", "Shop_icon_303002" };
        for (var i = 0; i < types.Length; i++)
        {
            var item = UIPackage.CreateObject(UiPackageEnum.PublicPackage.ToString(), "ShowItem").asCom;
            item.GetChild("Icon").asLoader.url = UIPackage.GetItemURL(UiPackageEnum.PublicPackage.ToString(), icons[i]);
            ShowComponentDic.Add(types[i], item);
            // Each widget starts hidden on GRoot with its count text set to "0".
            item.GetChild("NumValue").text = "0";
            item.visible = false;
            GRoot.inst.AddChild(item);
        }
    }


    /// <summary>
    /// Maps 0 to gold, 1 to diamond, 2 to gasoline and 3 to chip. It creates the matching package
    /// component, attaches its particle effect and adds it, hidden, to GRoot and CurrencyItemDic.
    /// </summary>
    public void CreatItem(int type)
    {
        var item = new GComponent();
        string name = string.Empty;
        var currencyType = EnumConfig.CurrencyType.Null;
        switch (type)
        {
            case 0:
                name = "Money";
                currencyType = EnumConfig.CurrencyType.Gold;
                break;
            case 1:
                name = "Diamond";
                currencyType = EnumConfig.CurrencyType.Diamond;
                break;
            case 2:
                name = "Gasoline";
                currencyType = EnumConfig.CurrencyType.Gasoline;
                break;
            case 3:
                name = "Chip";
                currencyType = EnumConfig.CurrencyType.Chip;
                break;
        }

        item = UIPackage.CreateObject(UiPackageEnum.PublicPackage.ToString(), name).asCom;
        CurrencyItemDic.Add(currencyType, item);
        AddMTEffect(item, currencyType);
        item.visible = false;
        GRoot.inst.AddChild(item);
    }

    /// <summary>
    /// Picks an effect prefab by currency and instantiates it at 1.5 scale. The effect is shown
    /// inside the component's "holder" graph through a GoWrapper, so the component needs a child
    /// with that name.
    /// </summary>
    public static void AddMTEffect(GComponent gc, EnumConfig.CurrencyType currencyType)
    {
        var gw = new GoWrapper();
        var name = string.Empty;
        switch (currencyType)
        {
            case EnumConfig.CurrencyType.Gold:
                name = "Special_ui_1001_2";
                break;
            case EnumConfig.CurrencyType.Diamond:
                name = "Special_ui_1001_3";
                break;
            case EnumConfig.CurrencyType.Chip:
                name = "Special_ui_1001_4";
                break;
            case EnumConfig.CurrencyType.Gasoline:
                name = "Special_ui_1001_1";
                break;
        }

        var o = Resources.Load("Effect/Prefab/" + name);
        var effect = (GameObject) Instantiate(o);
        effect.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        effect.SetActive(true);
        var holderObject = gc.GetChild("holder").asGraph;
        gw.wrapTarget = effect;
        holderObject.SetNativeObject(gw);
    }

    /// <summary>
    /// Preloads obstacles for the current level. Each obstacle id yields source id strings, each
    /// string is split on ':', and every id that is neither empty nor "0" gets a pool if needed
    /// plus one pushed instance.
    /// </summary>
    public void ObstaclePreload()
    {
        var list = Singleton<TableManager>.Instance.MapLevelTable.GetObstacleId(Singleton<RoleDataManager>.Instance.CurLevel);
        list.ForEach(str =>
        {
            Singleton<TableManager>.Instance.ObstacleTable.GetObstacleSourceIds(str, out var sourceIds, out var transform);
            sourceIds.ForEach(obstacle =>
            {
                if (!string.IsNullOrEmpty(obstacle) && obstacle != "0")
                {
                    // For a source string "12:0:15", ids 12 and 15 are loaded and 0 is skipped.
                    var obstacleList = ConvertUtils.GetStringListByString(obstacle, ':');
                    obstacleList.ForEach(async id =>
                    {
                        if (string.IsNullOrEmpty(id) || id == "0")
                        {
                            return;
                        }

                        // AsyncLoad returns an already completed task, so this await continues
                        // immediately and the nested loops effectively run in order.
                        var obj = await AsyncLoad(RoadManager.ObstacleSourcePath + id);
                        if (!ObjectPoolManager.Instance.HasPool(id))
                        {
                            ObjectPoolManager.Instance.AddPool(obj);
                        }

                        ObjectPoolManager.Instance.Push(Instantiate(obj));
                    });
                }
            });
        });
    }

    /// <summary>
    ///     预加载敌方战车
    /// </summary>
    public void NormalEnemyCarPreload()
    {
        // Both cars are taken before either is pushed back, so the second call cannot pop the
        // first instance again and the pool ends up holding two distinct cars.
        var list = new List<GameObject>();
        for (var i = 0; i < 2; i++)
        {
            list.Add(GetEnemyCarModel(Singleton<RoleDataManager>.Instance.CurEnemyId));
        }

        list.ForEach(gameObject =>
        {
            ObjectPoolManager.Instance.Push(gameObject);
        });
    }

    /// <summary>
    /// Has no await, so Resources.Load runs synchronously and the returned task is already
    /// complete.
    /// </summary>
    public async Task<GameObject> AsyncLoad(string path)
    {
        return Resources.Load<GameObject>(path);
    }
}
