/*
 * Shows the player's gasoline, gold, diamond and chip counts in a top bar, with a button and a tap
 * area per currency that open the shop for that currency, plus an options button. OnInit builds
 * the pane and attaches one hidden effect per currency. GetAllComponent caches the widgets and
 * fills every counter. OpenPanel starts a timer that drives gasoline recovery through
 * UpdateGasoline until ClosePanel removes it. Counters read RoleDataManager values when
 * UpdateCurrency or ShowUpdateCurrency is called after a balance changes.
 */
using System.Collections.Generic;
using BaseClass;
using FairyGUI;
using XChange;

public class TopPanel : BaseUi
{
    private GTextField _oilText;
    private GTextField _goldText;
    private GTextField _diamondText;
    private GTextField _chipText;
    private GButton _oilBtn;
    private GButton _goldBtn;
    private GButton _diamondBtn;
    private GButton _chipBtn;
    private GGraph onClick01;
    private GGraph onClick02;
    private GGraph onClick03;
    private GGraph onClick04;
    public GGroup chipGroup;
    /// <summary>
    /// Maps each currency to its icon image; it is filled in OnInit, so running OnInit again would
    /// throw on the duplicate keys.
    /// </summary>
    public Dictionary<EnumConfig.CurrencyType, GImage> currencyDic = new Dictionary<EnumConfig.CurrencyType, GImage>();
    /// <summary>
    /// Effect wrappers created by AddCurrencyEffect, keyed by currency; each effect starts
    /// inactive.
    /// </summary>
    public Dictionary<EnumConfig.CurrencyType, GoWrapper> currentyEffectDic = new Dictionary<EnumConfig.CurrencyType, GoWrapper>();
    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.LogonPackge.ToString(), UiEnum.TopPanel.ToString())
            .asCom;
        Center();
        modal = false;
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - UIManager.Instance.UiMoveDis;
        SetXY(0, 0);
        currencyDic.Add(EnumConfig.CurrencyType.Gasoline, contentPane.GetChild("Icon01").asImage);
        currencyDic.Add(EnumConfig.CurrencyType.Gold, contentPane.GetChild("Icon02").asImage);
        currencyDic.Add(EnumConfig.CurrencyType.Diamond, contentPane.GetChild("Icon03").asImage);
        currencyDic.Add(EnumConfig.CurrencyType.Chip, contentPane.GetChild("Icon04").asImage);
        IsPlaySound = false;
        // Indices 1 to 4 map to gasoline, gold, diamond and chip in AddCurrencyEffect.
        for (int i = 1; i < 5; i++)
        {
            AddCurrencyEffect(i);
        }
    }

    public override void OpenPanel()
    {
        base.OpenPanel();
        // Registers UpdateGasoline on a 0.5 interval while the panel is open; the timer is keyed
        // by contentPane and this method, which ClosePanel must pass unchanged to remove it.
        TimerController.Instance.AddTimer(contentPane, 0.5f, -1, UpdateGasoline);
        // Each opening instantiates a new copy of the diamond effect and sets it into holder03b.
        DiamondEffect();
    }

    public override void ClosePanel()
    {
        base.ClosePanel();
        TimerController.Instance.Remove(contentPane, UpdateGasoline);
    }

    public override void GetAllComponent()
    {
        chipGroup = contentPane.GetChild("ChipGroup").asGroup;
        _oilText = contentPane.GetChild("GLText").asTextField;
        _goldText = contentPane.GetChild("CPText").asTextField;
        _diamondText = contentPane.GetChild("ZSText").asTextField;
        _chipText = contentPane.GetChild("ChipText").asTextField;
        _oilBtn = contentPane.GetChild("GLAddBtn").asButton;
        _goldBtn = contentPane.GetChild("CPAddBtn").asButton;
        _diamondBtn = contentPane.GetChild("ZSAddBtn").asButton;
        _chipBtn = contentPane.GetChild("ChipAddBtn").asButton;
        onClick01 = contentPane.GetChild("OnClick01").asGraph;
        onClick02 = contentPane.GetChild("OnClick02").asGraph;
        onClick03 = contentPane.GetChild("OnClick03").asGraph;
        onClick04 = contentPane.GetChild("OnClick04").asGraph;
        // CurrencyType.Null falls to the default branch, so this first fill writes all four
        // counters.
        UpdateCurrency(EnumConfig.CurrencyType.Null);
    }

    public override void AddEvent()
    {
        contentPane.GetChild("OptionBth").asButton.onClick.Add(OpenOptionWindow);
        _oilBtn.onClick.Add(() => { OpenShopWindow(AddType.Oil); });
        onClick01.onClick.Add(() => { OpenShopWindow(AddType.Oil); });
        _goldBtn.onClick.Add(() => { OpenShopWindow(AddType.Gold); });
        onClick02.onClick.Add(() => { OpenShopWindow(AddType.Gold); });
        _diamondBtn.onClick.Add(() => { OpenShopWindow(AddType.Diamond); });
        onClick03.onClick.Add(() => { OpenShopWindow(AddType.Diamond); });
        _chipBtn.onClick.Add(() => { OpenShopWindow(AddType.Chip); });
        onClick04.onClick.Add(() => { OpenShopWindow(AddType.Chip); });
    }

    public override void DelEvent()
    {
        contentPane.GetChild("OptionBth").asButton.onClick.Remove(OpenOptionWindow);
        // The click handlers were added as lambdas, which cannot be removed by reference, so all
        // listeners on these objects are dropped instead.
        _oilBtn.RemoveEventListeners();
        onClick01.RemoveEventListeners();
        _goldBtn.RemoveEventListeners();
        onClick02.RemoveEventListeners();
        _diamondBtn.RemoveEventListeners();
        onClick03.RemoveEventListeners();
        _chipBtn.RemoveEventListeners();
        onClick04.RemoveEventListeners();
    }

    public void DiamondEffect()
    {
        GoWrapper wrapper = new GoWrapper();
        var effectResources = UnityEngine.Resources.Load("Effect/Prefab/" + "Special_ui_1000");
        UnityEngine.GameObject effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(effectResources);
        effect.SetActive(true);
        GGraph obj = contentPane.GetChild($"holder{3:00}b").asGraph;
        wrapper.wrapTarget = effect;
        obj.SetNativeObject(wrapper);
    }

    /// <summary>
    /// Refreshes one counter from RoleDataManager, or all four for Null or any unlisted type. For
    /// diamonds it hands Global.UpDateValue the current balance plus num and the current balance:
    /// 100 diamonds with num 20 give 120 and 100. The other currencies ignore num.
    /// </summary>
    public void UpdateCurrency(EnumConfig.CurrencyType currencyType, long num = 0)
    {
        switch (currencyType)
        {
            case EnumConfig.CurrencyType.Diamond:
                Global.UpDateValue(_diamondText, 1,
                    RoleDataManager.Instance.Diamond + num, RoleDataManager.Instance.Diamond);
                break;
            case EnumConfig.CurrencyType.Gold:
                _goldText.text = Global.SetNum(RoleDataManager.Instance.Gold.ToString());
                break;
            case EnumConfig.CurrencyType.Gasoline:
                // At zero gasoline the text is left alone, since UpdateGasoline shows a recovery
                // countdown there instead.
                if (RoleDataManager.Instance.CurGasoline > 0)
                {
                    _oilText.text =
                        RoleDataManager.Instance.CurGasoline + "/" + RoleDataManager.Instance.MaxGasoline;
                }
                break;
            case EnumConfig.CurrencyType.Chip:
                _chipText.text =
                    Global.SetNum(RoleDataManager.Instance.Chip.ToString());
                break;
            default:
                _oilText.text =
                    RoleDataManager.Instance.CurGasoline + "/" + RoleDataManager.Instance.MaxGasoline;
                _goldText.text = Global.SetNum(RoleDataManager.Instance.Gold.ToString());
                _diamondText.text = Global.SetNum(RoleDataManager.Instance.Diamond.ToString());
                _chipText.text = Global.SetNum(RoleDataManager.Instance.Chip.ToString());
                break;
        }
    }
    /// <summary>
    /// Works like UpdateCurrency, but for gold, diamonds and chips it passes the balance minus num
    /// and the current balance to Global.UpDateValue: 500 gold with num 50 give 450 and 500. Its
    /// default branch refreshes gasoline, gold and diamonds but not chips.
    /// </summary>
    public void ShowUpdateCurrency(EnumConfig.CurrencyType currencyType, long num)
    {
        switch (currencyType)
        {
            case EnumConfig.CurrencyType.Diamond:
                Global.UpDateValue(_diamondText, 1,
                    RoleDataManager.Instance.Diamond - num, RoleDataManager.Instance.Diamond);
                break;
            case EnumConfig.CurrencyType.Gold:
                Global.UpDateValue(_goldText, 1,
                    RoleDataManager.Instance.Gold - num, RoleDataManager.Instance.Gold);
                break;
            case EnumConfig.CurrencyType.Gasoline:
                if (RoleDataManager.Instance.CurGasoline > 0)
                {
                    _oilText.text =
                        RoleDataManager.Instance.CurGasoline + "/" + RoleDataManager.Instance.MaxGasoline;
                }
                break;
            case EnumConfig.CurrencyType.Chip:
                Global.UpDateValue(_chipText, 1,
                    RoleDataManager.Instance.Chip - num, RoleDataManager.Instance.Chip);
                break;
            default:
                _oilText.text =
                    RoleDataManager.Instance.CurGasoline + "/" + RoleDataManager.Instance.MaxGasoline;
                _goldText.text = Global.SetNum(RoleDataManager.Instance.Gold.ToString());
                _diamondText.text = Global.SetNum(RoleDataManager.Instance.Diamond.ToString());
                break;
        }
    }

    /// <summary>
    /// Runs on the panel timer. Nothing happens at or above the maximum, or when GasolineFullTime
    /// is 0; otherwise each call for which GasolineCountManager reports a recovery adds one unit
    /// and redraws the counter.
    /// </summary>
    protected void UpdateGasoline()
    {
        if (RoleDataManager.Instance.CurGasoline < RoleDataManager.Instance.MaxGasoline)
        {
            long fulltime = RoleDataManager.Instance.GasolineFullTime;

            if (fulltime == 0)
                return;
            if (GasolineCountManager.Instance.GetIsRecover())
            {
                RoleDataManager.Instance.CurGasoline++;
                UpdateCurrency(EnumConfig.CurrencyType.Gasoline);
                UnityEngine.Debug.Log(RoleDataManager.Instance.CurGasoline);
            }

            // With no gasoline left, the counter shows the time to the next recovery instead:
            // GetNextRecoverTime is divided by 1000 and formatted by GetFormatBySecond with
            // argument 3.
            if (RoleDataManager.Instance.CurGasoline <= 0)
            {
                _oilText.text = Tool.DateTool.Instance.GetFormatBySecond(GasolineCountManager.Instance.
                    GetNextRecoverTime()/1000,3);
            }
        }
    }

    /// <summary>
    /// The plus button and the tap area of a currency both call this, passing that currency's
    /// AddType on to the shop window.
    /// </summary>
    public void OpenShopWindow(AddType addType)
    {
        SoundService.sharedInstance.PlayCilp(SoundType.Button_click, 0.5f);
        UIManager.Instance.OpenWindow(UiEnum.ShopPanel, UiLayer.Middle, UiPackageEnum.ShopPackage, addType);
    }

    public void OpenOptionWindow()
    {
        SoundService.sharedInstance.PlayCilp(SoundType.Button_click, 0.5f);
        UIManager.Instance.OpenWindow(UiEnum.OptionPanel, UiLayer.Highest, UiPackageEnum.OptionPackage);
    }

    /// <summary>
    /// Loads the effect prefab for index 1 to 4 and names its holder with two-digit padding (index
    /// 2 gives holder02). It scales the effect to 1.2 and keeps it inactive, then wraps it into
    /// that holder graph and records the wrapper under its currency.
    /// </summary>
    public void AddCurrencyEffect(int index)
    {
        GoWrapper wrapper = new GoWrapper();
        string effectName = string.Empty;
        string container = string.Empty;
        EnumConfig.CurrencyType currency = EnumConfig.CurrencyType.Null;
        switch (index)
        {
            case 1:
                effectName = "Special_ui_1002_1";
                container = $"holder{1:00}";
                currency = EnumConfig.CurrencyType.Gasoline;
                break;
            case 2:
                effectName = "Special_ui_1002_2";
                container = $"holder{2:00}";
                currency = EnumConfig.CurrencyType.Gold;
                break;
            case 3:
                effectName = "Special_ui_1002_3";
                container = $"holder{3:00}";
                currency = EnumConfig.CurrencyType.Diamond;
                break;
            case 4:
                effectName = "Special_ui_1002_4";
                container = $"holder{4:00}";
                currency = EnumConfig.CurrencyType.Chip;
                break;
        }
        var effectResources = UnityEngine.Resources.Load("Effect/Prefab/" + effectName);
        UnityEngine.GameObject effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(effectResources);
        effect.transform.localScale = new UnityEngine.Vector3(1.2f, 1.2f, 1.2f);
        effect.SetActive(false);
        GGraph obj = contentPane.GetChild(container).asGraph;
        wrapper.wrapTarget = effect;
        obj.SetNativeObject(wrapper);
        // Add throws if the same currency is registered twice, so each index may be used only once
        // per panel.
        currentyEffectDic.Add(currency, wrapper);
    }
}
