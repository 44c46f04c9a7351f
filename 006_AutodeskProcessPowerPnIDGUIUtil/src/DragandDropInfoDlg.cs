/*
 * A fixed-size dialog with a text label, a check box and an OK button; nothing is acted on until
 * it closes, when a checked box writes the setting. Controls later in the collection dock first,
 * so OK takes the bottom edge, the check box sits above it and the label fills the rest.
 */
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>
    /// Tells how P&amp;ID drag and drop and mouse hover work; "Do not show again" records ProcessPower/PnIDDragInfoDlgShow
    /// Value false in the user's settings, which acppDragandDropInfoDlg reads before showing it.
    /// </summary>
    public class DragandDropInfoDlg : Form
    {
        private readonly CheckBox m_dontShow = new CheckBox { Text = "Do not show this message again", Dock = DockStyle.Bottom, Height = 24 };

        public DragandDropInfoDlg()
        {
            Text = "Drag and Drop";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowInTaskbar = false;
            Width = 400;
            Height = 180;
            // Its DialogResult closes the dialog as OK, and AcceptButton makes Enter do the same.
            var ok = new Button { Text = Properties.Resources.IDS_BTNOK, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            AcceptButton = ok;
            Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                Text = "Drag a P&ID object onto a line or another object to connect it. Hover over an object to see its grips and connection points."
            });
            Controls.Add(m_dontShow);
            Controls.Add(ok);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Runs however the dialog closes; an unchecked box writes nothing, so a value stored
            // earlier stays.
            if (m_dontShow.Checked)
            {
                IConfigurationSection global = Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.OpenGlobalSection();
                global.CreateSubsection("ProcessPower").CreateSubsection("PnIDDragInfoDlgShow").WriteProperty("Value", false);
            }
            base.OnFormClosed(e);
        }
    }
}
