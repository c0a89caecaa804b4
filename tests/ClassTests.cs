using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

// The classes fight in the lobby, where enemies stand still until the game starts.
public class ClassTests
{
    /// <summary>
    /// Hosts, takes the class and lets 25 frames pass; the player ends at that class's pickup, so
    /// tests place enemies relative to the returned position.
    /// </summary>
    static Vector2 Ready(string className)
    {
        Host();
        Become(className);
        Do("run 25");
        return Where(Me);
    }

    [Fact]
    public void KnightSwingsTheSwordBlocksBulletsWithTheShieldAndStunsEnemiesAround()
    {
        Vector2 p = Ready("Knight");
        var enemy = Enemy("enemy", p.x + 1.6f, p.y);
        // Spawned 20 units away only to lend its bullet prefab to the shield check.
        var bullet = Enemy("smallEnemy", p.x, p.y + 20).GetComponent<EnemyRanged>().bullet;
        Do($"aim {p.x + 1.6f} {p.y}", "press mouse0", "run 3");
        // The 100-health enemy loses the sword's 34.
        Assert.Equal(66, enemy.health, 1);
        Do("hold mouse1", "run 1");
        var shield = Me.wp.GetComponent<KnightClass>().shield;
        Assert.True(shield.activeSelf);
        // Fired from 3 units below, straight up at the player, so it must pass the raised shield.
        var shot = Object.Instantiate(bullet, new Vector3(p.x, p.y - 3), Quaternion.identity);
        shot.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 10);
        Do("run 30");
        Assert.True(shot == null);
        Assert.Equal(100, Me.GetComponent<PlayerDamagable>().health);
        Assert.InRange(Me.currentCharge, 93, 95);
        Do("release mouse1", "run 1", "press e", "run 1");
        Assert.False(shield.activeSelf);
        // The stun takes about 80 of the charge.
        Assert.InRange(Me.currentCharge, 13, 15);
        Assert.True(enemy.GetComponent<TestEnemyAi>().stuned);
        Assert.NotNull(GameObject.Find("StunBar"));
    }

    [Fact]
    public void RangerShootsFiresAFanForChargeAndDropsADamageZone()
    {
        Vector2 p = Ready("Ranger");
        var enemy = Enemy("bigEnemy", p.x + 4, p.y);
        Do($"aim {p.x + 4} {p.y}", "press mouse0", "run 20");
        // The 200-health big enemy loses 20 per arrow; the fan below takes off only one more
        // arrow's worth.
        Assert.Equal(180, enemy.health, 1);
        Do("press mouse1", "run 20");
        Assert.Equal(160, enemy.health, 1);
        Assert.Equal(2, Object.FindObjectsOfType<Bullet>().Length);
        Assert.Equal(90, Me.currentCharge, 1);
        Do("press e", "run 50");
        Assert.InRange(enemy.health, 109, 112);
        Assert.InRange(Me.currentCharge, 14.5f, 15.5f);
    }

    [Fact]
    public void WizardChargesAGrowingFireballSendsALightningWallAndTeleportsOverTheFloor()
    {
        Vector2 p = Ready("Wizard");
        var big = Enemy("bigEnemy", p.x + 5, p.y);
        var near = Enemy("enemy", p.x + 5, p.y + 1.5f);
        Do($"aim {p.x + 5} {p.y}", "hold mouse0", "run 30");
        var fireball = Object.FindObjectsOfType<Fireball>().Single();
        Assert.True(fireball.transform.localScale.x > 1.5f);
        Do("release mouse0", "run 60");
        Assert.True(fireball == null);
        Assert.InRange(big.health, 174.5f, 175.5f);
        // One fireball hits both: 25 off the big enemy, 5 off the neighbour 1.5 units away.
        Assert.InRange(near.health, 94.5f, 95.5f);
        Do("press mouse1", "run 10");
        Assert.InRange(big.health, 144.5f, 145.5f);
        Assert.Single(Object.FindObjectsOfType<LightningWall>());
        Do("run 80");
        Assert.Empty(Object.FindObjectsOfType<LightningWall>());
        // A point off the floor leaves the player in place; a point on it moves the player exactly
        // there.
        Do("aim 0 15", "press e", "run 1");
        Assert.True((p - Where(Me)).magnitude < 0.01f);
        Do($"aim {p.x} {p.y - 3}", "press e", "run 1");
        Assert.True((new Vector2(p.x, p.y - 3) - Where(Me)).magnitude < 0.01f);
        Assert.InRange(Me.currentCharge, 33, 35);
    }

    [Fact]
    public void RogueStabsFiveTimesHarderFromBehindThrowsPoisonAndTogglesStealth()
    {
        Vector2 p = Ready("Rogue");
        var enemy = Enemy("bigEnemy", p.x + 1.3f, p.y);
        Do($"aim {p.x + 1.3f} {p.y}", "press mouse0", "run 3");
        Assert.Equal(190, enemy.health, 1);
        // Turned by -90 degrees, the enemy faces away from the player, so the next stab lands from
        // behind: 50 instead of 10.
        enemy.transform.rotation = Quaternion.Euler(0, 0, -90);
        Do("run 25", "press mouse0", "run 3");
        Assert.Equal(140, enemy.health, 1);
        Do("press mouse1", "run 70");
        Assert.InRange(enemy.health, 109, 111);
        float charge = Me.currentCharge;
        Do("press e", "run 49");
        Assert.True(Me.stealth);
        Assert.InRange(Me.currentCharge, charge - 10.5f, charge - 9);
        Do("press e");
        Assert.False(Me.stealth);
        // Left running, stealth ends by itself within 600 frames.
        Do("press e", "run 600");
        Assert.False(Me.stealth);
    }
}
