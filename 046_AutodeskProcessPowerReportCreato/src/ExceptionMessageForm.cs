/*
 * Shows an error dialog with an icon, a short message, and a read-only trace box that the Details
 * button shows or hides. Each constructor builds the controls in InitializeComponent before
 * anything touches them, then sets the localized button text, the title, and the text supplied by
 * an ExceptionTraceHelper. The full trace is filled in at construction but starts hidden, because
 * m_detailsVisible starts false. UpdateSize applies that flag, and the OK button closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.ProcessPower.ReportCreator.Resources;


namespace Autodesk.ProcessPower.ReportCreator
{
    public class ExceptionMessageForm : Form
    {
        private readonly ExceptionTraceHelper m_exceptionHelper;
        private bool m_detailsVisible;
        private IContainer components;
        private Button m_detailsBtn;
        private Button m_okBtn;
        private Label m_mainExceptionText;
        private TextBox m_exceptionTraceTxt;
        private PictureBox m_iconPicBox;
        private TableLayoutPanel m_mainTableLayoutPanel;
        private Panel m_buttonsPanel;

        public ExceptionMessageForm(string title, Exception exception)
        {
            InitializeComponent();
            LocalizeForm();
            m_iconPicBox.Image = SystemIcons.Error.ToBitmap();
            Text = title;
            m_exceptionHelper = new ExceptionTraceHelper(exception);
            // Shows "<Empty>" when the exception has no message; a null exception throws here.
            m_mainExceptionText.Text = m_exceptionHelper.GetMainExceptionMessage();
            m_exceptionTraceTxt.Text = m_exceptionHelper.ToString();
            UpdateSize();
        }

        /// <summary>
        /// Same as the other constructor, except the caller supplies the headline instead of using
        /// the exception's own message.
        /// </summary>
        public ExceptionMessageForm(string title, string mainErrorMessage, Exception exception)
        {
            InitializeComponent();
            LocalizeForm();
            m_iconPicBox.Image = SystemIcons.Error.ToBitmap();
            Text = title;
            m_exceptionHelper = new ExceptionTraceHelper(exception);
            m_mainExceptionText.Text = mainErrorMessage;
            m_exceptionTraceTxt.Text = m_exceptionHelper.ToString();
            UpdateSize();
        }

        private void LocalizeForm()
        {
            m_okBtn.Text = Resources.ReportCreator.OK;
            m_detailsBtn.Text = Resources.ReportCreator.Details;
        }

        private void UpdateSize()
        {
            m_exceptionTraceTxt.Visible = m_detailsVisible;
        }

        private void OnDetailsBtn_Click(object sender, EventArgs e)
        {
            // Each click flips the flag, so repeated clicks alternate between showing and hiding
            // the trace.
            m_detailsVisible = !m_detailsVisible;
            UpdateSize();
        }

        private void OnOkBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only when disposing is true, that is, from Dispose and not
            // from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof (ExceptionMessageForm));
            this.m_mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_iconPicBox = new System.Windows.Forms.PictureBox();
            this.m_exceptionTraceTxt = new System.Windows.Forms.TextBox();
            this.m_mainExceptionText = new System.Windows.Forms.Label();
            this.m_buttonsPanel = new System.Windows.Forms.Panel();
            this.m_detailsBtn = new System.Windows.Forms.Button();
            this.m_okBtn = new System.Windows.Forms.Button();
            this.m_mainTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_iconPicBox)).BeginInit();
            this.m_buttonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_mainTableLayoutPanel
            // 
            resources.ApplyResources(this.m_mainTableLayoutPanel, "m_mainTableLayoutPanel");
            this.m_mainTableLayoutPanel.Controls.Add(this.m_iconPicBox, 1, 1);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_exceptionTraceTxt, 1, 4);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_mainExceptionText, 2, 1);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_buttonsPanel, 1, 3);
            this.m_mainTableLayoutPanel.Name = "m_mainTableLayoutPanel";
            // 
            // m_iconPicBox
            // 
            this.m_iconPicBox.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_iconPicBox, "m_iconPicBox");
            this.m_iconPicBox.Name = "m_iconPicBox";
            this.m_iconPicBox.TabStop = false;
            // 
            // m_exceptionTraceTxt
            // 
            this.m_exceptionTraceTxt.BackColor = System.Drawing.Color.White;
            this.m_mainTableLayoutPanel.SetColumnSpan(this.m_exceptionTraceTxt, 2);
            resources.ApplyResources(this.m_exceptionTraceTxt, "m_exceptionTraceTxt");
            this.m_exceptionTraceTxt.Name = "m_exceptionTraceTxt";
            this.m_exceptionTraceTxt.ReadOnly = true;
            // 
            // m_mainExceptionText
            // 
            resources.ApplyResources(this.m_mainExceptionText, "m_mainExceptionText");
            this.m_mainExceptionText.BackColor = System.Drawing.Color.Transparent;
            this.m_mainExceptionText.MaximumSize = new System.Drawing.Size(350, 600);
            this.m_mainExceptionText.Name = "m_mainExceptionText";
            // 
            // m_buttonsPanel
            // 
            resources.ApplyResources(this.m_buttonsPanel, "m_buttonsPanel");
            this.m_buttonsPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_mainTableLayoutPanel.SetColumnSpan(this.m_buttonsPanel, 2);
            this.m_buttonsPanel.Controls.Add(this.m_detailsBtn);
            this.m_buttonsPanel.Controls.Add(this.m_okBtn);
            this.m_buttonsPanel.Name = "m_buttonsPanel";
            // 
            // m_detailsBtn
            // 
            resources.ApplyResources(this.m_detailsBtn, "m_detailsBtn");
            this.m_detailsBtn.Name = "m_detailsBtn";
            this.m_detailsBtn.UseVisualStyleBackColor = true;
            this.m_detailsBtn.Click += new System.EventHandler(this.OnDetailsBtn_Click);
            // 
            // m_okBtn
            // 
            resources.ApplyResources(this.m_okBtn, "m_okBtn");
            this.m_okBtn.Name = "m_okBtn";
            this.m_okBtn.UseVisualStyleBackColor = true;
            this.m_okBtn.Click += new System.EventHandler(this.OnOkBtn_Click);
            // 
            // ExceptionMessageForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.m_mainTableLayoutPanel);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExceptionMessageForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.m_mainTableLayoutPanel.ResumeLayout(false);
            this.m_mainTableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_iconPicBox)).EndInit();
            this.m_buttonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
