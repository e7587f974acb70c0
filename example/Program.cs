/*
 * Runs the game from a text console: loads the scene, prints the usage and the first status, then
 * turns each input line into frames of input. Run parses the numbers and dispatches to Host.Press
 * or Device; when it fails, Main reprints the usage, and after each success Main prints Status.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays Unity's part: loads the scene, then reads one command a line until the input ends,
/// `quit`, or Application.Quit, and prints the state after each.
/// </summary>
public static class Program
{
    const string Usage = "commands: pick N | press back|view|object|night|day|selected|layout|exit | tap X Y | drag X1 Y1 X2 Y2 | pinch D1 D2 | wait S | quit";

    public static void Main()
    {
        var scene = GameScene.Load();
        Console.WriteLine(Usage);
        Console.WriteLine(Status());
        string line;
        // Stops at the end of input, or once Application.Quit sets QuitRequested, for example from
        // the exit button.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Runs of spaces give no empty words, so blank lines are skipped and "tap  1   2"
            // reads as tap 1 2.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            if (words[0] == "quit")
                break;
            Console.WriteLine("> " + line.Trim());
            if (!Run(scene, words))
            {
                Console.WriteLine(Usage);
                continue;
            }
            Console.WriteLine(Status());
        }
    }

    static bool Run(GameScene scene, string[] words)
    {
        // Every argument except press's must parse as an invariant-culture float, so "tap 10,5 20"
        // fails and prints the usage.
        var n = new float[words.Length - 1];
        for (int i = 1; i < words.Length; i++)
            if (words[0] != "press" && !float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i - 1]))
                return false;
        switch (words[0])
        {
            // pick counts from 1: "pick 3" presses the grid's third child; a fraction is
            // truncated, so "pick 2.7" presses the second.
            case "pick" when n.Length == 1:
                if (n[0] < 1 || n[0] > scene.Grid.transform.childCount)
                    return false;
                Host.Press(scene.Grid.transform.GetChild((int)n[0] - 1).gameObject);
                Device.Wait(Device.Step);
                return true;
            // An unknown word falls through to the usage; a known but hidden button is still a
            // valid command, and one frame runs.
            case "press" when words.Length == 2 && scene.Buttons.ContainsKey(words[1]):
                if (!Host.Press(scene.Buttons[words[1]]))
                    Console.WriteLine(words[1] + " is not shown now");
                Device.Wait(Device.Step);
                return true;
            case "tap" when n.Length == 2:
                Device.Tap(new Vector2(n[0], n[1]));
                return true;
            case "drag" when n.Length == 4:
                Device.Drag(new Vector2(n[0], n[1]), new Vector2(n[2], n[3]));
                return true;
            case "pinch" when n.Length == 2:
                Device.Pinch(n[0], n[1]);
                return true;
            // Seconds become whole frames: "wait 1" runs 30, and "wait 0.01" rounds to none.
            case "wait" when n.Length == 1:
                Device.Wait(n[0]);
                return true;
        }
        return false;
    }

    /// <summary>The game state, the camera, and each firework in the scene.</summary>
    static string Status()
    {
        var text = new StringBuilder("state " + MainController.state);
        Camera cam = Camera.main;
        if (cam != null)
            text.Append(" | camera " + cam.transform.position + " angles " + cam.transform.eulerAngles);
        foreach (GameObject pyro in GameObject.FindGameObjectsWithTag("Pyro"))
        {
            var p = pyro.GetComponent<Pyrotechnics>();
            // A firework in layout shows its install state, a lit one shows lit, and the others
            // show only name and position.
            text.Append(" | " + pyro.name + " " + pyro.transform.position + (p.IsLayout ? " layout " + p.InstallState : p.activ ? " lit" : ""));
        }
        return text.ToString();
    }
}
