/*
 * Mission pickup identified by a string prop id. Init subscribes Destroy to the Clear event, sets
 * movement and spin from PropBase, then fetches a pooled model by type and id; GetPropId hands
 * that id back.
 */
using BaseClass;
using UnityEngine;
using EventType = BaseClass.EventType;

public class MissionProp : PropBase
{
    private string _propId;

    public void Init(string propId)
    {
        PropType = EnumConfig.PropType.Mission;
        _propId = propId;
        EventCenter.AddListener(EventType.Clear, Destroy);
        IsInit = true;
        RandomSpeed();
        // RandomCircle follows RandomSpeed because the spin rate is derived from MoveSpeed's x.
        RandomCircle();
        SetModel();
    }

    public string GetPropId()
    {
        return _propId;
    }

    public void SetModel()
    {
        if (CurModel != null)
        {
            ObjectPoolManager.Instance.Push(CurModel);
        }
        CurModel = AssetController.Instance.GetPropModel(PropType, _propId);
        // With no model for this id the prop simply carries none and skips placement.
        if (CurModel == null) return;
        CurModel.transform.SetParent(transform);
        CurModel.transform.localPosition = Vector3.zero;
        CurModel.transform.localRotation = Singleton<GameConfigManager>.Instance.BaseRotation;
    }

    protected override void RandomCircle()
    {
        var spinSpeed = Random.Range(MoveSpeed.noScaleSpeed.x / _xStartSpeed[1] * 3f, MoveSpeed.noScaleSpeed.x / _xStartSpeed[1] * 4f);
        _circleSpeed = new Speed(spinSpeed, spinSpeed,0f);
        _circleSpeed.IsMileScale = false;
        _timerId = TimerController.Instance.AddTimer(gameObject, 0.02f, -1,
            () => { gameObject.transform.Rotate(_circleSpeed.speed); }, isTimeScale: true);
    }
}
