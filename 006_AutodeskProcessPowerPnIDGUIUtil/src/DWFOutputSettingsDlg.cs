/*
 * Edits DWF output settings in a two-tab dialog: one tab for object properties and one for sheet
 * properties. It works on either the project default settings file or the per-user file, chosen by
 * bDefaultSettings. The settings tree is read through readFromXML and cached in m_xmlRootNode. OK
 * or Save Default writes that cached tree through DWFXMLUtils.writeToXML, and nothing is written
 * if no tab ever loaded it. Restore to Default drops the cache and re-initializes both tabs.
 */
namespace Autodesk.ProcessPower.PnIDGUIUtil
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using Autodesk.ProcessPower.PlantInstance;
  using Autodesk.ProcessPower.ProjectManager;

    /// <summary>
    /// Summary description for DWFOutputSettingsDlg.
    /// </summary>
  public partial class DWFOutputSettingsDlg : Form
  {
    private bool m_bDefaultSettings;
    private string m_sProjectPart;
    private XMLRootNode m_xmlRootNode;

    #region Windows Forms Designer generated code

    public DWFOutputSettingsDlg(bool bDefaultSettings, string sProjectPart)
    {
            m_sProjectPart = "PnId";
      m_bDefaultSettings = bDefaultSettings;
            m_sProjectPart = sProjectPart;

      InitializeComponent();

      //set the controls visibility depending on the default settings or not
      saveDefaultBtn.Visible = bDefaultSettings;
      // Default mode shows only Save Default. Per-user mode shows OK and Restore to Default
      // instead.
      okBtn.Visible = (!bDefaultSettings);
      restoreToDefaultButton.Visible = (!bDefaultSettings);

      //Set the accept button
      this.AcceptButton = (IButtonControl)(bDefaultSettings ? saveDefaultBtn : okBtn);

      if (bDefaultSettings)
      {
        // In default mode the title is taken from the form's Tag text instead of the resource
        // title.
        this.Text = this.Tag.ToString();
      }
      else
      {
                // The comparison ignores case, so "piping" and "PIPING" also get the 3D title. Any
                // other part keeps the title set by the resources.
                if (string.Compare(sProjectPart, "Piping", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    this.Text = LocalResources.IDS_DLG_TITLE_3D;
                }
      }
    }

        /// <summary>
        /// This method set the invoke from the tab main page
        /// </summary>
        public void SetAsProjectLevelInvoke()
        {
            ///set the control
            objPropSettingsCtrl.ProjectLevelSettings = true;
        }

    /// <summary>
    /// Finalizing this instance of the DWFOutputSettingsDlg class
    /// </summary>  
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    private System.ComponentModel.IContainer components;

    #endregion
    #region Windows Obejct Properties

        //form load
        private void DWFOutputSettingsDlg_Load(object sender, System.EventArgs e)
    {
      //Set the ok and save Default Button disabled
      bool projectXmlPresent = false;
            // A missing project part, or one with an empty project XML path, leaves OK and Save
            // Default disabled. The tabs are still initialized with that flag.
            Project prjDwfSettingsDwfProject = PlantApplication.ProjectPart(m_sProjectPart);
            if (prjDwfSettingsDwfProject != null)
            {
                projectXmlPresent = (false == string.IsNullOrEmpty(prjDwfSettingsDwfProject.ProjectXmlFile));
            }

      saveDefaultBtn.Enabled = projectXmlPresent;
      okBtn.Enabled = projectXmlPresent;

            objPropSettingsCtrl.InitialControl(this, projectXmlPresent, m_sProjectPart);
      sheetPropSettingsCtrl.InitialControl(this, projectXmlPresent);
      this.ActiveControl = objPropSettingsCtrl;
      return;
    }

        //it is ok
        private void okBtn_Click(object sender, System.EventArgs e)
    {
      // The result is OK even when m_xmlRootNode is null and nothing is saved.
      this.DialogResult = DialogResult.OK;

      //update the property setintgs to XML on close
            if (m_xmlRootNode != null)
                DWFXMLUtils.writeToXML(m_xmlRootNode, m_bDefaultSettings, m_sProjectPart);
      this.Close();
    }

        //it is cancel
        private void cancelBtn_Click(object sender, System.EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
        this.Close();

    }

    /// <summary>
    /// use to read from the XML into XMLNode struture
    /// </summary>
    public void readFromXML(out XMLRootNode xmlRootNode)
    {
      try
      {
        //Load from XML firstly
        if (m_xmlRootNode == null)
        {
          // The tree is loaded once and cached, so the tabs share the same edits and OK or Save
          // writes them all. If loading throws, the cache is cleared so later calls retry.
          m_xmlRootNode = new XMLRootNode();
                    // loadXml takes the tree by ref and may replace the new instance with the one
                    // it deserialized or built from defaults.
                    DWFXMLUtils.loadXml(ref m_xmlRootNode, m_bDefaultSettings, m_sProjectPart);
        }
        xmlRootNode = m_xmlRootNode;
      }
      catch
      {
        // Callers receive null on failure and must handle a missing tree.
        m_xmlRootNode = null;
        xmlRootNode = null;
      }
      return;
    }

        private void propTabControl_Selected(object sender, System.Windows.Forms.TabControlEventArgs e)
        {
            // Index 0 is the object tab because it is added to the tab control first.
            if (e.TabPageIndex == 0)
            {
                ActiveControl = objPropSettingsCtrl;
            }
            else
            {
                ActiveControl = sheetPropSettingsCtrl;
            }
        }

        private void saveDefaultBtn_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;

            //update the property setintgs to XML on close
            if (m_xmlRootNode != null)
                DWFXMLUtils.writeToXML(m_xmlRootNode, m_bDefaultSettings, m_sProjectPart);
            this.Close();
        }

        private void helpBtn_Click(object sender, System.EventArgs e)
        {
            TabPage activeTabPage = propTabControl.SelectedTab;
            // With no tab selected, the object-properties help topic is used.
            if (activeTabPage == objPropPage || activeTabPage == null)
            {
                // Only "PnId" (any case) gets the P&ID topics. Every other part gets the piping
                // topics.
                if (string.Compare(m_sProjectPart, "PnId", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    HelpHookup.InvokeHelp("PIDDWFOutputSettingsDialog");
                }
                else
                {
                    HelpHookup.InvokeHelp("PIPDwfoutputsettingsdialog");
                }
            }
            else
            {
                if (string.Compare(m_sProjectPart, "PnId", StringComparison.OrdinalIgnoreCase) == 0)
                    HelpHookup.InvokeHelp("PIDDWFOutputSettingsDialogSheetProperties");
                else 
                    HelpHookup.InvokeHelp("PIPDWFOutputSettingsDialogSheetProperties");
            }
        }

        private void DWFOutputSettingsDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // F1 reuses the Help button logic, so the topic follows the selected tab.
            helpBtn_Click(sender, hlpevent);
        }

        private void restoreToDefaultButton_Click(object sender, System.EventArgs e)
        {
            //Clear the Data in the memory
            m_xmlRootNode = null;

            //Retain the orginal Type
            bool originalType = m_bDefaultSettings;
            // loadXml reads the default file when this flag is true. Setting it here makes any
            // readFromXML call during re-initialization load project defaults instead of the user
            // file. Restoring the flag afterwards means OK still writes the restored values to the
            // user file.
            m_bDefaultSettings = true;

            //Re-Initial the Dialog
            objPropSettingsCtrl.InitialControl(this, true, m_sProjectPart);
            // true is passed as the "XML present" flag whatever the Load check found.
            sheetPropSettingsCtrl.InitialControl(this, true);

            //Set it back
            m_bDefaultSettings = originalType;

        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DWFOutputSettingsDlg));
            this.propTabControl = new System.Windows.Forms.TabControl();
            this.objPropPage = new System.Windows.Forms.TabPage();
            this.objPropSettingsCtrl = new DWFObjSettingsControl();
            this.sheetPropPage = new System.Windows.Forms.TabPage();
            this.sheetPropSettingsCtrl = new DWFSheetSettingsControl();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.helpBtn = new System.Windows.Forms.Button();
            this.saveDefaultBtn = new System.Windows.Forms.Button();
            this.restoreToDefaultButton = new System.Windows.Forms.Button();
            this.propTabControl.SuspendLayout();
            this.objPropPage.SuspendLayout();
            this.sheetPropPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // propTabControl
            // 
            resources.ApplyResources(this.propTabControl, "propTabControl");
            this.propTabControl.Controls.Add(this.objPropPage);
            this.propTabControl.Controls.Add(this.sheetPropPage);
            this.propTabControl.Name = "propTabControl";
            this.propTabControl.SelectedIndex = 0;
            this.propTabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.propTabControl_Selected);
            // 
            // objPropPage
            // 
            this.objPropPage.Controls.Add(this.objPropSettingsCtrl);
            resources.ApplyResources(this.objPropPage, "objPropPage");
            this.objPropPage.Name = "objPropPage";
            this.objPropPage.UseVisualStyleBackColor = true;
            // 
            // objPropSettingsCtrl
            // 
            resources.ApplyResources(this.objPropSettingsCtrl, "objPropSettingsCtrl");
            this.objPropSettingsCtrl.Name = "objPropSettingsCtrl";
            // 
            // sheetPropPage
            // 
            this.sheetPropPage.Controls.Add(this.sheetPropSettingsCtrl);
            resources.ApplyResources(this.sheetPropPage, "sheetPropPage");
            this.sheetPropPage.Name = "sheetPropPage";
            this.sheetPropPage.UseVisualStyleBackColor = true;
            // 
            // sheetPropSettingsCtrl
            // 
            resources.ApplyResources(this.sheetPropSettingsCtrl, "sheetPropSettingsCtrl");
            this.sheetPropSettingsCtrl.Name = "sheetPropSettingsCtrl";
            // 
            // okBtn
            // 
            resources.ApplyResources(this.okBtn, "okBtn");
            this.okBtn.Name = "okBtn";
            this.okBtn.UseVisualStyleBackColor = true;
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // cancelBtn
            // 
            resources.ApplyResources(this.cancelBtn, "cancelBtn");
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // helpBtn
            // 
            resources.ApplyResources(this.helpBtn, "helpBtn");
            this.helpBtn.Name = "helpBtn";
            this.helpBtn.UseVisualStyleBackColor = true;
            this.helpBtn.Click += new System.EventHandler(this.helpBtn_Click);
            // 
            // saveDefaultBtn
            // 
            resources.ApplyResources(this.saveDefaultBtn, "saveDefaultBtn");
            this.saveDefaultBtn.Name = "saveDefaultBtn";
            this.saveDefaultBtn.UseVisualStyleBackColor = true;
            this.saveDefaultBtn.Click += new System.EventHandler(this.saveDefaultBtn_Click);
            // 
            // restoreToDefaultButton
            // 
            resources.ApplyResources(this.restoreToDefaultButton, "restoreToDefaultButton");
            this.restoreToDefaultButton.Name = "restoreToDefaultButton";
            this.restoreToDefaultButton.UseVisualStyleBackColor = true;
            this.restoreToDefaultButton.Click += new System.EventHandler(this.restoreToDefaultButton_Click);
            // 
            // DWFOutputSettingsDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBtn;
            this.Controls.Add(this.restoreToDefaultButton);
            this.Controls.Add(this.saveDefaultBtn);
            this.Controls.Add(this.helpBtn);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.propTabControl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DWFOutputSettingsDlg";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.DWFOutputSettingsDlg_Load);
            this.propTabControl.ResumeLayout(false);
            this.objPropPage.ResumeLayout(false);
            this.sheetPropPage.ResumeLayout(false);
            this.ResumeLayout(false);
            this.HelpRequested += new HelpEventHandler(DWFOutputSettingsDlg_HelpRequested);
        }
        #endregion
  }
}
