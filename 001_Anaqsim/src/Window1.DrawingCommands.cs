using System;
using System.Globalization; // Required for CultureInfo
using System.Windows;
using VectorDraw.Professional.Dialogs;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace Anaqsim
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        private void menuPlotFileSaveAs_Click(object sender, RoutedEventArgs e)
        {
            vdDocument doc = vdScrollableControl1.BaseControl.ActiveDocument;
            string fileName;
            fileName = vdScrollableControl1.BaseControl.ActiveDocument.GetSaveFileNameDlg(doc.FileName, out _);
            if (fileName != null)
            {
                // The filter handler is detached only for the save and reattached after, so the
                // saved file is written without Doc_OnFilterFigure filtering the figures; if
                // SaveAs throws, the handler stays detached.
                doc.OnFilterFigure -= new vdDocument.FilterFigureEventHandler(Doc_OnFilterFigure);
                doc.SaveAs(fileName);
                doc.OnFilterFigure += new vdDocument.FilterFigureEventHandler(Doc_OnFilterFigure);
            }
        } 

        private void menuPlotFilePrint_Click(object sender, RoutedEventArgs e)
        {
            vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.CmdPrintDialog("E", "F");  //This is a preferred printing approach employing the drawing sheet
        }        
                
        private void menuPlotFileClear_Click(object sender, RoutedEventArgs e)
        {
            // New() resets the document and newvdDoc then rebuilds it, so the order matters.
            vdScrollableControl1.BaseControl.ActiveDocument.New();
			newvdDoc();
        }

        private void menuPlotLayerManager_Click(object sender, RoutedEventArgs e)
        {
            // If LayersDialog uses a BaseDialog which monitors layer change events, then using the Layer Manager to change colors should immediately update the screen.  
            LayersDialog.Show(vdScrollableControl1.BaseControl.ActiveDocument);
			VectorDraw.Professional.vdPrimaries.vdLayer lyr = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Elements");

			if (lyr != null)                    //update menu check box in case layer was locked/unlocked in layer manager
			{
                menuSnapElements.IsChecked = !lyr.Lock;
			} 
            // The lock flags are read back from the menu check state rather than the layer, so
            // when a layer is missing the flag keeps whatever the menu already showed.
            LockElementLayer = !menuSnapElements.IsChecked;

            lyr = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Basemap");
            if (lyr != null)                    //update menu check box in case layer was locked/unlocked in layer manager
            {
                menuSnapBaseMap.IsChecked = !lyr.Lock;  
            }
            LockBasemapLayer = !menuSnapBaseMap.IsChecked;

            lyr = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName("AnAqSim Digitized Data");
			if (lyr != null)                    //update menu check box in case layer was locked/unlocked in layer manager
			{
                menuSnapDigitized.IsChecked = !lyr.Lock;
			}
			LockDigitizeLayer = !menuSnapDigitized.IsChecked;

			vdScrollableControl1.BaseControl.ActiveDocument.Redraw(true);

            //Set up new LayerProperties in case any layer's properties were changed.  Only the AnAqSim layers are saved in LayerProperties.

            if (LayerProperties.LayerProps != null) { LayerProperties.LayerProps.Clear(); }

            // Only the AnAqSim layers are recorded; any Pathline layer matches by prefix, so
            // numbered pathline layers are all kept.
            foreach (VectorDraw.Professional.vdPrimaries.vdLayer loopLayer in vdScrollableControl1.BaseControl.ActiveDocument.Layers)
            {
                if ( loopLayer.Name == "AnAqSim Annotation" || loopLayer.Name == "AnAqSim Contours" || loopLayer.Name == "AnAqSim Contours-Heavy" || loopLayer.Name == "AnAqSim Elements"
                     || loopLayer.Name.StartsWith("AnAqSim Pathline") || loopLayer.Name == "AnAqSim Vectors" 
                     || loopLayer.Name == "AnAqSim Control Points and Details" || loopLayer.Name == "AnAqSim Digitized Data")
                {
                    LayerProperties.LayerProps.Add(new LayerProperties(loopLayer.Name, loopLayer.PenColor, loopLayer.LineWeight, loopLayer.On));
                }            
            }
        }

        private void menuPlotZoomAll_Click(object sender, RoutedEventArgs e) //all
		{
            // "e" zooms to the drawing extents, "w" to a picked window and "p" back to the
            // previous view.
            vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.Zoom("e", null, null);
		}

        private void menuPlotZoomWindow_Click(object sender, RoutedEventArgs e)
        {
            vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.Zoom("w", null, null);
        }

        private void menuPlotZoomPrevious_Click(object sender, RoutedEventArgs e)
        {
            vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.Zoom("p", null, null);
        }

        private void menuPlotText_Click(object sender, RoutedEventArgs e)
        {
            vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayer = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName(@"AnAqSim Annotation"); //put annotations on correct layer
            // This is an old-school VectorDraw dialog for multi-line text that is still valuable because it can do super-scripting and subscripting.
            // A cancelled command changes nothing; otherwise the text command has appended its entity last.
            if (!vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.CmdText(null, null, null)) return;
            vdText SelectedText = vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.Entities[vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.Entities.Count - 1] as vdText;
            if (SelectedText != null)
            {
                // The new text takes the height of the active text style, overriding the height
                // set by the dialog.
                SelectedText.Height = vdScrollableControl1.BaseControl.ActiveDocument.ActiveTextStyle.Height;
            }
        }

        private void menuPlotPolyline_Click(object sender, RoutedEventArgs e)
        {
            vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayer = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName(@"AnAqSim Annotation"); //put annotations on correct layer
            // This is an old-school VectorDraw command to draw a polyline that is still valuable because can enter points through the command line and the command line updates with prompts.
            vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.CmdPolyLine( null); 
        }

        private void menuPlotTextStyle_Click(object sender, RoutedEventArgs e)
        {
            // This is an old-school VectorDraw dialog that is still valuable because it can change the text angle in the ActiveTextStyle.
            frmTextStyle.Show(vdScrollableControl1.BaseControl.ActiveDocument);
        }

        private void menuPlotZoomOut_Click(object sender, RoutedEventArgs e)
        {
            //When using "s" for scale, the argument following is used as the zoom factor, it's not optional.  
            vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.Zoom("s", 0.75, null);
        }

        private void menuPlotUndoAnnotations_Click(object sender, RoutedEventArgs e)
        {
            vdScrollableControl1.BaseControl.ActiveDocument.UndoHistory.Undo();            
        }

        private void menuDigitizePoint_Click(object sender, RoutedEventArgs e)
        {
            DigitizePoint(true);
        }

        private void DigitizePoint(bool withInstructions)
        {
            try
            {
                if (withInstructions) { MessageBox.Show(this, "Select one point with the cursor"); }
                // Digitized figures go on the Digitized Data layer; if that layer is missing,
                // FindName gives null as the active layer.
                vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayer = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName(@"AnAqSim Digitized Data");
                // A false result means the user cancelled, so nothing is copied and no message is
                // shown.
                if (!vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.CmdPoint(null))
                { return; }

                // The newest entity is taken as the digitized point; a null here from an
                // unexpected entity type is caught below and reported as a digitizing error.
                vdPoint SelectedPoint = vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.Entities[vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.Entities.Count - 1] as vdPoint;

                // Invariant culture keeps the decimal point as '.' whatever the user's locale, so
                // the pasted "x, y" text parses consistently, e.g. "1250.5, 830".
                Clipboard.SetText(SelectedPoint.InsertionPoint.x.ToString(CultureInfo.InvariantCulture) + ", " + SelectedPoint.InsertionPoint.y.ToString(CultureInfo.InvariantCulture));
                if (withInstructions)
                { MessageBox.Show(this, Clipboard.GetText() + "\n\nThe point coordinates above may now be pasted \nfrom the clipboard as input for coordinates"); }
            }
            catch { MessageBox.Show("Error digitizing. Please see instructions in User Guide and try again.", "Digitizing Error", MessageBoxButton.OK, MessageBoxImage.Hand); }
        }

        private void menuDigitizePolyline_Click(object sender, RoutedEventArgs e)
        {
            DigitizePolyline(true);
        }

        private void DigitizePolyline(bool withInstructions)
        {
            try
            {
                if (withInstructions)
                { MessageBox.Show(this, "Select polyline with the cursor.  End with right click or Esc"); }
                vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayer = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName(@"AnAqSim Digitized Data");
                if (!vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.CmdPolyLine(null))
                { return; }

                // CmdPolyLine returned true, so the last entity is taken as the polyline just
                // drawn.
                vdPolyline SelectedLine = vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.Entities[vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.Entities.Count - 1] as vdPolyline;
                bool start = true;
                string ClipboardText = "";
                int iv = 0;
                VectorDraw.Geometry.Vertex lastV = new VectorDraw.Geometry.Vertex();

                foreach (VectorDraw.Geometry.Vertex v in SelectedLine.VertexList)
                {
                    if (!start)  //if not the first value...
                    {
                        // Each vertex is compared only with the one just kept, so only consecutive
                        // repeats are dropped and iv counts the vertexes actually written.
                        if (v.Equals(lastV))  //skip duplicated vertexes that occur when polyline ends in a circle
                        { continue; }
                        ClipboardText += "\n";
                    }
                    ClipboardText += v.x.ToString(CultureInfo.InvariantCulture) + ", " + v.y.ToString(CultureInfo.InvariantCulture);
                    start = false;
                    lastV = v;
                    iv += 1;
                }
                Clipboard.SetText(ClipboardText);

                if (withInstructions)
                {
                    // Length() and Area() are reached through a cast of SelectedLine to vdCurve below:
                    string message = "You have digitized a polyline with " + iv.ToString(CultureInfo.InvariantCulture) +
                                     " vertexes. Its length is " + Constant.SingleString(((vdCurve)SelectedLine).Length()) +
                                     ". The coordinates are in the system clipboard and may be pasted into your input for coordinates or into a word processor for examination.";

                    // A closed polyline is recognized only when its first and last vertexes
                    // compare equal; a shape closed some other way gets no area line.
                    if (SelectedLine.VertexList[0] == SelectedLine.VertexList[SelectedLine.VertexList.Count - 1])
                    { //polyline is closed - show the enclosed area
                        // Area() can come back negative depending on vertex orientation, so the
                        // absolute value is shown; a self-crossing polygon can still give a
                        // misleading area.
                        message += "\nThe area of this closed polygon is " + Constant.SingleString(Math.Abs(((vdCurve)SelectedLine).Area()));  //if no crossover in polyline - any orientation of vertexes possible
                    }
                    MessageBox.Show(this, message);
                }
            }
            catch { MessageBox.Show("Error digitizing. Please see instructions in User Guide and try again.", "Digitizing Error", MessageBoxButton.OK, MessageBoxImage.Hand); }
        }

        private void menuDigitizeSurface_Click(object sender, RoutedEventArgs e)
        {
            bool anotherCoordinate;
            string ClipboardText = "";
            double z;
            string errorSituation = "Error with initial digitizing operations - clearing clipboard and selecting digitized data layer.";

            try
            {
                // Clearing first means an aborted run leaves an empty clipboard rather than stale
                // coordinates.
                Clipboard.Clear();
                MessageBox.Show(this, "Select a point with the cursor, after which you will enter the value at this point.  This will be repeated until you press Esc or right click to end the process of adding surface data points.");

                vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayer = vdScrollableControl1.BaseControl.ActiveDocument.Layers.FindName(@"AnAqSim Digitized Data");
                do
                {
                    // errorSituation is updated before each step so the catch reports which stage
                    // failed.
                    errorSituation = "Error digitizing point.";
                    anotherCoordinate = vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.CmdPoint(null);
                    if (!anotherCoordinate)
                    {
                        errorSituation = "Error copying data to clipboard.";
                        // Text is copied only when the user ends point selection; every line,
                        // including the last, ends with "\n", e.g. "10, 20, 5.5\n".
                        Clipboard.SetText(ClipboardText);

                        //This message is not an error condition.  It tells the user the digitizing has ended with the clipboard now full.
                        MessageBox.Show(this, "The x,y,value surface data points are in the clipboard and may now be pasted in as input.");
                        return;
                    }
                    else
                    {
                        errorSituation = "Error getting value at point.";
                        WindowTextInput dlg = new WindowTextInput("", "Enter the value at the point you just digitized.  To stop adding coordinates, press Esc or right click after this dialog closes");
                        dlg.ShowDialog();
                        // A blank or non-numeric entry, or one using a comma decimal separator,
                        // throws here and aborts the whole run, so points entered so far are never
                        // copied.
                        z = Convert.ToDouble(dlg.TextBox1.Text, CultureInfo.InvariantCulture);
                        // The point is looked up after the dialog, so it depends on the dialog
                        // adding no entities to the layout.
                        vdPoint SelectedPoint = vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.Entities[vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.Entities.Count - 1] as vdPoint;
                        ClipboardText += SelectedPoint.InsertionPoint.x.ToString(CultureInfo.InvariantCulture) + ", " + SelectedPoint.InsertionPoint.y.ToString(CultureInfo.InvariantCulture) + ", " + z.ToString(CultureInfo.InvariantCulture) + "\n";
                    }
                } while (anotherCoordinate);  //loop again for new coordinate 
            }
            catch { MessageBox.Show(this, errorSituation, "Error digitizing surface - operation aborted.", MessageBoxButton.OK, MessageBoxImage.Hand); }
        }
     }
}
