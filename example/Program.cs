// The start: stands in for the engine's player. It boots the game (initializers, the main scene
// built by Scene.cs, the first frame), then reads commands from standard input, one a line:
// wait S, tap, click NAME, type NAME TEXT, pause, resume, look, quit. Standard output is the screen.
// dotnet run --project example -- [--platform Android|IPhonePlayer|LinuxPlayer] [--prefs FILE] [--seed N]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Returns 2 after printing the usage line for any bad argument, and 0 once the command loop
    /// ends.
    /// </summary>
    static int Main(string[] args)
    {
        RuntimePlatform platform = RuntimePlatform.Android;
        string prefs = "tapcar.prefs";
        // Without --seed the tick count seeds Random, so two runs differ unless the same seed is
        // given.
        int seed = Environment.TickCount;
        // Arguments are read as flag and value pairs. "--seed 7 --prefs a.prefs" gives seed 7 and
        // prefs file "a.prefs". A flag at the end with nothing after it gets a null value and
        // fails its own check.
        for (int i = 0; i < args.Length; i += 2)
        {
            string value = i + 1 < args.Length ? args[i + 1] : null;
            if (args[i] == "--platform" && value is "Android" or "IPhonePlayer" or "LinuxPlayer")
            {
                platform = Enum.Parse<RuntimePlatform>(value);
            }
            else if (args[i] == "--prefs" && value != null)
            {
                prefs = value;
            }
            else if (!(args[i] == "--seed" && int.TryParse(value, out seed)))
            {
                Console.Error.WriteLine("usage: Example [--platform Android|IPhonePlayer|LinuxPlayer] [--prefs FILE] [--seed N]");
                return 2;
            }
        }

        // The player formats numbers in the invariant culture; the system language stays in the UI culture.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Platform, prefs file and random state are all set before any game code runs, so the
        // first initializers already see them.
        EngineHost.SetPlatform(platform);
        EngineHost.SetPrefsFile(prefs);
        UnityEngine.Random.InitState(seed);
        // The game's assembly is found through one of its types; its initializers are looked up
        // there.
        Assembly game = typeof(PriroMex.Neuron).Assembly;
        EngineHost.RunInitializers(game, RuntimeInitializeLoadType.BeforeSceneLoad);
        // BuildPrefabs reads DataBase.instance, so it must come after the BeforeSceneLoad
        // initializers. The prefabs are built before the scene objects, and all of these are made
        // between BeginSceneLoad and EndSceneLoad.
        EngineHost.BeginSceneLoad();
        Scene.BuildPrefabs();
        Scene.Build();
        EngineHost.EndSceneLoad();
        EngineHost.RunInitializers(game, RuntimeInitializeLoadType.AfterSceneLoad);
        // One frame is stepped before the first command is read, so a first "look" shows the game
        // after a frame.
        EngineHost.Step();

        string line;
        // End of input stops the loop just as "quit" does, and Quit still runs.
        while ((line = Console.ReadLine()) != null)
        {
            // The first word is the command and the trimmed remainder is its argument. "type
            // InputField 12" gives command "type" and rest "InputField 12".
            string command = line.Trim();
            string rest = "";
            int space = command.IndexOf(' ');
            if (space >= 0)
            {
                rest = command.Substring(space + 1).Trim();
                command = command.Substring(0, space);
            }
            if (command == "")
            {
                continue;
            }
            if (command == "quit" && rest == "")
            {
                break;
            }
            else if (command == "wait" && double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds) && seconds >= 0)
            {
                // Time is counted at 60 frames a second. "wait 0.5" steps 30 frames, "wait 0.01"
                // rounds 0.6 up to 1 frame, and "wait 0.005" rounds 0.3 down to no frame.
                for (long frame = (long)Math.Round(seconds * 60); frame > 0; frame--)
                {
                    EngineHost.Step();
                }
            }
            else if (command == "tap" && rest == "")
            {
                // A tap is a press at the screen's center, followed by one frame so the game can
                // see it.
                EngineHost.Press(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
                EngineHost.Step();
            }
            else if (command == "click" && rest != "")
            {
                Click(rest);
            }
            else if (command == "type" && rest != "")
            {
                space = rest.IndexOf(' ');
                // The field name is the first word and the text is everything after it, spaces
                // included. "type InputField" alone types "".
                TypeInto(space < 0 ? rest : rest.Substring(0, space), space < 0 ? "" : rest.Substring(space + 1));
            }
            else if (command is "pause" or "resume" && rest == "")
            {
                // "pause" sends true and "resume" sends false, each followed by one frame.
                EngineHost.SendApplicationPause(command == "pause");
                EngineHost.Step();
            }
            else if (command == "look" && rest == "")
            {
                Look();
            }
            else
            {
                // Malformed forms of known commands also land here, for example "quit now", "wait
                // -1" or "wait x".
                Console.WriteLine("unknown command: " + line.Trim());
            }
        }
        EngineHost.Quit();
        return 0;
    }

    /// <summary>
    /// The first matching object with a pressable Button is clicked. When two objects are named
    /// "okBtn" and only one is shown, the shown one is clicked. When none can be pressed, the
    /// reason given is that of the first Button among the matches.
    /// </summary>
    static void Click(string name)
    {
        List<GameObject> found = Named(name).ToList();
        Button button = found.Select(go => go.GetComponent<Button>()).FirstOrDefault(b => b != null && WhyNot(b) == null);
        if (button == null)
        {
            Button first = found.Select(go => go.GetComponent<Button>()).FirstOrDefault(b => b != null);
            string why = found.Count == 0 ? "not found" : first == null ? "not a button" : WhyNot(first);
            Console.WriteLine("cannot click " + name + ": " + why);
            return;
        }
        // The listeners run inside Handle, so one that throws is logged and the loop keeps reading
        // commands.
        Handle(() => button.onClick.Invoke());
        EngineHost.Step();
    }

    static void TypeInto(string name, string text)
    {
        List<InputField> found = Named(name).Select(go => go.GetComponent<InputField>()).Where(f => f != null).ToList();
        // Only a shown field takes text. Fields that exist but are all hidden give "hidden".
        InputField field = found.FirstOrDefault(f => Shown(f.gameObject));
        if (field == null)
        {
            Console.WriteLine("cannot type " + name + ": " + (found.Count == 0 ? "not found" : "hidden"));
            return;
        }
        // The text is set before onEndEdit fires, because Scene's listener ignores the string it
        // is passed and reads the field itself.
        field.text = text;
        Handle(() => field.onEndEdit.Invoke(text));
        EngineHost.Step();
    }

    // As the engine's event system does, an exception in a handler is logged and play goes on.
    static void Handle(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Prints five sections in a fixed order: texts, buttons, panels, effects and colliders. Within
    /// each section, objects follow the order of AllGameObjects.
    /// </summary>
    static void Look()
    {
        Console.WriteLine("=== look");
        List<GameObject> all = EngineHost.AllGameObjects().ToList();
        foreach (GameObject go in all.Where(Shown))
        {
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                Console.WriteLine("text " + go.name + ": " + text.text);
            }
            TextMeshPro mesh = go.GetComponent<TextMeshPro>();
            if (mesh != null && mesh.enabled && !string.IsNullOrEmpty(mesh.text))
            {
                Console.WriteLine("text " + go.name + ": " + mesh.text);
            }
        }
        // After each pressable button come the names of its enabled Image children. A switch with
        // "on" enabled prints "(on)"; a button whose image children are all disabled prints "()".
        foreach (GameObject go in all)
        {
            Button button = go.GetComponent<Button>();
            if (button != null && WhyNot(button) == null)
            {
                List<Image> images = Enumerable.Range(0, go.transform.childCount)
                    .Select(i => go.transform.GetChild(i).gameObject.GetComponent<Image>()).Where(image => image != null).ToList();
                string shown = string.Join(" ", images.Where(image => image.enabled).Select(image => image.gameObject.name));
                Console.WriteLine("button " + go.name + (images.Count > 0 ? " (" + shown + ")" : ""));
            }
        }
        foreach (GameObject go in all)
        {
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null && group.alpha > 0 && Shown(go))
            {
                Console.WriteLine("panel " + go.name);
            }
        }
        foreach (GameObject go in all)
        {
            ParticleSystem particles = go.GetComponent<ParticleSystem>();
            if (particles != null && particles.isPlaying && go.activeInHierarchy)
            {
                // Effects are named by their parent, because Scene puts each ParticleSystem on a
                // "particles" child under "fail", "win" or "new". This line therefore prints
                // "effect win".
                Console.WriteLine("effect " + (go.transform.parent != null ? go.transform.parent.gameObject.name : go.name));
            }
        }
        foreach (GameObject go in all)
        {
            BoxCollider2D box = go.GetComponent<BoxCollider2D>();
            if (box != null && box.enabled && go.activeInHierarchy)
            {
                Vector3 p = go.transform.position;
                // Positions are rounded to whole units. Right after the build, the chase car's
                // collider prints as "-250 0".
                Console.WriteLine("collider " + go.name + " " + (int)Math.Round(p.x) + " " + (int)Math.Round(p.y));
            }
        }
    }

    // Live objects whose name, or path from the root ("SettingsBar/panel/SoundButton"), matches.
    static IEnumerable<GameObject> Named(string name)
    {
        // Each object's full path is built by walking up its parents.
        foreach (GameObject go in EngineHost.AllGameObjects())
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                path = t.gameObject.name + "/" + path;
            }
            // A name matches on whole path segments, case-sensitively. "panel/SoundButton" matches
            // "SettingsBar/panel/SoundButton", but "Button" does not match it. "background"
            // matches under both SettingsBar and DealPopup.
            if (("/" + path).EndsWith("/" + name, StringComparison.Ordinal))
            {
                yield return go;
            }
        }
    }

    // Why a player could not press this button now, or null if they could.
    static string WhyNot(Button button)
    {
        // The checks run in order, so a button that is both hidden and disabled reports "hidden".
        if (!Shown(button.gameObject))
        {
            return "hidden";
        }
        if (!button.enabled)
        {
            return "disabled";
        }
        if (!button.interactable || Groups(button.gameObject).Any(g => !g.interactable || !g.blocksRaycasts))
        {
            return "not interactable";
        }
        return null;
    }

    static bool Shown(GameObject go)
    {
        // Each group's alpha is checked on its own, not multiplied. An object at alpha 0.5 under a
        // parent group at 0.5 still counts as shown.
        return go.activeInHierarchy && !Groups(go).Any(g => g.alpha <= 0);
    }

    // The CanvasGroups on the object and above it.
    static IEnumerable<CanvasGroup> Groups(GameObject go)
    {
        // The walk starts at the object itself, so its own CanvasGroup counts too.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();
            if (group != null)
            {
                yield return group;
            }
        }
    }
}
