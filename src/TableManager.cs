/*
 * Loads static game data from ScriptableObject assets under Resources and offers lookups on it.
 * TableManager.Init builds every table. The constructors shown each load one asset and index its
 * non-null rows by Id in a Dictionary, so a repeated Id throws on Add. Most lookups return a
 * default for a missing id, and several also log through LogTool. ConvertUtils splits delimited
 * cell text into typed lists, as the rpg lanes need.
 */
using UnityEngine;
using System.Collections.Generic;
using Tool;

public class TableManager : BaseClass.Singleton<TableManager>
{
    public PlayerCarTable PlayerCarTable;
    public ObstacleTable ObstacleTable;
    public FunnelTable FunnelTable;
    public LanguageTable LanguageTable;
    public MapLevelTable MapLevelTable;
    public RpgTable RpgTable;
    public PropTable PropTable;
    public EnemyHpTable EnemyHpTable;
    public JobTable JobTable;
    public ShopTable ShopTable;
    public ChestTable chestTable;
    /// <summary>
    /// Every table field stays null until this runs, and building a table loads its asset.
    /// </summary>
    public void Init()
    {
        PlayerCarTable = new PlayerCarTable();
        ObstacleTable = new ObstacleTable();
        FunnelTable = new FunnelTable();
        LanguageTable = new LanguageTable();
        MapLevelTable = new MapLevelTable();
        RpgTable = new RpgTable();
        PropTable = new PropTable();
        EnemyHpTable = new EnemyHpTable();
        JobTable = new JobTable();
        ShopTable = new ShopTable();
        chestTable = new ChestTable();
    }
}

public class ObstacleTable
{
    public Dictionary<string, ObstacleData> Table = new Dictionary<string, ObstacleData>();
    public ObstacleTable()
    {
        ObstacleInfo obstacleInfo = (ObstacleInfo)Resources.Load<ScriptableObject>("ScripTableObject/ObstacleInfo");
        obstacleInfo.Data.ForEach(data =>
        {
            if (data != null)
            {
                Table.Add(data.Id, data);
            }
        });
    }

    /// <summary>
    /// An unknown id gives two empty lists and logs an error.
    /// </summary>
    public void GetObstacleSourceIds(string id, out List<string> obstacles, out List<string> rpgs)
    {
        ObstacleData curObstacleData = GetObstacleData(id);
        if (curObstacleData != null)
        {
            obstacles = Global.DeepCopy<List<string>>(curObstacleData.SourceId);
            rpgs = Global.DeepCopy<List<string>>(curObstacleData.RpgId);
        }
        else
        {
            obstacles = new List<string>();
            rpgs = new List<string>();
            LogTool.Error("(GetObstacleSourceIds) Do not find obstacleId " + id);
        }
    }

    /// <summary>
    /// Returns the row's own list, so a caller that edits it edits the table.
    /// </summary>
    public List<int> GetUseLine(string id)
    {
        ObstacleData curObstacleData = GetObstacleData(id);
        if (curObstacleData != null)
        {
            return curObstacleData.UseLine;
        }
        else
        {
            LogTool.Error("(GetUseLine) Do not find obstacleId " + id);
            return null;
        }
    }

    private ObstacleData GetObstacleData(string id)
    {
        ObstacleData obstacleData = null;
        Table.TryGetValue(id, out obstacleData);
        return obstacleData;
    }
}

public class PlayerCarTable
{
    public int fristCarid = 0;
    public int endCarid = 0;
    public Dictionary<string,PlayerCarData> Table = new Dictionary<string, PlayerCarData>();
    public PlayerCarTable()
    {
        PlayerCarInfo playerCarInfo = (PlayerCarInfo)Resources.Load<ScriptableObject>("ScripTableObject/PlayerCarInfo");
        // The first and last rows' ids are parsed as ints; an id that does not parse leaves 0.
        int.TryParse(playerCarInfo.Data[0].Id, out fristCarid);
        int.TryParse(playerCarInfo.Data[playerCarInfo.Data.Count - 1].Id, out endCarid);

        playerCarInfo.Data.ForEach(data =>
        {
            if (data != null)
            {
                Table.Add(data.Id, data);
            }
        });
    }

    public string GetModelId(string carId)
    {
        PlayerCarData curData = GetData(carId);
        if (curData != null)
            return curData.ModelId;
        else
        {
            LogTool.Error("(GatModelId) Do not find carId " + carId);
            return string.Empty;
        }
    }

    public string GetEnemyId(string carId)
    {
        PlayerCarData curData = GetData(carId);
        if (curData != null)
            return curData.EnemyModelId;
        else
        {
            LogTool.Error("(GatModelId) Do not find carId " + carId);
            return string.Empty;
        }
    }

    public float GetSpeed(string carId)
    {
        PlayerCarData curData = GetData(carId);
        if (curData != null)
            return curData.Speed;
        else
        {
            LogTool.Error("(GetSpeed) Do not find carId " + carId);
            return 0;
        }
    }

