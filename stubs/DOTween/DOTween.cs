// Stand-in for DOTween (DG.Tweening): the tween manager, Tween/Tweener/Sequence and the eases, run on the engine
// stand-in's clock (one UnityEngine.Engine frame hook advances every playing tween by Time.deltaTime).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D }

    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static readonly Action hook = Update;
        /// <summary>
        /// Seeded with 1 and reseeded on each engine reset, so shake offsets repeat from run to
        /// run; DOTween draws them from Unity's random generator.
        /// </summary>
        internal static System.Random shakeRandom = new System.Random(1);

        static DOTween()
        {
            Engine.Resetting += () =>
            {
                foreach (var t in active.ToArray()) t.MarkDead();
                active.Clear();
                shakeRandom = new System.Random(1);
            };
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Make(null, () => getter(), v => setter(v), endValue, duration, false);
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Make(null, () => getter(), v => setter(v), endValue, duration, false);
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int a = 0, b = 0;
            var t = new Tweener { duration = duration };
            t.setup = () => { a = getter(); b = endValue; return Math.Abs(b - a); };
            t.apply = (e, n) => setter(e == 0 && n == 0 ? a : e == 1 && n == 0 ? b : (int)Math.Round(a + (b - a) * (double)(e + n)));
            return Add(t);
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
            => active.Any(t => t.active && Matches(t, targetOrId) && (!alsoCheckIfIsPlaying || t.isPlaying));

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in active.ToArray()) if (t.active && Matches(t, targetOrId)) { t.KillTween(complete); n++; }
            return n;
        }

        internal static int Pause(object targetOrId) => Each(targetOrId, t => t.isPlaying = false);
        internal static int Play(object targetOrId) => Each(targetOrId, t => { if (!t.isComplete) t.isPlaying = true; });

        static int Each(object targetOrId, Action<Tween> action)
        {
            int n = 0;
            foreach (var t in active.ToArray()) if (t.active && Matches(t, targetOrId)) { action(t); n++; }
            return n;
        }

        static bool Matches(Tween t, object targetOrId)
            => targetOrId != null && (ReferenceEquals(t.target, targetOrId) || (t.id != null && t.id.Equals(targetOrId)));

        internal static T Add<T>(T t) where T : Tween
        {
            if (!Engine.FrameHooks.Contains(hook)) Engine.FrameHooks.Add(hook);
            active.Add(t);
            return t;
        }

        internal static void Remove(Tween t) => active.Remove(t);

        /// <summary>
        /// Only each tween's own timeScale scales the step; there is no global DOTween.timeScale as
        /// the library has.
        /// </summary>
        static void Update()
        {
            foreach (var t in active.ToArray())
                if (t.active && t.isPlaying)
                    t.Tick(Time.deltaTime * t.timeScale);
        }

        // ---- Tweener factories shared by the shortcuts ----

        internal static Tweener Make(object target, Func<float> get, Action<float> set, float end, float duration, bool snapping)
        {
            float a = 0, b = 0;
            var t = new Tweener { target = target, duration = duration };
            t.setup = () => { a = get(); b = end; return Math.Abs(b - a); };
            t.apply = (e, n) =>
            {
                float v = e == 0 && n == 0 ? a : e == 1 && n == 0 ? b : a + (b - a) * (e + n);
                set(snapping ? (float)Math.Round(v) : v);
            };
            return Add(t);
        }

        internal static Tweener Make(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snapping)
        {
            Vector3 a = default, b = default;
            var t = new Tweener { target = target, duration = duration };
            t.setup = () => { a = get(); b = end; return Vector3.Distance(a, b); };
            t.apply = (e, n) =>
            {
                var v = e == 0 && n == 0 ? a : e == 1 && n == 0 ? b : Vector3.LerpUnclamped(a, b, e + n);
                set(snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v);
            };
            return Add(t);
        }

        internal static Tweener Make(object target, Func<Color> get, Action<Color> set, Color end, float duration)
        {
            Color a = default, b = default;
            var t = new Tweener { target = target, duration = duration };
            t.setup = () =>
            {
                a = get(); b = end;
                return Mathf.Sqrt((b.r - a.r) * (b.r - a.r) + (b.g - a.g) * (b.g - a.g) + (b.b - a.b) * (b.b - a.b) + (b.a - a.a) * (b.a - a.a));
            };
            t.apply = (e, n) => set(e == 0 && n == 0 ? a : e == 1 && n == 0 ? b : Color.LerpUnclamped(a, b, e + n));
            return Add(t);
        }

        /// <summary>Punch: swings around the start value toward `punch` and back, vibrato times, fading out; ends where it began.</summary>
        internal static Tweener Punch(object target, Func<Vector3> get, Action<Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            Vector3 a = default;
            float swings = Math.Max(1, vibrato);
            var t = new Tweener { target = target, duration = duration };
            t.setup = () => { a = get(); return punch.magnitude; };
            t.apply = (e, n) =>
            {
                if (e <= 0 || e >= 1) { set(a); return; }
                float s = Mathf.Sin(e * Mathf.PI * swings);
                if (s < 0) s *= Mathf.Clamp01(elasticity);
                set(a + punch * (s * (1 - e)));
            };
            return Add(t);
        }

        /// <summary>Shake: random offsets within `strength` (per axis), vibrato per second, optionally fading out; ends where it began.</summary>
        internal static Tweener Shake(object target, Func<Vector3> get, Action<Vector3> set, Vector3 strength, float duration, int vibrato, bool fadeOut)
        {
            Vector3 a = default;
            Vector3[] offsets = null;
            var t = new Tweener { target = target, duration = duration };
            t.setup = () =>
            {
                a = get();
                int count = Math.Max(2, (int)(vibrato * t.duration));
                offsets = new Vector3[count + 1];
                for (int i = 1; i < count; i++)
                {
                    float k = fadeOut ? (count - i) / (float)count : 1f;
                    offsets[i] = new Vector3(strength.x * RandomSigned(), strength.y * RandomSigned(), strength.z * RandomSigned()) * k;
                }
                return strength.magnitude;
            };
            t.apply = (e, n) =>
            {
                if (e <= 0 || e >= 1) { set(a); return; }
                float p = e * (offsets.Length - 1);
                int i = (int)p;
                set(a + Vector3.LerpUnclamped(offsets[i], offsets[i + 1], p - i));
            };
            return Add(t);
        }

        static float RandomSigned() => (float)(shakeRandom.NextDouble() * 2 - 1);
    }

    public abstract class Tween
    {
        public float timeScale = 1f;
        public object id;
        public object target;

        internal bool active = true, isPlaying = true, isComplete, startupDone;
        internal bool isSpeedBased;
        internal float duration, delay, elapsedDelay;
        internal double elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f, period;
        internal Func<float, float> customEase;
        internal Sequence parent;
        internal TweenCallback onUpdate, onComplete, onStepComplete;

        public float fullPosition { get => this.Elapsed(true); set => this.Goto(value, isPlaying); }

        internal Tween Root { get { var t = this; while (t.parent != null) t = t.parent; return t; } }

        /// <summary>One frame for a root tween: the delay first, then the tween itself.</summary>
        internal void Tick(float dt)
        {
            if (target is UnityEngine.Object o && o == null) { KillNow(); return; }   // DOTween's safe mode
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            if (!startupDone && !Startup()) return;
            GotoFull(elapsed + dt, true);
        }

        internal bool Startup()
        {
            if (startupDone) return true;
            startupDone = true;
            try { DoStartup(); }
            catch (Exception e) { SafeModeKill(e); return false; }
            return active;
        }

        internal virtual void DoStartup() { }

        /// <summary>Which loop and where in it a total elapsed time falls; `done` once every (finite) loop is played.</summary>
        void Split(double full, out int loop, out float pos, out bool done)
        {
            done = loops >= 0 && full >= (double)duration * loops;
            if (done) { loop = Math.Max(0, loops - 1); pos = duration; return; }
            if (duration <= 0) { loop = 0; pos = 0; return; }
            loop = (int)Math.Floor(full / duration);
            pos = (float)Math.Max(0, full - (double)loop * duration);
            if (loops >= 0 && loop >= loops) { loop = loops - 1; pos = duration; }
        }

        /// <summary>Moves to a total elapsed time (delay excluded), renders the value(s) and fires the callbacks.</summary>
        internal void GotoFull(double to, bool fire)
        {
            if (!active) return;
            if (target is UnityEngine.Object o && o == null) { Root.KillNow(); return; }   // DOTween's safe mode
            if (!Startup()) return;
            if (double.IsNaN(to) || double.IsInfinity(to) || to < 0) to = 0;
            Split(elapsed, out int pl, out float pp, out bool pd);
            Split(to, out int nl, out float np, out bool nd);
            elapsed = nd ? (double)duration * loops : to;
            isComplete = nd;
            try { Render(pl, pp, nl, np, fire); }
            catch (Exception e) { SafeModeKill(e); return; }
            if (!active || !fire) { if (nd && !pd) AfterComplete(); return; }
            Fire(onUpdate);
            if ((nd ? loops : nl) > (pd ? loops : pl) && active) Fire(onStepComplete);
            if (nd && !pd && active) { Fire(onComplete); AfterComplete(); }
        }

        void AfterComplete()
        {
            if (!active || parent != null || !isComplete) return;
            isPlaying = false;
            KillNow();
        }

        internal abstract void Render(int prevLoop, float prevPos, int loop, float pos, bool fire);

        /// <summary>The eased progress (0 = start, 1 = end) at a position in the current loop, Yoyo loops mirrored.</summary>
        internal float Progress(int loop, float pos)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) pos = duration - pos;
            return EaseValue(duration > 0 ? pos / duration : 1f);
        }

        internal float EaseValue(float t)
        {
            if (customEase != null) return customEase(t);
            if (t <= 0) return 0;
            if (t >= 1) return ease >= Ease.Flash ? (FlashCount % 2 == 0 ? 0 : 1) : 1;
            return Easing.Evaluate(ease, t, overshoot, period, FlashCount);
        }

        int FlashCount => Math.Max(1, (int)Math.Round(overshoot));

        internal void CompleteTween()
        {
            if (!active || loops < 0 || parent != null) return;
            elapsedDelay = delay;
            if (!isComplete) GotoFull((double)duration * loops, true);
            else AfterComplete();
        }

        internal void KillTween(bool complete)
        {
            if (!active || parent != null) return;
            if (complete) { CompleteTween(); if (!active) return; }
            KillNow();
        }

        internal void KillNow()
        {
            if (!active) return;
            MarkDead();
            DOTween.Remove(this);
        }

        internal virtual void MarkDead() { active = false; isPlaying = false; }

        void SafeModeKill(Exception e)
        {
            Debug.LogWarning("DOTween safe mode: a tween was killed because its target or setter failed (" + e.GetType().Name + ": " + e.Message + ")");
            Root.KillNow();
        }

        internal void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal void Fire(TweenCallback<int> callback, int value)
        {
            if (callback == null) return;
            try { callback(value); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>A tween of one value: setup captures the start (and returns the distance, for speed-based tweens), apply sets it.</summary>
    public class Tweener : Tween
    {
        internal Func<float> setup;
        internal Action<float, int> apply;   // eased progress; loops done so far when Incremental
        internal TweenCallback<int> onWaypointChange;

        internal Tweener() { }

        internal override void DoStartup()
        {
            float distance = setup();
            if (isSpeedBased && parent == null) duration = duration > 0 ? distance / duration : 0;
        }

        internal override void Render(int prevLoop, float prevPos, int loop, float pos, bool fire)
            => apply(Progress(loop, pos), loopType == LoopType.Incremental ? loop : 0);
    }

    public sealed class Sequence : Tween
    {
        internal sealed class Item { public Tween tween; public float start; }

        internal List<Item> items = new List<Item>();
        internal float lastInsert;
        float lastT;

        internal Sequence() { ease = Ease.Linear; }

        internal Sequence Insert(float at, Tween t)
        {
            if (t == null || !t.active || t.parent != null || t == this) return this;
            DOTween.Remove(t);
            t.parent = this;
            t.isPlaying = false;
            if (t.loops < 0) t.loops = 1;
            var item = new Item { tween = t, start = at + t.delay };
            items.Add(item);
            lastInsert = at;
            duration = Math.Max(duration, item.start + t.duration * t.loops);
            return this;
        }

        internal override void DoStartup() => items = items.OrderBy(i => i.start).ToList();

        internal override void MarkDead()
        {
            base.MarkDead();
            foreach (var i in items) i.tween?.MarkDead();
        }

        float Timeline(int loop, float pos) => duration * Progress(loop, pos);

        internal override void Render(int prevLoop, float prevPos, int loop, float pos, bool fire)
        {
            if (loop > prevLoop)
            {
                RenderTo(Timeline(prevLoop, duration), fire);
                if (loopType != LoopType.Yoyo) RenderTo(0, false);
            }
            RenderTo(Timeline(loop, pos), fire);
        }

        void RenderTo(float time, bool fire)
        {
            float prev = lastT;
            lastT = time;
            bool forward = time >= prev;
            for (int k = 0; k < items.Count && active; k++)
            {
                var item = items[forward ? k : items.Count - 1 - k];
                var t = item.tween;
                double local = Math.Min(Math.Max(time - item.start, 0), (double)t.duration * t.loops);
                if (t.startupDone ? t.elapsed == local : local == 0) continue;
                t.GotoFull(local, fire);
            }
        }
    }

    /// <summary>The waiter behind WaitForCompletion: keeps a coroutine waiting until the tween completes or is killed.</summary>
    sealed class TweenCompletionWait : CustomYieldInstruction
    {
        readonly Tween tween;
        public TweenCompletionWait(Tween tween) { this.tween = tween; }
        public override bool keepWaiting => tween.active && !tween.isComplete;
    }

    /// <summary>Robert Penner's easing equations on normalized time (0..1), plus DOTween's Flash eases.</summary>
    static class Easing
    {
        const float HalfPi = Mathf.PI / 2f, TwoPi = Mathf.PI * 2f;

        internal static float Evaluate(Ease ease, float t, float overshoot, float period, int flashes)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Mathf.Cos(t * HalfPi);
                case Ease.OutSine: return Mathf.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1);
                case Ease.InQuad: return In(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return Mathf.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return 1 - Mathf.Pow(2, -10 * t);
                case Ease.InOutExpo: return t < 0.5f ? 0.5f * Mathf.Pow(2, 20 * t - 10) : 1 - 0.5f * Mathf.Pow(2, -20 * t + 10);
                case Ease.InCirc: return 1 - Mathf.Sqrt(1 - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc: return t < 0.5f ? 0.5f * (1 - Mathf.Sqrt(1 - 4 * t * t)) : 0.5f * (Mathf.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1);
                case Ease.InElastic: return ElasticIn(t, overshoot, period == 0 ? 0.3f : period);
                case Ease.OutElastic: return Elastic(t, overshoot, period == 0 ? 0.3f : period);
                case Ease.InOutElastic:
                {
                    float p = period == 0 ? 0.45f : period;
                    return t < 0.5f ? 0.5f * ElasticIn(2 * t, overshoot, p) : 0.5f * Elastic(2 * t - 1, overshoot, p) + 0.5f;
                }
                case Ease.InBack: return t * t * ((overshoot + 1) * t - overshoot);
                case Ease.OutBack: { float u = t - 1; return u * u * ((overshoot + 1) * u + overshoot) + 1; }
                case Ease.InOutBack:
                {
                    float s = overshoot * 1.525f, u = 2 * t;
                    if (u < 1) return 0.5f * (u * u * ((s + 1) * u - s));
                    u -= 2;
                    return 0.5f * (u * u * ((s + 1) * u + s) + 2);
                }
                case Ease.InBounce: return 1 - Bounce(1 - t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1 - Bounce(1 - 2 * t)) : 0.5f * Bounce(2 * t - 1) + 0.5f;
                // Only overshoot shapes the Flash eases here, as the flash count; period is
                // ignored, where DOTween reads it as the flash power (-1 to 1).
                case Ease.Flash: return Flash(t, flashes);
                case Ease.InFlash: return Flash(t * t, flashes);
                case Ease.OutFlash: return Flash(1 - (1 - t) * (1 - t), flashes);
                case Ease.InOutFlash: return Flash(t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t), flashes);
                default: return Out(t, 2);   // OutQuad, DOTween's default ease (also for Unset)
            }
        }

        static float In(float t, int p) => Mathf.Pow(t, p);
        static float Out(float t, int p) => 1 - Mathf.Pow(1 - t, p);
        static float InOut(float t, int p) => t < 0.5f ? Mathf.Pow(2, p - 1) * Mathf.Pow(t, p) : 1 - Mathf.Pow(2 - 2 * t, p) / 2;

        // Out-elastic with amplitude a and period p (Penner); amplitudes below 1 are raised to 1.
        static float Elastic(float t, float a, float p)
        {
            float s;
            if (a < 1) { a = 1; s = p / 4; } else s = p / TwoPi * Mathf.Asin(1 / a);
            return a * Mathf.Pow(2, -10 * t) * Mathf.Sin((t - s) * TwoPi / p) + 1;
        }

        static float ElasticIn(float t, float a, float p)
        {
            float s;
            if (a < 1) { a = 1; s = p / 4; } else s = p / TwoPi * Mathf.Asin(1 / a);
            float u = t - 1;
            return -(a * Mathf.Pow(2, 10 * u) * Mathf.Sin((u - s) * TwoPi / p));
        }

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }

        // Flashes between start (0) and end (1) `flashes` times: an even count ends on the start value, an odd one on the end.
        static float Flash(float s, int flashes) => 0.5f * (1 - Mathf.Cos(Mathf.PI * flashes * s));
    }
}
