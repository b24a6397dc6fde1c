// The start: loads the main menu and runs frames, reading typed lines from standard input in place
// of mouse, keyboard and controllers (see README.md). End of input quits.
using System;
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
        foreach (var player in UnityEngine.Object.FindObjectsOfType<StratPlayer>())
            output.WriteLine("  " + player.Name + ": coins " + player.coins + ", units " + player.units.Count + ", buildings " + player.buildings.Count);
    }
}
