/*
 * Panel shown for a currency type that maps gold, diamond, chip or gasoline to a shop category, a
 * language key and a chest icon, and offers two ways out. The shop button closes this panel and
 * opens the shop with that category. The open button calls PlayAD through a briefly opened preview
 * panel. When no playing panel is open, ChangeData fills the reward list from the logon panel's
 * chest entries; otherwise the chest group is hidden. OpenPanel sets addType, and both button
 * handlers read it later, so the buttons act on the currency from the latest opening.
 */
using BaseClass;
using FairyGUI;
using System.Collections.Generic;
using UnityEngine;

public class GoShopPanel : BaseUi
{
    #region Enum Define

    #endregion

    #region Constant Define

    #endregion

    #region Field Define
    /// <summary>
    /// 前往商店按钮
    /// </summary>
    private GButton GoToShopBtn;

    /// <summary>
    /// 商店类型
    /// </summary>
    private AddType addType;

    /// <summary>
    /// 宝箱类型
    /// </summary>
    private GTextField typeText;

    /// <summary>
    /// 宝箱Icon
    /// </summary>
    private GLoader ChestIcon;

    /// <summary>
    /// 奖励列表
    /// </summary>
    private GList RDList;

    /// <summary>
    /// 开宝箱
    /// </summary>
    private GButton OpenBtn;

    private GGroup ItemGroup;

    private GGroup ItemGroup02;

    #endregion

