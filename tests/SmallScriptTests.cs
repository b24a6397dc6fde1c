/*
 * Each test builds a small scene inside Scene, adds one component with Add and sets its fields by
 * name with Set, which returns the component so calls chain. It then advances time with Run or
 * Frame and checks positions, active flags, logged lines or counters. Probe counts how often a
 * UnityEvent fires; On wires the event to it as a persistent listener. Several tests read
 * Debug.history to check what a script logged and in what order.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Counts its Hit calls, so a test can see how many times an event fired.
/// </summary>
public class Probe : MonoBehaviour { public int n; public void Hit() { n++; } }

public class SmallScriptTests : GameTest
{
    /// <summary>
    /// Every helper object is named "O" and placed at the given point.
    /// </summary>
    static Transform At(Vector3 p) { var t = new GameObject("O").transform; t.position = p; return t; }
    static T Add<T>(Vector3 p = default(Vector3)) where T : Component { return At(p).gameObject.AddComponent<T>(); }
    /// <summary>
    /// The action is added as a persistent listener, so the event calls it the same way a listener
    /// set in the inspector would be called.
    /// </summary>
    static UnityEvent On(UnityAction a) { var e = new UnityEvent(); UnityEventTools.AddPersistentListener(e, a); return e; }
    static void Near(Vector3 e, Vector3 a) { Assert.True(Vector3.Distance(e, a) < 0.01f, e + " != " + a); }
    static void Run(float s) { Host.Run(s); }
    static void Frame() { Host.Frame(0.05f); }
    /// <summary>
    /// The frame after the key change is what lets components read the new key state.
    /// </summary>
    static void Key(KeyCode k, bool down) { Input.SetKey(k, down); Frame(); }
    /// <summary>
    /// Any history entry that is not a plain Log or Warning fails the test, including errors,
    /// asserts and exceptions.
    /// </summary>
    static void NoErrors() { Assert.DoesNotContain(Debug.history, e => e.Key != LogType.Log && e.Key != LogType.Warning); }

    [Fact]
    public void CoinRisesAndTurnsThenIsGoneAfter15Seconds()
    {
        CoinController c = null;
        Scene(() => c = Add<CoinController>(new Vector3(3, 2, 0)));
        // After 1 s the coin has risen from y = 2 to y = 3 and turned 1 degree, so it moves 1 unit
        // and 1 degree per second. It still exists at 14.9 s and is gone by 15.1 s.
        Run(1); Near(new Vector3(3, 3, 0), c.transform.position); Assert.Equal(1, c.transform.eulerAngles.y, 2);
        Run(13.9f); Assert.True(c != null);
        Run(0.2f); Assert.True(c == null);
    }

    [Fact]
    public void DestroyTimerDestroysAfterItsTime()
    {
        DestroyTimer d = null;
        Scene(() => d = Add<DestroyTimer>().Set("time", 2f));
        // With a time of 2 the object survives 1.9 s and is gone by 2.2 s.
        Run(1.9f); Assert.True(d != null);
        Run(0.3f); Assert.True(d == null);
    }

    [Fact]
    public void MoveCarriesTargetFollowCopiesItLookAtFacesIt()
    {
        Transform t = null, f = null, l = null;
        Scene(() =>
        {
            t = Add<Move>().Set("speed", new Vector3(1, 0, 0)).transform;
            f = Add<Follow>(new Vector3(0, 5, 0)).Set("transformToFollow", t).transform;
            l = Add<LookAt>(new Vector3(0, 0, -10)).Set("target", t).transform;
        });
        // Move with speed (1, 0, 0) reaches (2, 0, 0) after 2 s, and Follow's object sits on it.
        // LookAt, standing at (0, 0, −10), then faces along (2, 0, 10) normalised.
        Run(2); Near(new Vector3(2, 0, 0), t.position); Near(t.position, f.position);
        Near(new Vector3(2, 0, 10).normalized, l.forward);
    }

    [Fact]
    public void ExecuteOnStartRunsSetPositionGoOnceAndSettersPlaceAtStart()
    {
        Transform box = null, loc = null, y = null;
        Scene(() =>
        {
            box = new GameObject("Box").transform;
            var sp = Add<SetPosition>().Set("obj", box).Set("point", new Vector3(4, 5, 6));
            Add<ExecuteOnStart>().actions = On(sp.Go);
            loc = Add<SetLocalPosition>().Set("localPosition", new Vector3(1, 2, 3)).transform;
            // worldPositionStays is false, so the child keeps its local values under a parent at
            // (10, 0, 0).
            loc.SetParent(At(new Vector3(10, 0, 0)), false);
            y = Add<SetYPosition>(new Vector3(1, 0, 2)).Set("ypos", 5f).transform;
        });
        // SetPosition logs the object's position before and after the move. The second line
        // appears exactly once, so ExecuteOnStart ran Go only once.
        Run(0.2f); Near(new Vector3(4, 5, 6), box.position); Assert.True(Logged("GetsHere22 obj.position = (0.0, 0.0, 0.0)"));
        Assert.Equal(1, Debug.history.Count(e => e.Value == "GetsHere23 obj.position = (4.0, 5.0, 6.0)"));
        // The local setter gives world (11, 2, 3) under the parent. SetYPosition changes only y,
        // so (1, 0, 2) becomes (1, 5, 2).
        Near(new Vector3(11, 2, 3), loc.position); Near(new Vector3(1, 5, 2), y.position);
        // After the local position is zeroed the child stays at the parent's origin, so
        // SetLocalPosition applies its value only at start and not every frame.
        loc.localPosition = Vector3.zero; Frame(); Near(new Vector3(10, 0, 0), loc.position);
    }

    [Fact]
    public void SpriteAnimatorCyclesSpritesAtFps()
    {
        var s = new[] { new Sprite(), new Sprite(), new Sprite() };
        SpriteRenderer r = null;
        Scene(() =>
        {
            r = Add<SpriteRenderer>();
            r.gameObject.AddComponent<SimpleSpriteAnimator>().Set("sprite", s).Set("fps", 4f);
        });
        // At 4 fps each sprite lasts 0.25 s. At 0.4 s index 1 shows, at 0.65 s index 2, and at 0.9
        // s it wraps back to index 0.
        Run(0.4f); Assert.Same(s[1], r.sprite);
        Run(0.25f); Assert.Same(s[2], r.sprite);
        Run(0.25f); Assert.Same(s[0], r.sprite);
    }

    [Fact]
    public void HideAfterSecondsHidesAgainAfterReenable()
    {
        GameObject g = null;
        Scene(() => g = Add<HideAfterSeconds>().Set("seconds", 1f).gameObject);
        // The second pass hides again 1 s after re-enabling, so the timer restarts on every
        // enable.
        for (int i = 0; i < 2; i++)
        {
            Run(0.9f); Assert.True(g.activeSelf);
            Run(0.2f); Assert.False(g.activeSelf);
            g.SetActive(true);
        }
    }

    [Fact]
    public void TogglerTogglesOncePerFrameAndEnableOnlyOnlyEnables()
    {
        GameObject a = null, b = null;
        GameObjectToggler t = null;
        Scene(() =>
        {
            a = new GameObject("A"); b = new GameObject("B"); b.SetActive(false);
            t = Add<GameObjectToggler>().Set("gameObjectsToToggle", new[] { a, b });
        });
        System.Func<string> st = () => a.activeSelf + " " + b.activeSelf;
        Frame();
        // A second Toggle in the same frame has no effect, so only one flip shows. The next
        // frame's toggle flips both objects back.
        t.Toggle();
        t.Toggle(); Assert.Equal("False True", st());
        Frame();
        t.Toggle(); Assert.Equal("True False", st());
        // In enableOnly mode Toggle only activates, so repeated frames keep both objects active.
        t.enableOnly = true;
        for (int i = 0; i < 2; i++)
        {
            Frame();
            t.Toggle(); Assert.Equal("True True", st());
        }
    }

    [Fact]
    public void KeyboardEventFiresPerKey2PressWhileKey1HeldNotInReverse()
    {
        Probe p = null;
        Scene(() =>
        {
            p = Add<Probe>();
            Add<KeyboardEvent>().Set("key1", KeyCode.LeftControl).Set("key2", KeyCode.S).action = On(p.Hit);
        });
        // Pressing S while LeftControl is held fires once. Pressing S first and then LeftControl
        // does not fire. Releasing and pressing S again with LeftControl still held fires a second
        // time.
        Key(KeyCode.LeftControl, true); Key(KeyCode.S, true); Frame(); Assert.Equal(1, p.n);
        Key(KeyCode.S, false); Key(KeyCode.LeftControl, false);
        Key(KeyCode.S, true); Key(KeyCode.LeftControl, true); Assert.Equal(1, p.n);
        Key(KeyCode.S, false); Key(KeyCode.S, true); Assert.Equal(2, p.n);
    }

    [Fact]
    public void FlowDebugResetsKeysAndTestScriptAddsTestPerSpace()
    {
        PlayerPrefs.SetInt("A", 7); PlayerPrefs.SetInt("TEST", 9);
        FlowDebug fd = null;
        Scene(() =>
        {
            fd = Add<FlowDebug>();
            fd.flowItems.Add(new FlowDebug.FlowItem("A", 5));
            fd.gameObject.AddComponent<FlowDebugTestScript>();
        });
        // Starting FlowDebug sets each listed key's pref to 0, so 7 becomes 0.
        Assert.Equal(0, PlayerPrefs.GetInt("A", -1));
        Frame(); Key(KeyCode.Space, true); Frame();
        // After Space is held across two frames the list holds the A item and two TEST items with
        // status 0, and the TEST pref has been set to 0.
        Assert.Equal("A5 TEST0 TEST0", string.Join(" ", fd.flowItems.Select(i => i.name + i.status)));
        Assert.Equal(0, PlayerPrefs.GetInt("TEST", -1));
    }

    [Fact]
    public void LayerSetterAssignsItsMasksLayerAndMaskUtilsChecksBits()
    {
        LayerSetter s = null;
        Scene(() => s = Add<LayerSetter>().Set("layerMask", (LayerMask)(1 << 11)));
        // A mask with only bit 11 set puts the object on layer 11.
        Frame(); s.SetLayer(); Assert.Equal(11, s.gameObject.layer);
        int mask = LayerMask.GetMask("Unit", "Building");
        // Layer 11 is in the Unit and Building mask and layer 8 is not. In the last case the mask
        // 8 is 1 << 3, so layer 3 is contained.
        Assert.True(LayerMaskUtils.LayerMaskContainsLayer(mask, s.gameObject.layer));
        Assert.False(LayerMaskUtils.LayerMaskContainsLayer(mask, 8));
        Assert.True(LayerMaskUtils.LayerMaskContainsLayer(8, 3));
    }

    [Fact]
    public void TrileanRulesTreatTheFirstArgumentAsTheConstraint()
    {
        var T = new[] { Logic.trilean.mustBeFalse, Logic.trilean.falseOrTrue, Logic.trilean.mustBeTrue };
        System.Func<bool, string> c = b => b ? "T" : "F";
        // As the first argument, mustBeFalse accepts only false, falseOrTrue accepts both and
        // mustBeTrue only true.
        Assert.Equal("FT TT TF", string.Join(" ", T.Select(t => c(Logic.TrileanMatchesBool(t, true)) + c(Logic.TrileanMatchesBool(t, false)))));
        // Trilean against trilean is one-sided: a constraint of mustBeFalse accepts only
        // mustBeFalse, not falseOrTrue, while falseOrTrue as the constraint accepts all three.
        Assert.Equal("TFF TTT FFT", string.Join(" ", T.Select(a => string.Concat(T.Select(b => c(Logic.TrileanMatchesTrilean(a, b)))))));
    }

    [Fact]
    public void EitherPauseStopsTimeBothMustClearAndDoubleSpeedDoubles()
    {
        GameSettings g = null;
        Scene(() => { g = Add<GameSettings>(); g.gameSpeed = 1.5f; g.doubleSpeed = true; });
        // doubleSpeed doubles the set speed, turning 1.5 into 3.
        Frame(); Assert.Equal(3f, g.gameSpeed);
        // A pause from either PC or VR stops time. Resuming one side while the other is still
        // paused leaves timeScale at 0, and only clearing both brings it back to 1.
        g.PauseGamePC(); Frame(); Assert.Equal(0f, Time.timeScale);
        g.PauseGameVR(); g.ResumeGamePC(); Frame(); Assert.Equal(0f, Time.timeScale);
        g.ResumeGameVR(); Frame(); Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ExecuteIfOwnedFiresOnceFiveSecondsAfterStart()
    {
        Probe p = null;
        Scene(() => { p = Add<Probe>(); Add<PhotonView>().gameObject.AddComponent<ExecuteIfOwned>().action = On(p.Hit); });
        // No call by 4.9 s and exactly one by 10.2 s, so the action fires once after the 5 s delay
        // rather than repeatedly.
        Run(4.9f); Assert.Equal(0, p.n);
        Run(5.3f); Assert.Equal(1, p.n);
    }

    [Fact]
    public void OfflineThisClientIsMasterAndSpawnsLocally()
    {
        GameObject crate;
        // The crate is made inside Host.Assets(), as a prefab would be, to serve as the source for
        // Create.
        using (Host.Assets()) crate = new GameObject("Crate");
        Probe m = null, c = null;
        ExecuteOnClients x = null;
        Scene(() =>
        {
            m = Add<Probe>(); c = Add<Probe>(); Add<NetworkSync>();
            x = Add<ExecuteOnClients>().Set("masterAction", On(m.Hit)).Set("clientAction", On(c.Hit));
        });
        // After disconnecting, this client counts as master, so Execute runs only the master
        // action.
        Frame(); PhotonNetwork.Disconnect(); x.Execute();
        Assert.Equal("1 0", m.n + " " + c.n);
        Assert.True(NetworkSync.IsMasterClient && PhotonNetwork.OfflineMode);
        // Create instantiates a local copy named "Crate(Clone)" at the given position.
        var clone = NetworkSync.Create(crate.transform, new Vector3(1, 2, 3), Quaternion.identity);
        Assert.Same(clone.gameObject, GameObject.Find("Crate(Clone)"));
        Near(new Vector3(1, 2, 3), clone.position);
        // Setting PlayingOnline always sets PhotonNetwork.OfflineMode to the opposite value.
        NetworkSync.PlayingOnline = true; Assert.False(PhotonNetwork.OfflineMode);
        NetworkSync.PlayingOnline = false; Assert.True(PhotonNetwork.OfflineMode);
    }

    [Fact]
    public void SetPlayerPropertiesPublishesPrefsAsBooleans()
    {
        PlayerPrefs.SetInt("vrPlayerEnabled", 1); PlayerPrefs.SetInt("pcPlayerEnabled", 2);
        SetPlayerProperties s = null;
        Scene(() => s = Add<SetPlayerProperties>());
        Frame(); s.SetPropertiesFromPlayerPrefs();
        var h = PhotonNetwork.LocalPlayer.CustomProperties;
        // Published values are booleans, and a stored 2 comes out false, so only a stored 1 reads
        // as enabled.
        Assert.Equal(new object[] { true, false, false }, new[] { "vr", "pc", "ai" }.Select(k => h[k + "PlayerEnabled"]));
    }

    [Fact]
    public void DrawLinesExistUntilTheirDuration()
    {
        Draw d = null;
        Scene(() => d = Add<Draw>());
        Frame();
        // The rectangle is centred at (0, 1, 0) with size 2 by 4, so its four edges start at the
        // corners (±1, 1, ±2), after the line's start point.
        d.Line(Vector3.zero, Vector3.one, Color.red, 0.5f);
        d.Rectangle(new Vector3(0, 1, 0), new Vector2(2, 4), Color.red, 1);
        System.Func<LineRenderer[]> lines = Object.FindObjectsOfType<LineRenderer>;
        Assert.Equal(new[] { Vector3.zero, new Vector3(-1, 1, -2), new Vector3(1, 1, -2), new Vector3(1, 1, 2), new Vector3(-1, 1, 2) },
            lines().Select(l => l.GetPosition(0)));
        // The 0.5 s line is gone by 0.55 s, leaving the four rectangle edges, and those are gone
        // by 1.05 s.
        Run(0.45f); Assert.Equal(5, lines().Length);
        Run(0.1f); Assert.Equal(4, lines().Length);
        Run(0.5f); Assert.Empty(lines());
    }

    /// <summary>
    /// Builds a bare Button of size 0.5 by 0.25 for FancyButton to decorate.
    /// </summary>
    static RectTransform Btn()
    {
        var r = (RectTransform)new GameObject("B", typeof(RectTransform), typeof(Button)).transform;
        r.sizeDelta = new Vector2(0.5f, 0.25f);
        return r;
    }

    [Fact]
    public void FancyButtonDecoratesEveryButtonAndScalerCopiesSize()
    {
        GameObject corner, edge;
        using (Host.Assets()) { corner = new GameObject("Corner"); edge = new GameObject("Edge"); }
        // The corner prefab is reached by its resource name, while the edge prefab is assigned as
        // a field.
        Resources.Register("ButtonCornerPrefab", corner);
        RectTransform a = null, b = null, asset;
        using (Host.Assets()) asset = Btn();
        Transform s = null;
        Scene(() =>
        {
            a = Btn(); b = Btn(); b.gameObject.SetActive(false);
            Add<FancyButton>().Set("edgePrefab", edge);
            s = Add<ScaleTransformWithRectParent>().Set("button", a).transform;
        });
        Frame();
        // The inactive button b is decorated too, so every button in the scene is covered. Each
        // gets 16 children: 8 corners at scale 100 and 8 edges with the listed y scales.
        foreach (var r in new[] { a, b })
        {
            var kids = r.Cast<Transform>().ToArray();
            Assert.Equal(16, kids.Length);
            Assert.Equal(8, kids.Count(k => k.name == "Corner(Clone)" && k.localScale == new Vector3(100, 100, 100)));
            Assert.Equal(new[] { 300, 300, 200, 200, 300, 300, 200, 200 },
                kids.Where(k => k.name == "Edge(Clone)").Select(k => Mathf.RoundToInt(k.localScale.y)));
        }
        // The asset button outside the scene gets no children.
        Assert.Equal(0, asset.childCount);
        // The scaler copies the button's size into x and y of its own scale with z = 1, and
        // follows later size changes frame by frame.
        Near(new Vector3(0.5f, 0.25f, 1), s.localScale);
        a.sizeDelta = new Vector2(2, 3); Frame(); Near(new Vector3(2, 3, 1), s.localScale);
    }

    [Fact]
    public void LabelsShowWinnerAndOfflinePlayerName()
    {
        Text win = null;
        TextMesh[] m = null;
        PlayerNameLabel n = null;
        Scene(() =>
        {
            (win = Add<Text>()).gameObject.AddComponent<GameOverWinningPlayerLabel>();
            m = new[] { Add<TextMesh>(), Add<TextMesh>(), Add<TextMesh>() };
            n = Add<PlayerNameLabel>().Set("labelVR", m[0]).Set("labelPC", m[1]).Set("labelSpectator", m[2]);
        });
        Frame();
        win.GetComponent<GameOverWinningPlayerLabel>().UpdateLabel("PC");
        n.UpdateLabel("Bob");
        // The winner label appends " is victorious!!!" to the name, and the name label writes the
        // same name to all three of its TextMesh fields.
        Assert.Equal("PC is victorious!!!", win.text);
        Assert.All(m, t => Assert.Equal("Bob", t.text));
    }

    [Fact]
    public void TownHallDestroyAndTeamStatsTimerLogNoErrors()
    {
        var rc = ScriptableObject.CreateInstance<ResourceControllerScriptableObject>();
        TownHallController th = null;
        Scene(() =>
        {
            th = Add<TownHallController>().Set("resourceController", rc);
            Add<TeamStats>().Set("resourceController", rc).Set("pcPlayerStats", Add<Text>()).Set("vrPlayerStats", Add<Text>()).Set("aiPlayerStats", Add<Text>());
        });
        // The town hall is destroyed while TeamStats keeps running on the same fresh
        // ResourceController, and nothing above a warning may be logged.
        Run(1); Object.Destroy(th.gameObject); Run(0.5f);
        Assert.True(th == null);
        NoErrors();
    }

    [Fact]
    public void PriorityQueueTestLogsHighestPriorityFirstThenEmpty()
    {
        // Only entries logged after this count are compared, since earlier tests and setup also
        // write to the history.
        int from = Debug.history.Count;
        PriorityQueueTest.StartTest();
        Assert.Equal(new[] { "queue.Count = 3", "queue.Peek() = (2.0, 2.0, 3.0)", "queue.Count = 3", "(2.0, 2.0, 3.0)", "queue.Count = 2",
            "(3.0, 2.0, 3.0)", "queue.Count = 1", "(1.0, 2.0, 3.0)", "queue.Count = 0", "Queue is empty", "Null" },
            Debug.history.Skip(from).Select(e => e.Value));
        // The tenth new entry, "Queue is empty", is logged as an error rather than a plain log.
        Assert.Equal(LogType.Error, Debug.history[from + 9].Key);
        var q = new PriorityQueue();
        // Higher priority comes out first, and equal priorities keep insertion order, giving c,
        // then a, then b.
        q.Enqueue("a", 1); q.Enqueue("b", 1); q.Enqueue("c", 2);
        Assert.Equal("cab", "" + q.Dequeue() + q.Dequeue() + q.Dequeue());
    }
}
