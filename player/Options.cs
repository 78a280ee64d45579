// The start's command line.
using System;
using System.Collections.Generic;
using System.IO;

namespace Player
{
    public sealed class Options
    {
        public List<string> Servers = new List<string>();
        public string DataFolder = Path.Combine(Path.GetTempPath(), "talneto");
        public int Frames;
        public string[] Args = Array.Empty<string>();
        public string Front => Array.IndexOf(Args, "--front") is var i && i >= 0 && i + 1 < Args.Length ? Args[i + 1] : "";

        public static Options Parse(string[] args)
        {
            var o = new Options { Args = args };
            for (var i = 0; i + 1 < args.Length; i++)
                switch (args[i])
                {
                    case "--server": o.Servers.Add(args[++i]); break;
                    case "--data": o.DataFolder = args[++i]; break;
                    case "--frames": o.Frames = int.Parse(args[++i]); break;
                }
            if (o.Servers.Count == 0) o.Servers.Add("http://127.0.0.1:5080");
            return o;
        }
    }
}
