/*
 * Reads an optional --seed, sets the invariant culture and seeds Unity's random generator. It then
 * registers and loads the scenes and reads commands until end of input or "quit". Each command
 * goes to Run, which returns null on success or a message that Main prints after "error: ".
 * Commands that act on the game run one frame afterwards. PlayerPrefs are saved on the way out.
 */
using System;
using System.Globalization;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the engine player's part. It builds the two scenes, loads the first one and
/// runs the frame loop, reading one command a line from standard input.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int seed = Environment.TickCount;
        // i + 1 < args.Length skips a trailing --seed that has no value. With several, the last
        // one wins, and a value that is not an integer makes int.Parse throw.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--seed")
            {
                seed = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
            }
        }
        // The invariant culture, for this thread and later ones, makes parsed and printed numbers
        // use a dot whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        UnityEngine.Random.InitState(seed);
        Scenes.Register();
        SceneManager.LoadScene("LoadScene");
        PlayerLoop.Frame();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Empty pieces are dropped, so "  click  a  b " gives click, a, b.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            string error = Run(words);
            if (error != null)
            {
                Console.WriteLine("error: " + error);
            }
        }
        PlayerPrefs.Save();
        return 0;
    }

    private static string Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                {
                    return "wait needs seconds";
                }
                PlayerLoop.Run(seconds);
                return null;
            case "show":
                Console.Write(GRoot.inst.DescribeScreen());
                return null;
            case "click":
                if (words.Length < 3)
                {
                    return "click needs a window and a path";
                }
                // The frame runs even when the tap fails; the tap's error is returned afterwards.
                string tapError = GRoot.inst.Tap(words[1], words[2]);
                PlayerLoop.Frame();
                return tapError;
            case "touch":
                return Touch(words);
            case "key":
                // Enum.TryParse here is case-sensitive, so "Space" matches but "space" does not.
                if (words.Length < 2 || !Enum.TryParse(words[1], out KeyCode key))
                {
                    return "unknown key";
                }
                Input.PressKey(key);
                PlayerLoop.Frame();
                return null;
            case "scene":
                foreach (GameObject go in PlayerLoop.SceneObjects)
                {
                    // The bool test skips destroyed objects; untagged objects and walls are left
                    // out of the listing.
                    if (go && go.activeInHierarchy && go.tag != "Untagged" && go.tag != "Wall")
                    {
                        Vector3 p = go.transform.position;
                        Console.WriteLine($"{go.tag} {go.name} ({Round(p.x)}, {Round(p.y)}, {Round(p.z)})");
                    }
                }
                return null;
            default:
                return "unknown command " + words[0];
        }
    }

    // Two decimals; adding 0.0 turns -0 into 0.
    private static double Round(float value)
    {
        // Math.Round rounds halves to even, so 0.125 gives 0.12.
        return Math.Round(value, 2) + 0.0;
    }

    /// <summary>
    /// The finger on the game's "touch" loader: touch count, mouse position and the loader's events.
    /// </summary>
    private static string Touch(string[] words)
    {
        GObject touch = InputController.Instance ? InputController.Instance.GameUi.ui.GetChild("touch") : null;
        // A bare "touch" with no subcommand also gets this message.
        if (touch == null || words.Length < 2)
        {
            return "no touch area";
        }
        switch (words[1])
        {
            case "down":
                Stage.inst.SetTouchCount(1);
                Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 4f, 0));
                touch.onTouchBegin.Call();
                break;
            case "move":
                if (words.Length < 3 || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx))
                {
                    return "touch move needs DX";
                }
                // Moves are relative: after "touch down", "touch move 40" puts x at Screen.width /
                // 2 + 40.
                Input.SetMousePosition(Input.mousePosition + new Vector3(dx, 0, 0));
                touch.onTouchMove.Call();
                break;
            case "up":
                // The touch count stays 1 while the end handlers run, just as it was set before
                // the begin handlers ran.
                touch.onTouchEnd.Call();
                Stage.inst.SetTouchCount(0);
                break;
            default:
                return "touch down, move DX or up";
        }
        PlayerLoop.Frame();
        return null;
    }
}
