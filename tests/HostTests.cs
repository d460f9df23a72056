/// <summary>
/// The start: the loading panel gives way to the menu, and a second start loads the saved values.
/// </summary>
public class HostTests
{
    [Fact]
    public void NewPlayerSeesMenuAndSecondStartLoadsSave()
    {
        string prefs = HostRun.NewPrefsDir();
        string first = HostRun.Run("show; wait 5; show", prefs);
        Assert.Contains("[LoadPanel]", first);
        string menu = first.Substring(first.LastIndexOf("[LogonPanel]"));
        Assert.DoesNotContain("[LoadPanel]", menu);
        Assert.Contains("GLText text \"5/5\"", menu);
        Assert.Contains("CPText text \"0\"", menu);
        Assert.Contains("ZSText text \"10\"", menu);

        HostRun.Run("wait 5; click LogonPanel startBtn; wait 1", prefs);
        string second = HostRun.Run("wait 5; show", prefs);
        Assert.Contains("GLText text \"4/5\"", second);
    }

    [Fact]
    public void UnknownCommandOrPathIsReportedAndTheProgramGoesOn()
    {
        string output = HostRun.Run("jump; wait 5; click LogonPanel noSuchButton; show");
        Assert.Contains("error: unknown command jump", output);
        Assert.Contains("error: no LogonPanel/noSuchButton", output);
        Assert.Contains("[LogonPanel]", output);
    }
}
