/*
 * Tests building placement on BakedMap for PC and VR players. It covers selecting and previewing,
 * failure messages, wall drags, construction over time, units spawned from finished buildings, the
 * VR building wheel, the hand and the view toggler. The input helpers change an input and run a
 * 0.05 s frame so the game reads it. Aim turns a world point into a mouse position for the PC
 * camera. Try selects a building, aims and clicks, then returns the newest floating text as the
 * outcome. Play enables one side, runs 7 s and waits for the unit grid before returning the first
 * player.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlacingTests : GameTest
{
    static void F() => Host.Frame(0.05f);
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    static void Near(Vector3 e, Vector3 a, float d = 0.01f) => Assert.True(Vector3.Distance(e, a) < d, e + " " + a);
    /// <summary>
    /// Rounds x and z to the nearest 0.1 and fixes y at 1. For example, (3.26, 0, -1.04) becomes
    /// (3.3, 1, -1.0).
    /// </summary>
    static Vector3 Snap(Vector3 p) => new Vector3(Mathf.Round(p.x * 10) / 10, 1, Mathf.Round(p.z * 10) / 10);
    static Vector3 V(float x, float z) => new Vector3(x, 0, z);
    // Near the first unit, toward the middle.
    static Vector3 In(StratPlayer p, float x, float z) { var u = Snap(p.units[0].position); return u + V(-Mathf.Sign(u.x) * x, -Mathf.Sign(u.z) * z); }
    static Transform[] Built(string name) => Object.FindObjectsOfType<BuildingConstruction>().Where(b => b.name == name + "(Clone)").Select(b => b.transform).ToArray();
    static TextMesh[] Texts(string name) => Object.FindObjectsOfType<TextMesh>().Where(t => t.name == name + "(Clone)").ToArray();
    /// <summary>
    /// Placement results are read from the last FloatingText that the scene search returns.
    /// </summary>
    static TextMesh Last() => Texts("FloatingText").Last();
    static void Key(KeyCode k) { Input.SetKey(k, true); F(); Input.SetKey(k, false); F(); }
    static void Stick(float v) { Input.SetAxis("Horizontal", v); F(); Input.SetAxis("Horizontal", 0); F(); }
    static void Mouse(int b, bool down) { Input.SetMouseButton(b, down); F(); }
    static void Click() { Mouse(0, true); Mouse(0, false); }
    static void Drag(Vector3 a, Vector3 b) { Aim(a); Mouse(0, true); Aim(b); Mouse(0, false); }
    static string Try(int i, Vector3 at) { Find<PCBuildingPlacer>().SetPlacingBuilding(i); Aim(at); Click(); return Last().text; }
    static Transform Spawn(int i, Vector3 at, StratPlayer s) => Find<GlobalUnitSpawner>().SpawnUnit(SceneBuilder.Buildings[i].prefab, at, s).transform;

    static StratPlayer Play(string side)
    {
        PlayerPrefs.SetInt(side + "PlayerEnabled", 1);
        Host.LoadScene(SceneBuilder.BakedMap);
        Host.Run(7);
        Settle();
        return Find<StratPlayerList>().players[0];
    }

    // GlobalUnitController flushes the unit grid on wall-clock time.
    static void Settle()
    {
        var grid = SceneBuilder.ResourceController.unitBucketGrid;
        // Tries up to 300 times, sleeping 10 ms of real time and running a 0.001 s frame each
        // time. It stops once every transform registered with UnitBucketGrid is found at its own
        // position.
        for (int i = 0; i < 300 && Object.FindObjectsOfType<ThreadableTransform>().Any(t =>
            t.bucketGridName == "UnitBucketGrid" && grid.getNearestObject(t.transform.position, 0.01f) == null); i++)
        { Thread.Sleep(10); Host.Frame(0.001f); }
    }

    // The mouse over a world point.
    static void Aim(Vector3 p)
    {
        var cam = Find<PCBuildingPlacer>().pcCamera.transform;
        // Moves the point into camera space, then projects it with a 60-degree vertical view at
        // 16:9 onto a 1920 by 1080 screen. Dividing l.x by l.z and tan gives -1 to 1 across the
        // view, which is then shifted and scaled by half the width or height.
        var l = Quaternion.Inverse(cam.rotation) * (p - cam.position);
        float tan = Mathf.Tan(30 * Mathf.Deg2Rad);
        Input.SetMousePosition(new Vector3((l.x / l.z / tan / (16f / 9) + 1) * 960, (l.y / l.z / tan + 1) * 540));
        // Two frames let the placer read the new mouse position and move its preview.
        F(); F();
    }

    [Fact]
    public void PcButtonSelectsAndClickPlacesNearUnits()
    {
        var p = Play("pc");
        var placer = Find<PCBuildingPlacer>();
        var at = In(p, 3, 2);
        Object.FindObjectsOfType<Text>().First(t => t.text == "Hut").GetComponentInParent<Button>().onClick.Invoke();
        // The Hut button selects building 0 and turns off the unit selector while placing.
        Assert.Equal((0, false), (placer.buildingSelected, Find<PCUnitSelector>().enabled));
        Aim(at + V(0.53f, 0.02f));
        var preview = GameObject.Find("Hut Preview(Clone)").transform;
        // The preview snaps to the 0.1 grid: aiming 0.53 off shows it 0.5 off, and aiming 0.03,
        // -0.04 off puts it exactly on at.
        Near(at + V(0.5f, 0), preview.position);
        Aim(at + V(0.03f, -0.04f));
        Near(at, preview.position);
        Click();
        // The hut costs 100, which leaves 150 coins, and the cost text floats about one unit above
        // the spot.
        Assert.Equal((150, "-100 Coins"), (p.coins, Last().text));
        Near(at + Vector3.up, Last().transform.position, 0.2f);
        Near(at, Built("Hut").Single().position);
        // A right click cancels placing: the selection returns to -1 and the unit selector comes
        // back on.
        Mouse(1, true);
        Assert.Equal((-1, true), (placer.buildingSelected, Find<PCUnitSelector>().enabled));
    }

    [Fact]
    public void FailedPlacementShowsLastReasonDockNeedsShore()
    {
        var p = Play("pc");
        p.coins = 50;
        // With 50 coins the hut is unaffordable, 12 away it is too far from units, and one step
        // from a unit it is blocked.
        Assert.Equal("Can't afford", Try(0, In(p, 3, 2)));
        Assert.Equal("Too far from units", Try(0, In(p, 12, 0)));
        Assert.Equal("Blocked", Try(0, In(p, 1, 0)));
        p.coins = 1000;
        // Building 7 is the dock, which needs a shore.
        Assert.Equal("This building must be on the coast", Try(7, In(p, 1, 0)));
        Find<PCBuildingPlacer>().SetPlacingBuilding(3); Aim(In(p, 3, 2));
        Input.SetMousePosition(new Vector3(960, 5000)); F(); Click(); // the sky: no hit
        // None of the failed attempts spent coins or started a building.
        Assert.Equal((1000, 0), (p.coins, Object.FindObjectsOfType<BuildingConstruction>().Length));

        // x 100.4 counts as coast on this map. The first unit and the camera rig are moved there
        // so the dock is near a unit and on screen.
        var shore = V(100.4f, 0);
        p.units[0].position = shore + new Vector3(-4, 1, 0);
        Find<PCBuildingPlacer>().pcCamera.transform.parent.position = shore;
        Settle();
        // The dock costs 120, so 1000 drops to 880, and it stands within 0.06 of the aimed point.
        Assert.Equal(("-120 Coins", 880), (Try(7, shore), p.coins));
        Near(shore, Built("Dock").Single().position, 0.06f);
    }

    [Fact]
    public void WallDragLaysChargedSegmentsOrShowsWhyNot()
    {
        var p = Play("pc");
        float dx = -Mathf.Sign(p.units[0].position.x);
        var a = In(p, 0, 3);
        Find<PCBuildingPlacer>().SetPlacingBuilding(1);
        // A drag of 6 along x lays five one-unit segments starting at a. They cost 50 in all and
        // show one total message.
        Drag(a, a + V(6 * dx, 0));
        var walls = Built("Wall").OrderBy(w => w.position.x * dx).ToArray();
        Assert.Equal((5, 200), (walls.Length, p.coins));
        for (int i = 0; i < 5; i++) Near(a + V(i * dx, 0), walls[i].position);
        Assert.Equal(dx > 0 ? 0 : 180, walls[0].eulerAngles.y, 1);
        Assert.Equal(new[] { "-50 Coins" }, Texts("FloatingText").Select(t => t.text));

        var b = In(p, 2, 5); // inward, so the line below stays on land when the side starts at the edge
        Drag(b, b + V(0.8f * dx, 0));
        // A 0.8 drag lays a single segment for 10.
        Assert.Equal(190, p.coins);
        Near(b, Built("Wall").Single(w => Mathf.Abs(w.position.z - b.z) < 0.1f).position);
        Settle();
        Drag(b - V(2 * dx, 0), b + V(2 * dx, 0)); // its middle segment would stand on that wall
        // A blocked drag is refused as a whole, so coins and the wall count stay the same.
        Assert.Equal(("Blocked", 190, 6), (Last().text, p.coins, Built("Wall").Length));

        p.coins = 20;
        // With 20 coins a 2.5 drag is unaffordable. The message sits at the drag's midpoint, 2.25
        // dx from b.
        Drag(b + V(dx, 0), b + V(3.5f * dx, 0));
        Assert.Equal(("Can't afford", 20, 6), (Last().text, p.coins, Built("Wall").Length));
        Near(b + V(2.25f * dx, 0), Last().transform.position, 0.2f);
    }

    [Fact]
    public void ConstructionRisesOverScaledTimeAndLabelsShowCosts()
    {
        var p = Play("pc");
        // At gameSpeed 2 a new hut starts at health 1 with its model 2 below. After 2.6 s it is
        // about halfway on both, and after 5.1 s it reaches 300 with the model at 0.
        Find<GameSettings>().gameSpeed = 2;
        var hut = Spawn(0, In(p, 3, 2), p);
        var c = hut.GetComponent<BuildingConstruction>();
        var h = hut.GetComponent<Health>();
        var (model, site, finished) = (hut.Find("Model"), hut.Find("ConstructionSite").gameObject, 0);
        c.onFinishContruction.AddListener(() => finished++);
        F();
        Assert.Equal((1f, -2f), (h.health, (float)System.Math.Round(model.localPosition.y, 1)));
        Host.Run(2.6f);
        Assert.InRange(h.health, 140, 160);
        Assert.InRange(model.localPosition.y, -1.1f, -0.9f);
        Assert.True(h.underConstruction && site.activeSelf);
        Host.Run(2.5f);
        Assert.Equal((300f, 0f, 1), (h.health, model.localPosition.y, finished));
        // Finishing fires onFinishContruction once and turns off the construction component and
        // the site.
        Assert.False(h.underConstruction || site.activeSelf || c.enabled);

        // The item name "ARCHER house" still resolves to cost 150, and the dock prefab's label
        // shows 120.
        var text = SceneBuilder.Label(null, "Cost").gameObject.AddComponent<CostLabel>();
        text.itemName = "ARCHER house";
        var mesh = new GameObject("Cost3D", typeof(TextMesh)).AddComponent<BuildingCostLabel>();
        mesh.buildingPrefab = SceneBuilder.Buildings[7].prefab;
        F();
        Assert.Equal(("150", "120"), (text.GetComponent<Text>().text, mesh.GetComponent<TextMesh>().text));
    }

    [Fact]
    public void FinishedBuildingSpawnsUnitsUpToCapsOnMaster()
    {
        var p = Play("pc");
        var settings = Find<GameSettings>().Set("cheatCodeFasterSpawning", true);
        // Counts units beyond the 10 that the side starts with.
        System.Func<int> made = () => Object.FindObjectsOfType<UnitController>().Length - 10;
        var hut = Spawn(0, In(p, 4, 3), p);
        // The hut finishes almost at once, and its spawner is capped at 2 units.
        hut.GetComponent<BuildingConstruction>().secondsToConstruct = 0.01f;
        hut.GetComponent<UnitSpawner>().Set("maxUnitsToSpawn", 2);
        Host.Run(0.9f);
        int before = made();
        Host.Run(0.2f);
        // The first unit appears between 0.9 and 1.1 s. The second follows 1 s later, and by then
        // the first has a target.
        Assert.Equal((0, 1), (before, made()));
        var first = Object.FindObjectsOfType<UnitController>().Last();
        Host.Run(1);
        Assert.Equal((2, true), (made(), first.HasTarget));
        Host.Run(1.5f);
        Assert.Equal(2, made());
        first.GetComponent<Health>().AddHealth(-1000);
        Host.Run(1);
        // The first unit's death is replaced, so two live units remain.
        Assert.Equal((true, 2), (first == null, made()));

        // Once the team cap equals the current unit count, a second hut adds nobody.
        settings.maxUnitsPerTeam = p.units.Count;
        Spawn(0, In(p, 4, 6), p).GetComponent<BuildingConstruction>().secondsToConstruct = 0.01f;
        Host.Run(2.2f);
        Assert.Equal(2, made());

        // Online after PhotonNetwork.Disconnect, a freshly made hut's spawner is off after one
        // frame.
        PlayerPrefs.SetInt("playingOnline", 1);
        Photon.Pun.PhotonNetwork.Disconnect();
        Host.LoadScene(SceneBuilder.BakedMap);
        var remote = Object.Instantiate(SceneBuilder.Buildings[0].prefab).GetComponent<UnitSpawner>();
        F();
        Assert.False(remote.enabled);
    }

    [Fact]
    public void VrWheelTurnsWrapsShrinksAndGoesBack()
    {
        Host.LoadScene(SceneBuilder.BakedMap);
        F();
        var wheel = GameObject.Find("BuildingWheel").transform;
        var placer = Find<VRBuildingPlacer>();
        System.Func<string[]> shown = () => Texts("WheelLabel").Select(t => t.text).ToArray();
        // The wheel starts hidden at scale 0.
        Assert.Equal(0, wheel.localScale.x);
        var held = wheel.gameObject.AddComponent<LayerSetter>();
        Find<BuildingPlacerVRSwiper>().disableWhileSelecting = new MonoBehaviour[] { held };
        // While the stick is held the listed components are off, and on release they come back.
        // The wheel then opens at full size with building 0 selected.
        Input.SetAxis("Horizontal", 1); F();
        Assert.False(held.enabled);
        Input.SetAxis("Horizontal", 0); F();
        Assert.True(held.enabled);
        Assert.Equal((0, 1f), (placer.buildingSelected, wheel.localScale.x));
        Assert.Equal(new[] { "Select", "", "Hut", "100" }, shown());
        // Two steps left from Hut wrap round to Dock, priced 120.
        Stick(-1); Stick(-1);
        Assert.Equal(new[] { "Select", "", "Dock", "120" }, shown());
        Stick(1);
        // One step right from Dock clears the selection, and only two labels show.
        Assert.Equal((-1, 2), (placer.buildingSelected, shown().Length));
        Stick(1);
        // The wheel stays open while JoystickButton9 is held and shrinks to 0 within 1.6 s of
        // release.
        Host.Run(0.9f);
        Assert.Equal(1, wheel.localScale.x);
        Input.SetKey(KeyCode.JoystickButton9, true);
        Host.Run(2);
        Assert.Equal(1, wheel.localScale.x);
        Input.SetKey(KeyCode.JoystickButton9, false);
        Host.Run(1.6f);
        Assert.Equal(0, wheel.localScale.x);
        // Button 1 goes back, which clears the selection and reopens the wheel.
        Key(KeyCode.JoystickButton1);
        Assert.Equal((-1, 1f), (placer.buildingSelected, wheel.localScale.x));

        // Without joystick mode, button 5 selects 7 and two presses of button 4 return to 0.
        GameObject.Find("RightHandAnchor").GetComponent<VRController>().usesJoystick = false;
        Key(KeyCode.JoystickButton5);
        Assert.Equal(7, placer.buildingSelected);
        Key(KeyCode.JoystickButton4); Key(KeyCode.JoystickButton4);
        Assert.Equal(0, placer.buildingSelected);

        // On OculusGo, button 1 does not go back, so the selection stays at 0.
        PlayerPrefs.SetString("vrPlatform", "OculusGo");
        Host.LoadScene(SceneBuilder.BakedMap);
        F();
        Stick(1);
        Key(KeyCode.JoystickButton1);
        Assert.Equal(0, Find<VRBuildingPlacer>().buildingSelected);
    }

    [Fact]
    public void HandFollowsRightHandAndTriggerPlacesAtItsYaw()
    {
        var p = Play("vr");
        var (hand, anchor) = (Find<Hand>().transform, GameObject.Find("RightHandAnchor").transform);
        Assert.Same(anchor, hand.parent);
        // The yaw turns the hand from the unit's side toward the middle: 270 when the unit is at
        // positive x, otherwise 90.
        float yaw = p.units[0].position.x > 0 ? 270 : 90;
        anchor.rotation = Quaternion.Euler(20, yaw, 0);
        Stick(1);
        // The hut lands at the snapped pointer hit, takes the hand's yaw and costs 100.
        var at = Snap(Find<VRBuildingPlacer>().pointer.hitDot.position);
        Key(KeyCode.JoystickButton15);
        var hut = Built("Hut").Single();
        Near(at, hut.position);
        Assert.Equal(yaw, hut.eulerAngles.y, 1);
        Assert.Equal((150, "-100 Coins"), (p.coins, Last().text));

        // On SteamVR the hand must attach to Controller (right) even when a RightHandAnchor also
        // exists.
        Scene(() =>
        {
            new GameObject("Rig").AddComponent<VRPlatformSwitcher>().platform = VRPlatformSwitcher.Platform.SteamVR;
            new GameObject("RightHandAnchor");
            new GameObject("Controller (right)");
            hand = new GameObject("Hand").AddComponent<Hand>().transform;
        });
        F();
        Assert.Equal("Controller (right)", hand.parent.name);
    }

    [Fact]
    public void VrViewTogglerTogglesPcUiAndCameraTogether()
    {
        Host.LoadScene(SceneBuilder.BakedMap);
        var ui = GameObject.Find("PCPlayerUI");
        var cam = Find<PCBuildingPlacer>().pcCamera;
        // Each SetVRVisible call toggles the PC UI and the camera together, first off and then on
        // again.
        var toggler = new GameObject("T").AddComponent<VRViewToggler>().Set("camera", cam).Set("pcPlayerUI", ui).Set("cameraRigPC", cam.gameObject);
        F();
        toggler.SetVRVisible();
        Assert.False(ui.activeSelf || cam.enabled);
        toggler.SetVRVisible();
        Assert.True(ui.activeSelf && cam.enabled);
    }
}
