/*
 * Road segment that scrolls at the configured base speed and carries a scene decoration, pooled
 * obstacles, an optional RPG id and an end sign. Start subscribes Clear and FullAttackKill: Clear
 * strips obstacles and the RPG id, FullAttackKill strips obstacles only within 25 units of the
 * player on z. When the player enters the trigger, a pending RPG id is spawned once, and the
 * segment with index 2 asks GameController to reset the road. ResetScene swaps in the current
 * scene's road model, creating it on first use, then rebuilds the decoration.
 */
using System.Collections.Generic;
using BaseClass;
using DG.Tweening;
using UnityEngine;
using EventType = BaseClass.EventType;

public class Road : MoveableGameObject
{
    private List<GameObject> _curObstacles = new List<GameObject>();
    private GameObject _curDecoration;
    public int _index = 0;
    public GameObject CurModel;
    /// <summary>
    /// Empty means no pending RPG; SetObstacle or SetRpg fill it, and the trigger or Clear empties
    /// it.
    /// </summary>
    private string _rpgId = string.Empty;
    private GameObject _endSign;

    private void Start()
    {
        MoveSpeed = new Speed(Singleton<GameConfigManager>.Instance.BaseSpeed);
        MoveSpeed.IsSpeedScale = true;
        EventCenter.AddListener(EventType.Clear, Clear);
        EventCenter.AddListener(EventType.FullAttackKill, FullAttackKill);
    }

    public void SetIndex(int index)
    {
        _index = index;
    }
    
    public void SetDecoration()
    {
        // Unity's bool check also skips a destroyed decoration.
        if (_curDecoration)
        {
            ObjectPoolManager.Instance.Push(_curDecoration);
        }
        _curDecoration = null;
        string path = string.Empty;
        if (GameController.Instance.CurSceneId == 0)
        {
            var num = Mathf.FloorToInt(GameController.Instance.GetMilePro() * 10f);
            // num is the progress in tenths; (num*10)%20 is 0 only for even num. Progress 0.47
            // gives num 4, so scene 0 takes the special decoration once per even step, remembered
            // in LastDecorationPro, and never at 10.
            if ((num * 10) % 20 == 0 && num != Singleton<RoadManager>.Instance.LastDecorationPro && num != 10)
            {
                Singleton<RoadManager>.Instance.LastDecorationPro = num;
                path = "Scene" + GameController.Instance.CurSceneId + "Decoration1";
            }
            else
            {
                path = "Scene" + GameController.Instance.CurSceneId + "Decoration0";
            }
        }
        else
        {
            // Scenes other than 0 have a single decoration name.
            path = "Scene" + GameController.Instance.CurSceneId + "Decoration";
        }
        _curDecoration = ObjectPoolManager.Instance.SafePopWithPath(path, RoadManager.DecorationSourcePath + path);
        _curDecoration.transform.SetParent(transform);
        _curDecoration.transform.localPosition = Vector3.zero;
    }

    public void SetObstacle()
    {
        // Old obstacles are pooled first, so outside the game the segment ends up empty.
        RemoveObstacle();
        if (!Singleton<GameConfigManager>.Instance.IsInGame()) return;
        // Overwrites _rpgId on every in-game call with whatever RoadManager supplies.
        Singleton<RoadManager>.Instance.GetObstacle(out string obstacle, out _rpgId);
        if (!string.IsNullOrEmpty(obstacle) && obstacle != "0")
        {
            // A colon-separated list such as A:0:B yields one obstacle per entry that is neither
            // empty nor 0, here two.
            var obstacleIds = ConvertUtils.GetStringListByString(obstacle, ':');
            obstacleIds.ForEach(id =>
            {
                if (!string.IsNullOrEmpty(id) && id != "0")
                {
                    GameObject cur = ObjectPoolManager.Instance.SafePopWithPath(id, RoadManager.ObstacleSourcePath + id);
                    cur.transform.SetParent(transform);
                    cur.transform.localPosition = Vector3.zero;
                    // Every direct child is activated, whatever state the pooled object returned
                    // in.
                    for (var i = 0; i < cur.transform.childCount; i++)
                    {
                        cur.transform.GetChild(i).gameObject.SetActive(true);
                    }

                    _curObstacles.Add(cur);
                }
            });
        }
    }

