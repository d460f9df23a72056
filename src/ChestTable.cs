/*
 * Loads chest definitions from the GiftBoxInfo asset into a dictionary keyed by id, then serves
 * lookups, reward ranges and weighted random picks from it. Reward entries are "type:amount"
 * strings. Money amounts are read as thousandths of what PlayerCarTable.GetCarLevel10 returns for
 * the player's current level. Maximum diamond amounts also grow with the current chapter from
 * MapLevelTable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BaseClass;

/// <summary>
/// 宝箱数据管理类
/// </summary>
public class ChestTable
{
    public Dictionary<string, GiftBoxData> Table = new Dictionary<string, GiftBoxData>();

    public ChestTable()
    {
        // The asset at this Resources path must exist and be a GiftBoxInfo. Null entries are
        // skipped, and a repeated Id makes Dictionary.Add throw.
        GiftBoxInfo giftBoxInfo = Resources.Load<ScriptableObject>("ScripTableObject/GiftBoxInfo") as GiftBoxInfo;
        giftBoxInfo.Data.ForEach(data =>
        {
            if (data != null)
            {
                this.Table.Add(data.Id, data);
            }
        });
    }

	/// <summary>
    /// 通过ID获取对应宝箱数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public GiftBoxData GetChestData(string id)
    {
        // This uses the indexer, so an unknown id throws KeyNotFoundException instead of returning
        // null.
        return this.Table[id];
    }

    /// <summary>
    /// 获取宝箱最小值
    /// </summary>
    public List<long[]> GetChestMinData(string id) 
    {
        List<long[]> dataList = new List<long[]>(); 
        GiftBoxData Data;
        // An unknown id leaves the list empty, and the empty list is returned.
        if(this.Table.TryGetValue(id,out Data))
        {
            Data.Minimum.ForEach(listdata =>
            {
                dataList.Add(ConvertUtils.GetTArrByString<long>(listdata, ':'));
            });
        }
        for (int i = 0; i < dataList.Count; i++)
        {
            RewardType type = (RewardType)(int)dataList[i][0];
            if(type == RewardType.Money)
            {
                // Example: a car-level value of 5000 and an amount of 300 give 5000 * 0.3 = 1500,
                // truncated to a whole number.
                dataList[i][1] = (long)(Singleton<TableManager>.Instance.PlayerCarTable.GetCarLevel10(Singleton<RoleDataManager>.Instance.CurLevel) * (dataList[i][1] / 1000f));
            } 
        }
        return dataList;
    } 

    /// <summary>
    /// 获取宝箱最大值
    /// </summary>
    public List<long[]> GetChestMaxData(string id) 
    {
        List<long[]> dataList = new List<long[]>(); 
        GiftBoxData Data;
        if (this.Table.TryGetValue(id, out Data))
        {
            Data.Maximum.ForEach(listdata =>
            {
                dataList.Add(ConvertUtils.GetTArrByString<long>(listdata, ':'));
            });
        }
        for (int i = 0; i < dataList.Count; i++)
        {
            RewardType type = (RewardType)(int)dataList[i][0];
            switch(type)
            {
                case RewardType.Money:
                    // The money maximum uses CurLevel, as the minimum does.
                    dataList[i][1] = (long)(Singleton<TableManager>.Instance.PlayerCarTable.GetCarLevel10(Singleton<RoleDataManager>.Instance.CurLevel) * (dataList[i][1] / 1000f));
                break;
                case RewardType.Diamond:
                     // GetCurChapter returns an int, so the division discards the remainder:
                     // chapter 5 adds 2 diamonds and chapter 1 adds none.
                     dataList[i][1] += Mathf.FloorToInt(Singleton<TableManager>.Instance.MapLevelTable.GetCurChapter(Singleton<RoleDataManager>.Instance.CurLevel) / 2);
                break;
                default:
                break;
            }
        }
        return dataList;
    } 

    /// <summary>
    /// 随机获取对应宝箱数据ID
    /// </summary>
    /// <returns></returns>
    public string GetRandomBox()
    {
        int total = 0;
        // This is a weighted pick in the dictionary's enumeration order. With probabilities 60, 30
        // and 10 the total is 100. A roll of 0–59 picks the first box, 60–89 the second and 90–99
        // the third.
        foreach (KeyValuePair<string, GiftBoxData> item in this.Table)
        {
            total += item.Value.Probability;
        }

        int random = UnityEngine.Random.Range(0, total);
        int weight = 0;

        foreach (KeyValuePair<string, GiftBoxData> item in this.Table)
        {
            weight += item.Value.Probability;
            if (random < weight)
            {
                return item.Value.Id;
            }
        }

        // Reached only when no box was picked, for example when every probability is zero or the
        // table is empty. The roll is then 0 and is never below the running weight.
        return "700000";
    }
}
