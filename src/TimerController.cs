/*
 * Central scheduler driven by FixedUpdate. It keeps two clocks, one raw and one multiplied by
 * TimeScale, and runs each TimerHandler whose NextRunTime on its chosen clock has passed. Every
 * removal, RemoveAll included, is queued and applied on a tick, so callbacks can remove timers
 * while the list is being walked. Callers keep the owner object or the returned id to remove or
 * pause timers later.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimerController : MonoBehaviour //计时器控制器
{
    public float RunTime = 0;
    public float RunScaleTime = 0;

    private List<TimerHandler> _actions = new List<TimerHandler>();
    private List<TimerHandler> _removeList = new List<TimerHandler>();

    /// <summary>
    /// The first id issued is int.MinValue + 2, so int.MinValue is never a real id and Remove(int)
    /// treats it as none.
    /// </summary>
    private int _id = int.MinValue + 1;

    private bool _isRemoveAll;
    private float _timeScale = 1;

    public static TimerController Instance; //单例

    public float TimeScale
    {
        get
        {
            return _timeScale;
        }

        set
        {
            _timeScale = value;
            // Each change is forwarded to EffectManager, which is why Awake sets the starting
            // value of 1 through the property.
            EffectManager.Instance.TimeScaleChange(value);
        }
    }

    private void Awake()
    {
        TimeScale = 1;
        Instance = this;
    }

    private void FixedUpdate()
    {
        RunTime += Time.fixedDeltaTime;
        RunScaleTime += Time.fixedDeltaTime * TimeScale;

        // RemoveAll drops everything on the next tick, and that tick runs no timers.
        if (_isRemoveAll)
        {
            _isRemoveAll = false;
            _actions.Clear();
            _removeList.Clear();
            return;
        }

        // Applies removals queued since the last tick; Clear drops each handler's delegates and
        // owner.
        for (int i = 0; i < _removeList.Count; i++)
        {
            _actions.Remove(_removeList[i]);
            _removeList[i].Clear();
        }

        _removeList.Clear();

        for (int i = 0; i < _actions.Count; i++)
        {
            TimerHandler handler = _actions[i];
            if (handler.IsPaused)
            {
                // A paused timer's due time moves forward by the tick on its own clock, so the
                // wait left at pause is kept.
                handler.NextRunTime += handler.IsTimeScale ? Time.fixedDeltaTime * TimeScale : Time.fixedDeltaTime;
                continue;
            }

            bool isNeedRun = handler.NextRunTime <= GetRunTime(handler.IsTimeScale);
            if (isNeedRun)
            {
                // The next run is set from the current time, not from the old due time.
                handler.NextRunTime = GetRunTime(handler.IsTimeScale) + handler.Interval;
                if (handler.RepeatAction != null)
                    handler.RepeatAction();

                // Example: with repeatTimes 3, the third run brings the count to 0, calls
                // CompleteAction and queues the handler; -1 never counts down.
                if (handler.RepeatTimes != -1)
                {
                    handler.RepeatTimes--;
                    //回合完成
                    if (handler.RepeatTimes <= 0)
                    {
                        if (handler.CompleteAction != null)
                            handler.CompleteAction();
                        _removeList.Add(handler);
                    }
                }
            }
        }

        // Removals queued during this loop, by completions or callbacks, apply here; a handler
        // queued by an earlier callback still runs if it is due later in the same loop.
        for (int i = 0; i < _removeList.Count; i++)
        {
            _actions.Remove(_removeList[i]);
            _removeList[i].Clear();
        }

        _removeList.Clear();
    }

    //获取时间
    public float GetRunTime(bool isTimeScale)
    {
        return isTimeScale ? RunScaleTime : RunTime;
    }

    //新增计时器
    public int AddTimer(object obj, float interval, int repeatTimes, System.Action repeatAction, bool isTimeScale, System.Action completeAction = null, float delayTime = 0, bool isDeleteSame = false)
    {
        // The overloads differ only in which optional values they pass on; the five-argument
        // overload replaces a matching timer, while the others with optional parameters default
        // isDeleteSame to false.
        return CreateTimer(obj, interval, repeatTimes, repeatAction, isTimeScale, completeAction, delayTime, isDeleteSame);
    }

    //新增计时器
    public int AddTimer(object obj, float interval, int repeatTimes, System.Action repeatAction, bool isTimeScale, float delayTime = 0, bool isDeleteSame = false)
    {
        return CreateTimer(obj, interval, repeatTimes, repeatAction, isTimeScale, null, delayTime, isDeleteSame);
    }

    //新增计时器
    public int AddTimer(object obj, float interval, int repeatTimes, System.Action repeatAction, bool isTimeScale, float delayTime = 0)
    {
        return CreateTimer(obj, interval, repeatTimes, repeatAction, isTimeScale, null, delayTime, false);
    }

    //新增计时器
    public int AddTimer(object obj, float interval, int repeatTimes, System.Action repeatAction, bool isTimeScale, bool isDeleteSame = false)
    {
        return CreateTimer(obj, interval, repeatTimes, repeatAction, isTimeScale, null, 0, isDeleteSame);
    }

    //新增计时器
    public int AddTimer(object obj, float interval, int repeatTimes, System.Action repeatAction, bool isTimeScale)
    {
        return CreateTimer(obj, interval, repeatTimes, repeatAction, isTimeScale, null, 0, true);
    }

    // Unscaled clock; replaces the same timer.
    public int AddTimer(object obj, float interval, int repeatTimes, System.Action repeatAction)
    {
        return CreateTimer(obj, interval, repeatTimes, repeatAction, false);
    }

    //新增延迟性计时器
    public int AddDelayTimer(object obj, float delayTime, System.Action action, bool isTimeScale = true, bool isDeleteSame = true)
    {
        // One-shot timer: interval 0, one repeat and no repeat action, so the action runs as
        // CompleteAction once delayTime has passed.
        return CreateTimer(obj, 0, 1, null, isTimeScale, action, delayTime, isDeleteSame);
    }

    //暂停计时器
    public void Pause(int id)
    {
        // Only the first handler with that id is affected.
        foreach (TimerHandler handler in _actions)
        {
            if (handler.Id == id)
            {
                handler.IsPaused = true;
                return;
            }
        }
    }

    //继续计时器
    public void Resume(int id)
    {
        foreach (TimerHandler handler in _actions)
        {
            if (handler.Id == id)
            {
                handler.IsPaused = false;
                return;
            }
        }
    }

    //移除计时器
    public void Remove(object obj, System.Action repeatAction)
    {
        // Matches by owner and delegate equality; like every removal, it takes effect on a tick.
        _actions.ForEach(delegate (TimerHandler handler)
        {
            if (handler.RepeatAction == repeatAction && handler.Obj == obj)
                _removeList.Add(handler);
        });
    }

    //移除计时器
    public void Remove(object obj)
    {
        _actions.ForEach(delegate (TimerHandler handler)
        {
            if (handler.Obj == obj)
                _removeList.Add(handler);
        });
    }

    //移除计时器
    public void Remove(int id)
    {
        // int.MinValue means no timer and is ignored.
        if (id == int.MinValue)
        {
            return;
        }

        _actions.ForEach(delegate (TimerHandler handler)
        {
            if (handler.Id == id)
                _removeList.Add(handler);
        });
}

    //移除所有计时器
    public void RemoveAll()
    {
        // Deferred like the other removals.
        _isRemoveAll = true;
    }

    //新建计时器
    private int CreateTimer(object obj, float interval, int repeatTimes, System.Action repeatAction, bool isTimeScale, System.Action completeAction = null, float delayTime = 0, bool isDeleteSame = true)
    {
        // The same timer has this owner and both of these actions. The old one is only queued for
        // removal, so it can coexist with the new one until the queue is applied.
        if (isDeleteSame)
            _actions.ForEach(delegate (TimerHandler handler)
            {
                if (handler.RepeatAction == repeatAction && handler.CompleteAction == completeAction && handler.Obj == obj)
                    _removeList.Add(handler);
            });

        int id = GetId();
        TimerHandler handler = new TimerHandler(id, obj, repeatTimes, interval, repeatAction, isTimeScale, completeAction);
        // Due time is the current time on the chosen clock plus delayTime; with no delay the timer
        // runs on the next tick, since both clocks advance before the check.
        handler.NextRunTime = GetRunTime(handler.IsTimeScale) + delayTime;
        _actions.Add(handler);
        return id;
    }

    private int GetId()
    {
        _id++;
        return _id;
    }
}
