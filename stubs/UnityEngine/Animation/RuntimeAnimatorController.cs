// Stand-in for UnityEngine.RuntimeAnimatorController (headless engine stand-in): the controller is plain data the
// host declares in code. Layers each have a default state; a state has a length, animation events, behaviours,
// the condition that enters it (a trigger, or a bool/int parameter's value or range).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public readonly List<AnimatorControllerLayer> layers = new List<AnimatorControllerLayer>();
        /// <summary>Parameter values at start (bools as 0/1); any other parameter starts at 0/false.</summary>
        public readonly Dictionary<string, float> defaults = new Dictionary<string, float>();

        /// <summary>Adds a layer whose default state (looping) is made here.</summary>
        public AnimatorControllerLayer AddLayer(string name, string defaultState, float defaultLength = 1f)
        {
            var layer = new AnimatorControllerLayer { name = name, defaultState = defaultState };
            layer.AddState(defaultState, defaultLength).Looping();
            layers.Add(layer);
            return layer;
        }

        public RuntimeAnimatorController Default(string parameter, float value) { defaults[parameter] = value; return this; }
    }

    public enum AnimatorConditionKind { None, Trigger, Bool, Int }

    public class AnimatorControllerLayer
    {
        public string name = "Base Layer";
        public string defaultState;
        public readonly List<AnimatorState> states = new List<AnimatorState>();

        /// <summary>States are matched in the order they are added: put the more specific ones first.</summary>
        public AnimatorState AddState(string name, float length)
        {
            var s = new AnimatorState { name = name, length = length };
            states.Add(s);
            return s;
        }

        public AnimatorState Find(string stateName) => stateName == null ? null : states.FirstOrDefault(s => s.name == stateName);
        public AnimatorState Default => Find(defaultState) ?? states.FirstOrDefault();
    }

    public class AnimatorState
    {
        public string name;
        public float length = 1f;
        /// <summary>A looping state stays until a condition takes the layer elsewhere.</summary>
        public bool loop;
        public readonly List<AnimatorStateEvent> events = new List<AnimatorStateEvent>();
        public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        public AnimatorConditionKind condition;
        public string parameter;
        /// <summary>The parameter's value must lie in [min, max] (a bool: 1 true, 0 false).</summary>
        public float min, max;

        public AnimatorState WhenTrigger(string trigger) => When(AnimatorConditionKind.Trigger, trigger, 1, 1);
        /// <summary>The state holds while the bool keeps this value, and leaves once it changes.</summary>
        public AnimatorState WhenBool(string parameterName, bool value = true) => When(AnimatorConditionKind.Bool, parameterName, value ? 1 : 0, value ? 1 : 0);
        public AnimatorState WhenInt(string parameterName, int value) => When(AnimatorConditionKind.Int, parameterName, value, value);
        public AnimatorState AddEvent(float time, string functionName, object argument = null)
        {
            events.Add(new AnimatorStateEvent { time = time, functionName = functionName, argument = argument });
            return this;
        }
        public AnimatorState AddBehaviour(StateMachineBehaviour behaviour) { behaviours.Add(behaviour); return this; }
        public AnimatorState Looping(bool value = true) { loop = value; return this; }

        AnimatorState When(AnimatorConditionKind kind, string p, float lo, float hi)
        {
            condition = kind; parameter = p; min = lo; max = hi;
            return this;
        }
    }

    public class AnimatorStateEvent
    {
        public float time;
        public string functionName;
        public object argument;
    }
}
