/*
 * Shows a modal warning: a label and a warning icon come from resources. OK closes the form with
 * DialogResult.OK. Help opens a fixed topic about the default P&ID DWF output settings in project
 * setup.
 */
namespace Autodesk.ProcessPower.PnIDGUIUtil
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;

    /// <summary>
    /// Summary description for DWFProjectErrorDlg.
    /// </summary>
  public class DWFProjectErrorDlg : Form
  {
    #region Windows Forms Designer generated code

    public DWFProjectErrorDlg()
    {
      InitializeComponent();
    }    
 
    /// <summary>
    /// Finalizing this instance of the DWFProjectErrorDlg class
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
    private System.Windows.Forms.Label m_labelErrorMessage;
    private System.Windows.Forms.PictureBox m_pictureBoxExclamation;
    private System.Windows.Forms.Button m_buttonOK;
    private System.Windows.Forms.Button m_buttonHelp;

    #endregion

    //it is ok
    private void m_buttonOK_Click(object sender, System.EventArgs e)
    {
        // DialogResult is set before Close so that a ShowDialog caller receives OK.
        this.DialogResult = DialogResult.OK;
      Close();
    }

    //it is help button clik event
    private void m_buttonHelp_Click(object sender, System.EventArgs e)
    {
          HelpHookup.InvokeHelp("ProjectSetupProjectSettingsOtherSettingsDefaultPIDDWFOutputSettings");
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DWFProjectErrorDlg));
            this.m_labelErrorMessage = new System.Windows.Forms.Label();
            this.m_pictureBoxExclamation = new System.Windows.Forms.PictureBox();
            this.m_buttonOK = new System.Windows.Forms.Button();
            this.m_buttonHelp = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxExclamation)).BeginInit();
            this.SuspendLayout();
            // 
            // m_labelErrorMessage
            // 
            resources.ApplyResources(this.m_labelErrorMessage, "m_labelErrorMessage");
            this.m_labelErrorMessage.Name = "m_labelErrorMessage";
            // 
            // m_pictureBoxExclamation
            // 
            this.m_pictureBoxExclamation.ErrorImage = null;
            this.m_pictureBoxExclamation.Image = Properties.Resources.Warning_Icon;
            this.m_pictureBoxExclamation.InitialImage = null;
            resources.ApplyResources(this.m_pictureBoxExclamation, "m_pictureBoxExclamation");
            this.m_pictureBoxExclamation.Name = "m_pictureBoxExclamation";
            this.m_pictureBoxExclamation.TabStop = false;
            // 
            // m_buttonOK
            // 
            resources.ApplyResources(this.m_buttonOK, "m_buttonOK");
            this.m_buttonOK.Name = "m_buttonOK";
            this.m_buttonOK.UseVisualStyleBackColor = true;
            this.m_buttonOK.Click += new System.EventHandler(this.m_buttonOK_Click);
            // 
            // m_buttonHelp
            // 
            resources.ApplyResources(this.m_buttonHelp, "m_buttonHelp");
            this.m_buttonHelp.Name = "m_buttonHelp";
            this.m_buttonHelp.UseVisualStyleBackColor = true;
            this.m_buttonHelp.Click += new System.EventHandler(this.m_buttonHelp_Click);
            // 
            // DWFProjectErrorDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_buttonHelp);
            this.Controls.Add(this.m_buttonOK);
            this.Controls.Add(this.m_pictureBoxExclamation);
            this.Controls.Add(this.m_labelErrorMessage);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DWFProjectErrorDlg";
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxExclamation)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

    }
  }
}
