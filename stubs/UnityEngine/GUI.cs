// Stands in for the Unity engine: textures, the GUI of the frame, and screen capture. It draws no
// fonts: a capture prints the frame's labels instead.
using System;
using System.Collections.Generic;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    public class GUIStyle { }

    public class Texture2D : Object
    {
        public readonly int width, height;
        Color[] m_Pixels;

        public Texture2D( int width, int height )
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[ width * height ];
        }

        // (0, 0) is the bottom left pixel
        public void SetPixel( int x, int y, Color color ) { if (x >= 0 && x < width && y >= 0 && y < height) m_Pixels[ y * width + x ] = color; }
        public Color GetPixel( int x, int y ) { return m_Pixels[ Math.Clamp( y, 0, height - 1 ) * width + Math.Clamp( x, 0, width - 1 ) ]; }
        public void Apply() { }
    }

    public static class GUI
    {
        public static Color color = Color.white;

        // what the frame Time.frameCount drew
        internal static List<(Rect, Texture2D, Color)> s_Textures = new List<(Rect, Texture2D, Color)>();
        internal static List<(Rect, string)> s_Labels = new List<(Rect, string)>();
        static int s_Frame;

        internal static void Frame()
        {
            if (s_Frame == Time.frameCount) return;
            s_Frame = Time.frameCount;
            s_Textures.Clear();
            s_Labels.Clear();
        }

        public static void DrawTexture( Rect position, Texture2D image ) { Frame(); s_Textures.Add( (position, image, color) ); }
        public static void Label( Rect position, string text ) { Frame(); s_Labels.Add( (position, text) ); }
    }

    public static class ScreenCapture
    {
        public const int width = 1280, height = 720;

        /// <summary>
        /// Writes what the last frame drew as a PNG file: its textures, tinted by GUI.color, over a
        /// black screen. Prints each label with its position.
        /// </summary>
        public static void CaptureScreenshot( string filename )
        {
            GUI.Frame();
            Color[] screen = new Color[ width * height ];
            foreach ((Rect r, Texture2D tex, Color tint) in GUI.s_Textures)
            {
                for (int y = Math.Max( (int)r.y, 0 ); y < Math.Min( (int)r.yMax, height ); ++y)
                for (int x = Math.Max( (int)r.x, 0 ); x < Math.Min( (int)r.xMax, width ); ++x)
                {
                    // the texture's rows run upwards, the screen's downwards
                    Color c = tex.GetPixel( (int)((x - r.x) * tex.width / r.width), (int)((r.yMax - 1 - y) * tex.height / r.height) ) * tint;
                    screen[ y * width + x ] = Color.Lerp( screen[ y * width + x ], c, c.a );
                }
            }
            PngBuilder png = PngBuilder.Create( width, height, false );
            for (int i = 0; i < screen.Length; ++i)
                png.SetPixel( Byte( screen[ i ].r ), Byte( screen[ i ].g ), Byte( screen[ i ].b ), i % width, i / width );
            using (FileStream file = File.Create( filename )) png.Save( file );
            foreach ((Rect r, string text) in GUI.s_Labels) Console.WriteLine( "label " + r.x + "," + r.y + ": " + text );
        }

        static byte Byte( float f ) { return (byte)Mathf.RoundToInt( Mathf.Clamp( f, 0, 1 ) * 255 ); }
    }
}
