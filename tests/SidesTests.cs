/*
 * Drives whole scenes through Host and checks how StratPlayerList turns the PC, VR, AI and online
 * toggles into sides. It also checks how it names and colours each side and hands it to the
 * placers, selectors and camera rigs, and how each side later gets a spawn point, ten units, coins
 * and a population label. Play is the shared entry point: it writes the toggles, loads a scene,
 * advances one frame and returns the list. The prefs must be written before LoadScene, because the
 * sides are built from them when the scene starts.
 */
using System.IO;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SidesTests : GameTest
{
    /// <summary>
    /// Shorthand for the procedural tile map scene, the one most tests load.
    /// </summary>
    const string Tiles = SceneBuilder.ProceduralMap;

    /// <summary>
    /// Each flag is stored as 0 or 1, and online defaults to false. The single 0.05 s frame lets
    /// the scene's startup run before the list is read, so later asserts see sides already built.
    /// </summary>
    static StratPlayerList Play(string scene, bool pc, bool vr, bool ai, bool online = false)
    {
        PlayerPrefs.SetInt("pcPlayerEnabled", pc ? 1 : 0);
        PlayerPrefs.SetInt("vrPlayerEnabled", vr ? 1 : 0);
        PlayerPrefs.SetInt("aiPlayerEnabled", ai ? 1 : 0);
        PlayerPrefs.SetInt("playingOnline", online ? 1 : 0);
        Host.LoadScene(scene);
        Host.Frame(0.05f);
        return Object.FindObjectOfType<StratPlayerList>();
    }

    /// <summary>
    /// GameObject.Find returns null when no object has the name, so a missing name fails here with
    /// a NullReferenceException rather than an assert.
    /// </summary>
    static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
    /// <summary>
    /// Single throws when no side, or more than one side, has the given type, so this also checks
    /// that each type is used at most once.
    /// </summary>
    static StratPlayer Side(StratPlayerList l, StratPlayer.TeamType t) { return l.players.Single(p => p.teamType == t); }
    /// <summary>
    /// Collects every unit whose Team points at the given side, which is how the tests count a
    /// side's units.
    /// </summary>
    static Team[] Units(StratPlayer p)
    {
        return Object.FindObjectsOfType<UnitController>().Select(u => u.GetComponent<Team>()).Where(t => t.teamID == p).ToArray();
    }
    /// <summary>
    /// Compares only x and z within 0.01 and ignores height, so a rig that has settled onto the
    /// ground still matches the spawn point it was moved over.
    /// </summary>
    static void FlatNear(Vector3 e, Vector3 a) { Assert.True(Mathf.Abs(e.x - a.x) < 0.01f && Mathf.Abs(e.z - a.z) < 0.01f, e + " != " + a); }

    [Fact]
    public void LookShowsEachSideOfTheStartedGame()
    {
        // Walks the real menu through Program.Run's script commands. Waiting 7 seconds gets past
        // the spawn delay, which is why every side reports 10 units by the time look runs.
        Host.LoadScene(SceneBuilder.MainMenu);
        Host.Frame(0.05f);
        var output = new StringWriter();
        Program.Run(new StringReader("press Offline\npress PCPlayerToggle\npress VRPlayerToggle\npress AIPlayerToggle\n"
            + "press ProceduralMap\npress Start\nwait 7\nlook\n"), output);
        string look = output.ToString();
        Assert.Contains("PC Player: coins 250, units 10, buildings 0", look);
        Assert.Contains("VR Player: coins 250, units 10, buildings 0", look);
        Assert.Contains("AI Player: coins", look);
        Assert.Contains("PCPopulation: 10 / 50", look);
    }

    [Fact]
    public void OfflineSidesFromTogglesAreNamedColouredAndHandedOut()
    {
        // With all three toggles on, sides are listed PC, VR, AI and take blue, red and yellow in
        // that order.
        var list = Play(Tiles, true, true, true);
        Assert.Equal(new[] { "PC Player", "VR Player", "AI Player" }, list.players.Select(p => p.Name));
        Assert.Equal(new[] { Color.blue, Color.red, Color.yellow }, list.players.Select(p => p.color));
        StratPlayer pc = list.players[0], vr = list.players[1], ai = list.players[2];
        Assert.Same(pc, Find<PCBuildingPlacer>("PCBuildingPlacer").team);
        Assert.Same(pc, Find<PCUnitSelector>("PCUnitSelector").stratPlayer);
        Assert.Same(vr, Find<VRBuildingPlacer>("VRBuildingPlacer").team);
        Assert.Same(vr, Find<VRUnitSelector>("VRUnitSelector").stratPlayer);
        Assert.Equal("PCCameraRig", pc.cameraRig.name);
        Assert.Equal("VRCameraRig", vr.cameraRig.name);
        // Only the AI side lacks a camera rig, and only its aiBrain is enabled.
        Assert.Null(ai.cameraRig);
        Assert.True(ai.aiBrain.enabled && !pc.aiBrain.enabled && !vr.aiBrain.enabled);
        // The single avatar label belongs to the VR side: its labelPC text shows the VR name, and
        // its Team and material colour are the VR side's.
        var avatar = Object.FindObjectOfType<PlayerNameLabel>();
        Assert.Equal("VR Player", avatar.transform.Find("labelPC").GetComponent<TextMesh>().text);
        Assert.Same(vr, avatar.GetComponent<Team>().teamID);
        Assert.Equal(Color.red, avatar.GetComponent<MeshRenderer>().material.color);
    }

    [Fact]
    public void ColoursFollowTheSidesThatPlayAndOffTogglesAddNone()
    {
        // Colours follow position in the list rather than side type: with PC off, VR is first and
        // takes blue instead of red, and the PC placer is left with no team.
        var list = Play(Tiles, false, true, true);
        Assert.Equal(new[] { "VR Player", "AI Player" }, list.players.Select(p => p.Name));
        Assert.Equal(new[] { Color.blue, Color.red }, list.players.Select(p => p.color));
        Assert.Null(Find<PCBuildingPlacer>("PCBuildingPlacer").team);
        // A PC-only game has one side, spawns no avatar label and leaves the VR selector
        // unassigned.
        list = Play(SceneBuilder.BakedMap, true, false, false);
        Assert.Single(list.players);
        Assert.Null(Object.FindObjectOfType<PlayerNameLabel>());
        Assert.Null(Find<VRUnitSelector>("VRUnitSelector").stratPlayer);
    }

    [Fact]
    public void EachSideTakesItsOwnSpawnPointAndTenUnitsFiveSecondsLater()
    {
        var list = Play(Tiles, true, true, true);
        Host.Run(0.3f);
        Hold(Side(list, StratPlayer.TeamType.AI));
        var points = Object.FindObjectOfType<MapGeneratorTileSpawner>().spawnPoints;
        // The procedural map yields one spawn point per side; each is above zero, off water, and
        // at least 40 units from every other.
        Assert.Equal(3, points.Count);
        foreach (var p in points)
        {
            Assert.True(p.y > 0 && !MapUtils.WaterAtPoint(p), "spawn point " + p);
            Assert.All(points.Where(q => q != p), q => Assert.True(Vector3.Distance(p, q) >= 40));
        }
        var spawns = Object.FindObjectsOfType<SpawnTeam>();
        // Each side owns exactly one SpawnTeam. Both sequences are ordered by name because
        // FindObjectsOfType returns objects in no fixed order.
        Assert.Equal(list.players.OrderBy(p => p.Name), spawns.Select(s => s.team.teamID).OrderBy(p => p.Name));
        // Sides with a camera rig have it moved over their own spawn point; the AI side is skipped
        // since it has no rig.
        foreach (var s in spawns.Where(s => s.team.teamID.cameraRig != null)) FlatNear(s.transform.position, s.team.teamID.cameraRig.position);
        // At 4.9 s after load no unit exists yet, and by 5.2 s every side has its ten.
        Host.Run(4.6f);
        Assert.Empty(Object.FindObjectsOfType<UnitController>());
        var vrRig = Find<Transform>("VRCameraRig").position;
        Assert.Equal(MapUtils.LandAtPosition(vrRig).y, vrRig.y, 2); // on the ground under it
        Host.Run(0.3f);
        foreach (var s in spawns)
        {
            var units = Units(s.team.teamID);
            Assert.Equal(10, units.Length);
            Assert.True(s.team.teamID.spawned);
            // Units sit in a 5 by 2 grid spaced 0.4 from the spawn point; for example i = 4, j = 1
            // expects an offset of (1.6, 0, 0.4).
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 2; j++)
                    Assert.Contains(units, u => Vector3.Distance(u.transform.position, s.transform.position + new Vector3(i * 0.4f, 0, j * 0.4f)) < 0.01f);
            // Units are tinted with their side's colour.
            Assert.Equal(s.team.teamID.color, units[0].GetComponent<MeshRenderer>().material.color);
        }
    }

    [Fact]
    public void ASideSpawnsOnceAndNeedsAFreeSpawnPoint()
    {
        var list = Play(SceneBuilder.BakedMap, true, false, false);
        Host.Run(5.5f);
        var pc = list.players[0];
        Assert.Equal(10, Units(pc).Length);
        // Adding a free spawn point and starting again moves the rig there, yet the count stays at
        // 10 after another 5.5 s, so a side spawns its units only once. A third start finds no
        // free point and only logs.
        var extra = Object.Instantiate(SceneBuilder.SpawnPointPrefab, new Vector3(30, 1, 30), Quaternion.identity);
        pc.GetComponent<SpawnPlayersStartingUnits>().StartSpawn();
        FlatNear(extra.position, pc.cameraRig.position);
        Host.Run(5.5f);
        Assert.Equal(10, Units(pc).Length);
        pc.GetComponent<SpawnPlayersStartingUnits>().StartSpawn();
        Assert.True(Logged("No free spawn point for StratPlayer(Clone)"));
    }

    [Fact]
    public void CoinsStartAt250AndLabelsShowCoinsAndPopulation()
    {
        var list = Play(SceneBuilder.BakedMap, true, true, true);
        StratPlayer pc = Side(list, StratPlayer.TeamType.PC), ai = Side(list, StratPlayer.TeamType.AI);
        var coins = Find<Text>("PCCoins");
        var population = Find<Text>("PCPopulation");
        // Coins start at 250 and show on both the PC Text and the VR TextMesh.
        Assert.Equal((250, "250", "250"), (pc.coins, coins.text, Find<TextMesh>("VRCoins").text));
        Assert.Equal("0 / 50", population.text);
        Host.Run(5.3f);
        // Population stays "0 / 50" through 5.3 s and reaches 10 by 6.5 s, once the units exist.
        Assert.Equal("0 / 50", population.text);
        Host.Run(1.2f);
        Assert.Equal("10 / 50", population.text);
        var rc = SceneBuilder.ResourceController;
        // AddCoins credits the side that owns the unit: 250 + 50 gives 300. The label also follows
        // a direct change to coins: 300 − 120 gives 180. Coins added to an AI unit leave the PC
        // label alone.
        rc.AddCoins(Units(pc)[0], 50);
        Assert.Equal("300", coins.text);
        pc.coins -= 120;
        Assert.Equal("180", coins.text);
        rc.AddCoins(Units(ai)[0], 5);
        Assert.Equal("180", coins.text);
        // CanAfford is inclusive, so a cost equal to the balance passes and one coin more fails.
        Assert.True(rc.CanAfford(180, pc));
        Assert.False(rc.CanAfford(181, pc));
        // A unit killed by a large negative heal drops the population to 9.
        Units(pc)[0].GetComponent<Health>().AddHealth(-1000);
        Assert.Equal("9 / 50", population.text);
    }

    [Fact]
    public void BakedMapPutsItsSidesOnTheGround()
    {
        var list = Play(SceneBuilder.BakedMap, true, true, true);
        Host.Run(0.3f);
        var spawns = Object.FindObjectsOfType<SpawnTeam>();
        Assert.Equal(3, spawns.Length);
        foreach (var s in spawns)
        {
            // On the baked map every spawn point sits at y = 1 and at least 40 units from the
            // others, and the VR spawn is under the VR rig.
            Assert.Equal(1f, s.transform.position.y, 3);
            Assert.All(spawns.Where(o => o != s), o => Assert.True(Vector3.Distance(o.transform.position, s.transform.position) >= 40));
        }
        FlatNear(spawns.Single(s => s.team.teamID.teamType == StratPlayer.TeamType.VR).transform.position, Find<Transform>("VRCameraRig").position);
        Host.Run(5.3f);
        Assert.All(list.players, p => Assert.Equal(10, Units(p).Length));
    }

    [Fact]
    public void OnlineSidesComeFromThePhotonPlayerList()
    {
        // Online, the PC and VR sides take the Photon nickname while the AI keeps its own name.
        // Object names are listed VR, PC, AI, and colours come from green, magenta and cyan
        // instead of the offline set.
        PhotonNetwork.NickName = "Ann";
        var list = Play(Tiles, true, true, true, true);
        Assert.Equal(new[] { "Ann", "Ann", "AI Player" }, list.players.Select(p => p.Name));
        Assert.Equal(new[] { "StratPlayer1 VR", "StratPlayer1 PC", "StratPlayer1 AI" }, list.players.Select(p => p.name));
        Assert.Equal(new[] { Color.green, Color.magenta, Color.cyan }, list.players.Select(p => p.color));
        // Each side logs its colour together with its PhotonView ID.
        Assert.All(list.players, p => Assert.True(Logged("Set color for StratPlayer with photon view ID " + p.photonView.ViewID)));
        Assert.Equal("Ann", Object.FindObjectOfType<PlayerNameLabel>().transform.Find("labelVR").GetComponent<TextMesh>().text);
        Host.Run(5.5f);
        Assert.All(list.players, p => Assert.Equal(10, Units(p).Length));
        var pc = Side(list, StratPlayer.TeamType.PC);
        // Online, an assigned coin value reads back unchanged and the PC label follows it.
        pc.coins = 70;
        Assert.Equal(70, pc.coins);
        Assert.Equal("70", Find<Text>("PCCoins").text);
    }

    [Fact]
    public void LocalPlayerOfTypeAndColoursPastThePalette()
    {
        var list = Play(SceneBuilder.BakedMap, true, true, true);
        // GetLocalPlayerOfType finds the PC and VR sides but returns null for the AI type.
        Assert.Same(list.players[0], list.GetLocalPlayerOfType(StratPlayer.TeamType.PC));
        Assert.Same(list.players[1], list.GetLocalPlayerOfType(StratPlayer.TeamType.VR));
        Assert.Null(list.GetLocalPlayerOfType(StratPlayer.TeamType.AI));
        // Every call advances a shared palette position. The three sides already used blue, red
        // and yellow, so five more calls give green, magenta, cyan, gray, and then an opaque
        // colour outside that list.
        var next = Enumerable.Range(0, 5).Select(i => list.GetPlayerColor(0, StratPlayer.TeamType.PC)).ToArray();
        Assert.Equal(new[] { Color.green, Color.magenta, Color.cyan, Color.gray }, next.Take(4));
        Assert.Equal(1f, next[4].a);
        Assert.DoesNotContain(next[4], new[] { Color.blue, Color.red, Color.yellow, Color.green, Color.magenta, Color.cyan, Color.gray });
        // With playingOnline on, id 2 for VR gives gray. A negative id is not rejected; the method
        // only logs the ID it computes.
        PlayerPrefs.SetInt("playingOnline", 1);
        Assert.Equal(Color.gray, list.GetPlayerColor(2, StratPlayer.TeamType.VR));
        Assert.Equal(1f, list.GetPlayerColor(2, StratPlayer.TeamType.PC).a);
        list.GetPlayerColor(-1, StratPlayer.TeamType.VR);
        Assert.True(Logged("ID =  -3"));
    }

    [Fact]
    public void ResourceControllerCountsSidesEnemiesAndTeamMaterials()
    {
        var list = Play(SceneBuilder.BakedMap, true, true, true);
        var rc = SceneBuilder.ResourceController;
        // SpawnedAllPlayers is false before the spawn delay and true after it. Each side then sees
        // 20 enemies, which is the other two sides' 10 units each.
        Assert.False(rc.SpawnedAllPlayers());
        Host.Run(6.5f);
        Assert.True(rc.SpawnedAllPlayers());
        Assert.All(list.players, p => Assert.Equal(20, rc.GetEnemyCount(Units(p)[0])));
        // Team materials are indexed the way the offline colours are: 0 is blue and 1 is red.
        Assert.Equal(Color.blue, rc.GetTeamMaterial(0).color);
        Assert.Equal(Color.red, rc.GetTeamMaterial(1).color);
    }
}
