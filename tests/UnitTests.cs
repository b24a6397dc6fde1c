/*
 * Runs the strategy game's behaviours through a scripted host and checks their results: unit
 * pathing and its path cache, spawning, shooting, projectiles, death and building fire, flag
 * capture, boat boarding, and game over. Each test first calls Play, which fixes the prefs, seeds
 * the random generator and loads the baked map, then reads the PC and AI sides into the shared
 * static fields. Tests then spawn objects through the global spawner and move time with Frame, Run
 * or Until before asserting. Because pc and ai are static, each test depends on Play having run
 * before any helper that uses them.
 */
using System;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static SceneBuilder;

public class UnitTests : GameTest
{
    static ResourceControllerScriptableObject RC => ResourceController;
    static StratPlayer pc, ai;

    // Baked map, PC and AI sides; starting units stand clear of the tests' spots.
    static void Play(bool online = false, bool vr = false)
    {
        PlayerPrefs.SetInt("pcPlayerEnabled", 1); PlayerPrefs.SetInt("aiPlayerEnabled", 1);
        PlayerPrefs.SetInt("vrPlayerEnabled", vr ? 1 : 0); PlayerPrefs.SetInt("playingOnline", online ? 1 : 0);
        // A fixed seed keeps every random choice in the scene the same on each run, so positions
        // and health values can be asserted exactly.
        UnityEngine.Random.InitState(1);
        Host.LoadScene(BakedMap);
        Host.Run(0.5f);
        pc = Side(StratPlayer.TeamType.PC);
        ai = Side(StratPlayer.TeamType.AI);
        Hold(ai);
    }

    static StratPlayer Side(StratPlayer.TeamType t) => RC.stratPlayerList.players.Single(p => p.teamType == t);
    static T Spawn<T>(Transform prefab, float x, float z, StratPlayer side) => RC.globalUnitSpawner.SpawnUnit(prefab, new Vector3(x, 1, z), side).GetComponent<T>();
    static Health Unit(float x, float z, StratPlayer side) => Spawn<Health>(UnitPrefab, x, z, side);
    static UnitTransportInteraction Troop(float x, float z, StratPlayer side) => Spawn<UnitTransportInteraction>(UnitPrefab, x, z, side);
    static Transport Boat(float x, float z, StratPlayer side) => Spawn<Transport>(BoatPrefab, x, z, side);
    static Health Building(string name, float x, float z) => Spawn<Health>(Buildings.Single(b => b.prefab.name == name).prefab, x, z, pc);
    static void Frame() => Host.Frame(0.05f);
    /// <summary>
    /// Boarding is detected only by the passenger's game object being inactive, so anything else
    /// that deactivates a unit would also read as aboard.
    /// </summary>
    static bool Aboard(Component u) => !u.gameObject.activeSelf;
    /// <summary>
    /// Iterates over a copy because a unit whose health runs out leaves side.units at once, as the
    /// death test asserts, which would change the list mid-loop.
    /// </summary>
    static void Kill(StratPlayer side) { foreach (var u in side.units.ToArray()) u.GetComponent<Health>().AddHealth(-1000); }
    static float D(Component a, Component b) => Vector3.Distance(a.transform.position, b.transform.position);
    static void Near(Vector3 e, Vector3 a, float d = 0.16f) => Assert.True(Vector3.Distance(e, a) < d, e + " " + a);

    static bool Until(Func<bool> done, float seconds, bool realTime = false)
    {
        Host.RealTime = realTime;
        // Checks the condition before each 0.05 s frame, so 5 seconds allows at most 100 frames.
        // The final done() re-check counts a condition met on the last frame, and RealTime is
        // reset so that later Run calls use scripted time again.
        for (float t = 0; t < seconds && !done(); t += 0.05f) Frame();
        Host.RealTime = false;
        return done();
    }

    [Fact]
    public void UnitWalksToItsTargetAndTheSamePathComesFromTheCache()
    {
        Play();
        var u = Unit(50, 50, pc).GetComponent<UnitController>();
        var v = Unit(50, 50, pc).GetComponent<UnitController>();
        Frame();
        var m = new Vector3(56, 1, 50);
        // Both orders aim at the same point and differ only in their last argument, yet only one
        // cache entry is expected. The second path ends one unit forward of m, within 0.01.
        u.Target(m, 0, false, 0, 0);
        v.Target(m, 0, false, 0, 1);
        Assert.Single(RC.navMeshPaths);
        Near(m + Vector3.forward, v.GetComponent<NavMeshAgentCustom>().path.corners.Last(), 0.01f);
        Host.Run(1.5f);
        Assert.True(u.HasTarget);
        Host.Run(1);
        Near(m, u.transform.position);
        Assert.False(u.HasTarget);
        // A path with no corners must be accepted without an OutOfRange error being logged on the
        // next frame.
        u.GetComponent<NavMeshAgentCustom>().SetPath(new NavMeshPathCustom(), "No corners");
        Frame();
        Assert.False(Logged("OutOfRange"));
    }

