using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game through the start's own layout and commands, as a player types them.
static class Play
{
    /// <summary>
    /// Every log message since the last Boot, for tests that check logged text.
    /// </summary>
    public static readonly List<string> Log = new();

    public static void Boot()
    {
        Layout.Boot();
        // A fixed seed makes spawns and drops repeat from run to run.
        Random.InitState(7);
        Log.Clear();
        Application.logMessageReceived += (message, _, _) => Log.Add(message);
    }

    public static void Do(params string[] lines)
    {
        // Any text Program.Run returns fails the test and shows in the failure.
        foreach (var line in lines) Assert.Equal("", Program.Run(line));
    }

    public static T Find<T>(string name) where T : Component => GameObject.Find(name)?.GetComponent<T>();
    /// <summary>
    /// Null while the owned player is dead or not yet spawned.
    /// </summary>
    public static PlayerLogic Me => Object.FindObjectsOfType<PlayerLogic>().FirstOrDefault(p => p.IsOwner);
    public static Vector2 Where(Component c) => c.transform.position;

    // The host's game with its player in the lobby; enemies come only where a test puts them.
    public static GameLogic Host()
    {
        Boot();
        Do("create", "run 10");
        // True keeps SpawnsManager from spawning on its own; tests that want enemies to come set
        // it back to false.
        Find<SpawnsManager>("SpawnsManager").debugSpawn = true;
        return Find<GameLogic>("GameLogic");
    }

    // Takes the class, if any, then steps into the teleport zone.
    public static GameLogic Arena(string className = null)
    {
        var game = Host();
        if (className != null) Become(className);
        Teleport();
        return game;
    }

    // Steps into the teleport zone: the game starts and the player stands in the arena.
    public static void Teleport()
    {
        WalkTo(0, -2.5f);
        Do("hold s", "run 10", "release s");
    }

    // Walks the player with W/A/S/D until it stands at (x, y).
    public static void WalkTo(float x, float y)
    {
        // Capped at 300 frames; if (x, y) is never reached, the loop just stops and the caller's
        // asserts catch it.
        for (int i = 0; i < 300; i++)
        {
            Vector2 d = new Vector2(x, y) - Where(Me);
            if (d.magnitude < 0.3f) break;
            // Each axis releases its key within 0.2, inside the 0.3 stop radius.
            Do((d.x > 0.2f ? "hold" : "release") + " d", (d.x < -0.2f ? "hold" : "release") + " a",
                (d.y > 0.2f ? "hold" : "release") + " w", (d.y < -0.2f ? "hold" : "release") + " s", "run 1");
        }
        Do("release w", "release a", "release s", "release d");
    }

    // Takes a class from its pickup in the lobby.
    public static GameObject Become(string name)
    {
        var pickup = GameObject.Find(name).transform.position;
        WalkTo(pickup.x, pickup.y);
        return Me.wp.gameObject;
    }

    // An enemy of the layout's kind (enemy, bigEnemy, smallEnemy, rangedEnemy), spawned as SpawnsManager does.
    public static Damagable Enemy(string kind, float x, float y)
    {
        // The kind names one of SpawnsManager's private prefab fields.
        var field = typeof(SpawnsManager).GetField(kind, BindingFlags.NonPublic | BindingFlags.Instance);
        var e = Object.Instantiate((GameObject)field.GetValue(Find<SpawnsManager>("SpawnsManager")), new Vector3(x, y), Quaternion.identity);
        // False: Netcode does not destroy it with the scene.
        e.GetComponent<NetworkObject>().Spawn(false);
        Do("run 1");
        return e.GetComponent<Damagable>();
    }
}
