/*
 * Describes jobs as a Unity asset: DeSerialize fills a JobData from a row of cells by position,
 * and JobInfo.ConvertToContentList casts the rows and appends them to Data.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class JobInfo : ScriptableObject, IDataCollectionTemplete
{
	public List<JobData> Data = new List<JobData>();
	
	public Type GetContenType()
	{
		return typeof(JobData);
	}
	public void ConvertToContentList(List<IDataTemplete> contents)
	{
		for (int i = 0; i < contents.Count; i++)
		{
		Data.Add((JobData)contents[i]);
		}
	}
}
[System.Serializable]
public class JobData : IDataTemplete
{
	public string Id;
	public string Name;
	public string Des1;
	public string Des2;
	public int Type;
	public int Level;
	public List<string> Complete;
	public List<string> Reward;
	public string RefreshTime;
	public string NextJob;
	
	
	public JobData()
	{
		IsEmpty = true;
		Id = null;
		Name = null;
		Des1 = null;
		Des2 = null;
		Type = 0;
		Level = 0;
		Complete = new List<string>();
		Reward = new List<string>();
		RefreshTime = null;
		NextJob = null;
	}

	public bool IsEmpty { get; set; }
	public void DeSerialize(object[] content)
	{
		Id = content[0].ToString();
		Name = content[1].ToString();
		Des1 = content[2].ToString();
		// Des2 is read from cell 4 and the following fields from cells 5 to 10; cell 3 is not read
		// into any field.
		Des2 = content[4].ToString();
		// Type and Level read an empty cell as 0.
		Type = (string.IsNullOrEmpty(content[5].ToString()) == true) ? 0 : int.Parse(content[5].ToString());
		Level = (string.IsNullOrEmpty(content[6].ToString()) == true) ? 0 : int.Parse(content[6].ToString());
		// Complete and Reward are split on ';' by ConvertUtils; RefreshTime and NextJob stay as
		// raw text.
		Complete = ConvertUtils.GetStringListByString(content[7].ToString(), ';');
		Reward = ConvertUtils.GetStringListByString(content[8].ToString(), ';');
		RefreshTime = content[9].ToString();
		NextJob = content[10].ToString();
		for (int i = 0; i < content.Length; i++)
		{
			if (content[i]!= null)
			{
				IsEmpty = false;
			}
		}
	}
}
