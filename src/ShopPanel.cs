/*
 * Builds and runs the shop window. On init it adds six large offer cards, built from the first six
 * shop table ids, to a FairyGUI list. It then fills nine pre-rendered list items with diamond and
 * gold offers from ids 6 to 14. Every buy button routes to BuyCurrency, which either starts a
 * store purchase whose success callback is Buysuccess or spends diamonds directly; either way the
 * rewards from GetRewards appear in a popup that closes 1.5 seconds later. Gold amounts everywhere
 * come from CountCoins, which scales a table value by the player's current level, and the shared
 * fulltime timestamp blocks repeated clicks for a short time after each buy attempt.
 */
using BaseClass;
using FairyGUI;
using EnumConfig;
using System.Collections.Generic;
using UnityEngine;
using XChange;

public class ShopPanel : BaseUi
{
    /// <summary>
    /// The scrolling list; its first six children are the offer cards inserted by AddItem, followed
    /// by the nine items rendered when numItems is set.
    /// </summary>
    private GList list;
    /// <summary>
    /// Filled by RenderListItem in render order; AddMerchandise indexes it 0 to 8, so it must hold
    /// nine entries before that call.
    /// </summary>
    private List<GComponent> Items = new List<GComponent>();
    private TopPanel topPanel;
    /// <summary>
    /// 防连点
    /// </summary>
    long fulltime = 0;
    /// <summary>
    /// Offer cards by shop id for the six ids added by AddItem; Buysuccess uses it to hide a card's
    /// buy button.
    /// </summary>
    private Dictionary<string, GComponent> KACDic = new Dictionary<string, GComponent>();
    /// <summary>
    /// Persisted flag read once in OnInit; empty means the income offer on card 5 still shows its
    /// buy button, and Buysuccess stores "1" once an income item is bought.
    /// </summary>
    private string _isIncomeBtnShow = string.Empty;

    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.ShopPackage.ToString(), UiEnum.ShopPanel.ToString()).asCom;
        Center();
        modal = false;
        // Sizes the background to the screen height minus UIManager's UiMoveDis offset.
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - UIManager.Instance.UiMoveDis;
        SetXY(0, 0);
        list = contentPane.GetChild("ItemList").asList;
        list.itemRenderer = RenderListItem;
        // Setting numItems renders nine items at once through RenderListItem, which fills Items
        // before AddMerchandise reads it.
        list.numItems = 9;
        _isIncomeBtnShow = LocalDataTool.GetSecretString("_isIncomeBtnShow",string.Empty);
        // Cards go in before AddMerchandise runs; AddItem inserts each one at index 0 to 5, ahead
        // of the rendered items, and does not change Items.
        for (int i = 0; i < 6; i++)
        {
            AddItem(i);
        }
        AddMerchandise();
        // Fetched from an already open TopPanel; the open and close methods toggle its chipGroup.
        topPanel = UIManager.Instance.GetOpenedWindow<TopPanel>(UiEnum.TopPanel);
    }

    public override void OpenPanel()
    {
        base.OpenPanel();
        topPanel.chipGroup.visible = true;
    }

    /// <summary>
    /// values[0] must be an AddType; it sets how far the list scrolls as a fraction, 0 for the top
    /// and 1 for the bottom, so AddType.Oil scrolls to 0.3 and any other value stays at 0.
    /// </summary>
    public override void OpenPanel(params object[] values)
    {
        base.OpenPanel(values);
        AddType addType = (AddType)values[0];
        float percY = 0;
        switch (addType)
        {
            case AddType.Chip:
                percY = 0;
                break;
            case AddType.Oil:
                percY = 0.3f;
                break;
            case AddType.Gold:
                percY = 1;
                break;
            case AddType.Diamond:
                percY = 0.75f;
                break;
            default:
                break;
        }
        list.scrollPane.SetPercY(percY, true);
    }
    public override void ClosePanel()
    {
        base.ClosePanel();
        // Broadcasts ResurgenceResume, then rewinds the list to the top for the next opening.
        EventCenter.Broadcast(BaseClass.EventType.ResurgenceResume);
        list.scrollPane.SetPercY(0, true);
        // chipGroup stays visible while AircraftPanel is open and is hidden otherwise.
        if (UIManager.Instance.IsWindowOpen(UiEnum.AircraftPanel))
        {

        }
        else
        {
            topPanel.chipGroup.visible = false;
        }
    }

    void RenderListItem(int index, GObject item)
    {
        // Only collects the rendered items; AddMerchandise sets their contents later.
        Items.Add(item.asCom);
    }

    public override void AddEvent()
    {
        contentPane.GetChild("OkBtn").onClick.Add(CloseWindow);
    }
    public override void DelEvent()
    {
        contentPane.GetChild("OkBtn").onClick.Remove(CloseWindow);
    }

    /// <summary>
    /// 添加道具
    /// </summary>
    /// <param name="index">索引</param>
    public void AddItem(int index)
    {
        // Builds one card from the shop id at IdList[index]; index 0 to 5 picks the layout (KAC01
        // to KAC04) and which amount fields are filled. currencyDic maps each granted currency to
        // the card's Pos component and is passed to BuyCurrency with the id.
        Dictionary<CurrencyType, GComponent> currencyDic = new Dictionary<CurrencyType, GComponent>();
        string id = TableManager.Instance.ShopTable.IdList[index];
        ShopData shopData = TableManager.Instance.ShopTable.GetShopData(id);
        GComponent gCpt = UIPackage.CreateObject(UiPackageEnum.ShopPackage.ToString(), "BigItemWindow").asCom;
        GLoader KAC = gCpt.GetChild("KACData").asLoader;
        gCpt.GetChild("TipText").data = shopData.Des;
        gCpt.GetChild("ItemNameText").data = shopData.Name;
        GComponent pos = gCpt.GetChild("Pos").asCom;
        gCpt.GetChild("Icon").asLoader.url = UIPackage.GetItemURL(UiPackageEnum.ShopPackage.ToString(), shopData.Icon);
        switch (index)
        {
            case 0:
                KAC.url = UIPackage.GetItemURL(UiPackageEnum.ShopPackage.ToString(), "KAC01");
                currencyDic.Add(CurrencyType.Diamond, pos);
                currencyDic.Add(CurrencyType.Chip, pos);
                currencyDic.Add(CurrencyType.Gold, pos);
                KAC.component.GetChild("Money01").text = shopData.Gems.ToString();
                KAC.component.GetChild("Money02").text = shopData.Chips.ToString();
                // Gold is not read directly: CountCoins turns shopData.Coins into an amount for
                // the current level, and Global.SetNum formats it.
                KAC.component.GetChild("Money03").text = Global.SetNum(CountCoins(shopData.Coins).ToString());
                KAC.component.GetChild("BuyBtn").asButton.text = "$" + shopData.Cost.ToString();
                break;
            case 1:
                KAC.url = UIPackage.GetItemURL(UiPackageEnum.ShopPackage.ToString(), "KAC01");
                currencyDic.Add(CurrencyType.Diamond, pos);
                currencyDic.Add(CurrencyType.Chip, pos);
                currencyDic.Add(CurrencyType.Gold, pos);
                KAC.component.GetChild("Money01").text = shopData.Gems.ToString();
                KAC.component.GetChild("Money02").text = shopData.Chips.ToString();
                KAC.component.GetChild("Money03").text = Global.SetNum(CountCoins(shopData.Coins).ToString());
                KAC.component.GetChild("BuyBtn").asButton.text = "$" + shopData.Cost.ToString();
                break;
            case 2:
                KAC.url = UIPackage.GetItemURL(UiPackageEnum.ShopPackage.ToString(), "KAC04");
                currencyDic.Add(CurrencyType.Gold, pos);
                currencyDic.Add(CurrencyType.Gasoline, pos);
                KAC.component.GetChild("Money01").text = Global.SetNum(CountCoins(shopData.Coins).ToString());
                KAC.component.GetChild("Money02").text = shopData.Live.ToString();
                KAC.component.GetChild("BuyBtn").asButton.text = "$" + shopData.Cost.ToString();
                break;
            case 3:
                KAC.url = UIPackage.GetItemURL(UiPackageEnum.ShopPackage.ToString(), "KAC03");
                currencyDic.Add(CurrencyType.Gasoline, pos);
                KAC.component.GetChild("ValueText").text = "+1";
                // Cards 3 and 4 show the cost without the dollar sign used on the other cards.
                KAC.component.GetChild("BuyBtn").asButton.text = shopData.Cost.ToString();
                break;
            case 4:
                KAC.url = UIPackage.GetItemURL(UiPackageEnum.ShopPackage.ToString(), "KAC03");
                currencyDic.Add(CurrencyType.Gasoline, pos);
                KAC.component.GetChild("ValueText").text = "+1";
                KAC.component.GetChild("BuyBtn").asButton.text = shopData.Cost.ToString();
                break;
            case 5:
                KAC.url = UIPackage.GetItemURL(UiPackageEnum.ShopPackage.ToString(), "KAC02");
                KAC.component.GetChild("ValueText").text = "X2";
                // Card 5 is the income offer; its button shows only while the stored flag is
                // empty, so it stays hidden after a purchase in this session or a later one.
                if (_isIncomeBtnShow == string.Empty)
                {
                    KAC.component.GetChild("BuyBtn").visible = true;
                    KAC.component.GetChild("BuyBtn").asButton.text = "$" + shopData.Cost.ToString();
                }
                else
                {
                    KAC.component.GetChild("BuyBtn").visible = false;
                }
                break;
            default:
                break;
        }
        // The lambda captures this call's id and currencyDic, so each button buys its own card;
        // the listener is added even when the button is hidden.
        KAC.component.GetChild("BuyBtn").asButton.onClick.Add(() => { BuyCurrency(id, currencyDic); });
        // Dictionary.Add throws on a duplicate key, so the six table ids must all differ.
        KACDic.Add(id, gCpt);
        list.AddChildAt(gCpt, index);
    }
    public void AddMerchandise()
    {
        // The first six rendered items become diamond offers from IdList[6..11] with icons ZSIcon0
        // to ZSIcon5, and the last three become gold offers from IdList[12..14] with icons CPIcon0
        // to CPIcon2. Each button is read from the loader's component after the loader's url is
        // set.
        for (int i = 0; i < 6; i++)
        {
            Dictionary<CurrencyType, GComponent> currencyDic = new Dictionary<CurrencyType, GComponent>();
            // Ids are offset past the six card ids, so the shop table needs at least fifteen ids.
            string id = TableManager.Instance.ShopTable.IdList[6 + i];
            ShopData shopData = TableManager.Instance.ShopTable.GetShopData(id);
            Items[i].GetChild("BuyBtnLoader").asLoader.url = UIPackage.GetItemURL(UiPackageEnum.ShopPackage.ToString(), "BuyBtn");
            GButton btn = Items[i].GetChild("BuyBtnLoader").asLoader.component.asButton;

            Items[i].GetChild("ItemIcon").asLoader.url = UIPackage.GetItemURL(UiPackageEnum.ShopPackage.ToString(), "ZSIcon" + i);
            Items[i].GetChild("ItemName").data = shopData.Name;
            Items[i].GetChild("NumText").text = "X" + shopData.Gems.ToString();
            btn.text = "$" + shopData.Cost.ToString();
            currencyDic.Add(CurrencyType.Diamond, Items[i].GetChild("Pos").asCom);
            btn.onClick.Add(() => { BuyCurrency(id, currencyDic); });
        }
        for (int i = 0; i < 3; i++)
        {
            Dictionary<CurrencyType, GComponent> currencyDic = new Dictionary<CurrencyType, GComponent>();
            string id = TableManager.Instance.ShopTable.IdList[12 + i];
            ShopData shopData = TableManager.Instance.ShopTable.GetShopData(id);
            Items[6 + i].GetChild("BuyBtnLoader").asLoader.url = UIPackage.GetItemURL(UiPackageEnum.ShopPackage.ToString(), "BuyBtn01");
            GButton btn = Items[6 + i].GetChild("BuyBtnLoader").asLoader.component.asButton;

            Items[6 + i].GetChild("ItemIcon").asLoader.url = UIPackage.GetItemURL(UiPackageEnum.ShopPackage.ToString(), "CPIcon" + i);
            Items[6 + i].GetChild("ItemName").data = shopData.Name;
            // NumText shows the level-scaled gold from CountCoins, not the raw table value.
            Items[6 + i].GetChild("NumText").text = "X" + Global.SetNum(CountCoins(shopData.Coins).ToString());
            btn.text = shopData.Cost.ToString();
            currencyDic.Add(CurrencyType.Gold, Items[6 + i].GetChild("Pos").asCom);
            btn.onClick.Add(() => { BuyCurrency(id, currencyDic); });
        }
    }

    public void CloseWindow()
    {
        XChange.SoundService.sharedInstance.PlayCilp(SoundType.Button_click,0.5f);
        UIManager.Instance.CloseWindow(UiEnum.ShopPanel);
        // Lets an open LogonPanel refresh through UpdateRedDot after the shop closes.
        if (UIManager.Instance.IsWindowOpen(UiEnum.LogonPanel))
        {
            UIManager.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).UpdateRedDot();
        }
    }
    public void BuyCurrency(string id, Dictionary<CurrencyType, GComponent> dic)
    {
        // Clicks are ignored until Global.GetTime passes fulltime; Delay(800) at the end restarts
        // that wait after every accepted click, whether or not the purchase went through.
        if (Global.GetTime() > fulltime)
        {
            XChange.SoundService.sharedInstance.PlayCilp(SoundType.Button_click,0.5f);
            ShopData shopData = TableManager.Instance.ShopTable.GetShopData(id);
            // CostType 1 goes to the store purchase and grants nothing here; the reward comes from
            // Buysuccess when the purchase reports success. Any other cost type is paid in
            // diamonds.
            if (shopData.CostType == 1)
            {
                Purchasing.Instance.BuyProduct(id,(string successId) => { Buysuccess(id, dic); });
            }
            else if (RoleDataManager.Instance.UseCurrency(CurrencyType.Diamond, (long)shopData.Cost))
            {
                // Runs only when UseCurrency took Cost diamonds, and nothing is granted if it
                // returns false. This path raises MaxGasoline by LiveMax and adds Gasoline and
                // level-scaled Gold.
                RoleDataManager.Instance.MaxGasoline += shopData.LiveMax;
                RoleDataManager.Instance.AddCurrency(CurrencyType.Gasoline, shopData.Live);
                RoleDataManager.Instance.AddCurrency(CurrencyType.Gold, CountCoins(shopData.Coins));

                // PreSetText and AcquirePanel each get a fresh dictionary from GetRewards, and the
                // timer on contentPane closes the popup after 1.5 seconds.
                UIManager.Instance.PreSetText(GetRewards(shopData));
                UIManager.Instance.OpenWindow(UiEnum.AcquirePanel, UiLayer.Middle, UiPackageEnum.PublicPackage, GetRewards(shopData));
                TimerController.Instance.AddDelayTimer(contentPane, 1.5f, () => {
                    UIManager.Instance.CloseWindow(UiEnum.AcquirePanel);
                }, false, true);
            }
            Delay(800);
        }
    }

    /// <summary>
    /// Lists only non-zero rewards, keyed by the int value of their CurrencyType. Gasoline combines
    /// Live and LiveMax, so Live 1 and LiveMax 2 show as 3, and gold uses CountCoins to match the
    /// amount that is added.
    /// </summary>
    public Dictionary<int, long> GetRewards(ShopData shopData)
    {
        Dictionary<int, long> itemlist = new Dictionary<int, long>();
        if (shopData.Coins != 0)
        {
            itemlist.Add((int)CurrencyType.Gold, CountCoins(shopData.Coins));
        }
        if (shopData.Live != 0 || shopData.LiveMax != 0)
        {
            itemlist.Add((int)CurrencyType.Gasoline, shopData.Live + shopData.LiveMax);
        }
        if (shopData.Gems != 0)
        {
            itemlist.Add((int)CurrencyType.Diamond, shopData.Gems);
        }
        if (shopData.Chips != 0)
        {
            itemlist.Add((int)CurrencyType.Chip, shopData.Chips);
        }
        return itemlist;
    }

    /// <summary>
    /// Store purchase callback from BuyCurrency: adds diamonds, chips, gasoline and level-scaled
    /// gold, saves local data at once, then shows the rewards popup for 1.5 seconds.
    /// </summary>
    public void Buysuccess(string id, Dictionary<CurrencyType, GComponent> dic)
    {
        ShopData shopData = TableManager.Instance.ShopTable.GetShopData(id);
        UIManager.Instance.PreSetText(GetRewards(shopData));
        RoleDataManager.Instance.AddCurrency(CurrencyType.Diamond, shopData.Gems);
        RoleDataManager.Instance.AddCurrency(CurrencyType.Chip, shopData.Chips);
        RoleDataManager.Instance.AddCurrency(CurrencyType.Gasoline, shopData.Live);
        RoleDataManager.Instance.AddCurrency(CurrencyType.Gold, CountCoins(shopData.Coins));
        LocalDataTool.SaveData();
        UIManager.Instance.OpenWindow(UiEnum.AcquirePanel, UiLayer.Middle, UiPackageEnum.PublicPackage, GetRewards(shopData));
        TimerController.Instance.AddDelayTimer(contentPane, 1.5f, () => {
            UIManager.Instance.CloseWindow(UiEnum.AcquirePanel);
        }, false, true);

        // A non-zero Income marks the income offer. The flag is persisted so the button stays
        // hidden on later inits, GoldScale takes the Income value, and the card's button is hidden
        // now. KACDic holds only the six card ids, so this lookup expects one of them.
        if (shopData.Income != 0)
        {
            LocalDataTool.SetSecretString("_isIncomeBtnShow", "1");
            RoleDataManager.Instance.GoldScale = shopData.Income;
            KACDic[id].GetChild("KACData").asLoader.component.GetChild("BuyBtn").visible = false;
        }
    }
    /// <summary>
    /// Table coin values are thousandths of the current level's GetCarLevel10 value, so pro 1500
    /// with a level value of 2000 gives 1.5 × 2000 = 3000. The long cast truncates the float result
    /// toward zero.
    /// </summary>
    private long CountCoins(int pro)
    {
        return (long)(pro / 1000.0f * TableManager.Instance.PlayerCarTable.GetCarLevel10(RoleDataManager.Instance.CurLevel));
    }

    /// <summary>
    /// 防连点
    /// </summary>
    /// <param name="value"></param>
    public void Delay(long value)
    {
        // Called with 800 after each accepted click; the wait is in whatever unit Global.GetTime
        // returns.
        fulltime = Global.GetTime() + value;
    }
}
