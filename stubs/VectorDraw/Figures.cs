// Stand-in for the VectorDraw CAD library (a CAD system, not rebuilt): layers, blocks, figures and
// their collections, held in memory. Only the members the program calls; the geometry that the
// program reads back (polyline area, length, closest point, segment index, circle division, insert
// placement) is computed for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace VectorDraw.Professional.vdPrimaries
{
    public class vdPrimary
    {
        internal vdDocument Doc;
        public void SetUnRegisterDocument(vdDocument doc) => Doc = doc;
        public virtual void setDocumentDefaults() { }
    }

    public abstract class vdFigure : vdPrimary
    {
        public vdLayer Layer { get; set; }
        public vdColor PenColor { get; set; } = new vdColor();
        public VdConstLineWeight LineWeight { get; set; } = VdConstLineWeight.vdLnWtByLayer;
        public string ToolTip { get; set; } = "";
        public bool Deleted { get; set; }
        internal vdEntities Owner;

        /// <summary>Takes the document's active layer, as at the time of the call.</summary>
        public override void setDocumentDefaults() { if (Doc != null) Layer = Doc.ActiveLayer; }
        public void Update() { }
        public void Invalidate() => Doc?.Redraw(false);

        /// <summary>The figure as a chain of world points (for extents, selection and painting).</summary>
        internal abstract List<gPoint> Outline();
        internal Color DrawColor => PenColor.ByLayer && Layer != null ? Layer.PenColor.SystemColor : PenColor.SystemColor;
    }

    public class vdLayer : vdPrimary
    {
        public string Name { get; set; } = "";
        public bool Lock { get; set; }
        public bool On { get; set; } = true;
        public vdColor PenColor { get; set; } = new vdColor();
        public VdConstLineWeight LineWeight { get; set; } = VdConstLineWeight.vdLnWtByLayer;

        /// <summary>The figures of the drawing that lie on this layer; EraseAll on it erases them from the drawing.</summary>
        public vdEntities GetReferenceObjects()
        {
            var found = new vdEntities(null, false);
            if (Doc != null)
                foreach (vdFigure f in Doc.Model.Entities)
                    if (f.Layer == this && !f.Deleted) found.AddItem(f);
            return found;
        }
    }

    public class vdBlock : vdPrimary
    {
        public string Name { get; set; } = "";
        public vdEntities Entities { get; } = new vdEntities(null, true);
        public void Update() { }
    }

    public class vdLayout
    {
        public vdEntities Entities { get; }
        internal vdLayout(vdDocument doc) => Entities = new vdEntities(doc, true);
    }

    public class vdTextstyle
    {
        public double Height { get; set; } = 1.0;
    }

    public class vdImageDef : vdPrimary
    {
        public string Name { get; set; } = "";
        public Color Transparency { get; set; }
        // The image data stays with the caller: the stand-in shows no pictures.
        public void SetImageFromDataObject(System.Runtime.InteropServices.ComTypes.IDataObject data) { }
    }
}

namespace VectorDraw.Professional.vdCollections
{
    public class vdEntities : IEnumerable<vdFigure>
    {
        readonly List<vdFigure> items = new List<vdFigure>();
        readonly vdDocument doc;   // set for a layout's figures: they take the active layer when they have none
        readonly bool owns;        // false for a list of references (GetReferenceObjects)

        public vdEntities() : this(null, true) { }
        internal vdEntities(vdDocument doc, bool owns) { this.doc = doc; this.owns = owns; }

        public int Count => items.Count;
        public vdFigure this[int i] => items[i];

        public bool AddItem(vdFigure f)
        {
            if (f == null) return false;
            if (doc != null && f.Layer == null) f.Layer = doc.ActiveLayer;
            if (owns) f.Owner = this;
            items.Add(f);
            return true;
        }

        /// <summary>Erases every figure of the list that is not on a locked layer, also from the drawing that holds it.</summary>
        public void EraseAll()
        {
            foreach (var f in items.Where(Erasable).ToList())
            {
                f.Deleted = true;
                f.Owner?.items.Remove(f);
                f.Owner = null;
                items.Remove(f);
            }
        }

        internal static bool Erasable(vdFigure f) => f.Layer == null || !f.Layer.Lock;
        internal void Clear() => items.Clear();
        public IEnumerator<vdFigure> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Named items of a drawing (layers, blocks, images); names compare case-insensitively.</summary>
    public class vdNamedItems<T> : IEnumerable<T> where T : vdPrimary
    {
        internal readonly List<T> Items = new List<T>();
        readonly Func<T, string> name;
        internal vdNamedItems(Func<T, string> name) => this.name = name;

