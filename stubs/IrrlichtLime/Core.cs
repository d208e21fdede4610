// Stand-in for the IrrlichtLime engine: the core math types that the game calls, computed for real.
using System;
using System.Linq;
using System.Collections.Generic;

namespace IrrlichtLime.Core
{
    public class Vector3Df
    {
        public Single X { get; set; }
        public Single Y { get; set; }
        public Single Z { get; set; }

        public Vector3Df(Single x, Single y, Single z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3Df(Vector3Df other) : this(other.X, other.Y, other.Z)
        {
        }

        public static Vector3Df operator +(Vector3Df a, Vector3Df b)
        {
            return new Vector3Df(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3Df operator -(Vector3Df a, Vector3Df b)
        {
            return new Vector3Df(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3Df operator *(Vector3Df a, Single scalar)
        {
            return new Vector3Df(a.X * scalar, a.Y * scalar, a.Z * scalar);
        }

        public static Vector3Df operator /(Vector3Df a, Single scalar)
        {
            return new Vector3Df(a.X / scalar, a.Y / scalar, a.Z / scalar);
        }

        public Vector3Df Invert()
        {
            X = -X;
            Y = -Y;
            Z = -Z;
            return this;
        }

        public Single GetDistanceFrom(Vector3Df other)
        {
            Vector3Df d = this - other;
            return (Single)Math.Sqrt(d.X * d.X + d.Y * d.Y + d.Z * d.Z);
        }

        // Turns about the Y axis through center: (0,0,1) turned by -t becomes (sin t, 0, cos t).
        public void RotateXZby(Double degrees, Vector3Df center)
        {
            Double radians = degrees * Math.PI / 180;
            Double x = X - center.X;
            Double z = Z - center.Z;
            X = (Single)(x * Math.Cos(radians) - z * Math.Sin(radians) + center.X);
            Z = (Single)(x * Math.Sin(radians) + z * Math.Cos(radians) + center.Z);
        }
    }

    public class Vector2Di
    {
        public Int32 X { get; set; }
        public Int32 Y { get; set; }

        public Vector2Di(Int32 x, Int32 y)
        {
            X = x;
            Y = y;
        }
    }

    public class Dimension2Di
    {
        public Int32 Width { get; set; }
        public Int32 Height { get; set; }
        public Int32 Area { get { return Width * Height; } }

        public Dimension2Di(Int32 width, Int32 height)
        {
            Width = width;
            Height = height;
        }
    }

    public class Recti
    {
        public Vector2Di UpperLeftCorner { get; set; }
        public Vector2Di LowerRightCorner { get; set; }
        public Int32 Width { get { return LowerRightCorner.X - UpperLeftCorner.X; } }
        public Int32 Height { get { return LowerRightCorner.Y - UpperLeftCorner.Y; } }

        public Recti(Int32 x1, Int32 y1, Int32 x2, Int32 y2)
        {
            UpperLeftCorner = new Vector2Di(x1, y1);
            LowerRightCorner = new Vector2Di(x2, y2);
        }

        public override String ToString()
        {
            return UpperLeftCorner.X + "," + UpperLeftCorner.Y + "," + LowerRightCorner.X + "," + LowerRightCorner.Y;
        }
    }

    public class AABBox
    {
        public Vector3Df MinEdge { get; set; }
        public Vector3Df MaxEdge { get; set; }

        public AABBox(Vector3Df min, Vector3Df max)
        {
            MinEdge = min;
            MaxEdge = max;
        }

        // The smallest box around the points; with none, an empty box at the origin.
        internal static AABBox Around(List<Vector3Df> points)
        {
            if (points.Count == 0)
                return new AABBox(new Vector3Df(0, 0, 0), new Vector3Df(0, 0, 0));

            return new AABBox(
                new Vector3Df(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                new Vector3Df(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)));
        }
    }

    public class Line3Df
    {
        public Vector3Df Start { get; set; }
        public Vector3Df End { get; set; }

        public Line3Df(Vector3Df start, Vector3Df end)
        {
            Start = start;
            End = end;
        }
    }
}
