/*
 * Hands out road obstacles one at a time from a randomly chosen pattern and tracks which of the
 * five lanes, numbered -2 to 2, are still free. GetObstacle either starts a new pattern, loading
 * its obstacle and rpg id queues and its used lanes from the obstacle table, or pops the next
 * queued id. Both queues are popped in step, so an obstacle and its rpg id share an index.
 * _leftLines holds the lanes a pattern leaves open, and GetCanUseLine also strikes lanes that
 * callers claimed through AddUseLine.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadManager : BaseClass.Singleton<RoadManager>
{
    public static readonly string ObstacleSourcePath = "Prefab/Road/Obstacle/";
    public static readonly string DecorationSourcePath = "Prefab/Road/Decoration/";

    /// <summary>
    /// Queue of obstacle ids for the current pattern, consumed from the front by GetObstacle;
    /// _rpgList runs parallel to it.
    /// </summary>
    private List<string> _obstacles = new List<string>();
    private List<string> _rpgList = new List<string>();
    public int LastDecorationPro;

    /// <summary>
    /// Lanes not used by the current pattern, rebuilt by CountUseLine; _useLines holds lanes
    /// claimed by callers.
    /// </summary>
    private List<int> _leftLines = new List<int>();
    private List<int> _useLines = new List<int>();
    /// <summary>
    /// CheckIsNewObstacle starts no new pattern while TimerController's RunTime is below this
    /// value.
    /// </summary>
    public float RpgEndTime;

    public void Init()
    {
        LastDecorationPro = 0;
        _obstacles = new List<string>();
        _rpgList = new List<string>();
    }

    /// <summary>
    /// Empty ids mean nothing to spawn. The call that picks a new pattern returns no obstacle id;
    /// its queued ids come out one per later call, each with the rpg id in the same slot.
    /// </summary>
    public void GetObstacle(out string obstacleId, out string rpgId)
    {
        obstacleId = string.Empty;
        rpgId = string.Empty;

        // When the game is finishing, no pattern ids exist, or a special phase is on, nothing
        // spawns and all five lanes are marked free.
        if (BaseClass.Singleton<GameConfigManager>.Instance.CheckGameState(EnumConfig.GameState.GameComplete, EnumConfig.GameState.WaitComplete)
            || GameController.Instance.ObstacleIdList.Count == 0
            || BaseClass.Singleton<GameConfigManager>.Instance.IsInSpecial)
        {
            CountUseLine(new List<int>());
            return;
        }
        // A call that finds the queue empty spawns nothing itself and at most loads the next
        // pattern.
        if (_obstacles.Count <= 0)
        {
            if (!CheckIsNewObstacle())
            {
                CountUseLine(new List<int>());
            }
            else
            {
                _leftLines = new List<int>();
                var id = Global.ArrRandom(GameController.Instance.ObstacleIdList);
                BaseClass.Singleton<TableManager>.Instance.ObstacleTable.GetObstacleSourceIds(id, out _obstacles, out _rpgList);
                var useLines = BaseClass.Singleton<TableManager>.Instance.ObstacleTable.GetUseLine(id);

                // Lanes missing from the pattern's UseLine become free: a UseLine of {-1, 0}
                // leaves {-2, 1, 2}.
                CountUseLine(useLines);
            }
        }
        else
        {
            obstacleId = _obstacles[0];
            _obstacles.RemoveAt(0);
        }

        // An rpg id is popped only with an obstacle id; "0" means none, so queues ["0","5"] give
        // empty and then "5".
        if (obstacleId != string.Empty && _rpgList.Count != 0)
        {
            rpgId = _rpgList[0] != "0" ? _rpgList[0] : string.Empty;
            _rpgList.RemoveAt(0);
        }
    }

    public List<int> GetCanUseLine()
    {
        // The removal changes _leftLines itself, so struck lanes stay gone until CountUseLine
        // rebuilds the list.
        _useLines.ForEach(value =>
        {
            if (_leftLines.Contains(value))
                _leftLines.Remove(value);
        });
        return Global.DeepCopy(_leftLines);
    }

    public void AddUseLine(int index)
    {
        _useLines.Add(index);
    }

    public void RemoveUseLine(int index)
    {
        _useLines.Remove(index);
    }

    public void ClearUseLine()
    {
        _useLines.Clear();
        // Passing the cleared list marks all five lanes free.
        CountUseLine(_useLines);
    }

    private void CountUseLine(List<int> useLines)
    {
        _leftLines = new List<int>();
        // With five or more used entries, duplicates included, no lane is left.
        if (useLines.Count >= 5)
            return;
        var allLines = new[] { -2, -1, 0, 1, 2 };
        foreach (var index in allLines)
        {
            if (!useLines.Contains(index))
                _leftLines.Add(index);
        }
    }

    private bool CheckIsNewObstacle()
    {
        if (BaseClass.Singleton<GameConfigManager>.Instance.CheckGameState(EnumConfig.GameState.GameComplete, EnumConfig.GameState.WaitComplete)
            || TimerController.Instance.RunTime < RpgEndTime
            || BaseClass.Singleton<RoleDataManager>.Instance.CurLevel <= 3)
            return false;
        // The mile progress times 100 is truncated, and multiples of 3 block a new pattern: 0.42
        // gives 42, and 42 % 3 is 0, so false.
        var pro = GameController.Instance.GetMilePro() * 100f;
        // The integer Random.Range(0, 99) yields 0 to 98, so values 41 to 98 pass, 58 of 99.
        return (int)pro % 3 != 0 && Random.Range(0, 99) > 40 && !BaseClass.Singleton<GameConfigManager>.Instance.IsInSpecial;
    }
}
