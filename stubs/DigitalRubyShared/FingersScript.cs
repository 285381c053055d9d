// Stand-in for the Fingers plug-in's FingersScript (DigitalRubyShared): a singleton made on first access that
// holds the gestures and feeds them the host's touches. The host queues touches (pixels, y up from the bottom);
// they are delivered once a frame through Engine.FrameHooks, at most one event per finger per frame (moves of a
// finger queued within one frame merge into the last), every gesture seeing every touch.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
    public class FingersScript
    {
        static FingersScript instance;

        static FingersScript() { Engine.Resetting += () => instance = null; }

        public static FingersScript Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FingersScript();
                    Engine.FrameHooks.Add(instance.ProcessTouches);
                }
                return instance;
            }
        }

        enum Phase { Down, Move, Up }

        readonly List<GestureRecognizer> gestures = new List<GestureRecognizer>();
        readonly List<(Phase phase, int id, Vector2 pos)> queue = new List<(Phase, int, Vector2)>();

        public bool AddGesture(GestureRecognizer gesture)
        {
            if (gesture == null || gestures.Contains(gesture)) return false;
            gestures.Add(gesture);
            return true;
        }

        public bool RemoveGesture(GestureRecognizer gesture)
        {
            if (gesture == null || !gestures.Remove(gesture)) return false;
            gesture.Reset();
            return true;
        }

        // ---- Host API ----

        public void TouchDown(int id, float x, float y) => queue.Add((Phase.Down, id, new Vector2(x, y)));
        public void TouchMove(int id, float x, float y) => queue.Add((Phase.Move, id, new Vector2(x, y)));
        public void TouchUp(int id, float x, float y) => queue.Add((Phase.Up, id, new Vector2(x, y)));
        /// <summary>Touch events not yet delivered.</summary>
        public int PendingTouchCount => queue.Count;

        void ProcessTouches()
        {
            var served = new HashSet<int>();
            var batch = new List<(Phase phase, int id, Vector2 pos)>();
            for (int i = 0; i < queue.Count; i++)
            {
                var e = queue[i];
                if (served.Contains(e.id)) continue;
                served.Add(e.id);
                queue.RemoveAt(i--);
                if (e.phase == Phase.Move)
                    while (i + 1 < queue.Count)
                    {
                        int next = queue.FindIndex(i + 1, q => q.id == e.id);
                        if (next < 0 || queue[next].phase != Phase.Move) break;
                        e = queue[next];
                        queue.RemoveAt(next);
                    }
                batch.Add(e);
            }
            foreach (var e in batch) Deliver(e.phase, e.id, e.pos);
        }

        void Deliver(Phase phase, int id, Vector2 pos)
        {
            foreach (var g in gestures.ToArray())
            {
                if (!gestures.Contains(g)) continue;
                try
                {
                    if (phase == Phase.Down) g.TouchDown(id, pos);
                    else if (phase == Phase.Move) g.TouchMove(id, pos);
                    else g.TouchUp(id, pos);
                }
                catch (System.Exception ex) { Debug.LogException(ex); }
            }
        }
    }
}
