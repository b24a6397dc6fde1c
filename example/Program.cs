// The start: loads the main menu and runs frames, reading typed lines from standard input in place
// of mouse, keyboard and controllers (see README.md). End of input quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const float FrameTime = 1f / 30f;

    public static int Main()
    {
        SceneBuilder.RegisterAll();
        Host.RealTime = true;
        Host.LoadScene(SceneBuilder.MainMenu);
        Host.Frame(FrameTime);
        Run(Console.In, Console.Out);
        Host.Quit();
        return 0;
    }

    /// <summary>Carries out the typed lines; each but wait and look is followed by one frame.</summary>
    public static void Run(TextReader input, TextWriter output)
    {
        string line;
        while (!Host.QuitRequested && (line = input.ReadLine()) != null)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            string rest = string.Join(" ", words.Skip(1));
            switch (words[0].ToLowerInvariant())
            {
                case "press": Press(rest, output); break;
                case "mouse": Input.SetMousePosition(new Vector3(F(words[1]), F(words[2]), 0)); break;
                case "keydown": Key(words[1], true, output); break;
                case "keyup": Key(words[1], false, output); break;
                case "mousedown": Input.SetMouseButton(words.Length > 1 ? int.Parse(words[1]) : 0, true); break;
                case "mouseup": Input.SetMouseButton(words.Length > 1 ? int.Parse(words[1]) : 0, false); break;
                case "axis": Input.SetAxis(words[1], F(words[2])); break;
                case "hand": Hand(F(words[1]), F(words[2]), output); break;
                case "wait": Host.Run(F(words[1]), FrameTime); continue;
                case "look": Look(output); continue;
                default: output.WriteLine("Unknown line: " + line); continue;
            }
            Host.Frame(FrameTime);
        }
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void Key(string name, bool down, TextWriter output)
    {
        KeyCode key;
        if (Enum.TryParse(name, true, out key)) Input.SetKey(key, down);
        else output.WriteLine("Unknown key: " + name);
    }

    /// <summary>Turns the VR controller, standing in for the headset's tracking.</summary>
    static void Hand(float yaw, float pitch, TextWriter output)
    {
        var hand = GameObject.Find("RightHandAnchor");
        if (hand == null) output.WriteLine("No VR controller on screen");
        else hand.transform.localRotation = Quaternion.Euler(pitch, yaw, 0);
    }

    static void Press(string name, TextWriter output)
    {
        var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.interactable
            && (b.name == name || b.GetComponentsInChildren<Text>().Any(t => t.text == name)));
        if (button == null) output.WriteLine("No button " + name + " on screen");
        else button.onClick.Invoke();
    }

    /// <summary>What the screen would show: the active labels, the buttons, and each side's state.</summary>
    public static void Look(TextWriter output)
    {
        output.WriteLine("Scene: " + Host.ActiveSceneName);
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
            if (text.text != "") output.WriteLine("  " + text.name + ": " + text.text);
        foreach (var text in UnityEngine.Object.FindObjectsOfType<TextMesh>())
            if (text.text != "") output.WriteLine("  " + text.name + ": " + text.text);
        var buttons = UnityEngine.Object.FindObjectsOfType<Button>().Select(b => "[" + b.name + "]").ToArray();
        if (buttons.Length > 0) output.WriteLine("  Buttons: " + string.Join(" ", buttons));
        var players = UnityEngine.Object.FindObjectsOfType<StratPlayer>();
        var flags = UnityEngine.Object.FindObjectsOfType<FlagController>();
        foreach (var player in players)
        {
            output.WriteLine("  " + player.Name + ": coins " + player.coins + ", units " + player.units.Count + ", buildings " + player.buildings.Count
                + ", flags " + flags.Count(f => f.team.teamID == player));
            var boats = player.units.Where(u => u != null && u.GetComponent<Transport>() != null).ToArray();
            if (boats.Length > 0) output.WriteLine("    boats " + boats.Length + ", units aboard " + boats.Sum(b => b.GetComponent<Transport>().passengers.Count));
            if (player.buildings.Count > 0) output.WriteLine("    its buildings: " + string.Join(", ", player.buildings.Where(b => b != null)
                .GroupBy(b => b.name.Replace("(Clone)", "")).Select(g => g.Key + " " + g.Count())));
            var units = player.units.Where(u => u != null && u.gameObject.activeSelf).Select(u => u.position).ToArray();
            if (units.Length > 0) output.WriteLine("    its units:" + (Where(units, players) ?? OutOfView(units, players)));
        }
        foreach (var flag in flags)
        {
            string where = Where(new[] { flag.transform.position }, players);
            if (where != null) output.WriteLine("  Flag of " + (flag.team.teamID == null ? "no side" : flag.team.teamID.Name) + ", captured " + flag.captured + ":" + where);
        }
        foreach (var selector in UnityEngine.Object.FindObjectsOfType<UnitSelector>())
            if (selector.selectedUnits.Any(u => u != null)) output.WriteLine("  " + selector.name + ": " + selector.selectedUnits.Count(u => u != null) + " units selected");
    }

    /// <summary>
    /// Where points lie for the local players, as the lines that point there: the mouse on the PC
    /// screen and the VR controller's turn (within 30 of it). Several points give the corners of a
    /// box around those in sight, for a drag. Null when no local player sees any.
    /// </summary>
    static string Where(Vector3[] points, StratPlayer[] players)
    {
        var where = new List<string>();
        var camera = GameObject.FindWithTag("MainCameraPC");
        if (players.Any(p => p.teamType == StratPlayer.TeamType.PC) && camera != null)
        {
            float tan = Mathf.Tan(camera.GetComponent<Camera>().fieldOfView / 2 * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            Func<Vector3, Vector2> pixel = p =>
            {
                var l = Quaternion.Inverse(camera.transform.rotation) * (p - camera.transform.position);
                return new Vector2((l.x / l.z / tan / aspect + 1) * Screen.width / 2, (l.y / l.z / tan + 1) * Screen.height / 2);
            };
            var seen = points.Where(p => { var s = pixel(p); return s.x >= 0 && s.x < Screen.width && s.y >= 0 && s.y < Screen.height; }).ToArray();
            if (seen.Length > 0) where.Add("mouse " + string.Join(" to ", Ends(seen).Select(p => Px(pixel(p).x) + " " + Px(pixel(p).y))) + Of(seen, points));
        }
        var hand = GameObject.Find("RightHandAnchor");
        if (players.Any(p => p.teamType == StratPlayer.TeamType.VR) && hand != null)
        {
            var seen = points.Where(p => Vector3.Distance(p, hand.transform.position) < 30).ToArray();
            var turns = Ends(seen).Select(p => Quaternion.Inverse(hand.transform.parent.rotation) * (p - hand.transform.position))
                .Select(d => Px(Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg) + " " + Px(-Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg));
            if (seen.Length > 0) where.Add("hand " + string.Join(" to ", turns) + Of(seen, points));
        }
        return where.Count == 0 ? null : " " + string.Join(", ", where);
    }

    /// <summary>One point, or the corners of the ground box around several, half a unit wider.</summary>
    static Vector3[] Ends(Vector3[] points)
    {
        if (points.Length < 2) return points;
        float y = points.Average(p => p.y);
        return new[]
        {
            new Vector3(points.Min(p => p.x) - 0.5f, y, points.Min(p => p.z) - 0.5f),
            new Vector3(points.Max(p => p.x) + 0.5f, y, points.Max(p => p.z) + 0.5f)
        };
    }

    static string Of(Vector3[] seen, Vector3[] points) { return seen.Length < points.Length ? " (" + seen.Length + " of " + points.Length + ")" : ""; }

    /// <summary>How far the PC view must go to reach points it can't see (the arrow keys move it 20 a second).</summary>
    static string OutOfView(Vector3[] points, StratPlayer[] players)
    {
        var rig = GameObject.Find("PCCameraRig");
        if (rig == null || !players.Any(p => p.teamType == StratPlayer.TeamType.PC)) return " out of view";
        var d = points.Aggregate(Vector3.zero, (a, b) => a + b) / points.Length - rig.transform.position;
        return " out of view, " + Px(Mathf.Abs(d.x)) + (d.x < 0 ? " left" : " right") + " and " + Px(Mathf.Abs(d.z)) + (d.z < 0 ? " down" : " up") + " of the PC view";
    }

    static string Px(float v) { return Mathf.RoundToInt(v).ToString(CultureInfo.InvariantCulture); }
}
