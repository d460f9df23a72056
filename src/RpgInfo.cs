using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 数据集合模版，用于序列化和反序列化，使用ScriptableObject存储
/// C#语言只能单继承，所有需要继承其他组件的无法继承此模版，只能把相关接口和功能拷贝至继承类中
/// </summary>
public class RpgInfo : ScriptableObject,IDataCollectionTemplete
{
    /// <summary>
    /// 数据集合，唯一不可替代部分，根据表格自身情况随意命名，并与excel转换表格工具针对性对应
    /// </summary>
	public List<RpgData> Data = new List<RpgData>();

    /// <summary>
    /// 获取out类型
    /// 当然实现方式很多，比如：也可以通过Data去修改指针地址和强制转换类型获取，也可以单独定义一个Type然后传进来，
    /// 但这哥做法稍微简便可以忽略记录数量
    /// </summary>
    /// <returns></returns>
    public Type GetContenType()
    {
        // This tells the table converter which row type to build for this asset.
        return typeof(RpgData);
    }

    //只能搭配上个方法使用
    //由继承此类得到ConvertToContentList(List<RpgData> contents)实现。
    //也可以是casting转换类型(List<RpgData>)(object)convertToContentList或
    //Convert.ToType(convertToContentList)转，只是内部实现不同
    /// <summary>
    /// 转换类型，因为使用上面的方法返回的是strong，自动装箱后是List<object>类型，这是没法转换回去直接用的，只能这样转换，然后搭配上面的方法使用
    /// 自动装箱如不理解实际底层是：List<object> ToktList_Convert = new List<object>(ToktList.Length){{ToktList[0],ToktList[1],ToktList[2].....ToktList[ToktList.Length]};
    /// </summary>
    /// <param name="contents"></param>
    public void ConvertToContentList(List<IDataTemplete> contents)
    {
        for (int i = 0; i < contents.Count; i++)
        {
            // Rows are appended, never cleared, so a second call adds duplicates. A row of any
            // other type throws InvalidCastException.
            Data.Add((RpgData)contents[i]);
        }
    }
}
