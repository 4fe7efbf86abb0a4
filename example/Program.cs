/*
 * Drives the game from a console. Main picks a save folder, registers the scenes, boots "Title",
 * runs one frame, and then passes each input line to Run until input ends. Run echoes the command,
 * dispatches it through Command and always advances one frame afterwards, even when the command
 * threw. The lookup helpers scan StandIn.Objects in order and keep the last active match, so when
 * names repeat, the entry listed last wins.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: does what Unity's player does. It registers the scenes, loads "Title" and plays
/// one typed command a line (the commands are listed in README.md), running a frame after each.
/// Environment GAME_SAVE_DIR (or the first argument) is the folder for PlayerPrefs.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // A command-line argument overrides the environment variable. When neither is given, or
        // the value is empty, PersistentDataPath keeps whatever StandIn already holds.
        string save = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
        if (!string.IsNullOrEmpty(save)) {
            // The folder is created before PlayerPrefs use it; CreateDirectory does nothing if the
            // folder already exists.
            System.IO.Directory.CreateDirectory(save);
            StandIn.PersistentDataPath = save;
        }
        // Scenes must be registered before Boot, because Boot loads a scene by name.
        Scenes.Register();
        StandIn.Boot("Title");
        // A frame runs before any input is read, so the title scene has had one update when the
        // first command is handled.
        StandIn.Frame();
        string line;
        while ((line = Console.ReadLine()) != null) Run(line);
    }

    /// <summary>Plays one typed command, then a frame.</summary>
    public static void Run(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with # return before the echo and before the frame, so
        // they cost no time.
        if (line.Length == 0 || line.StartsWith("#")) return;
        Console.WriteLine("> " + line);
        try {
            // RemoveEmptyEntries makes runs of spaces yield no empty words, so "tap  10 20" still
            // gives three words.
            Command(line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        } catch (Exception e) {
            // A bad command, such as one with a missing argument or a number that will not parse,
            // is printed and play goes on.
            Console.WriteLine("error: " + e.Message);
        }
        // The frame runs even after an error, so timed play keeps advancing.
        StandIn.Frame();
    }

    /// <summary>
    /// The invariant culture makes "1.5" parse the same under any locale; a comma decimal throws
    /// and is reported by Run.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void Command(string[] a)
    {
        switch (a[0]) {
        // The rest of the line is rejoined with single spaces, so names containing spaces work,
        // but doubled spaces collapse to one.
        case "click": Click(string.Join(" ", a, 1, a.Length - 1)); break;
        // Arrow is appended and the match ignores case, so "key up" presses KeyCode.UpArrow; any
        // other word throws.
        case "key": StandIn.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1] + "Arrow", true)); break;
        case "tap": StandIn.PressMouse(new Vector3(F(a[1]), F(a[2]), 0)); break;
        // A swipe spans two frames: the Began touch at the first point is seen on the frame run
        // here. The Ended touch at the second point waits for the frame Run plays next.
        // CubeController's flick reading needs both phases.
        case "swipe": {
            Vector2 p1 = new Vector2(F(a[1]), F(a[2])), p2 = new Vector2(F(a[3]), F(a[4]));
            StandIn.SetTouches(new Touch { fingerId = 0, position = p1, phase = TouchPhase.Began });
            StandIn.Frame();
            StandIn.SetTouches(new Touch { fingerId = 0, position = p2, deltaPosition = p2 - p1, phase = TouchPhase.Ended });
            break;
        }
        case "drag": {
            GameObject go = Find(a[1]);
            if (go == null) return;
            Vector2 d = new Vector2(F(a[2]), F(a[3]));
            // The object is moved by the delta in its parent's space first, then OnDrag receives
            // the same delta; no receiver is required, so a plain object just moves.
            go.transform.localPosition += new Vector3(d.x, d.y, 0);
            go.SendMessage("OnDrag", d, SendMessageOptions.DontRequireReceiver);
            break;
        }
        case "select": {
            UIPopupList pop = Find<UIPopupList>(a[1]);
            if (pop == null) return;
            string v = string.Join(" ", a, 2, a.Length - 2);
            // An exact match is preferred over the first prefix match, so "select Stage 1" picks
            // "1" rather than "10".
            string item = pop.items.Find(i => i == v) ?? pop.items.Find(i => i.StartsWith(v));
            if (item == null) Console.WriteLine("no item " + v + " in " + a[1]);
            else pop.value = item;
            break;
        }
        case "type": {
            string text = string.Join(" ", a, 2, a.Length - 2);
            // Inputs are matched by their label's name, not their own, and only the first match in
            // list order is set.
            foreach (UIInput input in Each<UIInput>())
                if (input.label != null && input.label.name == a[1]) { input.value = text; return; }
            Console.WriteLine("no input " + a[1]);
            break;
        }
        case "wait": StandIn.Run(F(a[1])); break;
        case "look": Look(); break;
        case "where": {
            string name = string.Join(" ", a, 1, a.Length - 1);
            GameObject go = Find(name);
            if (go == null) return;
            Transform t = go.transform;
            Console.WriteLine(name + ": position " + t.position + " local " + t.localPosition + " euler " + t.eulerAngles);
            break;
        }
        default: Console.WriteLine("unknown command " + a[0]); break;
        }
    }

    /// <summary>Active objects with a T, newest last (a dialog is made after what it covers).</summary>
    static List<T> Each<T>() where T : Component
    {
        List<T> list = new List<T>();
        foreach (GameObject go in StandIn.Objects) {
            if (go == null || !go.activeInHierarchy) continue;
            T c = go.GetComponent<T>();
            if (c != null) list.Add(c);
        }
        return list;
    }

    static GameObject Find(string name)
    {
        // Find keeps the last match rather than the first. A miss prints a line and returns null,
        // which callers treat as a quiet no-op.
        GameObject found = null;
        foreach (GameObject go in StandIn.Objects)
            if (go != null && go.activeInHierarchy && go.name == name) found = go;
        if (found == null) Console.WriteLine("no object " + name);
        return found;
    }

    static T Find<T>(string name) where T : Component
    {
        T found = null;
        // Find<T> matches on the object name of the component, among active objects only, and the
        // last match wins just as in Find.
        foreach (T c in Each<T>()) if (c.name == name) found = c;
        if (found == null) Console.WriteLine("no " + typeof(T).Name + " " + name);
        return found;
    }

    static void Click(string name)
    {
        GameObject target = null;
        // Only objects carrying a UIButton or a UIToggle count, so a label that shares a button's
        // name is passed over.
        foreach (GameObject go in StandIn.Objects)
            if (go != null && go.activeInHierarchy && go.name == name
                && (go.GetComponent<UIButton>() != null || go.GetComponent<UIToggle>() != null)) target = go;
        if (target == null) { Console.WriteLine("no button " + name); return; }
        UIButton b = target.GetComponent<UIButton>();
        // A disabled button reports itself and gets no OnClick; toggles have no such check.
        if (b != null && !b.isEnabled) { Console.WriteLine(name + " is off"); return; }
        target.SendMessage("OnClick");
    }

    static void Look()
    {
        Console.WriteLine("scenes: " + string.Join(", ", StandIn.Scenes));
        List<string> labels = new List<string>();
        foreach (UILabel l in Each<UILabel>())
            if (!string.IsNullOrEmpty(l.text)) labels.Add(l.name + ": " + l.text.Replace("\n", " / "));
        Console.WriteLine("  labels: " + string.Join(" | ", labels));
        List<string> buttons = new List<string>();
        foreach (UIButton b in Each<UIButton>()) buttons.Add(b.name + (b.isEnabled ? "" : "(off)"));
        foreach (UIToggle t in Each<UIToggle>()) buttons.Add(t.name + "=" + t.value);
        // Disabled buttons show "(off)", toggles show "=value", and popups show their value in
        // brackets, all on one line.
        foreach (UIPopupList p in Each<UIPopupList>()) buttons.Add(p.name + "[" + p.value + "]");
        Console.WriteLine("  buttons: " + string.Join(" ", buttons));
    }
}
