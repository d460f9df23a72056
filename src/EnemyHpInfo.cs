/*
 * Holds a table of enemy hit point values by level as a Unity asset. EnemyHpData rows are built
 * either from a JSON object or from an array of cell values. ConvertToContentList then casts each
 * row and appends it to Data, and GetContenType names the row type the list holds.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using XchangeAd;

public class EnemyHpInfo : ScriptableObject, IDataCollectionTemplete
{
	public List<EnemyHpData> Data = new List<EnemyHpData>();
	
	public Type GetContenType()
	{
		return typeof(EnemyHpData);
	}
	public void ConvertToContentList(List<IDataTemplete> contents)
	{
		for (int i = 0; i < contents.Count; i++)
		{
			// Appends without clearing Data, so a second call adds the rows again; an element of
			// any other IDataTemplete type throws InvalidCastException.
			Data.Add((EnemyHpData)contents[i]);
		}
	}
}
[System.Serializable]
public class EnemyHpData : IDataTemplete
{
	public int Level;
	public int Hp1;
	public int Hp2;
	public int OrdinaryEnemy;
	public int TaskCar;
	public int Ambulance;
	public int BanknoteCar;
	public int TankTruck;
	public int AttackEnemy;
	
	
	public EnemyHpData()
	{
		IsEmpty = true;
		Level = 0;
		Hp1 = 0;
		Hp2 = 0;
		OrdinaryEnemy = 0;
		TaskCar = 0;
		Ambulance = 0;
		BanknoteCar = 0;
		TankTruck = 0;
		AttackEnemy = 0;
	}
	/// <summary>
	/// Does not run the parameterless constructor, so IsEmpty keeps its default of false here.
	/// </summary>
	public EnemyHpData(JSONObject jsonObject)
	{
		Level = (int)jsonObject["Level"];
		Hp1 = (int)jsonObject["Hp1"];
		Hp2 = (int)jsonObject["Hp2"];
		OrdinaryEnemy = (int)jsonObject["OrdinaryEnemy"];
		TaskCar = (int)jsonObject["TaskCar"];
		Ambulance = (int)jsonObject["Ambulance"];
		BanknoteCar = (int)jsonObject["BanknoteCar"];
		TankTruck = (int)jsonObject["TankTruck"];
		AttackEnemy = (int)jsonObject["AttackEnemy"];
	}

	public bool IsEmpty { get; set; }
	public void DeSerialize(object[] content)
	{
		// Each cell is read by position and ToString is called on it, so cells 0 to 8 must be
		// non-null; an empty string gives 0, and other text must parse as an int or int.Parse
		// throws.
		Level = (string.IsNullOrEmpty(content[0].ToString()) == true) ? 0 : int.Parse(content[0].ToString());
		Hp1 = (string.IsNullOrEmpty(content[1].ToString()) == true) ? 0 : int.Parse(content[1].ToString());
		Hp2 = (string.IsNullOrEmpty(content[2].ToString()) == true) ? 0 : int.Parse(content[2].ToString());
		OrdinaryEnemy = (string.IsNullOrEmpty(content[3].ToString()) == true) ? 0 : int.Parse(content[3].ToString());
		TaskCar = (string.IsNullOrEmpty(content[4].ToString()) == true) ? 0 : int.Parse(content[4].ToString());
		Ambulance = (string.IsNullOrEmpty(content[5].ToString()) == true) ? 0 : int.Parse(content[5].ToString());
		BanknoteCar = (string.IsNullOrEmpty(content[6].ToString()) == true) ? 0 : int.Parse(content[6].ToString());
		TankTruck = (string.IsNullOrEmpty(content[7].ToString()) == true) ? 0 : int.Parse(content[7].ToString());
		AttackEnemy = (string.IsNullOrEmpty(content[8].ToString()) == true) ? 0 : int.Parse(content[8].ToString());
		// IsEmpty turns false once any cell is non-null and is never set back to true here.
		for (int i = 0; i < content.Length; i++)
		{
			if (content[i]!= null)
			{
				IsEmpty = false;
			}
		}
	}
}
