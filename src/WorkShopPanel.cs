/*
 * Runs the workshop screen, where props are upgraded with gold. OnInit builds one list entry and
 * one hidden upgrade effect for each prop marked CanLevelUp, both keyed by prop id, and puts a
 * render-texture view of the car model on screen. OpenPanel refreshes every entry through
 * ItemShow. Clicks on an entry's confirm button or on the entry itself go through LevelUp, which
 * charges gold, replays the effect and redraws that entry. A shared fulltime stamp set by Delay
 * throttles repeated clicks.
 */
using System.Collections.Generic;
using BaseClass;
using EnumConfig;
using FairyGUI;
using XChange;
using Object = System.Object;

public class WorkShopPanel : BaseUi
{
    private GList list;
    /// <summary>
    /// Maps each prop id to its list entry; it holds only props with CanLevelUp.
    /// </summary>
    private Dictionary<string, GComponent> _itemList = new Dictionary<string, GComponent>();
    /// <summary>
    /// Maps each prop id to the wrapper of its upgrade effect, which LevelUp toggles to replay it.
    /// </summary>
    private Dictionary<string, GoWrapper> goWrappers = new Dictionary<string, GoWrapper>();
    private GGraph modelGraph;
    private ShowModel showModel;
    public UnityEngine.GameObject Model;
    private int index;
    private long fulltime;
    protected override void OnInit()
    {
        // Find returns null when no object named showpos01 exists, and the next line would then
        // throw.
        Model = UnityEngine.GameObject.Find("showpos01");
        showModel = Model.GetComponent<ShowModel>();
        contentPane = UIPackage.CreateObject(UiPackageEnum.WorkShopPackage.ToString(), UiEnum.WorkShopPanel.ToString())
            .asCom;
        Center();
        modal = false;
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - UIManager.Instance.UiMoveDis;
        list = contentPane.GetChild("ItemList").asList;
        foreach (KeyValuePair<string, PropData> pair in TableManager.Instance.PropTable.Table)
        {
            if (pair.Value.CanLevelUp)
            {
                GComponent item = list.AddItemFromPool().asCom;
                item.GetChild("ItemIcon").asLoader.url =
                    UIPackage.GetItemURL(UiPackageEnum.WorkShopPackage.ToString(), pair.Value.SourceId);
                _itemList.Add(pair.Value.Id, item);
                // The prop id is stored on both the entry and its confirm button; the click
                // handlers and ItemShow read it back from there.
                item.data = pair.Value.Id;
                item.asCom.GetChild("ConfirmBtn").asButton.data = pair.Value.Id;
                GGraph obj = item.asCom.GetChild("holder").asGraph;
                var effectResources = UnityEngine.Resources.Load("Effect/Prefab/" + "Special_ui_1007");
                UnityEngine.GameObject effect = UnityEngine.Object.Instantiate(effectResources) as UnityEngine.GameObject;
                effect.SetActive(false);
                GoWrapper wrapper = new GoWrapper(effect);
                obj.SetNativeObject(wrapper);
                goWrappers.Add(pair.Value.Id,wrapper);
                string id = item.asCom.GetChild("ConfirmBtn").asButton.data.ToString();
                PropData data = TableManager.Instance.PropTable.GetProData(id);
                item.GetChild("ItemText").asTextField.data = data.Name;
                // int.Parse requires the prop's Des field to hold an integer and throws otherwise.
                Global.AddHlepTipOnClick(item, 0, int.Parse(data.Des));
                item.GetChild("HelpTip").onClick.Add(HelpBtnClick);
                
                
                index++;
                
            }
        }

        SetXY(0, 0);
        IsPlaySound = false;
        CreatShowImage();
    }

    public override void OpenPanel()
    {
        base.OpenPanel();
        UpdateList();
        showModel.GetCarModel(RoleDataManager.Instance.CurCarId);
    }

