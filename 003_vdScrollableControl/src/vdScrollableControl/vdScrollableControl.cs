// The drawing control the program hosts: a WinForms UserControl around the CAD library's drawing
// control (BaseControl), which holds the document the program draws into.
using System.Windows.Forms;
using VectorDraw.Professional.Control;

namespace vdScrollableControl
{
    public class vdScrollableControl : UserControl
    {
        public VectorDrawBaseControl BaseControl { get; } = new VectorDrawBaseControl { Dock = DockStyle.Fill };

        /// <summary>Whether the tab strip of the drawing's layouts is to be shown (only the model layout exists).</summary>
        public bool ShowLayoutTab { get; private set; } = true;

        public vdScrollableControl() => Controls.Add(BaseControl);

        /// <summary>Keeps the choice; true when it is applied.</summary>
        public bool SetShowLayoutTab(bool show)
        {
            ShowLayoutTab = show;
            return true;
        }
    }
}
