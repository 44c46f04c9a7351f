using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// Represents a progress form that is shown during the creation/printing of the selected reports.
    /// </summary>
    public partial class ProgressForm : Form
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="ProgressForm"/> class.</summary>
        /// <param name="maximum">Maximum value shown in progress bar.</param>
        /// <param name="initialDetailText">Initial text shown in status label.</param>
        public ProgressForm(int maximum, string initialDetailText)
        {
            InitializeComponent();

            m_progressBar.Minimum = 0;
            // Each Step advances the bar by one, so the maximum should equal the number of steps
            // the caller will make. PerformStep does not go past the maximum.
            m_progressBar.Maximum = maximum;
            m_progressBar.Step = 1;

            m_statusLbl.Text = initialDetailText;

            // Runs after InitializeComponent so that the localized texts replace those applied
            // from the designer resources.
            LocalizeForm();
        }

        #endregion

        #region Events

        /// <summary>
        /// The Cancel button has been clicked by the user to cancel the action.
        /// </summary>
        internal event EventHandler Canceled;

        #endregion

        #region Public methods

        /// <summary>
        /// Sets all localized strings in this form.
        /// </summary>
        public void LocalizeForm()
        {
            Text = Resources.ReportCreator.ProgressForm_Title;
            m_cancelBtn.Text = Resources.ReportCreator.Cancel;
        }

        /// <summary>
        /// Report has been printed.
        /// </summary>
        public void Step()
        {
            m_progressBar.PerformStep();
        }

        /// <summary>
        /// Sets the text shown in status label and steps the progress bar.
        /// </summary>
        /// <param name="detailText">The text shown in status label.</param>
        public void Step(string detailText)
        {
            // Step the progress bar.
            m_progressBar.PerformStep();
            // The bar advances before the label changes, so the text describes the work that comes
            // next.
            m_statusLbl.Text = detailText;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the Cancel button has been clicked.
        /// </summary>
        /// <value><c>true</c> if the Cancel button was clicked; otherwise, <c>false</c>.</value>
        public bool IsCanceled { get { return m_isCanceled; } }

        /// <summary>
        /// Gets the total number of prints.
        /// </summary>
        public int MaximumValue { get { return m_progressBar.Maximum; } }

        /// <summary>
        /// The current value of prints.
        /// </summary>
        public int CurrentValue { get { return m_progressBar.Value; } }

        #endregion

        #region Private methods

        /// <summary>
        /// Cancels the printing action.
        /// </summary>
        private void OnCancelBtn_Click(object sender, EventArgs e)
        {
            // The flag is set before the event is raised, so both handlers and callers that poll
            // IsCanceled see true. Disabling the button means Canceled is raised at most once.
            m_isCanceled = true;
            m_cancelBtn.Enabled = false;

            // With no subscribers, the flag alone records the cancellation.
            if (Canceled != null)
                Canceled(this, EventArgs.Empty);
        }

        #endregion

        #region Private fields

        bool m_isCanceled = false;

        #endregion
    }
}
