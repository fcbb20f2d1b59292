// Stand-in for the VectorDraw CAD library (a CAD system, not rebuilt): the drawing document. It
// holds layers, blocks, images and the model layout in memory, keeps the view (centre and height)
// for zooming, and reads and writes its own plain-text format (one line per layer or figure).
// Interactive picks and file dialogs answer "cancelled", since no user can pick here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdPrimaries;

namespace VectorDraw.Professional.vdObjects
{
    public class vdColor
    {
        public bool ByLayer { get; set; }
        public Color SystemColor { get; set; } = Color.Black;
    }

    public class vdPalette
    {
        public Color Background { get; set; } = Color.White;
    }

    public class vdToolTipDispProps
    {
        internal Point Offset;
        public void SetOffsetXY(int x, int y) => Offset = new Point(x, y);
    }

    public class vdUndoHistory
    {
        /// <summary>
        /// Undo and Redo do nothing in this stub, unlike VectorDraw, which steps back and forth
        /// through the recorded changes.
        /// </summary>
        public void Undo() { }
        public void Redo() { }
    }

    /// <summary>User picks: no user can pick here, so each answers "cancelled".</summary>
    public class vdActionUtility
    {
        public void getUserPoint(out gPoint p) => p = null;
        public gPoints getUserPerigramViewCS(bool a, bool b) => null;
    }

    public class vdCommandAction
    {
        readonly vdDocument doc;
        internal vdCommandAction(vdDocument doc) => this.doc = doc;

        // Commands that draw from user picks return false: cancelled.
        public bool CmdPoint(object a) => false;
        public bool CmdPolyLine(object a) => false;
        public bool CmdCircle(object a, object b) => false;
        public bool CmdEllipse(object a, object b, object c) => false;
        public bool CmdRect(object a, object b) => false;
        public bool CmdText(object a, object b, object c) => false;
        /// <summary>
        /// Does nothing here, where VectorDraw opens its print dialog.
        /// </summary>
        public void CmdPrintDialog(object a, object b) { }

        /// <summary>"ALL" erases (marks Deleted) every figure of the drawing that is not on a locked layer.</summary>
        public void CmdErase(object what)
        {
            if (!"ALL".Equals(what as string, StringComparison.OrdinalIgnoreCase)) return;
            foreach (vdFigure f in doc.Model.Entities) if (vdEntities.Erasable(f)) f.Deleted = true;
        }

        /// <summary>"e" extents, "s" scale by the factor in b (0.75 shows more), "p" previous view; "w" needs picks and does nothing.</summary>
        public void Zoom(object mode, object b, object c)
        {
            switch ((mode as string ?? "").ToLowerInvariant())
            {
                case "e":
                    var pts = doc.Model.Entities.Where(f => !f.Deleted).SelectMany(f => f.Outline()).ToList();
                    if (pts.Count > 0)
                        doc.ZoomWindow(new gPoint(pts.Min(p => p.x), pts.Min(p => p.y)), new gPoint(pts.Max(p => p.x), pts.Max(p => p.y)));
                    break;
                case "s":
                    double f2 = Convert.ToDouble(b, CultureInfo.InvariantCulture);
                    if (f2 > 0) doc.SetView(doc.ViewCenter, doc.ViewSize / f2);
                    break;
                case "p":
                    doc.SetView(doc.previousCenter, doc.previousSize);
                    break;
            }
        }
    }

    public class vdDocument
    {
        public delegate void FilterFigureEventHandler(object sender, VdConstFilterFig JobId, vdFigure fig, ref bool cancel);
        public delegate void BeforeModifyObjectEventHandler(object sender, string propertyname, object newvalue, ref bool cancel);
        public delegate void ActionStartEventHandler(object sender, string actionName, ref bool cancel);
        /// <summary>The program only casts numbers to it.</summary>
        [Flags] public enum LockLayerMethodEnum { }

        public event FilterFigureEventHandler OnFilterFigure;
        public event BeforeModifyObjectEventHandler OnBeforeModifyObject;
        public event ActionStartEventHandler ActionStart;

