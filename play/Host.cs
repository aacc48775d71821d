/*
 * Drives the game from text. Start points Engine output, and with it Debug.Log, at the given
 * writer, clears input, registers the scene builders and builds scene 0. Feed then runs one
 * command per line until the input ends or Engine.quit is set, so Start must come first. Each
 * command does one of four things: it changes Input state, which only later frames commands read;
 * it runs frames; it invokes a method on an active object at once; or it prints objects.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// The engine's host part: loads scene 0, then reads typed commands, one a line, and runs frames.
/// </summary>
public static class Host
{
    static System.IO.TextWriter output;

    public static void Run(TextReader input, System.IO.TextWriter writer, string dataPath)
    {
        Start(writer, dataPath);
        Feed(input);
    }

    public static void Start(System.IO.TextWriter writer, string dataPath)
    {
        // With the invariant culture, int.Parse and float.Parse read "0.5", and Format writes
        // numbers with a dot, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        output = writer;
        Engine.output = writer;
        Engine.quit = false;
        Application.dataPath = dataPath;
        Input.Reset();
        Scenes.Register();
        Engine.LoadScene(0);
    }

    // runs the commands until the input ends or the game quits; a file dialog reads its folder from the same input
    public static void Feed(TextReader input)
    {
        Engine.input = input;
        string line;
        while (!Engine.quit && (line = input.ReadLine()) != null)
        {
            // Engine.Call catches whatever a command throws, such as a missing word or an
            // unparsable number, and prints it with the raw line; the loop then goes on to the
            // next line.
            Engine.Call(() => Execute(line.Trim()), line);
        }
    }

    static void Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The line is already trimmed, so the first space ends the command word and rest keeps
        // everything after it with its spacing, e.g. "show Main Camera" gives rest "Main Camera",
        // which Show needs whole.
        string rest = words.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
        switch (words.Length == 0 ? "" : words[0])
        {
            case "":
                break;
            case "frames":
                // With no count one frame runs. "frames 60" runs 60 but stops as soon as a frame
                // sets quit, and a count of 0 or less runs none.
                for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0 && !Engine.quit; i--)
                {
                    Engine.Frame();
                }
                break;
            case "press":
                Input.Press(words[1]);
                break;
            case "release":
                Input.Release(words[1]);
                break;
            case "axis":
                // Every word between the command and the last word forms the axis name, rejoined
                // with single spaces; "axis Horizontal -1" sets Horizontal to -1.
                Input.SetAxis(string.Join(" ", words[1..^1]), float.Parse(words[^1]));
                break;
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                break;
            case "type":
                // The text is whatever follows the object name in rest, so "type Field Hello
                // there" sets "Hello  there" with its inner spacing kept.
                Active(words[1]).GetComponent<InputField>().text = rest.Substring(words[1].Length).Trim();
                break;
            case "click":
                Click(Active(words[1]), words[2], words.Length > 3 ? string.Join(" ", words[3..]) : null);
                break;
            case "show":
                if (words.Length == 1) ShowAll(); else Show(rest);
                break;
            case "quit":
                Engine.quit = true;
                break;
            default:
                output.WriteLine("unknown command: " + line);
                break;
        }
    }

    static GameObject Active(string name)
    {
        return GameObject.Find(name) ?? throw new ArgumentException("no active object " + name);
    }

    // a UI button: the first component that has the method gets the call, within a frame whose destroys follow
    static void Click(GameObject target, string method, string argument)
    {
        foreach (Component c in target.components)
        {
            MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
            if (m != null)
            {
                ParameterInfo[] p = m.GetParameters();
                // Only the first parameter is filled, and words after the method name form one
                // argument, or null when there are none. For "click Obj M 3", an int parameter
                // gets 3 parsed and any other type gets the string "3"; a method with no
                // parameters gets null args.
                object[] args = p.Length == 0 ? null : new[] { p[0].ParameterType == typeof(int) ? int.Parse(argument) : (object)argument };
                Engine.Call(() => m.Invoke(c, args), c.GetType().Name + "." + method);
                Engine.DestroyQueued();
                return;
            }
        }
        throw new ArgumentException(target.name + " has no method " + method);
    }

    // each active scene object a line: path, tag, layer, position, sprite, UI text, tile count
    static void ShowAll()
    {
        // Objects(true) skips inactive objects together with their whole subtree. Each printed
        // line starts like "Main Camera tag=MainCamera layer=0 pos=...", followed by whichever of
        // sprite, text and tiles apply.
        foreach (GameObject g in Engine.Objects(true))
        {
            string line = Engine.Path(g) + " tag=" + g.tag + " layer=" + g.layer + " pos=" + g.transform.position;
            SpriteRenderer sprite = g.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.enabled && sprite.sprite != null) line += " sprite=" + sprite.sprite.name;
            Text text = g.GetComponent<Text>();
            if (text != null && text.enabled) line += " text=\"" + text.text + "\"";
            InputField field = g.GetComponent<InputField>();
            if (field != null) line += " text=\"" + field.text + "\"";
            Tilemap map = g.GetComponent<Tilemap>();
            if (map != null) line += " tiles=" + map.cells.Count;
            output.WriteLine(line);
        }
    }

    // one object, active or not: its components with their public fields and properties
    static void Show(string name)
    {
        // Either a bare name or a full path matches, e.g. "TilePanel/Tile0"; when names repeat,
        // the first in hierarchy order wins.
        GameObject g = Engine.Objects(false).FirstOrDefault(o => o.name == name || Engine.Path(o) == name)
            ?? throw new ArgumentException("no object " + name);
        output.WriteLine(Engine.Path(g) + " active=" + g.activeInHierarchy + " tag=" + g.tag + " layer=" + g.layer);
        foreach (Component c in g.components)
        {
            string line = "  " + c.GetType().Name + ":";
            // Covers members declared by the component's own class and each base class below
            // Component, each level listed once thanks to DeclaredOnly, but not Component's own
            // members.
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (MemberInfo m in t.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (m is FieldInfo f) line += " " + f.Name + "=" + Format(f.GetValue(c));
                    if (m is PropertyInfo p && p.GetIndexParameters().Length == 0) line += " " + p.Name + "=" + Format(p.GetValue(c));
                }
            }
            if (c is Tilemap map) line += " cells=" + Format(map.cells.Select(cell => cell.Key + ": " + cell.Value.name));
            output.WriteLine(line);
        }
    }

    static string Format(object value)
    {
        // Case order matters: strings and dictionaries are IEnumerable too, so they must match
        // before the list case; otherwise a string would print as its characters.
        switch (value)
        {
            case null:
                return "null";
            case UnityEngine.Object o:
                return o == null ? "null" : o.name;
            case LayerMask mask:
                return mask.value.ToString();
            case Quaternion q:
                return q.zAngle.ToString("F1");
            case string s:
                return "\"" + s + "\"";
            case float f:
                // "0.###" keeps up to three decimals and drops trailing zeros, so 0.8 prints
                // "0.8", 12f prints "12" and 0.12345 prints "0.123".
                return f.ToString("0.###");
            case IDictionary d:
                return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => Format(k) + ": " + Format(d[k]))) + "}";
            case IEnumerable e:
                return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
            default:
                return value.ToString();
        }
    }
}
