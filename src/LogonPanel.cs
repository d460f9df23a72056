using System.Collections.Generic;
using BaseClass;
using EnumConfig;
using FairyGUI;
using UnityEngine;
using XChange;

/// <summary>
/// Main menu: the level, the start button, the buttons to the four shops and the chests held.
/// </summary>
public class LogonPanel : BaseUi
{
    public GButton startBtn;
    public GButton MSBtn;
    public GButton ARBtn;
    public GButton JBtn;
    public GButton WSBtn;

    /// <summary>
    /// Chest type → its item in the chest list, one for each type held.
    /// </summary>
    public Dictionary<int, GButton> ChestItemDic = new Dictionary<int, GButton>();

    private GTextField _levelText;
    private GList _chestList;
    private GObject _jobRed;

    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.LogonPackge.ToString(), UiEnum.LogonPanel.ToString()).asCom;
        Center();
        modal = false;
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
        SetXY(0, 0);
        IsPlaySound = false;
    }

    public override void GetAllComponent()
    {
        startBtn = contentPane.GetChild("startBtn").asButton;
        MSBtn = contentPane.GetChild("MSBtn").asButton;
        ARBtn = contentPane.GetChild("ARBtn").asButton;
        JBtn = contentPane.GetChild("JBtn").asButton;
        WSBtn = contentPane.GetChild("WSBtn").asButton;
        _levelText = contentPane.GetChild("LevelText").asTextField;
        _chestList = contentPane.GetChild("ChestList").asList;
        _jobRed = contentPane.GetChild("JRedImg");
    }

    public override void OpenPanel()
    {
        base.OpenPanel();
        UpdateChest();
        UpdateRedDot();
    }

    public override void SetText()
    {
        _levelText.text = Singleton<TableManager>.Instance.LanguageTable.GetString(LanguageID.Text10231)
            .Replace("%d", Singleton<RoleDataManager>.Instance.CurLevel.ToString());
    }

    public override void AddEvent()
    {
        startBtn.onClick.Add(StartGame);
        MSBtn.onClick.Add(OpenModifiedShop);
        ARBtn.onClick.Add(OpenAircraft);
        JBtn.onClick.Add(OpenJop);
        WSBtn.onClick.Add(OpenWorkShop);
        _chestList.onClickItem.Add(OpenPreview);
    }

    public override void DelEvent()
    {
        startBtn.onClick.Remove(StartGame);
        MSBtn.onClick.Remove(OpenModifiedShop);
        ARBtn.onClick.Remove(OpenAircraft);
        JBtn.onClick.Remove(OpenJop);
        WSBtn.onClick.Remove(OpenWorkShop);
        _chestList.onClickItem.Remove(OpenPreview);
    }

    /// <summary>
    /// A run costs one fuel. When the tank is empty, UseCurrency opens GoShopPanel instead.
    /// </summary>
    private void StartGame()
    {
        SoundService.sharedInstance.PlayCilp(SoundType.Game_start, 0.5f);
        if (Singleton<RoleDataManager>.Instance.UseCurrency(CurrencyType.Gasoline, 1))
        {
            Singleton<GameConfigManager>.Instance.ChangeGameState(GameState.ClickStart);
        }
    }

    private void OpenModifiedShop()
    {
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.ModifiedShopPanel, UiLayer.Middle, UiPackageEnum.ModifiedShopPackge);
    }

    private void OpenAircraft()
    {
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.AircraftPanel, UiLayer.Middle, UiPackageEnum.AircraftPackage);
    }

    private void OpenJop()
    {
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.JopPanel, UiLayer.Middle, UiPackageEnum.JopPackage);
    }

    private void OpenWorkShop()
    {
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.WorkShopPanel, UiLayer.Middle, UiPackageEnum.WorkShopPackage);
    }

    /// <summary>
    /// The item's data is its chest type.
    /// </summary>
    private void OpenPreview(EventContext context)
    {
        int type = (int)((GObject)context.data).data;
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.PreviewPanel, UiLayer.Middle, UiPackageEnum.LogonPackge, type);
    }

    /// <summary>
    /// The red dot on the mission button shows while a normal or special mission can be claimed.
    /// </summary>
    public void UpdateRedDot()
    {
        _jobRed.visible = Singleton<MissionManager>.Instance.GetCompleteMission(2) != string.Empty;
    }

    /// <summary>
    /// Stores the chest won in the last run and pops its item into the list.
    /// </summary>
    public void ShowBoxOut(string chestId)
    {
        Singleton<RoleDataManager>.Instance.AddChestData(chestId);
        UpdateChest();
        GButton item = ChestItemDic[Singleton<TableManager>.Instance.chestTable.GetChestData(chestId).Type];
        item.SetScale(0, 0);
        item.TweenScale(new Vector2(1, 1), 0.3f);
    }

    /// <summary>
    /// Rebuilds the chest list: one item per chest type held, with the count held.
    /// </summary>
    public void UpdateChest()
    {
        _chestList.RemoveChildrenToPool();
        ChestItemDic.Clear();
        foreach (KeyValuePair<string, List<ChestData>> chests in Singleton<RoleDataManager>.Instance.ChestDataDic)
        {
            int type = int.Parse(chests.Key);
            GButton item = _chestList.AddItemFromPool().asButton;
            item.data = type;
            item.title = "x" + chests.Value.Count;
            item.GetChild("icon").asLoader.url = UIPackage.GetItemURL(UiPackageEnum.LogonPackge.ToString(),
                Singleton<TableManager>.Instance.chestTable.GetChestData(chests.Value[0].ID).Icon);
            ChestItemDic.Add(type, item);
        }
    }
}
