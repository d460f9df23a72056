/*
 * Loads funnel definitions from the FunnelInfo asset into a dictionary keyed by id string. It
 * looks up their model and bullet ids, prices upgrades from each funnel's level in
 * RoleDataManager, and checks whether every funnel has reached phase 10. Lookups take an int id
 * and convert it to the string key.
 */
using System.Collections.Generic;
using UnityEngine;
using BaseClass;
using Random = UnityEngine.Random;
using Tool;

/// <summary>
/// 所有漏斗数据管理类
/// </summary>
public class FunnelTable
{
    /// <summary>
    /// Id of the first asset entry, parsed to int; it stays 0 if that Id is not numeric.
    /// </summary>
    public int fristID;
    /// <summary>
    /// Id of the last asset entry, parsed the same way.
    /// </summary>
    public int endID;
    //所有漏斗数据
    public Dictionary<string, FunnelData> Table = new Dictionary<string, FunnelData>();

    public FunnelTable()
    {
        FunnelInfo funnelInfo = Resources.Load<ScriptableObject>("ScripTableObject/FunnelInfo") as FunnelInfo;
        // Data[0] and the last entry are read before the null filter, so the asset list must not
        // be empty and both ends must be set.
        int.TryParse(funnelInfo.Data[0].Id, out this.fristID);
        int.TryParse(funnelInfo.Data[funnelInfo.Data.Count - 1].Id, out this.endID);
        funnelInfo.Data.ForEach(data =>
        {
            if (data != null)
            {
                this.Table.Add(data.Id, data);
            }
        });
    }


    /// <summary>
    /// 获取漏斗模型id
    /// </summary>
    /// <param name="funnelId"></param>
    /// <returns></returns>
    public string GetModelId(int funnelId)
    {
        FunnelData data = this.GetFunnelData(funnelId);
        if (data != null)
        {
            return data.SourceId;
        }
        else
        {
            // On a miss the error is logged and the empty string below is returned.
            LogTool.Error("(GetModelId) Do not find model " + funnelId);
        }
        return string.Empty;
    }


    /// <summary>
    /// 获取漏斗炮弹id
    /// </summary>
    /// <param name="funnelId"></param>
    /// <returns></returns>
    public string GetBulletId(int funnelId)
    {
        FunnelData data = this.GetFunnelData(funnelId);
        if (data != null)
        {
            return data.BulletId;
        }
        else
        {
            LogTool.Error("(GetBulletId) Do not find bullet " + funnelId);
        }
        return string.Empty;
    }

    /// <summary>
    /// 根据漏斗ID获取对应漏斗ITEM数据
    /// </summary>
    /// <param name="funnelId"></param>
    /// <returns></returns>
    public FunnelData GetFunnelData(int funnelId)
    {
        FunnelData funnelData;
        // TryGetValue leaves funnelData null when the id is absent, and that null is returned.
        this.Table.TryGetValue(funnelId.ToString(), out funnelData);
        return funnelData;
    }

    /// <summary>
    /// 获取漏斗升级所需费用
    /// </summary>
    /// <param name="funnelId">漏斗ID</param>
    /// <param name="isShow">若isShow为真时则获取最大等级的费用</param>
    /// <returns></returns>
    public long GetUpgradeDemand(int funnelId, bool isShow = false)
    {
        long price = 0;
        float param = 0;
        int lev = 0;
        float num = 0;
        // Every listed case reads the same three values. Any other id keeps param, lev and num at
        // 0, and Pow(0, 0) * 0 gives a price of 0.
        switch (funnelId)
        {
            case (int)EnumConfig.FunnelType.FollowFunnel:
                param = this.GetFunnelData(funnelId).Parameter;
                lev = Singleton<RoleDataManager>.Instance.GetFunnelInfoData(funnelId.ToString()).Level - 1;
                num = this.GetFunnelData(funnelId).BasicNumber;
                break;

            case (int)EnumConfig.FunnelType.LaserFunnel:
                param = this.GetFunnelData(funnelId).Parameter;
                lev = Singleton<RoleDataManager>.Instance.GetFunnelInfoData(funnelId.ToString()).Level - 1;
                num = this.GetFunnelData(funnelId).BasicNumber;
                break;

            case (int)EnumConfig.FunnelType.CutLaserFunnel:
                param = this.GetFunnelData(funnelId).Parameter;
                lev = Singleton<RoleDataManager>.Instance.GetFunnelInfoData(funnelId.ToString()).Level - 1;
                num = this.GetFunnelData(funnelId).BasicNumber;
                break;
            case (int)EnumConfig.FunnelType.ArmorFunnel:
                param = this.GetFunnelData(funnelId).Parameter;
                lev = Singleton<RoleDataManager>.Instance.GetFunnelInfoData(funnelId.ToString()).Level - 1;
                num = this.GetFunnelData(funnelId).BasicNumber;
                break;

            case (int)EnumConfig.FunnelType.BoomFunnel:
                param = this.GetFunnelData(funnelId).Parameter;
                lev = Singleton<RoleDataManager>.Instance.GetFunnelInfoData(funnelId.ToString()).Level - 1;
                num = this.GetFunnelData(funnelId).BasicNumber;
                break;

            case 302005:
                param = this.GetFunnelData(funnelId).Parameter;
                lev = Singleton<RoleDataManager>.Instance.GetFunnelInfoData(funnelId.ToString()).Level - 1;
                num = this.GetFunnelData(funnelId).BasicNumber;
                break;

            default:
                break;
        }
        // Price is Parameter raised to (level - 1), times BasicNumber, truncated. Example:
        // Parameter 1.2, level 3 and BasicNumber 100 give 1.44 * 100 = 144.
        price = (long)(Mathf.Pow(param, lev) * num);

        if (isShow)
        {
            int level = lev + 1;
            // The exponent is clamped into 0..LevelMax and the price is recomputed, so an exponent
            // past LevelMax is priced at LevelMax.
            level = Mathf.Clamp(lev, 0, this.GetFunnelData(funnelId).LevelMax);
            price = (long)(Mathf.Pow(param, level) * num);
        }
        return price;
    }

    /// <summary>
    /// 判断所有漏斗是否都已解锁
    /// </summary>
    /// <returns></returns>
    public bool IsAllUnlock()
    {

        foreach (KeyValuePair<string, FunnelData> r in this.Table)
        {
            // Returns true only when each funnel's Phase is at least 10; an empty table returns
            // true.
            if (Singleton<RoleDataManager>.Instance.GetFunnelInfoData(r.Value.Id).Phase < 10)
            {
                return false;
            }
        }

        return true;
    }
}
