/*
 * A small modal message dialog that either paints its own message with an OK button or hands the
 * same text to the system MessageBox. The constructors only store the owner, text, title and font
 * or button and icon settings. OnLoad applies the title and font, and OnPaint draws the text.
 * ShowModalDialog shows the dialog one way or the other and then disposes it, so each instance can
 * be shown once.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public class WarningMsgDlg : Form  
    {
        private Form m_owner;
        private Font m_font;
        private String m_sTitle;
        private String m_sMessage;
        private MessageBoxButtons m_buttons;
        private MessageBoxIcon m_messageIcon;

        public WarningMsgDlg(Form owner, String msg, String title, Font font)
        {
            InitializeComponent();
            m_owner    = owner;
            m_sMessage = msg;
            m_sTitle   = title;
            m_font     = font;
        }

        public WarningMsgDlg(Form owner, String msg, String title, MessageBoxButtons btns, MessageBoxIcon msgIcon)
        {
            // This must run before m_buttons and m_messageIcon are assigned, because it resets
            // them to OK and None. The first constructor keeps those defaults.
            InitializeComponent();
            m_owner = owner;
            m_sMessage = msg;
            m_sTitle = title;
            m_buttons = btns;
            m_messageIcon = msgIcon;
        }

        private void InitializeComponent()
        {
            int width=410;
            int height=160; 
            ShowIcon = true;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            Size = new Size(width, height);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            StartPosition = FormStartPosition.CenterParent;
            Button btn = new Button();
            btn.Text = Resources.IDS_BTNOK;
            btn.Font = new Font(Font, FontStyle.Regular);
            btn.Location = new Point(width / 2 - 35, height - 70);
            btn.Click += new EventHandler(btnOk_Click);
            Controls.Add(btn);
            m_buttons = MessageBoxButtons.OK;
            m_messageIcon = MessageBoxIcon.None;
        
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad (e);
            if(string.IsNullOrEmpty(m_sTitle))
            {
                Text = string.Empty;
            }
            else
            {
                Text = m_sTitle;
            }
            // The stored font replaces the form font only when it is non-null, differs from the
            // current one and has a name.
            if (m_font != null && m_font.Equals(Font) == false && string.IsNullOrEmpty(m_font.Name) == false)
            {
                Font = m_font;
            }
        }

        private void btnOk_Click(Object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (SolidBrush brush = new SolidBrush(Color.Black))
            {
                // The message is drawn on every paint at a fixed offset of (50, 30), using the
                // form Font, so a font chosen in OnLoad also applies here.
                e.Graphics.DrawString(m_sMessage, Font, brush, new PointF(50f, 30f));
            }
        }

        public void ShowModalDialog(bool bUseSystem)
        {
            if (bUseSystem)
            {
                // m_owner must be non-null, since its Parent becomes the owner window in both
                // branches.
                MessageBox.Show(m_owner.Parent, m_sMessage, m_sTitle, m_buttons, m_messageIcon);
            }
            else
            {
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(m_owner.Parent, this);
            }
            // Runs after either branch returns, so the instance cannot be shown again.
            Dispose();
        }
    }
}