    #region UI Function
    /// <summary>
    /// The FullScreen graph is sized to the root height minus the UI manager's vertical offset, so
    /// it ends where the shifted UI ends.
    /// </summary>
    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.PublicPackage.ToString(), UiEnum.GoShopPanel.ToString()).asCom;
        Center();
        modal = false;
        //与ui无缝衔接：
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
    }

    public override void OpenPanel(params object[] values)
    {
        base.OpenPanel(values);
       // values[0] must be a CurrencyType. A value outside the four cases leaves addType unchanged
       // from the previous opening and both strings empty, so the language lookup gets an empty
       // key.
       EnumConfig.CurrencyType currencyType = (EnumConfig.CurrencyType)values[0];
       string typeTextKey = string.Empty;
       string iconName = string.Empty;
       switch (currencyType)
        {
            case EnumConfig.CurrencyType.Gold:
                addType = AddType.Gold;
                typeTextKey = "10286";
                iconName = "Giftbox_1001";
                break;
            case EnumConfig.CurrencyType.Diamond:
                addType = AddType.Diamond;
                typeTextKey = "10287";
                iconName = "Giftbox_1002";
                break;
            case EnumConfig.CurrencyType.Chip:
                addType = AddType.Chip;
                typeTextKey = "10288";
                iconName = "Giftbox_1003";

                break;
            case EnumConfig.CurrencyType.Gasoline:
                addType = AddType.Oil;
                typeTextKey = "10289";
                iconName = "Giftbox_1000";

                break;
        }
       typeText.text = Singleton<TableManager>.Instance.LanguageTable.GetString(typeTextKey);
        // Clears rewards left from a previous opening; the true argument disposes the removed
        // items.
        RDList.RemoveChildren(0, -1, true);
        // During play the logon panel is not consulted. The item group moves to a third of the
        // panel height and the second group is hidden, the same layout as ChangeData's no-chest
        // branch.
        if(!Singleton<UIManager>.Instance.IsWindowOpen(UiEnum.PlayingPanel))
        ChangeData(iconName);
        else
        {
            ItemGroup.SetXY(0, contentPane.height / 3);
            ItemGroup02.visible = false;
        }
    }

    public override void GetAllComponent()
    {
        GoToShopBtn = contentPane.GetChild("GoShopBtn").asButton;
        typeText = contentPane.GetChild("TypeText").asTextField;
        ChestIcon = contentPane.GetChild("ChestIcon").asLoader;
        RDList = contentPane.GetChild("RDList").asList;
        OpenBtn = contentPane.GetChild("OpenBtn").asButton;
        ItemGroup = contentPane.GetChild("ItemGroup").asGroup;
        ItemGroup02 = contentPane.GetChild("ItemGroup2").asGroup;
    }

    /// <summary>
    /// The shop handler is a lambda, so DelEvent cannot remove it by reference and uses
    /// RemoveEventListeners, which clears every listener on that button. The other two handlers are
    /// named methods and are removed one by one.
    /// </summary>
    public override void AddEvent()
    {
        GoToShopBtn.onClick.Add(() => { OpenShop(addType); });

        contentPane.GetChild("BG").onClick.Add(CloseWindow);
        OpenBtn.onClick.Add(OpencChest);
    }

    public override void DelEvent()
    {
        GoToShopBtn.RemoveEventListeners();
        contentPane.GetChild("BG").onClick.Remove(CloseWindow);
        OpenBtn.onClick.Remove(OpencChest);
    }



    /// <summary>
    /// 跳转商城界面
    /// </summary>
    public void OpenShop(AddType addType)
    {
        // Closes this panel first, then passes addType as the shop window's argument.
        Singleton<UIManager>.Instance.CloseWindow(UiEnum.GoShopPanel);
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.ShopPanel, UiLayer.Middle, UiPackageEnum.ShopPackage, addType);
    }
    /// <summary>
    /// 关闭窗口
    /// </summary>

    public void CloseWindow()
    {
        // Broadcasts ResurgenceResume before closing, so listeners of that event resume when the
        // background is tapped.
        EventCenter.Broadcast(BaseClass.EventType.ResurgenceResume);

        Singleton<UIManager>.Instance.CloseWindow(UiEnum.GoShopPanel);

    }

    #endregion

    #region Custom Function
    /// <summary>
    /// Fills the chest reward preview for addType from LogonPanel's chest list. iconName is the chest icon
    /// item name in the logon package. Expects LogonPanel to be open, because its window is used
    /// directly.
    /// </summary>
    public void ChangeData(string iconName)
    {
        LogonPanel logonPanel = Singleton<UIManager>.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel);

        // The dictionary is keyed by addType's integer value; the loop below does work only for
        // the entry whose key matches.
        if (logonPanel.ChestItemDic.ContainsKey((int)addType))
        {
            foreach (var chestItem in logonPanel.ChestItemDic)
            {
                if (chestItem.Key == (int)addType)
                {
                    ItemGroup02.visible = true;
                    // With a chest, the item group sits at a fifth of the panel height, leaving
                    // room for the now visible chest group.
                    ItemGroup.SetXY(0, contentPane.height / 5);
                    ChestIcon.url = UIPackage.GetItemURL(UiPackageEnum.LogonPackge.ToString(), iconName);


                    // Takes the first chest data for this key and replaces it with what
                    // UpdateChestData returns for its ID. Each RewardRangeDic entry then becomes a
                    // reward: the key is parsed as a currency type, and Value[1] and Value[0] are
                    // passed as the two amounts.
                    ChestData chestData = Singleton<RoleDataManager>.Instance.GetChestData(chestItem.Key)[0];
                    
                    chestData = Singleton<RoleDataManager>.Instance.UpdateChestData(chestData.ID);

                    foreach (var reward in chestData.RewardRangeDic)
                    {
                        Singleton<UIManager>.Instance.AddReward(RDList,
                            reward.Value[1],
                            (EnumConfig.CurrencyType)int.Parse(reward.Key), 1,
                            true,
                            reward.Value[0]);
                    }
                    
                }
            }

        }
        else
        if (addType == AddType.Gold && logonPanel.ChestItemDic.ContainsKey(2) && !logonPanel.ChestItemDic.ContainsKey(1))
        {
            // Gold fallback: when chest key 1 is absent but key 2 exists, chest 2's rewards are
            // listed, in the preview shown as the first branch shows it.
            ItemGroup02.visible = true;
            ItemGroup.SetXY(0, contentPane.height / 5);
            ChestIcon.url = UIPackage.GetItemURL(UiPackageEnum.LogonPackge.ToString(), iconName);
            ChestData chestData = Singleton<RoleDataManager>.Instance.GetChestData(2)[0];

            chestData = Singleton<RoleDataManager>.Instance.UpdateChestData(chestData.ID);

            foreach (var item in chestData.RewardRangeDic)
            {
                Singleton<UIManager>.Instance.AddReward(RDList,
                    item.Value[1],
                    (EnumConfig.CurrencyType)int.Parse(item.Key), 1,
                    true,
                    item.Value[0]);
            }

          
        }
        else
        {
            // Neither branch found a chest, so the chest group is hidden and the item group drops
            // to a third of the panel height.
            ItemGroup02.visible = false;
            ItemGroup.SetXY(0, contentPane.height / 3);
        }
    }

    /// <summary>
    /// Opens the preview panel for addType's chest, sets CanPlayAD, hides its preview window and
    /// calls PlayAD. It then closes the preview panel and this panel in the same call, looking up
    /// the preview panel again for each access.
    /// </summary>
    public void OpencChest()
    {
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.PreviewPanel, UiLayer.Lowest, UiPackageEnum.LogonPackge, (int)addType);
        Singleton<UIManager>.Instance.GetOpenedWindow<PreviewPanel>(UiEnum.PreviewPanel).CanPlayAD = true;
        Singleton<UIManager>.Instance.GetOpenedWindow<PreviewPanel>(UiEnum.PreviewPanel).previewWindow.visible = false;
        Singleton<UIManager>.Instance.GetOpenedWindow<PreviewPanel>(UiEnum.PreviewPanel).PlayAD();
        Singleton<UIManager>.Instance.CloseWindow(UiEnum.PreviewPanel);
        Singleton<UIManager>.Instance.CloseWindow(UiEnum.GoShopPanel);
    }
    #endregion
    #region Constructed
    #endregion
}
