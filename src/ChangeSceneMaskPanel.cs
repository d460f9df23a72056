/*
 * Covers the screen, reads the target scene ID from the first OpenPanel argument (cast to int, so
 * it must be a boxed int), and once the show animation finishes asks GameController to change
 * scene.
 */
using BaseClass;
using FairyGUI;

public class ChangeSceneMaskPanel : BaseUi
{
    private int _nextSceneId;

    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.PublicPackage.ToString(), UiEnum.ChangeSceneMaskPanel.ToString()).asCom;
        Center();
        modal = false;
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
        SetXY(0, 0);
        IsPlaySound = false;
    }

    public override void OpenPanel(params object[] values)
    {
        base.OpenPanel(values);
        _nextSceneId = (int) values[0];
    }

    protected override void ShowComplete()
    {
        base.ShowComplete();
        GameController.Instance.ChangeScene(_nextSceneId);
    }
}
