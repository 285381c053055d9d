// Stand-in for UnityEngine.Animator (headless engine stand-in): runs the host-declared RuntimeAnimatorController
// on the simulated clock. Each frame (through Engine.FrameHooks) every enabled, active animator updates its
// layers: a Play request, else the end of the current state (back to the default state), else the first
// state whose condition holds is entered; then the state's time advances by deltaTime, its animation
// events are sent with SendMessage and, as it leaves, its behaviours are called. No transitions: IsInTransition is always false.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        static readonly List<Animator> all = new List<Animator>();
        static readonly Action tick = TickAll;
        static bool subscribed;

        [SerializeField] RuntimeAnimatorController m_Controller;

        readonly Dictionary<int, float> values = new Dictionary<int, float>();
        readonly Dictionary<StateMachineBehaviour, StateMachineBehaviour> copies = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();
        LayerRun[] run;
        bool sawInactive, loggedBadLayer;

        sealed class LayerRun
        {
            public AnimatorState state;
            public float time;
            public AnimatorState playRequest;
            public float playTime;
            public List<AnimatorStateEvent> events;
            public int nextEvent;
        }

        public Animator()
        {
            all.Add(this);
            if (!subscribed) { subscribed = true; Engine.Resetting += () => all.Clear(); }
            if (!Engine.FrameHooks.Contains(tick)) Engine.FrameHooks.Add(tick);
        }

        static void TickAll()
        {
            foreach (var a in all.ToArray())
            {
                if (a.destroyed || a.gameObject == null || a.gameObject.isPrefab) { all.Remove(a); continue; }
                if (!a.isActiveAndEnabled) { a.sawInactive = true; continue; }
                a.Update(Time.deltaTime);
            }
        }

        // ---- Properties ----

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set { m_Controller = value; run = null; values.Clear(); copies.Clear(); }
        }

        public int GetLayerIndex(string layerName) => m_Controller != null ? m_Controller.layers.FindIndex(l => l.name == layerName) : -1;
        public bool IsInTransition(int layerIndex) => false;

        // ---- Parameters ----

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => Set(id, 1f);
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => Set(id, value ? 1f : 0f);
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        /// <summary>
        /// The integer is stored as a float, so values above 16777216 lose precision; Unity keeps
        /// integer parameters exact.
        /// </summary>
        public void SetInteger(int id, int value) => Set(id, value);
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => Set(id, value);
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => Get(id) != 0f;

        /// <summary>
        /// Any id is accepted and stored, whatever its kind and whether or not the controller
        /// declares it; Unity warns when the controller has no parameter of that name.
        /// </summary>
        void Set(int id, float value) { Ready(); values[id] = value; }
        float Get(int id) { Ready(); return values.TryGetValue(id, out var v) ? v : 0f; }

        // ---- States ----

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!Ready()) return default;
            if (layerIndex < 0 || layerIndex >= run.Length)
            {
                if (!loggedBadLayer) { loggedBadLayer = true; Debug.LogError("Invalid Layer Index '" + layerIndex + "'"); }
                return default;
            }
            return Info(layerIndex);
        }

        /// <summary>Enters the state at the next animator update. The name may be "State" or "Layer.State".</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (!Ready()) return;
            for (int i = 0; i < run.Length; i++)
            {
                if (layer >= 0 && i != layer) continue;
                var l = m_Controller.layers[i];
                var s = l.states.FirstOrDefault(x => StringToHash(x.name) == stateNameHash || StringToHash(l.name + "." + x.name) == stateNameHash);
                if (s == null) continue;
                run[i].playRequest = s;
                run[i].playTime = normalizedTime;
                return;
            }
            Debug.LogWarning("Animator.GotoState: State could not be found");
        }

        /// <summary>Advances every layer by deltaTime (the engine calls this once a frame with Time.deltaTime).</summary>
        public void Update(float deltaTime)
        {
            if (!Ready()) return;
            var current = run;
            for (int i = 0; i < current.Length && run == current && !destroyed; i++) UpdateLayer(i, deltaTime);
        }

        bool Ready()
        {
            if (sawInactive && gameObject != null && isActiveAndEnabled)
            {
                sawInactive = false;
                run = null;
                values.Clear();
            }
            if (m_Controller == null) return false;
            if (run == null)
            {
                run = m_Controller.layers.Select(l => new LayerRun()).ToArray();
                for (int i = 0; i < run.Length; i++) Begin(run[i], m_Controller.layers[i].Default, 0f);
                foreach (var d in m_Controller.defaults) if (!values.ContainsKey(StringToHash(d.Key))) values[StringToHash(d.Key)] = d.Value;
            }
            return true;
        }

        void UpdateLayer(int li, float dt)
        {
            var r = run[li];
            var layer = m_Controller.layers[li];
            if (r.state == null) return;

            AnimatorState target = null;
            float start = 0f;
            if (r.playRequest != null)
            {
                target = r.playRequest;
                r.playRequest = null;
                if (float.IsNegativeInfinity(r.playTime)) { if (target == r.state) target = null; }
                else start = r.playTime * target.length;
            }
            else if (ShouldLeave(r.state, layer, r.time)) target = layer.Default;
            else
            {
                foreach (var s in layer.states)
                {
                    if (!Matches(s)) continue;
                    if (s != r.state || s.condition == AnimatorConditionKind.Trigger) target = s;
                    if (s.condition == AnimatorConditionKind.Trigger) values[StringToHash(s.parameter)] = 0f;
                    break;
                }
            }
            if (target != null)
            {
                var old = r.state;
                // Only OnStateExit is called in this stub; Unity also calls OnStateEnter when a
                // state is entered and OnStateUpdate on each frame spent in it.
                Call(li, r, old, (b, info) => b.OnStateExit(this, info, li));
                if (run == null || run[li] != r || r.state != old) return;
                Begin(r, target, start);
            }
            Advance(r, dt);
        }

        bool ShouldLeave(AnimatorState s, AnimatorControllerLayer layer, float time)
        {
            if (s == layer.Default) return false;
            if (s.condition == AnimatorConditionKind.Bool) return !Matches(s);
            return !s.loop && time >= s.length;
        }

        bool Matches(AnimatorState s)
        {
            if (s.condition == AnimatorConditionKind.None || s.parameter == null) return false;
            float v = values.TryGetValue(StringToHash(s.parameter), out var x) ? x : 0f;
            if (s.condition == AnimatorConditionKind.Trigger || s.condition == AnimatorConditionKind.Bool) return (v != 0f) == (s.min != 0f);
            return v >= s.min && v <= s.max;
        }

        void Begin(LayerRun r, AnimatorState s, float time)
        {
            r.state = s;
            r.time = time;
            if (s == null) return;
            r.events = s.events.OrderBy(e => e.time).ToList();
            r.nextEvent = r.events.FindIndex(e => e.time >= time);
            if (r.nextEvent < 0) r.nextEvent = r.events.Count;
        }

        void Advance(LayerRun r, float dt)
        {
            var s = r.state;
            r.time += dt;
            if (s.loop && s.length > 0f)
            {
                for (int guard = 0; r.time >= s.length && guard < 1000; guard++)
                {
                    if (!Fire(r, s, float.PositiveInfinity)) return;
                    r.time -= s.length;
                    r.nextEvent = 0;
                }
                Fire(r, s, r.time);
            }
            else Fire(r, s, r.time >= s.length ? float.PositiveInfinity : r.time);
        }

        // Sends the events before `upTo`; false when an event took the layer away from the state.
        bool Fire(LayerRun r, AnimatorState s, float upTo)
        {
            while (r.state == s && r.nextEvent < r.events.Count && (float.IsPositiveInfinity(upTo) || r.events[r.nextEvent].time < upTo))
            {
                var e = r.events[r.nextEvent++];
                gameObject.SendMessage(e.functionName, e.argument, SendMessageOptions.DontRequireReceiver);
                if (destroyed || !isActiveAndEnabled || run == null) return false;
            }
            return r.state == s;
        }

        void Call(int li, LayerRun r, AnimatorState s, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            if (s == null || s.behaviours.Count == 0) return;
            var info = Info(li);
            foreach (var b in s.behaviours)
            {
                if (b == null) continue;
                if (!copies.TryGetValue(b, out var copy)) copies[b] = copy = Instantiate(b);
                try { call(copy, info); }
                catch (Exception e) { Debug.LogException(e); }
                if (run == null || run[li] != r || destroyed) return;
            }
        }

        AnimatorStateInfo Info(int li)
        {
            var s = run[li].state;
            if (s == null) return default;
            // Only the name and full-path hashes are set; Unity also reports the state's
            // normalized time and length in this struct, and here they stay zero.
            return new AnimatorStateInfo
            {
                m_Name = StringToHash(s.name),
                m_FullPath = StringToHash(m_Controller.layers[li].name + "." + s.name),
            };
        }
    }
}
