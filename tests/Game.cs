using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One game started through the host on its own copy of the levels; Do types commands and returns what was printed.
/// </summary>
public class Game
{
    readonly StringWriter output = new StringWriter();
    public readonly string levels;

    /// <summary>
    /// Walks up from the test binaries to the folder holding src/Assets, so tests must run from
    /// below it. Each Game gets a fresh temp data folder; with shippedLevels false it holds no
    /// level until Level writes one.
    /// </summary>
    public Game(bool shippedLevels = true)
    {
        string root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "src/Assets")))
        {
            root = Path.GetDirectoryName(root);
        }
        string data = Directory.CreateTempSubdirectory().FullName;
        levels = Path.Combine(data, "StreamingAssets/Levels");
        Directory.CreateDirectory(levels);
        foreach (string file in shippedLevels ? Directory.GetFiles(Path.Combine(root, "src/Assets/StreamingAssets/Levels/Level1")) : new string[0])
        {
            Directory.CreateDirectory(Path.Combine(levels, "Level1"));
            File.Copy(file, Path.Combine(levels, "Level1", Path.GetFileName(file)));
        }
        // These statics outlive a Game, so they are reset here. Otherwise a level list or narrator
        // texts from the previous test would carry over. The assembly attribute keeps tests serial
        // for the same reason.
        VorhandeneLevels.LevelList = null;
        TextWriter.naratorTexts.Clear();
        Host.Start(output, data);
    }

    public string Do(params string[] commands)
    {
        // Only text printed after this point is returned, so each call sees just the output of its
        // own commands.
        int from = output.GetStringBuilder().Length;
        Host.Feed(new StringReader(string.Join("\n", commands)));
        return output.ToString().Substring(from);
    }

    // a level folder: items as "id:x,y id:x,y", further Items.json fields as JSON, ground tiles as "x,y x,y"
    public void Level(string name, string items, string fields = "", string ground = "")
    {
        // Example: items "4:0,0.5 7:3,1" writes "id":[4,7] and poses
        // [{"x":0,"y":0.5},{"x":3,"y":1}]. Every ground cell becomes tile "1" in Ebene1. items
        // needs at least one entry, since each one is split at ":".
        string dir = Path.Combine(levels, name);
        Directory.CreateDirectory(dir);
        string[] cells = ground.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        File.WriteAllText(Path.Combine(dir, "Ebene0.json"), "{\"layerID\":10}");
        File.WriteAllText(Path.Combine(dir, "Ebene1.json"), "{\"layerID\":20,\"tiles\":[" + string.Join(",", cells.Select(c => "\"1\""))
            + "],\"poses\":[" + string.Join(",", cells.Select(c => "{\"x\":" + c.Replace(",", ",\"y\":") + "}")) + "]}");
        File.WriteAllText(Path.Combine(dir, "Ebene2.json"), "{\"layerID\":30}");
        string[] list = items.Split(' ');
        File.WriteAllText(Path.Combine(dir, "Items.json"), "{\"id\":[" + string.Join(",", list.Select(i => i.Split(':')[0]))
            + "],\"poses\":[" + string.Join(",", list.Select(i => "{\"x\":" + i.Split(':')[1].Replace(",", ",\"y\":") + "}")) + "]" + (fields == "" ? "" : "," + fields) + "}");
    }

    // typed commands: the pointer to the world point x, y (camera at its start), a click there, an item placed there in the editor
    public static string At(float x, float y)
    {
        // Uses 108 pixels per world unit around the screen point (960, 540), so At(0.5, 0.5) gives
        // "mouse 1014 594". This holds only while the camera has not moved or zoomed.
        return "mouse " + (960 + 108 * x) + " " + (540 + 108 * y);
    }

    public static string Click(float x, float y, int button = 0)
    {
        // Press and release fall in separate frames, so the game sees the button go down and then
        // up.
        return At(x, y) + "\nframes 1\npress Mouse" + button + "\nframes 1\nrelease Mouse" + button + "\nframes 1";
    }

    public static string Item(int id, float x, float y)
    {
        return "click ItemMenu ButtonClicked\nframes 1\nclick Item" + id + " ButtonClicked\n" + Click(x, y);
    }

    public static T Get<T>(string name)
    {
        // GameObject.Find returns null for a missing object, which fails the test with a
        // NullReferenceException.
        return UnityEngine.GameObject.Find(name).GetComponent<T>();
    }

    // the first number after "NAME ... KEY=(" or "KEY=" on the line of object NAME in the output
    public static float Number(string output, string line, string key)
    {
        Match m = Regex.Match(output, Regex.Escape(line) + @"[^\n]*?\b" + key + @"=\(?(-?[\d.]+)");
        Assert.True(m.Success, key + " of " + line + " not in:\n" + output);
        // Invariant culture, so "1.5" parses the same on any machine.
        return float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
    }
}
