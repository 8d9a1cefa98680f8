// Stand-in for Unity's immediate-mode GUI (UnityEngine): nothing is rendered; every control drawn is
// recorded with its rect in screen pixels (through groups and GUI.matrix) and its text, and a Button
// is true in the frame the pointer is released inside that rect.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset() { }

        public RectOffset(int _left, int _right, int _top, int _bottom) { left = _left; right = _right; top = _top; bottom = _bottom; }
    }

    public class GUIStyle
    {
        public float fixedWidth, fixedHeight;
        public RectOffset margin = new RectOffset();
    }

    /// <summary>A control drawn in the last frame.</summary>
    public class GUIControl
    {
        public string kind, text;
        public Rect rect;

        public override string ToString() { return kind + " \"" + text + "\" at " + rect; }
    }

    public static class GUI
    {
        public static Matrix4x4 matrix = Matrix4x4.identity;
        /// <summary>
        /// Depth has no effect here, unlike Unity, where lower depth draws on top and takes input
        /// first.
        /// </summary>
        public static int depth;

        static readonly Stack<Vector2> groups = new Stack<Vector2>();

        static Vector2 offset { get { return groups.Count > 0 ? groups.Peek() : new Vector2(0, 0); } }

        public static void Label(Rect _position, string _text, GUIStyle _style) { Record("Label", _position, _text); }

        public static bool Button(Rect _position, string _text, GUIStyle _style)
        {
            Rect rect = Record("Button", _position, _text);
            // Only the release position counts; Unity also needs the press to have begun on the
            // button.
            return EngineHost.released && rect.Contains(EngineHost.pointer);
        }

        public static bool Button(Rect _position, Texture2D _image, GUIStyle _style)
        {
            // The image appears only as its name in brackets.
            return Button(_position, "[" + _image.name + "]", _style);
        }

        public static void BeginGroup(Rect _position, string _text, GUIStyle _style)
        {
            Record("Group", _position, _text);
            groups.Push(new Vector2(offset.x + _position.x, offset.y + _position.y));
        }

        public static void EndGroup() { groups.Pop(); }

        static Rect Record(string _kind, Rect _position, string _text)
        {
            Vector3 topLeft = matrix.MultiplyPoint3x4(new Vector3(offset.x + _position.x, offset.y + _position.y, 0));
            Vector3 size = matrix.MultiplyPoint3x4(new Vector3(_position.width, _position.height, 0));
            Rect rect = new Rect(topLeft.x, topLeft.y, size.x, size.y);
            EngineHost.controls.Add(new GUIControl { kind = _kind, rect = rect, text = _text });
            return rect;
        }

        internal static void Reset()
        {
            matrix = Matrix4x4.identity;
            depth = 0;
            groups.Clear();
        }
    }
}
