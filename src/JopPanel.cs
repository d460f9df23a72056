/*
 * Drives the part-time job panel: a scrolling list holding one special-mission card above three
 * normal-mission rows, all read from MissionManager. OnInit builds the rows through the list
 * renderer, which fills Items and normalTaskDic in row order, so every later loop over indexes 0
 * to 2 depends on it having run. OpenPanel draws each row and the card, and OnUpdate ticks
 * countdowns every frame and swaps in refreshed missions. A tap on a row or the card pays the
 * reward, shows AcquirePanel for 1.5 seconds, then slides the widget out and back. A shared 500 ms
 * cooldown held in fulltime gates all taps.
 */
using System;
using XChange;
using System.Collections.Generic;
using BaseClass;
using DG.Tweening;
using FairyGUI;
using Tool;
using UnityEngine;


//兼职Page
public class JopPanel : BaseUi {
    public GList gList;
    public GComponent SpecialtaskWindow;
    private GProgressBar taskProgress;
    private GTextField lastTimeText;
    /// <summary>
    /// Cached current special mission, read by the tap handler and the per-frame countdown;
    /// SetText, UpdateSpecialMission and a claim reassign it.
    /// </summary>
    private SpecialMission specialMission;
    /// <summary>
    /// Time, in Global.GetTime units, until which taps on rows or the card are ignored.
    /// </summary>
    private long fulltime;
    /// <summary>
    /// Row components in render order, so Items[i] shows NormalMissions[i].
    /// </summary>
    public List<GComponent> Items = new List<GComponent>();
    /// <summary>
    /// Maps each row to the mission it shows; UpdateTaskTime replaces an entry when that mission
    /// refreshes.
    /// </summary>
    public Dictionary<GComponent, NormalMission> normalTaskDic = new Dictionary<GComponent, NormalMission>();
    private List<GComponent> RewardItempPos = new List<GComponent>();
    private TopPanel topPanel;
    /// <summary>
    /// The renderer is set before numItems so the three rows are created through RenderListItem
    /// here, filling Items before OpenPanel indexes them. The card's children are cached by
    /// GetChild before it is inserted at index 0, above the rows.
    /// </summary>
    protected override void OnInit() {
        contentPane = UIPackage.CreateObject(UiPackageEnum.JopPackage.ToString(), UiEnum.JopPanel.ToString()).asCom;
        Center();
        modal = false;
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height-UIManager.Instance.UiMoveDis;
        SetXY(0, 0);
        gList = contentPane.GetChild("ItemsList").asList;
        gList.itemRenderer = RenderListItem;
        gList.numItems = 3;
        SpecialtaskWindow = UIPackage.CreateObject(UiPackageEnum.JopPackage.ToString(), "SpecialtaskWindow").asCom;
        GetChild();
        gList.AddChildAt(SpecialtaskWindow,0);
        topPanel = UIManager.Instance.GetOpenedWindow<TopPanel>(UiEnum.TopPanel);
    }

    /// <summary>
    /// UpdateTaskTime treats a non-null lastTimeText as the sign that this has run.
    /// </summary>
    public void GetChild() {
        taskProgress = SpecialtaskWindow.GetChild("TaskProgressBar").asProgress;
        lastTimeText = SpecialtaskWindow.GetChild("LastsTimeText").asTextField;
    }

    /// <summary>
    /// Redraws all three rows and the card from current MissionManager data on each open, then
    /// shows the top panel's chip group.
    /// </summary>
    public override void OpenPanel() {
        base.OpenPanel();
        for (int i = 0; i < 3; i++) {
            UpdateListData(i);
        }
        UpdateSpecialMission();
        topPanel.chipGroup.visible = true;
    }

