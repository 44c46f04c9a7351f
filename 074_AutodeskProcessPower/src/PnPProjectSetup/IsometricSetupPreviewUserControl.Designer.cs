using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Autodesk.ProcessPower.ProjectManagerUI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    partial class IsometricSetupPreviewUserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        class WorkerInfo
        {
            public int ProcessId
            {
                get; set;
            }

            public string OutputFolder
            {
                get; set;
            }

            public bool CancellationPending
            {
                get; set;
            }

            public WorkerInfo(int processId, string outputFolder = null, bool cancel = false)
            {
                ProcessId = processId;
                CancellationPending = cancel;
                OutputFolder = outputFolder;
            }
        }

        enum IsoStatus
        {
            Default,
            Processing,
            Failed,
            Cancelled
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearPreviewAndDb();

                if (components != null)
                {
                    components.Dispose();

                    if (m_workerInfoDict != null && m_workerInfoDict.Count > 0)
                    {
                        foreach (KeyValuePair<BackgroundWorker, WorkerInfo> kvp in m_workerInfoDict)
                        {
                            if (kvp.Key != null && Directory.Exists(kvp.Value.OutputFolder))
                            {
                                try
                                {
                                    Directory.Delete(kvp.Value.OutputFolder, true);
                                }
                                catch (Exception e)
                                {
                                }
                            }
                        }
                    }
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IsometricSetupPreviewUserControl));
            this.panel_Preview = new System.Windows.Forms.Panel();
            this.XMLEditor_button = new System.Windows.Forms.Button();
            this.button_NewIsoStyle = new System.Windows.Forms.Button();
            this.panelIso = new System.Windows.Forms.Panel();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.labelAnim = new System.Windows.Forms.Label();
            this.m_isoPreview = new System.Windows.Forms.Label();
            this.panelIndex = new System.Windows.Forms.Panel();
            this.lblIndex = new System.Windows.Forms.Label();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnPrevious = new System.Windows.Forms.Button();
            this.labelPCF = new System.Windows.Forms.Label();
            this.txtboxPCF = new System.Windows.Forms.TextBox();
            this.cmbboxIsoStyle = new System.Windows.Forms.ComboBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip_XMLEditor = new System.Windows.Forms.ToolTip(this.components);
            this.panel_Preview.SuspendLayout();
            this.panelIso.SuspendLayout();
            this.panelIndex.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_Preview
            // 
            this.panel_Preview.Controls.Add(this.XMLEditor_button);
            this.panel_Preview.Controls.Add(this.button_NewIsoStyle);
            this.panel_Preview.Controls.Add(this.panelIso);
            this.panel_Preview.Controls.Add(this.panelIndex);
            this.panel_Preview.Controls.Add(this.labelPCF);
            this.panel_Preview.Controls.Add(this.txtboxPCF);
            this.panel_Preview.Controls.Add(this.cmbboxIsoStyle);
            this.panel_Preview.Controls.Add(this.btnBrowse);
            resources.ApplyResources(this.panel_Preview, "panel_Preview");
            this.panel_Preview.Name = "panel_Preview";
            this.panel_Preview.Resize += new System.EventHandler(this.grpboxPreview_Resize);
            // 
            // XMLEditor_button
            // 
            resources.ApplyResources(this.XMLEditor_button, "XMLEditor_button");
            this.XMLEditor_button.BackColor = System.Drawing.Color.White;
            this.XMLEditor_button.Name = "XMLEditor_button";
            this.toolTip_XMLEditor.ToolTipTitle = resources.GetString("XMLEditor_button.ToolTipTitle");
            this.toolTip_XMLEditor.SetToolTip(this.XMLEditor_button, resources.GetString("XMLEditor_button.ToolTip"));
            this.XMLEditor_button.UseVisualStyleBackColor = false;
            this.XMLEditor_button.Click += new System.EventHandler(this.XMLEditor_button_Click);
            // 
            // button_NewIsoStyle
            // 
            resources.ApplyResources(this.button_NewIsoStyle, "button_NewIsoStyle");
            this.button_NewIsoStyle.Name = "button_NewIsoStyle";
            this.toolTip.SetToolTip(this.button_NewIsoStyle, resources.GetString("button_NewIsoStyle.ToolTip"));
            this.button_NewIsoStyle.UseVisualStyleBackColor = false;
            this.button_NewIsoStyle.Click += new System.EventHandler(this.button_NewIsoStyle_Click);
            // 
            // panelIso
            // 
            resources.ApplyResources(this.panelIso, "panelIso");
            this.panelIso.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(40)))), ((int)(((byte)(48)))));
            this.panelIso.Controls.Add(this.linkLabel);
            this.panelIso.Controls.Add(this.labelAnim);
            this.panelIso.Controls.Add(this.m_isoPreview);
            this.panelIso.Name = "panelIso";
            // 
            // linkLabel
            // 
            this.linkLabel.ActiveLinkColor = System.Drawing.Color.White;
            resources.ApplyResources(this.linkLabel, "linkLabel");
            this.linkLabel.BackColor = System.Drawing.Color.Black;
            this.linkLabel.DisabledLinkColor = System.Drawing.Color.Silver;
            this.linkLabel.ForeColor = System.Drawing.Color.White;
            this.linkLabel.LinkColor = System.Drawing.Color.White;
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.TabStop = true;
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // labelAnim
            // 
            resources.ApplyResources(this.labelAnim, "labelAnim");
            this.labelAnim.Name = "labelAnim";
            // 
            // m_isoPreview
            // 
            resources.ApplyResources(this.m_isoPreview, "m_isoPreview");
            this.m_isoPreview.BackColor = System.Drawing.Color.Black;
            this.m_isoPreview.ForeColor = System.Drawing.Color.White;
            this.m_isoPreview.Name = "m_isoPreview";
            // 
            // panelIndex
            // 
            this.panelIndex.Controls.Add(this.lblIndex);
            this.panelIndex.Controls.Add(this.btnNext);
            this.panelIndex.Controls.Add(this.btnPrevious);
            resources.ApplyResources(this.panelIndex, "panelIndex");
            this.panelIndex.Name = "panelIndex";
            // 
            // lblIndex
            // 
            resources.ApplyResources(this.lblIndex, "lblIndex");
            this.lblIndex.Name = "lblIndex";
            // 
            // btnNext
            // 
            resources.ApplyResources(this.btnNext, "btnNext");
            this.btnNext.Name = "btnNext";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnPrevious
            // 
            resources.ApplyResources(this.btnPrevious, "btnPrevious");
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.UseVisualStyleBackColor = true;
            this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
            // 
            // labelPCF
            // 
            resources.ApplyResources(this.labelPCF, "labelPCF");
            this.labelPCF.Name = "labelPCF";
            // 
            // txtboxPCF
            // 
            resources.ApplyResources(this.txtboxPCF, "txtboxPCF");
            this.txtboxPCF.Name = "txtboxPCF";
            this.txtboxPCF.ReadOnly = true;
            // 
            // cmbboxIsoStyle
            // 
            this.cmbboxIsoStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbboxIsoStyle.FormattingEnabled = true;
            resources.ApplyResources(this.cmbboxIsoStyle, "cmbboxIsoStyle");
            this.cmbboxIsoStyle.Name = "cmbboxIsoStyle";
            this.cmbboxIsoStyle.SelectedIndexChanged += new System.EventHandler(this.cmbboxIsoStyle_SelectedIndexChanged);
            // 
            // btnBrowse
            // 
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // IsometricSetupPreviewUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel_Preview);
            this.Name = "IsometricSetupPreviewUserControl";
            this.panel_Preview.ResumeLayout(false);
            this.panel_Preview.PerformLayout();
            this.panelIso.ResumeLayout(false);
            this.panelIso.PerformLayout();
            this.panelIndex.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel_Preview;
        private System.Windows.Forms.ComboBox cmbboxIsoStyle;
        private System.Windows.Forms.TextBox txtboxPCF;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label labelPCF;
        private System.Windows.Forms.Panel panelIndex;
        private System.Windows.Forms.Label lblIndex;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnPrevious;
        private System.Windows.Forms.Panel panelIso;
        private System.Windows.Forms.LinkLabel linkLabel;
        private System.Windows.Forms.Label labelAnim;
        private System.Windows.Forms.Label m_isoPreview;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ToolTip toolTip_XMLEditor;
        private System.Windows.Forms.Button button_NewIsoStyle;
        private System.Windows.Forms.Button XMLEditor_button;
    }
}
