// Example for part 003: a form hosting vdScrollableControl, with a line, a circle and a polyline
// drawn into its document. Prints what the document holds, then closes itself after 1.5 s.
// Run: xvfb-run -a mono examples/ScrollableControlDemo/bin/Debug/net48/ScrollableControlDemo.exe
using System;
using System.Drawing;
using System.Windows.Forms;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;

static class Program
{
    /// <summary>
    /// Windows Forms requires a single-threaded apartment on the thread that creates its controls
    /// and runs the message loop.
    /// </summary>
    [STAThread]
    static void Main()
    {
        var control = new vdScrollableControl.vdScrollableControl { Dock = DockStyle.Fill };
        var form = new Form { Text = "vdScrollableControl demo", ClientSize = new Size(640, 480) };
        form.Controls.Add(control);
        control.SetShowLayoutTab(false);

        var doc = control.BaseControl.ActiveDocument;
        var layer = doc.Layers.Add("Demo");
        layer.PenColor.SystemColor = Color.Blue;
        // This must come before the loop below, since setDocumentDefaults gives each figure the
        // active layer.
        doc.ActiveLayer = layer;

        var line = new vdLine { StartPoint = new gPoint(0, 0), EndPoint = new gPoint(100, 50) };
        var circle = new vdCircle { Center = new gPoint(50, 50), Radius = 25 };
        var square = new vdPolyline();
        // The fifth vertex repeats the first to close the 40 by 30 rectangle, so the printout
        // should give length 140 and area 1200. Math.Abs drops the sign that the vertex order
        // gives the area.
        foreach (var (x, y) in new[] { (0, 0), (40, 0), (40, 30), (0, 30), (0, 0) })
            square.AppendVertex(new Vertex(x, y, 0));
        foreach (VectorDraw.Professional.vdPrimaries.vdFigure f in new VectorDraw.Professional.vdPrimaries.vdFigure[] { line, circle, square })
        {
            f.SetUnRegisterDocument(doc);
            f.setDocumentDefaults();      // takes the active layer
            // ByLayer makes each figure draw in its layer's pen colour, which is blue here.
            f.PenColor.ByLayer = true;
            doc.ActiveLayOut.Entities.AddItem(f);
        }
        // "e" zooms to the extents of all figures, which sets the view centre and height printed
        // below.
        doc.CommandAction.Zoom("e", null, null);

        Console.WriteLine($"layers: {string.Join(", ", System.Linq.Enumerable.Select(doc.Layers, l => l.Name))}");
        Console.WriteLine($"figures in the model: {doc.ActiveLayOut.Entities.Count}, on layer Demo: {layer.GetReferenceObjects().Count}");
        Console.WriteLine($"polyline length {square.Length()}, area {Math.Abs(square.Area())}");
        Console.WriteLine($"view centre ({doc.ViewCenter.x}, {doc.ViewCenter.y}), height {doc.ViewSize}");

        // A Windows Forms timer ticks on the UI thread, so its handler can close the form
        // directly. It stops first so that no second tick follows.
        var timer = new Timer { Interval = 1500 };
        timer.Tick += (s, e) => { timer.Stop(); form.Close(); };
        // The timer starts only once the form is shown, so the 1.5 s count from display. With Dock
        // Fill, the control matches the 640 by 480 client area.
        form.Shown += (s, e) => { timer.Start(); Console.WriteLine($"shown: control {control.Width}x{control.Height}"); };
        // Runs the message loop until the form closes, and only then does the last line print.
        Application.Run(form);
        Console.WriteLine("closed");
    }
}
