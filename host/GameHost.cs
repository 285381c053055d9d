using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public class HostOptions
    {
        /// <summary>Where db.json and the PlayerPrefs file live.</summary>
        public string SaveFolder = Path.Combine(Directory.GetCurrentDirectory(), "save");
        public int Seed = 1;
        public bool DebugBuild;
        /// <summary>host:port on this machine that stands in for the tools host the debug tools download from.</summary>
        public string ToolsHost = "127.0.0.1:8765";
        /// <summary>The device the game runs on (the game targets Android and iPhone).</summary>
        public RuntimePlatform Platform = RuntimePlatform.Android;
    }

    /// <summary>Unity's part at start-up: a fresh domain, the device settings, the scene builders, then "Persistent".</summary>
    public static class GameHost
    {
        public const string ToolsHostName = "tools.example";
        static bool domainUsed;

        public static void Boot(HostOptions options)
        {
            Engine.Reset();
            if (domainUsed) ReloadDomain();
            domainUsed = true;
            Application.platform = options.Platform;
            Application.persistentDataPath = options.SaveFolder;
            UnityEngine.Random.InitState(options.Seed);
            Debug.isDebugBuild = options.DebugBuild;
            WWW.HostMap[ToolsHostName] = options.ToolsHost;
            Screen.SetResolution(1080, 1920, true);
            Scenes.Register();
            Engine.LoadScene("Persistent");
        }

        public static void Quit()
        {
            Engine.SendToAll("OnApplicationQuit", null);
            Engine.Step();
        }

        /// <summary>A live object by name, active or not.</summary>
        public static GameObject FindObject(string name)
        {
            if (name == null) return null;
            return GameObject.Find(name) ?? UnityEngine.Object.FindObjectsOfType<Transform>()
                .SelectMany(t => t.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
        }

        /// <summary>
        /// Unity starts every run in a fresh script domain. The game keeps singletons, input locks and events
        /// in static fields, so a second boot in one process (tests) clears them and runs their initializers
        /// again (through a direct call, since the runtime runs a type initializer only once).
        /// </summary>
        static void ReloadDomain()
        {
            foreach (var type in typeof(BoardManager).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition) continue;
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                if (type.TypeInitializer == null) continue;
                var rerun = new DynamicMethod("reinit", null, Type.EmptyTypes, type.Module, true);
                var il = rerun.GetILGenerator();
                il.Emit(OpCodes.Call, type.TypeInitializer);
                il.Emit(OpCodes.Ret);
                ((Action)rerun.CreateDelegate(typeof(Action)))();
            }
        }
    }
}
