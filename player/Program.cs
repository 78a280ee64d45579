// The start: dotnet run --project player -- --server <url> [--server <url> ...] --data <folder> [--frames N]
// Sets up the engine stand-in as Unity would, loads the sign-in scene and runs the frame loop until Application.Quit or
// N frames (0: no limit).
using System;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = Options.Parse(args);
            Startup.Start(options);
            EngineLoop.paceToRealTime = true;
            var frames = EngineLoop.Run(options.Frames);
            Console.WriteLine($"player: stopped after {frames} frames");
            return 0;
        }
    }
}
