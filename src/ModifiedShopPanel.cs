/*
 * Drives a car upgrade shop screen: a rotatable 3D car drawn through a render texture, three part
 * rows (armor, main gun, sub gun) in a FairyGUI list, and previous/next buttons that step through
 * cars by numeric ID. OnInit builds the pane, picks the list layout from UIManager's full-screen
 * flag and renders three items, which fill Parts and wrappers in index order, so every later
 * method indexes both lists by the same part number 0 to 2. OpenPanel, LastOne, NextOne and BuyCar
 * set CurrentCarID or currentCarData, then either refresh every part row through WindowUpdate or
 * show the unlock window through UnlockCarLevel. Upgrade and car-switch clicks share one throttle:
 * Delay stores a deadline in fulltime, and clicks before it are ignored. ClosePanel makes the
 * shown car the current one only if the player owns it.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using EnumConfig;
using BaseClass;
using DG.Tweening;
using XChange;

public class ModifiedShopPanel : BaseUi
{
    #region 控件绑定变量声明
    /// <summary>
    /// The part list in use, either "BigList" or "PartsList" depending on the full-screen layout
    /// chosen in OnInit.
    /// </summary>
    private GList list;
    private GGraph modelGraph;
    /// <summary>
    /// Role data for the car on screen; it is re-read after every switch, purchase or sub gun
    /// unlock, because WindowUpdate reads levels from it.
    /// </summary>
    private CarData currentCarData;
    private PlayerCarTable playerCarTable;
    private ShowModel showModel;
    private string currentCarID;

    public string CurrentCarID
    {
        get
        {
            return currentCarID;
        }

        set
        {
            currentCarID = value;
        }
    }

    /// <summary>
    /// Deadline in Global.GetTime units before which UpGrade, LastOne and NextOne do nothing; set
    /// by Delay.
    /// </summary>
    private long fulltime;
    public GameObject Model;

    /// <summary>
    /// Part rows in list order (0 armor, 1 main gun, 2 sub gun), appended by the item renderer
    /// during OnInit.
    /// </summary>
    private List<GComponent> Parts = new List<GComponent>();
    private List<string> CarIDs = new List<string>();
    /// <summary>
    /// Upgrade effect wrappers, appended in the same order as Parts, so wrappers[i] belongs to row
    /// i.
    /// </summary>
    private List<GoWrapper> wrappers = new List<GoWrapper>();
    /// <summary>
    /// Holds the sub gun unlock effect; only row 2 fills it, in UnlockEffect.
    /// </summary>
    private GoWrapper Unlockwrapper = new GoWrapper();


    private GGroup unlockWindowGroup;
    private GGroup itemListGroup01;
    private GGroup itemListGroup02;
    private GGroup itemListGroup;
    private GComponent unlockWindow;
    public GButton BuyBtn;
    private GButton lastBtn;
    public GButton nextBtn;
    private GTextField carNameText;
    #endregion

    #region 初始化
    protected override void OnInit()
    {
        // The scene object "showpos01" must exist and carry a ShowModel, or the panel cannot
        // rotate or switch car models.
        Model = GameObject.Find("showpos01");
        showModel = Model.GetComponent<ShowModel>();
        playerCarTable = Singleton<TableManager>.Instance.PlayerCarTable;

        contentPane = UIPackage.CreateObject(UiPackageEnum.ModifiedShopPackge.ToString(), UiEnum.ModifiedShopPanel.ToString()).asCom;

        Center();
        modal = false;
        // Stretches the full-screen graph to the root height minus the UI offset kept by
        // UIManager.
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
        SetXY(0, 0);
        // Must run before the branch below, which reads itemListGroup01 and itemListGroup02.
        GetComponent();
        // Full screen uses "BigList" with RenderListItemLong; otherwise "PartsList" with
        // RenderListItem. itemListGroup is left pointing at the visible group.
        if (Singleton<UIManager>.Instance.IsFullScreen)
        {
            itemListGroup01.visible = false;
            itemListGroup = itemListGroup02;
            list = contentPane.GetChild("BigList").asList;
            list.itemRenderer = RenderListItemLong;
        }
        else
        {
            itemListGroup02.visible = false;
            itemListGroup = itemListGroup01;
            list = contentPane.GetChild("PartsList").asList;
            list.itemRenderer = RenderListItem;
        }

        // Setting numItems makes FairyGUI call the item renderer for indices 0, 1 and 2, which
        // fills Parts and wrappers; no other code adds to them.
        list.numItems = 3;

        CreatShowImage();
        Gesture();
    }

    public void GetComponent()
    {
        carNameText = contentPane.GetChild("CarNameText").asTextField;
        unlockWindowGroup = contentPane.GetChild("UnlockWindowGroup").asGroup;
        itemListGroup01 = contentPane.GetChild("ItemListGroup").asGroup;
        itemListGroup02 = contentPane.GetChild("ItemListGroup01").asGroup;
        unlockWindow = contentPane.GetChild("UnlockWindow").asCom;
        BuyBtn = unlockWindow.GetChild("BuyBtn").asButton;
        lastBtn = contentPane.GetChild("LasrBtn").asButton;
        nextBtn = contentPane.GetChild("NextBtn").asButton;
    }

    public override void SetText()
    {
        // A null CurrentCarID means no car has been chosen yet, so the name comes from the role's
        // current car and the unlock level text is left alone.
        if (CurrentCarID != null)
        {
            PlayerCarData playerCarData = Singleton<TableManager>.Instance.PlayerCarTable.GetData(CurrentCarID);
            unlockWindow.GetChild("LevelText").text = Singleton<TableManager>.Instance.LanguageTable.GetString(LanguageID.Text10231).Replace("%d", playerCarData.UnlockLevel.ToString());
            carNameText.text = Singleton<TableManager>.Instance.LanguageTable.GetString(playerCarData.Name);
        }
        else
        {
            PlayerCarData playerCarData = Singleton<TableManager>.Instance.PlayerCarTable.GetData(Singleton<RoleDataManager>.Instance.CurCarId);
            carNameText.text = Singleton<TableManager>.Instance.LanguageTable.GetString(playerCarData.Name);
        }
    }

    public override void AddEvent()
    {
        // Each Add is matched in DelEvent: the three navigation and OK buttons lose all listeners,
        // BuyBtn only BuyCar.
        lastBtn.onClick.Add(LastOne);
        nextBtn.onClick.Add(NextOne);
        contentPane.GetChild("OkBtn").asButton.onClick.Add(CloseWindow);
        BuyBtn.onClick.Add(BuyCar);
    }

    public override void DelEvent()
    {
        lastBtn.RemoveEventListeners();
        nextBtn.asButton.RemoveEventListeners();
        contentPane.GetChild("OkBtn").asButton.RemoveEventListeners();
        BuyBtn.onClick.Remove(BuyCar);
    }

    /// <summary>
    /// Stops the "ShowTip" transition on every part row, and StopPropagation keeps the click from
    /// reaching the row's parent components.
    /// </summary>
    private void HelpBtnClick(EventContext eventContext)
    {
        for (int i = 0; i < Parts.Count; i++)
        {
            Parts[i].GetTransition("ShowTip").Stop(true, false);
        }

        eventContext.StopPropagation();
    }
    #endregion

    #region 打开窗口
    public override void OpenPanel()
    {
        base.OpenPanel();
        // A pending unlock car ID is shown and consumed, except at role level 21, where it is kept
        // for a later opening and the current car is shown.
        if (GameController.Instance.UnlockCarId != string.Empty && Singleton<RoleDataManager>.Instance.CurLevel != 21)
        {
            CurrentCarID = GameController.Instance.UnlockCarId;
            GameController.Instance.UnlockCarId = string.Empty;
        }
        else
        {
            CurrentCarID = Singleton<RoleDataManager>.Instance.CurCarId;
        }
        currentCarData = Singleton<RoleDataManager>.Instance.GetCarData(CurrentCarID);
        // base.OpenPanel named the car of the last opening; this one is named now.
        SetText();

        // Both show again, as an earlier opening may have hidden one at the first or last car.
        lastBtn.visible = true;
        nextBtn.visible = true;
        if (CurrentCarID == Singleton<TableManager>.Instance.PlayerCarTable.fristCarid.ToString())
        {
            lastBtn.visible = false;
        }

        if (CurrentCarID == Singleton<TableManager>.Instance.PlayerCarTable.endCarid.ToString())
        {
            nextBtn.visible = false;
        }

        // Loads the model for the chosen car into the show position; previous/next switches go
        // through showModel.LastOne and NextOne instead.
        showModel.GetCarModel(CurrentCarID);

        // Owned cars show the part rows refreshed from currentCarData; unowned cars show the
        // unlock window with its level and price.
        if (Singleton<RoleDataManager>.Instance.IsHave(CurrentCarID))
        {
            unlockWindowGroup.visible = false;
            itemListGroup.visible = true;
            for (int i = 0; i < Parts.Count; i++)
            {
                WindowUpdate(i);
            }
        }
        else
        {
            itemListGroup.visible = false;
            unlockWindowGroup.visible = true;
            UnlockCarLevel();
        }
    }

    public override void ClosePanel()
    {
        base.ClosePanel();
        // Only an owned car becomes the stored current car; otherwise the previously stored
        // CurCarId is used for the game's car model.
        if (Singleton<RoleDataManager>.Instance.IsHave(CurrentCarID))
        {
            Singleton<RoleDataManager>.Instance.CurCarId = CurrentCarID;
            LocalDataTool.SetSecretString("CurCarId", Singleton<RoleDataManager>.Instance.CurCarId);
        }
        GameController.Instance.SetCarModel(Singleton<RoleDataManager>.Instance.CurCarId);

        for (int i = 0; i < Parts.Count; i++)
        {
            Parts[i].GetTransition("ShowTip").Stop(true, false);
        }

        if (Singleton<UIManager>.Instance.IsWindowOpen(UiEnum.LogonPanel))
        {
            Singleton<UIManager>.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).UpdateRedDot();
        }

        // Hides the sub gun unlock effect so it is not still playing when the panel opens again.
        Unlockwrapper.wrapTarget.SetActive(false);
    }

    protected override void ShowComplete()
    {
        base.ShowComplete();

        // The Modified guide takes priority; the BuyNewCar guide starts only if the first one is
        // not due at step 1.
        if (Singleton<GuideManager>.Instance.CheckIsGuide(GuideId.Modified, 1))
        {
            Singleton<GuideManager>.Instance.StartGuide(GuideId.Modified);
        }
        else if (Singleton<GuideManager>.Instance.CheckIsGuide(GuideId.BuyNewCar, 1))
        {
            Singleton<GuideManager>.Instance.StartGuide(GuideId.BuyNewCar);
        }
    }
    #endregion
    #region 方法
    /// <summary>
    /// 初始化列表
    /// </summary>
    /// <param name="index"></param>
    /// <param name="obj"></param>
    private void RenderListItemLong(int index, GObject obj)
    {
        GComponent item = obj.asCom;

        // The row's label key is 10074, 10075 or 10076 by index; WindowUpdate later sets it again
        // as a string.
        item.GetChild("PartsText").data = 10074 + index;

        item.GetChild("BG").asLoader.url = UIPackage.GetItemURL(UiPackageEnum.ModifiedShopPackge.ToString(), "diban" + index);
        item.GetChild("PartsIcon").asLoader.url = UIPackage.GetItemURL(UiPackageEnum.ModifiedShopPackge.ToString(), "icon" + index);

        // The lambda captures index, so each row's upgrade and unlock buttons act on their own
        // part.
        item.GetChild("UPBtn").asButton.onClick.Add(() =>
        {
            UpGrade(index);
        });

        item.GetChild("UnlockWindow").asCom.GetChild("UnlockBtn").asButton.onClick.Add(() =>
        {
            ButSubGun(index);
        });

        item.GetChild("HelpBtn").asButton.onClick.Add(HelpBtnClick);

        // Order matters: UnlockEffect and AddUpGradeEffect must run for each index in turn so
        // wrappers stays aligned with Parts.
        UnlockEffect(item.GetChild("UnlockWindow").asCom, index);
        AddUpGradeEffect(item, index);
        Global.AddHlepTipOnClick(item, index, 10234);
        Parts.Add(list.GetChildAt(index).asCom);
    }

    /// <summary>
    /// Same as RenderListItemLong apart from the background image, which uses the "dibanL" set.
    /// </summary>
    private void RenderListItem(int index, GObject obj)
    {
        GComponent item = obj.asCom;

        item.GetChild("PartsText").data = 10074 + index;

        item.GetChild("BG").asLoader.url = UIPackage.GetItemURL(UiPackageEnum.ModifiedShopPackge.ToString(), "dibanL" + index);
        item.GetChild("PartsIcon").asLoader.url = UIPackage.GetItemURL(UiPackageEnum.ModifiedShopPackge.ToString(), "icon" + index);

        item.GetChild("UPBtn").asButton.onClick.Add(() =>
        {
            UpGrade(index);
        });

        item.GetChild("UnlockWindow").asCom.GetChild("UnlockBtn").asButton.onClick.Add(() =>
        {
            ButSubGun(index);
        });

        item.GetChild("HelpBtn").asButton.onClick.Add(HelpBtnClick);

        UnlockEffect(item.GetChild("UnlockWindow").asCom, index);
        AddUpGradeEffect(item, index);
        Global.AddHlepTipOnClick(item, index, 10234);
        Parts.Add(list.GetChildAt(index).asCom);
    }

    /// <summary>
    /// 创建模型
    /// </summary>
    public void CreatShowImage()
    {
        // The model is not placed in the UI directly: a camera is expected to render it into the
        // loaded RenderTexture, which this Image shows inside the "ModelShow" graph.
        modelGraph = contentPane.GetChild("ShowWindow").asCom.GetChild("ModelShow").asGraph;
        RenderTexture renderTexture = Resources.Load<RenderTexture>("ShowModel/ModleRT");
        Material mat = Resources.Load<Material>("ShowModel/ModleMat");
        Image img = new Image();
        img.pivot = new Vector2(0.5f, 0.5f);
        img.SetScale(1, 1);
        img.texture = new NTexture(renderTexture);
        img.material = mat;
        modelGraph.SetNativeObject(img);
    }

    /// <summary>
    /// 解锁炮台特效
    /// </summary>
    /// <param name="gc"></param>
    /// <param name="index"></param>
    public void UnlockEffect(GComponent gc, int index)
    {
        // Only the sub gun row (index 2) has an unlock window effect; it is created hidden and
        // shown by ButSubGun.
        if (index == 2)
        {
            GGraph holder = gc.GetChild("holder").asGraph;
            UnityEngine.Object obj = Resources.Load("Effect/Prefab/Special_ui_1009");
            GameObject go = UnityEngine.Object.Instantiate(obj) as GameObject;
            go.SetActive(false);
            Unlockwrapper.wrapTarget = go;
            holder.SetNativeObject(Unlockwrapper);

        }
    }

    /// <summary>
    /// Creates a hidden upgrade effect in the row's "holder" graph and appends its wrapper, so the
    /// wrapper's position in wrappers equals index. Only indices 0 to 2 map to a prefab name.
    /// </summary>
    public void AddUpGradeEffect(GComponent gc, int index)
    {
        GoWrapper wrap = new GoWrapper();
        string path = string.Empty;
        switch (index)
        {
            case 0:
                path = "Special_ui_1010_1";
                break;
            case 1:
                path = "Special_ui_1010_2";
                break;
            case 2:
                path = "Special_ui_1010_3";
                break;
            default:
                break;
        }

        GGraph holder = gc.asCom.GetChild("holder").asGraph;
        UnityEngine.Object obj = Resources.Load("Effect/Prefab/" + path);
        GameObject go = UnityEngine.Object.Instantiate(obj) as GameObject;
        go.SetActive(false);
        wrap.wrapTarget = go;
        holder.SetNativeObject(wrap);
        wrappers.Add(wrap);
    }

    public void UpGrade(int index)
    {
        // Ignored until the 400-unit delay from the previous upgrade or switch has passed.
        if (Global.GetTime() > fulltime)
        {
            // Each case reads the gold cost and level of one attribute before upgrading, so
            // currentLevel is the level before the upgrade.
            long currentDemand = 0;
            float currentLevel = 0;
            CarAttribute carAttribut = CarAttribute.Armor;
            long nextDemand = 0;

            switch (index)
            {
                case 0:
                    currentDemand = playerCarTable.GetUpgradeDemand(CurrentCarID, CarAttribute.Armor, false);
                    carAttribut = CarAttribute.Armor;
                    currentLevel = Singleton<RoleDataManager>.Instance.GetCarData(CurrentCarID).ArmorLevel;
                    SoundService.sharedInstance.PlayCilp(SoundType.Car_hp_upgrade);
                    break;
                case 1:
                    currentDemand = playerCarTable.GetUpgradeDemand(CurrentCarID, CarAttribute.MainGun, false);
                    carAttribut = CarAttribute.MainGun;
                    currentLevel = Singleton<RoleDataManager>.Instance.GetCarData(CurrentCarID).MainGunLevel;
                    SoundService.sharedInstance.PlayCilp(SoundType.Car_mgun_upgrade);
                    break;
                case 2:
                    currentDemand = playerCarTable.GetUpgradeDemand(CurrentCarID, CarAttribute.SubGun, false);
                    carAttribut = CarAttribute.SubGun;
                    currentLevel = Singleton<RoleDataManager>.Instance.GetCarData(CurrentCarID).SubGunLevel;
                    SoundService.sharedInstance.PlayCilp(SoundType.Car_egun_upgrade);
                    break;
                default:
                    break;
            }

            // UseCurrency is called before the level cap is checked, and the upgrade happens only
            // if both hold.
            if (Singleton<RoleDataManager>.Instance.UseCurrency(CurrencyType.Gold, currentDemand) && currentLevel < 16)
            {
                Singleton<RoleDataManager>.Instance.LevelUpCar(CurrentCarID, carAttribut);
                // Turning the effect off and on again restarts it even if it is still playing from
                // the last upgrade.
                wrappers[index].wrapTarget.SetActive(false);
                wrappers[index].wrapTarget.SetActive(true);
                Model.GetComponentInChildren<PlayerCarShowModel>().SetModel(carAttribut);
                var progresss = list.GetChildAt(index).asCom.GetChild("UpProgressBar").asProgress;
                // The old level equals the new level minus 1, the same scale WindowUpdate uses.
                // Example: level 3 upgraded to 4 shows 3 on the bar.
                progresss.value = currentLevel;
                // Read after LevelUpCar, so this is the cost of the next level, shown on the
                // button.
                nextDemand = playerCarTable.GetUpgradeDemand(CurrentCarID, carAttribut, false);
                list.GetChildAt(index).asCom.GetChild("UPBtn").asButton.title = Global.SetNum(nextDemand.ToString());
                // Old level 15 means the part is now at 16, the top level: the button shows the
                // Text10272 string and stops taking touches, matching the level > 15 check in
                // WindowUpdate.
                if (currentLevel == 15)
                {
                    list.GetChildAt(index).asCom.GetChild("UPBtn").asButton.title = Singleton<TableManager>.Instance.LanguageTable.GetString(LanguageID.Text10272);
                    list.GetChildAt(index).asCom.GetChild("UPBtn").asButton.touchable = false;
                }
            }
            // Runs whether or not the purchase succeeded, so any upgrade click blocks the next
            // ones for 400 units.
            Delay(400);
        }
    }


    /// <summary>
    /// 上一个
    /// </summary>
    public void LastOne()
    {
        if (Global.GetTime() > fulltime)
        {
            // Turns off auto rotation and sets the angle to -147 before the model switch.
            showModel.isRotation = false;
            showModel.angel = -147;
            SoundService.sharedInstance.PlayCilp(SoundType.Car_switch);
            int index;
            // Car IDs are numeric; if parsing fails, index stays 0 and is then clamped up to
            // fristCarid.
            int.TryParse(CurrentCarID, out index);
            index--;
            // Keeps the ID within fristCarid to fristCarid + 14, 15 cars. Example: with fristCarid
            // 100, going back from 100 gives 99, clamped to 100.
            index = Mathf.Clamp(index, Singleton<TableManager>.Instance.PlayerCarTable.fristCarid, Singleton<TableManager>.Instance.PlayerCarTable.fristCarid + 14);

            CurrentCarID = index.ToString();
            currentCarData = Singleton<RoleDataManager>.Instance.GetCarData(CurrentCarID);
            carNameText.text = Singleton<TableManager>.Instance.LanguageTable.GetString(Singleton<TableManager>.Instance.PlayerCarTable.GetData(CurrentCarID).Name);
            // Reaching the first car hides the back button; any other step back means the last car
            // was left, so the next button shows again.
            if (index == Singleton<TableManager>.Instance.PlayerCarTable.fristCarid)
            {
                lastBtn.visible = false;
            }
            else
            {
                nextBtn.visible = true;
            }

            if (Singleton<RoleDataManager>.Instance.IsHave(CurrentCarID))
            {
                unlockWindowGroup.visible = false;
                itemListGroup.visible = true;
                for (int i = 0; i < Parts.Count; i++)
                {
                    WindowUpdate(i);
                }
            }
            else
            {
                itemListGroup.visible = false;
                unlockWindowGroup.visible = true;
                UnlockCarLevel();
            }

            // Reads the field, which holds the same value as CurrentCarID.
            showModel.LastOne(currentCarID);

            // Starts the same 400-unit throttle that UpGrade uses.
            Delay(400);
        }
    }

    /// <summary>
    /// 下一个
    /// </summary>
    public void NextOne()
    {
        if (Global.GetTime() > fulltime)
        {
            showModel.isRotation = false;
            showModel.angel = -147;
            SoundService.sharedInstance.PlayCilp(SoundType.Car_switch);
            int index;
            int.TryParse(CurrentCarID, out index);
            index++;
            // Clamped to the same range as LastOne. Example: with fristCarid 100, going forward
            // from 114 gives 115, clamped to 114.
            index = Mathf.Clamp(index, Singleton<TableManager>.Instance.PlayerCarTable.fristCarid, Singleton<TableManager>.Instance.PlayerCarTable.fristCarid + 14);

            CurrentCarID = index.ToString();
            currentCarData = Singleton<RoleDataManager>.Instance.GetCarData(CurrentCarID);
            carNameText.text = Singleton<TableManager>.Instance.LanguageTable.GetString(Singleton<TableManager>.Instance.PlayerCarTable.GetData(CurrentCarID).Name);
            // Reaching fristCarid + 14 hides the next button; any other step forward shows the
            // back button again.
            if (index == Singleton<TableManager>.Instance.PlayerCarTable.fristCarid + 14)
            {
                nextBtn.visible = false;
            }
            else
            {
                lastBtn.visible = true;
            }

            if (Singleton<RoleDataManager>.Instance.IsHave(CurrentCarID))
            {
                unlockWindowGroup.visible = false;
                itemListGroup.visible = true;
                for (int i = 0; i < Parts.Count; i++)
                {
                    WindowUpdate(i);
                }
            }
            else
            {
                itemListGroup.visible = false;
                unlockWindowGroup.visible = true;
                UnlockCarLevel();
            }

            showModel.NextOne(currentCarID);

            Delay(400);
        }
    }

    public void CloseWindow()
    {
        SoundService.sharedInstance.PlayCilp(SoundType.Button_click);
        Singleton<UIManager>.Instance.CloseWindow(UiEnum.ModifiedShopPanel);
    }

    /// <summary>
    /// 更新窗口
    /// </summary>
    public void WindowUpdate(int index)
    {
        // index must be 0 to 2 and Parts must already be filled by the item renderer.
        GComponent Part = Parts[index];
        switch (index)
        {
            case 0:
                Part.GetChild("PartsText").data = "10074";
                // The bar shows level minus 1, so a level 1 part shows 0 and a level 16 part shows
                // 15.
                Part.GetChild("UpProgressBar").asProgress.value = currentCarData.ArmorLevel - 1;
                // Above level 15 the part is at its cap: the button shows the Text10272 string and
                // ignores touches. Otherwise it shows the gold cost of the next level and takes
                // touches again, which matters when switching from a maxed car.
                if (Singleton<RoleDataManager>.Instance.GetCarData(CurrentCarID).ArmorLevel > 15)
                {
                    list.GetChildAt(index).asCom.GetChild("UPBtn").asButton.title = Singleton<TableManager>.Instance.LanguageTable.GetString(LanguageID.Text10272);
                    list.GetChildAt(index).asCom.GetChild("UPBtn").asButton.touchable = false;
                }
                else
                {
                    Part.GetChild("UPBtn").asButton.title = Global.SetNum(playerCarTable.GetUpgradeDemand(CurrentCarID, CarAttribute.Armor, false).ToString());
                    list.GetChildAt(index).asCom.GetChild("UPBtn").asButton.touchable = true;
                }
                break;
            case 1:
                Part.GetChild("PartsText").data = "10075";
                Part.GetChild("UpProgressBar").asProgress.value =  currentCarData.MainGunLevel - 1;
                if (Singleton<RoleDataManager>.Instance.GetCarData(CurrentCarID).MainGunLevel > 15)
                {
                    list.GetChildAt(index).asCom.GetChild("UPBtn").asButton.title = Singleton<TableManager>.Instance.LanguageTable.GetString(LanguageID.Text10272);
                    list.GetChildAt(index).asCom.GetChild("UPBtn").asButton.touchable = false;
                }
                else
                {
                    Part.GetChild("UPBtn").asButton.title = Global.SetNum(playerCarTable.GetUpgradeDemand(CurrentCarID, CarAttribute.MainGun, false).ToString());
                    list.GetChildAt(index).asCom.GetChild("UPBtn").asButton.touchable = true;
                }
                break;
            case 2:
                // The sub gun row behaves like the others only once the sub gun is bought; until
                // then its unlock window covers the row and shows the diamond price.
                if (currentCarData.IsBuySubGun)
                {
                    Part.GetChild("UnlockWindow").visible = false;
                    Part.GetChild("UnlockWindow").asCom.GetChild("Icon").visible = true;
                    Part.GetChild("PartsText").data = "10076";
                    Part.GetChild("UpProgressBar").asProgress.value = currentCarData.SubGunLevel - 1;
                    if (Singleton<RoleDataManager>.Instance.GetCarData(CurrentCarID).SubGunLevel > 15)
                    {
                        list.GetChildAt(index).asCom.GetChild("UPBtn").asButton.title = Singleton<TableManager>.Instance.LanguageTable.GetString(LanguageID.Text10272);
                        list.GetChildAt(index).asCom.GetChild("UPBtn").asButton.touchable = false;
                    }
                    else
                    {
                        Part.GetChild("UPBtn").asButton.title = Global.SetNum(playerCarTable.GetUpgradeDemand(CurrentCarID, CarAttribute.SubGun, false).ToString());
                        list.GetChildAt(index).asCom.GetChild("UPBtn").asButton.touchable = true;
                    }
                }
                else
                {
                    Part.GetChild("UnlockWindow").visible = true;
                    Part.GetChild("UnlockWindow").asCom.GetChild("UnlockBtn").asButton.title = playerCarTable.GetSubGDiamond(currentCarID).ToString();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 未拥有车辆解锁等级
    /// </summary>
    public void UnlockCarLevel()
    {
        PlayerCarData playerCarData = Singleton<TableManager>.Instance.PlayerCarTable.GetData(CurrentCarID);
        unlockWindow.GetChild("LevelText").text = Singleton<TableManager>.Instance.LanguageTable.GetString(LanguageID.Text10231).Replace("%d", playerCarData.UnlockLevel.ToString());
        unlockWindow.GetChild("ZSText").text = playerCarData.BuyPrice.ToString();
        // Buying needs a player level strictly above the car's unlock level. Example: unlock level
        // 10 at player level 10 still shows the level text and hides the buy button.
        if (playerCarData.UnlockLevel < Singleton<RoleDataManager>.Instance.CurLevel)
        {
            unlockWindow.GetChild("TextGroup").visible = false;
            unlockWindow.asCom.GetChild("BuyBtn").visible = true;
            unlockWindow.asCom.GetChild("BuyBtn").asButton.title = playerCarData.BuyPrice.ToString();
        }
        else
        {
            unlockWindow.GetChild("TextGroup").visible = true;
            unlockWindow.asCom.GetChild("BuyBtn").visible = false;
        }
    }

    public void BuyCar()
    {
        PlayerCarData playerCarData = Singleton<TableManager>.Instance.PlayerCarTable.GetData(CurrentCarID);
        // Spends diamonds equal to the car's BuyPrice; if UseCurrency returns false, nothing
        // changes on screen.
        if (Singleton<RoleDataManager>.Instance.UseCurrency(CurrencyType.Diamond, playerCarData.BuyPrice))
        {
            TrackEvent.Event("UnlockCar", CurrentCarID);
            Singleton<RoleDataManager>.Instance.BuyCar(CurrentCarID);
            currentCarData = Singleton<RoleDataManager>.Instance.GetCarData(CurrentCarID);
            // Hands the new car data to the model in the show position.
            Model.GetComponentInChildren<PlayerCarShowModel>()._carData = currentCarData;
            // Part rows are refreshed before the group swap, so they appear with the bought car's
            // levels.
            for (int i = 0; i < Parts.Count; i++)
            {
                WindowUpdate(i);
            }

            unlockWindowGroup.visible = false;
            itemListGroup.visible = true;
        }
    }


    public GComponent GetMainItem()
    {
        // Returns the main gun row, index 1 in the list.
        return list.GetChildAt(1).asCom;
    }
    #endregion

    private void ButSubGun(int index)
    {
        GComponent Part = Parts[index];
        // Runs only while the sub gun is not yet bought and the diamond cost from GetSubGDiamond
        // can be paid.
        if (!currentCarData.IsBuySubGun && Singleton<RoleDataManager>.Instance.UseCurrency(CurrencyType.Diamond, playerCarTable.GetSubGDiamond(currentCarID)))
        {
            Unlockwrapper.wrapTarget.SetActive(false);
            // Restarts the unlock effect from the beginning.
            Unlockwrapper.wrapTarget.SetActive(true);
            Part.GetChild("UnlockWindow").asCom.GetChild("Icon").visible = false;
            TrackEvent.Event("UnlockSubGun", CurrentCarID);
            // The sub gun is unlocked through LevelUpCar on the SubGun attribute, and
            // currentCarData is re-read so WindowUpdate sees the change.
            Singleton<RoleDataManager>.Instance.LevelUpCar(currentCarID, CarAttribute.SubGun);
            currentCarData = Singleton<RoleDataManager>.Instance.GetCarData(CurrentCarID);
            // After 1.0 second the sub gun row is refreshed and the effect hidden, leaving time
            // for the effect to play before the unlock window closes.
            TimerController.Instance.AddDelayTimer(contentPane, 1.0f, () =>
            {
                WindowUpdate(2);
                Unlockwrapper.wrapTarget.SetActive(false);
            }, true, true);
            Model.GetComponentInChildren<PlayerCarShowModel>().SetModel(CarAttribute.SubGun);
        }

    }

    public void Gesture()
    {
        SwipeGesture swipe;
        // Both layouts attach the swipe to the same "ShowWindow" component.
        if (Singleton<UIManager>.Instance.IsFullScreen)
        {
            swipe = new SwipeGesture(contentPane.GetChild("ShowWindow").asCom);
        }
        else
        {
            swipe = new SwipeGesture(contentPane.GetChild("ShowWindow").asCom);
        }
        swipe.onMove.Add(OnSwipeMove);
        swipe.onEnd.Add(OnSwipeEnd);
    }

    private void OnSwipeMove(EventContext context)
    {
        // Auto rotation stays off while dragging, and its angle is taken from the y rotation of
        // modellist[1]; OnSwipeEnd turns it back on.
        showModel.isRotation = false;
        showModel.angel = showModel.modellist[1].transform.localRotation.eulerAngles.y;
        SwipeGesture swipe;
        swipe = (SwipeGesture)context.sender;
        Vector3 eulerDelta;
        eulerDelta = new Vector3();
        // Only swipes that are mostly horizontal rotate the model, around the world Y axis,
        // opposite to delta.x. Moves under 2 after rounding are dropped. For vertical swipes eulerDelta
        // stays zero, so Rotate changes nothing.
        if (Mathf.Abs(swipe.delta.x) > Mathf.Abs(swipe.delta.y))
        {
            eulerDelta.y = -Mathf.Round(swipe.delta.x);
            if (Mathf.Abs(eulerDelta.y) < 2)
            {
                return;
            }
        }
        // Rotates the whole show position object in world space, so the model turns around the
        // world Y axis.
        Model.transform.Rotate(eulerDelta, Space.World);
    }

    private void OnSwipeEnd(EventContext context)
    {
        showModel.isRotation = true;
    }
    /// <summary>
    /// Sets the deadline that UpGrade, LastOne and NextOne compare with Global.GetTime; value is in
    /// the same units.
    /// </summary>
    public void Delay(long value)
    {
        fulltime = Global.GetTime() + value;
    }

}
