using BaseClass;
using FairyGUI;
using XChange;

/// <summary>
/// Asks for a rating. Once rated, the option window's rate button goes away for good.
/// </summary>
public class RatePanel : BaseUi
{
    private GButton _rateBtn;
    private GButton _closeBtn;

    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.OptionPackage.ToString(), UiEnum.RatePanel.ToString()).asCom;
        Center();
        modal = false;
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
        SetXY(0, 0);
    }

    public override void GetAllComponent()
    {
        _rateBtn = contentPane.GetChild("RateNowBtn").asButton;
        _closeBtn = contentPane.GetChild("CloseBtn").asButton;
    }

    public override void AddEvent()
    {
        _rateBtn.onClick.Add(Rate);
        _closeBtn.onClick.Add(CloseWindow);
    }

    public override void DelEvent()
    {
        _rateBtn.onClick.Remove(Rate);
        _closeBtn.onClick.Remove(CloseWindow);
    }

    /// <summary>
    /// OptionPanel leaves its rate button out once "IsShowRateBtn" is set, and drops it now if
    /// it is open.
    /// </summary>
    private void Rate()
    {
        LocalDataTool.SetSecretString("IsShowRateBtn", "1");
        OptionPanel optionPanel = Singleton<UIManager>.Instance.GetOpenedWindow<OptionPanel>(UiEnum.OptionPanel);
        if (optionPanel != null)
        {
            optionPanel.RateSuccess();
        }
        CloseWindow();
    }

    private void CloseWindow()
    {
        SoundService.sharedInstance.PlayCilp(SoundType.Button_click, 0.5f);
        Singleton<UIManager>.Instance.CloseWindow(UiEnum.RatePanel);
    }
}
