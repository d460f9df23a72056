// Shared set-up: a fresh save folder, the game started in-process, the scene's timer object.
using UnityEngine;
using UnityEngine.SceneManagement;

internal static class Fixture
{
    /// <summary>
    /// Points PlayerPrefs at a new empty folder (given back, for a host run) and clears what it has cached.
    /// </summary>
    public static string FreshSave()
    {
        string dir = HostRun.NewPrefsDir();
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", dir);
        PlayerPrefs.DeleteAll();
        return dir;
    }

    /// <summary>
    /// The managers set up as AssetController.Awake does it at the game's start.
    /// </summary>
    public static void GameData()
    {
        TableManager.Instance.Init();
        RoleDataManager.Instance.Init();
        RoleDataManager.Instance.ChestDataDic.Clear(); // a new player's: Init keeps what earlier tests left in memory
        MissionManager.Instance.Init();
        UIManager.Instance.PreloadUi();
    }

    /// <summary>
    /// The game started in this process as the host starts it, on a save folder of its own (given back).
    /// </summary>
    public static string StartGame()
    {
        string prefs = FreshSave();
        Scenes.Register();
        SceneManager.LoadScene("LoadScene");
        PlayerLoop.Frame();
        PlayerLoop.Run(5);
        return prefs;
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
