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
            var units = player.units.Where(u => u != null && u.gameObject.activeSelf).Select(u => u.position).ToArray();
            if (units.Length > 0) output.WriteLine("    its units:" + (Where(units, players) ?? " out of view"));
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
    /// box around them, for a drag. Null when no local player sees them.
    /// </summary>
    static string Where(Vector3[] points, StratPlayer[] players)
    {
        var ends = points.Length == 1 ? points : new[]
        {
            new Vector3(points.Min(p => p.x) - 0.5f, points.Average(p => p.y), points.Min(p => p.z) - 0.5f),
            new Vector3(points.Max(p => p.x) + 0.5f, points.Average(p => p.y), points.Max(p => p.z) + 0.5f)
        };
        var where = new List<string>();
        var camera = GameObject.FindWithTag("MainCameraPC");
        if (players.Any(p => p.teamType == StratPlayer.TeamType.PC) && camera != null)
        {
            float tan = Mathf.Tan(camera.GetComponent<Camera>().fieldOfView / 2 * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            var pixels = ends.Select(p => Quaternion.Inverse(camera.transform.rotation) * (p - camera.transform.position))
                .Select(l => new Vector2((l.x / l.z / tan / aspect + 1) * Screen.width / 2, (l.y / l.z / tan + 1) * Screen.height / 2)).ToArray();
            if (pixels.All(s => s.x >= 0 && s.x < Screen.width && s.y >= 0 && s.y < Screen.height))
                where.Add("mouse " + string.Join(" to ", pixels.Select(s => Px(s.x) + " " + Px(s.y))));
        }
        var hand = GameObject.Find("RightHandAnchor");
        if (players.Any(p => p.teamType == StratPlayer.TeamType.VR) && hand != null && ends.All(p => Vector3.Distance(p, hand.transform.position) < 30))
        {
            var turns = ends.Select(p => Quaternion.Inverse(hand.transform.parent.rotation) * (p - hand.transform.position))
                .Select(d => Px(Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg) + " " + Px(-Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg));
            where.Add("hand " + string.Join(" to ", turns));
        }
        return where.Count == 0 ? null : " " + string.Join(", ", where);
    }

    static string Px(float v) { return Mathf.RoundToInt(v).ToString(CultureInfo.InvariantCulture); }
}
