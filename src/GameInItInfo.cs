/*
 * Holds the starting values of a game as a Unity asset: DeSerialize fills each GameInItData row
 * from positional cells, and ConvertToContentList casts the rows and appends them to Data.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GameInItInfo : ScriptableObject, IDataCollectionTemplete
{
	public List<GameInItData> Data = new List<GameInItData>();
	
	public Type GetContenType()
	{
		return typeof(GameInItData);
	}
	public void ConvertToContentList(List<IDataTemplete> contents)
	{
		for (int i = 0; i < contents.Count; i++)
		{
		Data.Add((GameInItData)contents[i]);
		}
	}
}
[System.Serializable]
public class GameInItData : IDataTemplete
{
	public string Level;
	public string Car;
	public int Coins;
	public int Gem;
	public int Chip;
	public int Oil;
	public int MaxOil;
		
	public GameInItData()
{
		IsEmpty=true;
Level = null;
Car = null;
Coins = 0;
Gem = 0;
Chip = 0;
Oil = 0;
MaxOil = 0;
	}

	public bool IsEmpty { get; set; }
	public void DeSerialize(object[] content)
	{
		 // Level and Car stay text; cells 2 to 6 become ints, with an empty cell giving 0 and
		 // non-numeric text making int.Parse throw.
		 Level = content[0].ToString();
 Car = content[1].ToString();
 Coins =(string.IsNullOrEmpty(content[2].ToString())==true)?0:int.Parse(content[2].ToString());
 Gem =(string.IsNullOrEmpty(content[3].ToString())==true)?0:int.Parse(content[3].ToString());
 Chip =(string.IsNullOrEmpty(content[4].ToString())==true)?0:int.Parse(content[4].ToString());
 Oil =(string.IsNullOrEmpty(content[5].ToString())==true)?0:int.Parse(content[5].ToString());
 MaxOil =(string.IsNullOrEmpty(content[6].ToString())==true)?0:int.Parse(content[6].ToString());
		// Cells beyond the seven read ones also count toward clearing IsEmpty.
		for (int i = 0; i < content.Length; i++)
		{
			if (content[i]!= null)
			{
				IsEmpty = false;
			}
		}
	}
}
