/*
 * Describes funnel items as a Unity asset. DeSerialize fills each FunnelData row from an array of
 * cell values, and FunnelInfo.ConvertToContentList casts the finished rows and appends them to
 * Data, whose element type GetContenType reports.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class FunnelInfo : ScriptableObject, IDataCollectionTemplete
{
	public List<FunnelData> Data = new List<FunnelData>();
	
	public Type GetContenType()
	{
		return typeof(FunnelData);
	}
	public void ConvertToContentList(List<IDataTemplete> contents)
	{
		for (int i = 0; i < contents.Count; i++)
		{
		Data.Add((FunnelData)contents[i]);
		}
	}
}
[System.Serializable]
public class FunnelData : IDataTemplete
{
	public string Id;
	public string name;
	public string des;
	public string SourceId;
	public string BulletId;
	public string Icon;
	public int LevelMax;
	public float BasicNumber;
	public float Parameter;
	public int AttackBasic;
	public int Attack;
	public int Time;
	
	
	public FunnelData()
	{
		IsEmpty = true;
		Id = null;
		name = null;
		des = null;
		SourceId = null;
		BulletId = null;
		Icon = null;
		LevelMax = 0;
		BasicNumber = 0f;
		Parameter =0f;
		AttackBasic = 0;
		Attack = 0;
		Time = 0;
	}

	public bool IsEmpty { get; set; }
	public void DeSerialize(object[] content)
	{
		// The first six cells are copied as text; ToString on a null cell throws, so every read
		// column must be present and non-null.
		Id = content[0].ToString();
		name = content[1].ToString();
		des = content[2].ToString();
		SourceId = content[3].ToString();
		BulletId = content[4].ToString();
		Icon = content[5].ToString();
		LevelMax = (string.IsNullOrEmpty(content[6].ToString()) == true) ? 0 : int.Parse(content[6].ToString());
		// float.Parse follows the current culture, so the decimal separator in the cell must match
		// the device locale; an empty cell gives 0f.
		BasicNumber = (string.IsNullOrEmpty(content[7].ToString()) == true) ? 0f : float.Parse(content[7].ToString());
		Parameter = (string.IsNullOrEmpty(content[8].ToString()) == true) ? 0f : float.Parse(content[8].ToString());
		AttackBasic = (string.IsNullOrEmpty(content[9].ToString()) == true) ? 0 : int.Parse(content[9].ToString());
		Attack = (string.IsNullOrEmpty(content[10].ToString()) == true) ? 0 : int.Parse(content[10].ToString());
		Time = (string.IsNullOrEmpty(content[11].ToString()) == true) ? 0 : int.Parse(content[11].ToString());
		// Any non-null cell marks the row as not empty.
		for (int i = 0; i < content.Length; i++)
		{
			if (content[i]!= null)
			{
				IsEmpty = false;
			}
		}
	}
}
