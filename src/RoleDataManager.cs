/*
 * Keeps the player's persistent profile: currencies, level, fuel, chosen car and skin, and records
 * for cars, funnels, start props, workshop upgrades and chests. Each scalar property keeps
 * encrypted text from Global.ConductEncryption in a private field; its getter decrypts and parses
 * on every read, and its setter re-encrypts and writes to LocalDataTool at once. The dictionaries
 * are written as JSON through LocalDataTool.SetSecretString whenever a method changes one. Init
 * either seeds a new profile or loads the stored one, then picks the UI language.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using XChange;

public class RoleDataManager : BaseClass.Singleton<RoleDataManager>
{
    /// <summary>
    /// Kept apart from CurLevel and stored as plain text through SetSecretString, not through the
    /// encrypted properties.
    /// </summary>
    public int PlayerLevel = 1;
    /// <summary>
    /// Parsed from storage as a long and handed back by SaveData; its meaning is set by
    /// GasolineCountManager.
    /// </summary>
    public long GasolineFullTime = 0;

    /// <summary>
    /// These backing fields hold encrypted text, never plain numbers; the matching properties are
    /// the only place they are decoded.
    /// </summary>
    private string _goldScale;
    private string _curLevel;
    private string _gold;
    private string _diamond;
    private string _chip;
    public string _maxGasoline;
    private string _curGasoline;
    public string CurCarId;
    public string CurSkinId;
    public string CurEnemyId;

    /// <summary>
    /// Multiplier that AddCurrency applies to every gold gain.
    /// </summary>
    public int GoldScale
    {
        get
        {
            return int.Parse(Global.ConductDecrypt(_goldScale));
        }
        set
        {
            _goldScale = Global.ConductEncryption(value.ToString());
            LocalDataTool.SetString("GoldScale", _goldScale);
        }
    }

    public int CurLevel
    {
        get
        {
            return int.Parse(Global.ConductDecrypt(_curLevel));
        }
        set
        {
            _curLevel = Global.ConductEncryption(value.ToString());
            LocalDataTool.SetString("CurLevel", _curLevel);
        }
    }

    public long Gold
    {
        get { return long.Parse(Global.ConductDecrypt(_gold)); }
        set
        {
            _gold = Global.ConductEncryption(value.ToString());
            LocalDataTool.SetString("Gold", _gold);
        }
    }

    public int Diamond
    {
        get { return int.Parse(Global.ConductDecrypt(_diamond)); }
        set
        {
            _diamond = Global.ConductEncryption(value.ToString());
            LocalDataTool.SetString("Diamond", _diamond);
        }
    }

    public int Chip
    {
        get { return int.Parse(Global.ConductDecrypt(_chip)); }
        set
        {
            _chip = Global.ConductEncryption(value.ToString());
            LocalDataTool.SetString("Chip", _chip);
        }
    }

    public int MaxGasoline
    {
        get { return int.Parse(Global.ConductDecrypt(_maxGasoline)); }
        set
        {
            _maxGasoline = Global.ConductEncryption(value.ToString());
            LocalDataTool.SetString("MaxGasoline", _maxGasoline);
        }
    }

    public int CurGasoline
    {
        get { return int.Parse(Global.ConductDecrypt(_curGasoline)); }
        set
        {
            // Negative values are clamped, so spending 5 from 2 stores 0 and not -3.
            value = value < 0 ? 0 : value;
            _curGasoline = Global.ConductEncryption(value.ToString());
            LocalDataTool.SetString("CurGasoline", _curGasoline);
        }
    }

    private Dictionary<string, CarData> _carDataDictionary = new Dictionary<string, CarData>();
    public Dictionary<string, FunnelInfoData> FunnelConDataDictionary = new Dictionary<string, FunnelInfoData>();
    private Dictionary<string, StartPropData> _startPropDataDictionary = new Dictionary<string, StartPropData>();
    public Dictionary<string, WorkShopData> WorkShopDataDictionary = new Dictionary<string, WorkShopData>();
    // key = chest type
    public Dictionary<string, List<ChestData>> ChestDataDic = new Dictionary<string, List<ChestData>>();


    /// <summary>
    /// A stored IsNewPlayer of 0, or none at all, means a fresh profile.
    /// </summary>
    public void Init()
    {
        if (LocalDataTool.GetInt("IsNewPlayer", 0) == 0)
            NewPlayerData();
        else
            LoadData();
        var language = LocalDataTool.GetString("CurLanguage", string.Empty);
        // With no saved language the device's system language is used; otherwise the stored name
        // is parsed back into a SystemLanguage.
        if (language == string.Empty)
        {
            BaseClass.Singleton<TableManager>.Instance.LanguageTable.SetLanguage(Application.systemLanguage);
        }
        else
        {
            var langEnum = Global.GetEnumByString<SystemLanguage>(language);
            BaseClass.Singleton<TableManager>.Instance.LanguageTable.SetLanguage(langEnum);
        }
    }

    private void NewPlayerData()
    {
        // The flag is written first, so a later Init takes the LoadData path.
        LocalDataTool.SetInt("IsNewPlayer", 1);
        MaxGasoline = 5;
        CurGasoline = 5;
        CurCarId = "301000";
        CurSkinId = "0";
        Gold = 0;
        Diamond = 10;
        GoldScale = 1;
        Chip = 0;
        PlayerLevel = 1;
        CurLevel = 1;
        // The starting car is registered before SaveData writes the car dictionary.
        BuyCar("301000");
        SaveData();
    }

    public void LoadData()
    {
        // Defaults are encrypted too, so the getters decode a missing key the same way as a stored
        // one.
        _gold = LocalDataTool.GetString("Gold", Global.ConductEncryption("0"));
        _diamond = LocalDataTool.GetString("Diamond", Global.ConductEncryption("0"));
        _curGasoline = LocalDataTool.GetString("CurGasoline", Global.ConductEncryption("5"));
        _chip = LocalDataTool.GetString("Chip", Global.ConductEncryption("0"));
        _curLevel = LocalDataTool.GetString("CurLevel", Global.ConductEncryption("1"));
        _goldScale = LocalDataTool.GetString("GoldScale", Global.ConductEncryption("1"));
        _maxGasoline = LocalDataTool.GetString("MaxGasoline", Global.ConductEncryption("5"));
        CurCarId = LocalDataTool.GetSecretString("CurCarId", "301000");
        CurSkinId = LocalDataTool.GetSecretString("CurSkinId", "0");
        GasolineFullTime = long.Parse(LocalDataTool.GetSecretString("GasolineFullTime", "0"));
        PlayerLevel = int.Parse(LocalDataTool.GetSecretString("PlayerLevel", "1"));
        // Without saved data the starting car is already owned, matching NewPlayerData.
        _carDataDictionary =
            LocalDataTool.GetSecretString("CarDataDictionary", new Dictionary<string, CarData> { { "301000", new CarData() } });
        FunnelConDataDictionary =
            LocalDataTool.GetSecretString("FunnelConDataDictionary", new Dictionary<string, FunnelInfoData>());
        _startPropDataDictionary =
            LocalDataTool.GetSecretString("StartPropDataDictionary", new Dictionary<string, StartPropData>());
        WorkShopDataDictionary =
            LocalDataTool.GetSecretString("WorkShopDataDictionary", new Dictionary<string, WorkShopData>());
        ChestDataDic = LocalDataTool.GetSecretString("ChestDataDic", new Dictionary<string, List<ChestData>>());

        // The stored fuel is replaced by GasolineCountManager's count, passing through the
        // clamping setter.
        CurGasoline = BaseClass.Singleton<GasolineCountManager>.Instance.GetCurGasoline();
    }

    /// <summary>
    /// GoldScale and ChestDataDic are not written here; their setter and SaveChest write them.
    /// </summary>
    public void SaveData()
    {
        LocalDataTool.SetString("Gold", _gold);
        LocalDataTool.SetString("Diamond", _diamond);
        LocalDataTool.SetString("CurGasoline", _curGasoline);
        LocalDataTool.SetString("MaxGasoline", _maxGasoline);
        LocalDataTool.SetString("Chip", _chip);
        LocalDataTool.SetString("CurLevel", _curLevel);
        LocalDataTool.SetSecretString("CurCarId", CurCarId);
        LocalDataTool.SetSecretString("CurSkinId", CurSkinId);
        LocalDataTool.SetSecretString("GasolineFullTime", GasolineFullTime.ToString());
        LocalDataTool.SetSecretString("PlayerLevel", PlayerLevel.ToString());
        LocalDataTool.SetSecretString("CarDataDictionary", JsonMapper.ToJson(_carDataDictionary));
        LocalDataTool.SetSecretString("FunnelConDataDictionary", JsonMapper.ToJson(FunnelConDataDictionary));
        LocalDataTool.SetSecretString("StartPropDataDictionary", JsonMapper.ToJson(_startPropDataDictionary));
        LocalDataTool.SetSecretString("WorkShopDataDictionary", JsonMapper.ToJson(WorkShopDataDictionary));
    }

    public void ClearData()
    {
        // Removes every PlayerPrefs key; fields in memory keep their values until they are set or
        // loaded again.
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Gold gains are scaled: adding 100 with GoldScale 2 adds 200. The other amounts are cast to
    /// int.
    /// </summary>
    public void AddCurrency(EnumConfig.CurrencyType currencyType, long num)
    {
        switch (currencyType)
        {
            case EnumConfig.CurrencyType.Diamond:
                Diamond += (int)num;
                break;
            case EnumConfig.CurrencyType.Chip:
                Chip += (int)num;
                break;
            case EnumConfig.CurrencyType.Gold:
                Gold += num * GoldScale;
                break;
            case EnumConfig.CurrencyType.Gasoline:
                CurGasoline += (int)num;
                // The full-tank timer gets the negated amount when fuel is added.
                BaseClass.Singleton<GasolineCountManager>.Instance.CountFullTime(-(int)num);
                break;
        }
    }

    /// <summary>
    /// When funds fall short, the shop panel opens for that currency and nothing is deducted.
    /// Spending gold is not scaled by GoldScale.
    /// </summary>
    public bool UseCurrency(EnumConfig.CurrencyType currencyType, long num)
    {
        var topPanel = BaseClass.Singleton<UIManager>.Instance.GetOpenedWindow<TopPanel>(UiEnum.TopPanel);
        if (!IsCurrencyEnough(currencyType, num))
        {
            BaseClass.Singleton<UIManager>.Instance.OpenWindow(UiEnum.GoShopPanel, UiLayer.MiddleHigh, UiPackageEnum.PausePackage, currencyType);
            return false;
        }

        switch (currencyType)
        {
            case EnumConfig.CurrencyType.Diamond:
                Diamond -= (int)num;
                break;
            case EnumConfig.CurrencyType.Chip:
                Chip -= (int)num;
                break;
            case EnumConfig.CurrencyType.Gold:
                Gold -= num;
                break;
            case EnumConfig.CurrencyType.Gasoline:
                CurGasoline -= (int)num;
                BaseClass.Singleton<GasolineCountManager>.Instance.CountFullTime((int)num);
                break;
            default:
                return false;
        }

        // The top panel is told of the deduction after the value has changed.
        topPanel.UpdateCurrency(currencyType, num);
        return true;
    }

    /// <summary>
    /// Currency types not listed count as never enough.
    /// </summary>
    public bool IsCurrencyEnough(EnumConfig.CurrencyType currencyType, long num)
    {
        switch (currencyType)
        {
            case EnumConfig.CurrencyType.Diamond:
                return Diamond >= num;
            case EnumConfig.CurrencyType.Chip:
                return Chip >= num;
            case EnumConfig.CurrencyType.Gold:
                return Gold >= num;
            case EnumConfig.CurrencyType.Gasoline:
                return CurGasoline >= num;
            default:
                return false;
        }
    }

    /// <summary>
    /// Buying an owned car changes and writes nothing.
    /// </summary>
    public void BuyCar(string carId)
    {
        if (_carDataDictionary.ContainsKey(carId))
            return;
        _carDataDictionary.Add(carId, new CarData());
        LocalDataTool.SetSecretString("CarDataDictionary", JsonMapper.ToJson(_carDataDictionary));
    }

    public CarData GetCarData(string carId)
    {
        if (!_carDataDictionary.ContainsKey(carId))
            return null;
        return _carDataDictionary[carId];
    }

    /// <summary>
    /// An unknown car is ignored. The first SubGun upgrade only buys the gun; each later one raises
    /// SubGunLevel.
    /// </summary>
    public void LevelUpCar(string carId, EnumConfig.CarAttribute attribute)
    {
        var carData = GetCarData(carId);
        if (carData == null)
            return;
        switch (attribute)
        {
            case EnumConfig.CarAttribute.MainGun:
                carData.MainGunLevel++;
                break;

            case EnumConfig.CarAttribute.SubGun:
                if (!carData.IsBuySubGun)
                {
                    carData.IsBuySubGun = true;
                }
                else
                {
                    carData.SubGunLevel++;
                }
                break;

            case EnumConfig.CarAttribute.Armor:
                carData.ArmorLevel++;
                break;
        }
        LocalDataTool.SetSecretString("CarDataDictionary", JsonMapper.ToJson(_carDataDictionary));
    }

    /// <summary>
    /// A new funnel starts at Phase 0 and is incremented at once, so the first call returns Phase
    /// 1.
    /// </summary>
    public FunnelInfoData AddFunnel(string funnelType)
    {
        FunnelInfoData funnelInfoData;
        if (!FunnelConDataDictionary.TryGetValue(funnelType, out funnelInfoData))
        {
            funnelInfoData = new FunnelInfoData();
            FunnelConDataDictionary.Add(funnelType, funnelInfoData);
        }
        funnelInfoData.Phase++;
        LocalDataTool.SetSecretString("FunnelConDataDictionary", JsonMapper.ToJson(FunnelConDataDictionary));
        return funnelInfoData;
    }

    /// <summary>
    /// A missing funnel gives a fresh default object that is not stored, so changes to it are lost.
    /// </summary>
    public FunnelInfoData GetFunnelInfoData(string funnelType)
    {
        FunnelInfoData funnelInfoData;
        if (!FunnelConDataDictionary.TryGetValue(funnelType, out funnelInfoData))
        {
            funnelInfoData = new FunnelInfoData();
        }
        return funnelInfoData;
    }

    public bool IsHaveFunnel(string funnelType)
    {
        return FunnelConDataDictionary.ContainsKey(funnelType);
    }

    /// <summary>
    /// The dictionary is written even when the funnel type is missing and nothing changed.
    /// </summary>
    public void LevelUpFunnel(string funnelType)
    {
        FunnelInfoData funnel;
        if (FunnelConDataDictionary.TryGetValue(funnelType, out funnel))
        {
            funnel.Level++;
        }
        LocalDataTool.SetSecretString("FunnelConDataDictionary", JsonMapper.ToJson(FunnelConDataDictionary));
    }

    /// <summary>
    /// 生成随机导弹类型
    /// </summary>
    public EnumConfig.FunnelType GetRandomFunnel()
    {
        // With no funnels owned the result is always LaserFunnel; otherwise a key is picked at
        // random and parsed as a FunnelType name.
        if (FunnelConDataDictionary.Count == 0)
        {
            return EnumConfig.FunnelType.LaserFunnel;
        }
        var funelName = FunnelConDataDictionary.Keys.ToList()[Random.Range(0, FunnelConDataDictionary.Keys.Count())];
        return (EnumConfig.FunnelType)System.Enum.Parse(typeof(EnumConfig.FunnelType), funelName);
    }

    public int GetFunnelNum()
    {
        return FunnelConDataDictionary.Count;
    }

    /// <summary>
    /// A new prop type starts at 0 before the amount is added; a negative num lowers the count.
    /// </summary>
    public void AddStartProp(string propType, int num)
    {
        StartPropData startPropData;
        if (!_startPropDataDictionary.TryGetValue(propType, out startPropData))
        {
            startPropData = new StartPropData();
            startPropData.Id = propType;
            startPropData.Number = 0;
            _startPropDataDictionary.Add(propType, startPropData);
        }

        startPropData.Number += num;
        LocalDataTool.SetSecretString("StartPropDataDictionary", JsonMapper.ToJson(_startPropDataDictionary));
    }

    /// <summary>
    /// Rolls a new chest from the chest table and appends it under its type. Row i of the min and
    /// max data pairs by index: [0] is the reward key and [1] the bound, and each roll is drawn
    /// with Random.Range. A chest row that repeats a reward key makes Dictionary.Add throw.
    /// </summary>
    public void AddChestData(string id)
    {
        var chestData = BaseClass.Singleton<TableManager>.Instance.chestTable.GetChestData(id);
        TrackEvent.Event("GetGiftBox", chestData.Type.ToString());
        var value = new ChestData();
        List<ChestData> chestDatas;
        var _start = BaseClass.Singleton<TableManager>.Instance.chestTable.GetChestMinData(id);
        var _end = BaseClass.Singleton<TableManager>.Instance.chestTable.GetChestMaxData(id);
        value.ID = id;
        value.NameID = chestData.Name;
        for (int i = 0; i < _start.Count; i++)
        {
            long amount = (long)Random.Range(_start[i][1], _end[i][1] + 1);
            List<long> range = new List<long>();
            range.Add(_start[i][1]);
            range.Add(_end[i][1]);
            value.rewardList.Add(new long[2] { _start[i][0], amount });
            value.ChestDataDic.Add(_start[i][0].ToString(), amount);
            value.RewardRangeDic.Add(_start[i][0].ToString(), range);
        }
        // The first chest of a type creates that type's list.
        if (ChestDataDic.ContainsKey(chestData.Type.ToString()))
        {
            ChestDataDic[chestData.Type.ToString()].Add(value);
        }
        else
        {
            chestDatas = new List<ChestData>();
            chestDatas.Add(value);
            ChestDataDic.Add(chestData.Type.ToString(), chestDatas);
        }
        SaveChest();
    }

    /// <summary>
    /// Rolls rewards exactly as AddChestData does and also logs the GetGiftBox event, but stores
    /// nothing; the caller must keep the result.
    /// </summary>
    public ChestData UpdateChestData(string id)
    {
        var chestData = BaseClass.Singleton<TableManager>.Instance.chestTable.GetChestData(id);
        TrackEvent.Event("GetGiftBox", chestData.Type.ToString());
        var value = new ChestData();
        var _start = BaseClass.Singleton<TableManager>.Instance.chestTable.GetChestMinData(id);
        var _end = BaseClass.Singleton<TableManager>.Instance.chestTable.GetChestMaxData(id);
        value.ID = id;
        value.NameID = chestData.Name;
        for (int i = 0; i < _start.Count; i++)
        {
            long amount = (long)Random.Range(_start[i][1], _end[i][1] + 1);
            List<long> range = new List<long>();
            range.Add(_start[i][1]);
            range.Add(_end[i][1]);
            value.rewardList.Add(new long[2] { _start[i][0], amount });
            value.ChestDataDic.Add(_start[i][0].ToString(), amount);
            value.RewardRangeDic.Add(_start[i][0].ToString(), range);
        }
        return value;
    }

    /// <summary>
    /// Returns null, not an empty list, when no chest of that type is held.
    /// </summary>
    public List<ChestData> GetChestData(int Type)
    {
        List<ChestData> chestDatas;
        if (ChestDataDic.TryGetValue(Type.ToString(), out chestDatas))
        {
            return chestDatas;
        }
        return null;
    }

    public void SaveChest()
    {
        LocalDataTool.SetSecretString("ChestDataDic", JsonMapper.ToJson(ChestDataDic));
    }

    public int GetStartPropNum(string propType)
    {
        StartPropData startPropData;
        if (!_startPropDataDictionary.TryGetValue(propType, out startPropData))
        {
            return 0;
        }

        return startPropData.Number;
    }

    /// <summary>
    /// Returns false for an unknown prop or a count below 1; otherwise it takes one and writes at
    /// once.
    /// </summary>
    public bool UseStartProp(string propType)
    {
        StartPropData startPropData;
        if (!_startPropDataDictionary.TryGetValue(propType, out startPropData))
        {
            return false;
        }
        if (startPropData.Number < 1)
        {
            return false;
        }
        startPropData.Number--;
        LocalDataTool.SetSecretString("StartPropDataDictionary", JsonMapper.ToJson(_startPropDataDictionary));
        return true;
    }

    /// <summary>
    /// An upgrade with no record reads as level 1.
    /// </summary>
    public int GetWorkShopLevel(string propType)
    {
        WorkShopData workShopData;
        if (!WorkShopDataDictionary.TryGetValue(propType, out workShopData))
        {
            return 1;
        }

        return workShopData.Level;
    }

    /// <summary>
    /// A new record is created at level 1 and raised at once, so the first upgrade gives level 2.
    /// </summary>
    public void LevelUpWorkShop(string propType)
    {
        WorkShopData workShopData;
        if (!WorkShopDataDictionary.TryGetValue(propType, out workShopData))
        {
            workShopData = new WorkShopData();
            workShopData.Id = propType;
            workShopData.Level = 1;
            WorkShopDataDictionary.Add(propType, workShopData);
        }
        workShopData.Level++;
        LocalDataTool.SetSecretString("WorkShopDataDictionary", JsonMapper.ToJson(WorkShopDataDictionary));
    }

    public bool IsHave(string carid)
    {
        if (_carDataDictionary.ContainsKey(carid))
            return true;
        return false;
    }
}

/// <summary>
/// Upgrade state for one owned car; each level starts at 1 and the sub gun starts unbought.
/// </summary>
public class CarData
{
    public bool IsBuySubGun = false;
    public int MainGunLevel = 1;
    public int SubGunLevel = 1;
    public int ArmorLevel = 1;
}

public class FunnelInfoData
{
    public int Phase = 0;
    public int Level = 1;
}

public class StartPropData
{
    public string Id;
    public int Number = 0;
}

public class WorkShopData
{
    public string Id;
    public int Level = 0;
}

/// <summary>
/// One rolled chest: rewardList holds [reward key, amount] pairs, ChestDataDic maps the key to its
/// amount, and RewardRangeDic maps it to [min, max].
/// </summary>
public class ChestData
{
    public string NameID;

    public string ID;

    public string range;

    public Dictionary<string, List<long>> RewardRangeDic = new Dictionary<string, List<long>>();

    public Dictionary<string, long> ChestDataDic = new Dictionary<string, long>();

    public List<long[]> rewardList = new List<long[]>();
}
