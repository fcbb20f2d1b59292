// Stand-in for the VectorDraw CAD library (a CAD system, not rebuilt): the members part 004 (vdxFcnv)
// uses for its SketchUp export (render primitives, image binding, resource and file lookup, loading a
// native library). Only what its callers need, written from those callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using VectorDraw.Geometry;

namespace VectorDraw.Serialize
{
    public static class Activator
    {
        /// <summary>Looks for a file in the application folder. A Windows-style relative path such as
        /// "\VDF_x64\SketchUpAPI.dll" is read with slashes. Returns the full path when the file is
        /// there, else the name unchanged.</summary>
        public static string FindFile(string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name.Replace('\\', '/').TrimStart('/'));
            return File.Exists(path) ? path : name;
        }
    }

    public static class Serializer
    {
        /// <summary>Culture-independent text of a number, with a .NET format such as "0.0000".</summary>
        public static string DoubleToString(double value, string format) => value.ToString(format, CultureInfo.InvariantCulture);
    }

    public static class vdResourceManager
    {
        /// <summary>The bytes of the manifest resource path + "." + name in the type's assembly, or null
        /// when there is none. The caller passes "" and false for the last two; the stand-in reads neither.</summary>
        public static byte[] GetResourceBytes(Type type, string name, string path, string unused, bool unusedFlag)
        {
            using (Stream s = type.Assembly.GetManifestResourceStream(path + "." + name))
            {
                if (s == null) return null;
                var bytes = new MemoryStream();
                s.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
    }
}

namespace VectorDraw.Render
{
    /// <summary>An image given to a renderer.</summary>
    public class ImageBind
    {
        public Image Image;

        public ImageBind(Image image) { Image = image; }

        public bool IsValid() => Image != null;
    }
}

namespace VectorDraw.WinMessages
{
    /// <summary>Loading a native library, on dlopen/dlsym here.</summary>
    public static class Kernel32
    {
        const int RTLD_NOW = 2;
        [DllImport("libdl.so.2")] static extern IntPtr dlopen(string file, int mode);
        [DllImport("libdl.so.2")] static extern IntPtr dlsym(IntPtr handle, string name);

        /// <summary>The module handle, IntPtr.Zero when the library can't be loaded (a missing file
        /// too). dependencyFolder names where Windows would look for the library's own dependencies;
        /// the dynamic loader here needs no such hint.</summary>
        public static IntPtr LoadLibrary(string path, string dependencyFolder)
        {
            if (string.IsNullOrEmpty(path)) return IntPtr.Zero;
            return dlopen(File.Exists(path) ? Path.GetFullPath(path) : path, RTLD_NOW);
        }

        /// <summary>The address of an exported function, IntPtr.Zero when it is not exported.</summary>
        public static IntPtr GetProcAddress(IntPtr module, string name) => dlsym(module, name);
    }
}

namespace VectorDraw.Generics
{
    // Part 004 imports this namespace; nothing is used from it.
    internal static class NamespacePlaceholder { }
}

namespace RenderFormats
{
    /// <summary>The primitives a 3-D render hands to an exporter.</summary>
    public class PrimitiveRender3d
    {
        /// <summary>How a primitive is drawn: its id, colour and opacity, and whether an image repeats.</summary>
        public class PENSTYLE
        {
            public int Id;
            public Color color = Color.White;
            public byte alpha = 255;
            public bool IsImageRepeated = true;
        }

        /// <summary>A polygon mesh. FaceList holds groups of five: four 1-based numbers into VertexList
        /// (negative: the edge that starts at that corner is hidden; a triangle repeats its third
        /// corner) and a fifth entry; FaceNormals has one normal per group.</summary>
        public class MESH
        {
            public gPoints VertexList = new gPoints();
            public List<int> FaceList = new List<int>();
            public List<Vector> FaceNormals = new List<Vector>();
            /// <summary>Object to view coordinates; null when the vertices are already there.</summary>
            public Matrix object2view;
            /// <summary>Object coordinates to texture coordinates; null when untextured.</summary>
            public Matrix materialMatrix;
            public PENSTYLE penstyle = new PENSTYLE();
        }

        /// <summary>A triangle with its texture points and hidden edges.</summary>
        public class TRIANGLE
        {
            public gPoint p1, p2, p3;
            public Vector normal;
            public Matrix object2view;
            /// <summary>Texture points of p1..p3: the material matrix applied to them; null without one.</summary>
            public gPoint tp1, tp2, tp3;
            public bool imageNotRepeated;
            /// <summary>Hidden edges: bit 1 = p1-p2, 2 = p2-p3, 4 = p3-p1.</summary>
            public int visibility;

            /// <summary>The caller passes null for the four objects and 0 for the number after them;
            /// the stand-in keeps none of them.</summary>
            public TRIANGLE(gPoint p1, gPoint p2, gPoint p3, Vector normal, Matrix object2view, Matrix materialMatrix,
                object unused1, object unused2, object unused3, object unused4, int unused5, bool imageNotRepeated, int visibility)
            {
                this.p1 = p1; this.p2 = p2; this.p3 = p3;
                this.normal = normal;
                this.object2view = object2view;
                if (materialMatrix != null)
                {
                    tp1 = materialMatrix.Transform(p1);
                    tp2 = materialMatrix.Transform(p2);
                    tp3 = materialMatrix.Transform(p3);
                }
                this.imageNotRepeated = imageNotRepeated;
                this.visibility = visibility;
            }
        }
    }
}