    public void SetEnd()
    {
        // IsShowEnd is shared by all segments; only the call that brings it to exactly 3 creates
        // the sign, so only that segment ever holds one.
        GameController.Instance.IsShowEnd++;
        if (GameController.Instance.IsShowEnd == 3)
        {
            _endSign = Instantiate(AssetController.Instance.GameEndSign);
            _endSign.transform.SetParent(transform);
            _endSign.transform.localPosition = Vector3.zero;
        }
    }

    public void SetRpg(string id)
    {
        _rpgId = id;
    }

    public void CancelEnd()
    {
        if (_endSign != null)
        {
            Destroy(_endSign);
        }
    }

    public void RemoveObstacle()
    {
        _curObstacles.ForEach(obstacle =>
        {
            // Obstacles already destroyed elsewhere are skipped, but the list is cleared either
            // way.
            if (obstacle)
            {
                ObjectPoolManager.Instance.Push(obstacle);
            }
        });
        _curObstacles.Clear();
    }

    public void RemoveDecoration()
    {
        if (_curDecoration)
        {
            ObjectPoolManager.Instance.Push(_curDecoration);
        }
        _curDecoration = null;
    }

    public void ResetScene()
    {
        string roadName = "Scene" + GameController.Instance.CurSceneId + "Road";
        GameObject cur;
        Transform findTrans = transform.Find(roadName);
        if (findTrans == null)
        {
            // Roads is indexed by scene id, so it needs an entry for each scene.
            cur = Instantiate(AssetController.Instance.Roads[GameController.Instance.CurSceneId]);
            // Named without the "(Clone)" suffix, so the next Find for this scene reuses it.
            cur.name = roadName;
            cur.transform.SetParent(transform);
            cur.transform.localPosition = Vector3.zero;
        }
        else
        {
            cur = findTrans.gameObject;
        }
        
        // CurModel must be set before the first ResetScene, as it is deactivated unconditionally;
        // when the found road is already current, the next line turns it back on.
        CurModel.SetActive(false);
        cur.SetActive(true);
        CurModel = cur;
        RemoveDecoration();
        RemoveObstacle();
        SetDecoration();
    }

    private void Clear()
    {
        RemoveObstacle();
        _rpgId = string.Empty;
    }

    private void FullAttackKill()
    {
        if (Mathf.Abs(transform.position.z - GameController.Instance.PlayerCar.transform.position.z) <= 25f)
        {
            RemoveObstacle();
        }
    }

    private void FixedUpdate()
    {
        // The offset applies once per physics step, so speed is per fixed step.
        transform.position += MoveSpeed.speed;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag(EnumConfig.TagConfig.Player))
        {
            if (_rpgId != string.Empty)
            {
                GameController.Instance.CreateRpg(_rpgId);
                // Clearing the id makes the RPG spawn on the first entry only.
                _rpgId = string.Empty;
            }

            if (_index == 2)
            {
                GameController.Instance.ResetRoad();
            }
        }
    }

    public static void ItemFly(GameObject item, int type)
    {
        // type 0 keeps the spin signs and sends the item left; any other type mirrors the y and z
        // spin and sends it right.
        int sign = type == 0 ? 1 : -1;
        // x spin lies between -15 and -20 per tick.
        var x = Random.Range(-150f, -200f) / 10f;
        var y = (Random.Range(10f, 20f) * sign) / 10f;
        var z = (Random.Range(30f, 50f) * sign) / 10f;
        var speed = new Speed(x, y, z);
        speed.IsMileScale = false;
        speed.IsSpeedScale = false;
        var moveX = type == 0 ? Random.Range(-1.5f, -0.5f) : Random.Range(0.5f, 1.5f);
        // The spin timer runs 50 ticks of 0.02 alongside a 0.8 linear move up 3 to 4, back 8 and
        // sideways.
        TimerController.Instance.AddTimer(item, 0.02f, 50, () => { item.transform.Rotate(speed.speed);}, true);
        item.transform.DOMove(item.transform.position + new Vector3(moveX, Random.Range(3f, 4f), -8f), 0.8f).SetEase(Ease.Linear);
    }
}
