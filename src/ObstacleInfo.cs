/*
 * Describes obstacles as a Unity asset: DeSerialize fills an ObstacleData from four cells,
 * splitting each list cell on ';' through ConvertUtils. ObstacleInfo.ConvertToContentList then
 * casts the rows and appends them to Data.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ObstacleInfo : ScriptableObject, IDataCollectionTemplete
{
	public List<ObstacleData> Data = new List<ObstacleData>();
	
	public Type GetContenType()
	{
		return typeof(ObstacleData);
	}
	public void ConvertToContentList(List<IDataTemplete> contents)
	{
		for (int i = 0; i < contents.Count; i++)
		{
		Data.Add((ObstacleData)contents[i]);
		}
	}
}
[System.Serializable]
public class ObstacleData : IDataTemplete
{
	public string Id;
	public List<string> SourceId;
	public List<int> UseLine;
	public List<string> RpgId;
	
	
	public ObstacleData()
	{
		IsEmpty = true;
		Id = null;
		SourceId = new List<string>();
		UseLine = new List<int>();
		RpgId = new List<string>();
	}

	public bool IsEmpty { get; set; }
	public void DeSerialize(object[] content)
	{
		Id = content[0].ToString();
		SourceId = ConvertUtils.GetStringListByString(content[1].ToString(), ';');
		// UseLine goes through the int-list variant of ConvertUtils, while SourceId and RpgId stay
		// string lists.
		UseLine = ConvertUtils.GetIntListByString(content[2].ToString(), ';');
		RpgId = ConvertUtils.GetStringListByString(content[3].ToString(), ';');

		for (int i = 0; i < content.Length; i++)
		{
			if (content[i]!= null)
			{
				IsEmpty = false;
			}
		}
	}
}
