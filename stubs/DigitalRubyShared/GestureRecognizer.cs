// Stand-in for the Fingers gesture plug-in (DigitalRubyShared): the gesture base class, its states and the
// StateUpdated callback. Coordinates are screen pixels (y up from the bottom); velocities are pixels per second
// on the simulated unscaled clock.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
    public enum GestureRecognizerState { Possible, Began, Executing, Ended, EndPending, Failed }

    public delegate void GestureRecognizerStateUpdatedDelegate(GestureRecognizer gesture);

    public abstract class GestureRecognizer
    {
        /// <summary>Called on every state change and on every Executing move.</summary>
        public GestureRecognizerStateUpdatedDelegate StateUpdated;

        public GestureRecognizerState State { get; private set; }
        public float FocusX { get; private set; }
        public float FocusY { get; private set; }
        public float VelocityX { get; private set; }
        public float VelocityY { get; private set; }
        public int MinimumNumberOfTouchesToTrack { get; set; } = 1;
        public int MaximumNumberOfTouchesToTrack { get; set; } = 1;

        // Tracked touches in the order they came down.
        protected readonly List<(int id, Vector2 pos)> touches = new List<(int id, Vector2 pos)>();
        float lastTime, sampleTime, lastMoveTime;
        Vector2 lastFocus, sampleFocus;

        /// <summary>Back to Possible, forgetting the touches it tracks (they are ignored until lifted).</summary>
        public virtual void Reset()
        {
            State = GestureRecognizerState.Possible;
            touches.Clear();
            VelocityX = VelocityY = 0f;
        }

        protected void SetState(GestureRecognizerState state)
        {
            State = state;
            StateUpdated?.Invoke(this);
        }

        // Ends the gesture: reports the final state, then goes back to Possible without a further report.
        protected void Finish(GestureRecognizerState state)
        {
            try { SetState(state); }
            finally { Reset(); }
        }

        protected static float UnitsToPixels(float units) => units * Screen.dpi;

        protected bool IsTracking(int id) => touches.FindIndex(t => t.id == id) >= 0;

        protected void MoveTouch(int id, Vector2 pos)
        {
            int i = touches.FindIndex(t => t.id == id);
            if (i >= 0) touches[i] = (id, pos);
        }

        protected Vector2 CurrentFocus()
        {
            var sum = Vector2.zero;
            foreach (var t in touches) sum += t.pos;
            return touches.Count == 0 ? new Vector2(FocusX, FocusY) : sum / touches.Count;
        }

        // Starts motion tracking at a focus point: no delta, no velocity.
        protected void StartMotion(Vector2 focus)
        {
            FocusX = focus.x; FocusY = focus.y;
            VelocityX = VelocityY = 0f;
            lastFocus = sampleFocus = focus;
            lastTime = sampleTime = lastMoveTime = Time.unscaledTime;
        }

        // Moves the focus; the velocity spans from the last update of an earlier frame to now.
        protected void UpdateMotion(Vector2 focus, bool lifting)
        {
            float now = Time.unscaledTime;
            if (now > lastTime) { sampleFocus = lastFocus; sampleTime = lastTime; }
            Vector2 delta = focus - lastFocus;
            FocusX = focus.x; FocusY = focus.y;
            if (delta != Vector2.zero)
            {
                float dt = now - sampleTime;
                Vector2 v = dt > 0f ? (focus - sampleFocus) / dt : new Vector2(VelocityX, VelocityY);
                VelocityX = v.x; VelocityY = v.y;
                lastMoveTime = now;
            }
            else if (!lifting || now - lastMoveTime > 0.1f)
            {
                // A finger resting (or lifted after resting) has no velocity; one lifted right after moving keeps it.
                if (now > lastMoveTime) { VelocityX = 0f; VelocityY = 0f; }
            }
            lastFocus = focus;
            lastTime = now;
        }

        protected void SetFocus(Vector2 focus) { FocusX = focus.x; FocusY = focus.y; }

        internal abstract void TouchDown(int id, Vector2 pos);
        internal abstract void TouchMove(int id, Vector2 pos);
        internal abstract void TouchUp(int id, Vector2 pos);
    }
}
