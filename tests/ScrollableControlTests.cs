/*
 * Checks the scrollable VectorDraw control in the ways the program relies on: its BaseControl is a
 * child docked to fill it and has an active document, figures added to the active layout take the
 * active layer, and the layout-tab switch keeps its setting. Each test disposes its own control.
 */
using System.Linq;
using System.Windows.Forms;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using Xunit;

// Part 003's control as the program uses it: a WinForms control whose BaseControl holds the
// document the program draws into (needs an X display: the runner uses xvfb-run).
public class ScrollableControlTests
{
    [Fact]
    public void BaseControlIsHostedAndFilled()
    {
        using (var control = new vdScrollableControl.vdScrollableControl())
        {
            Assert.Contains(control.BaseControl, control.Controls.Cast<Control>());
            Assert.Equal(DockStyle.Fill, control.BaseControl.Dock);
            Assert.NotNull(control.BaseControl.ActiveDocument);
        }
    }

    [Fact]
    public void FiguresAddedGoToTheLayoutAndTheActiveLayer()
    {
        using (var control = new vdScrollableControl.vdScrollableControl())
        {
            var doc = control.BaseControl.ActiveDocument;
            var layer = doc.Layers.Add("AnAqSim Elements");
            doc.ActiveLayer = layer;
            var line = new vdLine { StartPoint = new gPoint(0, 0), EndPoint = new gPoint(1, 1) };
            // The document is set first, so that setDocumentDefaults can give the line the
            // document's active layer.
            line.SetUnRegisterDocument(doc);
            line.setDocumentDefaults();
            doc.ActiveLayOut.Entities.AddItem(line);

            Assert.Same(line, doc.ActiveLayOut.Entities[doc.ActiveLayOut.Entities.Count - 1]);
            Assert.Same(layer, line.Layer);
            // The layer reports the line as its only referencing object.
            Assert.Equal(new[] { line }, layer.GetReferenceObjects().ToArray());
        }
    }

    [Fact]
    public void SetShowLayoutTabKeepsTheChoice()
    {
        using (var control = new vdScrollableControl.vdScrollableControl())
        {
            // SetShowLayoutTab returns true, and ShowLayoutTab reads the setting back.
            Assert.True(control.SetShowLayoutTab(false));
            Assert.False(control.ShowLayoutTab);
            control.SetShowLayoutTab(true);
            Assert.True(control.ShowLayoutTab);
        }
    }
}
