/*
 * Tests enemy spawning, chasing, ranged behaviour, stealth, stun and death by driving the game
 * through Play's typed commands, then reading positions, components and health. Surround places
 * one enemy of each kind around the player, and Moves measures how far each one got over a given
 * number of frames. Each test boots a fresh host through Host or Arena before spawning anything.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class EnemyTests
{
    /// <summary>
    /// The order matters: Surround places index 0 to the right, 1 to the left, 2 above and 3 below,
    /// and the spawn test indexes its health table by this order.
    /// </summary>
    static readonly string[] kinds = { "enemy", "bigEnemy", "smallEnemy", "rangedEnemy" };

    // One enemy of each kind, at the distance from the player on each side.
    static List<Damagable> Surround(float distance)
    {
        Vector2 p = Where(Me);
        // With distance 5.5 and the player at (0, 0) this gives enemy at (5.5, 0), bigEnemy at
        // (-5.5, 0), smallEnemy at (0, 5.5) and rangedEnemy at (0, -5.5).
        return kinds.Select((kind, i) => Enemy(kind, p.x + (i == 0 ? distance : i == 1 ? -distance : 0), p.y + (i == 2 ? distance : i == 3 ? -distance : 0))).ToList();
    }

    /// <summary>
    /// Returns straight-line displacement from start to end, not path length, so an enemy that
    /// circles back reads as barely moving.
    /// </summary>
    static float[] Moves(List<Damagable> enemies, int frames)
    {
        var before = enemies.Select(Where).ToList();
        Do("run " + frames);
        return enemies.Select((e, i) => (Where(e) - before[i]).magnitude).ToArray();
    }

    [Fact]
    public void EnemiesSpawnEveryDelayWithScoreHealthAndUpgradesAtEachLootMark()
    {
        var game = Arena();
        WalkTo(25, -5);
        // Host switches debugSpawn on; turning it off lets the spawns manager spawn on its own.
        Find<SpawnsManager>("SpawnsManager").debugSpawn = false;
        game.score.Value = 20;
        Do("run 1");
        Assert.Equal(Layout.ArenaCentre, Where(Assert.Single(Object.FindObjectsOfType<UpgradesInteractables>())));
        Do("run 140");
        Assert.Empty(Object.FindObjectsOfType<Damagable>());
        Do("run 15");
        var enemy = Assert.Single(Object.FindObjectsOfType<Damagable>());
        // Instantiated objects carry a "(Clone)" suffix, which must be stripped before the name
        // matches an entry in kinds.
        int kind = System.Array.IndexOf(kinds, enemy.gameObject.name.Replace("(Clone)", ""));
        // Base health in kinds order plus 2, so a bigEnemy must report 202.
        Assert.Equal(new[] { 100, 200, 50, 80 }[kind] + 2, enemy.maxHealth);
        Assert.Contains(new[] { new Vector2(22, 8), new Vector2(38, 8), new Vector2(22, -8), new Vector2(38, -8) }, s => (s - Where(enemy)).magnitude < 1.5f);
    }

    [Fact]
    public void EnemiesGoForThePlayerHurtItOnContactAndRangedOnesKeepTheirDistanceAndShoot()
    {
        Host();
        // Spawned before the game starts, so the next assertion expects it not to move until
        // Teleport.
        var early = Enemy("smallEnemy", 0, 10);
        Do("run 20");
        Assert.Equal(new Vector2(0, 10), Where(early));
        Teleport();
        var enemies = Surround(5.5f);
        // Only the 100 frames Moves runs matter here; its displacements are discarded and
        // distances to the player are taken afterwards.
        var distances = Moves(enemies, 100).Select((_, i) => (Where(enemies[i]) - Where(Me)).magnitude).ToArray();
        // The two melee kinds close in on the player, while the smallEnemy and rangedEnemy checks
        // below expect them to hold 5.5 to one decimal.
        Assert.True(distances[0] < 1.5f && distances[1] < 2, string.Join(" ", distances));
        Assert.Equal(5.5f, distances[2], 1);
        Assert.Equal(5.5f, distances[3], 1);
        Assert.True(Me.GetComponent<PlayerDamagable>().health < 100);
        Assert.NotEmpty(Object.FindObjectsOfType<EnemyBullet>());
        Assert.True((Where(early) - new Vector2(0, 10)).magnitude > 1);
    }

    [Fact]
    public void TestEnemyRangedHoldsFireWhileAWallStandsBetween()
    {
        Arena();
        WalkTo(22, 0);
        // At x 17 the wall lies between this enemy and the player at 22; the later one at 27 has a
        // clear line.
        var behind = Enemy("rangedEnemy", 17, 0);
        Do("run 30");
        Assert.Empty(Object.FindObjectsOfType<EnemyBullet>());
        Object.Destroy(behind.gameObject);
        Enemy("rangedEnemy", 27, 0);
        Do("run 30");
        Assert.NotEmpty(Object.FindObjectsOfType<EnemyBullet>());
    }

    [Fact]
    public void StealthHidesThePlayerFromEveryEnemyKind()
    {
        Arena("Rogue");
        var enemies = Surround(8);
        // As Rogue, the first e starts stealth and the second ends it, so enemies stand still and
        // then move again.
        Do("run 10", "press e");
        Assert.All(Moves(enemies, 50), moved => Assert.True(moved < 0.01f));
        Do("press e");
        Assert.All(Moves(enemies, 25), moved => Assert.True(moved > 0.2f));
    }

    [Fact]
    public void AStunnedEnemyOfEveryKindStandsStill()
    {
        Arena("Knight");
        var enemies = Surround(3);
        Do("press e", "run 1");
        Assert.All(Moves(enemies, 50), moved => Assert.True(moved < 0.01f));
    }

    [Fact]
    public void HitsLowerTheEnemysBarAndAtZeroItDiesRaisingTheScoreDroppingHealsAndFadingBlood()
    {
        Host();
        Become("Ranger");
        Do("run 25");
        Vector2 p = Where(Me);
        // Twenty enemies stacked on one point 4 units to the right, so a single shot line reaches
        // all of them.
        var enemies = Enumerable.Range(0, 20).Select(_ => Enemy("smallEnemy", p.x + 4, p.y)).ToList();
        Do($"aim {p.x + 4} {p.y}", "press mouse0", "run 20");
        var bar = Object.FindObjectsOfType<TestHealthBar>().First();
        Assert.Equal(30, bar.GetComponent<UnityEngine.UI.Slider>().value);
        // The health bar floats 0.8 above its enemy.
        Assert.Equal(new Vector2(p.x + 4, p.y + 0.8f), Where(bar));
        Do("press e", "run 40");
        // Destroyed Unity objects compare equal to null through the overloaded ==, so this checks
        // every enemy was destroyed.
        Assert.All(enemies, e => Assert.True(e == null));
        Assert.Equal("Врагов убито: 20", Find<TMPro.TextMeshProUGUI>("Score").text);
        Assert.InRange(Object.FindObjectsOfType<CollectableScript>().Count(c => c.state == 1), 1, 5);
        var blood = Object.FindObjectsOfType<BloodScript>();
        Assert.Equal(20, blood.Length);
        // Blood is at about half alpha after 1500 frames and removed by 3000.
        Do("run 1500");
        Assert.Equal(0.5f, blood[0].GetComponent<SpriteRenderer>().color.a, 1);
        Do("run 1500");
        Assert.Empty(Object.FindObjectsOfType<BloodScript>());
    }
}
