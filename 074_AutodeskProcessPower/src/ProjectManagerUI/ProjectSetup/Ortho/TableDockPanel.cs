using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.Ortho
{
    /// <summary>
    /// Measures the footer (second child) first so the header (first child) gets only the remaining
    /// height.
    /// </summary>
    public class TableDockPanel : DockPanel
    {
        protected override Size MeasureOverride(Size constraint)
        {
            var children = InternalChildren;

            // Any other child count uses plain DockPanel measuring.
            if (children.Count != 2)
            { 
                return base.MeasureOverride(constraint);
            }

            //  1st pass, find desired height of the footer
            var footer = children[1];
            footer.Measure(constraint);
            var footerSize = footer.DesiredSize;

            //  2nd pass, tell header as to how much height the footer will need
            var headerAvailSize = new Size(constraint.Width, constraint.Height - footerSize.Height);
            var head = children[0];
            head.Measure(headerAvailSize);
            var headerSize = head.DesiredSize;

            // Header 120 and footer 30 high give 150; width is the wider child.
            return new Size(System.Math.Max(footerSize.Width, headerSize.Width), footerSize.Height + headerSize.Height);
        }
    }
}
