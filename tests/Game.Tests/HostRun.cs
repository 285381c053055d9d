using System;
using System.IO;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The game as the start program joins it: a boot with its own save folder (optionally seeded with a save
    /// made beforehand), script commands, and what it printed.
    /// </summary>
    public sealed class HostRun : IDisposable
    {
        readonly StringWriter output = new StringWriter();
        readonly TextWriter console = Console.Out;
        public readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "bubbles-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>Boots the game; <paramref name="db"/>, if given, is written as db.json first.</summary>
        public HostRun(string db = null, bool debugBuild = false, int seed = 1, RuntimePlatform platform = RuntimePlatform.Android)
        {
            Directory.CreateDirectory(SaveFolder);
            if (db != null) File.WriteAllText(Path.Combine(SaveFolder, "db.json"), db);
            Console.SetOut(output);
            GameHost.Boot(new HostOptions { SaveFolder = SaveFolder, Seed = seed, DebugBuild = debugBuild, Platform = platform });
        }

        /// <summary>Runs script lines; returns what they printed.</summary>
        public string Run(params string[] lines)
        {
            int start = output.GetStringBuilder().Length;
            new ScriptRunner().Run(string.Join("\n", lines));
            return output.ToString().Substring(start);
        }

        public string Output => output.ToString();

        /// <summary>The save file as it is now (the game writes it at the end of a frame).</summary>
        public JObject Db => JObject.Parse(File.ReadAllText(Path.Combine(SaveFolder, "db.json")));

        /// <summary>Closes level 1's brief and tutorial popup, as a new player does.</summary>
        public void StartFirstLevel() => Run("wait 4", "press PuzzleBriefUI.Hide", "wait 1", "press TutorialPopupUI.OnPressedConfirm", "wait 3");

        public void Dispose()
        {
            Console.SetOut(console);
            Engine.Reset();
            try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
        }
    }
}
