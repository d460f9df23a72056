/*
 * Describes gift boxes as a Unity asset: DeSerialize turns a row of cells into a GiftBoxData, and
 * GiftBoxInfo collects the cast rows in Data through ConvertToContentList.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GiftBoxInfo : ScriptableObject, IDataCollectionTemplete
{
	public List<GiftBoxData> Data = new List<GiftBoxData>();
	
	public Type GetContenType()
	{
		return typeof(GiftBoxData);
	}
	public void ConvertToContentList(List<IDataTemplete> contents)
	{
		for (int i = 0; i < contents.Count; i++)
		{
		Data.Add((GiftBoxData)contents[i]);
		}
	}
}
[System.Serializable]
public class GiftBoxData : IDataTemplete
{
	public string Id;
	public string Name;
	public string Icon;
	public int Type;
	public List<string> Minimum;
	public List<string> Maximum;
	public int Probability;
	
	
	public GiftBoxData()
	{
		IsEmpty = true;
		Id = null;
		Name = null;
		Icon = null;
		Type = 0;
		Minimum = new List<string>();
		Maximum = new List<string>();
		Probability = 0;
	}

	public bool IsEmpty { get; set; }
	public void DeSerialize(object[] content)
	{
		Id = content[0].ToString();
		Name = content[1].ToString();
		Icon = content[2].ToString();
		// Type and Probability read an empty cell as 0; other text must parse as an int.
		Type = (string.IsNullOrEmpty(content[3].ToString()) == true) ? 0 : int.Parse(content[3].ToString());
		// The Minimum and Maximum cells are split on ';' by ConvertUtils into string lists,
		// replacing the empty lists made by the constructor.
		Minimum = ConvertUtils.GetStringListByString(content[4].ToString(), ';');
		Maximum = ConvertUtils.GetStringListByString(content[5].ToString(), ';');
		Probability = (string.IsNullOrEmpty(content[6].ToString()) == true) ? 0 : int.Parse(content[6].ToString());
		for (int i = 0; i < content.Length; i++)
		{
			if (content[i]!= null)
			{
				IsEmpty = false;
			}
		}
	}
}
