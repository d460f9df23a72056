using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// RPG数据模版类
/// </summary>
[Serializable]
public class RpgData : IDataTemplete
{
    public string Id;

    /// <summary>
    /// line1
    /// </summary>
    public List<string> LineOne;

    /// <summary>
    /// line2
    /// </summary>
    public List<string> LineTwo;

    /// <summary>
    /// line3
    /// </summary>
    public List<string> LineThree;

    /// <summary>
    /// line4
    /// </summary>
    public List<string> LineFour;

    /// <summary>
    /// line5
    /// </summary>
    public List<string> LineFive;

    public RpgData()
    {
        this.IsEmpty = true;
        this.Id = null;
        // The lists start empty rather than null, so a row that is never deserialized can still be
        // enumerated.
        this.LineOne = new List<string>();
        this.LineTwo = new List<string>();
        this.LineThree = new List<string>();
        this.LineFour = new List<string>();
        this.LineFive = new List<string>();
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
        // Cells 1 to 5 each hold one line, split on ';' into its parts, so the row needs at least
        // 6 cells. An empty (null) cell is a line of one empty slot, "—".
        this.Id = content[0]?.ToString();
        this.LineOne = ConvertUtils.GetStringListByString(content[1]?.ToString() ?? "—", ';');
        this.LineTwo = ConvertUtils.GetStringListByString(content[2]?.ToString() ?? "—", ';');
        this.LineThree = ConvertUtils.GetStringListByString(content[3]?.ToString() ?? "—", ';');
        this.LineFour = ConvertUtils.GetStringListByString(content[4]?.ToString() ?? "—", ';');
        this.LineFive = ConvertUtils.GetStringListByString(content[5]?.ToString() ?? "—", ';');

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
