/*
 * Feeds planar-shadow parameters every frame to the materials of this object's child mesh
 * renderers. Start collects one material per renderer into a list. Update then writes the object's
 * offset position, the sun light's forward direction, the plane, the fade settings and a fixed
 * falloff into each material. OnDestroy destroys those material instances. The list is built only
 * in Start, so ResetMMatList has to be called again after renderers are added or replaced.
 */
using System.Collections.Generic;
using UnityEngine;

public class Shadow : MonoBehaviour
{
    public Light Light;
    public Vector4 _ShadowPlane = new Vector4(0.0f, 1.0f, 0.0f, 0.0f);
    public Vector4 _ShadowFadeParams = new Vector4(0.4f, 1.26f, 0.8f, 0f);

    private List<Material> mMatList = new List<Material>();

    // Use this for initialization
    void Start()
    {
        ResetMMatList();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateShader();
    }

    public void ResetMMatList()
    {
        mMatList.Clear();
        MeshRenderer[] mrList = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mr in mrList)
        {
            if (mr == null)
            {
                continue;
            }
            // Renderer.material hands this renderer its own material copy, so values written later
            // affect only this object.
            mMatList.Add(mr.material);
        }
    }

    void OnDestroy()
    {
        // The per-renderer copies that Renderer.material made go with this object.
        mMatList.ForEach(Destroy);
    }

    void UpdateShader()
    {
        // For an object at (2, 1, 3), this sends (2, 0.5, 3, 0), because converting a Vector3 to a
        // Vector4 sets w to 0.
        Vector4 worldPos = transform.position - new Vector3(0, 0.5f, 0);
        Vector4 dir = InputController.Instance.SunLight.transform.forward;

        // Entries whose materials were destroyed elsewhere compare equal to null and are skipped.
        foreach (Material mat in mMatList)
        {
            if (mat == null)
            {
                continue;
            }
            mat.SetVector("_WorldPos", worldPos);
            mat.SetVector("_ShadowProjDir", dir);
            mat.SetVector("_ShadowPlane", _ShadowPlane);
            mat.SetVector("_ShadowFadeParams", _ShadowFadeParams);
            mat.SetFloat("_ShadowFalloff", 1.35f);
        }
    }
}
