using System.Diagnostics;

/// <summary>
/// Runs the host as the README starts it: a script of commands on standard input, a fixed seed
/// and a PlayerPrefs folder of its own, and gives back what it printed.
/// </summary>
public static class HostRun
{
    public static string NewPrefsDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "lanedrive-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Run(string script, string prefsDir = null, int seed = 1)
    {
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Host.dll")}\" --seed {seed}")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        start.Environment["PLAYERPREFS_DIR"] = prefsDir ?? NewPrefsDir();
        using Process process = Process.Start(start);
        Task<string> error = process.StandardError.ReadToEndAsync();
        process.StandardInput.Write(script.Replace("; ", "\n") + "\nquit\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.True(process.ExitCode == 0, error.Result);
        return output;
    }
}
