/*
 * A small progress window whose public methods pass each update through Invoke so the Do* methods
 * change controls on the form's own thread. Invoke needs the window handle to exist, so the form
 * must be created before any of these calls. BeginProgress sets the range and resets the value to
 * the minimum, and ProgressStepTo then moves within that range. End closes the form only when the
 * caller has set RequiresClose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>
    /// Summary description for ProgressBarCtrl.
    /// </summary>
    public class ProgressBarCtrl : System.Windows.Forms.Form
    {

        /// <summary>
        /// Defaults to false, so End does nothing unless a caller sets RequiresClose to true.
        /// </summary>
        private bool m_requiresClose;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar m_ProgressBar;
        private System.Windows.Forms.Label m_Label;

        /// <summary>
        /// These delegate signatures match DoProgressBegin, DoProgressStepTo and DoSetText so they
        /// can be passed to Invoke.
        /// </summary>
        public delegate void RangeInvoker(int minimum, int maximum);
        public delegate void StepToInvoker(int val);
        public delegate void SetTextInvoker(string text);

        public ProgressBarCtrl()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        public void BeginProgress(int minimum, int maximum)
        {
            // Call the main dialog window for progress 
            Invoke(new RangeInvoker(DoProgressBegin), new object[] { minimum, maximum });
        }

        public void ProgressStepTo(int val)
        {
            // Call the main dialog window for progress 
            Invoke(new StepToInvoker(DoProgressStepTo), new object[] { val });
        }

        public void SetText(string text)
        {
            Invoke(new SetTextInvoker(DoSetText), new object[] { text });
            // Update repaints right away so the new text appears even while the caller keeps its
            // thread busy.
            this.Update();
        }

        private void DoSetText(string text)
        {
            m_Label.Text = text;
        }

        /// <summary>Shows the style being worked on (as SetText).</summary>
        public void SetCurStyleName(string text)
        {
            SetText(text);
        }

        public void End()
        {
            if (RequiresClose)
            {
                Invoke(new MethodInvoker(DoEnd));
            }
        }

        /// <summary>
        /// Minimum is assigned before Maximum. If the new minimum is above the old maximum,
        /// ProgressBar raises the maximum to match, and the next line then sets the requested one.
        /// </summary>
        private void DoProgressBegin(int minimum, int maximum)
        {
            m_ProgressBar.Minimum = minimum;
            m_ProgressBar.Maximum = maximum;
            m_ProgressBar.Value = minimum;
        }

        /// <summary>
        /// A value outside Minimum..Maximum throws ArgumentOutOfRangeException, and Invoke passes
        /// that exception back to the caller.
        /// </summary>
        private void DoProgressStepTo(int val)
        {
            m_ProgressBar.Value = val;
        }

        private void DoEnd()
        {
            Close();
        }
        #region Load and close state

        private void ProgressBarCtrl_Load(object sender, EventArgs e)
        {
            this.m_Label.Text = string.Empty;
        }

        /// <summary>
        /// Flag to determine if we need to properly close the form
        /// </summary>
        public bool RequiresClose
        {
            get { return this.m_requiresClose; }
            set { this.m_requiresClose = value; }
        }
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressBarCtrl));
            this.m_ProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_Label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_ProgressBar
            // 
            resources.ApplyResources(this.m_ProgressBar, "m_ProgressBar");
            this.m_ProgressBar.Name = "m_ProgressBar";
            // 
            // m_Label
            // 
            this.m_Label.AutoEllipsis = true;
            resources.ApplyResources(this.m_Label, "m_Label");
            this.m_Label.Name = "m_Label";
            // 
            // ProgressBarCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.m_Label);
            this.Controls.Add(this.m_ProgressBar);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressBarCtrl";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
        #endregion

    }
}