        public T FindName(string n) => Items.FirstOrDefault(i => string.Equals(name(i), n, StringComparison.OrdinalIgnoreCase));
        /// <summary>Adds the item unless one of that name exists (then returns false).</summary>
        public bool AddItem(T item)
        {
            if (item == null || FindName(name(item)) != null) return false;
            Items.Add(item);
            return true;
        }
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class vdLayers : vdNamedItems<vdLayer>
    {
        readonly vdDocument doc;
        internal vdLayers(vdDocument doc) : base(l => l.Name) => this.doc = doc;
        /// <summary>The layer of that name, made when missing.</summary>
        public vdLayer Add(string name)
        {
            var l = FindName(name);
            if (l == null) { l = new vdLayer { Name = name }; l.SetUnRegisterDocument(doc); Items.Add(l); }
            return l;
        }
    }

    public class vdBlocks : vdNamedItems<vdBlock>
    {
        readonly vdDocument doc;
        internal vdBlocks(vdDocument doc) : base(b => b.Name) => this.doc = doc;
        public vdBlock Add(string name)
        {
            var b = FindName(name);
            if (b == null) { b = new vdBlock { Name = name }; b.SetUnRegisterDocument(doc); Items.Add(b); }
            return b;
        }
    }

    public class vdImages : vdNamedItems<vdImageDef>
    {
        internal vdImages() : base(i => i.Name) { }
    }

    public class vdSelection : vdPrimary, IEnumerable<vdFigure>
    {
        readonly List<vdFigure> items = new List<vdFigure>();
        public string Name { get; set; } = "";
        public int Count => items.Count;
        public vdFigure this[int i] => items[i];

        /// <summary>Crossing polygon: every figure of the drawing with a point inside the polygon
        /// (view coordinates) that the document's OnFilterFigure handler does not refuse.</summary>
        public void Select(VectorDraw.Render.RenderSelect.SelectingMode mode, gPoints points)
        {
            if (Doc == null || points == null || points.Count < 3) return;
            var poly = points.Select(Doc.View2WorldMatrix.Transform).ToList();
            foreach (vdFigure f in Doc.Model.Entities)
                if (!f.Deleted && f.Outline().Any(p => Inside(poly, p)) && !Doc.Refuses(VdConstFilterFig.SELECT, f))
                    items.Add(f);
        }

        static bool Inside(List<gPoint> poly, gPoint p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
                if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
                    p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside;
        }

        public IEnumerator<vdFigure> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class vdSelections
    {
        internal readonly List<vdSelection> Items = new List<vdSelection>();
        public vdSelection Last => Items.LastOrDefault();
    }
}

namespace VectorDraw.Professional.vdFigures
{
    public class vdLine : vdFigure
    {
        public gPoint StartPoint { get; set; } = new gPoint();
        public gPoint EndPoint { get; set; } = new gPoint();
        internal override List<gPoint> Outline() => new List<gPoint> { StartPoint, EndPoint };
    }

    public class vdCircle : vdFigure
    {
        public gPoint Center { get; set; } = new gPoint();
        public double Radius { get; set; }

        /// <summary>n points spread evenly around the circle, starting at angle 0 (the first is not repeated).</summary>
        public gPoints Divide(int n)
        {
            var pts = new gPoints();
            for (int k = 0; k < n; k++)
            {
                double a = 2 * Math.PI * k / n;
                pts.Add(new gPoint(Center.x + Radius * Math.Cos(a), Center.y + Radius * Math.Sin(a), Center.z));
            }
            return pts;
        }
        internal override List<gPoint> Outline() { var p = Divide(48); p.Add(p[0]); return p; }
    }

    public class vdEllipse : vdFigure
    {
        public gPoint Center { get; set; } = new gPoint();
        /// <summary>Angle of the major axis to the x axis, radians.</summary>
        public double MajorAngle { get; set; }
        /// <summary>Semi-axes.</summary>
        public double MajorLength { get; set; }
        public double MinorLength { get; set; }

        /// <summary>Makes the major axis the longer one (swapping the axes turns MajorAngle by 90 degrees).</summary>
        public void fixMajorMinorLength()
        {
            MajorLength = Math.Abs(MajorLength);
            MinorLength = Math.Abs(MinorLength);
            if (MinorLength <= MajorLength) return;
            (MajorLength, MinorLength) = (MinorLength, MajorLength);
            MajorAngle += Math.PI / 2;
        }

