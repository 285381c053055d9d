// Stand-in for the Fingers plug-in's tap gesture (DigitalRubyShared): Ended when a touch lifts within
// ThresholdSeconds and within ThresholdUnits (inches, through Screen.dpi) of where it came down; Failed otherwise.
using UnityEngine;

namespace DigitalRubyShared
{
    public class TapGestureRecognizer : GestureRecognizer
    {
        public float ThresholdSeconds { get; set; } = 0.5f;
        public float ThresholdUnits { get; set; } = 0.35f;

        Vector2 start;
        float startTime;

        internal override void TouchDown(int id, Vector2 pos)
        {
            if (touches.Count >= MaximumNumberOfTouchesToTrack || IsTracking(id)) return;
            touches.Add((id, pos));
            if (touches.Count > 1) return;
            start = pos;
            startTime = Time.unscaledTime;
            SetFocus(pos);
        }

        internal override void TouchMove(int id, Vector2 pos)
        {
            if (!IsTracking(id)) return;
            MoveTouch(id, pos);
            if ((pos - start).magnitude > UnitsToPixels(ThresholdUnits)) Fail(pos);
        }

        internal override void TouchUp(int id, Vector2 pos)
        {
            if (!IsTracking(id)) return;
            MoveTouch(id, pos);
            touches.RemoveAll(t => t.id == id);
            if (touches.Count > 0) return;
            SetFocus(pos);
            bool quick = Time.unscaledTime - startTime <= ThresholdSeconds + 1e-4f;
            bool still = (pos - start).magnitude <= UnitsToPixels(ThresholdUnits);
            Finish(quick && still ? GestureRecognizerState.Ended : GestureRecognizerState.Failed);
        }

        void Fail(Vector2 pos)
        {
            SetFocus(pos);
            Finish(GestureRecognizerState.Failed);
        }
    }
}
