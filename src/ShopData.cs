using System;
using UnityEngine;

/// <summary>
/// 商店数据模版类
/// </summary>
[Serializable]
public class ShopData : IDataTemplete
{
    /// <summary>
    /// ID
    /// </summary>
    public string Id;

    /// <summary>
    /// 名称
    /// </summary>
    public string Name;

    /// <summary>
    /// 描述
    /// </summary>
    public string Des;

    /// <summary>
    /// ICON
    /// </summary>
    public string Icon;

    /// <summary>
    /// 类型
    /// </summary>
    public int Type;

    /// <summary>
    /// 购买价格类型
    /// </summary>
    public int CostType;

    /// <summary>
    /// 购买价格
    /// </summary>
    public float Cost;

    /// <summary>
    /// 放置收益
    /// </summary>
    public int Income;


    public int Coins;

    public int Gems;

    public int Chips;

    /// <summary>
    /// 当前
    /// </summary>
    public int Live;

    /// <summary>
    /// 最大次数
    /// </summary>
    public int LiveMax;

    public ShopData()
    {
        // A row stays marked empty until DeSerialize finds at least one non-null cell.
        this.IsEmpty = true;
        this.Id = null;
        this.Name = null;
        this.Des = null;
        this.Icon = null;
        this.Type = 0;
        this.CostType = 0;
        this.Cost = 0;
        this.Income = 0;
        this.Coins = 0;
        this.Gems = 0;
        this.Chips = 0;
        this.Live = 0;
        this.LiveMax = 0;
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
        // Cells are read by position, so the 13 columns must stay in this order and the row needs
        // at least 13 cells. Name, Des and Icon keep empty text as an empty string, and an empty
        // (null) cell as null.
        this.Id = content[0]?.ToString();
        this.Name = content[1]?.ToString();
        this.Des = content[2]?.ToString();
        this.Icon = content[3]?.ToString();
        // An empty numeric cell becomes 0. Non-numeric text throws. Cost is the only fractional
        // column, so a decimal in any other column fails int.Parse.
        this.Type = string.IsNullOrEmpty(content[4]?.ToString()) ? 0 : int.Parse(content[4].ToString());
        this.CostType = string.IsNullOrEmpty(content[5]?.ToString()) ? 0 : int.Parse(content[5].ToString());
        this.Cost = string.IsNullOrEmpty(content[6]?.ToString()) ? 0 : float.Parse(content[6].ToString(), System.Globalization.CultureInfo.InvariantCulture);
        this.Income = string.IsNullOrEmpty(content[7]?.ToString()) ? 0 : int.Parse(content[7].ToString());
        this.Coins = string.IsNullOrEmpty(content[8]?.ToString()) ? 0 : int.Parse(content[8].ToString());
        this.Gems = string.IsNullOrEmpty(content[9]?.ToString()) ? 0 : int.Parse(content[9].ToString());
        this.Chips = string.IsNullOrEmpty(content[10]?.ToString()) ? 0 : int.Parse(content[10].ToString());
        this.Live = string.IsNullOrEmpty(content[11]?.ToString()) ? 0 : int.Parse(content[11].ToString());
        this.LiveMax = string.IsNullOrEmpty(content[12]?.ToString()) ? 0 : int.Parse(content[12].ToString());

        // One non-null cell is enough to mark the row as real data.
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
