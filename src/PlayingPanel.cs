/*
 * In-game HUD showing the HP bar, gold, score and level progress. OnInit registers the panel on
 * UIManager as PlayingPanel so gameplay code can push values through the Update methods. OpenPanel
 * resets every display to its starting value and starts the BGM track. The fields used by all
 * these methods are set in GetAllComponent.
 */
using BaseClass;
using DG.Tweening;
using FairyGUI;
using UnityEngine;

/// <summary>
/// the playing panel
/// </summary>
public class PlayingPanel : BaseUi
{
    private GTextField _goldText;
    private GTextField _curScoreText;
    private GTextField _levelText;
    private GProgressBar _levelPro;
    private GProgressBar _hpPro;

    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.PlayingPackage.ToString(), UiEnum.PlayingPanel.ToString()).asCom;
        Center();
        modal = false;
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
        // This reference is what lets callers elsewhere reach UpdateScore, UpdateGold and
        // UpdateHpPro.
        Singleton<UIManager>.Instance.PlayingPanel = this;
        IsPlaySound = false;
    }

    public override void OpenPanel()
    {
        base.OpenPanel();
        // Starts at full HP, zero gold, zero score and an empty level bar.
        _hpPro.pro = 1;
        _goldText.text = "0";
        _curScoreText.text = "0";
        _levelPro.pro = 0;
        _levelText.text = Singleton<RoleDataManager>.Instance.CurLevel.ToString();
        XChange.SoundService.sharedInstance.PlayBGM("BGM");


    }

    public override void GetAllComponent()
    {
        _hpPro = contentPane.GetChild("HPbar").asProgress;
        _goldText = contentPane.GetChild("MoneyTextComponent").asCom.GetChild("GoldText").asTextField;
        GComponent levelCom = contentPane.GetChild("LevelComponent").asCom;
        _levelPro = levelCom.GetChild("LevelProgressBar").asProgress;
        // The level text sits inside the progress bar component, not directly in levelCom.
        _levelText = _levelPro.GetChild("LevelText").asTextField;
        _curScoreText = levelCom.GetChild("ScoreText").asTextField;
    }
    public void UpdateScore(float score, float levelPro)
    {
        // The score is scaled by 1000 and floored before formatting; for example, 1.2345 becomes
        // 1234.
        _curScoreText.text = Global.SetNum(((long)Mathf.Floor(score* 1000)).ToString());
        _levelPro.pro = levelPro;
    }

    public void UpdateGold(string gold)
    {
        _goldText.text = gold;
    }

    public void UpdateHpPro(float hpPro)
    {
        _hpPro.pro = hpPro;
    }

}
