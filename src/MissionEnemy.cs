/*
 * Enemy tied to the current special mission: its health scales by the TaskCar value, and its kill
 * drops mission props carrying the mission's collect id instead of currency and regular props.
 */
using UnityEngine;
using BaseClass;

public class MissionEnemy : EnemyCarBase
{
    private string _propId;

    public override void Init()
    {
        HpPro = TableManager.Instance.EnemyHpTable.CurEnemyHpData.TaskCar / 100f;
        base.Init();
        _propId = MissionManager.Instance.CurSpecialMission.CollectPropId;
    }

    public override void PropDrop()
    {
        // A roll over 90 on 0..99 (91 to 99) gives two props, a 9% chance; otherwise one prop
        // drops.
        int num = Random.Range(0, 100) > 90 ? 2 : 1;
        for (int i = 0; i < num; i++)
        {
            GameObject obj = ObjectPoolManager.Instance.NotSafePop(AssetController.Instance.MissionPrefab.name);
            obj.GetComponent<MissionProp>().Init(MissionManager.Instance.CurSpecialMission.CollectPropId);
            obj.transform.position = new Vector3(transform.position.x, 0.5f, transform.position.z);
        }
    }
}
