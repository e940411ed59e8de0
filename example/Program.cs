/*
 * Runs the game as a text-driven loop: Main builds and loads the scene, then feeds each line of
 * standard input to Execute until input ends or the game quits. Commands set the engine's mouse
 * and key state, step frames, or call the GameManager. After each frame, the analytics events and
 * sounds logged since the last print are written to the output.
 */
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The start: it loads the scene, then plays it from typed commands, one a line, standing in for
/// the window's mouse and keyboard and the pause menu's controls. Each analytics event and each
/// sound started is printed as it happens.
/// </summary>
public class Host
{
    private readonly GameScene scene;
    private readonly TextWriter output;
    /// <summary>
    /// How many entries of Analytics.events and AudioSource.played have been printed; each frame
    /// prints from there to the end of each list.
    /// </summary>
    private int eventsShown;
    private int soundsShown;
    private bool ended;

    public Host(GameScene scene, TextWriter output)
    {
        this.scene = scene;
        this.output = output;
        // Set when the application quits, so Execute returns false and a running wait stops early.
        Application.quitting += () => ended = true;
    }

    public static void Main()
    {
        GameScene scene = new GameScene();
        scene.Load();
        Host host = new Host(scene, Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null && host.Execute(line))
        {
        }
    }

    /// <summary>
    /// Runs one command; false once the run has ended.
    /// </summary>
    public bool Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The command is its name and argument count: "click 1.5 -2" gives "click/2"; an empty
        // line gives "" and is reported as unreadable.
        string command = words.Length == 0 ? "" : words[0] + "/" + (words.Length - 1);
        float x = 0, y = 0;
        KeyCode key = KeyCode.None;
        bool numbers = words.Length == 3 && Number(words[1], out x) && Number(words[2], out y);
        bool isKey = words.Length == 2 && Enum.TryParse(words[1], out key);

        if (command == "wait/1" && Number(words[1], out float seconds))
        {
            // Runs the rounded number of steps: "wait 0.5" is 30 frames at 1/60 s, while "wait
            // 0.005" rounds to 0 and runs none.
            for (int i = 0; i < Math.Round(seconds / SceneManager.frameStep) && !ended; i++)
            {
                Frame();
            }
        }
        else if ((command == "point/2" || command == "click/2") && numbers)
        {
            // The point is given in world units and turned into the screen position the engine
            // reads.
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
            if (words[0] == "click")
            {
                // A click is the left button held for one frame, then released.
                Input.SetKey(KeyCode.Mouse0, true);
                Frame();
                Input.SetKey(KeyCode.Mouse0, false);
            }
        }
        else if ((command == "hold/1" || command == "release/1") && isKey)
        {
            // hold leaves the key down across frames until a release.
            Input.SetKey(key, words[0] == "hold");
        }
        else if (command == "press/1" && isKey)
        {
            Input.SetKey(key, true);
            Frame();
            Input.SetKey(key, false);
        }
        else if (command == "qwerty/1" && (words[1] == "on" || words[1] == "off"))
        {
            scene.gameManager.ToggleQwerty(words[1] == "on");
        }
        else if (command == "quit/0")
        {
            scene.gameManager.QuitGame();
        }
        else if (command == "state/0")
        {
            output.WriteLine(State());
        }
        else
        {
            output.WriteLine("cannot read: " + line);
        }
        return !ended;
    }

    private static bool Number(string word, out float value)
    {
        // The invariant culture makes "1.5" parse the same whatever the system's locale.
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    private void Frame()
    {
        SceneManager.Step();
        for (; eventsShown < Analytics.events.Count; eventsShown++)
        {
            output.WriteLine($"analytics {Analytics.events[eventsShown].Key} {JsonConvert.SerializeObject(Analytics.events[eventsShown].Value)}");
        }
        for (; soundsShown < AudioSource.played.Count; soundsShown++)
        {
            output.WriteLine("sound " + AudioSource.played[soundsShown].name);
        }
    }

    public string State()
    {
        GameObject ring = scene.player.GetCurrentWave();
        string ridden = ring == null ? "none" : $"{ring.name} ({ring.GetComponent<WaveController>().type})";
        BloomOptimized bloom = Camera.main.GetComponent<BloomOptimized>();
        // A disabled bloom is shown with intensity 0.
        return FormattableString.Invariant($"time {Time.time:F2} level {scene.gameManager.GetCurrentLevelNum()} player {(Vector2)scene.player.transform.position} ring {ridden} dying {scene.player.IsDyingOrRespawning()} camera {(Vector2)Camera.main.transform.position} background {GameManager.Background.color} menu {scene.gameManager.MenuDisplayed} bloom {(bloom.enabled ? bloom.intensity : 0):F3}");
    }
}
