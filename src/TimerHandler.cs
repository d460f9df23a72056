/*
 * Mutable record of one scheduled timer, which TimerController reads and updates each tick.
 */
using UnityEngine;

/// <summary>
/// One timer's state. Interval is the time between runs, and RepeatTimes of -1 means endless.
/// </summary>
public class TimerHandler //计时器处理
{
    public int Id;

    /// <summary>
    /// Owner used to group timers for removal and to find duplicates.
    /// </summary>
    public object Obj;
    public int RepeatTimes;
    public float Interval;
    public System.Action RepeatAction;
    public System.Action CompleteAction;
    public bool IsTimeScale;
    /// <summary>
    /// Due time on the raw or the scaled clock, chosen by IsTimeScale.
    /// </summary>
    public float NextRunTime;

    public bool IsPaused;

    public TimerHandler(int id, object obj, int repeatTimes, float interval, System.Action repeatAction, bool isTimeScale, System.Action completeAction)
    {
        Id = id;
        Obj = obj;
        IsTimeScale = isTimeScale;
        RepeatTimes = repeatTimes;
        Interval = interval;
        RepeatAction = repeatAction;
        CompleteAction = completeAction;
    }

    public void Clear()
    {
        // Called once the handler leaves the list, dropping its references to the callbacks and
        // the owner.
        NextRunTime = -1;
        RepeatAction = null;
        CompleteAction = null;
        Obj = null;
        IsPaused = false;
    }
}
