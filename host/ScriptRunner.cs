using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DigitalRubyShared;
using LunarConsolePlugin;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Runs a host script, one command a line ('#' starts a comment):
    /// wait S · tap X Y · drag X1 Y1 X2 Y2 S · press Type.Method [ObjectName] · console NAME|open|close ·
    /// set NAME VALUE · focus true|false · grid (prints the puzzle grid, the magazine, the ammo left and the score) · quit.
    /// Coordinates are screen pixels, y up from the bottom.
    /// </summary>
    public class ScriptRunner
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public void Run(string script)
        {
            foreach (var raw in script.Split('\n'))
            {
                var line = raw.Split('#')[0].Trim();
                if (line.Length == 0) continue;
                if (!Execute(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))) break;
            }
        }

        /// <summary>Runs one command; false on quit.</summary>
        public bool Execute(string[] words)
        {
            Console.WriteLine("> " + string.Join(" ", words));
            switch (words[0])
            {
                case "wait": Engine.RunSeconds(F(words[1])); break;
                case "tap": Tap(F(words[1]), F(words[2])); break;
                case "drag": Drag(F(words[1]), F(words[2]), F(words[3]), F(words[4]), F(words[5])); break;
                case "press": Press(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null); break;
                case "console": RunConsole(string.Join(" ", words.Skip(1))); break;
                case "set": SetVariable(string.Join(" ", words.Skip(1).Take(words.Length - 2)), words[words.Length - 1]); break;
                case "focus":
                    bool focus = bool.Parse(words[1]);
                    Engine.SendToAll("OnApplicationPause", !focus);
                    Engine.SendToAll("OnApplicationFocus", focus);
                    Engine.Step();
                    break;
                case "grid": PrintGrid(); break;
                case "quit": return false;
                default: Console.WriteLine("[host] unknown command " + words[0]); break;
            }
            return true;
        }

        static float F(string s) => float.Parse(s, Inv);

        /// <summary>The developer console (debug builds only): the player's gesture opens or closes it, or a tap runs an action.</summary>
        static void RunConsole(string name)
        {
            if (!Debug.isDebugBuild) Console.WriteLine("[host] no developer console in a release build");
            else if (name == "open") LunarConsole.Show();
            else if (name == "close") LunarConsole.Hide();
            else if (!LunarConsole.RunAction(name)) Console.WriteLine("[host] no console action " + name);
            Engine.Step();
        }

        /// <summary>A debug variable set in the developer console, by its console name (debug builds only).</summary>
        static void SetVariable(string name, string value)
        {
            var cvar = LunarConsole.FindVariable(name);
            if (!Debug.isDebugBuild) Console.WriteLine("[host] no developer console in a release build");
            else if (cvar == null) Console.WriteLine("[host] no console variable " + name);
            else if (cvar.Type == CVarType.Float && float.TryParse(value, NumberStyles.Float, Inv, out float f)) cvar.FloatValue = f;
            else if (cvar.Type == CVarType.Integer && int.TryParse(value, NumberStyles.Integer, Inv, out int n)) cvar.IntValue = n;
            // A flag is true/false or 1/0.
            else if (cvar.Type == CVarType.Boolean && (bool.TryParse(value, out bool b) || (b = value == "1") || value == "0")) cvar.BoolValue = b;
            else Console.WriteLine("[host] not a value for " + name + ": " + value);
        }

        /// <summary>What a player sees of the puzzle: each slot's object, the magazine, the ammo left and the score.</summary>
        public static void PrintGrid()
        {
            if (PuzzleGrid.pg == null || Slingshot.ss == null || BoardManager.bm.Puzzle == null || BoardManager.bm.Puzzle.jsonData == null)
            {
                Console.WriteLine("[grid] no level");
                return;
            }
            var grid = PuzzleGrid.pg;
            Console.WriteLine("[grid] " + string.Join(" ", grid.GetSortedListOfObjects().Select(i => i + ":" + grid[i].GetType().Name)));
            Console.WriteLine("[grid] magazine " + string.Join(" ", Slingshot.ss.ammoMagazine.Select(b => b == null ? "-" : b.GetType().Name))
                + " ammo " + Slingshot.ss.AmmoCount + " score " + ScoreManager.sm.GetScore());
        }

        /// <summary>A finger down and up at one point, a frame apart.</summary>
        public static void Tap(float x, float y)
        {
            FingersScript.Instance.TouchDown(0, x, y);
            Engine.Step();
            FingersScript.Instance.TouchUp(0, x, y);
            Flush();
        }

        /// <summary>A finger down, moved in a straight line over the given seconds, then up.</summary>
        public static void Drag(float x1, float y1, float x2, float y2, float seconds)
        {
            FingersScript.Instance.TouchDown(0, x1, y1);
            Engine.Step();
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Engine.FrameLength));
            for (int i = 1; i <= frames; i++)
            {
                float t = (float)i / frames;
                FingersScript.Instance.TouchMove(0, Mathf.Lerp(x1, x2, t), Mathf.Lerp(y1, y2, t));
                Engine.Step();
            }
            FingersScript.Instance.TouchUp(0, x2, y2);
            Flush();
        }

        static void Flush()
        {
            do Engine.Step(); while (FingersScript.Instance.PendingTouchCount > 0);
        }

        /// <summary>
        /// The click a scene's button would deliver: calls the public handler on the live instance of the
        /// type (or a method the editor offers in its context menu); a handler that takes an argument gets
        /// the component of that type on the named object.
        /// </summary>
        public static void Press(string target, string objectName)
        {
            int dot = target.LastIndexOf('.');
            string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
            var type = typeof(BoardManager).Assembly.GetTypes().FirstOrDefault(t => t.FullName == typeName || t.Name == typeName);
            var instance = type == null ? null : UnityEngine.Object.FindObjectOfType(type);
            var method = type?.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && (m.IsPublic || m.IsDefined(typeof(ContextMenu))) && m.GetParameters().Length <= 1);
            if (instance == null || method == null) { Console.WriteLine("[host] nothing to press for " + target); return; }
            object[] args = null;
            if (method.GetParameters().Length == 1)
            {
                var go = GameHost.FindObject(objectName);
                args = new object[] { go == null ? null : go.GetComponent(method.GetParameters()[0].ParameterType) };
            }
            try { method.Invoke(instance, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            Engine.Step();
        }
    }
}