    public override void ClosePanel() {
        base.ClosePanel();
        gList.scrollPane.SetPercY(0,true);
        topPanel.chipGroup.visible = false;
        // Claims can change what the logon panel's red dot shows, so it is redrawn if that panel
        // is open.
        if (UIManager.Instance.IsWindowOpen(UiEnum.LogonPanel)) {
            UIManager.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).UpdateRedDot();
        }
    }

    /// <summary>
    /// Rewrites localized text only: a tip containing %d with Quest 10 shows 10 there. The special
    /// header shows TotalPro+1 over TotalNum, so TotalPro 2 of 5 reads [3/5].
    /// </summary>
    public override void SetText() {
        for (int i = 0; i < 3; i++) {
            var item = Items[i];
            var data = MissionManager.Instance.NormalMissions[i];
            item.GetChild("Tip").text = TableManager.Instance.LanguageTable.GetString(data.DecId).Replace("%d", data.Quest.ToString());
        }
        specialMission = MissionManager.Instance.CurSpecialMission;
        SpecialtaskWindow.GetChild("TaskNameText").text = "[" + (specialMission.TotalPro+1) + "/" + specialMission.TotalNum + "]" + TableManager.Instance.LanguageTable.GetString(specialMission.NameId);
        SpecialtaskWindow.GetChild("DescribeText").text = TableManager.Instance.LanguageTable.GetString(specialMission.DecId);
    }

    public override void AddEvent() {
        contentPane.GetChild("OKBtn").asButton.onClick.Add(CloseWindow);
        SpecialtaskWindow.onClick.Add(CompleteSpecialMission);
    }

    /// <summary>
    /// Clears every listener on each claim button; the row's own onClick handler stays.
    /// </summary>
    public override void DelEvent() {
        for (int i = 0; i < 3; i++) {
            Items[i].GetChild("CompleteBtn").asButton.RemoveEventListeners();
        }
        contentPane.GetChild("OKBtn").asButton.onClick.Remove(CloseWindow);
        SpecialtaskWindow.onClick.Remove(CompleteSpecialMission);
    }

    /// <summary>
    /// Runs once per row index when numItems is set. The claim button and the row body both call
    /// CompleteNMission with the captured row and index, and each row is appended to Items and
    /// normalTaskDic in the same order.
    /// </summary>
    private void RenderListItem(int index, GObject item) {
        var data = MissionManager.Instance.NormalMissions[index];
        var gc = item.asCom;
        gc.GetChild("TaskNameText").data = data.NameId;
        gc.GetChild("CompleteBtn").asButton.onClick.Add(() => { CompleteNMission(gc, index); });
        gc.onClick.Add(() => { CompleteNMission(gc, index); });
        RewardItempPos.Add(gc.GetChild("Pos").asCom);
        Items.Add(gc);
        normalTaskDic.Add(gc, data);
    }

    protected override void OnUpdate() {
        base.OnUpdate();
        UpdateTaskTime();
    }

    /// <summary>
    /// A completed row is greyed, made untouchable and moved toward the end of the list; an open
    /// row rebuilds its rewards and shows either the claim button or Pro/Quest progress.
    /// </summary>
    public void UpdateListData(int index) {
        GComponent item = Items[index];
        NormalMission Data = MissionManager.Instance.NormalMissions[index];
        // A refreshed row holds another mission: its name and tip follow it.
        item.GetChild("TaskNameText").data = Data.NameId;
        item.GetChild("TaskNameText").text = TableManager.Instance.LanguageTable.GetString(Data.NameId);
        item.GetChild("Tip").text = TableManager.Instance.LanguageTable.GetString(Data.DecId).Replace("%d", Data.Quest.ToString());

        if (Data.IsCompleted) {
            gList.SetChildIndex(item, 5);
            item.GetChild("NormalTaskGroup").visible = false;
            item.touchable = false;
            item.GetChild("TaskHui").visible = true;
            item.touchable =false;
            // UpdateTaskTime rewrites this text every frame while the row's mapped mission stays
            // completed.
            item.GetChild("TimeDataText").text = DateTool.Instance.GetFormatBySecond(Data.RefreshTime,5);
        }
        else {
            item.GetChild("TaskHui").visible = false;
            item.GetChild("NormalTaskGroup").visible = true;
            item.touchable = true;
            // Cleared first so that entries from an earlier draw do not remain beside the new
            // ones.
            item.GetChild("RewardList").asList.RemoveChildren();
            List<long[]> reward = TableManager.Instance.JobTable.GetMissionReward(Data.Id);
            // Each reward entry holds the currency type at index 0 and the amount at index 1.
            reward.ForEach(entry => { UIManager.Instance.AddReward(item.GetChild("RewardList").asList, entry[1], (EnumConfig.CurrencyType)entry[0]); });
            if (MissionManager.Instance.CheckMissionComplete(Data.Id)) {
                item.GetChild("CompleteBtn").visible = true;
                item.GetChild("ProgressText").visible = false;
            }
            else {
                // Reads e.g. 3/10 for Pro 3 and Quest 10.
                item.GetChild("ProgressText").text = Data.Pro + "/" + Data.Quest;
                item.GetChild("CompleteBtn").visible = false;
            }
        }
    }

    /// <summary>
    /// Starts at most one guide per show; the mission-complete guide is checked before the
    /// special-mission guide.
    /// </summary>
    protected override void ShowComplete() {
        base.ShowComplete();
        if (GuideManager.Instance.CheckIsGuide(GuideId.MissionComplete,1)) {
            GuideManager.Instance.StartGuide(GuideId.MissionComplete);
        }
        else if (GuideManager.Instance.CheckIsGuide(GuideId.SpecialMission,1)) {
            GuideManager.Instance.StartGuide(GuideId.SpecialMission);
        }
    }

    /// <summary>
    /// Recaches and redraws the card. When IsCompleteAll is set, the countdown is written once and
    /// the flag is cleared on the manager, so this branch runs only on the first draw after the
    /// flag is raised. Once Pro reaches Quest, the bar's title gives way to the complete image.
    /// </summary>
    public void UpdateSpecialMission() {
        specialMission = MissionManager.Instance.CurSpecialMission;
        SpecialtaskWindow.GetChild("TaskNameText").text = "[" + (specialMission.TotalPro+1) + "/" + specialMission.TotalNum + "]" +
                                                          TableManager.Instance.LanguageTable.GetString(specialMission.NameId);
        SpecialtaskWindow.GetChild("DescribeText").text = TableManager.Instance.LanguageTable.GetString(specialMission.DecId);
        if (specialMission.IsCompleteAll) {
            // The difference is divided by 1000 to give seconds, so 90000 left gives 90.
            long secondsLeft = (specialMission.RefreshTime - Global.GetTime()) / 1000;

            lastTimeText.text = DateTool.Instance.GetFormatBySecond(secondsLeft,5);
            MissionManager.Instance.CurSpecialMission.IsCompleteAll = false;
        }

        taskProgress.max = specialMission.Quest;
        taskProgress.value = specialMission.Pro;
        SpecialtaskWindow.GetChild("TaskItemIcon").asLoader.url =
            UIPackage.GetItemURL(UiPackageEnum.PublicPackage.ToString(), TableManager.Instance.PropTable.GetProData(specialMission.CollectPropId).SourceId);
        SpecialtaskWindow.GetChild("RewardList").asList.RemoveChildren();
        List<long[]> reward = TableManager.Instance.JobTable.GetMissionReward(specialMission.Id);
        reward.ForEach(entry => { UIManager.Instance.AddReward(SpecialtaskWindow.GetChild("RewardList").asList, entry[1], (EnumConfig.CurrencyType)entry[0]); });
        if (specialMission.Pro >= specialMission.Quest) {
            taskProgress.GetChild("title").visible = false;
            SpecialtaskWindow.GetChild("completeImg").visible = true;
        }
        else {
            taskProgress.GetChild("title").visible = true;
            SpecialtaskWindow.GetChild("completeImg").visible = false;
        }
    }

    /// <summary>
    /// Ignored while the Delay cooldown runs. Only a row whose Pro has reached Quest pays out: it
    /// is locked at once, the reward is read before MissionManager completes the mission, and each
    /// Gold, Diamond, Chip or Gasoline entry goes to the role's currency and to the popup data. Any
    /// other type pays nothing. Every accepted tap, paid or not, restarts the 500 ms cooldown.
    /// </summary>
    public void CompleteNMission(GComponent gc, int index) {
        if (Global.GetTime() > fulltime) {
            var data = MissionManager.Instance.NormalMissions[index];
            if (data.Pro >= data.Quest) {
                gc.GetChild("TaskHui").visible = true;
                gc.touchable = false;
                SoundService.sharedInstance.PlayCilp(SoundType.Button_click,0.8f);
                var rewardData = TableManager.Instance.JobTable.GetMissionReward(data.Id);
                MissionManager.Instance.CompleteNMission(data.Id);
                // The countdown carries the prefix of language string 10004; UpdateTaskTime then
                // rewrites it each frame.
                var secondsLeft = (data.RefreshTime - Global.GetTime()) / 1000;
                gc.GetChild("TimeDataText").text = TableManager.Instance.LanguageTable.GetString("10004")+DateTool.Instance.GetFormatBySecond(secondsLeft,5);
                // The popup data is keyed by the ids as ints, not by CurrencyType. Each currency
                // can appear at most once per reward list, because a repeat makes Dictionary.Add
                // throw.
                Dictionary<int, long> acquireData = new Dictionary<int, long>();
                for (int j = 0; j < rewardData.Count; j++) {
                    switch ((EnumConfig.CurrencyType) rewardData[j][0]) {
                        case EnumConfig.CurrencyType.Gold:
                            RoleDataManager.Instance.AddCurrency(EnumConfig.CurrencyType.Gold, rewardData[j][1]);
                            acquireData.Add((int)EnumConfig.CurrencyType.Gold, rewardData[j][1]);
                            break;
                        case EnumConfig.CurrencyType.Diamond:
                            RoleDataManager.Instance.AddCurrency(EnumConfig.CurrencyType.Diamond, rewardData[j][1]);
                            acquireData.Add((int)EnumConfig.CurrencyType.Diamond, rewardData[j][1]);
                            break;
                        case EnumConfig.CurrencyType.Chip:
                            RoleDataManager.Instance.AddCurrency(EnumConfig.CurrencyType.Chip, rewardData[j][1]);
                            acquireData.Add((int)EnumConfig.CurrencyType.Chip, rewardData[j][1]);
                            break;
                        case EnumConfig.CurrencyType.Gasoline:
                            RoleDataManager.Instance.AddCurrency(EnumConfig.CurrencyType.Gasoline, rewardData[j][1]);
                            acquireData.Add((int)EnumConfig.CurrencyType.Gasoline, rewardData[j][1]);
                            break;
                        case EnumConfig.CurrencyType.Null:
                            break;
                        default:
                            break;
                    }
                }
                UIManager.Instance.PreSetText(acquireData);
                UIManager.Instance.OpenWindow(UiEnum.AcquirePanel,UiLayer.Middle,UiPackageEnum.PublicPackage,acquireData);
                TimerController.Instance.AddDelayTimer(contentPane,1.5f,() => {
                    UIManager.Instance.CloseWindow(UiEnum.AcquirePanel);
                    MoveTween(gc);
                }, false, true);
            }
            Delay(500);
        }
    }

    /// <summary>
    /// Uses the same cooldown and payout as CompleteNMission. The reward is read before
    /// CompleteSMission advances, so it belongs to the claimed mission.
    /// </summary>
    public void CompleteSpecialMission() {
        if (Global.GetTime() > fulltime) {
            if (specialMission.Pro >= specialMission.Quest) {
                SoundService.sharedInstance.PlayCilp(SoundType.Button_click,0.8f);
                var rewardData = TableManager.Instance.JobTable.GetMissionReward(specialMission.Id);
                MissionManager.Instance.CompleteSMission(); //完成后刷新新任务。
                // A tap before the window refreshes checks the new mission, not the claimed one.
                specialMission = MissionManager.Instance.CurSpecialMission;
                Dictionary<int, long> acquireData = new Dictionary<int, long>();
                for (int j = 0; j < rewardData.Count; j++) {
                    switch ((EnumConfig.CurrencyType) rewardData[j][0]) {
                        case EnumConfig.CurrencyType.Gold:
                            RoleDataManager.Instance.AddCurrency(EnumConfig.CurrencyType.Gold, rewardData[j][1]);
                            acquireData.Add((int)EnumConfig.CurrencyType.Gold, rewardData[j][1]);
                            break;
                        case EnumConfig.CurrencyType.Diamond:
                            RoleDataManager.Instance.AddCurrency(EnumConfig.CurrencyType.Diamond, rewardData[j][1]);
                            acquireData.Add((int)EnumConfig.CurrencyType.Diamond, rewardData[j][1]);
                            break;
                        case EnumConfig.CurrencyType.Chip:
                            RoleDataManager.Instance.AddCurrency(EnumConfig.CurrencyType.Chip, rewardData[j][1]);
                            acquireData.Add((int)EnumConfig.CurrencyType.Chip, rewardData[j][1]);
                            break;
                        case EnumConfig.CurrencyType.Gasoline:
                            RoleDataManager.Instance.AddCurrency(EnumConfig.CurrencyType.Gasoline, rewardData[j][1]);
                            acquireData.Add((int)EnumConfig.CurrencyType.Gasoline, rewardData[j][1]);
                            break;
                        case EnumConfig.CurrencyType.Null:
                            break;
                        default:
                            break;
                    }
                }
               
                UIManager.Instance.PreSetText(acquireData);
                UIManager.Instance.OpenWindow(UiEnum.AcquirePanel,UiLayer.Middle,UiPackageEnum.PublicPackage,acquireData);
                TimerController.Instance.AddDelayTimer(contentPane,1.5f,() => {
                    UIManager.Instance.CloseWindow(UiEnum.AcquirePanel);
                    // TweenMoveX takes an absolute x: from x 20 the card moves to -750, is redrawn
                    // off screen, jumps to 770 and slides back to 20.
                    var curX = SpecialtaskWindow.x;
                    SpecialtaskWindow.TweenMoveX(-750, 0.5f).OnComplete(() => {
                        UpdateSpecialMission();
                        SpecialtaskWindow.x = curX + 750;
                        SpecialtaskWindow.TweenMoveX(curX, 0.5f);
                    });
                }, true, true);
            }

            Delay(500);
        }
    }

    /// <summary>
    /// After a 0.5 second delay the row slides 750 left and is re-added to the list, which moves it
    /// to the last slot. At 1.2 seconds its normal group is hidden, it is placed 1500 to the right
    /// and it slides 750 left into view.
    /// </summary>
    public void MoveTween(GComponent gc) {
        gList.EnsureBoundsCorrect();
        gc.TweenMove(gc.position - new Vector3(750, 0, 0), 0.5f).SetDelay(0.5f).OnComplete(() => {
             gList.AddChild(gc);
            gList.EnsureBoundsCorrect();
        }).SetEase(EaseType.Linear);
        TimerController.Instance.AddDelayTimer(gc,1.2f,() => {
            gc.GetChild("NormalTaskGroup").visible = false;
            gc.position = gc.position+ new Vector3(1500, 0, 0);
            gc.TweenMove(gc.position - new Vector3(750, 0, 0), 0.5f)
                .SetEase(EaseType.Linear);
            TimerController.Instance.Remove(gc);
        }, true, true);
      
    }

    /// <summary>
    /// Runs every frame. For each completed row it writes the seconds left, and once RefreshTime
    /// has passed it maps the row to RefreshNMission's result and redraws it. The card follows the
    /// same steps through RefreshSMission.
    /// </summary>
    public void UpdateTaskTime() {
        if (normalTaskDic.Count != 0) {
            for (int i = 0; i < 3; i++) {
                if (normalTaskDic.ContainsKey(Items[i]) &&normalTaskDic[Items[i]].IsCompleted) {
                      long secondsLeft = (normalTaskDic[Items[i]].RefreshTime - Global.GetTime()) / 1000;
                    Items[i].GetChild("TimeDataText").text = DateTool.Instance.GetFormatBySecond(secondsLeft,5);
                    if (normalTaskDic[Items[i]].RefreshTime < Global.GetTime()) {
                        normalTaskDic[Items[i]] = MissionManager.Instance.RefreshNMission(normalTaskDic[Items[i]].Id);
                        UpdateListData(i);
                    }
                }
            }
        }
        if (lastTimeText != null) {
            var secondsLeft = (specialMission.RefreshTime - Global.GetTime()) / 1000;
            lastTimeText.text = TableManager.Instance.LanguageTable.GetString("10004") + DateTool.Instance.GetFormatBySecond(secondsLeft,5);
            if (specialMission.RefreshTime < Global.GetTime()) { //刷新
                MissionManager.Instance.RefreshSMission();
                UpdateSpecialMission();
            }
        }
    }

    public void CloseWindow() {
        SoundService.sharedInstance.PlayCilp(SoundType.Button_click,0.5f);
        UIManager.Instance.CloseWindow(UiEnum.JopPanel);
    }

    //兼职任务和面试任务，泳池奖励的完成，玩法有关任务完成时，点击这些任务位置有几秒cd，这时会有点击任务内的道具跟着鼠标或者碰撞箱等而点击到其他任务的概率。
    public void Delay(long value) {
        // A tap at 10000 with value 500 blocks taps until after 10500, because the handlers
        // require GetTime to exceed fulltime.
        fulltime = Global.GetTime() + value;
    }
}
