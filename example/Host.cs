// Does the Unity editor's part for the game's scripts: builds the scenes by build index, runs the
// frames and turns each typed line into a button press.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Every object of the open scene, in the order it was added. Print walks it in this order, and
/// Destroy removes from it through the hook set in the constructor.
/// </summary>
public class Host
{
    public readonly List<GameObject> Scene = new List<GameObject>();
    /// <summary>
    /// Set through the Application.Quit hook. Run and Main stop once it is true, but Frame itself
    /// never checks it.
    /// </summary>
    public bool Quit;

    private readonly TextWriter output;
    private readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
    /// <summary>
    /// The last printed state of each object: its name, or its name and text, or null while it is
    /// inactive. Print compares against it so that only changes are written.
    /// </summary>
    private readonly Dictionary<GameObject, string> shown = new Dictionary<GameObject, string>();
    /// <summary>
    /// A build index asked for through SceneManager.LoadScene during a frame. Frame builds that
    /// scene after printing, and a later request in the same frame replaces an earlier one.
    /// </summary>
    private int? next;

    public Host(TextWriter output)
    {
        this.output = output;
        // The hooks are static, so the Host built last receives all of them. Destroying a
        // component casts to null, and removing null changes nothing, so only whole objects leave
        // the scene.
        UnityEngine.Object.Destroyed = obj => Scene.Remove(obj as GameObject);
        Application.Quitting = () => Quit = true;
        SceneManager.Loading = index => next = index;
        // The menu is built here but gets no frame, so its scripts have not started until the
        // first Frame.
        Load(0);
    }

    public static void Main()
    {
        var host = new Host(Console.Out);
        // Twenty seconds is 1200 frames at the fixed 60 a second, or fewer if a script quits.
        host.Run(20);
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
        {
            host.Press(line);
            host.Run(20);
        }
    }

