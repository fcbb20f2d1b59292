// Stand-in for the VectorDraw CAD library (a CAD system, not rebuilt): points, vertex lists and
// the 4x4 matrix that the program and part 004 use. Only the members they call.
using System.Collections.Generic;

namespace VectorDraw.Geometry
{
    public class gPoint
    {
        public double x;
        public double y;
        public double z;

        public gPoint() { }
        public gPoint(double x, double y) { this.x = x; this.y = y; }
        public gPoint(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public gPoint(gPoint p) : this(p.x, p.y, p.z) { }

        public override bool Equals(object obj) => obj is gPoint p && p.x == x && p.y == y && p.z == z;
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() * 31) ^ (z.GetHashCode() * 17);
        // Points compare by coordinates (the program tests a polyline's first and last vertex with ==).
        public static bool operator ==(gPoint a, gPoint b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(gPoint a, gPoint b) => !(a == b);
    }

    public class Vector : gPoint
    {
        public Vector(double x, double y, double z) : base(x, y, z) { }
        public Vector(gPoint p) : base(p) { }
    }

    public class Vertex : gPoint
    {
        public Vertex() { }
        public Vertex(double x, double y, double z) : base(x, y, z) { }
        public Vertex(gPoint p) : base(p) { }
    }

    public class gPoints : List<gPoint> { }

    public class Vertexes : List<Vertex>
    {
        public Vertexes() { }
        public Vertexes(Vertexes copy) : base(copy) { }

        public void InsertAt(int index, Vertex v) => Insert(index, v);
    }

    /// <summary>Affine 4x4 matrix acting on column vectors (x, y, z, 1).</summary>
    public class Matrix
    {
        public double[,] A = { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };

        public gPoint Transform(gPoint p) => new gPoint(
            A[0, 0] * p.x + A[0, 1] * p.y + A[0, 2] * p.z + A[0, 3],
            A[1, 0] * p.x + A[1, 1] * p.y + A[1, 2] * p.z + A[1, 3],
            A[2, 0] * p.x + A[2, 1] * p.y + A[2, 2] * p.z + A[2, 3]);
    }

    [System.Flags]
    public enum OsnapMode { NONE = 0, END = 1, MID = 2, CEN = 4, NEA = 8 }
}

namespace VectorDraw.Geometry.TransformMatrix
{
    // Window1.PlotState.cs imports this namespace; nothing is used from it.
    internal static class NamespacePlaceholder { }
}
