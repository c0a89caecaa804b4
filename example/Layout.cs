// The scenes and prefabs that the game's Unity project would hold, built in code: just the objects, components
// and values that the scripts look up or need. Art and sound are blank placeholders with a name.
using System;
using System.Reflection;
using Pathfinding;
using TMPro;
using Unity.Multiplayer.Samples.Utilities.ClientAuthority;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Layout
{
    /// <summary>
    /// Layer numbers that Make and Trigger give to objects; Walls also builds the ranged enemy's
    /// ray mask, 1 &lt;&lt; 10 = 1024.
    /// </summary>
    public const int Player = 6, Enemies = 7, Shield = 8, Pickups = 9, Walls = 10, Attacks = 11;
    /// <summary>
    /// Middle of the walled arena that SampleScene builds; the loot spawn sits here and the lobby
    /// teleport sends players here.
    /// </summary>
    public static readonly Vector2 ArenaCentre = new(30, 0);

    // Starts the game afresh, as the player starts it: the prefabs, the scenes, and the first scene loaded, until
    // the main menu stands as the player first sees it.
    public static void Boot()
    {
        // The engine is reset before any object is made. The prefabs are built once and captured
        // by the SampleScene lambda, so every load of that scene hands the same prefab objects to
        // GameLogic and SpawnsManager.
        Engine.Reset();
        var prefabs = Prefabs();
        Engine.AddScene("Boot", () => Add<FirstLoading>(Make("FirstLoading")));
        Engine.AddScene("MainMenu", MainMenu);
        Engine.AddScene("SampleScene", () => SampleScene(prefabs));
        SceneManager.LoadScene("Boot");
        // Frames run until a MainMenu object exists and no Connecting object is left; there is no
        // frame limit, so Boot does not return until both hold.
        do Engine.Frame();
        while (GameObject.Find("MainMenu") == null || GameObject.Find("Connecting") != null);
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the local values, so x and y are relative to
    /// the parent, or are world coordinates when parent is null; the layer is set on this object
    /// only.
    /// </summary>
    static GameObject Make(string name, int layer = 0, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    // Adds a component and sets its fields, public or serialised, by name: "field", value, ...
    static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        var component = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            FieldInfo field = null;
            for (var t = typeof(T); field == null; t = t.BaseType)
                field = t.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            field.SetValue(component, fields[i + 1]);
        }
        return component;
    }

    /// <summary>
    /// A blank asset, such as an AudioClip or a Sprite, that carries only its name.
    /// </summary>
    static T Blank<T>(string name) where T : Object, new() => new() { name = name };

    /// <summary>
    /// A circle trigger of the given radius; it has no Rigidbody2D of its own.
    /// </summary>
    static GameObject Trigger(string name, int layer, float radius, Transform parent = null, float x = 0, float y = 0)
    {
        var go = Make(name, layer, parent, x, y);
        Add<CircleCollider2D>(go, "isTrigger", true, "radius", radius);
        return go;
    }

    /// <summary>
    /// A trigger plus a Rigidbody2D, so the projectile scripts have a body whose velocity moves
    /// them.
    /// </summary>
    static GameObject Projectile(string name, int layer, float radius)
    {
        var go = Trigger(name, layer, radius);
        Add<Rigidbody2D>(go);
        return go;
    }

    /// <summary>
    /// Every bar runs from 0 to 100, and an inactive bar such as a stun bar or a teammate bar
    /// starts hidden.
    /// </summary>
    static Slider Bar(string name, Transform parent, float y, bool active = true)
    {
        var bar = Make(name, 0, parent, 0, y);
        bar.SetActive(active);
        return Add<Slider>(bar, "maxValue", 100f);
    }

    /// <summary>
    /// Carries the finished prefabs from Prefabs to SampleScene.
    /// </summary>
    class PrefabSet
    {
        public GameObject player, enemy, bigEnemy, smallEnemy, rangedEnemy;
        public GameObject[] upgrades;
    }

    /// <summary>
    /// Each prefab is built as a live object and its fields are filled before it goes to
    /// Engine.Prefab. Where one prefab refers to another, such as the bullet or the poison, the
    /// value Engine.Prefab returns is what gets stored.
    /// </summary>
    static PrefabSet Prefabs()
    {
        var heal = Trigger("HealPickup", Pickups, 0.5f);
        Add<NetworkObject>(heal);
        Add<CollectableScript>(heal, "state", 1, "clip", Blank<AudioClip>("heal"));
        var blood = Make("Blood");
        Add<SpriteRenderer>(blood);
        Add<BloodScript>(blood);
        var poison = Make("Poison");
        Add<PoisonEffect>(poison);

        var bullet = Projectile("Bullet", Attacks, 0.2f);
        Add<Bullet>(bullet);
        var fireball = Projectile("Fireball", Attacks, 0.3f);
        Add<Fireball>(fireball);
        var lightningWall = Projectile("LightningWall", Attacks, 0.8f);
        Add<LightningWall>(lightningWall);
        // The wall breaker is a child trigger on layer 0, so it moves with the lightning wall.
        Add<DestroyLightningWall>(Trigger("WallBreaker", 0, 0.3f, lightningWall.transform));
        var dagger = Projectile("ThrowingDagger", Attacks, 0.2f);
        Add<ThrowingDagger>(dagger, "poisonEffect", Engine.Prefab(poison));
        var enemyBullet = Projectile("EnemyBullet", Pickups, 0.2f);
        Add<EnemyBullet>(enemyBullet);
        var zone = Trigger("DamageZone", Attacks, 2.5f);
        Add<CircleZone>(zone);

        var spectator = Make("Spectator");
        // The Rigidbody2D is added inline, and that same instance is stored in the script's rb
        // field.
        Add<SpectatorScript>(spectator, "rb", Add<Rigidbody2D>(spectator));

        var player = Make("Player", Player);
        Add<Rigidbody2D>(player);
        Add<CircleCollider2D>(player);
        Add<SpriteRenderer>(player);
        Add<NetworkObject>(player);
        Add<ClientNetworkTransform>(player);
        var weaponParent = Make("WeaponParent", 0, player.transform);
        // Turning the parent by -90 degrees about z moves the weapon's local (0, 1) to (1, 0), on
        // the player's right, so the weapon starts out pointing along +x.
        weaponParent.transform.localRotation = Quaternion.Euler(0, 0, -90);
        var weapon = Trigger("Weapon", Attacks, 0.8f, weaponParent.transform, 0, 1);
        Add<SpriteRenderer>(weapon);
        var sword = Add<SwordScript>(weapon);
        var shield = Make("Shield", Shield, weaponParent.transform);
        // The shield collider is solid, not a trigger, sits on the Shield layer and starts
        // inactive.
        Add<CircleCollider2D>(shield, "radius", 1.2f);
        shield.SetActive(false);
        var anim = Add<Animator>(weaponParent);
        // Each of the two animator parameters gets a 0.16 second clip that targets the sword's
        // field named active.
        foreach (var parameter in new[] { "IsAttacking", "daggerAttacking" })
            anim.clips.Add(new Animator.Clip { parameter = parameter, length = 0.16f, target = sword, field = "active" });
        Add<OwnerNetworkAnimator>(weaponParent);
        var wp = Add<WeaponParent>(weaponParent);
        // All four class components live on weaponParent and start disabled; Program.Show reports
        // the first enabled one as the player's class. Knight and Rogue share the same Animator.
        Add<KnightClass>(weaponParent, "anim", anim, "shield", shield, "knight", Blank<Sprite>("knight"), "knifeTexture", Blank<Sprite>("sword")).enabled = false;
        Add<RangerClass>(weaponParent, "bullet", Engine.Prefab(bullet), "aoeZone", Engine.Prefab(zone), "ranger", Blank<Sprite>("ranger"), "rifleTexture", Blank<Sprite>("rifle")).enabled = false;
        Add<WizardClass>(weaponParent, "fireball", Engine.Prefab(fireball), "lightningWall", Engine.Prefab(lightningWall), "specialDamage", 30f,
            "wizard", Blank<Sprite>("wizard"), "wandTexture", Blank<Sprite>("wand")).enabled = false;
        Add<RogueClass>(weaponParent, "throwingDagger", Engine.Prefab(dagger), "anim", anim, "rogue", Blank<Sprite>("rogue"), "daggerTexture", Blank<Sprite>("dagger")).enabled = false;
        Add<PlayerLogic>(player, "wp", wp, "weaponTexture", weapon, "spectator", Engine.Prefab(spectator));
        Add<PlayerMovement>(player, "weaponParent", weaponParent);
        Add<PlayerDamagable>(player);

        // The body every enemy shares: the Damagable tag, physics, a hit sound, a health bar 0.8
        // above the centre and a hidden stun bar at 1.0, with the heal and blood objects as drops.
        // It returns the prefab, and each caller then adds its AI to that returned object.
        GameObject EnemyPrefab(string name, float health)
        {
            var e = Make(name, Enemies);
            e.tag = "Damagable";
            Add<Rigidbody2D>(e);
            Add<CircleCollider2D>(e);
            Add<NetworkObject>(e);
            Add<AudioSource>(e, "clip", Blank<AudioClip>("hit"));
            var bar = Bar("HealthBar", e.transform, 0.8f);
            Add<TestHealthBar>(bar.gameObject, "offset", new Vector3(0, 0.8f));
            Add<Damagable>(e, "maxHealth", health, "drops", new[] { heal, blood }, "slider", bar, "stunSlider", Bar("StunBar", e.transform, 1f, false));
            return Engine.Prefab(e);
        }
        // Maximum health by kind: enemy 100, bigEnemy 200, smallEnemy 50, rangedEnemy 80. Only
        // enemy and rangedEnemy get the A* path components.
        var enemy = EnemyPrefab("enemy", 100);
        Add<TestEnemyAi>(enemy, "rb", enemy.GetComponent<Rigidbody2D>());
        Add<AIPath>(enemy);
        Add<AIDestinationSetter>(enemy);
        var bigEnemy = EnemyPrefab("bigEnemy", 200);
        Add<Enemy>(bigEnemy, "rb", bigEnemy.GetComponent<Rigidbody2D>(), "speed", 2f);
        var smallEnemy = EnemyPrefab("smallEnemy", 50);
        Add<EnemyRanged>(smallEnemy, "rb", smallEnemy.GetComponent<Rigidbody2D>(), "minShootDist", 3f, "maxShootDist", 6f, "bullet", Engine.Prefab(enemyBullet));
        var rangedEnemy = EnemyPrefab("rangedEnemy", 80);
        Add<TestEnemyRanged>(rangedEnemy, "rb", rangedEnemy.GetComponent<Rigidbody2D>(), "layerMask", (LayerMask)(1 << Walls),
            "minShootDist", 3f, "maxShootDist", 7f, "bullet", enemyBullet);
        Add<AIPath>(rangedEnemy);
        Add<AIDestinationSetter>(rangedEnemy);

        // One upgrade for each boost. The object is named after it, for example damageUpgrade, and
        // Add sets the UpgradesInteractables field of that same name to 0.25.
        var upgrades = new GameObject[4];
        string[] boosts = { "damage", "speed", "damageResist", "rechargeRate" };
        for (int i = 0; i < 4; i++)
        {
            upgrades[i] = Trigger(boosts[i] + "Upgrade", Pickups, 0.5f);
            Add<NetworkObject>(upgrades[i]);
            Add<UpgradesInteractables>(upgrades[i], boosts[i], 0.25f, "clip", Blank<AudioClip>("upgrade"));
            Engine.Prefab(upgrades[i]);
        }
        Engine.Prefab(heal);
        Engine.Prefab(blood);
        return new PrefabSet { player = Engine.Prefab(player), enemy = enemy, bigEnemy = bigEnemy, smallEnemy = smallEnemy, rangedEnemy = rangedEnemy, upgrades = upgrades };
    }

    /// <summary>
    /// The NetworkManager is made only when none exists and is kept across scene loads, so a return
    /// to the main menu reuses the first one.
    /// </summary>
    static void MainMenu()
    {
        if (NetworkManager.Singleton == null)
        {
            var manager = Make("NetworkManager");
            Add<NetworkManager>(manager);
            Add<UnityTransport>(manager);
            Object.DontDestroyOnLoad(manager);
        }
        var camera = Make("Main Camera");
        Add<Camera>(camera);
        Add<AudioSource>(camera);
        // An empty Connecting object; Boot keeps running frames until it is gone.
        Make("Connecting");
        Add<MainMenu>(Make("MainMenu"), "ip", "127.0.0.1", "pressAudio", Blank<AudioClip>("press"));
    }

    /// <summary>
    /// The lobby lies on the left part of the floor, and the walled arena lies on the right around
    /// ArenaCentre.
    /// </summary>
    static void SampleScene(PrefabSet prefabs)
    {
        var camera = Make("Main Camera");
        Add<Camera>(camera);
        Add<CameraScript>(camera, "damping", 0.1f);
        Add<AudioSource>(camera);
        Make("Menu");
        var hud = Make("Hud");
        Bar("PlayerHealthBar", hud.transform, 0);
        Bar("PlayerChargeBar", hud.transform, 1);
        var teammates = new System.Collections.Generic.List<GameObject>();
        // Three hidden teammate bars at y 2, 3 and 4, handed to GameLogic as hudList.
        for (int i = 0; i < 3; i++) teammates.Add(Bar("TeammateBar" + i, hud.transform, 2 + i, false).gameObject);
        var score = Make("Score");
        Add<TextMeshProUGUI>(score, "text", "Врагов убито: 0");
        Add<ScoreScript>(score);
        // The floor trigger is centred on (15, 0) and measures 52 by 24, so it spans x -11 to 41
        // and y -12 to 12 and covers both the lobby and the arena.
        var floor = Make("Floor", 0, null, 15, 0);
        floor.tag = "Floor";
        Add<BoxCollider2D>(floor, "isTrigger", true, "size", new Vector2(52, 24));
        var gameLogic = Make("GameLogic");
        Add<GameLogic>(gameLogic, "playerPrefab", prefabs.player, "hudList", teammates, "hud", hud);
        Add<NetworkObject>(gameLogic);

        // Class pickups for states 2 to 5 sit at x = state * 3 - 10.5, which gives -4.5, -1.5, 1.5
        // and 4.5, all at y 3; state 1 belongs to the heal pickup.
        for (int state = 2; state <= 5; state++)
        {
            var pickup = Trigger(new[] { "Knight", "Ranger", "Wizard", "Rogue" }[state - 2], Pickups, 0.5f, null, state * 3 - 10.5f, 3);
            Add<CollectableScript>(pickup, "state", state, "clip", Blank<AudioClip>("class"));
            Add<NetworkObject>(pickup);
        }
        // A 3 by 2 trigger at (0, -5) whose spawnPoint is the arena centre.
        var teleport = Make("LobbyTeleport", Pickups, null, 0, -5);
        Add<BoxCollider2D>(teleport, "isTrigger", true, "size", new Vector2(3, 2));
        Add<LobbyTeleport>(teleport, "spawnPoint", ArenaCentre);

        // Walls 1 thick at y ±10.5 and at x 19.5 and 40.5 leave an inside running from x 20 to 40
        // and y -10 to 10 around ArenaCentre.
        foreach (var (x, y, w, h) in new[] { (30f, 10.5f, 22f, 1f), (30f, -10.5f, 22f, 1f), (19.5f, 0f, 1f, 22f), (40.5f, 0f, 1f, 22f) })
            Add<BoxCollider2D>(Make("Wall", Walls, null, x, y), "size", new Vector2(w, h));
        var spawns = new Transform[4];
        // Spawn points in the arena's corners: i = 0 gives (22, 8), 1 gives (38, 8), 2 gives (22,
        // -8) and 3 gives (38, -8).
        for (int i = 0; i < 4; i++) spawns[i] = Make("EnemySpawn", 0, null, i % 2 == 0 ? 22 : 38, i < 2 ? 8 : -8).transform;
        var spawnsManager = Make("SpawnsManager");
        Add<SpawnsManager>(spawnsManager, "spawnsList", spawns, "lootSpawn", Make("LootSpawn", 0, null, ArenaCentre.x, ArenaCentre.y).transform,
            "lootList", prefabs.upgrades, "enemy", prefabs.enemy, "bigEnemy", prefabs.bigEnemy, "smallEnemy", prefabs.smallEnemy,
            "rangedEnemy", prefabs.rangedEnemy, "SpawnDelay", 3f, "lootSpawnMark", 5);
        Add<NetworkObject>(spawnsManager);
    }
}
