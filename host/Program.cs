using System;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start program: plays Unity's part for the game. It builds the scenes in code, runs frames on the
    /// simulated clock, and reads the touches and button presses to deliver from a script.
    /// Usage: Host [--save DIR] [--seed N] [--debug] [--tools-host HOST:PORT] [--platform NAME] [SCRIPT]
    /// (the script on standard input when no file is named).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new HostOptions();
            string scriptFile = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--save": options.SaveFolder = Path.GetFullPath(args[++i]); break;
                    case "--seed": options.Seed = int.Parse(args[++i]); break;
                    case "--debug": options.DebugBuild = true; break;
                    case "--tools-host": options.ToolsHost = args[++i]; break;
                    case "--platform":
                        if (Enum.TryParse(args[++i], out options.Platform) && Enum.IsDefined(options.Platform)) break;
                        Console.Error.WriteLine("[host] no platform " + args[i] + "; one of " + string.Join(", ", Enum.GetNames<RuntimePlatform>()));
                        return 2;
                    default: scriptFile = args[i]; break;
                }
            }
            var script = scriptFile != null ? File.ReadAllText(scriptFile) : Console.In.ReadToEnd();
            GameHost.Boot(options);
            new ScriptRunner().Run(script);
            GameHost.Quit();
            return 0;
        }
    }
}