    /// <summary>
    /// Logs and returns null for an unknown car, so callers that read a field from it at once need
    /// a known id.
    /// </summary>
    public PlayerCarData GetData(string carId)
    {
        PlayerCarData cur = null;
        if (Table.ContainsKey(carId))
        {
            Table.TryGetValue(carId, out cur);
            return cur;
        }
        else
        {
            LogTool.Error("(GetData) Do not find carId " + carId);
            return null;
        }
    }

    /// <summary>
    /// A missing car logs an error and returns 100.
    /// </summary>
    public int GetSubGDiamond(string carId)
    {
        PlayerCarData cur = null;
        if (Table.TryGetValue(carId, out cur))
        {
            return cur.GunNumber;
        }
        else
        {
            LogTool.Error("(GetData) Do not find carId " + carId);
            return 100;
        }
    }

    /// <summary>
    /// Finds the car bound to a map level and returns its Reward_Level.
    /// </summary>
    public long GetCarLevel10(int level)
    {
        string carId = TableManager.Instance.MapLevelTable.GetCurCarId(level);
        return GetData(carId).Reward_Level;
    }

    /// <summary>
    /// Cost is price * multiple^(level - 1). With multiple 1.5, price 100 and MainGunLevel 3, that
    /// is 1.5^2 * 100 = 225. An attribute not listed keeps price 0, so the cost is 0.
    /// </summary>
    public long GetUpgradeDemand(string carID, EnumConfig.CarAttribute carAttribute, bool isShow = false)
    {
        long demand = 0;
        float multiple = 0;
        int level = 0;
        float price = 0;
        switch (carAttribute)
        {
            case EnumConfig.CarAttribute.MainGun:
                multiple = GetData(carID).Parameter2;
                level = RoleDataManager.Instance.GetCarData(carID).MainGunLevel - 1;
                price = GetData(carID).GunPrice;
                break;
            case EnumConfig.CarAttribute.Armor:
                multiple = GetData(carID).Parameter1;
                level = RoleDataManager.Instance.GetCarData(carID).ArmorLevel - 1;
                price = GetData(carID).HpPrice;
                break;
            case EnumConfig.CarAttribute.SubGun:
                multiple = GetData(carID).Parameter3;
                level = RoleDataManager.Instance.GetCarData(carID).SubGunLevel - 1;
                price = GetData(carID).ExtraGunPrice;
                break;
        }
        demand =(long)(Mathf.Pow(multiple, level) * price);

        // For display the next level is used, clamped to 15: at level 20 the exponent stays 15.
        if (isShow)
        {
            int nextLevel = level+1;
            nextLevel = 	Mathf.Clamp(nextLevel, 0, 15);
            demand = (long) (Mathf.Pow(multiple, nextLevel) * price);
        }

        return demand;
    }
}

public class PropTable
{
    public Dictionary<string, PropData> Table = new Dictionary<string, PropData>();
    public PropTable()
    {
        PropInfo propInfo = (PropInfo)Resources.Load<ScriptableObject>("ScripTableObject/PropInfo");
        propInfo.Data.ForEach(data =>
        {
            if (data != null)
            {
                Table.Add(data.Id, data);
            }
        });
    }

