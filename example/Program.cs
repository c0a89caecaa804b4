// The start: plays the game from its first scene, as the Unity player would, driven by typed commands.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Run also answers with this text for an unknown command or for a known one whose condition
    /// fails.
    /// </summary>
    public const string Help = "commands: create | join | ip ADDRESS | exit | disconnect | check | hold KEY | release KEY | press KEY"
        + " | aim X Y | run N | show   (KEY: w a s d e r escape mouse0 mouse1)";
    /// <summary>
    /// Key names that hold, release and press accept; any other key falls through to Help.
    /// </summary>
    static readonly string[] keys = { "w", "a", "s", "d", "e", "r", "escape", "mouse0", "mouse1" };

    public static void Main()
    {
        bool quit = false;
        Layout.Boot();
        // The handler is attached after Boot, so messages logged while booting are not printed.
        // Plain logs print bare, and every other type prints with its name in front.
        Application.logMessageReceived += (message, _, type) => Console.WriteLine(type == LogType.Log ? message : $"{type}: {message}");
        // Quitting sets the flag that ends the read loop before the next line is read.
        Application.quitting += () => quit = true;
        Console.WriteLine(Help);
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            string answer = Run(line);
            // TrimEnd drops the newline that Show leaves after its last line.
            if (answer != "") Console.WriteLine(answer.TrimEnd());
        }
        Console.WriteLine(quit ? "The application quits." : "End of input.");
    }

    /// <summary>
    /// Null when no object has that name or when the object lacks the component.
    /// </summary>
    static T Find<T>(string name) where T : Component => GameObject.Find(name)?.GetComponent<T>();

    // Runs one typed command; returns what it has to say, "" for nothing.
    public static string Run(string line)
    {
        // An empty or blank line gives a null command, which only default matches, so it returns
        // Help.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = words.FirstOrDefault(), key = words.ElementAtOrDefault(1);
        var menu = Find<MainMenu>("MainMenu");
        var game = Find<GameLogic>("GameLogic");
        // Cases are tried in order, so exit goes to the main menu while it exists and to GameLogic
        // otherwise; a case whose when clause fails falls through to default.
        switch (command)
        {
            case "create" when menu != null: menu.Create(); break;
            case "join" when menu != null: menu.Join(); break;
            case "ip" when menu != null && key != null: menu.SetIp(key); break;
            case "exit" when menu != null: menu.Exit(); break;
            case "exit" when game != null: game.Exit(); break;
            case "disconnect" when game != null: game.Disconnect(); break;
            case "check" when game != null: game.Check(); break;
            case "hold" or "release" when keys.Contains(key): Input.SetKey(key, command == "hold"); break;
            // The key is down for exactly one frame and then released; apart from this and run, no
            // command advances frames.
            case "press" when keys.Contains(key):
                Input.SetKey(key, true);
                Engine.Frame();
                Input.SetKey(key, false);
                break;
            case "aim" when words.Length == 3 && float.TryParse(words[1], out float x) && float.TryParse(words[2], out float y):
                // Turns the world point into a screen point through the Main Camera and stores it
                // as the mouse position that scripts read.
                Input.mousePosition = Find<Camera>("Main Camera").WorldToScreenPoint(new Vector3(x, y));
                break;
            // A zero or negative count runs no frames, and a count that is not a number gives
            // Help.
            case "run" when int.TryParse(key, out int frames):
                for (int i = 0; i < frames; i++) Engine.Frame();
                break;
            case "show": return Show();
            default: return Help;
        }
        return "";
    }

    /// <summary>
    /// Instantiated copies carry (Clone) in their names; removing it makes a heal pickup show as
    /// HealPickup.
    /// </summary>
    static string Name(Component c) => c.gameObject.name.Replace("(Clone)", "");

    public static string Show()
    {
        var text = new System.Text.StringBuilder($"scene: {SceneManager.GetActiveScene().name}\n");
        void Line(string s) => text.Append(s).Append('\n');
        if (Find<MainMenu>("MainMenu") != null)
            Line($"main menu: Create, Join, Exit; Connecting panel {(GameObject.Find("Connecting") != null ? "shown" : "hidden")}");
        // Without a GameLogic, as in the main menu, only the scene line and the menu line are
        // listed.
        if (Find<GameLogic>("GameLogic") is not GameLogic game) return text.ToString();
        Line($"score: {Find<TMPro.TextMeshProUGUI>("Score").text}");
        Line($"menu: {(GameObject.Find("Menu") != null ? "shown (exit, disconnect, check)" : "hidden")}");
        Slider health = Find<Slider>("PlayerHealthBar"), charge = Find<Slider>("PlayerChargeBar");
        Line(health == null ? "hud: hidden" : $"hud: health {health.value:F0}/{health.maxValue:F0}, charge {charge.value:F0}/{charge.maxValue:F0}");
        Line($"game {(game.enable ? "on" : "off: the lobby")}");
        Line($"camera at {(Vector2)Find<Camera>("Main Camera").transform.position}");
        foreach (var p in Object.FindObjectsOfType<PlayerLogic>())
        {
            var wp = p.wp.gameObject;
            // The first enabled class component names the class, so KnightClass gives Knight; when
            // none is enabled the class reads none.
            var cls = new Behaviour[] { wp.GetComponent<KnightClass>(), wp.GetComponent<RangerClass>(), wp.GetComponent<WizardClass>(), wp.GetComponent<RogueClass>() }
                .FirstOrDefault(c => c.enabled)?.GetType().Name.Replace("Class", "") ?? "none";
            Line($"{(p.IsOwner ? "player" : "teammate")} at {(Vector2)p.transform.position}: health {p.GetComponent<PlayerDamagable>().health:F0},"
                + $" charge {p.currentCharge:F0}, class {cls}{(p.stealth ? ", in stealth" : "")}"
                + $"{(p.IsOwner ? $", weapon pointing {(Vector2)wp.transform.up}" : "")}{(wp.GetComponent<KnightClass>().shield.activeSelf ? ", shield up" : "")}");
        }
        foreach (var s in Object.FindObjectsOfType<SpectatorScript>()) Line($"spectator at {(Vector2)s.transform.position} (press r to play again)");
        foreach (var e in Object.FindObjectsOfType<Damagable>())
        {
            // Each ?. gives null when the enemy lacks that AI, so ?? moves on to the next kind,
            // and an enemy with none of them counts as not stunned.
            bool stunned = e.GetComponent<TestEnemyAi>()?.stuned ?? e.GetComponent<Enemy>()?.stuned ?? e.GetComponent<EnemyRanged>()?.stuned
                ?? e.GetComponent<TestEnemyRanged>()?.stuned ?? false;
            Line($"{Name(e)} at {(Vector2)e.transform.position}: health {e.health:F0}/{e.maxHealth:F0}{(stunned ? ", stunned" : "")}");
        }
        var shots = new Component[][] { Object.FindObjectsOfType<Bullet>(), Object.FindObjectsOfType<EnemyBullet>(), Object.FindObjectsOfType<Fireball>(),
            Object.FindObjectsOfType<LightningWall>(), Object.FindObjectsOfType<ThrowingDagger>(), Object.FindObjectsOfType<CircleZone>() };
        foreach (var s in shots.SelectMany(s => s)) Line($"{s.GetType().Name} at {(Vector2)s.transform.position}");
        foreach (var c in Object.FindObjectsOfType<CollectableScript>()) Line($"pickup {Name(c)} at {(Vector2)c.transform.position}");
        foreach (var u in Object.FindObjectsOfType<UpgradesInteractables>()) Line($"pickup {Name(u)} at {(Vector2)u.transform.position}");
        return text.ToString();
    }
}
