/*
 * Loads the procedural island with a fixed random seed and checks every tile vertex against a
 * closed-form height formula. It also checks the tree density, flag spacing, the staggered
 * enabling of nav sources and the online seed handshake. Further tests probe MapUtils' water, land
 * and shoreline queries on the generated heights, and the terrain-following camera, mesh draping
 * and placement triggers on the baked map. Helpers sort tiles and trees by position so results can
 * be compared between runs.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class TerrainTests : GameTest
{
    static MapGeneratorTileSpawner Island(int online = 0, float dt = 0.05f)
    {
        PlayerPrefs.SetInt("pcPlayerEnabled", 1);
        PlayerPrefs.SetInt("playingOnline", online);
        // The seed is fixed before loading so that trees and flags repeat from one Island call to
        // the next.
        Random.InitState(7);
        Host.LoadScene(SceneBuilder.ProceduralMap);
        Host.Frame(dt);
        return Object.FindObjectOfType<MapGeneratorTileSpawner>();
    }

    /// <summary>
    /// Sorts by x and then by z. x·1000 + z keeps that order while |z| stays under 500, which holds
    /// for tiles spaced 79 apart.
    /// </summary>
    static float Key(Vector3 p) { return p.x * 1000 + p.z; }
    static MapGenerator[] Tiles() { return Object.FindObjectsOfType<MapGenerator>().OrderBy(t => Key(t.transform.position)).ToArray(); }
    static Vector3[] World(MapGenerator t) { return t.GetComponent<MeshFilter>().mesh.vertices.Select(t.transform.TransformPoint).ToArray(); }
    /// <summary>
    /// Height is the mesh's local z; the tile's transform turns it into world y, which is why
    /// Expected is compared with local z at world x and z.
    /// </summary>
    static float[] Heights(MapGenerator t) { return t.GetComponent<MeshFilter>().mesh.vertices.Select(v => v.z).ToArray(); }
    static Vector3[] Trees() { return Object.FindObjectsOfType<Transform>().Where(t => t.name == "PineTree(Clone)").Select(t => t.position).OrderBy(Key).ToArray(); }

    /// <summary>
    /// Two Perlin layers: scale 33 times 10 minus 2, plus half of scale 55, with the spawner's
    /// offsets. Each edge the point lies beyond falloffDistance f subtracts d²/(4f). For f = 88.5
    /// and x = 100, d = 11.5 removes 132.25 / 354 ≈ 0.37.
    /// </summary>
    static float Expected(MapGeneratorTileSpawner s, float x, float z)
    {
        float f = s.falloffDistance, y = Mathf.PerlinNoise(x / 33 + .01f + s.xoffset1, z / 33 + .01f + s.yoffset1) * 10 - 2 + Mathf.PerlinNoise(x / 55 + .01f + s.xoffset2, z / 55 + .01f + s.yoffset2) / 2;
        foreach (float d in new[] { x - f, -x - f, z - f, -z - f }) if (d > 0) y -= d * d / (f * 4);
        return y;
    }

    [Fact]
    public void MenuChoiceLoadsTheTileMapAndLookShowsIt()
    {
        Host.LoadScene(SceneBuilder.MainMenu);
        Host.Frame(0.05f);
        var text = new StringWriter();
        Program.Run(new StringReader("press Offline\npress PCPlayerToggle\npress ProceduralMap\npress Start\nwait 2\nlook"), text);
        Assert.Contains("Scene: " + SceneBuilder.ProceduralMap, text.ToString());
        Assert.Contains("PC Player: coins 250", text.ToString());
        Assert.DoesNotContain("No button", text.ToString());
        Assert.Equal(9, Tiles().Length);
        Host.LoadScene(SceneBuilder.FlatMap);
        Host.Frame(0.05f);
        // On the flat map everything inside ±88 has one height within 0.01, while the coastal
        // vertices beyond it fall below zero.
        var ys = Tiles().SelectMany(World).Where(p => Mathf.Abs(p.x) < 88 && Mathf.Abs(p.z) < 88).Select(p => p.y).ToArray();
        Assert.True(ys.Max() - ys.Min() < 0.01f && Tiles().SelectMany(World).Min(p => p.y) < 0); // level inland, sea at the coasts
    }

    [Fact]
    public void OfflineMapHasNineTilesTreesFlagsAndCentreNavSource()
    {
        var s = Island(0, 0.04f);
        var tiles = Tiles();
        Assert.Equal(9, tiles.Length);
        Assert.Equal(88.5f, s.falloffDistance);
        float lo = float.MaxValue, hi = float.MinValue; int high = 0;
        foreach (var t in tiles)
        {
            var h = Heights(t); var w = World(t);
            // Each tile holds an 80 by 80 vertex grid.
            Assert.Equal(80 * 80, h.Length);
            for (int i = 0; i < h.Length; i++) Assert.Equal(Expected(s, w[i].x, w[i].z), h[i], 3);
            lo = Mathf.Min(lo, h.Min()); hi = Mathf.Max(hi, h.Max()); high += w.Count(p => p.y > 0.5f);
            // Only the centre tile, at (0, −2, 0), starts with its nav source enabled.
            Assert.Equal(t.transform.position == new Vector3(0, -2, 0), t.GetComponent<NavMeshSourceTag>().enabled);
        }
        // middleHeight lies three quarters of the way from the lowest to the highest height, plus
        // 0.5. For lo = −4 and hi = 8, the midpoint 2 averaged with 8 gives 5, and adding 0.5
        // gives 5.5.
        Assert.Equal(((hi + lo) / 2 + hi) / 2 + 0.5f, s.middleHeight, 4);
        var trees = Trees();
        // Trees number 3.5 to 6.5 per cent of the vertices above 0.5, and none stands lower than
        // that.
        Assert.InRange(trees.Length / (float)high, 0.035f, 0.065f);
        Assert.All(trees, p => Assert.True(p.y > 0.5f));
        var flags = Object.FindObjectsOfType<FlagController>();
        Assert.InRange(flags.Length, 5, 300);
        foreach (var f in flags)
        {
            var p = f.transform.position;
            // Each flag lies within 32 of a tile centre on the 79-unit grid, stands above 1, is
            // its own nearest flag and is at least 15 from every other.
            Assert.InRange(p.x - Mathf.Round(p.x / 79) * 79, -32, 32);
            Assert.InRange(p.z - Mathf.Round(p.z / 79) * 79, -32, 32);
            Assert.True(p.y > 1);
            Assert.Same(f, SceneBuilder.ResourceController.NearestFlag(p));
            Assert.All(flags, g => Assert.True(g == f || Vector3.Distance(g.transform.position, p) >= 15));
        }
        // The finish event is logged on the third frame after the one Island runs, and not before.
        Host.Frame(0.04f); Host.Frame(0.04f);
        Assert.False(Logged("Invoking OnFinishGeneratingMap"));
        Host.Frame(0.04f);
        Assert.True(Logged("Invoking OnFinishGeneratingMap"));
        // Centre and two corner tiles are queued. After 0.92 s only the second has been enabled,
        // and another second enables the third.
        var nav = new[] { tiles[4], tiles[0], tiles[8] }.Select(t => t.GetComponent<NavMeshSourceTag>()).ToArray();
        foreach (var n in nav) s.tilesToEnable.Enqueue(n);
        Host.Run(0.92f, 0.1f);
        Assert.True(nav[1].enabled && !nav[2].enabled);
        Host.Run(1, 0.1f);
        Assert.True(nav[2].enabled);
    }

    /// <summary>
    /// Seconds since midnight plus 2. The test expects the master's seed to equal this value taken
    /// just before or just after loading, in case a second ticks during the load.
    /// </summary>
    static int Clock() { var n = System.DateTime.Now; return n.Second + n.Minute * 60 + n.Hour * 3600 + 2; }

    [Fact]
    public void OnlineMasterSendsOffsetsAndSeedAndBuildsTheOfflineHeights()
    {
        int before = Clock();
        var s = Island(1);
        int after = Clock();
        Assert.True(Logged("SpawnFlatWorldRPC was called"));
        var offsets = new object[] { s.xoffset1, s.xoffset2, s.yoffset1, s.yoffset2 };
        var heights = Tiles().Select(Heights).ToArray();
        var trees = Trees();
        Host.Run(0.3f);
        // The online path still finishes generating exactly once.
        Assert.Equal(1, Debug.history.Count(e => e.Value.StartsWith("Invoking OnFinishGeneratingMap")));

        PlayerPrefs.SetInt("playingOnline", 0);
        Assert.Contains(new[] { before, after }.Distinct(), seed =>
        {
            MapGeneratorTileSpawner offline = null;
            Scene(() => { offline = new GameObject("Offline").AddComponent<MapGeneratorTileSpawner>().Set("tile", SceneBuilder.TilePrefab); offline.enabled = false; });
            // The private SpawnFlatWorld is called by reflection with the captured offsets, in x1,
            // x2, y1, y2 order, and a candidate seed, on a spawner that was disabled when created.
            // Heights must match for every candidate because they depend only on the offsets,
            // while trees need the right seed, so Contains passes if any candidate reproduces
            // them.
            typeof(MapGeneratorTileSpawner).GetMethod("SpawnFlatWorld", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(offline, offsets.Concat(new object[] { seed }).ToArray());
            Assert.Equal(heights, Tiles().Select(Heights).ToArray());
            return trees.SequenceEqual(Trees());
        });
    }

    [Fact]
    public void MapUtilsAnswersWaterAndLandOnTheIsland()
    {
        Island();
        // Indexing by world x and z plus 119 covers −119..119. all checks the 11 by 11 block of
        // vertices from p − 5 to p + 5.
        var h = new float[239, 239];
        foreach (var t in Tiles()) foreach (var v in World(t)) h[Mathf.RoundToInt(v.x) + 119, Mathf.RoundToInt(v.z) + 119] = v.y;
        System.Func<Vector3, System.Func<float, bool>, bool> all = (p, ok) => Enumerable.Range(0, 121).All(k => ok(h[(int)p.x + k % 11 + 114, (int)p.z + k / 11 + 114]));
        var pts = Enumerable.Range(0, 201 * 201).Select(k => new Vector3(k % 201 - 100, 0, k / 201 - 100)).ToArray();
        // L is the inland point nearest the origin whose whole block is above 1.5. W is the
        // deep-water point nearest L whose whole block is below −0.5.
        var L = pts.Where(p => all(p, y => y > 1.5f)).OrderBy(p => p.magnitude).First();
        var W = pts.Where(p => all(p, y => y < -0.5f)).OrderBy(p => (p - L).magnitude).First();
        var far = Vector3.one * 2000;
        // A point far outside the map does not count as water. LandAtPosition gives the terrain
        // height on land and 0 over water, and returns the point unchanged off the map.
        Assert.True(!MapUtils.WaterAtPoint(L) && MapUtils.WaterAtPoint(W) && !MapUtils.WaterAtPoint(far));
        Assert.Equal(h[(int)L.x + 119, (int)L.z + 119], MapUtils.LandAtPosition(L).y, 3);
        Assert.Equal(0, MapUtils.LandAtPosition(W).y, 3);
        Assert.Equal(far, MapUtils.LandAtPosition(far));

        var step = (W - L).normalized * 0.25f;
        var S = L;
        while (!MapUtils.WaterAtPoint(S + step)) S += step;
        Assert.True(MapUtils.IsShoreline(S) && !MapUtils.IsShoreline(L) && !MapUtils.IsShoreline(W));
        // The returned angle maps to a direction at (180 − angle) degrees in x-z. An angle of 90,
        // for example, gives (0, 0, 3). Three units that way must be water and three units the
        // other way land.
        float a = (180 - MapUtils.DirectionToWaterAtPoint(S)) * Mathf.Deg2Rad;
        var toWater = new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a)) * 3;
        Assert.True(MapUtils.WaterAtPoint(S + toWater) && !MapUtils.WaterAtPoint(S - toWater));
        Assert.True(MapUtils.IsLandPath(L, S) && !MapUtils.IsLandPath(L, W) && MapUtils.IsLandPath(W, W));

        var n = MapUtils.NearestWaterPoint(S);
        Assert.Equal(0, n.y);
        // The nearest water point is at sea level and within 3 of S, and 1/1.2 of the way toward
        // it is already water.
        Assert.True(MapUtils.WaterAtPoint(S + (n - S) / 1.2f));
        Assert.InRange((n - S).magnitude, 0, 3);
        // With no water in reach the result is the zero vector and a message is logged.
        Assert.Equal(Vector3.zero, MapUtils.NearestWaterPoint(far));
        Assert.True(Logged("No nearest water point found"));
        var land = MapUtils.NearestLandPoint(W);
        Assert.False(MapUtils.WaterAtPoint(land));
        Assert.InRange((land - W).magnitude, 1, (W - S).magnitude + 3);

        var fw = MapUtils.FurthestWaterPoint(L);
        var fl = MapUtils.FurthestLandPoint(L);
        Assert.True(fw.y == 0 && fl.y == 0);
        // Pulling each result back to 1/1.2 of the way keeps the check inside the found region and
        // off its boundary.
        fw = L + (fw - L) / 1.2f;
        fl = L + (fl - L) / 1.2f;
        Assert.True(MapUtils.WaterAtPoint(fw) && MapUtils.IsLandPath(L, fw));
        Assert.True(!MapUtils.WaterAtPoint(fl) && MapUtils.IsLandPath(L, fl));
        Assert.True((fl - L).magnitude >= 5);
        var E = L; // land with water 5 east of it, where the scan's first direction starts
        while (!MapUtils.WaterAtPoint(E + Vector3.right * 5)) E += Vector3.right;
        fl = MapUtils.FurthestLandPoint(E);
        Assert.True(!MapUtils.WaterAtPoint(E) && (fl - E).magnitude >= 5 && !MapUtils.WaterAtPoint(E + (fl - E) / 1.2f));
    }

    [Fact]
    public void MapMeasuresTheTilesAndFogCoversItsGrid()
    {
        Island();
        // The map's half width is 120. The fog grid is 34 by 34 and starts at x = −68; reaching 64
        // across 33 gaps means a 4-unit spacing.
        Assert.Equal(120, Object.FindObjectOfType<Map>().halfWidth);
        var fog = Object.FindObjectsOfType<Transform>().Where(t => t.name == "Fog(Clone)").Select(t => t.position).ToArray();
        Assert.Equal(34 * 34, fog.Length);
        Assert.Equal(-68, fog.Min(p => p.x)); Assert.Equal(64, fog.Max(p => p.z));
    }

    /// <summary>
    /// The baked map is loaded only if it is not already active, so several objects made in one
    /// test share the same scene. The turn is a rotation about x.
    /// </summary>
    static T Baked<T>(Vector3 at, float turn = 0) where T : Component
    {
        if (Host.ActiveSceneName != SceneBuilder.BakedMap) { Host.LoadScene(SceneBuilder.BakedMap); Host.Frame(0.05f); }
        var go = new GameObject("T");
        go.transform.SetPositionAndRotation(at, Quaternion.Euler(turn, 0, 0));
        return go.AddComponent<T>();
    }

    [Fact]
    public void CameraHeightClosesHalfTheGapToGroundOrWaterEachFrame()
    {
        var ground = Baked<CameraVerticalPositionSetter>(new Vector3(10, 3, 10)).transform;
        var water = Baked<CameraVerticalPositionSetter>(new Vector3(110, 1, 0)).transform;
        var high = Baked<CameraVerticalPositionSetter>(new Vector3(10, 9, 10)).transform;
        Host.Frame(0.05f);
        // One frame takes the ground probe from 3 to 1.5 and the water probe from 1 to 0.25; a
        // second frame brings the ground probe to 1.25. The probe at 9 is left where it is.
        Assert.Equal(new Vector3(10, 1.5f, 10), ground.position);
        Assert.Equal(0.25f, water.position.y, 4);
        Host.Frame(0.05f);
        Assert.Equal(1.25f, ground.position.y, 4);
        Assert.Equal(9, high.position.y);
    }

    [Fact]
    public void AlignMeshDrapesEachVertexOnGroundOrWaterOrLeavesIt()
    {
        // After the filter's −90° turn about x, vertex x 95 lies over ground, 105 over water and
        // 130 beyond the map.
        var mesh = new Mesh { vertices = new[] { new Vector3(95, 0, 0), new Vector3(105, 0, 0), new Vector3(130, 0, 0) }, triangles = new[] { 0, 1, 2 } };
        var filter = Baked<MeshFilter>(new Vector3(0, 5, 0), -90);
        filter.mesh = mesh;
        filter.gameObject.AddComponent<AlignMeshToTerrain>().Set("meshFilter", filter);
        Host.Frame(0.05f);
        var v = filter.mesh.vertices.Select(p => filter.transform.TransformPoint(p)).ToArray();
        // Every vertex ends 0.05 above its reference: ground at 1, water at 0, or its own height
        // of 5 when beyond the map. x is unchanged.
        Assert.Equal(1.05f, v[0].y, 3); Assert.Equal(0.05f, v[1].y, 3); Assert.Equal(5.05f, v[2].y, 3);
        Assert.Equal(105, v[1].x, 3);
    }

    static BoxCollider Box(float x, float z = 0, bool trigger = false)
    {
        var box = new GameObject("Box").AddComponent<BoxCollider>();
        box.transform.position = new Vector3(x, 0, z);
        box.isTrigger = trigger;
        return box;
    }

    [Fact]
    public void PlaceObjCollidesWhileATriggerOverlapsAndAnyExitClearsIt()
    {
        PlaceObj place = null; BoxCollider a = null, b = null;
        // The kinematic Rigidbody on the trigger is needed for Unity to report trigger events
        // against the plain box colliders.
        Scene(() => { place = Box(0, 0, true).gameObject.AddComponent<PlaceObj>(); place.gameObject.AddComponent<Rigidbody>().isKinematic = true; a = Box(5); b = Box(-5); });
        Host.Frame(0.05f);
        Assert.False(place.isColliding);
        a.transform.position = new Vector3(0.5f, 0, 0);
        Host.Frame(0.05f);
        Assert.True(place.colliding());
        // b now overlaps as well, yet when a leaves the flag clears, so any one exit resets it
        // even while another collider still overlaps.
        b.transform.position = new Vector3(-0.5f, 0, 0);
        Host.Frame(0.05f);
        a.transform.position = new Vector3(5, 0, 0);
        Host.Frame(0.05f);
        Assert.False(place.isColliding);
    }

    [Fact]
    public void BodyWithDisabledCollisionsLeavesRaysAndTriggers()
    {
        PlaceObj place = null;
        Scene(() =>
        {
            place = Box(0, 0, true).gameObject.AddComponent<PlaceObj>();
            var body = Box(0.5f).gameObject;
            body.AddComponent<Rigidbody>();
            body.AddComponent<DisableCollisionDetectionOnRigidBody>();
            Box(1, 5);
        });
        Host.Frame(0.05f);
        Assert.False(place.isColliding);
        RaycastHit hit;
        // A ray at x = 0.9 would pass through the body's box, which spans x from 0 to 1. It hits
        // the far box's front face at z = 4.5 instead, which is 9.5 from z = −5, so the body is
        // ignored by rays as well as by the trigger.
        Assert.True(Physics.Raycast(new Vector3(0.9f, 0, -5), Vector3.forward, out hit, 20f));
        Assert.Equal(9.5f, hit.distance, 3);
    }
}