    [Fact]
    public void SpawnerNudgesItsIdleUnitsOneStepForward()
    {
        Play();
        RC.gameSettings.cheatCodeFasterSpawning = true;
        var hut = Building("Hut", 20, 20).GetComponent<UnitSpawner>().Set("maxUnitsToSpawn", 2);
        Func<UnitController[]> near = () => Object.FindObjectsOfType<UnitController>().Where(c => D(c, hut) < 5).ToArray();
        // With faster spawning and a cap of 2, 11 seconds yields exactly one unit within 5 units
        // of the hut.
        Host.Run(11, 0.1f);
        var first = near().Single();
        var p = first.transform.position;
        Host.Run(2);
        // After 2 more seconds, the idle first unit has moved exactly one unit forward while the
        // second spawn appears.
        Near(p + Vector3.forward, first.transform.position);
        Assert.Equal(2, near().Length);
    }

    [Fact]
    public void UnitsAndBuiltTurretsShootTheNearestEnemyInRangeEachReload()
    {
        Play();
        Unit(-50, 50, pc);
        Health b = Unit(-46, 50, ai), c = Unit(-46, 51, ai), far = Unit(-50, 58, ai);
        Health turret = Building("Turret", -70, -70), e = Unit(-63, -70, ai);
        // The PC unit is 4 units from b and about 4.1 from c. The first volley must leave b at 80,
        // c at 90 and far, 8 units away, untouched.
        Assert.True(Until(() => b.health < 100, 5, true));
        Assert.Equal(new[] { 80f, 90f, 100f }, new[] { b.health, c.health, far.health });
        var hits = Object.FindObjectsOfType<AudioSource>().Where(p => p.played.Any(s => s.name == "Hit")).ToArray();
        Assert.NotEmpty(hits);
        float t = Time.time;
        Assert.True(Until(() => b.health < 80, 3, true));
        // The next hit on b must land about 2 seconds after the first, which is the reload time
        // the test expects.
        Assert.InRange(Time.time - t, 1.9f, 2.1f);
        // By then every audio source that played "Hit" has been destroyed, and Unity's overloaded
        // == makes a destroyed component compare equal to null.
        Assert.All(hits, p => Assert.True(p == null));
        // An unfinished turret never fires at e, which is 7 units away. After 8 more seconds it
        // must hit e within 5 seconds.
        Assert.True(e.health == 100 && turret.underConstruction);
        Host.Run(8, 0.1f);
        Assert.True(Until(() => e.health < 100, 5, true));
    }

    [Fact]
    public void ProjectilePassesItsOwnSideAndItsBlastHarmsOnlyNearEnemies()
    {
        Play();
        var hs = new[] { Unit(-40, 30, pc), Unit(-37, 30, ai), Unit(-36, 30, pc), Unit(-37, 31, ai), Unit(-37, 32, ai) };
        foreach (var at in Object.FindObjectsOfType<Attack>()) at.enabled = false;
        var p = Object.Instantiate(ProjectilePrefab, new Vector3(-43, 1, 30), Quaternion.identity).GetComponent<Projectile>();
        p.SetTeam(pc);
        p.damage = 30;
        p.SetTarget(new Vector3(-37, 1, 30));
        Host.Run(1);
        Assert.Equal(new[] { 100f, 40f, 100f, 70f, 100f }, hs.Select(h => h.health));
    }