        public vdLayers Layers { get; }
        public vdBlocks Blocks { get; }
        public vdImages Images { get; } = new vdImages();
        public vdLayout Model { get; }
        public vdLayout ActiveLayOut => Model;
        public vdLayer ActiveLayer { get; set; }
        public vdTextstyle ActiveTextStyle { get; } = new vdTextstyle();
        public vdSelections Selections { get; } = new vdSelections();
        public string FileName { get; private set; } = "";

        public vdCommandAction CommandAction { get; }
        public vdUndoHistory UndoHistory { get; } = new vdUndoHistory();
        public vdActionUtility ActionUtility { get; } = new vdActionUtility();
        public vdToolTipDispProps ToolTipDispProps { get; } = new vdToolTipDispProps();
        public vdPalette Palette { get; } = new vdPalette();
        public VectorDraw.Render.vdRenderGlobalProperties GlobalRenderProperties { get; } = new VectorDraw.Render.vdRenderGlobalProperties();

        // Settings the program makes; the stand-in keeps them.
        public bool EnableAutoGripOn { get; set; }
        public VectorDraw.Render.PickEntityMode EntitySelectMode { get; set; }
        public bool LineWeightDisplay { get; set; }
        public LockLayerMethodEnum LockLayerMethod { get; set; }
        public double MouseWheelZoomScale { get; set; } = 0.8;
        public bool OrthoMode { get; set; }
        public OsnapMode osnapMode { get; set; }
        public bool ShowUCSAxis { get; set; } = true;
        public bool SnapMode { get; set; }
        public double SnapSpaceX { get; set; } = 1;
        public double SnapSpaceY { get; set; } = 1;

        public vdDocument()
        {
            Layers = new vdLayers(this);
            Blocks = new vdBlocks(this);
            Model = new vdLayout(this);
            CommandAction = new vdCommandAction(this);
            New();
        }

        // ---- View. The view coordinate system of a plan view is the world one, so World2ViewMatrix
        // and View2WorldMatrix are the identity; ViewCenter is in it and ViewSize is the view height.
        // Pixels of the control map to the world through ViewCenter, ViewSize and the control size.
        internal System.Windows.Forms.Control Control;
        internal gPoint previousCenter = new gPoint();
        internal double previousSize = 100;
        internal Point CursorPixel;

        public gPoint ViewCenter { get; private set; } = new gPoint();
        public double ViewSize { get; private set; } = 100;
        public Matrix World2ViewMatrix => new Matrix();
        public Matrix View2WorldMatrix => new Matrix();

        internal Size PixelSize => Control != null && Control.Width > 0 && Control.Height > 0 ? Control.ClientSize : new Size(800, 600);
        internal double WorldPerPixel => ViewSize / PixelSize.Height;
        internal gPoint PixelToWorld(Point p) => new gPoint(
            ViewCenter.x + (p.X - PixelSize.Width / 2.0) * WorldPerPixel, ViewCenter.y - (p.Y - PixelSize.Height / 2.0) * WorldPerPixel);
        internal PointF WorldToPixel(gPoint p) => new PointF(
            (float)(PixelSize.Width / 2.0 + (p.x - ViewCenter.x) / WorldPerPixel), (float)(PixelSize.Height / 2.0 - (p.y - ViewCenter.y) / WorldPerPixel));

        internal void SetView(gPoint center, double size)
        {
            if (!(size > 0) || double.IsInfinity(size)) return;
            previousCenter = ViewCenter; previousSize = ViewSize;
            ViewCenter = new gPoint(center.x, center.y, center.z);
            ViewSize = size;
            Redraw(false);
        }

        /// <summary>Shows the rectangle p1-p2 whole, centred, at the control's aspect ratio.</summary>
        public void ZoomWindow(gPoint p1, gPoint p2)
        {
            double w = Math.Abs(p2.x - p1.x), h = Math.Abs(p2.y - p1.y);
            SetView(new gPoint((p1.x + p2.x) / 2, (p1.y + p2.y) / 2), Math.Max(h, w * PixelSize.Height / PixelSize.Width));
        }

