/*
 * Holds one car's settings. They can be filled from a JSONObject, or from a row of table cells
 * read by position. IsEmpty records whether that row had any cell.
 */
using XchangeAd;
using UnityEngine;
using System;
using System.Xml.Serialization;

/// <summary>
/// 玩家所有战车数据模版类
/// </summary>
[Serializable]
public class PlayerCarData : IDataTemplete
{
    /// <summary>
    /// 战车ID
    /// </summary>
    public string Id;

    /// <summary>
    /// 战车名字
    /// </summary>
    public string Name;

    /// <summary>
    /// 模型ID
    /// </summary>
    public string ModelId;

    /// <summary>
    /// 速度
    /// </summary>
    public float Speed;

    /// <summary>
    /// 购买价格
    /// </summary>
    public int BuyPrice;

    /// <summary>
    /// 炮台数量
    /// </summary>
    public int GunNumber;

    /// <summary>
    /// 解锁关卡等级
    /// </summary>
    public int UnlockLevel;

    /// <summary>
    /// 金币获得基数
    /// </summary>
    public int Coins;

    /// <summary>
    /// 血量增加基数
    /// </summary>
    public float Hp;

    /// <summary>
    /// 炮台原价
    /// </summary>
    public float HpPrice;

    /// <summary>
    /// 升级系数
    /// </summary>
    public float Parameter1;

    /// <summary>
    /// 炮弹伤害
    /// </summary>
    public float GunAtt;

    /// <summary>
    /// 炮台原价
    /// </summary>
    public float GunPrice;

    /// <summary>
    /// 升级系数
    /// </summary>
    public float Parameter2;

    /// <summary>
    /// 附加炮弹伤害
    /// </summary>
    public float ExtraGunAtt;

    /// <summary>
    /// 附加炮台原价
    /// </summary>
    public float ExtraGunPrice;

    /// <summary>
    /// 升级系数
    /// </summary>
    public float Parameter3;

    /// <summary>
    /// 敌人模型
    /// </summary>
    public string EnemyModelId;

    /// <summary>
    /// 位置
    /// </summary>
    public int Reward_Level;

    /// <summary>
    /// A blank record: IsEmpty is true and every field is null or 0 until DeSerialize fills it.
    /// </summary>
    public PlayerCarData()
    {
        this.IsEmpty = true;
        this.Id = null;
        this.Name = null;
        this.ModelId = null;
        this.Speed = 0;
        this.BuyPrice = 0;
        this.GunNumber = 0;
        this.UnlockLevel = 0;
        this.Coins = 0;
        this.Hp = 0;
        this.HpPrice = 0;
        this.Parameter1 = 0;
        this.GunAtt = 0;
        this.GunPrice = 0;
        this.Parameter2 = 0;
        this.ExtraGunAtt = 0;
        this.ExtraGunPrice = 0;
        this.Parameter3 = 0;
        this.EnemyModelId = null;
        this.Reward_Level = 0;
    }

    /// <summary>
    /// 用JsonObject来初始化数据
    /// </summary>
    /// <param name="jsonObject"></param>
    public PlayerCarData(JSONObject jsonObject)
    {
        // Each field reads the key with its own name and relies on the indexer result converting
        // to the field's type. IsEmpty is not set here and keeps its default of false.
        this.Id = jsonObject["Id"];
        this.Name = jsonObject["Name"];
        this.ModelId = jsonObject["ModelId"];
        this.Speed = jsonObject["Speed"];
        this.BuyPrice = jsonObject["BuyPrice"];
        this.GunNumber = jsonObject["GunNumber"];
        this.UnlockLevel = jsonObject["UnlockLevel"];
        this.Coins = jsonObject["Coins"];
        this.Hp = jsonObject["Hp"];
        this.HpPrice = jsonObject["HpPrice"];
        this.Parameter1 = jsonObject["Parameter1"];
        this.GunAtt = jsonObject["GunAtt"];
        this.GunPrice = jsonObject["GunPrice"];
        this.Parameter2 = jsonObject["Parameter2"];
        this.ExtraGunAtt = jsonObject["ExtraGunAtt"];
        this.ExtraGunPrice = jsonObject["ExtraGunPrice"];
        this.Parameter3 = jsonObject["Parameter3"];
        this.EnemyModelId = jsonObject["EnemyModelId"];
        this.Reward_Level = jsonObject["Reward_Level"];
    }

    /// <summary>
    /// 实现接口的属性，也可用类的方法实现
    /// </summary>
    public bool IsEmpty { set; get; }

    /// <summary>
    /// 反序列化
    /// </summary>
    /// <param name="content"></param>
    public void DeSerialize(object[] content)
    {
        // Cells are read by position, so the 19 columns must stay in this order and the row needs
        // at least 19 cells. Text fields take the cell's string as it is.
        this.Id = content[0].ToString();
        this.Name = content[1].ToString();
        this.ModelId = content[2].ToString();
        // An empty cell gives 0. Any other text goes to float.Parse or int.Parse, which use the
        // current culture, and text that does not parse throws FormatException.
        this.Speed = string.IsNullOrEmpty(content[3].ToString()) ? 0 : float.Parse(content[3].ToString());
        this.BuyPrice = string.IsNullOrEmpty(content[4].ToString()) ? 0 : int.Parse(content[4].ToString());
        this.GunNumber = string.IsNullOrEmpty(content[5].ToString()) ? 0 : int.Parse(content[5].ToString());
        this.UnlockLevel = string.IsNullOrEmpty(content[6].ToString()) ? 0 : int.Parse(content[6].ToString());
        this.Coins = string.IsNullOrEmpty(content[7].ToString()) ? 0 : int.Parse(content[7].ToString());
        this.Hp = string.IsNullOrEmpty(content[8].ToString()) ? 0 : float.Parse(content[8].ToString());
        this.HpPrice = string.IsNullOrEmpty(content[9].ToString()) ? 0 : float.Parse(content[9].ToString());
        this.Parameter1 = string.IsNullOrEmpty(content[10].ToString()) ? 0 : float.Parse(content[10].ToString());
        this.GunAtt = string.IsNullOrEmpty(content[11].ToString()) ? 0 : float.Parse(content[11].ToString());
        this.GunPrice = string.IsNullOrEmpty(content[12].ToString()) ? 0 : float.Parse(content[12].ToString());
        this.Parameter2 = string.IsNullOrEmpty(content[13].ToString()) ? 0 : float.Parse(content[13].ToString());
        this.ExtraGunAtt = string.IsNullOrEmpty(content[14].ToString()) ? 0 : float.Parse(content[14].ToString());
        this.ExtraGunPrice = string.IsNullOrEmpty(content[15].ToString()) ? 0 : float.Parse(content[15].ToString());
        this.Parameter3 = string.IsNullOrEmpty(content[16].ToString()) ? 0 : float.Parse(content[16].ToString());
        this.EnemyModelId = content[17].ToString();
        // Reward_Level is cell 18, the last one read; later cells are only looked at by the
        // IsEmpty check below.
        this.Reward_Level = string.IsNullOrEmpty(content[18].ToString()) ? 0 : int.Parse(content[18].ToString());

        // IsEmpty, true from the default constructor, turns false at the first non-null cell.
        for (int i = 0; i < content.Length; i++)
        {
            if (content[i] != null)
            {
                this.IsEmpty = false;
                break;    
            }
        }
    }
}
