using BaseClass;
using EnumConfig;
using FairyGUI;
using XChange;
using EventType = BaseClass.EventType;

/// <summary>
/// Opens 2 s after the car is destroyed, with the timers frozen. Gems buy a revive; giving up or
/// letting the countdown run out ends the run.
/// </summary>
public class ResurgencePanel : BaseUi
{
    /// <summary>
    /// Gems for one revive: the 10 a new player starts with pay for exactly one.
    /// </summary>
    private const int Price = 10;

    /// <summary>
    /// Seconds to decide.
    /// </summary>
    private const int CountDownTime = 5;

    private GTextField _countDownText;
    private GButton _resurgenceBtn;
    private GButton _giveUpBtn;
    private int _leftTime;
    private int _timerId;

    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.ClearingPackage.ToString(), UiEnum.ResurgencePanel.ToString()).asCom;
        Center();
        modal = false;
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
        SetXY(0, 0);
        IsPlaySound = false;
    }

    public override void GetAllComponent()
    {
        _countDownText = contentPane.GetChild("CountDownText").asTextField;
        _resurgenceBtn = contentPane.GetChild("ResurgenceBtn").asButton;
        _giveUpBtn = contentPane.GetChild("GiveUpBtn").asButton;
    }

    public override void SetText()
    {
        contentPane.GetChild("PriceText").text = Price.ToString();
    }

    public override void OpenPanel()
    {
        base.OpenPanel();
        // The top bar shows the gems to pay with; UseCurrency and the shop need it open.
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.TopPanel, UiLayer.MiddleHigh, UiPackageEnum.Null);
        _leftTime = CountDownTime;
        _countDownText.text = _leftTime.ToString();
        // Game time stands still here, so the countdown runs on unscaled time, once a second.
        _timerId = TimerController.Instance.AddTimer(contentPane, 1f, CountDownTime, CountDown, false, 1f);
    }

    public override void ClosePanel()
    {
        base.ClosePanel();
        TimerController.Instance.Remove(_timerId);
        Singleton<UIManager>.Instance.CloseWindow(UiEnum.TopPanel);
    }

    public override void AddEvent()
    {
        _resurgenceBtn.onClick.Add(Resurgence);
        _giveUpBtn.onClick.Add(GiveUp);
        EventCenter.AddListener(EventType.ResurgenceResume, ResumeCountDown);
    }

    public override void DelEvent()
    {
        _resurgenceBtn.onClick.Remove(Resurgence);
        _giveUpBtn.onClick.Remove(GiveUp);
        EventCenter.RemoveListener(EventType.ResurgenceResume, ResumeCountDown);
    }

    private void CountDown()
    {
        _leftTime--;
        _countDownText.text = _leftTime.ToString();
        if (_leftTime <= 0)
        {
            GiveUp();
        }
    }

    /// <summary>
    /// Without enough gems UseCurrency opens GoShopPanel, and the countdown waits until that
    /// panel or the shop closes (ResurgenceResume).
    /// </summary>
    private void Resurgence()
    {
        SoundService.sharedInstance.PlayCilp(SoundType.Button_click, 0.5f);
        if (!Singleton<RoleDataManager>.Instance.UseCurrency(CurrencyType.Diamond, Price))
        {
            TimerController.Instance.Pause(_timerId);
            return;
        }
        GameController.Instance.ResurgenceTimes++;
        Singleton<UIManager>.Instance.CloseWindow(UiEnum.ResurgencePanel);
        GameController.Instance.PlayerCar.GetComponent<Player>().Resurgence();
        // Undoes the death: FailedGame left InGame for GameEnd, and the timers were stopped.
        Singleton<GameConfigManager>.Instance.ChangeGameState(GameState.InGame);
        TimerController.Instance.TimeScale = 1;
    }

    private void GiveUp()
    {
        Singleton<UIManager>.Instance.CloseWindow(UiEnum.ResurgencePanel);
        GameController.Instance.EndGame();
    }

    private void ResumeCountDown()
    {
        TimerController.Instance.Resume(_timerId);
    }
}
