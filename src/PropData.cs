/*
 * Holds one prop's settings, filled from a row of table cells read by position. IsEmpty records
 * whether that row had any cell.
 */
using System;
using UnityEngine;

/// <summary>
/// 所有道具数据模版类
/// </summary>
[Serializable]
public class PropData : IDataTemplete
{

    /// <summary>
    /// 道具id
    /// </summary>
    public string Id;

    /// <summary>
    /// 来源ID
    /// </summary>
    public string SourceId;

    /// <summary>
    /// 模型ID
    /// </summary>
    public string ModelId;

    public string Type;

    public bool CanLevelUp;

    public int Unlock;

    public int BasicLevel;

    public int MaxLevel;

    public int BasicNumber;

    public int Money;

    public float Parameter;

    public string Name;

    public string Des;

    public int Time;

    /// <summary>
    /// A blank record: IsEmpty is true and every field is null, false or 0 until DeSerialize fills
    /// it.
    /// </summary>
    public PropData()
    {
        this.IsEmpty = true;
        this.Id = null;
        this.SourceId = null;
        this.ModelId = null;
        this.Type = null;
        this.CanLevelUp = false;
        this.Unlock = 0;
        this.BasicLevel = 0;
        this.MaxLevel = 0;
        this.BasicNumber = 0;
        this.Money = 0;
        this.Parameter = 0;
        this.Name = null;
        this.Des = null;
        this.Time = 0;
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
        // The 14 columns are read by position, so their order must stay as here and the row needs
        // at least 14 cells.
        this.Id = content[0].ToString();
        this.SourceId = content[1].ToString();
        this.ModelId = content[2].ToString();
        this.Type = content[3].ToString();
        // Only the exact text "false" gives false. "False", an empty cell's text or anything else
        // gives true.
        this.CanLevelUp = content[4].ToString() == "false" ? false : true;
        // An empty cell gives 0. Other text goes to int.Parse or float.Parse with the current
        // culture, and throws FormatException if it does not parse.
        this.Unlock = string.IsNullOrEmpty(content[5].ToString()) ? 0 : int.Parse(content[5].ToString());
        this.BasicLevel = string.IsNullOrEmpty(content[6].ToString()) ? 0 : int.Parse(content[6].ToString());
        this.MaxLevel = string.IsNullOrEmpty(content[7].ToString()) ? 0 : int.Parse(content[7].ToString());
        this.BasicNumber = string.IsNullOrEmpty(content[8].ToString()) ? 0 : int.Parse(content[8].ToString());
        this.Money = string.IsNullOrEmpty(content[9].ToString()) ? 0 : int.Parse(content[9].ToString());
        this.Parameter = string.IsNullOrEmpty(content[10].ToString()) ? 0 : float.Parse(content[10].ToString());
        this.Name = content[11].ToString();
        this.Des = content[12].ToString();
        this.Time = string.IsNullOrEmpty(content[13].ToString()) ? 0 : int.Parse(content[13].ToString());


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