        internal override List<gPoint> Outline()
        {
            var pts = new List<gPoint>();
            double c = Math.Cos(MajorAngle), s = Math.Sin(MajorAngle);
            for (int k = 0; k <= 48; k++)
            {
                double t = 2 * Math.PI * k / 48, u = MajorLength * Math.Cos(t), v = MinorLength * Math.Sin(t);
                pts.Add(new gPoint(Center.x + c * u - s * v, Center.y + s * u + c * v, Center.z));
            }
            return pts;
        }
    }

    public abstract class vdCurve : vdFigure
    {
        public abstract double Area();
        public abstract double Length();
        internal static double Dist(gPoint a, gPoint b) => Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
    }

    public class vdPolyline : vdCurve
    {
        public Vertexes VertexList { get; set; } = new Vertexes();

        /// <summary>Signed area of the polygon the vertexes enclose (shoelace, closed implicitly; counter-clockwise positive).</summary>
        public override double Area()
        {
            double a = 0;
            for (int i = 0, n = VertexList.Count; i < n; i++)
            {
                Vertex p = VertexList[i], q = VertexList[(i + 1) % n];
                a += p.x * q.y - q.x * p.y;
            }
            return a / 2;
        }

        /// <summary>Length along the vertexes, first to last.</summary>
        public override double Length()
        {
            double l = 0;
            for (int i = 1; i < VertexList.Count; i++) l += Dist(VertexList[i - 1], VertexList[i]);
            return l;
        }

        public bool AppendVertex(Vertex v) { if (v == null) return false; VertexList.Add(v); return true; }

        /// <summary>The point of the polyline nearest to p.</summary>
        public gPoint getClosestPointTo(gPoint p)
        {
            if (VertexList.Count == 0) return null;
            gPoint best = new gPoint(VertexList[0]);
            for (int i = 1; i < VertexList.Count; i++)
            {
                var q = Project(VertexList[i - 1], VertexList[i], p);
                if (Dist(q, p) < Dist(best, p)) best = q;
            }
            return best;
        }

        /// <summary>Index of the first segment (vertex i to i+1) passing within tol of p, or -1.</summary>
        public int SegmentIndexFromPoint(gPoint p, double tol)
        {
            for (int i = 1; i < VertexList.Count; i++)
                if (Dist(Project(VertexList[i - 1], VertexList[i], p), p) <= tol) return i - 1;
            return -1;
        }

        internal override List<gPoint> Outline() => VertexList.Cast<gPoint>().ToList();

        static gPoint Project(gPoint a, gPoint b, gPoint p)
        {
            double dx = b.x - a.x, dy = b.y - a.y, dz = b.z - a.z, len2 = dx * dx + dy * dy + dz * dz;
            double t = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.x - a.x) * dx + (p.y - a.y) * dy + (p.z - a.z) * dz) / len2));
            return new gPoint(a.x + t * dx, a.y + t * dy, a.z + t * dz);
        }
    }

    public class vdInsert : vdFigure
    {
        public vdBlock Block { get; set; }
        public gPoint InsertionPoint { get; set; } = new gPoint();
        /// <summary>Radians, counter-clockwise.</summary>
        public double Rotation { get; set; }
        public double Xscale { get; set; } = 1;
        public double Yscale { get; set; } = 1;

        /// <summary>The block's figures scaled, turned by Rotation and moved to InsertionPoint.</summary>
        internal override List<gPoint> Outline()
        {
            var pts = new List<gPoint>();
            if (Block == null) { pts.Add(InsertionPoint); return pts; }
            double c = Math.Cos(Rotation), s = Math.Sin(Rotation);
            foreach (vdFigure f in Block.Entities)
                foreach (var p in f.Outline())
                    pts.Add(new gPoint(InsertionPoint.x + c * Xscale * p.x - s * Yscale * p.y, InsertionPoint.y + s * Xscale * p.x + c * Yscale * p.y, InsertionPoint.z + p.z));
            return pts;
        }
    }

    public class vdText : vdFigure
    {
        public string TextString { get; set; } = "";
        public gPoint InsertionPoint { get; set; } = new gPoint();
        public double Height { get; set; } = 1.0;
        internal override List<gPoint> Outline() => new List<gPoint> { InsertionPoint };
    }

    public class vdPoint : vdFigure
    {
        public gPoint InsertionPoint { get; set; } = new gPoint();
        internal override List<gPoint> Outline() => new List<gPoint> { InsertionPoint };
    }

    public class vdImage : vdFigure
    {
        public vdImageDef ImageDefinition { get; set; }
        public gPoint InsertionPoint { get; set; } = new gPoint();
        public double Width { get; set; }
        public VdConstImg Display { get; set; }
        internal override List<gPoint> Outline() => new List<gPoint> { InsertionPoint };
    }
}
