// Stand-in for DOTween (DG.Tweening): the chained settings (TweenSettingsExtensions), the Sequence builders and the
// tween controls (TweenExtensions). Like DOTween's, they are extension methods, so a null tween is ignored.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.ease = ease; t.customEase = null; t.overshoot = 1.70158f; t.period = 0;
            return t;
        }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.ease = ease; t.customEase = null; t.overshoot = overshoot; t.period = 0;
            return t;
        }
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.ease = ease; t.customEase = null; t.overshoot = amplitude; t.period = period;
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active) t.delay = delay;
            return t;
        }
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.active) t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t.active) { t.SetLoops(loops); t.loopType = loopType; }
            return t;
        }
        /// <summary>The duration given at creation becomes a speed (units, or degrees, per second), turned into a duration at start.</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
        {
            if (t != null && t.active) t.isSpeedBased = isSpeedBased;
            return t;
        }
        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null && t.active) t.id = id;
            return t;
        }
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null && t.active) t.target = target;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onComplete = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onStepComplete = action; return t; }
        /// <summary>Path tweens only: called with the index of each waypoint reached (0 is the start point).</summary>
        public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween
        {
            if (t is Tweener tweener && t.active) tweener.onWaypointChange = action;
            return t;
        }

        // ---- Sequences ----
        public static Sequence Append(this Sequence s, Tween t) => s == null || !s.active ? s : s.Insert(s.duration, t);
        public static Sequence Join(this Sequence s, Tween t) => s == null || !s.active ? s : s.Insert(s.lastInsert, t);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s == null || !s.active ? s : s.Insert(atPosition, t);
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && s.active) { s.lastInsert = s.duration; s.duration += interval; }
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Kills the tween; with complete, it first jumps to its end value and fires OnComplete (not for infinite loops).</summary>
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.KillTween(complete); }
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null && !t.isComplete) t.isPlaying = true;
            return t;
        }
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null) t.isPlaying = false;
            return t;
        }
        /// <summary>Sends the tween to a time (delay excluded, loops included) and renders it there; a non-finite time means 0.</summary>
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t == null || !t.active || t.parent != null) return;
            t.elapsedDelay = t.delay;
            t.GotoFull(to, true);
            if (t.active) t.isPlaying = andPlay && !t.isComplete;
        }

        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;
        /// <summary>One loop's duration, or all loops' (Infinity for infinite loops); 0 for a killed tween.</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0;
            if (!includeLoops) return t.duration;
            return t.loops < 0 ? Mathf.Infinity : t.duration * t.loops;
        }
        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0;
            if (includeLoops || t.duration <= 0) return (float)t.elapsed;
            return t.isComplete ? t.duration : (float)(t.elapsed % t.duration);
        }
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => t == null || !t.active ? null : new TweenCompletionWait(t);
    }
}
