// Stand-in for the host's container scaling helpers as called by class name (Autodesk.Windows.Forms.ContainerExtensions):
// the same plain WinForms behaviour as ScalingExtensions, and the control's scale against 96 dpi.
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.Windows.Forms
{
    public static class ContainerExtensions
    {
        public static void EnableDefaultAutoScale(ContainerControl control, AutoScaleMode mode) => control.AutoScaleMode = mode;

        public static void OnScaleControl(Control control, SizeF factor) { }

        /// <summary>The control's screen scale against 96 dpi (1 at 96 dpi).</summary>
        public static float GetAbsoluteScaleFactor(this Control control) => control.DeviceDpi / 96f;
    }
}
