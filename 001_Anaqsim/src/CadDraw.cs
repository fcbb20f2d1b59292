using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;

namespace Anaqsim
{
    /// <summary>Adds block inserts and texts to the drawing's active layout on the active layer, as Plot.cs does.</summary>
    internal static class CadDraw
    {
        /// <summary>An insert of the named block at (x, y), turned by rotation (radians) and scaled by scale.</summary>
        internal static vdInsert Insert(vdScrollableControl.vdScrollableControl vd, string block, double x, double y, double rotation, double scale, string toolTip)
        {
            var doc = vd.BaseControl.ActiveDocument;
            var insert = new vdInsert();
            insert.SetUnRegisterDocument(doc);
            insert.setDocumentDefaults();
            insert.Block = doc.Blocks.FindName(block);
            insert.InsertionPoint = new gPoint(x, y);
            insert.Rotation = rotation;
            insert.Xscale = scale;
            insert.Yscale = scale;
            insert.ToolTip = toolTip;
            doc.ActiveLayOut.Entities.AddItem(insert);
            return insert;
        }

        internal static vdText Text(vdScrollableControl.vdScrollableControl vd, double x, double y, double height, string text)
        {
            var doc = vd.BaseControl.ActiveDocument;
            var t = new vdText { TextString = text, InsertionPoint = new gPoint(x, y), Height = height };
            t.SetUnRegisterDocument(doc);
            t.setDocumentDefaults();
            doc.ActiveLayOut.Entities.AddItem(t);
            return t;
        }
    }
}
