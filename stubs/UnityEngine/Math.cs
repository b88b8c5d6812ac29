// Stands in for the Unity engine: its math and data types, with only the members the scripts call.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Rad2Deg = 180f / PI;

        public static float Abs( float f ) { return Math.Abs( f ); }
        public static float Sin( float f ) { return (float)Math.Sin( f ); }
        public static float Atan( float f ) { return (float)Math.Atan( f ); }
        public static float Atan2( float y, float x ) { return (float)Math.Atan2( y, x ); }
        public static float Exp( float f ) { return (float)Math.Exp( f ); }
        public static float Sqrt( float f ) { return (float)Math.Sqrt( f ); }
        public static float Min( float a, float b ) { return a < b ? a : b; }
        public static float Max( float a, float b ) { return a > b ? a : b; }
        // zero counts as positive
        public static float Sign( float f ) { return f >= 0 ? 1f : -1f; }
        public static int CeilToInt( float f ) { return (int)Math.Ceiling( f ); }
        public static int FloorToInt( float f ) { return (int)Math.Floor( f ); }
        public static int RoundToInt( float f ) { return (int)Math.Round( f ); }

        public static float Clamp( float value, float min, float max )
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        public static float Lerp( float a, float b, float t ) { return a + (b - a) * Clamp( t, 0, 1 ); }

        public static float InverseLerp( float a, float b, float value )
        {
            return a != b ? Clamp( (value - a) / (b - a), 0, 1 ) : 0;
        }

        public static float MoveTowards( float current, float target, float maxDelta )
        {
            if (Abs( target - current ) <= maxDelta) return target;
            return current + Sign( target - current ) * maxDelta;
        }

        public static bool Approximately( float a, float b )
        {
            return Abs( b - a ) < Max( 1e-6f * Max( Abs( a ), Abs( b ) ), float.Epsilon * 8 );
        }
    }

    [Serializable]
    public struct Vector2
    {
        public float x, y;

        public Vector2( float x, float y ) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2( 0, 0 ); } }
        public float magnitude { get { return Mathf.Sqrt( x * x + y * y ); } }
        // zero when too short to have a direction
        public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? new Vector2( x / m, y / m ) : zero; } }
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;

        public Vector3( float x, float y, float z ) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3( 0, 0, 0 ); } }
        public static Vector3 up { get { return new Vector3( 0, 1, 0 ); } }
        public static Vector3 right { get { return new Vector3( 1, 0, 0 ); } }
        public static Vector3 forward { get { return new Vector3( 0, 0, 1 ); } }
        public float magnitude { get { return Mathf.Sqrt( Dot( this, this ) ); } }

        public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
        public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
        public static Vector3 operator -( Vector3 a ) { return new Vector3( -a.x, -a.y, -a.z ); }
        public static Vector3 operator *( Vector3 a, float d ) { return new Vector3( a.x * d, a.y * d, a.z * d ); }
        public static Vector3 operator *( float d, Vector3 a ) { return a * d; }
        public static Vector3 operator /( Vector3 a, float d ) { return new Vector3( a.x / d, a.y / d, a.z / d ); }

        public static float Dot( Vector3 a, Vector3 b ) { return a.x * b.x + a.y * b.y + a.z * b.z; }

        public static Vector3 Cross( Vector3 a, Vector3 b )
        {
            return new Vector3( a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x );
        }
    }

    [Serializable]
    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion( float x, float y, float z, float w ) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion( 0, 0, 0, 1 ); } }

        public static Quaternion AngleAxis( float angle, Vector3 axis )
        {
            float half = angle * 0.5f / Mathf.Rad2Deg;
            Vector3 v = axis * (Mathf.Sin( half ) / axis.magnitude);
            return new Quaternion( v.x, v.y, v.z, (float)Math.Cos( half ) );
        }

        public static Quaternion operator *( Quaternion a, Quaternion b )
        {
            return new Quaternion( a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                                   a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                                   a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                                   a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z );
        }

        public static Vector3 operator *( Quaternion q, Vector3 v )
        {
            // v + 2w (u x v) + 2 u x (u x v), u the vector part
            Vector3 u = new Vector3( q.x, q.y, q.z );
            Vector3 t = Vector3.Cross( u, v ) * 2;
            return v + t * q.w + Vector3.Cross( u, t );
        }
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;

        public Color( float r, float g, float b, float a = 1 ) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white { get { return new Color( 1, 1, 1 ); } }
        public static Color red { get { return new Color( 1, 0, 0 ); } }
        public static Color green { get { return new Color( 0, 1, 0 ); } }
        public static Color blue { get { return new Color( 0, 0, 1 ); } }
        public static Color cyan { get { return new Color( 0, 1, 1 ); } }
        public static Color magenta { get { return new Color( 1, 0, 1 ); } }
        public static Color yellow { get { return new Color( 1, 0.92f, 0.016f ); } }

        // every channel, alpha too
        public static Color operator *( Color c, float d ) { return new Color( c.r * d, c.g * d, c.b * d, c.a * d ); }
        public static Color operator *( Color c, Color d ) { return new Color( c.r * d.r, c.g * d.g, c.b * d.b, c.a * d.a ); }

        public static Color Lerp( Color a, Color b, float t )
        {
            t = Mathf.Clamp( t, 0, 1 );
            return new Color( a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t );
        }
    }

    /// <summary>
    /// Setting an edge (xMin, xMax, yMin, yMax) moves that edge and keeps the opposite one.
    /// </summary>
    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;

        public Rect( float x, float y, float width, float height ) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public float xMin { get { return x; } set { width += x - value; x = value; } }
        public float yMin { get { return y; } set { height += y - value; y = value; } }
        public float xMax { get { return x + width; } set { width = value - x; } }
        public float yMax { get { return y + height; } set { height = value - y; } }
    }
}
