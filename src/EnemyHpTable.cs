/*
 * Holds the enemy health rows from the EnemyHpInfo asset. It scales a row's two health values for
 * a level, choosing the row by the level's place within its chapter.
 */
using System.Collections.Generic;
using UnityEngine;
using BaseClass;
using Random = UnityEngine.Random;

/// <summary>
/// 难度配置表格数据管理
/// </summary>
public class EnemyHpTable
{
    public List<EnemyHpData> Table;

    public EnemyHpData CurEnemyHpData;

    public EnemyHpTable()
    {
        Table = (Resources.Load<ScriptableObject>("ScripTableObject/EnemyHpInfo") as EnemyHpInfo).Data;
    }

    public float[] GetEnemyHp(int level, string curCarId)
    {
        int index;
        // Only the chapter's own car uses the row for the level's index; any other car gets the
        // last row.
        if (curCarId == Singleton<TableManager>.Instance.MapLevelTable.GetCurCarId(level))
        {
            index = Singleton<TableManager>.Instance.MapLevelTable.GetLevelIndexInChapter(level);
        }
        else
        {
            index = Table.Count-1;
        }
        EnemyHpData data = this.Table[index];
        float hp1 = data.Hp1;
        float hp2 = data.Hp2;

        float pro = Singleton<TableManager>.Instance.MapLevelTable.GetHpPro(level) / 100f;
        // When the player's current level is 1, both values are cut to 40%. Otherwise they scale
        // by the chapter's Hp_Gain percent, so a gain of 150 gives 1.5 times.
        if (Singleton<RoleDataManager>.Instance.CurLevel == 1)
        {
            hp1 *= 0.4f;
            hp2 *= 0.4f;
        }
        else
        {
            hp1 *= pro;
            hp2 *= pro;
        }
        return new float[]{ hp1,hp2};
    }

    /// <summary>
    /// 设置当前关卡怪物的血量数据
    /// </summary>
    /// <param name="level"></param>
    public void SetHpData(int level)
    {
        // With LevelNum at 20 the index runs 0 to 19, so Table needs at least 20 rows.
        int index = Singleton<TableManager>.Instance.MapLevelTable.GetLevelIndexInChapter(level);

        CurEnemyHpData = Table[index];
    }

}
