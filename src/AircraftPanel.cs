/*
 * Shows a scrolling list of funnel aircraft, one row per FunnelTable entry, topped by a lottery
 * box that spends 50 chips to call AddFunnel on a random funnel below phase 10; each row also has
 * a button that spends gold to fill one upgrade unit. OnInit renders the rows through
 * RenderListItem, which fills Items, BarDic and holderPosDic by funnel ID string, and
 * AddSmallEffect relies on those dictionaries, so it must run after the rows exist. IDList holds
 * the row indexes still eligible for the lottery and shrinks as funnels reach phase 10. Lottery,
 * OpenLotteryChest and CloseLotterWindow run in that order and pass state through unlockIndex,
 * unlockId, funnelType and unlockfunnelInfoData. The list's child 0 is the lottery box, so row i
 * sits at list child i + 1 while Items[i] refers to that same row.
 */
using BaseClass;
using FairyGUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using XChange;
using static Global;

public class AircraftPanel : BaseUi
{
    #region Widget

    [NonSerialized]
    public GComponent droneBox;
    [NonSerialized]
    public GButton buyBtn;

    private GList barList;
    private GList itemList;
    /// <summary>
    /// ID string of the funnel last drawn by Lottery; CloseLotterWindow's animation callback reads
    /// it to find that funnel's bar segments.
    /// </summary>
    private string funnelType;
    /// <summary>
    /// GetTime() value before which UpGrade ignores clicks; only Delay sets it.
    /// </summary>
    private long fulltime;
    private TopPanel topPanel;
    /// <summary>
    /// Chest effect for the lottery window; created once in AddLotteryChest and after that only
    /// shown or hidden.
    /// </summary>
    private GameObject chest;

    //抽屉
    private GComponent lotteryWindow;
    private GButton lotteryOkBtn;

    #endregion Widget

    //方塔
    private FunnelShow funnelShow;

    //System
    private List<GComponent> Items = new List<GComponent>();

    /// <summary>
    /// For each funnel ID string, the ten bar segments of its row; the code fills five upgrade
    /// units per segment.
    /// </summary>
    private Dictionary<string, List<GComponent>> BarDic = new Dictionary<string, List<GComponent>>();
    /// <summary>
    /// For each funnel ID, one GoWrapper per segment mounted in that segment's holder graph;
    /// segment 0 starts with the funnel's effect object, and UpGrade puts the same object into
    /// later segments as the fill reaches them.
    /// </summary>
    private Dictionary<string, List<GoWrapper>> holderPosDic = new Dictionary<string, List<GoWrapper>>();
    /// <summary>
    /// One upgrade effect object per funnel ID, created hidden by AddSmallEffect and hidden again
    /// in ClosePanel.
    /// </summary>
    private Dictionary<string, GameObject> holderItemsDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// Funnel data returned by the last draw; CloseLotterWindow reads its Phase to choose the phase
    /// icon and the segment to reveal.
    /// </summary>
    private FunnelInfoData unlockfunnelInfoData;
    /// <summary>
    /// Row indexes still in the lottery pool, filled with 0..count-1 in OnInit; an index leaves
    /// when its funnel reaches phase 10, either in UpdateWindowData or in Lottery.
    /// </summary>
    private List<int> IDList = new List<int>();
    private int currentFunnelID;

    /// <summary>
    /// Holds the drawn funnel's model in the lottery window; it is reused for every draw, and its
    /// previous target is destroyed before the next one is placed.
    /// </summary>
    private GoWrapper funnelWrapper = new GoWrapper();
    /// <summary>
    /// Row index of the last draw; UpdateWindowData also uses it to hide that row's unlock overlay.
    /// </summary>
    private int unlockIndex;
    private int unlockId;




