/*
 * Shows a health fraction by sliding the horizontal offset of the bar's texture.
 */
using UnityEngine;

public class HpBar : MonoBehaviour
{
    public MeshRenderer Bar;

    private float _pro;
    private float _minOffset = 0.09f;
    private float _maxOffset = 0.52f;
    public float Pro
    {
        get
        {
            return _pro;
        }

        set
        {
            _pro = value;
            SetShow(value);
        }
    }

    private void SetShow(float value)
    {
        // Pro 1 maps to offset 0.09 and Pro 0 maps to 0.52; e.g. 0.5 gives 0.52 - 0.5*0.43 =
        // 0.305.
        Bar.material.SetTextureOffset("_MainTex", new Vector2(_maxOffset - value * (_maxOffset - _minOffset), 0));
    }
}
