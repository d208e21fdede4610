// Stand-in for the IrrlichtLime engine: a video driver that draws nothing and keeps what the current frame drew.
using System;
using System.IO;
using System.Collections.Generic;
using IrrlichtLime.Core;

namespace IrrlichtLime.Video
{
    public enum DriverType
    {
        Direct3D9
    }

    public enum FogType
    {
        Linear
    }

    public enum MaterialType
    {
        Solid,
        TransparentAlphaChannel
    }

    public class Color
    {
        public Int32 Red { get; }
        public Int32 Green { get; }
        public Int32 Blue { get; }
        public Int32 Alpha { get; }

        public Color(Int32 red, Int32 green, Int32 blue, Int32 alpha = 255)
        {
            Red = red;
            Green = green;
            Blue = blue;
            Alpha = alpha;
        }

        public override String ToString()
        {
            return Red + "," + Green + "," + Blue + "," + Alpha;
        }
    }

    public class Colorf
    {
        public Single Red { get; }
        public Single Green { get; }
        public Single Blue { get; }

        public Colorf(Single red, Single green, Single blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }
    }

    public class Fog
    {
        public Color Color { get; }
        public FogType Type { get; }
        public Single Start { get; }
        public Single End { get; }
        public Single Density { get; }
        public Boolean PixelFog { get; }
        public Boolean RangeFog { get; }

        public Fog(Color color, FogType type, Single start, Single end, Single density, Boolean pixelFog, Boolean rangeFog)
        {
            Color = color;
            Type = type;
            Start = start;
            End = end;
            Density = density;
            PixelFog = pixelFog;
            RangeFog = rangeFog;
        }
    }

    public class Texture
    {
        public String Name { get; }

        public Texture(String name)
        {
            Name = name;
        }
    }

    public class Material
    {
        public MaterialType Type { get; set; }
        internal Texture[] Textures { get; } = new Texture[4];
    }

    public class VideoDriver
    {
        public Fog Fog { get; set; }
        /// <summary>
        /// Fixed at 800 by 600 until ResizeNotify, as CreateDevice ignores the creation parameters.
        /// </summary>
        public Dimension2Di ScreenSize { get; private set; } = new Dimension2Di(800, 600);
        public Recti ViewPort { get; private set; } = new Recti(0, 0, 800, 600);

        // What the current frame drew: "Rectangle x1,y1,x2,y2 r,g,b,a", a font's text, "Image file".
        public List<String> Drawn { get; } = new List<String>();

        public Texture GetTexture(String path)
        {
            // Irrlicht caches textures by path and returns the same one again; this makes a new
            // Texture on each call.
            return File.Exists(path) ? new Texture(path) : null;
        }

        public void ResizeNotify(Dimension2Di size)
        {
            ScreenSize = size;
            ViewPort = new Recti(0, 0, size.Width, size.Height);
        }

        public void BeginScene(Boolean backBuffer)
        {
            // The backBuffer flag is ignored; Irrlicht uses it to decide whether to clear the back
            // buffer.
            Drawn.Clear();
        }

        public void EndScene()
        {
        }

        public void Draw2DRectangle(Recti rect, Color color)
        {
            Drawn.Add("Rectangle " + rect + " " + color);
        }
    }
}