    public string GetTextId(string id)
    {
        PropData curData = GetProData(id);
        if (curData != null)
        {
            return curData.Name;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// A missing prop lasts 4.
    /// </summary>
    public float GetPropTime(string id)
    {
        PropData curData = GetProData(id);
        if (curData != null)
        {
            return curData.Time;
        }

        return 4;
    }

    public PropData GetProData(string id)
    {
        PropData propData = null;

        if (Table.TryGetValue(id, out propData))
        {
            return propData;
        }

        return null;
    }

    public string GetPropModelId(string id)
    {
        PropData propData = null;

        if (Table.TryGetValue(id, out propData))
        {
            return propData.ModelId;
        }

        return null;
    }

    public int GetMaxLevel(string id)
    {
        PropData propData = null;

        if (Table.TryGetValue(id, out propData))
        {
            return  propData.MaxLevel;
        }

        return 1;
    }

    /// <summary>
    /// Cost grows geometrically: Money 200, Parameter 2 and level 3 give 200 * 2^2 = 800.
    /// </summary>
    public long CountLevelUpGold(string propId, int level)
    {
        PropData curData = GetProData(propId);
        return (long)(curData.Money * Mathf.Pow(curData.Parameter, level - 1));
    }

    /// <summary>
    /// A prop unlocks once CurLevel reaches its Unlock value.
    /// </summary>
    public bool PropIsUnlock(string propId)
    {
        PropData curData = GetProData(propId);
        return RoleDataManager.Instance.CurLevel >= curData.Unlock;
    }

    /// <summary>
    /// 随机特殊道具
    /// </summary>
    /// <returns></returns>
    public PropData GetRandomSpecial()
    {
        // Checks the three consecutive ids starting at 303003 and keeps those unlocked at the
        // current level.
        List<PropData> list = new List<PropData>();
        for (int i = 303003; i < 303006; i++)
        {
            PropData propData = GetProData(i.ToString());
            if (propData.Unlock <= RoleDataManager.Instance.CurLevel)
            {
                list.Add(propData);
            }
        }

        return Global.ArrRandom(list);
    }
}

public class RpgTable
{
    public Dictionary<string, RpgData> Table = new Dictionary<string, RpgData>();
    public RpgTable()
    {
        RpgInfo rpgInfo = (RpgInfo)Resources.Load<ScriptableObject>("ScripTableObject/RpgInfo");
        rpgInfo.Data.ForEach(data =>
        {
            if (data != null)
            {
                Table.Add(data.Id, data);
            }
        });
    }

    /// <summary>
    /// Each cell of the five lines becomes its ':'-separated numbers plus the lane offset, -2 for
    /// LineOne up to 2 for LineFive. "3.5:1" in LineTwo gives [3.5, 1, -1]. An unknown id returns
    /// an empty list.
    /// </summary>
    public List<List<float>> GetAllRpg(string id)
    {
        List<List<float>> list = new List<List<float>>();
        RpgData curData;
        if (Table.TryGetValue(id, out curData))
        {
            GetOneLine(curData.LineOne, list, -2);
            GetOneLine(curData.LineTwo, list, -1);
            GetOneLine(curData.LineThree, list, 0);
            GetOneLine(curData.LineFour, list, 1);
            GetOneLine(curData.LineFive, list, 2);
        }

        return list;
    }

    private void GetOneLine(List<string> oneLineData, List<List<float>> list,float lineOffset)
    {
        oneLineData.ForEach(str =>
            {
                // A cell equal to "—" means an empty slot in that lane and is skipped.
                if (str != "—")
                {
                    List<float> oneList = ConvertUtils.GetTListByString<float>(str, ':');
                    oneList.Add(lineOffset);
                    list.Add(oneList);
                }
            });
    }
}

public class ShopTable
{
    public Dictionary<string, ShopData> Table = new Dictionary<string, ShopData>();
    /// <summary>
    /// Ids are kept in the order of the asset's rows, next to the keyed Table.
    /// </summary>
    public List<string> IdList = new List<string>();
    public ShopTable()
    {
        ShopInfo shopInfo = (ShopInfo)Resources.Load<ScriptableObject>("ScripTableObject/ShopInfo");
        shopInfo.Data.ForEach(data =>
        {
            if (data != null)
            {
                Table.Add(data.Id, data);
                IdList.Add(data.Id);
            }
        });
    }

    public ShopData GetShopData(string id)
    {
        if (Table.ContainsKey(id))
        {
            return Table[id];
        }
        return null;
    }

    public float GetPrice(string id)
    {
        if (Table.ContainsKey(id))
        {
            return Table[id].Cost;
        }
        return 0;
    }

    /// <summary>
    /// A missing id returns cost type 3.
    /// </summary>
    public int GetCostType(string id)
    {
        if (Table.ContainsKey(id))
        {
            return Table[id].CostType;
        }
        return 3;
    }
}

public class ConvertUtils
{
    /// <summary>
    /// Each part is parsed with int.Parse, so an empty string, which splits into one empty part,
    /// throws.
    /// </summary>
    public static List<int> GetIntListByString(string content, char splitChar = ',')
    {
        string[] strArr = content.Split(splitChar);
        List<int> returnList = new List<int>();
        for (int i = 0; i < strArr.Length; i++)
        {
            returnList.Add(int.Parse(strArr[i]));
        }
        return returnList;
    }

    public static List<string> GetStringListByString(string content, char splitChar = ',')
    {
        string[] strArr = content.Split(splitChar);
        List<string> returnList = new List<string>();
        for (int i = 0; i < strArr.Length; i++)
        {
            returnList.Add(strArr[i] + "");
        }
        return returnList;
    }

    /// <summary>
    /// Convert.ChangeType parses with the invariant culture, so the table's '.' decimals read the
    /// same on every device. Any element that does not parse throws.
    /// </summary>
    public static List<T> GetTListByString<T>(string content, char splitChar = ',')
    {
        string[] strArr = content.Split(splitChar);
        List<T> returnList = new List<T>();
        for (int i = 0; i < strArr.Length; i++)
        {
            returnList.Add((T) System.Convert.ChangeType(strArr[i], typeof(T), System.Globalization.CultureInfo.InvariantCulture));
        }
        return returnList;
    }

    /// <summary>
    /// Splits on ':' by default, unlike the ',' default of the list helpers.
    /// </summary>
    public static T[] GetTArrByString<T>(string content,char splitChar = ':')
    {
        return GetTListByString<T>(content, splitChar).ToArray();
    }
}
