/*
 * Drives the AI side through loaded game scenes and checks what its brain and flag builders do
 * over time. The brain runs only on the AI side, its state changes on a timer, it tracks boats and
 * docks, and it ranks flags that are not yet taken. Each test first calls Play, which writes the
 * player-pref switches for a PC side and an AI side offline, then loads and runs the scene. Spawn,
 * Until, Pieces and InlandFlag then place units and step 0.05 s frames until a condition holds.
 * They also collect what was built around a flag and pick a flag whose whole ring is on land.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class AITests : GameTest
{
    /// <summary>
    /// Building kinds that the ring plan places on its inner circle. The fortification tests count
    /// these against turrets and gates after Kind strips the clone suffix.
    /// </summary>
    static readonly string[] Inside = { "Hut", "Catapult Factory", "Stable", "Archer House" };

    static void Play(string scene, float seconds)
    {
        // The prefs are written before LoadScene so the scene starts offline with one PC and one
        // AI side, which Side relies on.
        PlayerPrefs.SetInt("pcPlayerEnabled", 1);
        PlayerPrefs.SetInt("aiPlayerEnabled", 1);
        PlayerPrefs.SetInt("playingOnline", 0);
        Host.LoadScene(scene);
        Host.Run(seconds);
    }

    /// <summary>
    /// Single throws unless exactly one StratPlayer has the requested isAIPlayer value, so a scene
    /// with zero or two such sides fails here.
    /// </summary>
    static StratPlayer Side(bool ai) { return Object.FindObjectsOfType<StratPlayer>().Single(p => p.isAIPlayer == ai); }

    static GameObject Spawn(Transform prefab, Vector3 at, StratPlayer side)
    {
        return SceneBuilder.ResourceController.globalUnitSpawner.SpawnUnit(prefab, at, side);
    }

    static void Until(Func<bool> done, float seconds)
    {
        // Steps game time in 0.05 s frames until done holds or the time runs out. For example,
        // seconds 10 allows at most 200 frames. The closing assert turns a timeout into a test
        // failure instead of letting the test go on.
        for (float t = 0; t < seconds && !done(); t += 0.05f) Host.Frame(0.05f);
        Assert.True(done());
    }

    static string Kind(Transform t) { return t.name.Replace("(Clone)", ""); }

    static List<Transform> Pieces(Vector3 flag)
    {
        // Anything under construction within 8 of the flag counts as one of its pieces, which
        // leaves margin beyond the 5.5 turret radius.
        return Object.FindObjectsOfType<BuildingConstruction>().Select(b => b.transform)
            .Where(b => Vector3.Distance(b.position, flag) < 8).ToList();
    }

    // A flag with land all around its ring and no side's spawn point near.
    static FlagController InlandFlag()
    {
        var spawns = Object.FindObjectsOfType<SpawnTeam>().Select(s => s.transform.position).ToList();
        // Exactly two spawn points are expected, and the distance filter below checks the flag
        // against both.
        Assert.Equal(2, spawns.Count);
        // Flags are tried nearest the origin first. A flag qualifies when it is more than 20 from
        // each spawn and all 36 points, at 10-degree steps on a radius-7 circle around it, are
        // dry. First throws if none qualifies.
        return GameObject.FindGameObjectsWithTag("Flag").Select(f => f.GetComponent<FlagController>())
            .OrderBy(f => f.transform.position.magnitude)
            .Where(f => spawns.All(s => Vector3.Distance(s, f.transform.position) > 20) && Enumerable.Range(0, 36)
                .All(k => !MapUtils.WaterAtPoint(f.transform.position + Quaternion.Euler(0, k * 10, 0) * Vector3.forward * 7)))
            .First();
    }

    [Fact]
    public void BrainRunsOnlyOnTheAISideAttacksThenDefendsAfter100sThenSwitchesEvery60s()
    {
        // Running 1 s after load lets the brains' enabled flags settle before they are read.
        Play(SceneBuilder.BakedMap, 1);
        Assert.True(Side(true).GetComponent<AIBrain>().enabled);
        Assert.False(Side(false).GetComponent<AIBrain>().enabled);
        var brain = Side(true).aiBrain;
        string states = "";
        // Samples half a second either side of 100, 160 and 220 s and keeps the first letter of
        // aiState at each. The expected "ADDAAD" means attacking before 100 s, defending just
        // after, then flipping every 60 s.
        foreach (var t in new[] { 99.5f, 100.6f, 159.5f, 160.6f, 219.5f, 220.6f })
        {
            // Runs by the gap from the current Time.time to t, so each sample lands at its
            // absolute time however far the previous run overshot.
            Host.Run(t - Time.time, 0.5f);
            states += brain.aiState.ToString()[0];
        }
        Assert.Equal("ADDAAD", states);
    }

    [Fact]
    public void NearestBoatIsTheNearestLiveOneOfTheBrainsBoatsNoneWhenEmpty()
    {
        Play(SceneBuilder.BakedMap, 1);
        var ai = Side(true);
        var brain = ai.aiBrain;
        // A freshly loaded brain holds no boats and no docks, so both lookups return null.
        Assert.Null(brain.NearestBoat(Vector3.zero));
        Assert.Null(brain.NearestDock(Vector3.zero));
        // Boats stand at x 10, -4 and 30. From (-1,0,0) the one at -4 is about 3 away against 11
        // for x 10. From (25,0,9) the one at 30 is about 10.3 away against 17.5 for x 10.
        var boats = new[] { 10, -4, 30 }.Select(x => Spawn(SceneBuilder.BoatPrefab, new Vector3(x, 1, 0), ai).transform).ToList();
        boats.ForEach(brain.AddBoat);
        Assert.Same(boats[1], brain.NearestBoat(new Vector3(-1, 0, 0)));
        Assert.Same(boats[2], brain.NearestBoat(new Vector3(25, 0, 9)));
        // Once the -4 boat is destroyed and a frame passes, the lookup must skip it and fall back
        // to the boat at x 10.
        Object.Destroy(boats[1].gameObject);
        Host.Frame(0.05f);
        Assert.Same(boats[0], brain.NearestBoat(new Vector3(-1, 0, 0)));
    }

    [Fact]
    public void RequestDockBuildsOneAtTheNearestWaterTurnedToItUnlessOneStandsWithin3OrNoWater()
    {
        Play(SceneBuilder.BakedMap, 1);
        var ai = Side(true);
        var brain = ai.aiBrain;
        // Asked from (90,1,0), the dock must land between x 101 and 105, at y 0 and z 0. Its local
        // left must point along +x, toward the water it was placed at.
        var east = brain.RequestDock(new Vector3(90, 1, 0));
        Assert.Equal("Dock(Clone)", east.name);
        Assert.Same(ai, east.GetComponent<Team>().teamID);
        Assert.InRange(east.position.x, 101, 105);
        Assert.Equal(0, east.position.y);
        Assert.Equal(0, east.position.z, 2);
        Assert.True(Vector3.Dot(east.rotation * Vector3.left, Vector3.right) > 0.99f);
        // A request one unit away from an existing dock is refused because that dock stands within
        // 3.
        Assert.Null(brain.RequestDock(new Vector3(90, 1, 1)));
        var south = brain.RequestDock(new Vector3(0, 1, -90));
        Assert.InRange(south.position.z, -105, -101);
        Assert.True(Vector3.Dot(south.rotation * Vector3.left, Vector3.back) > 0.99f);
        // Both docks are kept in request order, and only two Dock clones exist in the whole scene.
        Assert.Equal(new[] { east, south }, brain.docks);
        Assert.Same(south, brain.NearestDock(new Vector3(0, 0, -50)));
        Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Dock(Clone)"));

        // With Ocean inactive there is no water to find, so the request returns null, the message
        // is logged, and the dock list stays at two.
        GameObject.Find("Ocean").SetActive(false);
        Assert.Null(brain.RequestDock(new Vector3(0, 1, 0)));
        Assert.True(Logged("No nearest water point found"));
        Assert.Equal(2, brain.docks.Count);
    }

    [Fact]
    public void NthNearestUncapturedBaseSkipsFlagsTheSideFullyHoldsNoneWhenTooFew()
    {
        Play(SceneBuilder.FlatMap, 1);
        var ai = Side(true);
        var p = new Vector3(10, 0, -20);
        var flags = GameObject.FindGameObjectsWithTag("Flag").OrderBy(f => Vector3.Distance(f.transform.position, p)).ToArray();
        // A unit one step right of the nearest flag is left to capture it until captured reaches
        // capturedMax.
        var unit = Spawn(SceneBuilder.UnitPrefab, flags[0].transform.position + Vector3.right, ai);
        var nearest = flags[0].GetComponent<FlagController>();
        Until(() => nearest.captured >= nearest.capturedMax, 10);
        var team = unit.GetComponent<Team>();
        // open is the expected answer: flags ordered by distance from p, keeping those another
        // side owns or the AI side holds below capturedMax.
        var open = flags.Select(f => f.GetComponent<FlagController>()).Where(f => f.team.teamID != ai || f.captured < f.capturedMax).Select(f => f.gameObject).ToArray();
        Assert.DoesNotContain(flags[0], open);
        // The brain's answer for each n from 0 to 2 must match open in order. An index of
        // open.Length, one past the last, yields null.
        for (int n = 0; n < 3; n++) Assert.Same(open[n], ai.aiBrain.GetNthNearestUncapturedBase(team, p, n));
        Assert.Null(ai.aiBrain.GetNthNearestUncapturedBase(team, p, open.Length));
    }

    [Fact]
    public void AIHeldFlagPlansARingAfterTimeToBuildThenBuildsAPieceEvery5s()
    {
        Play(SceneBuilder.FlatMap, 1);
        var ai = Side(true);
        Hold(ai);
        var flag = InlandFlag();
        var f = flag.transform.position;
        var blocker = f + new Vector3(-5.5f, 0, 0); // the first corner's spot
        Spawn(SceneBuilder.UnitPrefab, f + Vector3.right, ai);
        Spawn(SceneBuilder.UnitPrefab, blocker, ai);
        var builder = flag.GetComponent<AIFortificationBuilder>();
        // The plan starts about 10 s into the game, so the assert allows 10 to 10.5.
        Until(() => builder.createStep == 1, 12);
        Assert.InRange(Time.time, 10, 10.5f);
        // No piece exists 4.9 s after planning and one exists at 5.1 s. A second piece appears 5 s
        // later, so pieces come one every 5 s.
        Host.Run(4.9f);
        Assert.Empty(Pieces(f));
        Host.Run(0.2f);
        Assert.Single(Pieces(f));
        Host.Run(5);
        Assert.Equal(2, Pieces(f).Count);

        // 230 more seconds give the plan time to finish every piece.
        Host.Run(230, 1);
        var pieces = Pieces(f);
        Func<Transform, float> r = t => Vector3.Distance(t.position, f);
        var inside = pieces.Where(t => Inside.Contains(Kind(t))).ToList();
        var turrets = pieces.Where(t => Kind(t) == "Turret").ToList();
        var walls = pieces.Where(t => Kind(t) == "Wall" || Kind(t) == "Gate").ToList();
        // The counts must fit the ring layout: inside count plus one lies in 4 to 9, there is one
        // turret per inside building, gates number half the inside count, and there are no other
        // kinds of piece.
        Assert.InRange(inside.Count + 1, 4, 9);
        Assert.Equal(inside.Count, turrets.Count);
        Assert.Equal(inside.Count / 2, pieces.Count(t => Kind(t) == "Gate"));
        Assert.Equal(pieces.Count, inside.Count + turrets.Count + walls.Count);
        // The message shows the actual wall count when this check fails.
        Assert.True(walls.Count >= 2 * (inside.Count + 1), walls.Count + " walls");
        // Inside buildings stand 2.75 from the flag, turrets 5.5 from it, and walls anywhere from
        // 3.8 to 5.6.
        Assert.All(inside, t => Assert.Equal(2.75f, r(t), 2));
        Assert.All(turrets, t => Assert.Equal(5.5f, r(t), 2));
        Assert.All(walls, t => Assert.InRange(r(t), 3.8f, 5.6f));
        Assert.All(pieces, t => Assert.Same(ai, t.GetComponent<Team>().teamID));
        // No piece may stand within 1 of the blocker unit, so an occupied spot of the plan is left
        // unbuilt.
        Assert.All(pieces, t => Assert.True(Vector3.Distance(t.position, blocker) >= 1));
    }

    [Fact]
    public void FlagBuildsOnlyWhileTheAIHoldsItFullyAndCreateStepFollowsTheOwner()
    {
        Play(SceneBuilder.FlatMap, 1);
        var ai = Side(true);
        var pc = Side(false);
        Hold(ai);
        var flag = InlandFlag();
        var f = flag.transform.position;
        var builder = flag.GetComponent<AIFortificationBuilder>();
        var all = Object.FindObjectsOfType<AIFortificationBuilder>();
        // Before any side takes a flag, every builder reports -1.
        Assert.All(all, b => Assert.Equal(-1, b.createStep));

        var unit = Spawn(SceneBuilder.UnitPrefab, f + Vector3.right, pc);
        Until(() => flag.team.teamID == pc, 8);
        // As soon as a side owns the flag, its builder's step moves to 0.
        Assert.Equal(0, builder.createStep);
        Host.Run(12);
        Assert.Equal(flag.capturedMax, flag.captured);
        // Even when the PC side holds the flag fully, the step stays at 0 and nothing is built
        // around it.
        Assert.Equal(0, builder.createStep);
        Assert.Empty(Pieces(f));
        // Builders on unowned flags still read -1 and owned ones 0, so ownership alone decides
        // between the two. The game must also have logged no error or exception so far.
        Assert.All(all, b => Assert.Equal(b.GetComponent<Team>().teamID == null, b.createStep == -1));
        Assert.DoesNotContain(Debug.history, e => e.Key == LogType.Error || e.Key == LogType.Exception);

        // The AI takes it over but holds it at 0: no plan.
        Object.Destroy(unit.gameObject);
        unit = Spawn(SceneBuilder.UnitPrefab, f + Vector3.right, ai);
        Until(() => flag.team.teamID == ai, 10);
        Assert.Equal(0, builder.createStep);
        Object.Destroy(unit.gameObject);
        // With no AI unit present for 11 s, longer than the 10 s planning delay, the step must
        // stay at 0.
        Host.Run(11);
        Assert.Equal(0, builder.createStep);
        Assert.Empty(Pieces(f));

        unit = Spawn(SceneBuilder.UnitPrefab, f + Vector3.right, ai);
        // A returning AI unit lets the capture fill, and then planning begins.
        Until(() => builder.createStep == 1, 20);
        Host.Run(5.1f);
        Assert.Single(Pieces(f));

        // A human side takes it: the rest of the plan waits.
        Object.Destroy(unit.gameObject);
        Spawn(SceneBuilder.UnitPrefab, f + Vector3.right, pc);
        Until(() => flag.team.teamID == pc, 10);
        Assert.Equal(0, builder.createStep);
        // Counts what stood before the handover. The count must not grow during the next 12 s.
        int built = Pieces(f).Count;
        Host.Run(12);
        Assert.Equal(built, Pieces(f).Count);
    }
}
