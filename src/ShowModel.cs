/*
 * Shows three car models side by side in slots pos[0] to pos[2] for the previous, current and next
 * car, and turns the middle one a little every frame. GetCarModel rebuilds all three around a car
 * id, while LastOne and NextOne shift the row by one, destroying the model that leaves and loading
 * the one that enters. Each of the three methods drops pending timers, returns the parent rotation
 * to zero, and sets isRotation again one second later through TimerController.
 */
using DG.Tweening;
using XChange;
using System.Collections.Generic;
using UnityEngine;

public class ShowModel : MonoBehaviour
{
    public Transform[] pos;
    public float angel = 0;
    /// <summary>
    /// Kept in slot order: index 0 left, 1 center (the one AutoRotation turns), 2 right; every
    /// method expects three entries once filled.
    /// </summary>
    public List<GameObject> modellist = new List<GameObject>();
    /// <summary>
    /// Set true by the one-second timers after each change.
    /// </summary>
    public bool isRotation = true;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        AutoRotation();
    }

    /// <summary>
    /// 获取车模
    /// </summary>
    /// <param name="carid"></param>
    public void GetCarModel(string carid)
    {
        // A turn still playing ends first, so its models are back in three slots.
        DOTween.Kill(transform, true);
        // Drops any pending re-enable timer, so only the one added below fires.
        TimerController.Instance.Remove(this);
        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        int id;
        // A non-numeric carid parses as 0, which the clamp below raises to fristCarid.
        int.TryParse(carid, out id);
        if (modellist.Count > 0)
        {
            for (int i = 0; i < 3; i++)
            {
                Destroy(modellist[i]);
            }
            modellist.Clear();
        }
        for (int i = 0; i < 3; i++)
        {
            // Loads id-1, id and id+1 clamped to the table's car range, so carid "5" gives 4, 5,
            // 6, while at fristCarid the left slot repeats the first car.
            int _id = id - 1 + i;
            _id = Mathf.Clamp(_id, TableManager.Instance.PlayerCarTable.fristCarid, TableManager.Instance.PlayerCarTable.endCarid);
            modellist.Add(AssetController.Instance.GetPlayerCarShowModel(_id.ToString()));
            modellist[i].transform.SetParent(pos[i]);
            modellist[i].layer = 5;
            modellist[i].transform.localPosition = new Vector3(0, 0, 0);
            modellist[i].transform.localRotation = Quaternion.Euler(new Vector3(0, 213, 0));
        }

        TimerController.Instance.AddDelayTimer(this, 1, () => isRotation = true, true, true);
        // The turning starts from the center model's preset y angle.
        angel = modellist[1].transform.localRotation.eulerAngles.y;
    }

    public void LastOne(string carid)
    {
        DOTween.Kill(transform, true);
        Destroy(modellist[2]);
        modellist.RemoveAt(2);
        TimerController.Instance.Remove(this);
        // Models move only after the 0.2 s turn back to zero finishes, but the removal happens
        // right away; a later call ends the turn first (above).
        transform.DOLocalRotate(new Vector3(0, 0, 0), 0.2f).OnComplete(() =>
        {
            int id;
            int.TryParse(carid, out id);
            // The two kept models move right into slots 1 and 2 and slide to x 0 over 0.5 s; the
            // new left model is carid-1, clamped between fristCarid and fristCarid+14 rather than
            // endCarid.
            for (int i = 0; i < 2; i++)
            {
                modellist[i].transform.SetParent(pos[i+1]);
                modellist[i].transform.DOLocalMoveX(0, 0.5f);
            }
            id -= 1;
            id = Mathf.Clamp(id, TableManager.Instance.PlayerCarTable.fristCarid, TableManager.Instance.PlayerCarTable.fristCarid+14);

            modellist.Insert(0, AssetController.Instance.GetPlayerCarShowModel(id.ToString()));
            modellist[0].transform.SetParent(pos[0]);
            modellist[0].layer = 5;
            modellist[0].transform.localPosition = new Vector3(0, 0, 0);
            modellist[1].transform.localRotation = Quaternion.Euler(new Vector3(0, 213, 0));
            modellist[0].transform.localRotation = Quaternion.Euler(new Vector3(0, 213, 0));
            modellist[2].transform.localRotation = Quaternion.Euler(new Vector3(0, 213, 0));

            TimerController.Instance.AddDelayTimer(this, 1, () => isRotation = true, true, true);
        }); 
    }

    public void NextOne(string carid)
    {
        DOTween.Kill(transform, true);
        Destroy(modellist[0]);
        modellist.RemoveAt(0);
        TimerController.Instance.Remove(this);
        transform.DOLocalRotate(new Vector3(0, 0, 0), 0.2f).OnComplete(() =>
        {
            int id;
            int.TryParse(carid, out id);
            // Mirror of LastOne: kept models move left into slots 0 and 1, and the new right model
            // is carid+1 in the same range. angel keeps its running value, so the new center model
            // takes that angle on the next Update.
            for (int i = 0; i < 2; i++)
            {
                modellist[i].transform.SetParent(pos[i]);
                modellist[i].transform.DOLocalMoveX(0, 0.5f);
            }
            id += 1;
            id = Mathf.Clamp(id, TableManager.Instance.PlayerCarTable.fristCarid, TableManager.Instance.PlayerCarTable.fristCarid + 14);

            modellist.Add(AssetController.Instance.GetPlayerCarShowModel(id.ToString()));
            modellist[2].transform.SetParent(pos[2]);
            modellist[2].layer = 5;
            modellist[2].transform.localPosition = new Vector3(0, 0, 0);
            modellist[1].transform.localRotation = Quaternion.Euler(new Vector3(0, 213, 0));
            modellist[2].transform.localRotation = Quaternion.Euler(new Vector3(0, 213, 0));
            modellist[0].transform.localRotation = Quaternion.Euler(new Vector3(0, 213, 0));

            TimerController.Instance.AddDelayTimer(this, 1, () => isRotation = true, true, true);
        });
    }

    /// <summary>
    /// 自动旋转
    /// </summary>
    public void AutoRotation()
    {
        if (isRotation && modellist.Count > 0)
        {
            // Adds 0.2 degrees per frame, so speed follows frame rate: 60 fps gives 12 degrees a
            // second.
            angel += 0.2f;
            modellist[1].transform.localRotation = Quaternion.Euler(new Vector3(0, angel, 0));
        }
    }
}
