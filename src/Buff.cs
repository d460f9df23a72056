/*
 * Defines buff data: each buff carries an id, tag, count type, effect type, a deletion flag and an
 * end callback, and derives a dictionary key from its id, or from BuffManager.CurTime in
 * milliseconds for Numbers buffs. BuffManager stores buffs by that key and, when an entry already
 * sits under the new buff's id, hands the newcomer to the stored buff's DealSameBuff. NormalBuff
 * ignores such duplicates. TimeBuff keeps an absolute EndTime that the manager's tick compares
 * with CurTime to expire it, and merges duplicates by extending or refreshing that end.
 */
using System;
using UnityEngine;

public abstract class Buff  //Buff基类
{
    public int DictionaryKey;   //Buff的键值（根据BuffNumType和BuffManager.CurTime得到）
    public bool IsToDelete;     //是否准备要把自己删掉了
    public BuffId BuffId;       //Buff自己的BuffId（唯一）
    public Action EndAction;    //Buff状态失效时会进行EndAction执行的操作
    public BuffTagTypes BuffTagType;      //Buff类别名（Buff类别推荐使用枚举）
    public BuffNumTypes BuffNumType;      //表示这个Buff可以存活多少个1个\多个
    public BuffEffectTypes BuffEffectType;       //表示该Buff的作用范畴
    
    public Buff(BuffId buffId, Action endAction) //Buff构造
    {
        IsToDelete = false;
        
        this.BuffId = buffId;
        EndAction = endAction;
        
        BuffNumType = BuffNumTypes.OnlyOne;
        BuffTagType = BuffTagTypes.All;
        BuffEffectType = BuffEffectTypes.AtkInt;

        // BuffNumType was set to OnlyOne just above, so this always yields (int)buffId; a subclass
        // that switches to Numbers afterwards gets a time key only through ChangeBuffId.
        DictionaryKey = BuffNumType == BuffNumTypes.Numbers ? (int)(BuffManager.CurTime * 1000) : (int)buffId;
    }

    public abstract void DealSameBuff(Buff newBuff);//抽象方法，用于处理相同BuffId的Buff（你也可以都存在或者不存在 这里都没有强制要求，如果判断了BuffNumType系统会自动根据是否创建新施加一个独一无二的Id名来创建新Id到字典中，如果不是Numbers你要自己处理相同Buff不存在，正常的BuffManager会遍历这边如果你Id不变就会创建两个相同Id的Buff，一个出一个进还是会覆盖的，所以麻烦写上IsToDelete = false;)

    public void ChangeBuffId(BuffId buffId)
    {
        this.BuffId = buffId;
        // Uses the current BuffNumType, so a Numbers buff gets a millisecond time key here:
        // CurTime 12.3456 gives 12345.
        DictionaryKey = BuffNumType == BuffNumTypes.Numbers ? (int)(BuffManager.CurTime * 1000) : (int)buffId;
    }
}

public class NormalBuff : Buff //普通类Buff，继承自Buff基类
{
    public NormalBuff(BuffId buffId, Action endAction) : base(buffId, endAction)
    {
        
    } 

    public override void DealSameBuff(Buff newBuff)
    {

    }
}

public class TimeBuff : Buff //时间类Buff，继承自Buff基类
{
    public BuffExistTypes BuffExistType;
    
    public float EndTime;       //持续到BuffManager.CurTime为多少时终结
    public float Duration;      //原本持续Buff持续了多少时间
    
    /// <summary>
    /// time is a duration in CurTime units, not an end time.
    /// </summary>
    public TimeBuff(BuffId buffId, Action endAction, float time) : base(buffId, endAction)
    {
        SetTime(time);
    } //需传一个duration(持续时间，在构建时计算endTime)

    public void SetTime(float duration)
    {
        Duration = duration;
        // EndTime is absolute on BuffManager.CurTime.
        EndTime = BuffManager.CurTime + Duration;
    }//时间类Buff设置endTime的方法

    public override void DealSameBuff(Buff newBuff)//相同时间类Buff处理方式有三种
    {
        // Only the two listed modes change EndTime; any other BuffExistType keeps the current end.
        // newBuff must be a TimeBuff or the casts throw.
        switch (BuffExistType)
        {
            case BuffExistTypes.Accumulation:
                // Adds the full new duration to the old end: EndTime 10 plus duration 5 gives 15,
                // however close to expiry the old buff is.
                EndTime += ((TimeBuff)newBuff).Duration;
                break;
            case BuffExistTypes.Refresh:
                float tempEndTime = BuffManager.CurTime + ((TimeBuff)newBuff).Duration;
                // Keeps the later of the two ends: CurTime 8, EndTime 10 and duration 5 give 13,
                // while duration 1 leaves 10.
                EndTime = EndTime > tempEndTime ? EndTime : tempEndTime;
                break;
        }
    }
}