    [Fact]
    public void DeadObjectsLeaveTheirSideAndDamagedBuildingsBurn()
    {
        Play();
        Health unit = Unit(-80, 0, ai), wall = Building("Wall", -80, 20);
        var fire = wall.transform.Find("Fire").gameObject;
        Host.Run(1.5f);
        // During the first 1.5 s the wall is still under construction, below 150 health, counted
        // on the PC side, and not burning.
        Assert.True(ai.units.Contains(unit.transform) && pc.buildings.Contains(wall.transform) && wall.health < 150 && !fire.activeSelf);
        var sideless = new GameObject("Sideless").AddComponent<Team>();
        RC.AddUnit(sideless, sideless.transform); // no side counts it, and no label changes
        Host.Run(10, 0.1f);
        Assert.False(wall.underConstruction);
        // Healing the wall to exactly 150 keeps the fire off, and a single point of damage lights
        // it within 1.1 s.
        wall.AddHealth(150 - wall.health);
        Host.Run(1.1f);
        Assert.False(fire.activeSelf);
        wall.AddHealth(-1);
        Host.Run(1.1f);
        Assert.True(fire.activeSelf);
        unit.AddHealth(-100);
        wall.AddHealth(-200);
        // Leaving the side lists happens in the same call as the fatal damage, while the objects
        // themselves are destroyed only after the next frame.
        Assert.False(ai.units.Contains(unit.transform) || pc.buildings.Contains(wall.transform));
        Frame();
        Assert.True(unit == null && wall == null);
    }

    [Fact]
    public void UnitsNearAFlagCaptureItAndFartherOnesDoNothing()
    {
        Play();
        var flag = NetworkSync.Create(FlagPrefab, new Vector3(-60, 1, -40), Quaternion.identity).GetComponent<FlagController>();
        RC.AddFlag(flag);
        var look = flag.GetComponent<MeshRenderer>().material;
        var farther = Unit(-60, -37.4f, pc);
        Host.Run(6, 0.1f);
        // A unit 2.6 units from the flag captures nothing in 6 seconds, while one 2 units away
        // fills captured to capturedMax.
        Assert.True(flag.captured == 0 && flag.team.teamID == null);
        var owner = Unit(-60, -38, pc);
        Assert.True(Until(() => flag.captured == flag.capturedMax, 8));
        Assert.True(flag.team.teamID == pc && look.color == pc.color && flag.GetComponent<AIFortificationBuilder>().createStep == 0);
        owner.AddHealth(-100);
        farther.AddHealth(-100);
        Unit(-58, -40, ai);
        float low = 100;
        // Records the lowest captured value while the PC still owns the flag. The assert then
        // expects that value to be 10 before the AI takes the flag and its colour.
        Assert.True(Until(() => { if (flag.team.teamID == pc) low = Mathf.Min(low, flag.captured); return flag.team.teamID == ai; }, 8));
        Assert.True(low == 10 && look.color == ai.color);
    }

    [Fact]
    public void AIBoatSailsWhenItsLastPassengerBoardsAndDropsThemWhenStuck()
    {
        Play();
        Transport boat = Boat(106, -50, ai), stuck = Boat(106, -80, ai);
        stuck.GetComponent<NavMeshAgent>().speed = 0;
        UnitTransportInteraction a = Troop(98, -50, ai), b = Troop(97, -52, ai), c = Troop(100, -80, ai);
        var goal = new Vector3(90, 1, -30);
        Frame();
        a.TargetEnterVehicle(boat, goal);
        b.TargetEnterVehicle(boat, goal);
        c.TargetEnterVehicle(stuck, goal);
        var sailor = boat.GetComponent<UnitController>();
        // Until both passengers are aboard, the boat has no target and does not sail.
        Assert.True(Until(() => Aboard(a) || Aboard(b), 5) && !sailor.HasTarget);
        Assert.True(Until(() => Aboard(a) && Aboard(b), 2) && sailor.HasTarget);
        var dock = boat.GetComponent<NavMeshAgentCustom>().path.corners.Last();
        // The boat's path ends on water, and its passengers are set down at the nearest land point
        // to where it stops.
        Assert.True(MapUtils.WaterAtPoint(dock));
        // Passengers leave and keep their own goal.
        Assert.True(Until(() => !Aboard(a), 25) && !Aboard(b) && boat.passengers.Count == 0);
        Near(dock, boat.transform.position);
        Near(MapUtils.NearestLandPoint(boat.transform.position), a.transform.position, 1);
        Assert.Equal(goal, a.GetComponent<NavMeshAgentCustom>().path.corners.Last());
        // With speed 0 the stuck boat never leaves z = -80, yet it still holds a target and
        // unloads c within 11 seconds.
        Assert.True(Until(() => !Aboard(c), 11) && stuck.passengers.Count == 0 && stuck.transform.position.z == -80
            && stuck.GetComponent<UnitController>().HasTarget);
    }

