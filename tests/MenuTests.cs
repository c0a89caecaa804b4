/*
 * Tests the menu flow from boot through creating, joining, quitting and the in-game escape menu,
 * checking scene names, panels found by name and NetworkManager state.
 */
using System.Reflection;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class MenuTests
{
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void BootLoadsTheMainMenuWithTheConnectingPanelHidden()
    {
        Boot();
        Assert.Equal("MainMenu", Scene);
        // GameObject.Find only returns active objects, so null means the panel is hidden or
        // absent.
        Assert.Null(GameObject.Find("Connecting"));
    }

    [Fact]
    public void CreateHostsTheGameAndSpawnsTheOwnedPlayerWithFullBars()
    {
        Boot();
        Do("create", "run 1");
        Assert.Equal("SampleScene", Scene);
        Do("run 1");
        Assert.Null(GameObject.Find("Menu"));
        Assert.True(NetworkManager.Singleton.IsHost);
        // The owned player does not exist yet two frames after create; it appears at the origin by
        // frame eight.
        Assert.Null(Me);
        Do("run 6");
        Assert.Equal(Vector2.zero, Where(Me));
        Assert.Equal(100, Find<Slider>("PlayerHealthBar").value);
        Assert.Equal(100, Find<Slider>("PlayerChargeBar").value);
    }

    [Fact]
    public void JoinWithNoHostFailsAndCreateWaitsForIt()
    {
        Boot();
        Do("ip localhost");
        Assert.Equal("localhost", NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Address);
        Do("join");
        Assert.NotNull(GameObject.Find("Connecting"));
        Assert.True(NetworkManager.Singleton.IsClient);
        // A pending client keeps create in MainMenu; one frame later the attempt has ended, the
        // panel is gone and networking stopped, so a second create succeeds.
        Do("create", "run 1");
        Assert.Equal("MainMenu", Scene);
        Do("run 1");
        Assert.Null(GameObject.Find("Connecting"));
        Assert.False(NetworkManager.Singleton.IsListening);
        Do("create", "run 1");
        Assert.Equal("SampleScene", Scene);
    }

    [Fact]
    public void ExitQuitsFromTheMainMenuAndFromTheGame()
    {
        Boot();
        int quits = 0;
        // Counts quit events so each exit command is seen to raise exactly one.
        Application.quitting += () => quits++;
        Do("exit");
        Assert.Equal(1, quits);
        Do("create", "run 2", "exit");
        Assert.Equal(2, quits);
    }

    [Fact]
    public void EscapeMenuShowsChecksAndDisconnects()
    {
        Host();
        Do("press escape");
        Assert.NotNull(GameObject.Find("Menu"));
        Do("press escape");
        Assert.Null(GameObject.Find("Menu"));
        Do("check");
        Assert.Contains("Check", Log);
        Do("disconnect", "run 2");
        Assert.Equal("MainMenu", Scene);
        Assert.False(NetworkManager.Singleton.IsListening);
        // Reads the private callback field and fails if any handler's target is null or a
        // destroyed Unity object left behind by disconnecting.
        var handlers = (System.Delegate)typeof(NetworkManager).GetField("OnClientDisconnectCallback", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NetworkManager.Singleton);
        Assert.All(handlers.GetInvocationList(), handler => Assert.True((Object)handler.Target != null));
    }
}
