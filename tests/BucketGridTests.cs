/*
 * Checks the grids that index units, fog pieces and navmesh tiles by position, along with the
 * worker threads in GlobalUnitController that serve units. Play starts an offline game with a PC
 * side and an AI side, seeds Unity's random generator with 3 so each run starts alike, and keeps
 * both sides in fields. The grids pick up changes only when they are flushed between worker
 * batches. For that reason Until waits on wall-clock time, and tests poll a grid until a spawned
 * object shows up before asserting on it. Field reads private controller state by reflection to
 * inspect its unit lists and threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class BucketGridTests : GameTest
{
    /// <summary>
    /// Set by Play and used by every test. Both are null until Play has run.
    /// </summary>
    StratPlayer pc, ai;

    static BucketGrid Grid(string name) { return GameObject.Find(name).GetComponent<BucketGrid>(); }

    // A game scene with a PC and an AI side, as the menu starts it.
    void Play(string scene)
    {
        PlayerPrefs.SetInt("pcPlayerEnabled", 1);
        PlayerPrefs.SetInt("aiPlayerEnabled", 1);
        PlayerPrefs.SetInt("playingOnline", 0);
        Random.InitState(3);
        Host.LoadScene(scene);
        Host.Frame(0.05f);
        var players = Object.FindObjectOfType<StratPlayerList>().players;
        // Single requires exactly one PC player and one AI player in the list.
        pc = players.Single(p => p.teamType == StratPlayer.TeamType.PC);
        ai = players.Single(p => p.teamType == StratPlayer.TeamType.AI);
        Hold(ai);
    }

    static Transform Spawn(Transform prefab, StratPlayer side, float x, float z, float y = 1)
    {
        return Object.FindObjectOfType<GlobalUnitSpawner>().SpawnUnit(prefab, new Vector3(x, y, z), side).transform;
    }

    /// <summary>
    /// Grid queries return ThreadableTransform, so tests compare results with this component rather
    /// than the Transform.
    /// </summary>
    static ThreadableTransform T(Transform t) { return t.GetComponent<ThreadableTransform>(); }

    // The grids are flushed between the worker threads' batches, which take real time.
    static void Until(Func<bool> done)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Each round advances one 0.05 s frame and sleeps 20 ms so the workers can finish a batch.
        // After 10 s of real time the final assert fails the test.
        while (!done() && clock.ElapsedMilliseconds < 10000) { Host.Frame(0.05f); Thread.Sleep(20); }
        Assert.True(done());
    }

    static IEnumerable<ThreadableTransform> Fog()
    {
        // Fog pieces are the transforms registered with FogBucketGrid, so counting them tells how
        // many remain uncleared.
        return Object.FindObjectsOfType<ThreadableTransform>().Where(t => t.bucketGridName == "FogBucketGrid");
    }

    static int FogNear(IEnumerable<Transform> units)
    {
        // Counts fog pieces within 20 of any of the given units.
        return Fog().Count(f => units.Any(u => Vector3.Distance(f.transform.position, u.position) < 20));
    }

    static T Field<T>(object o, string name)
    {
        // Reads only non-public instance fields. If the field is not found, GetField returns null
        // and the GetValue call throws.
        return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }

    [Fact]
    public void FiltersFindTheNearestPassingObjectWithinTheRadius()
    {
        Play(SceneBuilder.BakedMap);
        var grid = Grid("UnitBucketGrid");
        // Seen from p, the foe is 1 east, the wall 1.5 north and the own unit 2 east. A radius of
        // 0.9 finds nothing and the unfiltered nearest is the foe. With team pc the wall at 1.5
        // beats the own unit at 2. mustBeFalse picks the wall, while falseOrTrue ignores kind and
        // picks the foe.
        var p = new Vector3(-140, 1, -140);
        var foe = T(Spawn(SceneBuilder.UnitPrefab, ai, -139, -140));
        var wall = T(Spawn(SceneBuilder.Buildings[1].prefab, pc, -140, -138.5f));
        var own = T(Spawn(SceneBuilder.UnitPrefab, pc, -138, -140));
        Until(() => grid.getNearestObject(p, 5) != null);
        Assert.Null(grid.getNearestObject(p, 0.9f));
        Assert.Same(foe, grid.getNearestObject(p, 5));
        Assert.Same(wall, grid.getNearestObject(p, 5, new BucketGrid.SearchFilter { mustBeOnTeam = pc }));
        Assert.Same(own, grid.getNearestFriendly(p, 5, new BucketGrid.SearchFilter { mustBeOnTeam = pc, isUnit = Logic.trilean.mustBeTrue }));
        Assert.Same(wall, grid.getNearestObject(p, 5, new BucketGrid.SearchFilter { isUnit = Logic.trilean.mustBeFalse }));
        Assert.Same(foe, grid.getNearestObject(p, 5, new BucketGrid.SearchFilter { isUnit = Logic.trilean.falseOrTrue }));
        var aiBuildings = new BucketGrid.SearchFilter { mustBeOnTeam = ai, isUnit = Logic.trilean.mustBeFalse };
        // No AI building lies within 5 of p. With no filter, the foe at distance 1 leaves radius
        // 0.9 empty but fills radius 1.1.
        Assert.True(grid.PositionEmpty(p, aiBuildings, 5));
        Assert.True(grid.PositionEmpty(p, BucketGrid.emptySearchFilter, 0.9f));
        Assert.False(grid.PositionEmpty(p, BucketGrid.emptySearchFilter, 1.1f));

        // A queued removal is skipped at once and stays out after the flush; a moved unit is found in its new bucket.
        grid.QueueRemoveBucketable(foe);
        Assert.Same(wall, grid.getNearestObject(p, 5));
        own.transform.position = new Vector3(-110, 1, -140);
        // Moving the own unit 30 east shows up only after a flush, so the test waits until the
        // grid finds it at the new spot.
        Until(() => grid.getNearestObject(own.transform.position, 1) == own);
        Host.Run(0.5f);
        Assert.Same(wall, grid.getNearestObject(p, 5));
        // Taking the foe out of the grid does not destroy its object.
        Assert.True(foe != null);
        Object.Destroy(wall.gameObject);
        Host.Frame(0.05f);
        // One frame after the wall is destroyed, nothing is left within 5: the foe was removed and
        // the own unit has moved away.
        Assert.Null(grid.getNearestObject(p, 5));
    }

    [Fact]
    public void WorkersRunEveryRegisteredUnitAndEndWithTheController()
    {
        Play(SceneBuilder.BakedMap);
        var units = new[] { Spawn(SceneBuilder.UnitPrefab, pc, -140, -140), Spawn(SceneBuilder.UnitPrefab, ai, -137, -140),
            Spawn(SceneBuilder.UnitPrefab, pc, -140, -120), Spawn(SceneBuilder.UnitPrefab, ai, -140, -117) };
        var healths = units.Select(u => u.GetComponent<Health>()).ToArray();
        // Two pairs of opposing units stand 3 apart. Waiting until all four have lost health shows
        // that workers ran every one of them.
        Until(() => healths.All(h => h.health < h.maxHealth));

        var controller = Object.FindObjectOfType<GlobalUnitController>();
        var lists = Field<List<Attack>[]>(controller, "unitsList");
        Func<int> registered = () => lists.Sum(l => l.Count);
        Assert.Equal(4, registered());
        // Units are spread over the per-thread lists so that list sizes differ by at most one.
        Assert.True(lists.Max(l => l.Count) - lists.Min(l => l.Count) <= 1);
        healths[3].AddHealth(-1000);
        Host.Frame(0.05f);
        // A unit killed with AddHealth(-1000) is gone from the lists one frame later.
        Assert.Equal(3, registered());

        var threads = Field<Thread[]>(controller, "thread");
        Assert.NotEmpty(threads);
        Assert.All(threads, t => Assert.True(t.IsAlive));
        var old = threads.ToArray();
        Host.Focus(true); // regaining focus replaces the workers, and the old ones end
        Assert.All(old, t => Assert.True(t.Join(2000)));
        // The test expects the controller to refill this same array with new, live threads.
        Assert.All(threads, t => Assert.True(t.IsAlive && !old.Contains(t)));
        Host.LoadScene(SceneBuilder.MainMenu);
        // Loading the menu must end every worker within 2 s.
        Assert.All(threads, t => Assert.True(t.Join(2000)));
    }

    [Fact]
    public void LocalHumanUnitsClearFogWithinTwentyOnePieceATickAiUnitsNone()
    {
        Play(SceneBuilder.BakedMap);
        var fogGrid = Grid("FogBucketGrid");
        Until(() => fogGrid.getNearestObject(Vector3.zero, 5) != null);
        while (Object.FindObjectOfType<UnitController>() == null) Host.Frame(0.05f);
        var units = Object.FindObjectsOfType<UnitController>();
        var mine = units.Where(u => u.GetComponent<Team>().teamID == pc).Select(u => u.transform).ToArray();
        var theirs = units.Where(u => u.GetComponent<Team>().teamID == ai).Select(u => u.transform).ToArray();
        // The PC side starts this map with 10 units.
        Assert.Equal(10, mine.Length);
        int total = Fog().Count(), nearMine = FogNear(mine), nearTheirs = FogNear(theirs);
        Assert.True(nearMine > 20 && nearTheirs > 0);

        // Nothing is cleared in the first 1.1 s. After that each of the 10 units clears one piece
        // per 0.2 s, so 10 go per tick.
        Host.Run(1.1f);
        Assert.Equal(total, Fog().Count());
        Host.Run(0.2f);
        Assert.Equal(total - 10, Fog().Count());
        Host.Run(0.2f);
        Assert.Equal(total - 20, Fog().Count());
        // Allows nearMine / 10 ticks, using integer division, plus 1 s of slack. For example, 57
        // pieces give 5 * 0.2 + 1 = 2 s.
        Host.Run(nearMine / 10 * 0.2f + 1);
        Assert.Equal(0, FogNear(mine));
        // AI units clear nothing, and exactly the pieces near PC units are gone.
        Assert.Equal(nearTheirs, FogNear(theirs));
        Assert.Equal(total - nearMine, Fog().Count());
    }

    [Fact]
    public void GateOpensOnlyForItsOwnSideWithinOne()
    {
        Play(SceneBuilder.BakedMap);
        // The door counts as open once it has sunk below local y -1. After 11 s the closed-door
        // model must be hidden.
        var gate = Spawn(SceneBuilder.Buildings[3].prefab, pc, -140, -140);
        Func<bool> open = () => gate.Find("Door").localPosition.y < -1;
        Host.Run(11);
        Assert.False(gate.Find("ClosedDoorModel").gameObject.activeSelf);
        // The foe stays 0.5 from the gate throughout, and it must never open the door.
        var foe = Spawn(SceneBuilder.UnitPrefab, ai, -140.5f, -140);
        var own = Spawn(SceneBuilder.UnitPrefab, pc, -137, -140);
        var grid = Grid("UnitBucketGrid");
        Until(() => grid.getNearestObject(own.position, 0.1f) != null);
        Host.Run(0.5f);
        Assert.False(open());
        // The own unit at 0.5 from the gate opens it, and at 1.2 the gate closes again.
        own.position = new Vector3(-139.5f, 1, -140);
        Host.Run(0.3f);
        Assert.True(open());
        own.position = new Vector3(-138.8f, 1, -140);
        Host.Run(0.3f);
        Assert.False(open());
        Assert.True(gate != null && foe != null);
    }

    [Fact]
    public void UnitsQueueTheNearestDisabledTileWithinThirtyAndTheSpawnerEnablesOneASecond()
    {
        Play(SceneBuilder.FlatMap);
        var grid = Grid("TileBucketGrid");
        Until(() => grid.getNearestObject(Vector3.zero, 5) != null);
        var tags = Object.FindObjectsOfType<NavMeshSourceTag>();
        // Each tile is found by its exact grid position at y -2.
        Func<float, float, NavMeshSourceTag> tile = (x, z) => tags.Single(t => t.transform.position == new Vector3(x, -2, z));
        var disabled = new BucketGrid.SearchFilter { mustContainDisabledNavMeshSource = true };
        Assert.True(tile(0, 0).enabled);
        Assert.Same(tile(0, 0).gameObject, grid.getNearestObject(Vector3.zero, 100).gameObject);
        // The nearest disabled tile to the middle is 79 away, to three decimals.
        Assert.Equal(79, Vector3.Distance(grid.getNearestObject(new Vector3(0, -2, 0), 100, disabled).position, new Vector3(0, -2, 0)), 3);

        // Three PC units are placed far out. Tile (-79,-79) must switch on at least 0.9 s before
        // tile (79,79), and exactly three tags are enabled at the end.
        Spawn(SceneBuilder.UnitPrefab, pc, -70, -70, 0);
        Spawn(SceneBuilder.UnitPrefab, pc, 60, 70, 0);
        Spawn(SceneBuilder.UnitPrefab, pc, 40, -40, 0);
        float first = 0, second = 0;
        // 80 frames of 0.05 s allow 4 s of game time for both tiles to switch on.
        for (int i = 0; i < 80 && second == 0; i++)
        {
            Host.Frame(0.05f);
            if (first == 0 && tile(-79, -79).enabled) first = Time.time;
            if (second == 0 && tile(79, 79).enabled) second = Time.time;
        }
        Assert.True(first > 0 && second - first > 0.9f, first + " " + second);
        Assert.Equal(3, tags.Count(t => t.enabled));
    }
}
