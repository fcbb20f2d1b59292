using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;

namespace Anaqsim
{
    /// <summary>
    /// Drawing the model into the plot document: boundaries and wells with the tooltips the
    /// window reads back when a figure is moved ("Head-specified:label", "Discharge-specified well
    /// label", ...), control points, line nodes and SVAS polygons.
    /// </summary>
    public partial class Model
    {
        int plotStep = -1;

        /// <summary>Time step that plots and grids show (the window sets it from its plotted step); the last solved one when unset.</summary>
        public int PlotStep
        {
            get => Math.Max(0, Math.Min(plotStep < 0 ? MaxSolveTimeStep : plotStep, MaxSolveTimeStep));
            set => plotStep = value;
        }

        /// <summary>Tooltip prefix of a line boundary, as UpdateLineBoundaryCoordinates reads it (no blank before the label).</summary>
        static string LinePrefix(LineBoundary b)
        {
            switch (b)
            {
                case BCLinesinkHspec h: return h.HEnd == null ? "Head-specified with gradient:" : "Head-specified:";
                case BCLineQnspec _: return "Qn-specified:";
                case BCLineQspec _: return "Q-specified:";
                case BCLineRiver _: return "River:";
                case BCLineDrain _: return "Drain:";
                case BCLineLeakyBarrier _: return "LeakyBarrier:";
                case BCLine3rdType _: return "Head-dependent normal flux line boundary:";
                default: return "Interdomain:";
            }
        }

        /// <summary>Draws every line boundary (as a polyline) and well (block "AnAqSim well") of a level, or of all levels for 0, on the active layer.</summary>
        public void DrawBCs(vdScrollableControl.vdScrollableControl vd, int level)
        {
            vdDocument doc = vd.BaseControl.ActiveDocument;
            bool On(Domain d) => level == 0 || d.Level == level;
            foreach (LineBoundary b in LineBoundaries())
            {
                if (b is BCLineHeter h ? h.Pairs.Any(p => On(p.Left)) : On(b.Domain)) AddPolyline(doc, b.Vertices, LinePrefix(b) + b.Label);
            }
            foreach (BCSingleWellQspec w in BCSWellQ.Where(w => On(w.Well.Domain))) AddInsert(vd, "AnAqSim well", w.Well.Spwell.C, 0, "Discharge-specified well " + w.Label);
            foreach (BCSingleWellHspec w in BCSWellH.Where(w => On(w.Well.Domain))) AddInsert(vd, "AnAqSim well", w.Well.Spwell.C, 0, "Head-specified well " + w.Label);
            foreach (BCMultiWellQspec w in BCMWellQ.Where(w => w.Well.Any(x => On(x.Domain)))) AddInsert(vd, "AnAqSim well", w.Well[0].Spwell.C, 0, "Discharge-specified multi-domain well " + w.Label);
        }

        /// <summary>
        /// Control points ("AnAqSim controlpt", turned along their piece) of the lines and the
        /// area-sink points of a level, and the line nodes ("AnAqSim linenode") at the piece ends
        /// as details.
        /// </summary>
        public void DrawControlPointsDetails(vdScrollableControl.vdScrollableControl vd, int level, bool details, bool control)
        {
            foreach (LineBoundary b in LineBoundaries())
            {
                var sets = b is BCLineHeter h ? h.Pairs.SelectMany(p => new[] { (p.LeftPieces, p.LeftProbes), (p.RightPieces, p.RightProbes) }) : new[] { (b.Linesink, b.Control) };
                foreach (var (pieces, probes) in sets.Where(s => s.Item1.Count > 0 && s.Item1[0].Domain.Level == level))
                {
                    for (int i = 0; i < pieces.Count; i++)
                    {
                        Complex a = pieces[i].Sp1.C, e = pieces[i].Sp2.C;
                        if (control) AddInsert(vd, "AnAqSim controlpt", probes[i].Z, (e - a).Phase, "Control point: " + b.Label);
                        if (details) AddInsert(vd, "AnAqSim linenode", a, 0, "Line node: " + b.Label);
                        if (details && i == pieces.Count - 1) AddInsert(vd, "AnAqSim linenode", e, 0, "Line node: " + b.Label);
                    }
                }
            }
            if (!control) return;
            foreach (Domain d in Domains.Where(d => d.Level == level))
            {
                foreach (VerticalPoint v in d.Samples) AddInsert(vd, "AnAqSim controlpt", v.P.Z, 0, "Area sink control point: " + d.Label);
            }
        }

        /// <summary>Draws the SVAS polygons, closed, on the active layer.</summary>
        public void DrawSVASPolygons(vdScrollableControl.vdScrollableControl vd)
        {
            foreach (SVASPolygon p in SvasPolygon) AddPolyline(vd.BaseControl.ActiveDocument, Closed(p.Polygon), "SVAS Polygon: " + p.Label);
        }

        internal static IEnumerable<Complex> Closed(IList<Complex> pts) => pts[0] == pts[pts.Count - 1] ? pts : pts.Concat(new[] { pts[0] });

        /// <summary>A polyline on the active layer, drawn in the layer's colour.</summary>
        internal static vdPolyline AddPolyline(vdDocument doc, IEnumerable<Complex> pts, string tooltip)
        {
            var pl = new vdPolyline();
            pl.SetUnRegisterDocument(doc);
            pl.setDocumentDefaults();
            foreach (Complex z in pts) pl.AppendVertex(new Vertex(z.Real, z.Imaginary, 0));
            pl.PenColor.ByLayer = true;
            pl.ToolTip = tooltip;
            doc.ActiveLayOut.Entities.AddItem(pl);
            return pl;
        }

        /// <summary>An insert of a block on the active layer, in the layer's colour; rotation in radians.</summary>
        internal static void AddInsert(vdScrollableControl.vdScrollableControl vd, string block, Complex z, double rotation, string tooltip)
        {
            CadDraw.Insert(vd, block, z.Real, z.Imaginary, rotation, 1, tooltip).PenColor.ByLayer = true;
        }
    }
}
