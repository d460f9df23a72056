/*
 * Highlights a guide target by masking the panel with a square or circular graph. Over 0.25
 * seconds the graph shrinks from a large size onto the target, and then an optional callback runs.
 * OpenPanel reads the same argument array as GuideClickPanel and uses values[3] as the callback.
 * It then opens GuideClickPanel on the high layer with that array, so taps are handled there.
 */
using BaseClass;
using DG.Tweening;
using FairyGUI;
using System;
using UnityEngine;

public class GuidePanel : BaseUi
{
    /// <summary>
    /// 指引的对象
    /// </summary>
    private GComponent _clickCom;
    /// <summary>
    /// 遮罩的对象
    /// </summary>
    private GComponent _showCom;
    /// <summary>
    /// 动画播放完毕后的回调
    /// </summary>
    private Action _showComAction;
    /// <summary>
    /// 指引的图对象(方形)
    /// </summary>
    private GGraph _targetGraph;
    /// <summary>
    /// 指引对象的类型（方形或者圆形）
    /// </summary>
    private ShowType _showType;

    /// <summary>
    /// 方形对象
    /// </summary>
    private GGraph _square;
    /// <summary>
    /// 圆形对象
    /// </summary>
    private GGraph _circle;
    /// <summary>
    /// 指引背景
    /// </summary>
    private GGraph _bg;

    private Vector2 _posMove = Vector2.zero;

    /// <summary>
    /// 面板初始化
    /// </summary>
    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.PublicPackage.ToString(), UiEnum.GuidePanel.ToString()).asCom;
        Center();
        modal = false;
        //与ui无缝衔接：
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
        SetXY(0, 0);
        //填充为不播放音效
        IsPlaySound = false;
    }

    public override void GetAllComponent()
    {
        base.GetAllComponent();
        _square = contentPane.GetChild("SquareGuide").asGraph;
        _circle = contentPane.GetChild("CircleGuide").asGraph;
        _bg = contentPane.GetChild("BG").asGraph;
    }

    /// <summary>
    /// 打开窗口
    /// </summary>
    public override void OpenPanel(params object[] values)
    {
        base.OpenPanel();
        _showComAction = (Action)values[3];
        _clickCom = (GComponent)values[0];
        _showType = (ShowType)values[4];
        _showCom = values.Length >= 6 ? (GComponent)values[5] : _clickCom;
        _posMove = values.Length >= 7 ? (Vector2)values[6] : Vector2.zero;

        if (_showType == ShowType.Square)//方形框
        {
            _targetGraph = _square;
            _circle.visible = false;
            _square.visible = true;
            ShowAni(_showCom.width, _showCom.height);
        }
        else
        {
            _targetGraph = _circle;
            _circle.visible = true;
            _square.visible = false;

            float size = _showCom.width > _showCom.height ? _showCom.width : _showCom.height;
            ShowAni(size, size);
        }
        // Clips the content pane to the chosen graph, so the visible area follows the shrinking
        // shape.
        contentPane.mask = _targetGraph.displayObject;
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.GuideClickPanel, UiLayer.High, UiPackageEnum.PublicPackage, values);
    }

    /// <summary>
    /// 展示动画
    /// </summary>
    /// <param name="endWidth"></param>
    /// <param name="endHeight"></param>
    private void ShowAni(float endWidth, float endHeight)
    {
        // Uses the same centring as GuideClickPanel, so the mask and the hit area line up.
        Vector2 pos = _showCom.LocalToRoot(new Vector2(0, -Singleton<UIManager>.Instance.UiMoveDis), GRoot.inst) - _posMove;
        _targetGraph.position = new Vector2(pos.x + _showCom.width * 0.5f, pos.y + _showCom.height * 0.5f);
        // Starts at 750 by 1624 for a square and 1624 by 1624 for a circle, then tweens to the
        // target size. Only the height tween's completion fires the callback, which is then
        // cleared, so it runs at most once per assignment.
        _targetGraph.width = _showType == ShowType.Square ? 750 : 1624;
        _targetGraph.height = 1624;
        DOTween.To(() => { return _targetGraph.width; }, x => { _targetGraph.width = x; }, endWidth, 0.25f);
        DOTween.To(() => { return _targetGraph.height; }, x => { _targetGraph.height = x; }, endHeight, 0.25f)
            .onComplete = () =>
            {
                _showComAction?.Invoke();
                _showComAction = null;
            };
    }

    #region Custom Function
    #endregion
}
