/*
 * Derives the gasoline count and refill timing from one stored timestamp,
 * RoleDataManager.Instance.GasolineFullTime, which is the moment the tank will be full.
 * CountFullTime moves that timestamp, saves it and reschedules the local notification. The other
 * methods compare it with the current time in milliseconds and count one unit for each RecoverTime
 * interval.
 */
using BaseClass;
using LitJson;
using UnityEngine;
using Tool;

public class GasolineCountManager : Singleton<GasolineCountManager>
{
    /// <summary>
    /// 加油时间ms
    /// </summary>
    public long RecoverTime = 1800000L;

    /// <summary>
    /// 计算满能量情况下时间
    /// </summary>
    public long CountFullTime(int changeNum) 
    {
        long countTime = 0L;
        long curTime = Global.GetTime();
        if (RoleDataManager.Instance.CurGasoline >= RoleDataManager.Instance.MaxGasoline)
        {
            JPushTool.RemoveLocalNotification(NotiId.Gasoline);
            countTime = curTime;
        }
        else
        {
            countTime = RoleDataManager.Instance.GasolineFullTime;
            // While a refill is still in progress, changeNum shifts the full time by that many
            // intervals; one unit is 1,800,000 ms, so changeNum 2 adds an hour.
            if (countTime > 0 && countTime > curTime)
            {
                countTime += changeNum * this.RecoverTime;
            } 
            else
            {
                // Otherwise the countdown restarts from now: two missing units give now +
                // 3,600,000 ms.
                countTime = curTime + (RoleDataManager.Instance.MaxGasoline - RoleDataManager.Instance.CurGasoline) * this.RecoverTime;
            }
        }

        // The notification is rescheduled and the time saved only when the full time actually
        // changes, and none is scheduled for a tank already full. The notification delay is in
        // seconds.
        if (countTime != RoleDataManager.Instance.GasolineFullTime)
        {
            JPushTool.RemoveLocalNotification(NotiId.Gasoline);
            RoleDataManager.Instance.GasolineFullTime = countTime;
            if (countTime > curTime)
            {
                JPushTool.AddLocalNotification("10298", "10299", NotiId.Gasoline, (int)(RoleDataManager.Instance.GasolineFullTime - curTime) / 1000, 0, null);
            }
            LocalDataTool.SetSecretString("GasolineFullTime", RoleDataManager.Instance.GasolineFullTime.ToString());
        }
        
        return countTime;
    }

    public long GetNextRecoverTime() 
    {
        if (RoleDataManager.Instance.CurGasoline >= RoleDataManager.Instance.MaxGasoline)
        {
            return 0;
        }
        long fullTime = RoleDataManager.Instance.GasolineFullTime;
        // Time left until the next unit arrives: with the tank full in 4,000,000 ms, the remainder
        // of 400,000 ms is the wait.
        return (fullTime - Global.GetTime()) % RecoverTime;
    }

    public bool GetIsRecover() 
    {
        long fullTime = RoleDataManager.Instance.GasolineFullTime;
        long curTime = Global.GetTime();
        if (fullTime <= curTime)
        {
            return true;
        }
        // The division is done on longs, so 2,500,000 ms left gives 1 before Ceil, and number
        // becomes 2.
        int number = (int)Mathf.Ceil((fullTime - curTime) / this.RecoverTime) + 1;
        if ((number < (RoleDataManager.Instance.MaxGasoline - RoleDataManager.Instance.CurGasoline)))
        {
            return true;
        }
        return false;
    }

    public int GetCurGasoline() 
    {
        long fullTime = RoleDataManager.Instance.GasolineFullTime;
        long curTime = Global.GetTime();
        if (curTime >= fullTime)
        {
            // Once the full time has passed, the larger of the stored count and the maximum is
            // returned, so a count above the maximum is kept.
            return RoleDataManager.Instance.CurGasoline > RoleDataManager.Instance.MaxGasoline ? RoleDataManager.Instance.CurGasoline : RoleDataManager.Instance.MaxGasoline;
        }
        // With MaxGasoline 5 and 2,500,000 ms left, number is 1 + 1 = 2, so the returned count is
        // 3.
        int number = (int)(Mathf.Ceil((fullTime - curTime) / this.RecoverTime)) + 1;
        if (number > RoleDataManager.Instance.MaxGasoline)
        {
            LogTool.Warn("ChangeTime");
        }
        Debug.Log(RoleDataManager.Instance.MaxGasoline - RoleDataManager.Instance.CurGasoline + "  " + number);
        return RoleDataManager.Instance.MaxGasoline - number;
    }
}
