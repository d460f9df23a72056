// Shared set-up: a fresh save folder, the scene's timer object.
using UnityEngine;

internal static class Fixture
{
    /// <summary>
    /// Points PlayerPrefs at a new empty folder and clears what it has cached.
    /// </summary>
    public static void FreshSave()
    {
        string dir = Path.Combine(Path.GetTempPath(), "lanedrive-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", dir);
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// The managers set up as AssetController.Awake does it at the game's start.
    /// </summary>
    public static void GameData()
    {
        TableManager.Instance.Init();
        RoleDataManager.Instance.Init();
        MissionManager.Instance.Init();
        UIManager.Instance.PreloadUi();
    }

    /// <summary>
    /// The one TimerController of the test run (as the game scene has one), at normal speed.
    /// </summary>
    public static TimerController Timer()
    {
        if (TimerController.Instance == null)
        {
            new GameObject("TimerController").AddComponent<TimerController>();
        }
        TimerController.Instance.TimeScale = 1;
        return TimerController.Instance;
    }
}
