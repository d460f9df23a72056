/*
 * Shows one funnel model under this object. SetFunnelModel looks up the funnel's table data, loads
 * its prefab by source id, places it at a fixed offset and angle, and slides it in along local Z.
 * If a model is already shown, the old one first slides back to z = 2, and the new one is created
 * only when that tween completes.
 */
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using BaseClass;

public class FunnelShow : MonoBehaviour
{
    GameObject go;
    void Start()
    {

    }

    void Update()
    {
    }

    public void SetFunnelModel(int id)
    {
        FunnelData data = Singleton<TableManager>.Instance.FunnelTable.GetFunnelData(id);
        if (go != null)
        {
            go.transform.DOLocalMoveZ(2f, 0.5f).onComplete = () =>
            {
                Destroy(go);
                go = Instantiate(Resources.Load($"Prefab/Funnel/Show/{data.SourceId}") as GameObject, transform);
                // The new model starts at z = -2, so the tween below moves it 2 units forward to z
                // = 0 over half a second.
                go.transform.localPosition = new Vector3(0f, 0.175f, -2);
                go.transform.localRotation = Quaternion.Euler(new Vector3(0, -60, 0));
                go.transform.DOLocalMoveZ(0f, 0.5f);
            };
        }
        else
        {
            go = Instantiate(Resources.Load($"Prefab/Funnel/Show/{data.SourceId}") as GameObject, transform);
            go.transform.localPosition = new Vector3(0f, 0.175f, -2);
            go.transform.localRotation = Quaternion.Euler(new Vector3(0, -60, 0));
            go.transform.DOLocalMoveZ(0f, 0.5f);
        }
    }
}
