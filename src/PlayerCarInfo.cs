/*
 * Collects PlayerCarData rows as a Unity asset; ConvertToContentList casts each row and appends it
 * to Data.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class PlayerCarInfo : ScriptableObject, IDataCollectionTemplete
{
	public List<PlayerCarData> Data = new List<PlayerCarData>();
	
	public Type GetContenType()
	{
		return typeof(PlayerCarData);
	}
	public void ConvertToContentList(List<IDataTemplete> contents)
	{
		for (int i = 0; i < contents.Count; i++)
		{
		Data.Add((PlayerCarData)contents[i]);
		}
	}
}
