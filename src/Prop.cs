/*
 * Generic pickup of a given PropType. Init subscribes Destroy to the Clear event and sets
 * movement, model and spin, and for the Special type starts cycling the model's texture. Destroy
 * also removes the object's timers from TimerController.
 */
using BaseClass;
using UnityEngine;
using EventType = BaseClass.EventType;

public class Prop : PropBase
{
    public void Init(EnumConfig.PropType propType) 
    {
        EventCenter.AddListener(EventType.Clear, Destroy);
        IsInit = true;
        PropType = propType;
        RandomSpeed();
        SetModel();
        RandomCircle();
        RandomTex();
    }

    public void SetModel()
    {
        if (CurModel != null)
        {
            ObjectPoolManager.Instance.Push(CurModel);
        }
        // This class looks models up by type alone, with an empty id.
        CurModel = AssetController.Instance.GetPropModel(PropType, string.Empty);
        if (CurModel == null)
        {
            Debug.Log(PropType);
            return;
        }
        CurModel.transform.SetParent(transform);
        CurModel.transform.localPosition = Vector3.zero;
        CurModel.transform.localRotation = Singleton<GameConfigManager>.Instance.BaseRotation;
    }
    
    public override void Destroy()
    {
        base.Destroy();
        TimerController.Instance.Remove(gameObject);
    }

    private void RandomTex()
    {
        // Only Special props animate; the rest keep the model's own texture.
        if (PropType != EnumConfig.PropType.Special) return;
        // Must run after SetModel, which supplies CurModel.
        var meshRenderer = CurModel.GetComponent<MeshRenderer>();
        var matPropertyBlock = new MaterialPropertyBlock();
        meshRenderer.GetPropertyBlock(matPropertyBlock);
        int index = 0;
        TimerController.Instance.AddTimer(gameObject, 0.3f, -1, () =>
        {
            matPropertyBlock.SetTexture("_MainTex", AssetController.Instance.GetShaiziTex(index));
            meshRenderer.SetPropertyBlock(matPropertyBlock);
            // index cycles 0 to 4, so five textures repeat every five 0.3 ticks.
            index = index >= 4 ? 0 : index + 1;
        }, true);
    }
}
