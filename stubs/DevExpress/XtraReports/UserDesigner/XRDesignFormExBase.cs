// Stands in for DevExpress.XtraReports.UserDesigner.XRDesignFormExBase (DevExpress is not served):
// the report designer window: its design panel and side panels. Closing the window goes through
// the Exit command, so the application's handler may ask to save first.
using System;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UserDesigner
{
    public class XRDesignFormExBase : Form
    {
        private bool m_exiting;

        public XRDesignFormExBase()
        {
            DesignPanel.Dock = DockStyle.Fill;
            Controls.Add(DesignPanel);
        }

        public XRDesignPanel DesignPanel { get; } = new XRDesignPanel();

        public XRDesignDockManager DesignDockManager { get; } = new XRDesignDockManager();

        public void OpenReport(XtraReport report)
        {
            DesignPanel.OpenReport(report);
            Text = report.Name;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            DesignDockManager.OnLoad();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!m_exiting)
            {
                m_exiting = true;
                DesignPanel.ExecCommand(ReportCommand.Exit);
            }
            base.OnFormClosing(e);
        }
    }
}
