// Stands in for DevExpress.XtraPrinting.Native.LinesForm (DevExpress is not served): a dialog
// showing one line per option with OK and Cancel; on OK each line writes its value back.
using System;
using System.Windows.Forms;
using DevExpress.XtraPrinting.Native.Lines;

namespace DevExpress.XtraPrinting.Native
{
    public class LinesForm : Form
    {
        private readonly BaseLine[] m_lines;

        public LinesForm(BaseLine[] lines, IServiceProvider serviceProvider, string caption)
        {
            m_lines = lines;
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoSize = true };
            foreach (BaseLine line in lines)
                panel.Controls.Add(line);
            // The button texts are fixed English here, while DevExpress takes its dialog texts
            // from its localizers.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            panel.Controls.Add(ok);
            panel.Controls.Add(cancel);
            Controls.Add(panel);
            AcceptButton = ok;
            CancelButton = cancel;
            AutoSize = true;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
                foreach (BaseLine line in m_lines)
                    line.Apply();
            base.OnFormClosing(e);
        }
    }
}
