/*
 * Holds localized strings as a Unity asset. Each LanguageData row keys one text by id in three
 * languages and can be filled from a JSON object or from a row of cells. ConvertToContentList
 * casts the rows and appends them to Data.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using XchangeAd;

public class LanguageInfo : ScriptableObject, IDataCollectionTemplete
{
	public List<LanguageData> Data = new List<LanguageData>();
	
	public Type GetContenType()
	{
		return typeof(LanguageData);
	}
	public void ConvertToContentList(List<IDataTemplete> contents)
	{
		for (int i = 0; i < contents.Count; i++)
		{
			Data.Add((LanguageData)contents[i]);
		}
	}
}
[System.Serializable]
public class LanguageData : IDataTemplete
{
	public string id;
	public string ChineseSimplified;
	public string ChineseTraditional;
	public string English;
	
	
	public LanguageData()
	{
		IsEmpty = true;
		id = null;
		ChineseSimplified = null;
		ChineseTraditional = null;
		English = null;
	}
	/// <summary>
	/// This constructor does not set IsEmpty, so it stays false.
	/// </summary>
	public LanguageData(JSONObject jsonObject)
	{
		id = (string)jsonObject["id"];
		ChineseSimplified = (string)jsonObject["ChineseSimplified"];
		ChineseTraditional = (string)jsonObject["ChineseTraditional"];
		English = (string)jsonObject["English"];
	}

	public bool IsEmpty { get; set; }
	public void DeSerialize(object[] content)
	{
		// Columns are fixed: id, then Simplified Chinese, Traditional Chinese, English. A row
		// needs four cells; an empty (null) cell stays null.
		id = content[0]?.ToString();
		ChineseSimplified = content[1]?.ToString();
		ChineseTraditional = content[2]?.ToString();
		English = content[3]?.ToString();
		// A row whose cells are all null leaves IsEmpty unchanged; the ?. reads above let such a
		// row pass without throwing.
		for (int i = 0; i < content.Length; i++)
		{
			if (content[i]!= null)
			{
				IsEmpty = false;
			}
		}
	}
}
