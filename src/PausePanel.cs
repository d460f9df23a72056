/*
 * Pause screen showing the current special mission above three normal mission rows. OnInit renders
 * the three rows into Items, then inserts the separately built special window at the top of the
 * list. Each OpenPanel refreshes every row from MissionManager and replays a slide-in: the special
 * window moves at once, and incomplete rows follow at 0.2 s intervals. Those delayed slides are
 * timers keyed on contentPane, which ClosePanel and the next OpenPanel clear. Completed missions
 * are hidden and moved to the end of the list.
 */
using BaseClass;
using DG.Tweening;
using FairyGUI;
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// the Paise UI
/// </summary>
public class PausePanel : BaseUi
{
    /// <summary>
    /// Items[i] belongs to NormalMissions[i] for i from 0 to 2, fixed by render order at init.
    /// </summary>
    public List<GComponent> Items = new List<GComponent>();
    private GList tasklist;
    private GComponent SpecialtaskWindow;
    private SpecialMission specialMission;
    private GProgressBar taskProgress;
    /// <summary>
    /// Lets the first show skip the base show animation.
    /// </summary>
    private bool _hasShown=false;
    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.PausePackage.ToString(), UiEnum.PausePanel.ToString()).asCom;
        Center();
        modal = false;
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
        SetXY(0, 0);
        SpecialtaskWindow = UIPackage.CreateObject(UiPackageEnum.PausePackage.ToString(), "SpecialTaskWindow").asCom;
        // SpecialtaskWindow must already exist, because GetChild reads its progress bar.
        GetChild();
        tasklist = contentPane.GetChild("TaskList").asList;
        tasklist.itemRenderer = RenderListItem;
        tasklist.numItems = 3;
        IsPlaySound = false;
        // Inserted after the three rows are rendered, so it sits above them at index 0 and is not
        // among Items.
        tasklist.AddChildAt(SpecialtaskWindow, 0);
    }

    void RenderListItem(int index, GObject item)
    {
        GComponent com = item.asCom;

        Items.Add(com);
    }

    public void GetChild()
    {
        taskProgress = SpecialtaskWindow.GetChild("TaskProgressBar").asProgress;
    }

    public override void SetText()
    {
    }
    public override void OpenPanel()
    {
        base.OpenPanel();
        // Drops any delayed slides still pending from the previous open.
        TimerController.Instance.Remove(contentPane);
        for (int i = 0; i < 3; i++)
        {
            UpdateTaskData(i);
        }
        UpdateSpecialMission();
        // The window is pushed 750 right, then ItemMove slides it 750 back over 0.5 s, which nets
        // zero once the tween ends; a slide still running from the last open ends first.
        DOTween.Kill(SpecialtaskWindow, true);
        SpecialtaskWindow.position += new Vector3(750,0,0);
        ItemMove(SpecialtaskWindow);
        // Counts only incomplete rows. For example, if mission 1 is complete, rows 0 and 2 start
        // sliding at 0.2 s and 0.4 s.
        int index = 1;
        for (int i=0;i<3;i++)
        {
            // Completing a running slide first means the reset below starts from a settled
            // position. The row is then parked at x 750 until its timer slides it in.
            DOTween.Kill(Items[i],true);
            Items[i].position = new Vector3(750,Items[i].position.y,0);
            GComponent gc = Items[i];
            if (!Singleton<MissionManager>.Instance.NormalMissions[i].IsCompleted)
            {
               // gc is a fresh local each iteration, so each delayed callback moves its own row.
               TimerController.Instance.AddDelayTimer(contentPane, 0.2f * index, () => ItemMove(gc));
                index++;
            }
        }

    }
    public override void ClosePanel()
    {
        base.ClosePanel();
        TimerController.Instance.Remove(contentPane);
    }

    /// <summary>
    /// The first show only records the flag, so the base animation plays from the second opening
    /// on.
    /// </summary>
    protected override void DoShowAnimation()
    {
        if (!_hasShown)
        {
            _hasShown = true;
        }
        else
        {
            base.DoShowAnimation();
        }
    }
    /// <summary>
    /// Hides at once with no animation.
    /// </summary>
    protected override void DoHideAnimation()
    {
        HideComplete();
    }

    public void UpdateTaskData(int index)
    {
        NormalMission data = Singleton<MissionManager>.Instance.NormalMissions[index];
        GComponent item = Items[index];
        if (data.IsCompleted)
        {
            item.visible = false;
            // Re-adding an existing child moves it to the end, so finished missions drop below the
            // open ones.
            tasklist.AddChild(item);
        }
        else
        {
            item.visible = true;
            item.GetChild("TaskNameText").text = Singleton<TableManager>.Instance.LanguageTable.GetString(data.NameId);
            // "%d" in the description becomes the mission's target count.
            item.GetChild("TipText").text = Singleton<TableManager>.Instance.LanguageTable.GetString(data.DecId).Replace("%d", data.Quest.ToString());
            item.GetChild("ProgressText").text = data.Pro + "/" + data.Quest;
            item.GetChild("RewardList").asList.RemoveChildrenToPool();
            // Each reward entry holds a currency type in ints[0] and an amount in ints[1].
            List<long[]> intsList = Singleton<TableManager>.Instance.JobTable.GetMissionReward(data.Id);
            intsList.ForEach((ints) =>
            {
                Singleton<UIManager>.Instance.AddReward(item.GetChild("RewardList").asList, ints[1], (EnumConfig.CurrencyType)((int)ints[0]));
            });
        }
    }
    public void UpdateSpecialMission()
    {
        specialMission = Singleton<MissionManager>.Instance.CurSpecialMission;
        // The title reads "[TotalPro/TotalNum]" followed by the mission name, e.g. "[2/5]".
        SpecialtaskWindow.GetChild("TaskNameText").text = "[" + specialMission.TotalPro + "/" + specialMission.TotalNum + "]" + Singleton<TableManager>.Instance.LanguageTable.GetString(specialMission.NameId); ;
        taskProgress.max = specialMission.Quest;
        taskProgress.value = specialMission.Pro;
        SpecialtaskWindow.GetChild("RewardList").asList.RemoveChildrenToPool();
        // The icon is the collected prop's SourceId, looked up in the public package.
        SpecialtaskWindow.GetChild("Icon").asLoader.url = UIPackage.GetItemURL(UiPackageEnum.PublicPackage.ToString(), Singleton<TableManager>.Instance.PropTable.GetProData(specialMission.CollectPropId).SourceId);
        List<long[]> intsList = Singleton<TableManager>.Instance.JobTable.GetMissionReward(specialMission.Id);
        intsList.ForEach((ints) =>
        {
            Singleton<UIManager>.Instance.AddReward(SpecialtaskWindow.GetChild("RewardList").asList, ints[1], (EnumConfig.CurrencyType)((int)ints[0]));
        });
    }

    public void ItemMove(GComponent gc)
    {
        Vector3 start = gc.position;
        // Slides 750 units left of wherever the component currently is, over 0.5 s.
        Vector3 end = gc.position - new Vector3(750, 0, 0);
        // The moved component is the tween's id, so OpenPanel's Kill finds it.
        DOTween.To(() => start, (x) => gc.position = x, end, 0.5f).SetId(gc);
    }

    public void Open()
    {
        // The transition starts part-way in, at half the pane's alpha in seconds; a fully opaque
        // pane starts at 0.5 s.
        float startVal = (contentPane.alpha / 1f) * 0.5f;
        Transition uiInTrans = contentPane.GetTransition("UiInTrans");
        uiInTrans.Stop();
        uiInTrans.Play(1, 0f, startVal, -1, null);
    }
    public void Close()
    {
        Transition uiInTrans = contentPane.GetTransition("UiInTrans");
        uiInTrans.Stop();
        // The window closes only after the reversed transition finishes.
        uiInTrans.PlayReverse(() => Singleton<UIManager>.Instance.CloseWindow(UiEnum.PausePanel));
    }

}
