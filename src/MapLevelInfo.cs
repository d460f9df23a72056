/*
 * Describes map levels as a Unity asset: DeSerialize fills a MapLevelData from a row of cells, and
 * MapLevelInfo.ConvertToContentList casts the rows and appends them to Data.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MapLevelInfo : ScriptableObject, IDataCollectionTemplete
{
	public List<MapLevelData> Data = new List<MapLevelData>();
	
	public Type GetContenType()
	{
		return typeof(MapLevelData);
	}
	public void ConvertToContentList(List<IDataTemplete> contents)
	{
		for (int i = 0; i < contents.Count; i++)
		{
		Data.Add((MapLevelData)contents[i]);
		}
	}
}
[System.Serializable]
public class MapLevelData : IDataTemplete
{
	public string Id;
	public float Complete;
	public int Hp_Gain;
	public List<string> RewardLevel;
	public string UseCar;
	public string RewardPassage;
	public List<string> Obstacle;
	
	
	public MapLevelData()
	{
		IsEmpty = true;
		Id = null;
		Complete = 0f;
		Hp_Gain = 0;
		RewardLevel = new List<string>();
		UseCar = null;
		RewardPassage = null;
		Obstacle = new List<string>();
	}

	public bool IsEmpty { get; set; }
	public void DeSerialize(object[] content)
	{
		Id = content[0].ToString();
		// Complete is parsed with float.Parse under the current culture and Hp_Gain with
		// int.Parse; an empty cell gives 0 for either.
		Complete = (string.IsNullOrEmpty(content[1].ToString()) == true) ? 0f : float.Parse(content[1].ToString());
		Hp_Gain = (string.IsNullOrEmpty(content[2].ToString()) == true) ? 0 : int.Parse(content[2].ToString());
		// RewardLevel and Obstacle are split on ';' by ConvertUtils; UseCar and RewardPassage stay
		// as raw text.
		RewardLevel = ConvertUtils.GetStringListByString(content[3].ToString(), ';');
		UseCar = content[4].ToString();
		RewardPassage = content[5].ToString();
		Obstacle = ConvertUtils.GetStringListByString(content[6].ToString(), ';');
		for (int i = 0; i < content.Length; i++)
		{
			if (content[i]!= null)
			{
				IsEmpty = false;
			}
		}
	}
}
