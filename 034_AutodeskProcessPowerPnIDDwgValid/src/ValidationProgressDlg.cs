/*
 * Shows validation progress for a run over several drawings, driven by the validation manager's
 * project, drawing, rule and error events. The constructor counts the drawing rules once. Begin
 * handlers reset counters and progress bars, end handlers advance them as percentages, and text
 * handlers update the labels. Every UI change goes through Invoke. The m_invokeAllowed flag stops
 * those calls once the dialog has been closed. OnBeginValidation must run before the other
 * handlers, because it shows the dialog and sets the drawing count they depend on.
 */
using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.Validation;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    internal partial class ValidationProgressDlg : Form
    {
        #region members
        public ValidationProgressDlg(AcPpValidationManager validationMgr)
        {
            InitializeComponent();

            m_curDwgFileName.Font = new System.Drawing.Font(m_curDwgFileName.Font, System.Drawing.FontStyle.Italic);
            HelpRequested += new HelpEventHandler(ValidationProgressDlg_HelpRequested);

            // Only rules implementing IAcPpDrawingValidationRule are counted, because the
            // per-drawing bar advances once per drawing rule; other rules would leave it short of
            // 100.
            m_drawingRuleCount = 0;
            foreach (AcPpValidationRule rule in validationMgr.Rules)
            {
                if (rule is IAcPpDrawingValidationRule)
                    ++m_drawingRuleCount;
            }

            m_invokeAllowed = true;
        }
        #endregion

        #region Event handlers
        internal void OnBeginDrawing(Object sender, AcPpValidationManagerDrawingEventArgs e)
        {
            // The reset happens before the closed check, so the counter is fresh for every drawing
            // even when nothing is displayed.
            m_drawingRuleIndex = 0;
            if (!m_invokeAllowed)
                return;

            string drawingDisplayName = ValidationUtils.GetDrawingNameForDisplay(e.ProjectDrawing);
            string textFileName = String.Format(LocalResources.IDS_PROCESS_FILENAME_PROMPT, drawingDisplayName);
            SetTextInvoker setText = delegate(String val) { m_curDwgFileName.Text = val; };
            // Control.Invoke runs the delegate on the thread that owns the form; it needs the
            // window handle that showing the dialog creates.
            Invoke(setText, new object[] { textFileName });

            // The shown index is one-based, e.g. the first of 5 drawings displays as 1 and 5.
            string textDwgNumber = String.Format(LocalResources.IDS_OVERALL_PROGRESS_PROMPT, m_drawingIndex + 1, m_drawingCount);
            SetTextInvoker setText2 = delegate(String val) { m_curDwgNumber.Text = val; };
            Invoke(setText2, new object[] { textDwgNumber });

            RangeInvoker setRange = delegate(int minimum, int maximum)
            {
                m_progress.Minimum = minimum;
                m_progress.Maximum = maximum;
                m_progress.Value = minimum;
            };
            Invoke(setRange, new object[] { 0, 100 });
            Update();
        }

        internal void OnBeginValidation(Object sender, AcPpValidationManagerProjectEventArgs e)
        {
            m_drawingCount = e.Drawings.Count;
            m_drawingIndex = 0;

            // Showing the dialog here creates its handle, which the Invoke calls below and in
            // later handlers rely on.
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(this);

            if (m_invokeAllowed)
            {
                RangeInvoker setRange = delegate(int minimum, int maximum)
                {
                    m_overallProgress.Minimum = minimum;
                    m_overallProgress.Maximum = maximum;
                    m_overallProgress.Value = minimum;
                };
                Invoke(setRange, new object[] { 0, 100 });
                Update();
            }
        }

        internal void OnClosed(Object sender, EventArgs e)
        {
            // Clears the flag on the dialog that raised the event rather than on this instance, so
            // whichever dialog closed stops receiving UI updates.
            ValidationProgressDlg dlg = sender as ValidationProgressDlg;
            if (dlg != null)
                dlg.m_invokeAllowed = false;
        }

        internal void OnDrawingRuleItem(Object sender, AcPpValidationManagerDrawingRuleItemEventArgs e)
        {
            // Empty status texts are skipped, so the previous message stays visible.
            if (!m_invokeAllowed || e.Text.Length == 0)
                return;

            SetTextInvoker setText = delegate(String val) { m_curStatus.Text = val; };
            Invoke(setText, new object[] { e.Text });
            Update();
        }

        internal void OnEndDrawing(Object sender, AcPpValidationManagerDrawingEventArgs e)
        {
            int total = m_drawingCount;
            if (total > 0)
            {
                // The index is incremented even when the dialog is closed, keeping the count in
                // step with the drawings; with 3 drawings the bar goes 33, 66, 100 through integer
                // division.
                int progress = (++m_drawingIndex) * 100 / total;
                if (m_invokeAllowed)
                {
                    StepToInvoker stepTo = delegate(int val)
                    {
                        m_overallProgress.Value = val;
                    };
                    Invoke(stepTo, new object[] { progress });
                    Update();
                }
            }
        }

        internal void OnEndDrawingRule(Object sender, AcPpValidationManagerDrawingRuleEventArgs e)
        {
            int total = m_drawingRuleCount;
            // The zero check avoids dividing by zero when no drawing rules are registered.
            if (total > 0 && m_invokeAllowed)
            {
                StepToInvoker stepTo = delegate(int val)
                {
                    m_progress.Value = val;
                };
                // With 4 drawing rules the per-drawing bar steps 25, 50, 75, 100; the counter is
                // reset in OnBeginDrawing.
                int progress = (++m_drawingRuleIndex) * 100 / total;
                Invoke(stepTo, new object[] { progress });
                Update();
            }
        }

        internal void OnEndValidation(Object sender, AcPpValidationManagerProjectEventArgs e)
        {
            End();
        }

        internal void OnErrorChanged(Object sender, AcPpValidationManagerErrorEventArgs e)
        {
            if (m_invokeAllowed)
            {
                // Shows the manager's whole error count, not just the errors of the current
                // drawing.
                string textErrorNumber = string.Format(LocalResources.IDS_PROCESS_DLG_CURRENT_ERROR_NUMBER, e.Manager.Errors.Count);
                SetTextInvoker setText = delegate(String val) { m_totalErrorNum.Text = val; };
                Invoke(setText, new object[] { textErrorNumber });
                Update();
            }
        }
        #endregion

        #region private members
        /// <summary>
        /// Clears the labels when the form loads, so no text from the designer resources appears
        /// before the first event.
        /// </summary>
        private void ValidationProgressDlg_Load(object sender, EventArgs e)
        {
            m_curDwgFileName.Text = string.Empty;
            m_curDwgNumber.Text = string.Empty;
            m_curStatus.Text = string.Empty;
            m_totalErrorNum.Text = string.Empty;
        }

        public void End()
        {
            Close();
        }

        #region event handlers
        private void n_cancelButton_Click(System.Object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void button1_Click(System.Object sender, System.EventArgs e)
        {
            HelpHookup.InvokeHelpTopic("ValidationProgressDialog");
        }

        /// <summary>
        /// The help key and the help button both open the same help topic.
        /// </summary>
        private void ValidationProgressDlg_HelpRequested(System.Object sender, HelpEventArgs hlpevent)
        {
            button1_Click(sender, hlpevent);
        }
        #endregion

        #region delegates
        public delegate void RangeInvoker(int minimum, int maximum);
        public delegate void SetTextInvoker(String text);
        public delegate void StepToInvoker(int val);
        #endregion

        private int m_drawingCount;
        private int m_drawingIndex;
        private int m_drawingRuleCount;
        private int m_drawingRuleIndex;
        /// <summary>
        /// Set false by OnClosed; every handler checks it before touching controls.
        /// </summary>
        private bool m_invokeAllowed;

        #endregion
    }
}