    public override void ClosePanel()
    {
        base.ClosePanel();
        // Scrolls the list back to the top, so the next opening starts there.
        list.scrollPane.SetPercY(0,true);
        foreach (var pair in _itemList)
        {
            pair.Value.GetTransition("ShowTip").Stop(true,false);
        }
        
        if (UIManager.Instance.IsWindowOpen(UiEnum.LogonPanel))
        {
            UIManager.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).UpdateRedDot();
        }
    }

    /// <summary>
    /// Displays the ModleRT render texture through the ModleMat material in the ModelShow graph,
    /// centered by a 0.5 pivot, so whatever renders into that texture appears in the window.
    /// </summary>
    public void CreatShowImage()
    {
        modelGraph = contentPane.GetChild("ShowWindow").asCom.GetChild("ModelShow").asGraph;
        UnityEngine.RenderTexture rt = UnityEngine.Resources.Load<UnityEngine.RenderTexture>("ShowModel/ModleRT");
        UnityEngine.Material mat = UnityEngine.Resources.Load<UnityEngine.Material>("ShowModel/ModleMat");
        Image img = new Image();
        img.pivot = new UnityEngine.Vector2(0.5f, 0.5f);
        img.SetScale(1, 1);
        img.texture = new NTexture(rt);
        img.material = mat;
        modelGraph.SetNativeObject(img);
    }

    public override void AddEvent()
    {
        contentPane.GetChild("OKBtn").asButton.onClick.Add(CloseWindow);
        foreach (var pair in _itemList)
        {
            pair.Value.asCom.GetChild("ConfirmBtn").asButton.onClick.Add(LevelUpBtnClick);
            pair.Value.asCom.GetChild("HelpBtn").asButton.onClick.Add(HelpBtnClick);
        }

        list.onClickItem.Add(OnClickItem);
    }

    public override void DelEvent()
    {
        contentPane.GetChild("OKBtn").asButton.onClick.Remove(CloseWindow);
        foreach (var pair in _itemList)
        {
            pair.Value.asCom.GetChild("ConfirmBtn").asButton.onClick.Remove(LevelUpBtnClick);
            pair.Value.asCom.GetChild("HelpBtn").asButton.onClick.Remove(HelpBtnClick);
        }

        list.onClickItem.Remove(OnClickItem);
    }

    protected override void ShowComplete()
    {
        base.ShowComplete();

        // Starts at most one guide per showing, trying SpecialProp1, then 2, then 3.
        if (GuideManager.Instance.CheckIsGuide(GuideId.SpecialProp1))
        {
            GuideManager.Instance.StartGuide(GuideId.SpecialProp1);
        }
        else if (GuideManager.Instance.CheckIsGuide(GuideId.SpecialProp2))
        {
            GuideManager.Instance.StartGuide(GuideId.SpecialProp2);
        }
        else if (GuideManager.Instance.CheckIsGuide(GuideId.SpecialProp3))
        {
            GuideManager.Instance.StartGuide(GuideId.SpecialProp3);
        }
    }

    public void CloseWindow()
    {
        SoundService.sharedInstance.PlayCilp(SoundType.Button_click, 0.5f);
        UIManager.Instance.CloseWindow(UiEnum.WorkShopPanel);
    }

    public GComponent GetPropItem(string id)
    {
        // Throws KeyNotFoundException for an id with no entry, such as a prop without CanLevelUp.
        return _itemList[id];
    }

    private void UpdateList()
    {
        foreach (GObject child in list.GetChildren())
        {
            if (child != null)
            {
                ItemShow(child.asCom);
            }
        }
    }

    /// <summary>
    /// Redraws an entry from its prop data. The bar shows the stored level minus one out of
    /// MaxLevel, and the button shows the next upgrade cost, or text 10272 when full. For level 3
    /// the bar reads 2 and the cost is CountLevelUpGold(id, 3), the amount LevelUp charges.
    /// </summary>
    private void ItemShow(GComponent item)
    {
        string id = item.asCom.GetChild("ConfirmBtn").asButton.data.ToString();
        PropData data = TableManager.Instance.PropTable.GetProData(id);
        item.GetChild("ItemText").asTextField.data = data.Name;
        var progress = item.GetChild("LevelProgressBar").asProgress;
        progress.max = data.MaxLevel;
        progress.value = RoleDataManager.Instance.GetWorkShopLevel(id) - 1;
        if (progress.value == data.MaxLevel)
        {
            item.asCom.GetChild("ConfirmBtn").asButton.title = TableManager.Instance.LanguageTable.GetString("10272");
        }
        else
        {
            item.asCom.GetChild("ConfirmBtn").asButton.title = Global.SetNum(
                TableManager.Instance.PropTable.CountLevelUpGold(id, (int) progress.value + 1)
                    .ToString());
        }

        // Locked props show the required level in the unlock overlay and move to child index 100.
        // Unlocked ones hide the overlay again, because the same entries are redrawn on every
        // opening.
        if (data.Unlock > RoleDataManager.Instance.CurLevel)
        {
            item.GetChild("UnlockWindow").visible = true;
            item.GetChild("UnlockWindow").asCom.GetChild("UnlockLevelText").asTextField.text =
                TableManager.Instance.LanguageTable.GetString("10231").Replace("%d", data.Unlock.ToString());
            list.SetChildIndex(item, 100);
            item.GetChild("ItemIcon").asLoader.grayed = true;
        }
        else
        {
            item.GetChild("UnlockWindow").visible = false;
            item.GetChild("ItemIcon").asLoader.grayed = false;
        }
    }
    
    /// <summary>
    /// Handles an entry's confirm button; the prop id comes from the button's data set in OnInit.
    /// </summary>
    private void LevelUpBtnClick(EventContext eventContext)
    {
        if (Global.GetTime() > fulltime)
        {
            SoundService.sharedInstance.PlayCilp(SoundType.Work_upgrade, 0.5f);
            string id = (string) ((GObject) eventContext.sender).data;
            TrackEvent.Event("LevelUpProp",id.ToString());
            LevelUp(id);
            // Stops the click from bubbling to the list, so OnClickItem does not upgrade the same
            // prop a second time.
            eventContext.StopPropagation();
            // Ignores further level-up clicks until Global.GetTime passes its current value plus
            // 500.
            Delay(500);
        }
    }
    private void HelpBtnClick(EventContext eventContext)
    {
        foreach (var pair in _itemList)
        {
            pair.Value.GetTransition("ShowTip").Stop(true,false);
        }
        // Stops propagation so that a help click does not also reach the list's item click handler
        // and trigger an upgrade.
        eventContext.StopPropagation();
    }

    /// <summary>
    /// Handles clicks on an entry itself. Unlike the button path, it upgrades only props that
    /// PropIsUnlock reports as unlocked, and it sets a delay of 400 instead of 500.
    /// </summary>
    private void OnClickItem(EventContext eventContext)
    {
        if (Global.GetTime() > fulltime)
        {
            string id = ((GObject) eventContext.data).data.ToString();
            if (TableManager.Instance.PropTable.PropIsUnlock(id))
            {
                SoundService.sharedInstance.PlayCilp(SoundType.RD_upgrade, 0.5f);
                LevelUp(id);
                Delay(400);
            }
        }
    }

    /// <summary>
    /// Upgrades only while the stored level is at most GetMaxLevel and UseCurrency succeeds in
    /// charging CountLevelUpGold for that level; otherwise nothing changes. With a maximum of 5,
    /// level 5 still upgrades once, after which the button shows text 10272 and stops taking
    /// touches.
    /// </summary>
    private void LevelUp(string propId)
    {
        int level = RoleDataManager.Instance.GetWorkShopLevel(propId);
        if (level <= TableManager.Instance.PropTable.GetMaxLevel(propId))
        {
            if (RoleDataManager.Instance.UseCurrency(CurrencyType.Gold,
                TableManager.Instance.PropTable.CountLevelUpGold(propId
                    , level)))
            {
                // Deactivating and then reactivating the effect object restarts it for this
                // upgrade.
                goWrappers[propId].wrapTarget.SetActive(false);
                goWrappers[propId].wrapTarget.SetActive(true);
                RoleDataManager.Instance.LevelUpWorkShop(propId);
                ItemShow(_itemList[propId]);
                if (level == TableManager.Instance.PropTable.GetMaxLevel(propId))
                {
                    _itemList[propId].GetChild("ConfirmBtn").asButton.title = 
                        TableManager.Instance.LanguageTable.GetString("10272");
                    _itemList[propId].GetChild("ConfirmBtn").asButton.touchable = false;
                }
            }
        }
    }

    /// <summary>
    /// Both click paths share this stamp, so an upgrade through one path also blocks the other
    /// until the delay runs out.
    /// </summary>
    public void Delay(long value)
    {
        fulltime = Global.GetTime() + value;
    }
}
