/*
 * Turns touches on the game UI's "touch" loader into EventCenter touch events, which
 * GameController listens to. Touches are dropped outside play or while more than one finger is
 * down. Also converts the mouse position to world space.
 */
using UnityEngine;
using BaseClass;
using FairyGUI;
using DG.Tweening;
using EnumConfig;
using EventType = BaseClass.EventType;


public class InputController : MonoBehaviour
{
    public UIPanel GameUi;
    public Camera PosCamera;
    public Light SunLight;
    public float ScreenToWorldPointZ = 8;
    public static InputController Instance;

    private void Start()
    {
        Instance = this;
        GameUi.ui.GetChild("touch").asLoader.onTouchBegin.Add(OnTouchBegin);
        GameUi.ui.GetChild("touch").asLoader.onTouchEnd.Add(OnTouchEnd);

        // The swipe gesture's move reports become GameUiTouchMove events.
        SwipeGesture gesture = new SwipeGesture(GameUi.ui.GetChild("touch").asLoader);
        gesture.onMove.Add(OnTouchMove);
    }

    /// <summary>
    /// Places the screen point ScreenToWorldPointZ units in front of PosCamera before converting it
    /// to world space.
    /// </summary>
    public Vector3 GetFingerPos()
    {
        return PosCamera.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, ScreenToWorldPointZ));
    }

    private void OnTouchBegin()
    {
        if (!Singleton<GameConfigManager>.Instance.IsInGame() || Stage.inst.touchCount > 1)
        {
            return;
        }
        EventCenter.Broadcast(EventType.GameUiTouchBegin);
    }

    private void OnTouchMove()
    {
        if (!Singleton<GameConfigManager>.Instance.IsInGame() || Stage.inst.touchCount > 1)
        {
            return;
        }
        EventCenter.Broadcast(EventType.GameUiTouchMove);
    }

    void OnTouchEnd()
    {
        if (!Singleton<GameConfigManager>.Instance.IsInGame() || Stage.inst.touchCount > 1)
        {
            return;
        }
        EventCenter.Broadcast(EventType.GameUiTouchEnd);
    }
}
