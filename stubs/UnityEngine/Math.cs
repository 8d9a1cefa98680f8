// Stand-in for Unity's math types (UnityEngine): vectors, rectangles and the GUI matrix, with the
// called members only.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float _x, float _y) { x = _x; y = _y; }

        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float _x, float _y, float _z) { x = _x; y = _y; z = _z; }

        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 operator *(float _factor, Vector3 _v) { return new Vector3(_factor * _v.x, _factor * _v.y, _factor * _v.z); }

        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float _x, float _y, float _width, float _height) { x = _x; y = _y; width = _width; height = _height; }

        public bool Contains(Vector2 _point)
        {
            return _point.x >= x && _point.x < x + width && _point.y >= y && _point.y < y + height;
        }

        public override string ToString() { return "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")"; }
    }

    /// <summary>Only scaling, which is all the GUI matrix is used for here.</summary>
    public struct Matrix4x4
    {
        public float m00, m11;

        public static Matrix4x4 identity { get { return Scale(Vector3.one); } }

        /// <summary>
        /// Keeps only the x and y scale, so MultiplyPoint3x4 returns z unchanged, where Unity would
        /// multiply it by the scale's z.
        /// </summary>
        public static Matrix4x4 Scale(Vector3 _scale) { return new Matrix4x4 { m00 = _scale.x, m11 = _scale.y }; }

        public Vector3 MultiplyPoint3x4(Vector3 _point) { return new Vector3(m00 * _point.x, m11 * _point.y, _point.z); }
    }
}
