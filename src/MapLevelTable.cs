/*
 * Holds per-chapter map data from the MapLevelInfo asset, keyed by chapter id. It answers
 * per-level questions by mapping a level to its chapter and to its index within that chapter. The
 * chapter id is _startChapterId plus the chapter offset, capped at the last chapter. Completion,
 * health gain, car, obstacles and rewards all read that chapter's row. Rewards also draw on
 * PlayerCarTable and on a shuffled bag kept between calls.
 */
using System.Collections.Generic;
using UnityEngine;
using BaseClass;
using Random = UnityEngine.Random;
using LitJson;
using Tool;

/// <summary>
/// 关卡地图配置表格数据管理
/// </summary>
public class MapLevelTable
{
    /// <summary>
    /// Levels per chapter; the index, chapter and chapter-id math all divide by it.
    /// </summary>
    public int LevelNum = 20;

    /// <summary>
    /// Id of the first chapter. Later chapter ids are taken to run consecutively upward from it.
    /// </summary>
    private int _startChapterId = 202000;

    public Dictionary<string, MapLevelData> Table = new Dictionary<string, MapLevelData>();

    /// <summary>
    /// A shuffled bag of Diamond and Chip, refilled when empty and drained by one per call for a
    /// non-final level.
    /// </summary>
    private List<EnumConfig.CurrencyType> _randomReward = new List<EnumConfig.CurrencyType>();

    public MapLevelTable()
    {
        MapLevelInfo data = Resources.Load<ScriptableObject>("ScripTableObject/MapLevelInfo") as MapLevelInfo;
        data.Data.ForEach(d =>
        {
            if (d != null)
            {
                this.Table.Add(d.Id, d);
            }
        });
    }

    /// <summary>
    /// 获取任务完成度的计算方式
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public float GetCompleteMile(int level)
    {
        int index = this.GetLevelIndexInChapter(level);
        int chapter = this.GetCurChapter(level);
        string chapterId = GetCurChapterId(level);
        // In chapter 1, Complete scales by 0.3 + 0.035 per index, rising from 0.3 at level 1 to
        // 0.965 at level 20. Later chapters use 0.6 + 0.02 per index, reaching up to 0.98.
        return this.GetMapLevelData(chapterId).Complete * (chapter == 1 ? (0.3f + index * 0.035f) : (index * 0.02f + 0.6f));
    }

    /// <summary>
    /// 获取当前关卡难度增加的比例
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public int GetHpPro(int level)
    {
        return this.GetMapLevelData(GetCurChapterId(level)).Hp_Gain;
    }

    /// <summary>
    /// 通过关卡等级获取当前关卡卡片对应序列
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public int GetLevelIndexInChapter(int level)
    {
        // Level 1 gives 0, level 20 gives 19 and level 21 gives 0. Level must be at least 1: C#
        // remainder keeps the sign, so level 0 gives -1.
        return (level - 1) % LevelNum;
    }

    /// <summary>
    /// 通过关卡等级获取当前关卡章节
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public int GetCurChapter(int level)
    {
        // Level 20 gives chapter 1, level 21 gives chapter 2 and level 45 gives chapter 3.
        return (level - 1) / LevelNum + 1;
    }

    /// <summary>
    /// 通过关卡等级获取当前关卡使用军车ID
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public string GetCurCarId(int level)
    {
        return this.GetMapLevelData(GetCurChapterId(level)).UseCar;
    }

    public string GetUnlockCar(int level)
    {
        // Index 19 is the last level of a chapter. A RewardPassage of "0" means no car and is
        // returned as an empty string.
        if (this.GetLevelIndexInChapter(level) == 19 && level != 1)
        {
            MapLevelData data = this.GetMapLevelData(GetCurChapterId(level));
            return data.RewardPassage == "0" ? string.Empty : data.RewardPassage;
        }
        return string.Empty;
    }

    /// <summary>
    /// 获取障碍物ID集合
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public List<string> GetObstacleId(int level)
    {
        return this.GetMapLevelData(GetCurChapterId(level)).Obstacle;
    }

