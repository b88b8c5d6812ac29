// Stands in for the Unity engine: input and time, as the engine's loop sets them each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Alpha0, Alpha6, Alpha7, Alpha8, Alpha9, LeftControl, RightControl,
        KeypadPlus, KeypadMinus, KeypadMultiply, KeypadDivide
    }

    public static class Input
    {
        // the keys down in this frame, and each axis's value
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey( KeyCode key ) { return keys.Contains( key ); }
        public static bool GetKeyDown( KeyCode key ) { return keys.Contains( key ); }

        public static float GetAxis( string axisName )
        {
            float value;
            axes.TryGetValue( axisName, out value );
            return value;
        }
    }

    public static class Time
    {
        public static float time;
        public static float fixedTime;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount;
    }
}
