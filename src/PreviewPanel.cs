using System.Collections.Generic;
using BaseClass;
using EnumConfig;
using FairyGUI;
using XchangeAd;

/// <summary>
/// Preview of the first chest held of one type (values[0], an int chest type), with its reward
/// ranges. Watching a rewarded ad opens it.
/// </summary>
public class PreviewPanel : BaseUi
{
    /// <summary>
    /// False while an ad is playing, so one tap opens one chest.
    /// </summary>
    public bool CanPlayAD;

    public GComponent previewWindow;

    private int _chestType;
    private GLoader _chestIcon;
    private GTextField _nameText;
    private GList _rdList;
    private GButton _openBtn;
    private GButton _closeBtn;

    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.LogonPackge.ToString(), UiEnum.PreviewPanel.ToString()).asCom;
        Center();
        modal = false;
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
        SetXY(0, 0);
    }

    public override void GetAllComponent()
    {
        previewWindow = contentPane.GetChild("PreviewWindow").asCom;
        _chestIcon = previewWindow.GetChild("ChestIcon").asLoader;
        _nameText = previewWindow.GetChild("NameText").asTextField;
        _rdList = previewWindow.GetChild("RDList").asList;
        _openBtn = previewWindow.GetChild("OpenBtn").asButton;
        _closeBtn = previewWindow.GetChild("CloseBtn").asButton;
    }

    public override void OpenPanel(params object[] values)
    {
        base.OpenPanel(values);
        _chestType = (int)values[0];
        CanPlayAD = true;
        previewWindow.visible = true;
        List<ChestData> chests = Singleton<RoleDataManager>.Instance.GetChestData(_chestType);
        // GoShopPanel may ask for a type that is not held; there is nothing to show then.
        if (chests == null)
        {
            return;
        }
        ChestData chest = chests[0];
        _chestIcon.url = UIPackage.GetItemURL(UiPackageEnum.LogonPackge.ToString(),
            Singleton<TableManager>.Instance.chestTable.GetChestData(chest.ID).Icon);
        _nameText.text = Singleton<TableManager>.Instance.LanguageTable.GetString(chest.NameID);
        _rdList.RemoveChildrenToPool();
        // Each range is [min, max] under a currency id.
        foreach (KeyValuePair<string, List<long>> range in chest.RewardRangeDic)
        {
            Singleton<UIManager>.Instance.AddReward(_rdList, range.Value[1], (CurrencyType)int.Parse(range.Key), 1,
                true, range.Value[0]);
        }
    }

    public override void AddEvent()
    {
        _openBtn.onClick.Add(PlayAD);
        _closeBtn.onClick.Add(CloseWindow);
    }

    public override void DelEvent()
    {
        _openBtn.onClick.Remove(PlayAD);
        _closeBtn.onClick.Remove(CloseWindow);
    }

    private void CloseWindow()
    {
        Singleton<UIManager>.Instance.CloseWindow(UiEnum.PreviewPanel);
    }

    /// <summary>
    /// The ad answers later, when this panel may be closed already (GoShopPanel closes it at
    /// once), so the chest type is kept for the answer.
    /// </summary>
    public void PlayAD()
    {
        if (!CanPlayAD)
        {
            return;
        }
        CanPlayAD = false;
        int type = _chestType;
        AdsGroupController.Instance.ShowRewardedAd(isWatched =>
        {
            CanPlayAD = true;
            if (isWatched)
            {
                OpenChest(type);
            }
        });
    }

    /// <summary>
    /// Grants the first chest of this type its rolled rewards, removes it from the chests held,
    /// saves, and shows the rewards flying to the top bar.
    /// </summary>
    private void OpenChest(int type)
    {
        List<ChestData> chests = Singleton<RoleDataManager>.Instance.GetChestData(type);
        if (chests == null)
        {
            return;
        }
        ChestData chest = chests[0];
        Dictionary<int, long> rewards = new Dictionary<int, long>();
        foreach (long[] reward in chest.rewardList)
        {
            Singleton<RoleDataManager>.Instance.AddCurrency((CurrencyType)reward[0], reward[1]);
            rewards.Add((int)reward[0], reward[1]);
        }
        chests.RemoveAt(0);
        // An emptied type is dropped: every list left in ChestDataDic has a chest.
        if (chests.Count == 0)
        {
            Singleton<RoleDataManager>.Instance.ChestDataDic.Remove(type.ToString());
        }
        Singleton<RoleDataManager>.Instance.SaveChest();
        LocalDataTool.SaveData();

        Singleton<UIManager>.Instance.CloseWindow(UiEnum.PreviewPanel);
        // As in ShopPanel: AcquirePanel flies the rewards to the top bar and closes after 1.5 s.
        Singleton<UIManager>.Instance.PreSetText(rewards);
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.AcquirePanel, UiLayer.Middle, UiPackageEnum.PublicPackage, rewards);
        TimerController.Instance.AddDelayTimer(contentPane, 1.5f, () =>
        {
            Singleton<UIManager>.Instance.CloseWindow(UiEnum.AcquirePanel);
        }, false, true);
        LogonPanel logonPanel = Singleton<UIManager>.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel);
        if (logonPanel != null)
        {
            logonPanel.UpdateChest();
        }
    }
}
