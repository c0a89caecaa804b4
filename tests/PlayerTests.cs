/*
 * Tests the player side of the game: movement and aiming, class pickups, the teleport start,
 * charge refill, heals and upgrades, damage with invulnerability, death and respawn, and teammate
 * health bars. Each test boots a host, then acts through Play's typed commands and inspects the
 * player's components directly.
 */
using System;
using System.Linq;
using System.Reflection;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class PlayerTests
{
    [Fact]
    public void KeysMoveThePlayerAtItsSpeedAimingAtTheMouseWithTheCameraFollowing()
    {
        Host();
        // From the origin, aiming at (3, 4) gives the unit direction (0.6, 0.8), which the
        // weapon's up vector must match.
        Do("aim 3 4", "run 1");
        Assert.Equal(0.6f, Me.wp.transform.up.x, 2);
        Assert.Equal(0.8f, Me.wp.transform.up.y, 2);
        Do("hold w", "hold d", "run 25", "release w", "release d");
        // Diagonal input moves at speed split equally between axes, so each axis gains speed / √2
        // over the 25 frames, which the test takes as half a time unit.
        float side = Me.GetComponent<PlayerMovement>().speed * 0.5f / MathF.Sqrt(2);
        Assert.Equal(side, Me.transform.position.x, 2);
        Assert.Equal(side, Me.transform.position.y, 2);
        Do("run 25");
        Assert.True((Where(Find<Camera>("Main Camera")) - Where(Me)).magnitude < 0.05f);
    }

    [Fact]
    public void AClassPickupEnablesThatClassAloneAndAppliesIt()
    {
        Host();
        Assert.True(Become("Ranger").GetComponent<RangerClass>().enabled);
        // Picking Knight after Ranger must leave only the Knight component enabled.
        var wp = Become("Knight");
        Assert.Equal(new[] { true, false, false, false },
            new Behaviour[] { wp.GetComponent<KnightClass>(), wp.GetComponent<RangerClass>(), wp.GetComponent<WizardClass>(), wp.GetComponent<RogueClass>() }.Select(c => c.enabled));
        Assert.Equal(6f, Me.GetComponent<PlayerMovement>().baseSpeed);
        Assert.Equal(0.4f, Me.GetComponent<PlayerDamagable>().baseDamageResist);
        Assert.Equal(4f, Me.AggroRange);
        Assert.Equal("knight", Me.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(34f, Me.weaponTexture.GetComponent<SwordScript>().damage);
    }

    [Fact]
    public void EveryPlayerInTheTeleportZoneStartsTheGameInTheArena()
    {
        var game = Host();
        Assert.False(game.enable);
        // The host starts at the origin, and walking down for 20 frames reaches the teleport zone.
        Do("hold s", "run 20", "release s");
        Assert.True(game.enable);
        Assert.True((Where(Me) - Layout.ArenaCentre).magnitude < 2);
    }

    [Fact]
    public void SpendingChargeStopsItsRefillForTheCooldownThenItRefillsToTheMaximum()
    {
        Host();
        Become("Ranger");
        // The ranger's right click spends 10 of the 100 charge.
        Do("run 15", "press mouse1");
        Assert.Equal(90, Me.currentCharge, 1);
        // No refill during these 23 frames; the next 25 bring charge to 95, and with
        // rechargeRateBoost at 2 another 25 bring it to 100.
        Do("run 23");
        Assert.Equal(90, Me.currentCharge, 1);
        Assert.Equal(90, Find<Slider>("PlayerChargeBar").value, 1);
        Do("run 25");
        Assert.Equal(95, Me.currentCharge, 0);
        Me.rechargeRateBoost = 2;
        Do("run 25");
        Assert.Equal(100, Me.currentCharge, 0);
        Do("run 50");
        Assert.Equal(Me.maxCharge, Me.currentCharge, 0);
    }

    [Fact]
    public void HealsGiveBackHealthUpToTheMaximumAndUpgradesAddTheirBoosts()
    {
        var game = Arena();
        // Reads the private drops array from an enemy spawned far from the player, and uses its
        // first entry as a heal pickup.
        var drops = (GameObject[])typeof(Damagable).GetField("drops", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Enemy("enemy", 0, 20));
        var health = Me.GetComponent<PlayerDamagable>();
        health.DamageServerRpc(50);
        // Starting from 50 health, the first heal gives 80 and the second stops at the 100
        // maximum.
        foreach (float expected in new[] { 80f, 100f })
        {
            Object.Instantiate(drops[0], Me.transform.position, Quaternion.identity).GetComponent<NetworkObject>().Spawn();
            Do("run 2");
            Assert.Equal(expected, health.health);
        }
        Find<SpawnsManager>("SpawnsManager").debugSpawn = false;
        // A score of 5 places one upgrade at the arena centre; walking onto it destroys it and
        // adds 0.25 across the four boosts.
        game.score.Value = 5;
        Do("run 1");
        var upgrade = Assert.Single(Object.FindObjectsOfType<UpgradesInteractables>());
        float before = Me.damageBoost + Me.speedBoost + Me.resistBoost + Me.rechargeRateBoost;
        WalkTo(Layout.ArenaCentre.x, Layout.ArenaCentre.y);
        Do("run 1");
        Assert.True(upgrade == null);
        Assert.Equal(before + 0.25f, Me.damageBoost + Me.speedBoost + Me.resistBoost + Me.rechargeRateBoost, 3);
    }

    [Fact]
    public void DamageIsResistedOncePerInvulnerabilityAndDeathLeavesASpectatorUntilR()
    {
        Host();
        Become("Knight");
        var health = Me.GetComponent<PlayerDamagable>();
        health.DamageServerRpc(14);
        // This second hit falls inside the invulnerability window, so only one 10-point loss
        // shows.
        health.DamageServerRpc(14);
        Assert.Equal(90, health.health, 3);
        Do("run 21");
        health.DamageServerRpc(14);
        Assert.Equal(80, health.health, 3);
        Vector2 body = Where(Me);
        Do("run 21");
        // A lethal hit removes the owned player and leaves a spectator that the camera follows,
        // with the HUD gone.
        health.DamageServerRpc(1000);
        Do("run 2");
        Assert.Null(Me);
        var spectator = Assert.Single(Object.FindObjectsOfType<SpectatorScript>());
        Assert.Same(spectator.gameObject, Find<CameraScript>("Main Camera").target);
        Assert.Null(GameObject.Find("Hud"));
        Do("hold d", "run 10", "release d");
        // The spectator moves freely, ending 1.5 to 2 units right of where the body stood.
        Assert.InRange(spectator.transform.position.x, body.x + 1.5f, body.x + 2);
        Do("press r", "run 2");
        Assert.Equal(Vector2.zero, Where(Me));
        Assert.Equal(100, Me.GetComponent<PlayerDamagable>().health);
        Assert.NotNull(GameObject.Find("Hud"));
        Assert.Same(Me.gameObject, Find<CameraScript>("Main Camera").target);
    }

    [Fact]
    public void ATeammateShowsItsHealthOnTheNextFreeBarUntilItIsGone()
    {
        var game = Host();
        var mate = Object.Instantiate(game.playerPrefab, new Vector3(2, 0), Quaternion.identity);
        // Owned by client 1, so Me still resolves to the host's player while the teammate fills
        // the first HUD bar.
        mate.GetComponent<NetworkObject>().SpawnWithOwnership(1);
        Do("run 25");
        Assert.Equal(new[] { true, false, false }, game.hudList.Select(bar => bar.activeSelf));
        mate.GetComponent<PlayerDamagable>().DamageServerRpc(30);
        Assert.Equal(70, game.hudList[0].GetComponent<Slider>().value);
        // Destroying the teammate must hide its bar again on the next frame.
        Object.Destroy(mate);
        Do("run 1");
        Assert.False(game.hudList[0].activeSelf);
    }
}
