/*
 * Runs the results screen: OpenPanel fills the level texts, tweens the level bar and, from level 4
 * on, the special-mission bar, counts up gold and diamonds, rolls a chest ID, then clears and
 * saves the run's mission data. When the level bar tween finishes, ShowTip reveals the tip and
 * arms a tap that closes the panel, opens the loading panel and saves; one second later it
 * broadcasts Clear and returns the game to the Normal state.
 */
using System;
using System.Collections.Generic;
using BaseClass;
using FairyGUI;
using UnityEngine;
using XChange;

public class ClearingPanel : BaseUi
{
    #region Component

    private GObject _onClickBack;

    private GComponent _levelWindow;
    private GProgressBar _levelBar;
    private GProgressBar _missionBar;
    private GLoader _icon;

    #endregion Component

    public int startValue;
    public int endValue;
    private static Action jz;


    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.ClearingPackage.ToString(), UiEnum.ClearingPanel.ToString()).asCom;

        Center();
        modal = false;
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
        SetXY(0, 0);
        IsPlaySound = false;
    }

    public override void GetAllComponent()
    {
        _levelWindow = contentPane.GetChild("DataWindow").asCom;
        _onClickBack = contentPane.GetChild("OnClick");
        _levelBar = _levelWindow.GetChild("LevelBar").asProgress;
        _missionBar = _levelWindow.GetChild("ChipBar").asProgress;
        _icon = _levelWindow.GetChild("Icon").asLoader;
    }

    public override void AddEvent()
    {
    }

    /// <summary>
    /// Clears every OnClick handler, including the CloseWindow that ShowTip adds, so a reopened
    /// panel does not stack handlers.
    /// </summary>
    public override void DelEvent()
    {
        _onClickBack.RemoveEventListeners();
    }


    public override void OpenPanel()
    {
        base.OpenPanel();
        SoundService.sharedInstance.PlayCilp(SoundType.Fight_level, 0.5f);
        _levelBar.GetChild("LevelText").asTextField.text = Singleton<TableManager>.Instance.LanguageTable
            .GetString(LanguageID.Text10231).Replace("%d", Singleton<RoleDataManager>.Instance.CurLevel.ToString());
        _levelWindow.GetChild("CurrentLevel").asTextField.text =
            (Singleton<RoleDataManager>.Instance.CurLevel - 1).ToString();
        _levelWindow.GetChild("NextLevel").asTextField.text = Singleton<RoleDataManager>.Instance.CurLevel.ToString();

        ShowLevelWindow();

        // Stays hidden until the level bar tween completes and ShowTip runs.
        contentPane.GetChild("TipText").visible = false;
        GameController.Instance.ChestId = Singleton<TableManager>.Instance.chestTable.GetRandomBox();
        Singleton<MissionManager>.Instance.ClearOneGameData();
        Singleton<MissionManager>.Instance.SaveMission();
    }

    private void CloseWindow()
    {
        Singleton<UIManager>.Instance.CloseWindow(UiEnum.ClearingPanel);
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.LoadPanel, UiLayer.High, UiPackageEnum.PublicPackage, 1);
        LocalDataTool.SaveData();
        // The Clear broadcast and the switch back to Normal happen only after the panel has closed
        // and data has been saved.
        TimerController.Instance.AddDelayTimer(contentPane, 1, () =>
        {
            EventCenter.Broadcast(BaseClass.EventType.Clear);
            Singleton<GameConfigManager>.Instance.ChangeGameState(EnumConfig.GameState.Normal);
        }, false, true);
    }

    private void ShowTip()
    {
        contentPane.GetChild("TipText").visible = true;
        _onClickBack.onClick.Add(CloseWindow);
        contentPane.GetTransition("ShowTip").Play();
        // Cancels any pending timer keyed on contentPane once the tip is shown.
        TimerController.Instance.Remove(contentPane);
    }

    private void ShowLevelWindow()
    {
        // The mission bar appears only when CurLevel is above 3.
        if (Singleton<RoleDataManager>.Instance.CurLevel > 3)
        {
            _icon.visible = true;
            _missionBar.visible = true;
            _icon.url = UIPackage.GetItemURL(UiPackageEnum.PublicPackage.ToString(),
                Singleton<TableManager>.Instance.PropTable
                    .GetProData(Singleton<MissionManager>.Instance.CurSpecialMission.CollectPropId).SourceId);
            _missionBar.value = 0;
            _missionBar.max = Singleton<MissionManager>.Instance.CurSpecialMission.Quest;
            // The clamped value is written back to the mission, so the bar cannot overshoot; for
            // example, Pro 12 with Quest 10 is stored and shown as 10.
            Singleton<MissionManager>.Instance.CurSpecialMission.Pro =
                Mathf.Clamp(Singleton<MissionManager>.Instance.CurSpecialMission.Pro, 0,
                    Singleton<MissionManager>.Instance.CurSpecialMission.Quest);
            _missionBar.TweenValue(Singleton<MissionManager>.Instance.CurSpecialMission.Pro, 1);
        }
        else
        {
            _icon.visible = false;
            _missionBar.visible = false;
        }

        _levelBar.value = 0;
        // Tweens over 1 s to max scaled by GetMilePro; ShowLevelComplete runs only when that tween
        // completes.
        _levelBar.TweenValue(_levelBar.max * GameController.Instance.GetMilePro(), 1).OnComplete(ShowLevelComplete);

        SoundService.sharedInstance.PlayCilp(SoundType.Fight_reward, 0.5f);
        Global.UpDateValue(_levelWindow.asCom.GetChild("GoldText"), 0.8f, 0, GameController.Instance.CurGold);
        Global.UpDateValue(_levelWindow.asCom.GetChild("ZSText"), 0.8f, 0, GameController.Instance.CurDiamond);
    }

    /// <summary>
    /// Called from the tween's OnComplete; ShowTip then arms the close tap.
    /// </summary>
    private void ShowLevelComplete()
    {
        _onClickBack.onClick.Remove(ShowLevelComplete);

        ShowTip();
    }

    private void ShowAdWindow()
    {
        TimerController.Instance.Remove(contentPane);
        TimerController.Instance.AddDelayTimer(contentPane, 1.5f, ShowTip, false, true);
        _onClickBack.onClick.Remove(ShowAdWindow);
    }
}
