// Stand-in for DOTween (DG.Tweening): the shortcut tweens on Transform and RectTransform (ShortcutExtensions), and
// DOKill/DOPause/DOPlay on any Component. Each tween's target is the object it moves.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 With(Vector3 v, int axis, float value) { v[axis] = value; return v; }

        // ---- Move ----
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.Make(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) => Move(target, false, 0, endValue, duration, snapping);
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) => Move(target, false, 1, endValue, duration, snapping);
        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false) => Move(target, false, 2, endValue, duration, snapping);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) => Move(target, true, 0, endValue, duration, snapping);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) => Move(target, true, 1, endValue, duration, snapping);
        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false) => Move(target, true, 2, endValue, duration, snapping);

        // One axis only; the other axes are read afresh each frame, so tweens on different axes combine.
        static Tweener Move(Transform target, bool local, int axis, float endValue, float duration, bool snapping)
            => local
                ? DOTween.Make(target, () => target.localPosition[axis], x => target.localPosition = With(target.localPosition, axis, x), endValue, duration, snapping)
                : DOTween.Make(target, () => target.position[axis], x => target.position = With(target.position, axis, x), endValue, duration, snapping);

        // ---- Scale ----
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => DOTween.Make(target, () => target.localScale.x, x => target.localScale = With(target.localScale, 0, x), endValue, duration, false);
        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => DOTween.Make(target, () => target.localScale.y, y => target.localScale = With(target.localScale, 1, y), endValue, duration, false);

        // ---- Rotate ----
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, false, endValue, duration, mode);
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, true, endValue, duration, mode);

        // Fast: each euler axis the short way round; FastBeyond360: euler angles straight to the end value;
        // LocalAxisAdd / WorldAxisAdd: the end value is added to the start rotation around local / world axes.
        static Tweener Rotate(Transform target, bool local, Vector3 endValue, float duration, RotateMode mode)
        {
            Quaternion start = Quaternion.identity;
            Vector3 startEuler = Vector3.zero, change = Vector3.zero;
            bool axisAdd = mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd;
            var t = new Tweener { target = target, duration = duration };
            t.setup = () =>
            {
                start = local ? target.localRotation : target.rotation;
                startEuler = start.eulerAngles;
                if (axisAdd) change = endValue;
                else if (mode == RotateMode.FastBeyond360) change = endValue - startEuler;
                else change = new Vector3(Mathf.DeltaAngle(startEuler.x, endValue.x), Mathf.DeltaAngle(startEuler.y, endValue.y), Mathf.DeltaAngle(startEuler.z, endValue.z));
                return change.magnitude;
            };
            t.apply = (e, n) =>
            {
                float k = e + n;
                Quaternion q;
                if (e == 0 && n == 0) q = start;
                else if (mode == RotateMode.LocalAxisAdd) q = start * Quaternion.Euler(change * k);
                else if (mode == RotateMode.WorldAxisAdd) q = Quaternion.Euler(change * k) * start;
                else if (e == 1 && n == 0) q = Quaternion.Euler(endValue);
                else q = Quaternion.Euler(startEuler + change * k);
                if (local) target.localRotation = q; else target.rotation = q;
            };
            return DOTween.Add(t);
        }

        // ---- Punch and shake (they end where they began) ----
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
            => DOTween.Punch(target, () => target.localPosition, v => target.localPosition = v, punch, duration, vibrato, elasticity);
        /// <summary>
        /// DOPunchPosition above ignores its snapping argument; DOTween uses it to round the
        /// punched position to whole values.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
            => DOTween.Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
            => target.DOShakePosition(duration, new Vector3(strength, strength, 0), vibrato, randomness, snapping, fadeOut);
        /// <summary>
        /// randomness and snapping are ignored: each axis gets an independent random offset and
        /// positions are never rounded, where DOTween uses randomness to limit how far each shake
        /// turns from the last and rounds to whole values with snapping.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
            => DOTween.Shake(target, () => target.localPosition, v => target.localPosition = v, strength, duration, vibrato, fadeOut);
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
            => target.DOShakeScale(duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
        /// <summary>
        /// randomness is ignored here too, and in DOShakeRotation below.
        /// </summary>
        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
            => DOTween.Shake(target, () => target.localScale, v => target.localScale = v, strength, duration, vibrato, fadeOut);
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Quaternion start = Quaternion.identity;
            return DOTween.Shake(target, () => { start = target.localRotation; return Vector3.zero; },
                v => target.localRotation = v == Vector3.zero ? start : start * Quaternion.Euler(v), strength, duration, vibrato, fadeOut);
        }

        // ---- Jump (a Sequence, as in DOTween) ----
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
            => Jump(target, true, endValue, jumpPower, numJumps, duration, snapping);

        // A straight move to the end value plus numJumps parabolic hops of height jumpPower on Y.
        static Sequence Jump(Transform target, bool local, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping)
        {
            Vector3 a = Vector3.zero;
            int jumps = Math.Max(1, numJumps);
            var t = new Tweener { target = target, duration = duration };
            t.setup = () => { a = local ? target.localPosition : target.position; return Vector3.Distance(a, endValue); };
            t.apply = (e, n) =>
            {
                Vector3 v;
                if (e <= 0) v = a;
                else if (e >= 1) v = endValue;
                else
                {
                    float f = e * jumps - Mathf.Floor(e * jumps);
                    v = Vector3.LerpUnclamped(a, endValue, e) + Vector3.up * (jumpPower * 4 * f * (1 - f));
                    if (snapping) v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
                }
                if (local) target.localPosition = v; else target.position = v;
            };
            t.ease = Ease.Linear;
            DOTween.Add(t);
            var s = DOTween.Sequence().Append(t).SetTarget(target);
            s.ease = Ease.OutQuad;
            return s;
        }

        // ---- Paths (straight segments through the waypoints, from where the object is) ----
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
            => Path(target, false, path, duration);
        /// <summary>
        /// pathType, pathMode, resolution and gizmoColor are ignored here and in DOPath: a
        /// CatmullRom path still runs along straight segments, where DOTween curves it through the
        /// waypoints.
        /// </summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
            => Path(target, true, path, duration);

        // Constant speed along the polyline; OnWaypointChange gets each waypoint index reached (0 = the start point,
        // i + 1 = path[i]), in order, before OnUpdate; the last update sets the last waypoint exactly.
        static Tweener Path(Transform target, bool local, Vector3[] path, float duration)
        {
            Vector3[] points = null;
            float[] lengths = null;   // distance from the start to each point
            int lastWaypoint = -1;
            var t = new Tweener { target = target, duration = duration };
            t.setup = () =>
            {
                var start = local ? target.localPosition : target.position;
                points = new Vector3[path.Length + 1];
                points[0] = start;
                for (int i = 0; i < path.Length; i++) points[i + 1] = path[i];
                lengths = new float[points.Length];
                for (int i = 1; i < points.Length; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
                return lengths[lengths.Length - 1];
            };
            t.apply = (e, n) =>
            {
                int last = points.Length - 1;
                float total = lengths[last], d = Mathf.Clamp01(e) * total;
                Vector3 v;
                int reached;
                if (e >= 1) { v = points[last]; reached = last; }
                else
                {
                    reached = 0;
                    while (reached < last && lengths[reached + 1] <= d) reached++;
                    if (reached == last) v = points[last];
                    else
                    {
                        float seg = lengths[reached + 1] - lengths[reached];
                        v = seg > 0 ? Vector3.Lerp(points[reached], points[reached + 1], (d - lengths[reached]) / seg) : points[reached];
                    }
                }
                if (local) target.localPosition = v; else target.position = v;
                while (lastWaypoint != reached && t.active)
                {
                    lastWaypoint += reached > lastWaypoint ? 1 : -1;
                    t.Fire(t.onWaypointChange, lastWaypoint);
                }
            };
            return DOTween.Add(t);
        }

        // ---- RectTransform ----
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => DOTween.Make(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, snapping);

        // ---- Any component: by target or id ----
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOPause(this Component target) => DOTween.Pause(target);
        public static int DOPlay(this Component target) => DOTween.Play(target);
    }
}
