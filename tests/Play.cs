/*
 * Drives a loaded scene from tests by text commands. The constructor seeds randomness and applies
 * caller changes before Load, then wraps the scene in a Host whose output is discarded. Do feeds
 * lines to the host in order, and WaitFor steps short frames. Events and Sounds read static lists,
 * so tests run one at a time to keep their entries apart.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A run of the start's scene, played through the start's own commands.
/// </summary>
public class Play
{
    // From the start ring's spawn point: up, left, left, then right through the four goal points.
    public static readonly string[] TutoGoals = { "wait 0.5", "hold Z", "wait 1.2", "release Z", "wait 1.5", "hold Q", "wait 1.5", "release Q", "wait 1.5", "hold D", "wait 3", "release D", "wait 1.5" };
    /// <summary>
    /// These scripts run in sequence after TutoGoals, and each one starts where the previous one
    /// left the player.
    /// </summary>
    public static readonly string[] ToTutoEnd = { "click -5 0", "wait 7" };
    public static readonly string[] ToLevel1 = { "hold Z", "hold D", "wait 3", "release Z", "wait 6", "release D" };
    public static readonly string[] ToLevel1End = { "click 13 0", "wait 7" };
    public static readonly string[] Hatch = { "click 21 -3.5", "wait 0.5", "click 21 -3.5", "wait 0.5", "click 21 -3.5", "wait 3" };
    public static readonly string[] ToCredits = { "hold Z", "hold D", "wait 3", "release Z", "wait 2", "release D" };

    public readonly GameScene scene = new GameScene();
    public readonly Host host;

    public Play(System.Action<GameScene> setUp = null)
    {
        // A fixed seed of 1 makes random draws repeat from run to run, so asserts on positions and
        // events stay stable.
        Random.InitState(1);
        // Runs before Load, so changed fields such as a hit count or the music flag are already
        // set when the scene loads.
        setUp?.Invoke(scene);
        scene.Load();
        host = new Host(scene, TextWriter.Null);
    }

    public Play Do(params string[][] scripts)
    {
        // Flattens the scripts in argument order, so Do(A, B) runs every line of A before any line
        // of B.
        foreach (string line in scripts.SelectMany(s => s))
        {
            host.Execute(line);
        }
        return this;
    }

    public Play Do(params string[] lines)
    {
        return Do(new[] { lines });
    }

    /// <summary>
    /// Runs frames until the condition holds, for 20 s at the most.
    /// </summary>
    public bool WaitFor(System.Func<bool> condition)
    {
        // 1200 steps of 0.016 s give 19.2 s of game time. The condition is checked before each
        // step, so one that already holds costs no frame.
        for (int i = 0; i < 1200 && !condition(); i++)
        {
            host.Execute("wait 0.016");
        }
        // The condition is checked once more after the loop, so a frame at the limit can still
        // succeed.
        return condition();
    }

    public PlayerController Player => scene.player;
    public string Ring => Player.GetCurrentWave() == null ? null : Player.GetCurrentWave().name;
    public Vector2 Position => Player.transform.position;
    public static List<string> Events => Analytics.events.Select(e => e.Key).ToList();
    public static List<string> Sounds => AudioSource.played.Select(c => c.name).ToList();

    public static WaveController[] Rings(WaveType type)
    {
        return GameObject.FindGameObjectsWithTag("Wave").Select(o => o.GetComponent<WaveController>()).Where(w => w.type == type).ToArray();
    }

    public GameObject Fly => GameObject.Find("Mouche(Clone)");
}
