// Stand-in for Unity's immediate-mode GUI and input: nothing is drawn; each call is recorded in screen pixels,
// and buttons and text fields answer the taps the host queued.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        private static readonly Stack<Vector2> groups = new Stack<Vector2>();
        private static Vector2 groupOrigin;

        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }
        public static bool enabled { get; set; } = true;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        internal static void BeginPass()
        {
            color = Color.white;
            enabled = true;
            depth = 0;
            matrix = Matrix4x4.identity;
            groups.Clear();
            groupOrigin = Vector2.zero;
        }

        /// <summary>A rect of the current group and matrix in screen pixels.</summary>
        internal static Rect ToScreen(Rect r)
        {
            Vector3 a = matrix.MultiplyPoint(new Vector3(r.x + groupOrigin.x, r.y + groupOrigin.y, 0));
            Vector3 b = matrix.MultiplyPoint(new Vector3(r.x + groupOrigin.x + r.width, r.y + groupOrigin.y + r.height, 0));
            return new Rect(a.x, a.y, b.x - a.x, b.y - a.y);
        }

        internal static Rect Record(string kind, Rect r, string text)
        {
            Rect screen = ToScreen(r);
            Simulation.Drawn.Add(new GuiRecord { Kind = kind, Rect = screen, Text = text });
            return screen;
        }

        private static string TextureName(Texture t) { return t == null ? string.Empty : "[" + t.name + "]"; }

        public static void BeginGroup(Rect position) { BeginGroup(position, string.Empty); }

        public static void BeginGroup(Rect position, string text)
        {
            Record("Group", position, text);
            groups.Push(groupOrigin);
            groupOrigin = new Vector2(groupOrigin.x + position.x, groupOrigin.y + position.y);
        }

        public static void EndGroup()
        {
            groupOrigin = groups.Count > 0 ? groups.Pop() : Vector2.zero;
        }

        public static void Label(Rect position, string text) { Record("Label", position, text); }
        public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text); }

        public static void DrawTexture(Rect position, Texture image) { Record("Texture", position, TextureName(image)); }

        /// <summary>The style's background (stretched by its border) with the text on it.</summary>
        public static void Box(Rect position, string text, GUIStyle style)
        {
            Record("Box", position, string.IsNullOrEmpty(text) && style != null ? TextureName(style.normal.background) : text);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            string shown = string.IsNullOrEmpty(text) && style != null && style.normal.background != null ? TextureName(style.normal.background) : text;
            Rect screen = Record("Button", position, shown);
            return enabled && Input.TakeTap(screen) != null;
        }

        public static string TextField(Rect position, string text, GUIStyle style)
        {
            Rect screen = Record("TextField", position, text);
            if (!enabled) return text;
            Input.Tap tap = Input.TakeTap(screen);
            return tap != null && tap.text != null ? tap.text : text;
        }
    }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Matrix4x4 toPivot = Matrix4x4.TRS(new Vector3(pivotPoint.x, pivotPoint.y, 0), Quaternion.identity, Vector3.one);
            Matrix4x4 s = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale.x, scale.y, 1));
            Matrix4x4 back = Matrix4x4.TRS(new Vector3(-pivotPoint.x, -pivotPoint.y, 0), Quaternion.identity, Vector3.one);
            GUI.matrix = toPivot * s * back * GUI.matrix;
        }
    }

    public sealed class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text ?? string.Empty; }
    }

    public sealed class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        LowerLeft, LowerCenter, LowerRight,
    }

    public sealed class GUIStyle
    {
        public GUIStyleState normal { get; private set; } = new GUIStyleState();
        public GUIStyleState active { get; private set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; private set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
        public RectOffset border { get; set; } = new RectOffset();
        public Font font { get; set; }
        public int fontSize { get; set; }
        public bool richText { get; set; }

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
            active = new GUIStyleState { background = other.active.background, textColor = other.active.textColor };
            onNormal = new GUIStyleState { background = other.onNormal.background, textColor = other.onNormal.textColor };
            alignment = other.alignment;
            border = other.border;
            font = other.font;
            fontSize = other.fontSize;
            richText = other.richText;
        }

        public static GUIStyle none { get { return new GUIStyle(); } }

        /// <summary>Size of the text on one line: a wide (CJK) character takes the font size, another half of it.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            float size = fontSize > 0 ? fontSize : 13;
            float w = 0;
            foreach (char c in content.text) w += c > 0x2E80 ? size : size * 0.5f;
            return new Vector2(w, size * 1.2f);
        }
    }

    public enum EventType
    {
        MouseDown,
        MouseUp,
        Repaint,
        Layout,
    }

    public sealed class Event
    {
        private static readonly Event theEvent = new Event();
        public static Event current { get { return theEvent; } }
        public EventType type { get { return EventType.Repaint; } }
    }

    public enum KeyCode
    {
        None,
        Escape = 27,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        /// <summary>Screen pixels from the bottom left, as Unity gives it.</summary>
        public Vector2 position { get; set; }
    }

    /// <summary>
    /// Mouse and touch state made from the queued taps and drags, one finger at a time. A tap: down on one frame, up
    /// on the next. A drag: down (Began) at its start, then one frame a step along the line (Moved, or Stationary
    /// when the step does not move), then up (Ended) at its end. GUI controls answer taps only.
    /// </summary>
    public static class Input
    {
        internal sealed class Tap
        {
            public Vector2 pos;
            public string text;
            public bool used;
            public Vector2 from, to;    // a drag's line
            public int frames, step;    // a drag's steps (0 for a tap)
            public TouchPhase phase;
        }

        private static readonly Queue<Tap> queue = new Queue<Tap>();
        private static Tap finger, last;

        internal static void QueueTap(float x, float y, string text)
        {
            queue.Enqueue(new Tap { from = new Vector2(x, y), text = text });
        }

        internal static void QueueDrag(float x0, float y0, float x1, float y1, int frames)
        {
            queue.Enqueue(new Tap { from = new Vector2(x0, y0), to = new Vector2(x1, y1), frames = Math.Max(1, frames) });
        }

        internal static void BeginFrame()
        {
            if (finger != null)
            {
                last = finger;
                if (finger.phase == TouchPhase.Ended) finger = null;
                else if (finger.step < finger.frames)
                {
                    finger.step++;
                    float t = (float)finger.step / finger.frames;
                    Vector2 p = new Vector2(finger.from.x + (finger.to.x - finger.from.x) * t, finger.from.y + (finger.to.y - finger.from.y) * t);
                    finger.phase = (p - finger.pos).sqrMagnitude < 1e-6f ? TouchPhase.Stationary : TouchPhase.Moved;
                    finger.pos = p;
                }
                else finger.phase = TouchPhase.Ended;
            }
            if (finger == null && queue.Count > 0)
            {
                finger = queue.Dequeue();
                finger.pos = finger.from;
                finger.phase = TouchPhase.Began;
            }
        }

        internal static void EndFrame() { }

        internal static void Reset()
        {
            queue.Clear();
            finger = last = null;
        }

        /// <summary>The tap of this frame, when it falls inside the screen rect and no other control took it.</summary>
        internal static Tap TakeTap(Rect screen)
        {
            if (finger == null || finger.phase != TouchPhase.Began || finger.frames > 0 || finger.used || !screen.Contains(finger.pos)) return null;
            finger.used = true;
            return finger;
        }

        public static bool GetMouseButtonDown(int button) { return button == 0 && finger != null && finger.phase == TouchPhase.Began; }

        /// <summary>Held: from the down frame until the up frame (a tap is released on the next frame).</summary>
        public static bool GetMouseButton(int button) { return button == 0 && finger != null && finger.phase != TouchPhase.Ended; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && finger != null && finger.phase == TouchPhase.Ended; }

        /// <summary>Where the finger is (or last was), in screen pixels from the bottom left, as Unity gives it.</summary>
        public static Vector3 mousePosition
        {
            get
            {
                Tap t = finger ?? last;
                return t == null ? Vector3.zero : new Vector3(t.pos.x, Screen.height - t.pos.y, 0f);
            }
        }

        public static int touchCount { get { return finger != null ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0) throw new ArgumentOutOfRangeException("index");
            return new Touch { fingerId = 0, phase = finger.phase, position = new Vector2(finger.pos.x, Screen.height - finger.pos.y) };
        }

        public static bool GetKeyDown(KeyCode key) { return false; }
    }
}
