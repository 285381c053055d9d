// Stand-in for the Fingers plug-in's pan gesture (DigitalRubyShared): Began once the tracked touches have moved
// ThresholdUnits (inches, through Screen.dpi; at 0 on first contact), Executing on every move, Ended on lift.
using UnityEngine;

namespace DigitalRubyShared
{
    public class PanGestureRecognizer : GestureRecognizer
    {
        public float ThresholdUnits { get; set; } = 0.2f;

        Vector2 startFocus;

        bool Active => State == GestureRecognizerState.Began || State == GestureRecognizerState.Executing;

        internal override void TouchDown(int id, Vector2 pos)
        {
            if (touches.Count >= MaximumNumberOfTouchesToTrack || IsTracking(id)) return;
            touches.Add((id, pos));
            if (Active) { UpdateMotion(CurrentFocus(), false); return; }
            if (touches.Count < MinimumNumberOfTouchesToTrack) return;
            startFocus = CurrentFocus();
            SetFocus(startFocus);
            if (UnitsToPixels(ThresholdUnits) <= 0f) Begin();
        }

        internal override void TouchMove(int id, Vector2 pos)
        {
            if (!IsTracking(id)) return;
            MoveTouch(id, pos);
            var focus = CurrentFocus();
            if (Active)
            {
                UpdateMotion(focus, false);
                SetState(GestureRecognizerState.Executing);
            }
            else if (touches.Count >= MinimumNumberOfTouchesToTrack)
            {
                SetFocus(focus);
                if ((focus - startFocus).magnitude >= UnitsToPixels(ThresholdUnits)) Begin();
            }
        }

        internal override void TouchUp(int id, Vector2 pos)
        {
            if (!IsTracking(id)) return;
            MoveTouch(id, pos);
            bool active = Active;
            if (active) UpdateMotion(CurrentFocus(), true);
            else SetFocus(CurrentFocus());
            touches.RemoveAll(t => t.id == id);
            if (active)
            {
                if (touches.Count >= MinimumNumberOfTouchesToTrack) return;
                Finish(GestureRecognizerState.Ended);
            }
            else if (touches.Count == 0)
            {
                Finish(GestureRecognizerState.Failed);
            }
        }

        void Begin()
        {
            StartMotion(CurrentFocus());
            SetState(GestureRecognizerState.Began);
        }
    }
}
