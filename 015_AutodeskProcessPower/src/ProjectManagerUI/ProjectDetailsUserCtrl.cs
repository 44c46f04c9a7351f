using System.Windows.Forms;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The project details page of project setup. Only the tool palette groups the opened project made current are
    /// kept here (the project manager sets them when it activates the project's palettes); the page's controls are
    /// not in the first commit.
    /// </summary>
    public partial class ProjectDetailsUserCtrl : UserControl
    {
        /// <summary>The tool palette group made current for P&amp;ID work.</summary>
        public static string CurrentPaletteForPnid { get; set; }

        /// <summary>The tool palette group made current for piping (3D) work.</summary>
        public static string CurrentPaletteForPiping { get; set; }
    }
}
