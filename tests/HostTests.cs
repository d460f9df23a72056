// The start: the loading panel gives way to the menu (a later start loading the save: OptionTests' fuel test).
public class HostTests
{
    [Fact]
    public void NewPlayerSeesTheMenuAfterTheLoadingPanel()
    {
        string output = HostRun.Run("show; wait 5; show");
        Assert.Contains("[LoadPanel]", output);
        string menu = HostRun.Last(output, "LogonPanel");
        Assert.DoesNotContain("[LoadPanel]", menu);
        Assert.Contains("GLText text \"5/5\"", menu);
        Assert.Contains("CPText text \"0\"", menu);
        Assert.Contains("ZSText text \"10\"", menu);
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
