using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 物体Buff管理器，管理BuffGameObject身上的Buff
/// </summary>
public class BuffManager
{
    /// <summary>
    /// Static and shared by every manager: TimerController's scaled run time, which no manager
    /// resets or advances on its own.
    /// </summary>
    public static float CurTime;
    
    private Dictionary<int, Buff> _buffDictionary = new Dictionary<int, Buff>();
    private ArrayList _removeArrayList = new ArrayList();

    public BuffManager(GameObject gameObject)
    {
        CurTime = TimerController.Instance.RunScaleTime;
        TimerController.Instance.AddTimer(gameObject, 0.02f, -1, BuffTick, true);
    }
    
    public void BuffTick() //利用公共静态变量CurTime，将所有Buff的时间串联起来，供每个Buff自身检测自己的TimeBuff是否到期切断
    {
        CurTime = TimerController.Instance.RunScaleTime;

        foreach (Buff buff in _buffDictionary.Values)  //检测所有TimeBuff是否到期
        {
            // Only a TimeBuff expires. The strict > means it ends on the first tick after EndTime.
            if (buff is TimeBuff timeBuff && (CurTime > timeBuff.EndTime)) //已到期
            {
                // Removal is deferred to the second loop because changing a Dictionary during
                // foreach throws.
                buff.IsToDelete = true;
                buff.EndAction?.Invoke();
                _removeArrayList.Add(buff);
            }
        }

        foreach (Buff buff in _removeArrayList)
        {
            _buffDictionary.Remove(buff.DictionaryKey);
        }
        
        _removeArrayList.Clear();
    }

    public void AddBuff(BuffId buffId, Buff buff)
    {
        Buff oldBuff;
        // Lookup uses (int)buffId while Add uses DictionaryKey. These match only for non-Numbers
        // buffs.
        if ((_buffDictionary.TryGetValue((int)buffId, out oldBuff)) && oldBuff != null)
        {
            BuffArrCheck(oldBuff, buff);
        }
        else //字典中没有这个键值说明没有就添加
        {
            // Two Numbers buffs keyed in the same millisecond share a time key; the later one
            // takes the next free key, as Dictionary.Add throws on a duplicate.
            while (_buffDictionary.ContainsKey(buff.DictionaryKey))
                buff.DictionaryKey++;
            _buffDictionary.Add(buff.DictionaryKey, buff);
        }
    } //直接将Buff加入Buff字典(最常用)

    public List<Buff> GetCurBuffs(BuffTagTypes buffTagType)
    {
        List<Buff> buffList = new List<Buff>();
        foreach (var buff in _buffDictionary.Values)
        {
            if (buff != null && buff.BuffTagType == buffTagType)
            {
                buffList.Add(buff);
            }
        }

        return buffList;
    }

    public Buff GetBuff(BuffId buffId)
    {
        _buffDictionary.TryGetValue((int)buffId, out var buff);
        return buff;
    }
    
    public bool HasBuff(BuffId buffId)//检测是否有这种年纪的BuffId(最常用)
    {
        if (_buffDictionary.TryGetValue((int)buffId, out var buff))
        {
            // A buff flagged IsToDelete counts as absent.
            return !buff.IsToDelete;
        }
        else
        {
            return false;
        }
    }

    public bool HasBuff(BuffTagTypes buffTagTypes)
    {
        foreach (var buff in _buffDictionary.Values)
        {
            if (buff != null && buff.BuffTagType == buffTagTypes)
            {
                return true;
            }
        }

        return false;
    }

    public void ClearBuff()
    {
        foreach (KeyValuePair<int, Buff> buffKeyValuePair in _buffDictionary)
        {
            // Every EndAction runs before clearing. RemoveBuff runs none.
            if (buffKeyValuePair.Value.EndAction != null)
            {
                buffKeyValuePair.Value.EndAction();
            }
        }
        _buffDictionary.Clear();
    }
    
    public void RemoveBuff(BuffId buffId)
    {
        if (_buffDictionary.ContainsKey((int)buffId))
        {
            _buffDictionary.Remove((int)buffId);
        }
    }

    private void BuffArrCheck(Buff oldBuff, Buff newBuff)
    {
        // If the ids differ, the new buff is silently dropped.
        if (oldBuff.BuffId == newBuff.BuffId)//只有I类Buff相同才能进行下去，不同的Buff放最外面的方法
        {
            if (newBuff.BuffNumType == BuffNumTypes.Numbers) 
            {
                // A Numbers buff is stored as an extra entry under its own time key instead of
                // merging, or the next free key when one added in the same millisecond has it.
                while (_buffDictionary.ContainsKey(newBuff.DictionaryKey))
                    newBuff.DictionaryKey++;
                _buffDictionary.Add(newBuff.DictionaryKey, newBuff);
                return;
            }
            oldBuff.DealSameBuff(newBuff);
        }
    } //已有类Buff就处理

}
