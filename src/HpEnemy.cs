/*
 * Enemy whose health scales by the table's Ambulance value and whose kill drops one HpBag prop and
 * no currency, unless special mode is on.
 */
using UnityEngine;
using BaseClass;

public class HpEnemy : EnemyCarBase
{
    public override void Init()
    {
        HpPro = TableManager.Instance.EnemyHpTable.CurEnemyHpData.Ambulance / 100f;
        base.Init();
    }

    public override void PropDrop()
    {
        // In special mode the kill drops nothing at all.
        if (GameConfigManager.Instance.IsInSpecial)
        {
            return;
        }

        GameObject obj = ObjectPoolManager.Instance.NotSafePop(AssetController.Instance.PropPrefab.name);
        obj.GetComponent<Prop>().Init(EnumConfig.PropType.HpBag);
        obj.transform.position = new Vector3(transform.position.x, 0.5f, transform.position.z);
    }
}