    // Calls the public method that the line names on a script of the open scene.
    public void Press(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Each word after the first becomes an int when it parses and otherwise stays a string.
        // "BetChange 250" gives the name BetChange and the single argument 250.
        var args = words.Skip(1).Select(word => int.TryParse(word, out var number) ? (object)number : word).ToArray();
        foreach (var script in Scripts())
        {
            // Only public methods declared on the script's own class count, and the first script
            // in scene order with a match is called. An empty line looks up an empty name, which
            // finds nothing.
            var method = script.GetType().GetMethod(words.FirstOrDefault() ?? "", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            // A word that is not a number, or a wrong count of words, skips the script, so such a
            // line ends with the message below.
            if (method != null && method.GetParameters().Length == args.Length && args.All(arg => arg is int))
            {
                method.Invoke(script, args);
                return;
            }
        }
        output.WriteLine("No button \"" + line + "\" in this scene");
    }

    public void Run(float seconds)
    {
        // The count is compared as a float, so a fraction of a frame rounds up: Run(0.01) still
        // runs one frame, and Run(5) runs 300.
        for (var frame = 0; frame < seconds * 60 && !Quit; frame++)
        {
            Frame();
        }
    }

    public void Frame()
    {
        Time.deltaTime = 1f / 60;
        // Start runs once per script, just before its first Update in the same pass. The list is
        // taken before the loop, so objects that Update activates or adds wait for the next frame
        // here.
        foreach (var script in Scripts())
        {
            if (started.Add(script))
            {
                Call(script, "Start");
            }
            Call(script, "Update");
        }
        // A fresh list, so the routines of objects activated during Update already advance in this
        // frame.
        foreach (var script in Scripts())
        {
            // The keys are copied so that a routine starting another one during MoveNext does not
            // break the loop. The new routine first runs next frame.
            foreach (var routine in script.Routines.Keys.ToList())
            {
                // A routine that has ended waits for ever.
                if ((script.Routines[routine] -= Time.deltaTime) <= 0)
                {
                    // A new routine waits 0, so it runs to its first yield in its first frame.
                    // Yielding new WaitForSeconds(0.5) then sets 0.5, which 30 steps of 1/60 bring
                    // to zero. Any other yielded value waits 0 and resumes next frame. Time that
                    // overshoots below zero is dropped, not carried into the next wait.
                    script.Routines[routine] = routine.MoveNext() ? (routine.Current as WaitForSeconds)?.seconds ?? 0 : float.MaxValue;
                }
            }
        }
        // Printing comes before the load, so the frame's changes are reported against the old
        // scene. Load then clears shown, so the old objects are not reported as destroyed.
        Print();
        if (next != null)
        {
            Load(next.Value);
            next = null;
        }
    }

    private List<MonoBehaviour> Scripts()
    {
        // Scripts on inactive objects get no Start, no Update and no routine steps. The copy lets
        // scripts add or destroy objects while the caller loops.
        return Scene.Where(obj => obj.activeSelf).SelectMany(obj => obj.Components).OfType<MonoBehaviour>().ToList();
    }

    private static void Call(MonoBehaviour script, string name)
    {
        // Only non-public Start and Update methods are found; a script without one is skipped.
        script.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(script, null);
    }

    // Prints each object that appears, hides or is destroyed and each text that changes.
    private void Print()
    {
        // Objects still in shown but no longer in the scene, which Destroy removed, are reported
        // and forgotten.
        foreach (var gone in shown.Keys.Except(Scene).ToList())
        {
            output.WriteLine(gone.name + ": destroyed");
            shown.Remove(gone);
        }
        foreach (var obj in Scene)
        {
            var text = obj.GetComponent<TextMeshProUGUI>()?.text;
            var state = obj.activeSelf ? (text == null ? obj.name : obj.name + ": " + text) : null;
            shown.TryGetValue(obj, out var before);
            // An object first seen while inactive prints nothing, since both states are null.
            // Showing the countdown with 3 prints "Countdown: 3", and hiding it prints "Countdown:
            // hidden".
            if (state != before)
            {
                output.WriteLine(state ?? obj.name + ": hidden");
            }
            shown[obj] = state;
        }
    }

    // Builds the scene of a build index as the editor holds it, with the scripts' fields wired.
    private void Load(int index)
    {
        Scene.Clear();
        shown.Clear();
        // The root object is named after the scene, which is how the tests tell scenes apart. Any
        // index other than 0 to 2 throws here.
        var root = Add(new[] { "Main menu", "Betting", "Race" }[index], true);
        var transition = root.AddComponent<Transition>();
        if (index == 0)
        {
            root.AddComponent<MainMenuScript>();
            transition.Scene1 = 1;
        }
        else if (index == 1)
        {
            var betting = root.AddComponent<BettingManager>();
            betting.Cards = Enumerable.Range(1, 4).Select(card => Add("Card " + card, false)).ToArray();
            betting.BetText = Text("Bet", "0", true);
            betting.CoinsText = Text("Coins", "", true);
            transition.Scene1 = 2;
        }
        else
        {
            var game = root.AddComponent<GameManager>();
            game.countdownText = Text("Countdown", "", false);
            game.FinishText = Text("Finish", "", false);
            game.FinishMessage = game.FinishText.gameObject;
            // The line spans the four lanes, between the horses' start and x 2200.
            game.FinishLine = Add("Finish line", true);
            game.FinishLine.transform.position = new Vector3(2000, 150, 0);
            game.FinishLine.AddComponent<Collider2D>().size = new Vector3(10, 400, 0);
            game.Horses = new GameObject[4];
            for (var lane = 0; lane < 4; lane++)
            {
                game.Horses[lane] = Add("Horse " + (lane + 1), true);
                // Lane 0 is named Horse 1 and sits at y 0; lane 3 sits at y 300.
                game.Horses[lane].transform.position = new Vector3(0, lane * 100, 0);
                game.Horses[lane].AddComponent<Animator>();
                // Against the line's box, a horse touches while its x is between 1945 and 2055,
                // because twice the gap must stay under 100 plus 10.
                game.Horses[lane].AddComponent<Collider2D>().size = new Vector3(100, 80, 0);
            }
            transition.Scene1 = 1;
        }
    }

    private GameObject Add(string name, bool active)
    {
        var obj = new GameObject(name);
        obj.SetActive(active);
        Scene.Add(obj);
        return obj;
    }

    private TextMeshProUGUI Text(string name, string text, bool active)
    {
        var label = Add(name, active).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }
}
