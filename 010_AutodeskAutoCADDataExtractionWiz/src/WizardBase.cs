// The wizard window (WizardBase): a dialog with a page area and Back / Next / Finish / Cancel buttons.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// Builds the controls only: Next and Back get their click handlers from
    /// WizardManager.SetDialog, while Cancel closes the dialog through its DialogResult.
    /// </summary>
    public class WizardBase : Form
    {
        public WizardBase()
        {
            Text = "Data Extraction";
            ClientSize = new Size(640, 480);
            PageArea = new Panel { Dock = DockStyle.Fill };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            NavigateCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            NavigateNext = new Button { Text = "Next >" };
            NavigateBack = new Button { Text = "< Back" };
            // With right-to-left flow, the first control added sits at the right edge, so the row
            // reads Back, Next, Cancel from left to right.
            buttons.Controls.AddRange(new Control[] { NavigateCancel, NavigateNext, NavigateBack });
            // WinForms docks controls from the end of the collection backwards, so the bottom
            // button row takes its 36 pixels first and the fill page area gets the rest.
            Controls.Add(PageArea);
            Controls.Add(buttons);
            // Makes the Escape key act as the Cancel button.
            CancelButton = NavigateCancel;
        }

        public Panel PageArea { get; }
        public Button NavigateNext { get; }
        public Button NavigateBack { get; }
        public Button NavigateCancel { get; }
    }
}
