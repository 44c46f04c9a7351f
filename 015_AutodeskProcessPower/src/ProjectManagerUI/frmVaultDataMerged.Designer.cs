using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ADUI = Autodesk.Windows;

using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class frmVaultDataMerged : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        #region Name of the log generated

        string m_logfilename;

        #endregion
        // Methods
        public frmVaultDataMerged()
        {
            this.InitializeComponent();
            Icon icon = Autodesk.AutoCAD.Windows.Visuals.ApplicationIcon;
            if (icon != null)
            {
                this.Icon = icon;
            }
            this.m_TextBoxIssuesFound.ReadOnly = true;
            this.AcceptButton = this.btnOk;
        }

        public frmVaultDataMerged(string sLogFilePath) : this()
        {
            m_logfilename = sLogFilePath;
        }

        #region Properites

        public string LogFileName
        {
            get
            {
                return m_logfilename;
            }
            set
            {
                m_logfilename = value;
            }
        }

        #endregion

        public static void ShowDrawingsMergeConflicts(Dictionary<object,PnPSyncConflicts> conflictsDict)
        {
            string sLogFilePath = string.Empty;
            try
            {
                bool isP3DProject = (DocumentServerUtils.IsVaultBasedProject(PlantApplication.CurrentProject));
                LogFileFactory logFac = new LogFileFactory();
                int conflictCount = logFac.CreateLogFile(conflictsDict, isP3DProject);

                if (conflictsDict.Count == 0 || conflictCount == 0) return;

                if (isP3DProject)
                {
                    //If there is only one tag conflict, we want to conduct extra operation to extract 
                    //the source and target file path from the conflict dictionary
                    bool isExclusiveTagConflict = logFac.ContainsTagConflictsExclusively(conflictsDict);

                    //Exceed the maximum line limit
                    string[] logFileContents = logFac.MessageByLine;
                    if (logFileContents.Count() > 5)
                        logFileContents[5] = "...";

                    ADUI.TaskDialog td = new ADUI.TaskDialog();
                    td.Width = 350;
                    td.CommonButtons = ADUI.TaskDialogCommonButtons.Close;
                    td.CollapsedControlText = LocalResources.IDS_P360_MERGECONFLICT_SHOWDETAILS;
                    td.ExpandedControlText = LocalResources.IDS_P360_MERGECONFLICT_HIDEDETAILS;
                    td.ExpandedText = String.Join(Environment.NewLine, logFileContents, 0,
                        logFileContents.Count() > 5 ? 6 : logFileContents.Count() - 1);
                    td.EnableHyperlinks = true;
                    td.AllowDialogCancellation = true;

                    td.Callback = delegate(ADUI.ActiveTaskDialog atd,
                                    ADUI.TaskDialogCallbackArgs e,
                                    Object sender)
                    {
                        string hyperLink = e.Hyperlink;
                        if (!string.IsNullOrEmpty(hyperLink) && File.Exists(hyperLink))
                        {
                            Process.Start("notepad.exe", hyperLink);
                        }
                        return false;
                    };

                    //If there is only one conflict, Retrieve the source and target file path from the conflict dictionary
                    bool bConflictDetailObtained = false;
                    string msgSourceFilePath = String.Empty;
                    string msgTargetFilePath = String.Empty;
                    string iDrawingNum = String.Empty;
                    if (isExclusiveTagConflict && conflictCount == 1)
                    {
                        bConflictDetailObtained = logFac.GetSingleConflictDetails(conflictsDict,
                            ref msgSourceFilePath, ref iDrawingNum, ref msgTargetFilePath);
                    }

                    if (!bConflictDetailObtained)
                        td.ExpandedText = LocalResources.IDS_P360_MERGECONFLICT_DETAILS + Environment.NewLine + td.ExpandedText;

                    //Decide dialog message based on the the log content
                    if(bConflictDetailObtained)
                    {
                        td.WindowTitle = LocalResources.IDS_P360_MERGECONFLICT_SINGLETAGCONFLICTRESOLVED;
                        td.MainInstruction = string.Format(LocalResources.IDS_P360_MERGECONFLICT_SINGLETAGCONFLICTRESOLVED_MAIN, iDrawingNum);
                        //Please be cautious of what to be put in ContenText property, it will overwrite existing content for the log file,
                        //and will appear when user clicks to hide the details.
                        td.ContentText = string.Format(LocalResources.IDS_P360_MERGECONFLICT_SINGLETAGCONFLICTRESOLVED_SUB1, iDrawingNum, msgSourceFilePath) + Environment.NewLine
                            + string.Format(LocalResources.IDS_P360_MERGECONFLICT_SINGLETAGCONFLICTRESOLVED_SUB2, msgTargetFilePath) + Environment.NewLine + Environment.NewLine
                            + string.Format(LocalResources.IDS_P360_MERGECONFLICT_LINKTOLOGFILE_SINGLECONFLICT, logFac.LogFileName);

                        td.CollapsedControlText = string.Empty;
                        td.ExpandedControlText = string.Empty;
                        td.ExpandedText = string.Empty;
                    }
                    else if(isExclusiveTagConflict)
                    {
                        td.WindowTitle = LocalResources.IDS_P360_MERGECONFLICT_TAGCONFLICTRESOLVED;
                        td.MainInstruction = LocalResources.IDS_P360_MERGECONFLICT_TAGCONFLICTRESOLVED_MAIN;
                        //Please be cautious of what to be put in ContenText property, it will overwrite existing content for the log file,
                        //and will appear when user clicks to hide the details.
                        td.ContentText = LocalResources.IDS_P360_MERGECONFLICT_TAGCONFLICTRESOLVED_SUB2 + Environment.NewLine + Environment.NewLine
                            + string.Format(LocalResources.IDS_P360_MERGECONFLICT_LINKTOLOGFILE, logFac.LogFileName);
                        
                    }
                    else
                    {
                        td.WindowTitle = LocalResources.IDS_P360_MERGECONFLICT_CONFLICTRESOLVED;
                        td.MainInstruction = LocalResources.IDS_P360_MERGECONFLICT_CONFLICTRESOLVED_MAIN;
                        //Please be cautious of what to be put in ContenText property, it will overwrite existing content for the log file,
                        //and will appear when user clicks to hide the details.
                        td.ContentText = LocalResources.IDS_P360_MERGECONFLICT_CONFLICTRESOLVED_SUB2 + Environment.NewLine + Environment.NewLine
                            + string.Format(LocalResources.IDS_P360_MERGECONFLICT_LINKTOLOGFILE, logFac.LogFileName);
                    }

                    td.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                }
                else
                {
                    frmVaultDataMerged frm = new frmVaultDataMerged(logFac.LogFileName);
                    frm.m_LblMainInstruction.Text = String.Format(LocalResources.IDS_VAULT_DATA_MERGE_MESSAGE);
                    frm.m_TextBoxIssuesFound.Lines = logFac.MessageByLine;

                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle,
                        frm);
                }
            }
            catch (System.Exception)
            {
                return;
            }
        }

        private void m_LinkLblLog_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            
            if (!string.IsNullOrEmpty(m_logfilename))
            {
                System.Diagnostics.Process.Start("notepad.exe", m_logfilename);              
            }
        }

        
        private void btnOk_Click(object sender, System.EventArgs e)
        {
            base.Close();
        }

        private void btnHelp_Click(object sender, System.EventArgs e)
        {
            HelpClass.InvokeHelp("ProjectDataMergedDialog");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVaultDataMerged));
            this.m_LblMainInstruction = new System.Windows.Forms.Label();
            this.m_LblIssuesFound = new System.Windows.Forms.Label();
            this.m_LinkLblLog = new System.Windows.Forms.LinkLabel();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.m_TextBoxIssuesFound = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_LblMainInstruction
            // 
            resources.ApplyResources(this.m_LblMainInstruction, "m_LblMainInstruction");
            this.m_LblMainInstruction.MaximumSize = new System.Drawing.Size(400, 0);
            this.m_LblMainInstruction.Name = "m_LblMainInstruction";
            // 
            // m_LblIssuesFound
            // 
            resources.ApplyResources(this.m_LblIssuesFound, "m_LblIssuesFound");
            this.m_LblIssuesFound.Name = "m_LblIssuesFound";
            // 
            // m_LinkLblLog
            // 
            resources.ApplyResources(this.m_LinkLblLog, "m_LinkLblLog");
            this.m_LinkLblLog.Name = "m_LinkLblLog";
            this.m_LinkLblLog.TabStop = true;
            this.m_LinkLblLog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_LinkLblLog_LinkClicked);
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // m_TextBoxIssuesFound
            // 
            resources.ApplyResources(this.m_TextBoxIssuesFound, "m_TextBoxIssuesFound");
            this.m_TextBoxIssuesFound.Name = "m_TextBoxIssuesFound";
            // 
            // frmVaultDataMerged
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_TextBoxIssuesFound);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.m_LinkLblLog);
            this.Controls.Add(this.m_LblIssuesFound);
            this.Controls.Add(this.m_LblMainInstruction);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVaultDataMerged";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label m_LblMainInstruction;
        private System.Windows.Forms.Label m_LblIssuesFound;
        private System.Windows.Forms.LinkLabel m_LinkLblLog;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.TextBox m_TextBoxIssuesFound;
        
    }
}
