using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    partial class SpecViewerESW
    {
        #region Private Vriables
        private string m_LastOpenFileName = string.Empty;

        /// <summary>
        /// This is the host control to hold the Spec List View control in it
        /// </summary>
        private System.Windows.Forms.Integration.ElementHost m_ctrlHost_SpecListView;
        /// <summary>
        /// This is the host control to hold the Part Sizes List View control in it
        /// </summary>
        private System.Windows.Forms.Integration.ElementHost m_ctrlHost_PartSizesListView;
        
        /// <summary>
        /// This is the Spec List View .
        /// </summary>
        private PnP3dCustomControlLibrary.SpecListView m_SpecListView;
        /// <summary>
        /// This is the Part Sizes List View .
        /// </summary>
        private PartSizesListView m_PartSizesListView;

       // Dictionary to save the special row's id and all the possible sizes which are used to filter the result data in the spec list view.
        private Dictionary<string, HashSet<string>> m_Parts = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// These two variables are the SpecAndCatalogManager instance to achieve the communication for catalog user control.
        /// For each catalog user contorl, there is a independent manager instance.
        /// </summary>
        private SnCManager m_SnCManager_SpecListView;
        private SnCManager m_SnCManager_PartSizesListView;

        private Size m_FormerSizePartSizes;

        /// <summary>
        /// This is the list of parts
        /// </summary>
        ArrayList m_PartData;
        /// <summary>
        /// Current Spec contents. 
        /// </summary>
        ArrayList m_SpecData;

        /// <summary>
        /// This member is used to get the part data
        /// </summary>
        PipePartSpecification m_PartSpecification;
        #endregion

        #region form generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }           
            base.Dispose(disposing);
        }        
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpecViewerESW));
            this.m_SplitContainer = new System.Windows.Forms.SplitContainer();
            this.m_Panel_Top = new System.Windows.Forms.Panel();
            this.m_SpecViewerTitleBar = new Autodesk.ProcessPower.PnP3dSpecUI.SpecViewerTitleBar();
            this.m_Panel_Bottom = new System.Windows.Forms.Panel();
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_PreviewPicBox = new System.Windows.Forms.PictureBox();
            this.m_DetailGroupBox = new System.Windows.Forms.GroupBox();
            this.m_Label_Rating = new System.Windows.Forms.Label();
            this.m_Label_EndCon = new System.Windows.Forms.Label();
            this.m_Label_PartType = new System.Windows.Forms.Label();
            this.m_Label_MaterialGrade = new System.Windows.Forms.Label();
            this.m_panel_btn = new System.Windows.Forms.Panel();
            this.m_btnCreate = new Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPThemeButton();
            this.m_btnInsert = new Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPThemeButton();
            this.m_btnAdd = new Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPThemeButton();
            this.m_Panel_Bottom_PartsListView = new System.Windows.Forms.Panel();
            this.m_PartSizesTitleBar = new Autodesk.ProcessPower.PnP3dSpecUI.PartSizesTitleBar();
            this.m_SplitContainer.Panel1.SuspendLayout();
            this.m_SplitContainer.Panel2.SuspendLayout();
            this.m_SplitContainer.SuspendLayout();
            this.m_Panel_Bottom.SuspendLayout();
            this.m_tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PreviewPicBox)).BeginInit();
            this.m_DetailGroupBox.SuspendLayout();
            this.m_panel_btn.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_SplitContainer
            // 
            resources.ApplyResources(this.m_SplitContainer, "m_SplitContainer");
            this.m_SplitContainer.Name = "m_SplitContainer";
            // 
            // m_SplitContainer.Panel1
            // 
            this.m_SplitContainer.Panel1.Controls.Add(this.m_Panel_Top);
            this.m_SplitContainer.Panel1.Controls.Add(this.m_SpecViewerTitleBar);
            // 
            // m_SplitContainer.Panel2
            // 
            this.m_SplitContainer.Panel2.Controls.Add(this.m_Panel_Bottom);
            this.m_SplitContainer.Panel2.Controls.Add(this.m_PartSizesTitleBar);
            // 
            // m_Panel_Top
            // 
            resources.ApplyResources(this.m_Panel_Top, "m_Panel_Top");
            this.m_Panel_Top.Name = "m_Panel_Top";
            // 
            // m_SpecViewerTitleBar
            // 
            this.m_SpecViewerTitleBar.CallerFuncDown = null;
            this.m_SpecViewerTitleBar.CallerFuncUp = null;
            resources.ApplyResources(this.m_SpecViewerTitleBar, "m_SpecViewerTitleBar");
            this.m_SpecViewerTitleBar.HeaderTextMid = null;
            this.m_SpecViewerTitleBar.IsUp = true;
            this.m_SpecViewerTitleBar.MinimumHeight = 0;
            this.m_SpecViewerTitleBar.Name = "m_SpecViewerTitleBar";
            this.m_SpecViewerTitleBar.SelectedIndex = -1;
            // 
            // m_Panel_Bottom
            // 
            this.m_Panel_Bottom.Controls.Add(this.m_tableLayoutPanel);
            this.m_Panel_Bottom.Controls.Add(this.m_Panel_Bottom_PartsListView);
            resources.ApplyResources(this.m_Panel_Bottom, "m_Panel_Bottom");
            this.m_Panel_Bottom.Name = "m_Panel_Bottom";
            // 
            // m_tableLayoutPanel
            // 
            resources.ApplyResources(this.m_tableLayoutPanel, "m_tableLayoutPanel");
            this.m_tableLayoutPanel.Controls.Add(this.m_PreviewPicBox, 0, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_DetailGroupBox, 1, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_panel_btn, 2, 0);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            // 
            // m_PreviewPicBox
            // 
            this.m_PreviewPicBox.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_PreviewPicBox, "m_PreviewPicBox");
            this.m_PreviewPicBox.Name = "m_PreviewPicBox";
            this.m_PreviewPicBox.TabStop = false;
            // 
            // m_DetailGroupBox
            // 
            resources.ApplyResources(this.m_DetailGroupBox, "m_DetailGroupBox");
            this.m_DetailGroupBox.Controls.Add(this.m_Label_Rating);
            this.m_DetailGroupBox.Controls.Add(this.m_Label_EndCon);
            this.m_DetailGroupBox.Controls.Add(this.m_Label_PartType);
            this.m_DetailGroupBox.Controls.Add(this.m_Label_MaterialGrade);
            this.m_DetailGroupBox.Name = "m_DetailGroupBox";
            this.m_DetailGroupBox.TabStop = false;
            // 
            // m_Label_Rating
            // 
            resources.ApplyResources(this.m_Label_Rating, "m_Label_Rating");
            this.m_Label_Rating.Name = "m_Label_Rating";
            this.m_Label_Rating.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ShowPartDetailToolTip);
            this.m_Label_Rating.MouseLeave += new System.EventHandler(this.HidePartDetailToolTip);
            // 
            // m_Label_EndCon
            // 
            resources.ApplyResources(this.m_Label_EndCon, "m_Label_EndCon");
            this.m_Label_EndCon.Name = "m_Label_EndCon";
            this.m_Label_EndCon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ShowPartDetailToolTip);
            this.m_Label_EndCon.MouseLeave += new System.EventHandler(this.HidePartDetailToolTip);
            // 
            // m_Label_PartType
            // 
            resources.ApplyResources(this.m_Label_PartType, "m_Label_PartType");
            this.m_Label_PartType.Name = "m_Label_PartType";
            this.m_Label_PartType.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ShowPartDetailToolTip);
            this.m_Label_PartType.MouseLeave += new System.EventHandler(this.HidePartDetailToolTip);
            // 
            // m_Label_MaterialGrade
            // 
            resources.ApplyResources(this.m_Label_MaterialGrade, "m_Label_MaterialGrade");
            this.m_Label_MaterialGrade.Name = "m_Label_MaterialGrade";
            this.m_Label_MaterialGrade.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ShowPartDetailToolTip);
            this.m_Label_MaterialGrade.MouseLeave += new System.EventHandler(this.HidePartDetailToolTip);
            // 
            // m_panel_btn
            // 
            this.m_panel_btn.Controls.Add(this.m_btnCreate);
            this.m_panel_btn.Controls.Add(this.m_btnInsert);
            this.m_panel_btn.Controls.Add(this.m_btnAdd);
            resources.ApplyResources(this.m_panel_btn, "m_panel_btn");
            this.m_panel_btn.Name = "m_panel_btn";
            // 
            // m_btnCreate
            // 
            resources.ApplyResources(this.m_btnCreate, "m_btnCreate");
            this.m_btnCreate.MinimumSize = new System.Drawing.Size(108, 25);
            this.m_btnCreate.Name = "m_btnCreate";
            this.m_btnCreate.UseVisualStyleBackColor = true;
            this.m_btnCreate.Click += new System.EventHandler(this.m_btnCreate_Click);
            // 
            // m_btnInsert
            // 
            resources.ApplyResources(this.m_btnInsert, "m_btnInsert");
            this.m_btnInsert.MinimumSize = new System.Drawing.Size(108, 25);
            this.m_btnInsert.Name = "m_btnInsert";
            this.m_btnInsert.UseVisualStyleBackColor = true;
            this.m_btnInsert.Click += new System.EventHandler(this.m_btnInsert_Click);
            // 
            // m_btnAdd
            // 
            resources.ApplyResources(this.m_btnAdd, "m_btnAdd");
            this.m_btnAdd.MinimumSize = new System.Drawing.Size(108, 25);
            this.m_btnAdd.Name = "m_btnAdd";
            this.m_btnAdd.UseVisualStyleBackColor = true;
            this.m_btnAdd.Click += new System.EventHandler(this.m_btnAdd_Click);
            // 
            // m_Panel_Bottom_PartsListView
            // 
            resources.ApplyResources(this.m_Panel_Bottom_PartsListView, "m_Panel_Bottom_PartsListView");
            this.m_Panel_Bottom_PartsListView.Name = "m_Panel_Bottom_PartsListView";
            // 
            // m_PartSizesTitleBar
            // 
            this.m_PartSizesTitleBar.CallerFuncDown = null;
            this.m_PartSizesTitleBar.CallerFuncUp = null;
            resources.ApplyResources(this.m_PartSizesTitleBar, "m_PartSizesTitleBar");
            this.m_PartSizesTitleBar.IsUp = true;
            this.m_PartSizesTitleBar.MinimumHeight = 0;
            this.m_PartSizesTitleBar.Name = "m_PartSizesTitleBar";
            // 
            // SpecViewerESW
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_SplitContainer);
            this.Name = "SpecViewerESW";
            this.Load += new System.EventHandler(this.FormLoad);
            this.m_SplitContainer.Panel1.ResumeLayout(false);
            this.m_SplitContainer.Panel2.ResumeLayout(false);
            this.m_SplitContainer.ResumeLayout(false);
            this.m_Panel_Bottom.ResumeLayout(false);
            this.m_tableLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_PreviewPicBox)).EndInit();
            this.m_DetailGroupBox.ResumeLayout(false);
            this.m_DetailGroupBox.PerformLayout();
            this.m_panel_btn.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        
        #endregion

        private System.Windows.Forms.SplitContainer m_SplitContainer;
        private Autodesk.ProcessPower.PnP3dSpecUI.SpecViewerTitleBar m_SpecViewerTitleBar;
        private Autodesk.ProcessPower.PnP3dSpecUI.PartSizesTitleBar m_PartSizesTitleBar;

        private Panel m_Panel_Bottom;
        private Panel m_Panel_Top;

        private System.Windows.Forms.Panel m_Panel_Bottom_PartsListView;
        private PnPThemeButton m_btnAdd;
        private PnPThemeButton m_btnCreate;
        private PnPThemeButton m_btnInsert;
        private GroupBox m_DetailGroupBox;
        private Label m_Label_MaterialGrade;
        private Label m_Label_Rating;
        private Label m_Label_EndCon;
        private Label m_Label_PartType;
        private PictureBox m_PreviewPicBox;
        private TableLayoutPanel m_tableLayoutPanel;
        private Panel m_panel_btn;

    }
}