    [Fact]
    public void UnitsBoardAFriendlyBoatWithRoomAndLandWhereItSails()
    {
        Play();
        Transport boat = Boat(106, -20, pc), other = Boat(106, -10, ai);
        boat.capacity = 1;
        UnitTransportInteraction a = Troop(98, -20, pc), b = Troop(94, -20, pc), big = Spawn<UnitTransportInteraction>(BoatPrefab, 106, -30, pc);
        Frame();
        big.TargetEnterVehicle(boat);
        Assert.Empty(boat.reservedPassengers);
        // A boat ordered into another boat gets no reservation, and a "Too large" label appears
        // instead.
        Assert.Contains(Object.FindObjectsOfType<TextMesh>(), t => t.text == "Too large");
        b.TargetEnterVehicle(boat);
        b.TargetEnterVehicle(other);
        // Ordering b to the AI's boat after the friendly one leaves no reservation on either boat.
        Assert.Empty(boat.reservedPassengers.Concat(other.reservedPassengers));
        b.TargetEnterVehicle(boat);
        // A null vehicle cancels b's pending reservation.
        b.TargetEnterVehicle(null);
        a.TargetEnterVehicle(boat);
        b.TargetEnterVehicle(boat);
        // With capacity 1, a's reservation fills the boat, so b's order reserves nothing.
        Assert.True(boat.reservedPassengers.Single() == a.transform && a.GetComponent<UnitController>().HasTarget);
        // a's second order to the boat gives up its spot, so b gets it and finds the boat full.
        a.TargetEnterVehicle(boat);
        b.TargetEnterVehicle(boat);
        Assert.True(Until(() => Aboard(a), 5));
        Assert.True(D(a, boat) < 2 && boat.passengers.Single() == a.transform);
        Host.Run(2);
        // b stays on land beside the full boat.
        Assert.True(!Aboard(b) && D(b, boat) < 2);
        boat.GetComponent<UnitController>().Target(new Vector3(106, 1, -14), 0, false, 0, 0);
        // Moving the boat to a new point makes it unload a within 3 seconds near the land.
        Assert.True(Until(() => !Aboard(a), 3));
        Near(MapUtils.NearestLandPoint(boat.transform.position), a.transform.position, 1);
    }

    [Fact]
    public void LastSideWithUnitsWinsOnEveryScreenOnceAndMenuButtonLeaves()
    {
        Play(vr: true);
        var screens = new[] { RC.gameOverScreenPC, RC.gameOverScreenVR };
        var tutorial = new GameObject("Tutorial");
        Object.FindObjectOfType<GameOverChecker>().tutorial = tutorial;
        // With the VR side enabled, no game over screen is shown within the first 31 seconds.
        Host.Run(31, 0.25f);
        Assert.False(screens[0].activeSelf);
        Kill(ai);
        Kill(Side(StratPlayer.TeamType.VR));
        Host.Run(5, 0.25f);
        // While the tutorial object is active, the game over screens stay hidden even after the AI
        // and VR sides are wiped out.
        Assert.DoesNotContain(screens, s => s.activeSelf);
        tutorial.SetActive(false);
        Host.Run(5, 0.25f);
        Assert.All(screens, s => Assert.True(s.activeSelf && s.GetComponentInChildren<Text>().text == "PC Player is victorious!!!"));
        screens[1].SetActive(false);
        Host.Run(10, 0.25f);
        // A screen that was hidden after being shown is not shown again, so the result appears
        // only once.
        Assert.False(screens[1].activeSelf);
        GameObject.Find("MainMenuPC").GetComponent<Button>().onClick.Invoke();
        Frame();
        // The PC menu button returns to the main menu and disconnects from Photon.
        Assert.True(Host.ActiveSceneName == MainMenu && !PhotonNetwork.IsConnected);
    }

    [Fact]
    public void OnlineBoardingAndGameOverGoThroughRPCs()
    {
        Play(online: true);
        var boat = Boat(106, -50, pc);
        var u = Troop(96, -50, pc);
        Frame();
        u.TargetEnterVehicle(boat);
        Assert.True(boat.reservedPassengers.Single() == u.transform);
        // An RPC carrying an unknown view ID logs an error instead of boarding.
        u.TargetEnterVehicleRPC(99999);
        Assert.True(Logged("Couldn't find vehicle with photonID: 99999"));
        u.TargetEnterVehicle(null);
        Assert.Empty(boat.reservedPassengers);
        Host.Run(31, 0.25f);
        Kill(ai);
        Host.Run(5, 0.25f);
        Assert.True(Logged("GameOverRPC"));
        // Online, the victory message names the winner as "Player 1" rather than the PC label.
        Assert.Equal("Player 1 is victorious!!!", RC.gameOverScreenPC.GetComponentInChildren<Text>().text);
    }
}
