/*
 * Enemy whose health scales by the BanknoteCar value; its drops are the base currency and prop
 * rolls.
 */
using UnityEngine;
using BaseClass;

public class MoneyEnemy : EnemyCarBase //金钱类型车辆
{
    public override void Init()
    {
        HpPro = TableManager.Instance.EnemyHpTable.CurEnemyHpData.BanknoteCar / 100f;
        base.Init();
    }

    //道具掉落
    public override void PropDrop()
    {
        base.PropDrop();
    }
}
