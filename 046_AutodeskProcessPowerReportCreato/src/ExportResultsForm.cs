/*
 * Shows the export option dialogs and lists the exported files afterwards. Each of the five
 * controller subclasses gives a public ShowOptionsDialog for one export format, text, CSV, XLS,
 * RTF or image. It edits a clone of the caller's options in a DevExpress LinesForm and copies the
 * clone back only when the user confirms. ExportResultsForm shows the paths of the exported files,
 * which it gets through SetFiles. A double-click on one opens it through the Windows shell.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Autodesk.ProcessPower.ReportCreator.Resources;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraPrinting.Native.ExportOptionsControllers;
using DevExpress.XtraPrinting.Localization;
using System.Collections.Generic;
using DevExpress.XtraPrinting.Native.Lines;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// A class to Show the text option dialog
    /// </summary>
    internal class TextExportOptionsControllerEx : TextExportOptionsController
    {
        /// <summary>
        /// show Options Dialog Message
        /// </summary>
        public DialogResult ShowOptionsDialog(TextExportOptions options)
        {
            PrintingSystem printingSystem = new PrintingSystem();
            // The dialog edits a clone, so pressing Cancel leaves the caller's options exactly as
            // they were; the clone is copied back only on OK.
            ExportOptionsBase clone = (ExportOptionsBase)ExportOptionsHelper.CloneOptions(options);
            List<BaseLineController> controllers = new List<BaseLineController>();
            List<ExportOptionKind> optionKinds = new List<ExportOptionKind>();
            // The inherited CollectLineControllers adds one line controller per editable setting
            // of the clone to the controllers list; it gets an empty kinds list.
            CollectLineControllers(clone, optionKinds, controllers);
            // The base helper adds a separator entry to the end of the controllers list before the
            // lines are built.
            ExportOptionsControllerBase.AddSeparatorToList(controllers);
            // The controllers become ILine objects through a LineFactory, and each is cast to
            // BaseLine for LinesForm. The dialog caption is the localized string for the base
            // controller's CaptionStringId, and DialogRunner returns the button the user chose.
            DialogResult dialogResult = DialogRunner.ShowDialog(new LinesForm(Array.ConvertAll<ILine, BaseLine>(BaseLineController.GetLines(controllers.ToArray(), (LineFactoryBase)new LineFactory()), (ILine line) => (BaseLine)line), null, PreviewLocalizer.GetString(base.CaptionStringId)));
            if (dialogResult == DialogResult.OK)
            {
                // Assign copies every edited value from the clone back into the caller's options
                // object, so the caller sees the changes through the same reference it passed in.
                options.Assign(clone);
            }
            // Returning the result lets the caller tell a confirmed edit apart from a cancelled
            // one, for example to decide whether to go on with the export.
            return dialogResult;
        }
    }

    /// <summary>
    /// A class to Show the CSV option dialog
    /// </summary>
    internal class CsvExportOptionsControllerEx : CsvExportOptionsController
    {
        /// <summary>
        /// show Options Dialog Message
        /// </summary>
        public DialogResult ShowOptionsDialog(CsvExportOptions options)
        {
            PrintingSystem printingSystem = new PrintingSystem();
            ExportOptionsBase clone = (ExportOptionsBase)ExportOptionsHelper.CloneOptions(options);
            List<BaseLineController> controllers = new List<BaseLineController>();
            List<ExportOptionKind> optionKinds = new List<ExportOptionKind>();
            // Same clone, edit and assign sequence as the text controller, with CSV options as the
            // object being edited.
            CollectLineControllers(clone, optionKinds, controllers);
            ExportOptionsControllerBase.AddSeparatorToList(controllers);
            DialogResult dialogResult = DialogRunner.ShowDialog(new LinesForm(Array.ConvertAll<ILine, BaseLine>(BaseLineController.GetLines(controllers.ToArray(), (LineFactoryBase)new LineFactory()), (ILine line) => (BaseLine)line), null, PreviewLocalizer.GetString(base.CaptionStringId)));
            if (dialogResult == DialogResult.OK)
            {
                options.Assign(clone);
            }
            return dialogResult;
        }
    }

    /// <summary>
    /// A class to Show the XLS option dialog
    /// </summary>
    internal class XlsExportOptionsControllerEx : XlsExportOptionsController
    {
        /// <summary>
        /// show Options Dialog Message
        /// </summary>
        public DialogResult ShowOptionsDialog(XlsExportOptions options)
        {
            PrintingSystem printingSystem = new PrintingSystem();
            ExportOptionsBase clone = (ExportOptionsBase)ExportOptionsHelper.CloneOptions(options);
            List<BaseLineController> controllers = new List<BaseLineController>();
            List<ExportOptionKind> optionKinds = new List<ExportOptionKind>();
            // Same sequence for XLS options; the lines shown depend on the settings the XLS
            // controller collects.
            CollectLineControllers(clone, optionKinds, controllers);
            ExportOptionsControllerBase.AddSeparatorToList(controllers);
            DialogResult dialogResult = DialogRunner.ShowDialog(new LinesForm(Array.ConvertAll<ILine, BaseLine>(BaseLineController.GetLines(controllers.ToArray(), (LineFactoryBase)new LineFactory()), (ILine line) => (BaseLine)line), null, PreviewLocalizer.GetString(base.CaptionStringId)));
            if (dialogResult == DialogResult.OK)
            {
                options.Assign(clone);
            }
            return dialogResult;
        }
    }

    /// <summary>
    /// A class to Show the RTF option dialog
    /// </summary>
    internal class RtfExportOptionsControllerEx : RtfExportOptionsController
    {
        /// <summary>
        /// show Options Dialog Message
        /// </summary>
        public DialogResult ShowOptionsDialog(RtfExportOptions options)
        {
            PrintingSystem printingSystem = new PrintingSystem();
            ExportOptionsBase clone = (ExportOptionsBase)ExportOptionsHelper.CloneOptions(options);
            List<BaseLineController> controllers = new List<BaseLineController>();
            List<ExportOptionKind> optionKinds = new List<ExportOptionKind>();
            // Same sequence for RTF options; without OK, the RtfExportOptions passed in stays
            // untouched.
            CollectLineControllers(clone, optionKinds, controllers);
            ExportOptionsControllerBase.AddSeparatorToList(controllers);
            DialogResult dialogResult = DialogRunner.ShowDialog(new LinesForm(Array.ConvertAll<ILine, BaseLine>(BaseLineController.GetLines(controllers.ToArray(), (LineFactoryBase)new LineFactory()), (ILine line) => (BaseLine)line), null, PreviewLocalizer.GetString(base.CaptionStringId)));
            if (dialogResult == DialogResult.OK)
            {
                options.Assign(clone);
            }
            return dialogResult;
        }
    }

    /// <summary>
    /// A class to Show the Image option dialog
    /// </summary>
    internal class ImageExportOptionsControllerEx : ImageExportOptionsController
    {
        /// <summary>
        /// show Options Dialog
        /// </summary>
        public DialogResult ShowOptionsDialog(ImageExportOptions options)
        {
            PrintingSystem printingSystem = new PrintingSystem();
            ExportOptionsBase clone = (ExportOptionsBase)ExportOptionsHelper.CloneOptions(options);
            List<BaseLineController> controllers = new List<BaseLineController>();
            List<ExportOptionKind> optionKinds = new List<ExportOptionKind>();
            // Same sequence for image options; the caption comes from the image controller's
            // CaptionStringId.
            CollectLineControllers(clone, optionKinds, controllers);
            ExportOptionsControllerBase.AddSeparatorToList(controllers);
            DialogResult dialogResult = DialogRunner.ShowDialog(new LinesForm(Array.ConvertAll<ILine, BaseLine>(BaseLineController.GetLines(controllers.ToArray(), (LineFactoryBase)new LineFactory()), (ILine line) => (BaseLine)line), null, PreviewLocalizer.GetString(base.CaptionStringId)));
            if (dialogResult == DialogResult.OK)
            {
                options.Assign(clone);
            }
            return dialogResult;
        }
    }

    /// <summary>
    /// Summary description for ExportResultsForm.
    /// </summary>
    public class ExportResultsForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel m_mainTableLayoutPanel;
        private System.Windows.Forms.ListBox m_exportsListBox;
        private System.Windows.Forms.Label m_descriptionLbl;
        private System.Windows.Forms.Button m_okBtn;
        private System.Windows.Forms.PictureBox m_iconPicBox;


        /// <summary>
        /// constructor
        /// </summary>
        public ExportResultsForm()
        {
            // Required for Windows Form Designer support
            InitializeComponent();
            // Runs after InitializeComponent because the controls must exist first, and so that
            // these texts replace any text applied from the form's resources.
            LocalizeForm();

            // The picture box shows the system information icon, converted to a bitmap because
            // PictureBox.Image takes an Image and not an Icon.
            m_iconPicBox.Image = SystemIcons.Information.ToBitmap();
        }

        /// <summary>
        /// Adds the given strings to the end of the list without clearing it, so calling it twice
        /// shows every path twice. The double-click handler treats each entry as a file path.
        /// </summary>
        internal void SetFiles(string[] files)
        {
            m_exportsListBox.Items.AddRange(files);
        }
        #region localization

        /// <summary>
        /// localize forms.
        /// </summary>
        private void LocalizeForm()
        {
            // Title, description and button caption all come from the ReportCreator resource
            // class, so they follow the current UI culture.
            this.Text = Autodesk.ProcessPower.ReportCreator.Resources.ReportCreator.ExportResultsFormTitle;
            m_descriptionLbl.Text = Autodesk.ProcessPower.ReportCreator.Resources.ReportCreator.ExportResults;
            m_okBtn.Text = Autodesk.ProcessPower.ReportCreator.Resources.ReportCreator.OK;
        }

        #endregion

        /// <summary>
        /// user clicked Ok button.
        /// </summary>
        private void OnOKBtn_Click(object sender, System.EventArgs e)
        {
            // The OK button's DialogResult is Cancel, so a modal ShowDialog on this form returns
            // Cancel however it is closed, whether by OK, Enter or Escape.
            this.Close();
        }

        /// <summary>
        /// a double click on the report list opens the report
        /// </summary>
        private void OnExportsListBox_MouseDoubleClick(object sender, 
                System.Windows.Forms.MouseEventArgs e)
        {
            // IndexFromPoint returns -1 when the click lands below the last item or on empty
            // space, so nothing opens then.
            int index = m_exportsListBox.IndexFromPoint(e.Location);
            if (index != -1)
            {
                // The as cast gives null for an entry that is not a string, and IsNullOrEmpty then
                // skips it.
                string fileName = m_exportsListBox.Items[index] as string;
                // A path whose file has since been moved or deleted is skipped without any
                // message.
                if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
                {
                    System.Diagnostics.Process myProcess = 
                        new System.Diagnostics.Process();
                    try
                    {
                        System.Diagnostics.ProcessStartInfo pi =
                            new System.Diagnostics.ProcessStartInfo();
                        // With shell execute on, Windows opens the file in the application linked
                        // to its extension, such as a spreadsheet program for an XLS file, rather
                        // than trying to run it.
                        pi.UseShellExecute = true;
                        pi.FileName = fileName;
                        myProcess.StartInfo = pi;

                        myProcess.Start();
                        // Blocks the UI thread until the started application is idle. It throws if
                        // no process was started or the process has no message loop, and the empty
                        // catch below swallows any exception from setting up, starting or waiting
                        // on the process.
                        myProcess.WaitForInputIdle();
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose; on a finalizer
            // call (disposing false) only the base form cleans up.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(ExportResultsForm));
            m_mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            m_exportsListBox = new System.Windows.Forms.ListBox();
            m_descriptionLbl = new System.Windows.Forms.Label();
            m_okBtn = new System.Windows.Forms.Button();
            m_iconPicBox = new System.Windows.Forms.PictureBox();
            m_mainTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(m_iconPicBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_mainTableLayoutPanel
            // 
            m_mainTableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(m_mainTableLayoutPanel, "m_mainTableLayoutPanel");
            m_mainTableLayoutPanel.Controls.Add(m_exportsListBox, 1, 2);
            m_mainTableLayoutPanel.Controls.Add(m_descriptionLbl, 2, 1);
            m_mainTableLayoutPanel.Controls.Add(m_okBtn, 1, 3);
            m_mainTableLayoutPanel.Controls.Add(m_iconPicBox, 1, 1);
            m_mainTableLayoutPanel.Name = "m_mainTableLayoutPanel";
            // 
            // m_exportsListBox
            // 
            m_mainTableLayoutPanel.SetColumnSpan(m_exportsListBox, 2);
            resources.ApplyResources(m_exportsListBox, "m_exportsListBox");
            m_exportsListBox.FormattingEnabled = true;
            m_exportsListBox.Name = "m_exportsListBox";
            m_exportsListBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(OnExportsListBox_MouseDoubleClick);
            // 
            // m_descriptionLbl
            // 
            resources.ApplyResources(m_descriptionLbl, "m_descriptionLbl");
            m_descriptionLbl.Name = "m_descriptionLbl";
            // 
            // m_okBtn
            // 
            resources.ApplyResources(m_okBtn, "m_okBtn");
            m_mainTableLayoutPanel.SetColumnSpan(m_okBtn, 2);
            m_okBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            m_okBtn.Name = "m_okBtn";
            m_okBtn.UseVisualStyleBackColor = true;
            m_okBtn.Click += new System.EventHandler(OnOKBtn_Click);
            // 
            // m_iconPicBox
            // 
            resources.ApplyResources(m_iconPicBox, "m_iconPicBox");
            m_iconPicBox.Name = "m_iconPicBox";
            m_iconPicBox.TabStop = false;
            // 
            // ExportResultsForm
            // 
            this.AcceptButton = m_okBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = m_okBtn;
            this.Controls.Add(m_mainTableLayoutPanel);
            this.Name = "ExportResultsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            m_mainTableLayoutPanel.ResumeLayout(false);
            m_mainTableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(m_iconPicBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
