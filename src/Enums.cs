/// <summary>
/// Chest types; the numbers are GiftBox Type values.
/// </summary>
public enum AddType
{
    Oil = 0,
    Gold = 1,
    Diamond = 2,
    Chip = 3,
}

/// <summary>
/// Reward type codes of the table strings, the same numbers as EnumConfig.CurrencyType.
/// </summary>
public enum RewardType
{
    Money = 50001,
    Diamond = 50002,
    Chip = 50003,
    Truck = 50004,
}

/// <summary>
/// Names are the keys of the saved guide history: don't rename.
/// </summary>
public enum GuideId
{
    Null,
    NewPlayer,
    Modified,
    Aircraft,
    MissionComplete,
    SpecialMission,
    SpecialProp1,
    SpecialProp2,
    SpecialProp3,
    BuyNewCar,
}

public enum GuideType
{
    Target,
    Any,
    OnlyFullShield,
}

public enum GuideEvent
{
    Null,
    ClickStepUi,
    OnClick = ClickStepUi,  // a guide's click presses the highlighted target
}

public enum ShowType
{
    Square,
    Circle,
}

/// <summary>
/// Names are the panel class names and their FairyGUI component names.
/// </summary>
public enum UiEnum
{
    AcquirePanel,
    AircraftPanel,
    ChangeSceneMaskPanel,
    ClearingPanel,
    CompletePanel,
    GoShopPanel,
    GuideClickPanel,
    GuidePanel,
    JopPanel,
    LoadPanel,
    LogonPanel,
    ModifiedShopPanel,
    OptionPanel,
    PausePanel,
    PlayingPanel,
    PreparePanel,
    PreviewPanel,
    RatePanel,
    ResurgencePanel,
    ShopPanel,
    TopPanel,
    WorkShopPanel,
}

/// <summary>
/// Draw order of the windows, lowest first.
/// </summary>
public enum UiLayer
{
    Lowest,
    Low,
    Middle,
    MiddleHigh,
    High,
    Highest,
}

/// <summary>
/// Names are the FairyGUI package names under Resources/FairyGui/. Null: already loaded.
/// </summary>
public enum UiPackageEnum
{
    PublicPackage,
    LogonPackge,
    ClearingPackage,
    PausePackage,
    PlayingPackage,
    PreparePackage,
    ShopPackage,
    OptionPackage,
    AircraftPackage,
    ModifiedShopPackge,
    JopPackage,
    WorkShopPackage,
    Null,
}

/// <summary>
/// Buff dictionary keys.
/// </summary>
public enum BuffId
{
    Resurgence = 1,
    LeftFunnel,
    RightFunnel,
    AtkBuff,
    FastRunBuff,
    StartFastRunBuff,
    MagnetBuff,
    SpecialPropBuff,
}

public enum BuffTagTypes
{
    All,
    FastRun,
    AtkBuff,
}

public enum BuffNumTypes
{
    OnlyOne,
    Numbers,
}

public enum BuffExistTypes
{
    Refresh,
    Accumulation,
    Add,
}

public enum BuffEffectTypes
{
    AtkInt,
}

/// <summary>
/// Names are the clip names under Resources/Sound/Cilp/.
/// </summary>
public enum SoundType
{
    Button_click,
    Car_egun_upgrade,
    Car_hp_upgrade,
    Car_mgun_upgrade,
    Car_switch,
    Caveat2,
    Explosion_1,
    Explosion_2,
    Fight_again,
    Fight_bullet,
    Fight_get_RD,
    Fight_get_attack,
    Fight_get_coins,
    Fight_get_gems,
    Fight_get_hp,
    Fight_get_item,
    Fight_get_magnet,
    Fight_get_sprint,
    Fight_level,
    Fight_reward,
    Fight_win,
    Game_start,
    Get_coins,
    Get_gems,
    RD_upgrade,
    Work_upgrade,
}

/// <summary>
/// Local notification ids.
/// </summary>
public enum NotiId
{
    Gasoline = 1,
}

/// <summary>
/// Language table ids named in code.
/// </summary>
public static class LanguageID
{
    public const string Text10231 = "10231";
    public const string Text10272 = "10272";
}