    /// <summary>
    /// 获取关卡通关奖励集合
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public List<int[]> GetLevComReward(int level)
    {
        List<int[]> list = new List<int[]>();
        // A chapter's final level takes its rewards from RewardLevel. Money is thousandths of the
        // car-level value, and diamonds are round(amount * third part / 1000), so diamond entries
        // need three parts.
        if (this.GetLevelIndexInChapter(level) == 19 && level != 1)
        {
            int goldReward = (int)Singleton<TableManager>.Instance.PlayerCarTable.GetCarLevel10(level);
            MapLevelData chapterData = this.GetMapLevelData(GetCurChapterId(level));
            chapterData.RewardLevel.ForEach(rewardStr => {
                int[] reward = ConvertUtils.GetTArrByString<int>(rewardStr, ':');
                if (reward[0] == (int)RewardType.Money)
                {
                    list.Add(new[] { (int)RewardType.Money, (int)(goldReward * (reward[1] / 1000f)) });
                }
                else if (reward[0] == (int)RewardType.Diamond)
                {
                    list.Add(new[] { (int)RewardType.Diamond, Mathf.RoundToInt(reward[1] * (reward[2] / 1000f)) });
                }
            });
        }
        else
        {
            if (this._randomReward.Count == 0)
            {
                this._randomReward.Add(EnumConfig.CurrencyType.Diamond);
                this._randomReward.Add(EnumConfig.CurrencyType.Chip);
                // Each refill shuffles both kinds, so non-final calls hand out one diamond reward
                // and one chip reward per refill, in random order.
                this._randomReward = Global.RandomSortList(this._randomReward);
            }
            // The gold ratio rises by 0.001 per index: index 0 gives 0.05 of the car-level value
            // and index 18 gives 0.068.
            float goldRatio = (this.GetLevelIndexInChapter(level) + 50) / 1000f;

            int goldReward = (int)(Singleton<TableManager>.Instance.PlayerCarTable.GetCarLevel10(level) * goldRatio);
            list.Add(new[] { (int)RewardType.Money, goldReward });
            EnumConfig.CurrencyType curRandomReward = this._randomReward[0];
            this._randomReward.Remove(curRandomReward);
            switch (curRandomReward)
            {
                case EnumConfig.CurrencyType.Diamond:
                    this.GetMapLevelData(this.GetCurChapterId(level)).RewardLevel.ForEach(rewardStr => {
                        int[] reward = ConvertUtils.GetTArrByString<int>(rewardStr, ':');
                        if (reward[0] == (int)RewardType.Diamond)
                        {
                            // The integer product is divided by 1000f. Example: an amount of 100
                            // at index 4 gives 2400 / 1000 = 2.4, rounded to 2.
                            list.Add(new[] { (int)RewardType.Diamond, Mathf.RoundToInt(reward[1] * (this.GetLevelIndexInChapter(level) + 20) / 1000f) });
                        }
                    });

                    break;
                case EnumConfig.CurrencyType.Chip:
                    // The integer Random.Range excludes its upper bound, so this gives 1 or 2
                    // chips.
                    list.Add(new[] { (int)RewardType.Chip, Random.Range(1, 3) });
                    break;
            }
        }
        // Every call, whether or not the level is final, ends with one Truck reward.
        list.Add(new[] { (int)RewardType.Truck, 1 });
        return list;
    }

    /// <summary>
    /// 通过关卡等级获取当前关卡章节ID(方法不好懂，先要获取到当前关卡对应章节顺序，再加上起始章节ID才是对应的ID)
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    private string GetCurChapterId(int level)
    {
        int chapterId = (level - 1) / LevelNum + this._startChapterId;
        
        // Example with 10 chapters: level 250 gives 202000 + 12 = 202012, which is above the last
        // id 202009, so 202009 is used.
        chapterId = chapterId > this.Table.Count + this._startChapterId-1 ? this.Table.Count + this._startChapterId-1 : chapterId;

        return chapterId.ToString();
    }

    /// <summary>
    /// 通过ID获取对应关卡数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private MapLevelData GetMapLevelData(string id)
    {
        MapLevelData data;
        if (this.Table.TryGetValue(id, out data))
        {
            return data;
        }
        // A missing id logs a warning and returns null.
        LogTool.Warn("(GetMapLevelData) Can not find MapLevelData " + id);
        return null;
    }
}
