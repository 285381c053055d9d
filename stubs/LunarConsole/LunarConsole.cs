// Stand-in for Lunar Mobile Console (LunarConsolePlugin.LunarConsole): the in-game debug console. Actions
// are kept by name so the host can run one as a tester's tap would (RunAction); Show and Hide raise the
// open and close callbacks. Everything is dropped when the engine is reset.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LunarConsolePlugin
{
    public static class LunarConsole
    {
        static readonly Dictionary<string, Action> actions = new Dictionary<string, Action>();

        public static Action onConsoleOpened;
        public static Action onConsoleClosed;

        static LunarConsole()
        {
            Engine.Resetting += () =>
            {
                actions.Clear();
                onConsoleOpened = onConsoleClosed = null;
                isShowing = false;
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
