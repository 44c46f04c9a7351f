/*
 * A modal progress dialog for a spec update check that another thread can drive: each public
 * method marshals its work onto the form's UI thread through Invoke, using the UpdateBar and
 * SetText delegates. SetSpecName rewrites the label, EndDialog fills the bar and closes, and
 * closing by any route stops any timer and sets IsCanceled.
 */
namespace Autodesk.ProcessPower.PnIDSpecUI
{
    using System;
    using System.Windows.Forms;

    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.Runtime;

    using MdiDoc = Autodesk.AutoCAD.ApplicationServices.Document;
    using AppSvc = Autodesk.AutoCAD.ApplicationServices.Core.Application;
    using System.Timers;

    public partial class CheckingUpdateProgressDlg : Form
    {
        #region Constructors

        public CheckingUpdateProgressDlg()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        private void CheckingUpdateProgressDlg_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// DoEvents lets the UI pump pending messages while the timer runs.
        /// </summary>
        private void m_Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            System.Windows.Forms.Application.DoEvents();
        }

        public void CloseProgressDlg()
        {
            this.Invoke(new UpdateBar(EndDialog));
        }

        public void ShowProgressDlg()
        {
            this.Invoke(new UpdateBar(StarDialog));
        }

        public void UpdateSelf()
        {
            this.Invoke(new UpdateBar(UpdateDlg));
        }

        public void SetSpecName(string text)
        {
            this.Invoke(new SetText(SetCheckLabel), new object[] { text });
        }

        public void UpdateProgressBar()
        {
            // This runs on the caller's thread, not through Invoke, and closes only once the bar
            // is already full, as after EndDialog.
            if (m_checkingProgressBar.Value == m_checkingProgressBar.Maximum)
            {
                Close();
            }
        }

        private void EndDialog()
        {
            // The bar is set to Maximum before Close so that a later UpdateProgressBar call sees a
            // full bar.
            m_checkingProgressBar.Value = m_checkingProgressBar.Maximum;
            Close();
        }

        private void StarDialog()
        {
        }

        private void SetOwner()
        {
        }

        private void UpdateDlg()
        {
            this.Update();
        }

        private void SetCheckLabel(string specFileName)
        {
            // For example, a spec name of "CS150" gives the resource text followed by " < CS150
            // >". Update repaints the label right away.
            this.m_checkLabel.Text = LocalResources.IDS_CHECKING_UPDATE_PROGRESS_TEXT + " < " + specFileName + " >";
            this.Update();
        }

        private void CheckingUpdateProgressDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_Timer != null)
            {
                m_Timer.Stop();
                // The handler is detached and the field set to null, so a second close skips this
                // block.
                m_Timer.Elapsed -= m_Timer_Elapsed;
                m_Timer.Dispose();
                m_Timer = null;
            }
            // This is set on every close, including EndDialog and the Cancel button, so it alone
            // cannot tell a cancel from a normal end.
            IsCanceled = true;

        }

        #endregion

        #region Member variables

        private System.Timers.Timer m_Timer;
        public bool IsCanceled = false;

        #endregion

        #region delegate declarations

        public delegate void UpdateBar();
        public delegate void SetText(string text);

        #endregion

    }//CheckingUpdateProgressDlg
}
