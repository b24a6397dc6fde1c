/*
 * Presses main-menu buttons by name and reads labels to check the menu flow. Offline shows the
 * players canvas and writes playingOnline 0, and the PC toggle flips both its label and its pref.
 * A map button stores chosenScene, Start loads that scene, and Online tries the lobby. Press runs
 * one frame after each click so the menu has updated before the next assert.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : GameTest
{
    static void Press(string name)
    {
        // Single throws if no button, or more than one, carries the name.
        Object.FindObjectsOfType<Button>().Single(b => b.name == name).onClick.Invoke();
        Host.Frame(0.05f);
    }

    static string Label(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

    [Fact]
    public void OfflineTogglesMapAndStart()
    {
        Host.LoadScene(SceneBuilder.MainMenu);
        Host.Frame(0.05f);
        Press("Offline");
        Assert.True(GameObject.Find("PlayersCanvas") != null);
        Assert.Null(GameObject.Find("OnlineOfflineCanvas"));
        Assert.Equal(0, PlayerPrefs.GetInt("playingOnline", -1));
        Assert.Equal("PC Player: OFF", Label("PCPlayerToggleLabel"));
        Press("PCPlayerToggle");
        Assert.Equal("PC Player: ON", Label("PCPlayerToggleLabel"));
        Assert.Equal(1, PlayerPrefs.GetInt("pcPlayerEnabled"));
        Press("PCPlayerToggle");
        Assert.Equal("PC Player: OFF", Label("PCPlayerToggleLabel"));
        Press("BakedMap");
        Assert.Equal(SceneBuilder.BakedMap, PlayerPrefs.GetString("chosenScene"));
        Press("Back");
        Assert.True(GameObject.Find("OnlineOfflineCanvas") != null);
        Press("Offline");
        // A builder registered for BakedMap creates an object named Loaded, so finding it proves
        // Start loaded the chosen map.
        Host.RegisterScene(SceneBuilder.BakedMap, () => new GameObject("Loaded"));
        Press("Start");
        Assert.Equal(SceneBuilder.BakedMap, Host.ActiveSceneName);
        Assert.True(GameObject.Find("Loaded") != null);
    }

    [Fact]
    public void OnlineAsksForTheLobbyScene()
    {
        Host.LoadScene(SceneBuilder.MainMenu);
        Host.Frame(0.05f);
        Press("Online");
        Assert.Equal(1, PlayerPrefs.GetInt("playingOnline"));
        // No LobbyScene can be loaded here, so the message is logged and the menu stays the active
        // scene.
        Assert.True(Logged("Scene 'LobbyScene' couldn't be loaded"));
        Assert.Equal(SceneBuilder.MainMenu, Host.ActiveSceneName);
    }
}
