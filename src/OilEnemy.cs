/*
 * Tank-truck enemy whose destruction spreads to nearby cars: after the normal destroy, each other
 * enemy car within 4 units gets FireEnemy.OilCarAttack if it has that component, or is destroyed
 * outright.
 */
using UnityEngine;

public class OilEnemy : EnemyCarBase
{
    public override void Init()
    {
        // The table value is a percentage, so 150 becomes 1.5.
        HpPro = BaseClass.Singleton<TableManager>.Instance.EnemyHpTable.CurEnemyHpData.TankTruck / 100f ;
        base.Init();
        _destorySound = SoundType.Explosion_2;
    }

    public override void CarDestroy()
    {
        // Nearby oil cars call CarDestroy on each other, so this early return for a car already
        // destroyed is what ends a chain.
        if (!IsFullShow || IsDestroy)
            return;
        base.CarDestroy();
        FindOtherCar();
    }

    private void FindOtherCar()
    {
        GameObject[] carList = GameObject.FindGameObjectsWithTag(EnumConfig.TagConfig.EnemyCar);
        for (int i = carList.Length - 1; i >= 0; i--)
        {
            GameObject car = carList[i];
            if (car != null && car != gameObject)
            {
                float dis = (this.gameObject.transform.position - car.transform.position).magnitude;
                if (dis < 4)
                {
                    if (car.GetComponent<FireEnemy>() != null)
                    {
                        car.GetComponent<FireEnemy>().OilCarAttack();
                    }
                    else
                    {
                        car.GetComponent<EnemyCarBase>().CarDestroy();
                    }

                }

            }
        }
    }
}
