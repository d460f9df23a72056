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
        Task<string> output = process.StandardOutput.ReadToEndAsync();
        // "sleep S" is the person pausing in real time before typing on (tap guards use the clock).
        foreach (string line in (script + "; quit").Split("; "))
        {
            if (line.StartsWith("sleep "))
            {
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(line.Substring(6), System.Globalization.CultureInfo.InvariantCulture)));
                continue;
            }
            process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }
        process.StandardInput.Close();
        process.WaitForExit();
        Assert.True(process.ExitCode == 0, error.Result);
        return output.Result;
    }

    // The screen from the last `show` of the window on.
    public static string Last(string output, string window)
    {
        return output.Substring(output.LastIndexOf("[" + window + "]"));
    }

    // Each `show` of a menu screen, in order (the menu is the bottom window).
    public static string[] Shows(string output)
    {
        return output.Split("[LogonPanel]").Skip(1).ToArray();
    }
}
