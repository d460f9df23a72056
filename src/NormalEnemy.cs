/*
 * Standard enemy whose health scales by the OrdinaryEnemy value and which swaps in a car model
 * chosen by the player's current enemy id on every Init.
 */
using UnityEngine;
using BaseClass;

public class NormalEnemy : EnemyCarBase
{
    public GameObject CurCarModel;//模型

    //初始化
    public override void Init()
    {
        HpPro = TableManager.Instance.EnemyHpTable.CurEnemyHpData.OrdinaryEnemy / 100f;
        base.Init();
        SetMode();
    }

    //设置车辆模型
    private void SetMode()
    {
        // Returns the model from the previous pool cycle before fetching a new one, which is
        // placed at the car's origin with the base rotation.
        if (CurCarModel != null)
        {
            ObjectPoolManager.Instance.Push(CurCarModel);
        }

        CurCarModel = AssetController.Instance.GetEnemyCarModel(RoleDataManager.Instance.CurEnemyId);
        CurCarModel.transform.SetParent(transform);
        CurCarModel.transform.localPosition = Vector3.zero;
        CurCarModel.transform.localRotation = GameConfigManager.Instance.BaseRotation;
    }
}
