/*
 * Drives the game through text commands given to Program.Run and checks what it prints. It covers
 * PC mouse selection and orders, VR hand selection, PC camera keys and the AI's use of boats.
 * Start loads the menu and issues the presses that begin an offline game with the chosen human
 * side and the AI. It then waits 8 s and returns the look output, which tests search with regular
 * expressions for screen or hand coordinates.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class OrdersTests : GameTest
{
    /// <summary>
    /// Returns everything Program.Run writes for the given newline-separated commands as one
    /// string.
    /// </summary>
    static string Run(string lines)
    {
        var output = new StringWriter();
        Program.Run(new StringReader(lines), output);
        return output.ToString();
    }

    static string Start(string side, string map)
    {
        Host.LoadScene(SceneBuilder.MainMenu);
        Host.Frame(0.05f);
        return Run("press Offline\npress " + side + "PlayerToggle\npress AIPlayerToggle\npress " + map + "\npress Start\nwait 8\nlook");
    }

    static StratPlayer Side(StratPlayer.TeamType t) => Object.FindObjectsOfType<StratPlayer>().Single(p => p.teamType == t);

    [Fact]
    public void PcDragSelectsOwnUnitsAndRightClickSendsThemToTakeAFlag()
    {
        string look = Start("PC", "ProceduralMap");
        // Captures the two printed corners around the PC side's units as "x y" pairs, which are
        // used for the drag.
        var box = Regex.Match(look, @"PC Player: .*\n.*its units: mouse (\d+ \d+) to (\d+ \d+)").Groups;
        var near = Regex.Matches(look, @"Flag of no side, captured 0: mouse (\d+) (\d+)").Cast<Match>() // the nearest to the units
            .OrderBy(m => Mathf.Abs(int.Parse(m.Groups[1].Value) - 990) + Mathf.Abs(int.Parse(m.Groups[2].Value) - 550)).First().Groups;
        // Flag coordinates are joined as "x y" to fit the mouse command.
        string flag = near[1] + " " + near[2];
        Assert.Contains("PCUnitSelector: 10 units selected", Run($"mouse {box[1]}\nmousedown\nmouse {box[2]}\nmouseup\nlook"));
        Run($"press Hut\nmouse {flag}\nmousedown 1\nmouseup 1"); // cancels the building only
        // After the cancelling click no PC unit may have a target.
        Assert.DoesNotContain(Side(StratPlayer.TeamType.PC).units, u => u.GetComponent<UnitController>().HasTarget);
        // A right click on the flag now orders the selected units there. After 20 s the flag must
        // belong to the PC side at 100.
        Assert.Contains("Flag of PC Player, captured 100: mouse " + flag, Run($"mouse {flag}\nmousedown 1\nmouseup 1\nwait 20\nlook"));
    }

    [Fact]
    public void VrTriggerDragSelectsOwnUnitsAndATriggerElsewhereSendsThem()
    {
        var box = Regex.Match(Start("VR", "BakedMap"), @"VR Player: .*\n.*its units: hand (\S+ \S+) to (\S+ \S+)").Groups;
        Assert.Contains("VRUnitSelector: 10 units selected", Run($"hand {box[1]}\nkeydown JoystickButton15\nhand {box[2]}\nkeyup JoystickButton15\nlook"));
        var units = Side(StratPlayer.TeamType.VR).units;
        float z = units.Average(u => u.position.z);
        // A trigger press with the hand at 0 10 sends the selected units. After 4 s each must be
        // more than 4 past their average starting z.
        Run("hand 0 10\nkeydown JoystickButton15\nkeyup JoystickButton15\nwait 4");
        Assert.True(units.All(u => u.position.z > z + 4));
    }

    [Fact]
    public void ArrowKeysMoveThePcView()
    {
        Start("PC", "BakedMap");
        var rig = GameObject.Find("PCCameraRig").transform;
        var at = rig.position;
        // Holding both arrows for 1 s moves the rig 20 to 22 along +x and the same distance along
        // -z.
        Run("keydown RightArrow\nkeydown DownArrow\nwait 1\nkeyup RightArrow\nkeyup DownArrow");
        Assert.InRange(rig.position.x - at.x, 20, 22);
        Assert.InRange(rig.position.z - at.z, -22, -20);
    }

    [Fact]
    public void AiUnitsAskForADockAndRideItsBoatToAFlagAcrossWater()
    {
        PlayerPrefs.SetInt("aiPlayerEnabled", 1);
        Host.LoadScene(SceneBuilder.BakedMap);
        // The only flag lies past the ocean's edge, which counts as land: 20 of water south of the ground.
        foreach (var f in GameObject.FindGameObjectsWithTag("Flag")) f.SetActive(false);
        var flag = Object.Instantiate(SceneBuilder.FlagPrefab, new Vector3(0, 0, -125), Quaternion.identity).GetComponent<FlagController>();
        // The new flag is registered with the resource controller so the AI side can pick it as a
        // target.
        SceneBuilder.ResourceController.AddFlag(flag);
        Host.Run(0.5f);
        var ai = Side(StratPlayer.TeamType.AI);
        // Allows up to 150 s in 0.05 s frames for the AI to take the flag, then checks it built a
        // dock and has a boat.
        for (float t = 0; t < 150 && flag.team.teamID == null; t += 0.05f) Host.Frame(0.05f);
        Assert.Same(ai, flag.team.teamID);
        Assert.NotEmpty(ai.aiBrain.docks);
        Assert.NotEmpty(ai.aiBrain.boats);
    }
}
