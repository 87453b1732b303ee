// Stands in for UnityEngine.Input: the touch screen of a headless machine, whose fingers the host, a
// driver or a test sets in screen pixels (origin at the bottom left, as Unity's). Input.Press(id, x, y)
// puts a finger down or moves it, Input.Release(id) lifts it, Input.Tap(x, y) puts finger 0 down and
// lifts it a frame later. As Unity reads the device once a frame, what is set shows from the next
// frame on: a finger's first frame has phase Began, then Moved (or Stationary), and the frame after
// its lift Ended. mousePosition follows finger 0, as Unity's simulated mouse does, and stays where
// the finger was lifted. Input.Type(text) types keys on the keyboard ('\b' a backspace): the next
// frame's inputString holds them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        sealed class Finger
        {
            public Vector2 position;    // as the host set it
            public bool down = true;    // false once lifted
            public int liftAfter = -1;  // frames to stay down before the lift (Tap)
            public bool seen;           // reported in a frame already
            public Touch touch;         // what this frame reports
        }

        static readonly SortedDictionary<int, Finger> fingers = new SortedDictionary<int, Finger>();
        static readonly List<Touch> touches = new List<Touch>();
        static Vector3 pointer;
        static string typed = "", frameTyped = "";

        public static void Press(int fingerId, float x, float y)
        {
            Finger f;
            if (!fingers.TryGetValue(fingerId, out f) || !f.down) fingers[fingerId] = f = new Finger();
            f.position = new Vector2(x, y);
        }

        public static void Release(int fingerId)
        {
            Finger f;
            if (fingers.TryGetValue(fingerId, out f)) f.down = false;
        }

        public static void Tap(float x, float y)
        {
            Press(0, x, y);
            fingers[0].liftAfter = 1;
        }

        public static void Type(string text)
        {
            typed += text;
        }

        /// <summary>The keys typed since the last frame, as Unity's.</summary>
        public static string inputString { get { return frameTyped; } }

        public static int touchCount { get { return touches.Count; } }

        public static Touch GetTouch(int index) { return touches[index]; }

        public static Vector3 mousePosition { get { return pointer; } }

        // the frame's reading of the fingers, at the start of each frame
        internal static void NextFrame()
        {
            touches.Clear();
            frameTyped = typed;
            typed = "";
            foreach (KeyValuePair<int, Finger> kv in new List<KeyValuePair<int, Finger>>(fingers))
            {
                Finger f = kv.Value;
                if (f.seen && f.touch.phase == TouchPhase.Ended)
                {
                    fingers.Remove(kv.Key);
                    continue;
                }
                if (f.seen && f.liftAfter > 0 && --f.liftAfter == 0) f.down = false;
                Vector2 last = f.seen ? f.touch.position : f.position;
                TouchPhase phase = !f.seen ? TouchPhase.Began : !f.down ? TouchPhase.Ended : f.position != last ? TouchPhase.Moved : TouchPhase.Stationary;
                f.touch = new Touch { fingerId = kv.Key, position = f.position, deltaPosition = f.position - last, phase = phase };
                f.seen = true;
                touches.Add(f.touch);
                if (kv.Key == 0) pointer = f.position;
            }
        }
    }
}
