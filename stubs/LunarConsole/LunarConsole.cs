// Stand-in for Lunar Mobile Console (LunarConsolePlugin.LunarConsole): the in-game debug console. Actions
// are kept by name so the host can run one as a tester's tap would (RunAction), and the console variables by
// name so it can set one as a tester would (FindVariable); Show and Hide raise the open and close callbacks,
// as the gesture that opens or closes the console does. When the engine is reset the actions and callbacks
// are dropped and the variables return to their defaults.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LunarConsolePlugin
{
    public static class LunarConsole
    {
        static readonly Dictionary<string, Action> actions = new Dictionary<string, Action>();
        static readonly List<CVar> variables = new List<CVar>();

        public static Action onConsoleOpened;
        public static Action onConsoleClosed;

        static LunarConsole()
        {
            Engine.Resetting += () =>
            {
                actions.Clear();
                onConsoleOpened = onConsoleClosed = null;
                isShowing = false;
                foreach (var v in variables) v.SetDefault();
            };
        }

        /// <summary>True between Show and Hide.</summary>
        public static bool isShowing { get; private set; }

        /// <summary>A second action under the same name replaces the first.</summary>
        public static void RegisterAction(string name, Action action) => actions[name] = action;

        /// <summary>Host-facing: runs the action registered under the name; false when there is none.</summary>
        public static bool RunAction(string name)
        {
            if (!actions.TryGetValue(name, out Action action)) return false;
            action();
            return true;
        }

        /// <summary>Host-facing: the names of the registered actions.</summary>
        public static IEnumerable<string> ActionNames => actions.Keys;

        /// <summary>Host-facing: the console variable of that name (the latest made, as the console lists them); null when there is none.</summary>
        public static CVar FindVariable(string name) => variables.LastOrDefault(v => v.Name == name);

        internal static void AddVariable(CVar variable) => variables.Add(variable);

        public static void Show()
        {
            if (isShowing) return;
            isShowing = true;
            onConsoleOpened?.Invoke();
        }

        public static void Hide()
        {
            if (!isShowing) return;
            isShowing = false;
            onConsoleClosed?.Invoke();
        }
    }
}