        /// <summary>The world point under the mouse (last position over the control).</summary>
        public gPoint CCS_CursorPos() => PixelToWorld(CursorPixel);

        /// <summary>
        /// The regen argument is ignored: this only invalidates the control, while VectorDraw with
        /// regen true also regenerates the figures before drawing.
        /// </summary>
        public void Redraw(bool regen) => Control?.Invalidate();
        /// <summary>
        /// Shows nothing here, unlike VectorDraw, which writes the text to its command-line prompt.
        /// </summary>
        public void Prompt(string s) { }
        /// <summary>
        /// The command string is dropped here, where VectorDraw runs it as a command.
        /// </summary>
        public void PostCommandActionString(VectorDraw.Professional.Control.VectorDrawBaseControl control, string cmd) { }

        // File dialogs: cancelled.
        public object GetOpenFileNameDlg(int a, string b, int c) => null;
        public string GetSaveFileNameDlg(string fname, out object saveVersion) { saveVersion = null; return null; }

        internal bool Refuses(VdConstFilterFig job, vdFigure f)
        {
            bool cancel = false;
            OnFilterFigure?.Invoke(this, job, f, ref cancel);
            return cancel;
        }

        /// <summary>Empties the drawing: one layer "0" (active), no blocks, images or figures, no file name.</summary>
        public void New()
        {
            Layers.Items.Clear(); Blocks.Items.Clear(); Images.Items.Clear(); Selections.Items.Clear();
            Model.Entities.Clear();
            ActiveLayer = Layers.Add("0");
            FileName = "";
        }

        // ---- The stand-in's own file format: a header line, then tab-separated lines
        //   LAYER name lock on argb lineweight
        //   BLOCK name   ... figure lines of the block ...   END
        //   kind layer byLayer argb lineweight tooltip fields...   (LINE, CIRCLE, ELLIPSE, POLYLINE, INSERT, TEXT, POINT)
        const string Header = "VectorDraw stand-in drawing 1";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Writes only this stub's tab-separated text whatever the extension of fname, while
        /// VectorDraw chooses its saved format (such as vdml, vdcl or dxf) from the extension.
        /// </summary>
        public bool SaveAs(string fname)
        {
            try
            {
                var lines = new List<string> { Header };
                foreach (vdLayer l in Layers)
                    lines.Add(Join("LAYER", l.Name, B(l.Lock), B(l.On), l.PenColor.SystemColor.ToArgb().ToString(Inv), ((int)l.LineWeight).ToString(Inv)));
                foreach (vdBlock b in Blocks)
                {
                    lines.Add(Join("BLOCK", b.Name));
                    lines.AddRange(b.Entities.Where(f => !f.Deleted).Select(Line).Where(s => s != null));
                    lines.Add("END");
                }
                lines.AddRange(Model.Entities.Where(f => !f.Deleted).Select(Line).Where(s => s != null));
                File.WriteAllLines(fname, lines);
                FileName = fname;
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException) { return false; }
        }

        /// <summary>Replaces the drawing with the file's; false (drawing unchanged) when the file is missing or not in this format.</summary>
        public bool Open(string fname)
        {
            string[] lines;
            try { lines = File.ReadAllLines(fname); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException) { return false; }
            if (lines.Length == 0 || lines[0] != Header) return false;
            New();
            Layers.Items.Clear();
            vdBlock block = null;
            foreach (var line in lines.Skip(1))
            {
                var f = line.Split('\t').Select(Unescape).ToArray();
                switch (f[0])
                {
                    case "LAYER":
                        var l = Layers.Add(f[1]);
                        l.Lock = f[2] == "1"; l.On = f[3] == "1";
                        l.PenColor.SystemColor = Color.FromArgb(int.Parse(f[4], Inv));
                        l.LineWeight = (VdConstLineWeight)int.Parse(f[5], Inv);
                        break;
                    case "BLOCK": block = Blocks.Add(f[1]); break;
                    case "END": block = null; break;
                    default:
                        var fig = Figure(f);
                        if (fig != null) (block == null ? Model.Entities : block.Entities).AddItem(fig);
                        break;
                }
            }
            ActiveLayer = Layers.FindName("0") ?? Layers.Add("0");
            FileName = fname;
            return true;
        }

