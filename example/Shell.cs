/*
 * Drives the running scene one text command at a time, standing in for a player's taps, keys,
 * mouse and ball collisions. Execute splits the line and hands the words to Run, which dispatches
 * on the first word. Most commands set an input or call a method, then advance one frame with
 * Host.Step; wait, screen and quit manage frames themselves. The `listed` field is the state the
 * commands share: Screen refills it with the numbered objects that have an enabled collider, and
 * over, hit and tap Type[N] refer to those numbers. Tap resolves a component type and a public
 * method by name, converts the text arguments, updates any bound UI element first and then invokes
 * the method.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Alpha;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The console's part of the host: runs one command line against the running scene, as a player's
/// taps, keys, mouse and the physics would.
/// </summary>
public class Shell
{
    /// <summary>
    /// This is printed for any first word that Run does not know.
    /// </summary>
    private const string Usage = "commands: tap Type[N].Method [args] | key NAME | mouse N | scroll VALUE | over INDEX [N] [KEY] | hit INDEX"
        + " | wait SECONDS | pause | resume | screen | quit";

    /// <summary>
    /// The numbers stay those of the last Screen even if objects have since appeared or been
    /// destroyed; Listed fills the list lazily when it is empty.
    /// </summary>
    private List<GameObject> listed = new List<GameObject>();

    /// <summary>True once `quit` ran or the game asked to quit.</summary>
    public bool Done { get; private set; }

    /// <summary>Runs one command, then one frame (except after screen, wait and quit).</summary>
    public void Execute(string line)
    {
        // Words are split on spaces and tabs with empty entries dropped, so a blank line does
        // nothing; after Done, every line is ignored.
        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || Done)
        {
            return;
        }
        // A bad command never stops the shell. For example, a bare "key" makes w[1] throw
        // IndexOutOfRangeException, which is printed as "error: IndexOutOfRangeException: ...".
        try
        {
            Run(words);
        }
        catch (Exception e)
        {
            // Reflection wraps exceptions thrown inside an invoked method; peeling off every
            // wrapper prints the handler's own exception.
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
        }
        // This is checked after each command, so a quit the game asked for during that command
        // ends the shell right after it.
        if (Host.QuitRequested && !Done)
        {
            Host.Quit();
            Done = true;
        }
    }

    private void Run(string[] w)
    {
        // Cases that break share the single Host.Step at the end; cases that return either step
        // themselves or not at all.
        switch (w[0])
        {
            case "tap":
                Tap(w[1], w.Skip(2).ToArray());
                break;
            case "key":
                Key(w[1]);
                break;
            case "mouse":
                // The button is held for exactly one Host.Step and released after it.
                Input.SetMouseButton(Int(w[1]), true);
                Host.Step();
                Input.SetMouseButton(Int(w[1]), false);
                return;
            case "scroll":
                // The value is parsed with the invariant culture, so "0.5" reads the same on any
                // locale; the axis goes back to 0 after the frame.
                Input.SetAxis("Mouse ScrollWheel", float.Parse(w[1], CultureInfo.InvariantCulture));
                Host.Step();
                Input.SetAxis("Mouse ScrollWheel", 0f);
                return;
            case "over":
                // Over runs its own frame, so no further step follows.
                Over(Listed(w[1]), w.Skip(2).ToArray());
                return;
            case "hit":
                Hit(Listed(w[1]));
                break;
            case "wait":
                Host.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
                return;
            case "pause":
            case "resume":
                // One call serves both words; its argument is true only for "pause".
                Host.Pause(w[0] == "pause");
                break;
            case "screen":
                Screen();
                return;
            case "quit":
                Host.Quit();
                Done = true;
                return;
            default:
                Console.WriteLine(Usage);
                return;
        }
        Host.Step();
    }

    private static int Int(string s)
    {
        return int.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>Releases a key in the next frame: a KeyCode name (Escape) or a character ([, ]).</summary>
    private static void Key(string name)
    {
        // A single character always goes to the string overload, even "A". Longer names are
        // matched to KeyCode ignoring case, so "escape" works. Enum.TryParse also accepts digit
        // strings, so "12" is taken as the KeyCode with that numeric value.
        if (name.Length > 1 && Enum.TryParse(name, true, out KeyCode code))
        {
            Input.SetKeyUp(code);
        }
        else
        {
            Input.SetKeyUp(name);
        }
    }

    /// <summary>The object listed under that number by the last `screen` (or by the list as it is now, before any).</summary>
    private GameObject Listed(string index)
    {
        int i = Int(index);
        // Before any screen, the list is built from the current colliders, so numbers can still be
        // used.
        if (listed.Count == 0)
        {
            listed = Colliders();
        }
        // Unity's null check also catches objects destroyed since the list was made.
        if (i < 0 || i >= listed.Count || listed[i] == null)
        {
            throw new ArgumentException("no object " + index + " in the last screen's list");
        }
        return listed[i];
    }

    /// <summary>One frame with the mouse over the object: buttons held and keys released in that frame.</summary>
    private static void Over(GameObject target, string[] extra)
    {
        var buttons = new List<int>();
        foreach (string s in extra)
        {
            // Each extra word that parses as an integer is a mouse button held for the frame; any
            // other word is a key released. For example, "over 3 0 Escape" holds button 0 and
            // releases Escape over object 3.
            if (int.TryParse(s, out int b))
            {
                buttons.Add(b);
                Input.SetMouseButton(b, true);
            }
            else
            {
                Key(s);
            }
        }
        Action hook = null;
        // The hook is declared first so the lambda can remove itself. It therefore runs once, on
        // the first Host.OnUpdate, and sends OnMouseOver to the target in that frame.
        hook = () =>
        {
            Host.OnUpdate -= hook;
            target.SendMessage("OnMouseOver");
        };
        Host.OnUpdate += hook;
        Host.Step();
        // Buttons are let go only after the step, so they are held throughout it.
        buttons.ForEach(b => Input.SetMouseButton(b, false));
    }

    /// <summary>The first ball in flight collides with (or triggers) the object.</summary>
    private static void Hit(GameObject target)
    {
        // Picks the first ball in BallList order that is not null and still moving; Run adds one
        // step after the collision.
        Ball ball = Singleton<GameManager>.Instance.BallList.FirstOrDefault(b => b != null && b.IsMove);
        if (ball == null)
        {
            throw new InvalidOperationException("no ball in flight");
        }
        Host.Collide(ball.gameObject, target);
    }

    /// <summary>Calls a public method on the active component of that type (or of the listed object N), as a UI element would.</summary>
    private void Tap(string call, string[] args)
    {
        // The last dot splits type from method, so "BNB.SpriteManager.Foo" keeps the namespace. A
        // call without any dot makes Substring throw, and that is reported as an error.
        int dot = call.LastIndexOf('.');
        string typeName = call.Substring(0, dot);
        string method = call.Substring(dot + 1);
        GameObject on = null;
        int bracket = typeName.IndexOf('[');
        // "LevelWidget[3].OnClick" targets object 3 of the last screen: the index is the text
        // between the brackets, and the type name drops the bracket part.
        if (bracket > 0 && typeName.EndsWith("]"))
        {
            on = Listed(typeName.Substring(bracket + 1, typeName.Length - bracket - 2));
            typeName = typeName.Substring(0, bracket);
        }
        Type type = FindType(typeName) ?? throw new ArgumentException("no component type " + typeName);
        // With an index, the component comes from that object and may be null; otherwise it is
        // taken from the first active scene object carrying the type, in Host.SceneObjects order.
        Component target = on != null ? on.GetComponent(type)
            : Host.SceneObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        // Instance methods count only when a target was found. Among overloads, the one whose
        // parameter count is closest to the number of words wins, with ties going to the earlier
        // one in GetMethods order. For example, one word with overloads of 0 and 2 parameters is a
        // tie, so the first listed is used.
        MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(x => x.Name == method && (x.IsStatic || target != null))
            .OrderBy(x => Math.Abs(x.GetParameters().Length - args.Length)).FirstOrDefault();
        if (m == null)
        {
            throw new ArgumentException(target == null ? "no active " + typeName : "no method " + call);
        }
        ParameterInfo[] ps = m.GetParameters();
        // Extra words are joined into a trailing string parameter: with (int, string) and the
        // words "3 a b", the arguments become "3" and "a b".
        if (ps.Length > 0 && args.Length > ps.Length && ps[ps.Length - 1].ParameterType == typeof(string))
        {
            args = args.Take(ps.Length - 1).Append(string.Join(" ", args.Skip(ps.Length - 1))).ToArray();
        }
        var values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            Type t = ps[i].ParameterType;
            // A missing argument takes the declared default, otherwise 0 or false for value types
            // and null for reference types.
            values[i] = i < args.Length ? Convert(args[i], t)
                : ps[i].HasDefaultValue ? ps[i].DefaultValue : t.IsValueType ? Activator.CreateInstance(t) : null;
        }
        // Bindings maps "Type.Method" to the element a handler reads. The element is found first
        // as a field of the target by that name, or else as a scene object by that name, and it is
        // changed before the call so the handler sees the new value.
        if (target != null && Scenes.Bindings.TryGetValue(type.Name + "." + method, out string element))
        {
            Change(Scenes.Get(target, element) ?? Host.Find(element), args);
        }
        // Static methods are invoked without a target; any non-void result is printed as "call =
        // value".
        object result = m.Invoke(m.IsStatic ? null : target, values);
        if (m.ReturnType != typeof(void))
        {
            Console.WriteLine(call + " = " + result);
        }
    }

    /// <summary>The UI element bound to a handler changes first, as in Unity: a toggle flips, a slider or input field takes the argument.</summary>
    private static void Change(object ui, string[] args)
    {
        if (ui is GameObject g)
        {
            // A GameObject is resolved to its InputField, else its Toggle, else its Slider, in
            // that order.
            ui = (object)g.GetComponent<InputField>() ?? (object)g.GetComponent<Toggle>() ?? g.GetComponent<Slider>();
        }
        if (ui is Toggle toggle)
        {
            // A toggle flips whatever the arguments; a slider needs at least one word; an input
            // field takes all the words joined by spaces.
            toggle.isOn = !toggle.isOn;
        }
        else if (ui is Slider slider && args.Length > 0)
        {
            slider.value = float.Parse(args[0], CultureInfo.InvariantCulture);
        }
        else if (ui is InputField field)
        {
            field.text = string.Join(" ", args);
        }
    }

    private static object Convert(string s, Type t)
    {
        if (t == typeof(string) || t == typeof(object))
        {
            return s;
        }
        if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
        {
            // Object parameters are found by name with Host.Find; for a component type, the result
            // is null if that object lacks the component.
            GameObject go = Host.Find(s) ?? throw new ArgumentException("no object " + s);
            return t == typeof(GameObject) ? go : go.GetComponent(t);
        }
        // Enums match case-insensitively; everything else goes through ChangeType with the
        // invariant culture, so "1.5" becomes 1.5 for a float.
        return t.IsEnum ? Enum.Parse(t, s, true) : System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    /// <summary>A component type by name ("GameManager", "BNB.SpriteManager", "Data.SaveData.Root").</summary>
    private static Type FindType(string name)
    {
        // Only Component types count, and open generic definitions are skipped. A type whose full
        // name equals the text wins over one whose short name merely equals it, so for "Root" a
        // global Root is preferred to Data.SaveData.Root.
        Assembly[] assemblies = { typeof(GameManager).Assembly, typeof(Host).Assembly, typeof(Shell).Assembly };
        return assemblies.SelectMany(a => a.GetTypes())
            .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsGenericTypeDefinition)
            .OrderBy(t => t.FullName == name ? 0 : 1)
            .FirstOrDefault(t => t.FullName == name || t.Name == name);
    }

    /// <summary>Prints the page, the popups, their texts, toggles and input fields, and numbers the objects with a collider.</summary>
    private void Screen()
    {
        APPageHandler page = APPageManager.CurrentPage;
        List<APPopupHandler> shown = APPopupManager.Popups;
        // "(changing)" is added while a page transition plays.
        Console.WriteLine("page: " + (page != null ? page.name : "none") + (APPageManager.IsPlayingTransition ? " (changing)" : ""));
        Console.WriteLine("popups: " + (shown.Count > 0 ? string.Join(", ", shown.Select(p => p.name)) : "none"));
        if (page is PlayPage)
        {
            // Guide dots are counted as active objects with a Guide component; this line appears
            // only on the play page.
            int dots = Host.SceneObjects.Count(g => g.activeInHierarchy && g.GetComponent<Guide>() != null);
            Console.WriteLine("game: " + Singleton<GameManager>.Instance.State + ", theme: " + ColorThemeHandler.GetColorTheme() + ", guide dots: " + dots);
        }
        var roots = new List<GameObject>();
        // Roots are top-level canvases or objects with TERMS, then the current page, then the
        // shown popups; inactive roots are skipped below.
        roots.AddRange(Host.SceneObjects.Where(g => g.transform.parent == null && (g.GetComponent<Canvas>() != null || g.GetComponent<TERMS>() != null)));
        if (page != null)
        {
            roots.Add(page.gameObject);
        }
        roots.AddRange(shown.Select(p => p.gameObject));
        foreach (GameObject root in roots.Where(r => r.activeInHierarchy))
        {
            Console.WriteLine("[" + root.name + "]");
            // Dump leaves out objects with colliders, which appear in the numbered list instead.
            Dump(root.transform);
        }
        // The list is replaced here, and numbers used by later commands refer to this output.
        listed = Colliders();
        for (int i = 0; i < listed.Count; i++)
        {
            GameObject go = listed[i];
            Vector3 p = go.transform.position;
            // The index is right-aligned in three columns and the position is given to two
            // decimals, e.g. "  3 BoxBlock (0.58, 1.20)".
            string line = string.Format(CultureInfo.InvariantCulture, "{0,3} {1} ({2:0.00}, {3:0.00})", i, go.name, p.x, p.y);
            if (go.GetComponent<CBlock>() is CBlock block)
            {
                line += " " + block.TT + " life " + block.Life + (block.IsRemove ? " removed" : "");
            }
            else if (go.GetComponent<EditTile>() is EditTile tile && tile.tileData != null)
            {
                // Edit tiles show their tile type, life and move range from tileData.
                line += string.Format(" {0} life {1} range {2}", (TileType)tile.tileData.type, tile.tileData.life, tile.tileData.moveRange);
            }
            else
            {
                if (go.GetComponent<LevelWidget>() is LevelWidget widget && Scenes.Get(widget, "levelData") is Data.LevelData level)
                {
                    line += " level " + (level.index + 1) + ":";
                }
                var texts = new List<string>();
                Collect(go.transform, texts);
                // Collect lines have the form "name: text", and the part after the first ": "
                // keeps only the value, so "level: 12" adds " 12".
                line += string.Concat(texts.Select(s => " " + s.Substring(s.IndexOf(": ") + 2)));
            }
            Console.WriteLine(line);
        }
    }

    private static List<GameObject> Colliders()
    {
        // Only active objects whose Collider2D is enabled are listed, in Host.SceneObjects order.
        return Host.SceneObjects.Where(g => g.activeInHierarchy && g.GetComponent<Collider2D>() is Collider2D c && c.enabled).ToList();
    }

    private static void Dump(Transform t)
    {
        var lines = new List<string>();
        Collect(t, lines, true);
        lines.ForEach(s => Console.WriteLine("  " + s));
    }

    /// <summary>The readable state of an active subtree: texts, toggles, inputs, sliders and bars (images named *Bar).</summary>
    private static void Collect(Transform t, List<string> lines, bool skipListed = false)
    {
        GameObject go = t.gameObject;
        // An inactive object, one scaled to zero on x, or (with skipListed) one with a collider is
        // left out together with its whole subtree.
        if (!go.activeInHierarchy || t.localScale.x == 0f || (skipListed && go.GetComponent<Collider2D>() != null))
        {
            return;
        }
        // A UI text is preferred over a world-space TextMeshPro on the same object.
        string text = go.GetComponent<TextMeshProUGUI>()?.text ?? go.GetComponent<TextMeshPro>()?.text;
        if (!string.IsNullOrEmpty(text))
        {
            // Line breaks become " / ", and a disabled Button adds " (off)".
            lines.Add(go.name + ": " + text.Replace("\n", " / ") + (go.GetComponent<Button>() is Button b && !b.enabled ? " (off)" : ""));
        }
        if (go.GetComponent<Toggle>() is Toggle toggle)
        {
            lines.Add(go.name + ": " + (toggle.isOn ? "on" : "off"));
        }
        if (go.GetComponent<InputField>() is InputField field)
        {
            lines.Add(go.name + ": [" + field.text + "]");
        }
        if (go.GetComponent<Slider>() is Slider slider)
        {
            lines.Add(go.name + ": " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
        }
        if (go.name.EndsWith("Bar") && go.GetComponent<Image>() is Image bar)
        {
            // A bar's fillAmount is shown as a percentage, so 0.75 prints "75%".
            lines.Add(go.name + ": " + (bar.fillAmount * 100f).ToString("0", CultureInfo.InvariantCulture) + "%");
        }
        foreach (Transform child in t)
        {
            Collect(child, lines, skipListed);
        }
    }
}
