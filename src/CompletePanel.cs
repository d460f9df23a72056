/*
 * Shows the level-complete window. On opening it clears the reward list, credits and displays each
 * reward MapLevelTable gives for level CurLevel - 1, and stores that level's unlock car on
 * GameController. OK plays a click, closes the panel and refreshes the TopPanel currency display;
 * after hiding completes, GameController.IsGuide runs.
 */
using System.Collections.Generic;
using BaseClass;
using FairyGUI;
using XChange;

public class CompletePanel : BaseUi
{
    private GComponent _completeWindow;

    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.ClearingPackage.ToString(), UiEnum.CompletePanel.ToString()).asCom;

        Center();
        modal = false;
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
        SetXY(0, 0);
    }

    public override void OpenPanel()
    {
        base.OpenPanel();
        GList rewardList = _completeWindow.GetChild("RewardList").asList;
        // Removes and disposes the previous opening's reward items so rewards do not accumulate.
        rewardList.RemoveChildren(0, -1, true);
        List<int[]> rewardInfo =
            Singleton<TableManager>.Instance.MapLevelTable.GetLevComReward(
                Singleton<RoleDataManager>.Instance.CurLevel - 1);
        // Each entry is a pair: ints[0] is the currency type and ints[1] the amount; the amount is
        // credited before its reward item is shown.
        rewardInfo.ForEach(delegate(int[] ints)
        {
            Singleton<RoleDataManager>.Instance.AddCurrency((EnumConfig.CurrencyType) ints[0], ints[1]);
            Singleton<UIManager>.Instance.AddReward(rewardList, ints[1], (EnumConfig.CurrencyType) ints[0], 1.2f);
        });
        GameController.Instance.UnlockCarId =
            Singleton<TableManager>.Instance.MapLevelTable.GetUnlockCar(
                Singleton<RoleDataManager>.Instance.CurLevel - 1);
        SoundService.sharedInstance.PlayCilp(SoundType.Fight_again, 0.5f);
    }

    public override void SetText()
    {
        _completeWindow.GetChild("LevelText").asTextField.text = Singleton<TableManager>.Instance.LanguageTable
            .GetString(LanguageID.Text10231)
            .Replace("%d", (Singleton<RoleDataManager>.Instance.CurLevel - 1).ToString());
    }

    public override void GetAllComponent()
    {
        _completeWindow = contentPane.GetChild("CompletedWindow").asCom;
    }


    public override void AddEvent()
    {
        _completeWindow.GetChild("OkBtn").asButton.onClick.Add(CloseWindow);
    }


    public override void DelEvent()
    {
        _completeWindow.GetChild("OkBtn").asButton.onClick.Remove(CloseWindow);
    }

    protected override void HideComplete()
    {
        base.HideComplete();
        GameController.Instance.IsGuide();
    }

    private void CloseWindow()
    {
        SoundService.sharedInstance.PlayCilp(SoundType.Button_click, 0.5f);
        Singleton<UIManager>.Instance.CloseWindow(UiEnum.CompletePanel);
        Singleton<UIManager>.Instance.GetOpeningWindow<TopPanel>(UiEnum.TopPanel).UpdateCurrency(
            EnumConfig.CurrencyType.Null);
    }
}
