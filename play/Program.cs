using System;
using System.IO;

// The start: run from the repo root, the game finds its levels under src/Assets/StreamingAssets/Levels.
public static class Program
{
    public static void Main(string[] args)
    {
        Host.Run(Console.In, Console.Out, Path.GetFullPath(args.Length > 0 ? args[0] : "src/Assets"));
    }
}
