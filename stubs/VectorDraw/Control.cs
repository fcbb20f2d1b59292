// Stand-in for the VectorDraw CAD library (a CAD system, not rebuilt): the drawing control, the
// dialogs (which do nothing here), rendering settings, constants, and the namespaces that the
// program only names in using directives.
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VectorDraw.Professional.vdObjects;

namespace VectorDraw.Professional.Control
{
    public delegate void MouseMoveAfterEventHandler(MouseEventArgs e);
    public delegate void vdKeyDownEventHandler(KeyEventArgs e, ref bool cancel);

    /// <summary>Shows its document's model figures (outlines only) and reports mouse and keys.</summary>
    public class VectorDrawBaseControl : System.Windows.Forms.Control
    {
        public vdDocument ActiveDocument { get; } = new vdDocument();
        public event MouseMoveAfterEventHandler MouseMoveAfter;
        public event vdKeyDownEventHandler vdKeyDown;

        public VectorDrawBaseControl()
        {
            ActiveDocument.Control = this;
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            ActiveDocument.CursorPixel = e.Location;
            base.OnMouseMove(e);
            MouseMoveAfter?.Invoke(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            bool cancel = false;
            vdKeyDown?.Invoke(e, ref cancel);
            if (!cancel) base.OnKeyDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var doc = ActiveDocument;
            e.Graphics.Clear(doc.Palette.Background);
            foreach (var f in doc.Model.Entities.Where(f => !f.Deleted && (f.Layer == null || f.Layer.On)))
            {
                var pts = f.Outline().Select(doc.WorldToPixel).ToArray();
                using (var pen = new Pen(f.DrawColor))
                    if (pts.Length > 1) e.Graphics.DrawLines(pen, pts);
                    else if (pts.Length == 1) e.Graphics.DrawRectangle(pen, pts[0].X - 1, pts[0].Y - 1, 2, 2);
            }
            base.OnPaint(e);
        }
    }
}

namespace VectorDraw.Professional.Dialogs
{
    // Dialogs need a user: here they show nothing and change nothing.
    public static class LayersDialog { public static void Show(vdDocument doc) { } }
    public static class frmTextStyle { public static void Show(vdDocument doc) { } }
}

namespace VectorDraw.Render
{
    public class vdRenderGlobalProperties
    {
        /// <summary>The program only casts numbers to it.</summary>
        [System.Flags] public enum SelectionPreviewFlags { }
        public SelectionPreviewFlags SelectionPreview { get; set; }
        public Color SelectionPreviewColor { get; set; }
        public Color OsnapColor { get; set; }
        public Color GripColor { get; set; }
    }

    /// <summary>The program only casts numbers to it.</summary>
    public enum PickEntityMode { }

    public class RenderSelect
    {
        /// <summary>CPerigram: figures inside or crossing a polygon.</summary>
        public enum SelectingMode { CPerigram }
    }
}

namespace VectorDraw.Professional.Constants
{
    public enum VdConstLineWeight { vdLnWtByLayer = -1, VD_LWEIGHT_0_40MM = 40, vdLnWt050 = 50, VD_LWEIGHT_0_60MM = 60 }
    public enum VdConstImg { VdPOLYWITHOUTLINE }
    /// <summary>What a figure is being filtered for (vdDocument.OnFilterFigure).</summary>
    public enum VdConstFilterFig { SELECT, DIST, HATCHING }
}

// Namespaces that the program only imports; nothing is used from them.
namespace VectorDraw.Actions { internal static class NamespacePlaceholder { } }
namespace VectorDraw.Actions.CommandLine { internal static class NamespacePlaceholder { } }
namespace VectorDraw.Professional.ActionClass { internal static class NamespacePlaceholder { } }
namespace VectorDraw.Professional.ActionUtilities { internal static class NamespacePlaceholder { } }
namespace VectorDraw.Professional.CmdLineManager { internal static class NamespacePlaceholder { } }
namespace VectorDraw.Professional.Command.Internal { internal static class NamespacePlaceholder { } }
namespace VectorDraw.Professional.DatabaseSchema { internal static class NamespacePlaceholder { } }
namespace VectorDraw.Professional.dataBaseManager { internal static class NamespacePlaceholder { } }
namespace VectorDraw.Professional.Dialogs.CommonDialogs { internal static class NamespacePlaceholder { } }
namespace VectorDraw.Professional.vdCommandLine { internal static class NamespacePlaceholder { } }
namespace VectorDraw.Professional.vdDatabase { internal static class NamespacePlaceholder { } }
namespace VectorDraw.Professional.vdDialogs { internal static class NamespacePlaceholder { } }
namespace VectorDraw.Professional.vdTables { internal static class NamespacePlaceholder { } }
namespace VectorDraw.Professional.vdUndoRedo { internal static class NamespacePlaceholder { } }
namespace VectorDraw.Serialize.Dxf { internal static class NamespacePlaceholder { } }
namespace VectorDraw.Serialize.Properties { internal static class NamespacePlaceholder { } }
