/*
 * Shows a loading screen whose mode comes from the first open argument: 0 for a scene load, any
 * other value for game end. In mode 0 the text stays until LoadSceneComplete runs, then a bar
 * fills over 1.5 seconds, and OnUpdate closes the panel once both flags are set. In mode 1 the
 * panel closes one second after showing, and HideComplete opens the clearing panel or calls
 * GameController.IsGuide, depending on the last game state.
 */
using UnityEngine;
using BaseClass;
using FairyGUI;
using XChange;

public class LoadPanel : BaseUi {
    private int _openType;
    private float _startTime;
    private bool _loadSceneComplete;
    private bool _proComplete;
    protected override void OnInit() {
        contentPane = UIPackage.CreateObject(UiPackageEnum.PublicPackage.ToString(), UiEnum.LoadPanel.ToString()).asCom;
        Center();
        modal = false;
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height-UIManager.Instance.UiMoveDis;
        SetXY(0, 0);
    }

    public override void OpenPanel(object[] values) {
        IsPlaySound = false;
        Show();
        _openType = (int) values[0];
        // A root height of 1624 gives -47, and 1332 gives -47 - 292/292*180 = -227.
        contentPane.GetChild("Black").asImage.y = -47 - (1624 - GRoot.inst.height) / 292 * 180;
        if (_openType == 0) {
            LoadScene();
        }
        else {
            GameEnd();
        }
    }

    public override void ClosePanel() {
        if (_openType == 0) {
            // 播放背景音乐
            SoundService.sharedInstance.PlayBGM("MainBGM");
        }

        // After closing, the load no longer counts as complete, so OnUpdate stops requesting the
        // close and the BGM is not started again; the type stays for HideComplete.
        _loadSceneComplete = false;
        base.ClosePanel();
    }

    private void LoadScene() {
        _startTime = Time.time;
        contentPane.GetChild("LoadingText").visible = true;
    }
    /// <summary>
    /// Called when the scene has loaded; OnUpdate also waits for the tween's completion flag before
    /// it closes the panel.
    /// </summary>
    public void LoadSceneComplete() {
        _loadSceneComplete = true;
        contentPane.GetChild("LoadingText").visible = false;
        var pro = contentPane.GetChild("loadPro").asProgress;
        pro.visible = true;
        pro.value = 0;
        pro.TweenValue(100, 1.5f).OnComplete(() => { _proComplete = true; });
    }

    protected override void OnUpdate() {
        base.OnUpdate();
        if (_openType == 0 && _loadSceneComplete && _proComplete) {
            UIManager.Instance.CloseWindow(UiEnum.LoadPanel);
        }
    }

    private void GameEnd() {
        contentPane.GetChild("loadPro").asProgress.visible = false;
    }
    protected override void ShowComplete() {
        base.ShowComplete();
        if (_openType == 1) {
            TimerController.Instance.AddDelayTimer(new GameObject(), 1, () => {
                UIManager.Instance.CloseWindow(UiEnum.LoadPanel);
            }, false, true);
        }
    }
    
    protected override void HideComplete() {
        base.HideComplete();
        //进入游戏检测是否有要执行的引导逻辑
        if (GuideManager.Instance.CheckIsGuide(GuideId.NewPlayer, 0)) {
            GuideManager.Instance.StartGuide(GuideId.NewPlayer);
        }
        if (_openType == 1) {
            if (BaseClass.Singleton<GameConfigManager>.Instance.LastGameState == EnumConfig.GameState.GameComplete) {
                UIManager.Instance.OpenWindow(UiEnum.CompletePanel, UiLayer.MiddleHigh, UiPackageEnum.ClearingPackage);
            }
            else {
                GameController.Instance.IsGuide();
            }
        }
    }
}
