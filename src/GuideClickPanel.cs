/*
 * Invisible click layer for one guide step; GuidePanel opens it with the same argument array. It
 * places a square or circular hit graph over the highlighted component. When that graph is tapped,
 * or anywhere is tapped for a full-shield guide, it replays a click on the guided component,
 * completes the step and closes both guide panels. values[0] is the component to click, values[1]
 * the guide type, values[2] the event and values[4] the shape. Optional values[5] and values[6]
 * give the component to outline and a position offset.
 */
using BaseClass;
using FairyGUI;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuideClickPanel : BaseUi
{
    #region Enum Define
    #endregion

    #region Field Define

    /// <summary>
    /// 引导类型
    /// </summary>
    private GuideType _guideType;
    /// <summary>
    /// 指引的对象
    /// </summary>
    private GComponent _clickCom;
    /// <summary>
    /// 遮罩的对象
    /// </summary>
    private GComponent _showCom;
    /// <summary>
    /// 触发的是什么事件（目前只有模拟点击一种）
    /// </summary>
    private GuideEvent _guideEvent;

    /// <summary>
    /// 指引的图对象(方形)
    /// </summary>
    private GGraph _targetGraph;
    /// <summary>
    /// 方形对象
    /// </summary>
    private GGraph _squareClick;
    /// <summary>
    /// 圆形对象
    /// </summary>
    private GGraph _circleClick;
    /// <summary>
    /// 指引背景
    /// </summary>
    private GGraph _bg;
    #endregion

    private Vector2 _posMove = Vector2.zero;

    /// <summary>
    /// 面板初始化
    /// </summary>
    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.PublicPackage.ToString(), UiEnum.GuideClickPanel.ToString()).asCom;
        Center();
        modal = false;
        //与ui无缝衔接：
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
        // Pinned at the root origin, so the root coordinates computed in OpenPanel can be used as
        // local positions.
        SetXY(0, 0);
        //填充为不播放音效
        IsPlaySound = false;
    }

    public override void GetAllComponent()
    {
        base.GetAllComponent();
        _squareClick = contentPane.GetChild("SquareClick").asGraph;
        _circleClick = contentPane.GetChild("CircleClick").asGraph;
        _bg = contentPane.GetChild("BG").asGraph;
    }

    /// <summary>
    /// 打开窗口
    /// </summary>
    public override void OpenPanel(params object[] values)
    {
        base.OpenPanel();
        _clickCom = (GComponent)values[0];
        _guideType = (GuideType)values[1];
        _guideEvent = (GuideEvent)values[2];
        // Without a sixth value the outline covers the click target itself; without a seventh no
        // offset is applied.
        _showCom = values.Length >= 6 ? (GComponent)values[5] : _clickCom;
        _posMove = values.Length >= 7 ? (Vector2)values[6] : Vector2.zero;

        if ((ShowType)values[4] == ShowType.Square)//方形框
        {
            _targetGraph = _squareClick;
            _circleClick.visible = false;
            _squareClick.visible = true;

            _targetGraph.width = _showCom.width;
            _targetGraph.height = _showCom.height;
        }
        else
        {
            _targetGraph = _circleClick;
            _circleClick.visible = true;
            _squareClick.visible = false;

            // A circle uses the larger side for both dimensions, e.g. a 200 by 80 component gives
            // a 200 by 200 circle.
            float size = _showCom.width > _showCom.height ? _showCom.width : _showCom.height;
            _targetGraph.width = size;
            _targetGraph.height = size;
        }
        // Converts the outlined component's origin, shifted up by UiMoveDis, to root coordinates
        // and subtracts the offset. Half the width and height are then added to reach its centre,
        // e.g. an origin of (100, 300) and a size of 200 by 80 give (200, 340).
        Vector2 pos = _showCom.LocalToRoot(new Vector2(0, -Singleton<UIManager>.Instance.UiMoveDis), GRoot.inst) - _posMove;
        _targetGraph.position = new Vector2(pos.x + _showCom.width * 0.5f, pos.y + _showCom.height * 0.5f);
    }

    public override void AddEvent()
    {
        base.AddEvent();
        _squareClick.onClick.Add(OnTargetClick);
        _circleClick.onClick.Add(OnTargetClick);
        _bg.onClick.Add(OnAllClick);
    }

    public override void DelEvent()
    {
        base.DelEvent();
        _squareClick.onClick.Remove(OnTargetClick);
        _circleClick.onClick.Remove(OnTargetClick);
        _bg.onClick.Remove(OnAllClick);
    }

    /// <summary>
    /// 点击了指引对象
    /// </summary>
    /// <param name="eventContext"></param>
    private void OnTargetClick(EventContext eventContext)
    {
        TouchSuccess();
        // Stops the tap from bubbling further up the display tree once the step has been handled.
        eventContext.StopPropagation();
    }

    /// <summary>
    /// 点击了整个面板
    /// </summary>
    /// <param name="eventContext"></param>
    private void OnAllClick(EventContext eventContext)
    {
        //如果是全屏障碍
        if (_guideType == GuideType.OnlyFullShield)
        {
            // For other guide types a background tap does nothing, so only the hit graph advances
            // the step.
            TouchSuccess();
        }
    }

    /// <summary>
    /// 执行触屏了的响应事件
    /// </summary>
    private void TouchSuccess()
    {
        // _clickCom may be null, and then the step is only completed. ClickStepUi is the only
        // event that acts; any other value skips the replayed click.
        if (_clickCom != null)
        {
            switch (_guideEvent)
            {
                case GuideEvent.ClickStepUi:
                    _clickCom.onClick.Call();
                    break;
                default:
                    break;
            }
        }
        // The step is completed before both windows close. GuidePanel is closed here too because
        // it opened this panel.
        Singleton<GuideManager>.Instance.CompleteStepGuide();
        Singleton<UIManager>.Instance.CloseWindow(UiEnum.GuidePanel);
        Singleton<UIManager>.Instance.CloseWindow(UiEnum.GuideClickPanel);
    }

    #region Custom Function
    #endregion
}