    /// <summary>
    /// Setting a new ID always records it, but the 3D model changes only if the player owns that
    /// funnel; setting the current value again does nothing.
    /// </summary>
    public int CurrentFunnelID
    {
        get { return currentFunnelID; }
        set
        {
            if (value != currentFunnelID)
            {
                currentFunnelID = value;

                if (Singleton<RoleDataManager>.Instance.IsHaveFunnel(currentFunnelID.ToString()))
                {
                    funnelShow.SetFunnelModel(currentFunnelID);
                }
            }
        }
    }

    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.AircraftPackage.ToString(), UiEnum.AircraftPanel.ToString()).asCom;

        Center();
        modal = false;
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
        SetXY(0, 0);
        //方塔Window
        droneBox = UIPackage.CreateObject(UiPackageEnum.AircraftPackage.ToString(), "DroneBox").asCom;
        itemList = contentPane.GetChild("ItemList").asList;
        itemList.itemRenderer = RenderListItem;
        // Setting numItems on this list calls RenderListItem for every row immediately, so Items,
        // BarDic and holderPosDic are filled before the lottery box is inserted.
        itemList.numItems = Singleton<TableManager>.Instance.FunnelTable.Table.Count;

        for (int i = 0; i < Singleton<TableManager>.Instance.FunnelTable.Table.Count; i++)
        {
            IDList.Add(i);
        }
        // Inserted after the rows, the lottery box becomes child 0 and shifts every funnel row to
        // child index + 1.
        itemList.AddChildAt(droneBox, 0);

        topPanel = Singleton<UIManager>.Instance.GetOpenedWindow<TopPanel>(UiEnum.TopPanel);

        GetComponent();

        AddLotteryChest();

        CreatShowImage();
        // Needs a scene object named FunnelPos that carries a FunnelShow component.
        funnelShow = GameObject.Find("FunnelPos").GetComponent<FunnelShow>();

        // Must come after the rows are rendered, because it walks holderPosDic to place one effect
        // in each funnel's first segment.
        AddSmallEffect();
    }

    public override void OpenPanel()
    {
        base.OpenPanel();


        // Refreshing every row also drops funnels already at phase 10 from IDList.
        for (int i = 0; i < Singleton<TableManager>.Instance.FunnelTable.Table.Count; i++)
        {
            UpdateWindowData(i);
        }
        // Model choice: 302000 when no funnel is owned, otherwise the last chosen ID, falling back
        // to 302000 while that ID is still 0.
        if (Singleton<RoleDataManager>.Instance.FunnelConDataDictionary.Count == 0)
        {
            funnelShow.SetFunnelModel(302000);
        }
        else if (CurrentFunnelID != 0)
        {
            funnelShow.SetFunnelModel(CurrentFunnelID);
        }
        else
        {
            funnelShow.SetFunnelModel(302000);
        }
        topPanel.chipGroup.visible = true;


        // With every funnel maxed, Lottery takes its empty-pool branch, which only locks the buy
        // button and shows Text10272; no chips are spent.
        if (IDList.Count == 0)
        {
            Lottery();
        }
    }

    public override void ClosePanel()
    {
        base.ClosePanel();
        // Returns the list to the top so the next opening starts scrolled up.
        itemList.scrollPane.SetPercY(0, true);
        topPanel.chipGroup.visible = false;
        for (int i = 0; i < Items.Count; i++)
        {
            Items[i].GetTransition("ShowTip").Stop();
        }

        if (Singleton<UIManager>.Instance.IsWindowOpen(UiEnum.LogonPanel))
        {
            Singleton<UIManager>.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).UpdateRedDot();
        }
        // Keys follow AddSmallEffect's 302000 + i pattern; hiding the objects keeps a running
        // upgrade effect from showing when the panel opens again.
        for (int i = 0; i < holderItemsDic.Count; i++)
        {
            string item = (302000 + i).ToString();
            holderItemsDic[item].SetActive(false);
        }
    }

    public void GetComponent()
    {
        buyBtn = droneBox.GetChild("UseBtn").asButton;
        lotteryWindow = contentPane.GetChild("LotteryWindow").asCom;
        lotteryOkBtn = lotteryWindow.GetChild("LotteryOkBtn").asButton;
    }

    public override void AddEvent()
    {
        contentPane.GetChild("OkBtn").asButton.onClick.Add(CloseWindow);
        buyBtn.onClick.Add(Lottery);
    }

    public override void DelEvent()
    {
        contentPane.GetChild("OkBtn").asButton.onClick.Remove(CloseWindow);
        buyBtn.onClick.Remove(Lottery);
        TimerController.Instance.Remove(contentPane);

    }

    /// <summary>
    /// Stops every row's tip transition, then stops propagation so the click does not bubble up
    /// past the help button to its parents.
    /// </summary>
    private void HelpBtnClick(EventContext eventContext)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            Items[i].GetTransition("ShowTip").Stop();
        }

        eventContext.StopPropagation();
    }


    /// <summary>
    /// Wraps the FunnelRT render texture in a FairyGUI image drawn with FunnelMat and mounts it on
    /// the ModelShow graph, so the panel shows whatever is rendered into that texture.
    /// </summary>
    public void CreatShowImage()
    {
        GGraph modelRoot = contentPane.GetChild("ShowWindow").asCom.GetChild("ModelShow").asGraph;
        RenderTexture targetTexture = Resources.Load<RenderTexture>("ShowModel/FunnelRT");
        Material material = Resources.Load<Material>("ShowModel/FunnelMat");
        FairyGUI.Image img = new FairyGUI.Image();
        img.pivot = new Vector2(0.5f, 0.5f);
        img.SetScale(1, 1);
        img.texture = new NTexture(targetTexture);
        img.material = material;
        modelRoot.SetNativeObject(img);
    }

    protected override void ShowComplete()
    {
        base.ShowComplete();
        if (Singleton<GuideManager>.Instance.CheckIsGuide(GuideId.Aircraft, 1))
        {
            Singleton<GuideManager>.Instance.StartGuide(GuideId.Aircraft);
        }
    }

    public void CloseWindow()
    {
        SoundService.sharedInstance.PlayCilp(SoundType.Button_click, 0.5f);
        Singleton<UIManager>.Instance.CloseWindow(UiEnum.AircraftPanel);
    }

    /// <summary>
    /// Runs once per row during OnInit, where 302000 + index is the row's funnel ID. Items grows in
    /// call order, so Items[index] matches only when rows render in order from 0. Keys here use the
    /// literal 302000 while other methods use fristID + index, so the two agree only when fristID
    /// is 302000.
    /// </summary>
    private void RenderListItem(int index, GObject obj)
    {
        GComponent item = obj.asCom;

        Items.Add(item);

        //方塔ID
        string funnelType = (302000 + index).ToString();

        //方塔Icon
        item.GetChild("Icon").asLoader.url = UIPackage.GetItemURL(UiPackageEnum.AircraftPackage.ToString(), "Icon" + index);

        //方塔一键升级
        item.GetChild("UpGradeBtn").asButton.onClick.Add(() => { UpGrade(index); });

        //方塔Name
        item.GetChild("ItemText").data = Singleton<TableManager>.Instance.FunnelTable.Table[funnelType].name;

        //方塔使用按钮
        item.GetChild("OnClick").onClick.Add(() => { CurrentFunnelID = 302000 + index; });

        //方塔帮助按钮
        item.GetChild("HelpBtn").asButton.onClick.Add(HelpBtnClick);
        AddHlepTipOnClick(item, index, 10091);

        List<GComponent> segments = new List<GComponent>();
        List<GoWrapper> holderPos = new List<GoWrapper>();
        // Each row needs at least ten BarList children; each one gets a fresh GoWrapper mounted in
        // its Bar/holder graph.
        for (int i = 0; i < 10; i++)
        {
            segments.Add(item.GetChild("BarList").asList.GetChildAt(i).asCom);
            GoWrapper holderTemp = new GoWrapper();
            item.GetChild("BarList").asList.GetChildAt(i).asCom.GetChild("Bar").asCom.GetChild("holder").asGraph
                .SetNativeObject(holderTemp);
            holderPos.Add(holderTemp);
        }

        // Dictionary.Add throws on a duplicate key, so rendering the same index twice fails here.
        BarDic.Add(funnelType, segments);
        holderPosDic.Add(funnelType, holderPos);
    }

    /// <summary>
    /// Redraws one row from saved funnel data and removes the index from the lottery pool once the
    /// funnel is at phase 10; a row with no data keeps the phase-1 icon and a hidden cost.
    /// </summary>
    public void UpdateWindowData(int index)
    {
        string funnelType = (Singleton<TableManager>.Instance.FunnelTable.fristID + index).ToString();
        FunnelInfoData funnelData = Singleton<RoleDataManager>.Instance.GetFunnelInfoData(funnelType);

        if (funnelData != null && funnelData.Phase == 10)
        {
            IDList.Remove(index);
        }

        int segmentIndex = 0;
        int segmentUnits = 0;

        //方塔升级按钮
        Items[index].GetChild("UpGradeBtn").asButton.GetChild("ValueText").visible = false;
        Items[index].GetChild("UpGradeBtn").asButton.GetChild("icon").visible = false;
        //抽卡解锁
        itemList.GetChildAt(unlockIndex + 1).asCom.GetChild("UnlockTransWindow").visible = false;

        if (funnelData != null)
        {
            Items[index].asCom.GetChild("PhaseIcon").asLoader.url
                = UIPackage.GetItemURL(UiPackageEnum.AircraftPackage.ToString(), "icon_" + funnelData.Phase);
        }
        else
        {
            Items[index].asCom.GetChild("PhaseIcon").asLoader.url
                = UIPackage.GetItemURL(UiPackageEnum.AircraftPackage.ToString(), "icon_" + 1);
        }


        if (funnelData != null)
        {
            // Only the first Phase segments are reset, matching the segments that the phase has
            // opened.
            for (int i = 0; i < funnelData.Phase; i++)
            {
                BarDic[funnelType][i].GetChild("Bar").asProgress.value = 0;
            }

            for (int i = 0; i < funnelData.Phase; i++)
            {
                BarDic[funnelType][i].GetChild("Icon").visible = false;
            }
            // Fills Level - 1 units at five per segment. Example: Level 8 gives 7 units, so
            // segment 0 ends at 5 and segment 1 at 2.
            for (int i = 0; i < funnelData.Level - 1; i++)
            {
                segmentUnits++;
                BarDic[funnelType][segmentIndex].GetChild("Bar").asProgress.value += 1;
                if (segmentUnits == 5)
                {
                    segmentUnits = 0;
                    segmentIndex++;
                }
            }

            
            // Below phase 1 the cost stays hidden; otherwise the title is swapped for the cost
            // text and its icon.
            if (funnelData.Phase < 1)
            {
                Items[index].GetChild("UpGradeBtn").asButton.GetChild("ValueText").visible = false;
                Items[index].GetChild("UpGradeBtn").asButton.GetChild("icon").visible = false;
            }
            else
            {
                Items[index].GetChild("UpGradeBtn").asButton.GetChild("title").visible = false;
                Items[index].GetChild("UpGradeBtn").asButton.GetChild("ValueText").visible = true;
                Items[index].GetChild("UpGradeBtn").asButton.GetChild("icon").visible = true;
            }

            // Level - 1 equal to Phase * 5 means every unit the phase allows is filled (for
            // example Phase 2 at Level 11), so the button stays locked until a later draw unlocks
            // it.
            if (funnelData.Level - 1 == funnelData.Phase * 5)
            {
                Items[index].GetChild("UpGradeBtn").asButton.grayed = true;
                Items[index].GetChild("UpGradeBtn").asButton.touchable = false;
            }

            // Past level 50 (all 10 × 5 units filled) the cost is replaced by Text10272, as UpGrade
            // does after the 50th unit.
            if (funnelData.Level > 50)
            {
                Items[index].GetChild("UpGradeBtn").asButton.GetChild("ValueText").text =
                    Singleton<TableManager>.Instance.LanguageTable.GetString(LanguageID.Text10272);
            }
            else
            {
                Items[index].GetChild("UpGradeBtn").asButton.GetChild("ValueText").text =
                    Global.SetNum(Singleton<TableManager>.Instance.FunnelTable
                        .GetUpgradeDemand(Singleton<TableManager>.Instance.FunnelTable.fristID + index, true).ToString());
            }

            
        }
    }

    /// <summary>
    /// Does nothing while the pool has items but UseCurrency refuses the 50 chips; otherwise it
    /// draws uniformly from IDList and hands the result to OpenLotteryChest through the unlock
    /// fields.
    /// </summary>
    public void Lottery()
    {
        if (IDList.Count>0)
        {
            if (Singleton<RoleDataManager>.Instance.UseCurrency(EnumConfig.CurrencyType.Chip, 50))
            {
                int unlockIndex=0;

                
                // The integer overload of Random.Range excludes its upper bound, so the result is
                // always a valid IDList position.
                unlockIndex = IDList[UnityEngine.Random.Range(0, IDList.Count)];


                this.unlockIndex = unlockIndex;     
                unlockId = Singleton<TableManager>.Instance.FunnelTable.fristID + unlockIndex;
                funnelType = (Singleton<TableManager>.Instance.FunnelTable.fristID + unlockIndex).ToString();
                    FunnelInfoData funnelData = Singleton<RoleDataManager>.Instance.GetFunnelInfoData(funnelType);

                // The else branch only logs, yet the chest still opens afterwards with the
                // unchanged data.
                if (funnelData == null || funnelData.Phase < 10)
                {
                    Items[unlockIndex].GetChild("UpGradeBtn").asButton.GetChild("ValueText").visible = true;
                    Items[unlockIndex].GetChild("UpGradeBtn").asButton.GetChild("icon").visible = true;
                    Items[unlockIndex].GetChild("UpGradeBtn").asButton.GetChild("title").visible = false;

                    funnelData = Singleton<RoleDataManager>.Instance.AddFunnel(funnelType);

                    // A funnel that reaches phase 10 leaves the pool so it cannot be drawn again.
                    if (funnelData.Phase == 10)
                    {
                        IDList.Remove(unlockIndex);
                    }

                    // A new phase raises the unit cap, so a button locked at the old cap is
                    // unlocked here.
                    Items[unlockIndex].GetChild("UpGradeBtn").asButton.grayed = false;
                    Items[unlockIndex].GetChild("UpGradeBtn").asButton.touchable = true;
                    Items[unlockIndex].GetChild("UpGradeBtn").asButton.GetChild("ValueText").text =
                        Global.SetNum(Singleton<TableManager>.Instance.FunnelTable
                        .GetUpgradeDemand(Singleton<TableManager>.Instance.FunnelTable.fristID + unlockIndex, false).ToString());
                }
                else
                {
                    Debug.Log(funnelData.Phase);
                }
                

                OpenLotteryChest(Singleton<TableManager>.Instance.FunnelTable.GetFunnelData(Singleton<TableManager>.Instance.FunnelTable.fristID + unlockIndex), funnelData);
                TrackEvent.Event("UnlockAircraft", unlockId.ToString());
            }
        }
        else
        {
            buyBtn.touchable = false;
            buyBtn.text= Singleton<TableManager>.Instance.LanguageTable.GetString(LanguageID.Text10272);
            Debug.Log("你已经获取了所有的芯片快去升级吧");
        }
        
    }

    /// <summary>
    /// One Special_ui_1011 instance per funnel, hidden and parked in segment 0's wrapper; the loop
    /// count follows holderPosDic, which is empty until the rows are rendered.
    /// </summary>
    public void AddSmallEffect()
    {
        for (int i = 0; i < holderPosDic.Count; i++)
        {
            UnityEngine.Object prefab;
            prefab = UnityEngine.Resources.Load<UnityEngine.Object>("Effect/Prefab/Special_ui_1011");
            GameObject obj = (GameObject)GameObject.Instantiate(prefab);
            obj.SetActive(false);

            string item = (302000 + i).ToString();

            holderPosDic[item][0].wrapTarget = obj;
            holderItemsDic.Add(item, obj);
        }
    }

    /// <summary>
    /// Builds the chest effect once, scaled by 180 and hidden, mounts it in the lottery window's
    /// holder and wires the OK button to CloseLotterWindow.
    /// </summary>
    public void AddLotteryChest()
    {
        UnityEngine.Object prefab;
        prefab = UnityEngine.Resources.Load<UnityEngine.Object>("Effect/Prefab/Special_ui_1004");
        chest = (GameObject)GameObject.Instantiate(prefab);
        chest.transform.localScale = new Vector3(180f, 180f, 180f);
        chest.SetActive(false);
        GGraph holder = lotteryWindow.GetChild("holder").asGraph;
        holder.SetNativeObject(new GoWrapper(chest));
        lotteryOkBtn.onClick.Add(CloseLotterWindow);
    }

    /// <summary>
    /// Shows the lottery window with the chest effect right away; after 5 seconds it reveals the
    /// drawn funnel's model and the OK button, which leads to CloseLotterWindow.
    /// </summary>
    public void OpenLotteryChest(FunnelData funnelData, FunnelInfoData funnelInfoData)
    {
        unlockfunnelInfoData = funnelInfoData;
        // Destroying the previous draw's model keeps repeated draws from piling up instances.
        if (funnelWrapper.wrapTarget)
        {
            UnityEngine.Object.Destroy(funnelWrapper.wrapTarget);
        }

        UnityEngine.Object wrapTargerPrefab;
        // The prefab is picked by the funnel's SourceId from FunnelTable.
        wrapTargerPrefab = UnityEngine.Resources.Load<UnityEngine.Object>("Prefab/Funnel/" + funnelData.SourceId);
        GameObject Item = (GameObject)GameObject.Instantiate(wrapTargerPrefab);
        Item.transform.localScale = new Vector3(400, 400, 400);
        Item.transform.localRotation = Quaternion.Euler(new Vector3(19, -502, 15));
        Item.SetActive(false);
        GGraph holder = lotteryWindow.GetChild("holder01").asGraph;

        funnelWrapper.wrapTarget = Item;
        holder.SetNativeObject(funnelWrapper);

        lotteryWindow.visible = true;
        chest.SetActive(true);
        TimerController.Instance.AddDelayTimer(lotteryWindow, 5f, () =>
                {
                    Item.SetActive(true);
                    lotteryOkBtn.visible = true;
                }, true, true);
    }

    /// <summary>
    /// Hides the lottery window, scrolls the drawn row into view and, after a short wait, plays the
    /// unlock overlay's four transitions one after another.
    /// </summary>
    public void CloseLotterWindow()
    {
        GoWrapper NewHolderPos = new GoWrapper();

        // The drone box is child 0, so the aircraft's row is one further on.
        itemList.ScrollToView(unlockIndex + 1, true, true);


        // The first row (302000) is at the top and starts at once; other rows wait 0.5 s while the
        // animated scroll runs.
        float delay = unlockId == 302000 ? 0 : 0.5f;
        TimerController.Instance.AddDelayTimer(contentPane, delay, () =>
        {
            GComponent Item = itemList.GetChildAt(unlockIndex + 1).asCom.GetChild("UnlockTransWindow").asCom;
            Item.visible = true;
            Item.GetChild("n4").asCom.GetChild("n0").rotation = 0;
            Item.GetTransition("Unlock1").Play(() =>
            {
                Item.GetTransition("Unlock2").Play(() =>
                {
                    Item.GetChild("n4").asCom.GetTransition("Unlock3").Play(() =>
                    {
                        Item.GetTransition("Unlock4").Play(() =>
                            {
                                Item.visible = false;
                                // Phase - 1 is the segment the new phase opened, and hiding its
                                // Icon reveals it; funnelType here is the field that Lottery set.
                                BarDic[funnelType][unlockfunnelInfoData.Phase - 1].GetChild("Icon").visible = false;
                            });

                    });
                });
            });

            // The drawn funnel is now owned, so the setter also swaps the displayed model.
            CurrentFunnelID = unlockId;

            itemList.GetChildAt(unlockIndex + 1).asCom.GetChild("PhaseIcon").asLoader.url
                = UIPackage.GetItemURL(UiPackageEnum.AircraftPackage.ToString(), "icon_" + unlockfunnelInfoData.Phase);


        }, true, true);

        lotteryWindow.visible = false;
        lotteryOkBtn.visible = false;
    }

    /// <summary>
    /// Spends gold to fill one unit of a row's bar and makes that row's funnel the current one.
    /// Clicks before fulltime are ignored, and every accepted click, whether or not gold is spent,
    /// moves fulltime 650 GetTime() units ahead.
    /// </summary>
    public void UpGrade(int index)
    {
        if (GetTime() > fulltime)
        {
            string funnelType = (Singleton<TableManager>.Instance.FunnelTable.fristID + index).ToString();
            CurrentFunnelID = Singleton<TableManager>.Instance.FunnelTable.fristID + index;
            FunnelInfoData funnelInfoData = Singleton<RoleDataManager>.Instance.GetFunnelInfoData(funnelType);

            if (funnelInfoData != null)
            {
                int barValue = 0;
                // barValue counts filled units. Example: Level 8 gives 7, so the segment is 7 / 5
                // = 1, the slot is 7 % 5 = 2 and the effect x is 2 * 14 = 28.
                barValue = funnelInfoData.Level - 1;
                long consumeValue = Singleton<TableManager>.Instance.FunnelTable.GetUpgradeDemand(Singleton<TableManager>.Instance.FunnelTable.fristID + index, false);
                // Gold is charged only below the Phase * 5 cap; && short-circuits, so a capped row
                // spends nothing.
                if (barValue < funnelInfoData.Phase * 5 && Singleton<RoleDataManager>.Instance.UseCurrency(EnumConfig.CurrencyType.Gold, consumeValue))
                {
                    // This unit reaches the cap, so the button locks until a later draw unlocks
                    // it.
                    if (barValue + 1 == funnelInfoData.Phase * 5)
                    {
                        Items[index].GetChild("UpGradeBtn").asButton.grayed = true;
                        Items[index].GetChild("UpGradeBtn").asButton.touchable = false;
                    }
                    SoundService.sharedInstance.PlayCilp(SoundType.RD_upgrade, 0.5f);
                    

                    // Cancels pending timers keyed on contentPane, including an earlier click's
                    // bar step, before scheduling this one.
                    TimerController.Instance.Remove(contentPane);
                    // First unit placed in a new segment: the funnel's shared effect object goes
                    // into that segment's wrapper at 14 per slot.
                    if (holderPosDic[funnelType][barValue / 5].wrapTarget == null)
                    {
                        holderPosDic[funnelType][barValue / 5].wrapTarget = holderItemsDic[funnelType];
                        holderPosDic[funnelType][barValue / 5].wrapTarget.transform.localPosition = new Vector3
                            (barValue % 5 * 14, 0, 0);
                    }

                    // At each segment boundary after the first, the effect starts again from x 0.
                    if (barValue % 5 == 0&& barValue != 0)
                    {
                        holderPosDic[funnelType][barValue / 5].wrapTarget = holderPosDic[funnelType][barValue / 5].wrapTarget;
                        holderPosDic[funnelType][barValue / 5].wrapTarget.transform.localPosition = new Vector3 
                            (0,0,0);
                    }
                    // Switched off and on so it reactivates even if it was already active.
                    holderPosDic[funnelType][barValue / 5].wrapTarget.SetActive(false);
                    holderPosDic[funnelType][barValue / 5].wrapTarget.SetActive(true);
                    // After 0.5 s the effect moves one slot right and the segment gains the unit;
                    // barValue is captured, so the step lands in the segment computed now.
                    TimerController.Instance.AddDelayTimer(
                        contentPane, 0.5f, () =>
                        {
                            holderPosDic[funnelType][barValue / 5].wrapTarget.transform.localPosition += new Vector3(14, 0, 0);
                            BarDic[funnelType][barValue / 5].GetChild("Bar").asProgress.value += 1;
                        }, true, true
                    );

                    Singleton<RoleDataManager>.Instance.LevelUpFunnel(funnelType);

                    Items[index].GetChild("UpGradeBtn").asButton.GetChild("ValueText").text
                        = Global.SetNum(Singleton<TableManager>.Instance.FunnelTable
                        .GetUpgradeDemand(Singleton<TableManager>.Instance.FunnelTable.fristID + index, true).ToString());

                    // barValue 49 is the 50th unit, which fills all ten segments, so the cost
                    // becomes Text10272 and the button stops responding.
                    if (barValue == 49)
                    {
                        Items[index].GetChild("UpGradeBtn").asButton.GetChild("ValueText").text = Singleton<TableManager>.Instance.LanguageTable.GetString(LanguageID.Text10272);
                        Items[index].GetChild("UpGradeBtn").asButton.touchable = false;
                    }

                    
                    
                }
                else
                {
                    Debug.Log("没有对应的核心芯片");
                }
                
            }
            Delay(650);
        }
    }

    /// <summary>
    /// Sets the point, in GetTime() units, before which UpGrade ignores clicks.
    /// </summary>
    public void Delay(long Value)
    {
        fulltime = GetTime() + Value;
    }
}