        static string B(bool b) => b ? "1" : "0";
        static string N(double d) => d.ToString("R", Inv);
        static string[] P(gPoint p) => new[] { N(p.x), N(p.y), N(p.z) };
        static string Join(IEnumerable<string> f) => string.Join("\t", f.Select(s => (s ?? "").Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r")));
        static string Join(params string[] f) => Join((IEnumerable<string>)f);
        static string Unescape(string s) => System.Text.RegularExpressions.Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "r" ? "\r" : m.Groups[1].Value);

        static string Line(vdFigure f)
        {
            string kind; IEnumerable<string> data;
            switch (f)
            {
                case vdLine l: kind = "LINE"; data = P(l.StartPoint).Concat(P(l.EndPoint)); break;
                case vdCircle c: kind = "CIRCLE"; data = P(c.Center).Append(N(c.Radius)); break;
                case vdEllipse e: kind = "ELLIPSE"; data = P(e.Center).Concat(new[] { N(e.MajorLength), N(e.MinorLength), N(e.MajorAngle) }); break;
                case vdPolyline p: kind = "POLYLINE"; data = p.VertexList.SelectMany(P); break;
                case vdInsert i: kind = "INSERT"; data = P(i.InsertionPoint).Concat(new[] { N(i.Rotation), i.Block?.Name, N(i.Xscale), N(i.Yscale) }); break;
                case vdText t: kind = "TEXT"; data = P(t.InsertionPoint).Concat(new[] { N(t.Height), t.TextString }); break;
                case vdPoint pt: kind = "POINT"; data = P(pt.InsertionPoint); break;
                default: return null;
            }
            return Join(new[] { kind, f.Layer?.Name, B(f.PenColor.ByLayer), f.PenColor.SystemColor.ToArgb().ToString(Inv), ((int)f.LineWeight).ToString(Inv), f.ToolTip }.Concat(data));
        }

        vdFigure Figure(string[] f)
        {
            double D(int i) => double.Parse(f[i], Inv);
            gPoint Pt(int i) => new gPoint(D(i), D(i + 1), D(i + 2));
            vdFigure fig;
            switch (f[0])
            {
                case "LINE": fig = new vdLine { StartPoint = Pt(6), EndPoint = Pt(9) }; break;
                case "CIRCLE": fig = new vdCircle { Center = Pt(6), Radius = D(9) }; break;
                case "ELLIPSE": fig = new vdEllipse { Center = Pt(6), MajorLength = D(9), MinorLength = D(10), MajorAngle = D(11) }; break;
                case "POLYLINE":
                    var pl = new vdPolyline();
                    for (int i = 6; i + 2 < f.Length; i += 3) pl.AppendVertex(new Vertex(Pt(i)));
                    fig = pl; break;
                case "INSERT": fig = new vdInsert { InsertionPoint = Pt(6), Rotation = D(9), Block = Blocks.FindName(f[10]), Xscale = f.Length > 12 ? D(11) : 1, Yscale = f.Length > 12 ? D(12) : 1 }; break;
                case "TEXT": fig = new vdText { InsertionPoint = Pt(6), Height = D(9), TextString = f[10] }; break;
                case "POINT": fig = new vdPoint { InsertionPoint = Pt(6) }; break;
                default: return null;
            }
            fig.SetUnRegisterDocument(this);
            fig.Layer = f[1] == "" ? null : Layers.Add(f[1]);
            fig.PenColor.ByLayer = f[2] == "1";
            fig.PenColor.SystemColor = Color.FromArgb(int.Parse(f[3], Inv));
            fig.LineWeight = (VdConstLineWeight)int.Parse(f[4], Inv);
            fig.ToolTip = f[5];
            return fig;
        }
    }
}
