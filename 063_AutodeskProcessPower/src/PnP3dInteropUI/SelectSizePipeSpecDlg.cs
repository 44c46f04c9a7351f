/*
 * Lets a user pick a pipe spec and then one of the sizes offered for that spec, with an option to
 * substitute the size. The caller sets ModelClass, fills the spec list through AddPipeSpecs, and
 * may preset PipeSpec and PipeSize. Selecting a spec queries the 3D sizes for that spec and model
 * class, refills the size list, and reselects an earlier given size if the new list holds it. The
 * Select button is turned on only when a spec and a size are both selected. The substitution
 * checkbox appears once a size is picked and a P&ID size was supplied. After closing, PipeSpec,
 * PipeSize and SubstituteSize give the result.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;

using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.Interop.Plant.Code;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.ProjectData;
using Autodesk.ProcessPower.InteropUtils;


using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PnPIDDataManager;


namespace Autodesk.ProcessPower.PnP3dInteropUI
{
	public class SelectSizePipeSpecDlg : Form
	{ 
        #region PublicProperties
        public SelectSizePipeSpecDlg()
		{

			InitializeComponent();
            // The checkbox stays hidden until a size is picked while PnIDSize is set, and Select
            // stays off until both lists have a selection.
            m_checkBoxSzie.Visible = false;
            Btn_Select.Enabled = false;
		}

        /// <summary>
        /// Moves each placeholder that is present to the end of the list, in placeholder order, so
        /// real specs are listed first. Example: [P1, A, B], where P1 is a placeholder, becomes [A,
        /// B, P1]. The caller's collection is reordered in place.
        /// </summary>
        public void AddPipeSpecs(StringCollection arrStrPipeSpecs)
        {
            m_listBoxSpec.Items.Clear();
            //place substitute
            foreach (string str in PnP3dInteropUiUtils.PlaceHolders)
            {
                if (arrStrPipeSpecs.Contains(str))
                {
                    arrStrPipeSpecs.Remove(str);
                    arrStrPipeSpecs.Add(str);
                }
            }

            foreach (String strSpec in arrStrPipeSpecs)
            {
                m_listBoxSpec.Items.Add(strSpec);
            }
        }

        /// <summary>
        /// Setting a non-empty value selects that spec in the list, which raises the spec handler
        /// and loads its sizes, so AddPipeSpecs should be called first.
        /// </summary>
        public String PipeSpec
        {
            get
            {
                return m_strPipeSpec;
            }
            set
            {
                m_strPipeSpec = value;

                if (!String.IsNullOrEmpty(m_strPipeSpec))
                {
                    m_listBoxSpec.SelectedItem = m_strPipeSpec;
                }
            }
        }

        public String PipeSize
        {
            get
            {
                return m_strPipeSize;
            }

            // A non-empty size is remembered as the known size, so each later spec change
            // reselects it if that spec offers it. It is selected at once only if the current size
            // list already holds it. Setting null or empty keeps the earlier known size.
            set
            {
                m_strPipeSize = value;
                if (!String.IsNullOrEmpty(m_strPipeSize))
                {
                    m_bIsSizeKnown = true;
                    m_strKnownSize = value;
                    if (m_listBoxSize.Items.Contains(m_strPipeSize))
                    {
                        m_listBoxSize.SelectedItem = m_strPipeSize;
                    }
                }
            }
        }

        /// <summary>
        /// Only whether it is empty matters here: it decides whether the size handler shows the
        /// substitution checkbox.
        /// </summary>
        public String PnIDSize
        {
            get
            {
                return m_strPnIDSize;
            }
            set
            {
                m_strPnIDSize = value;
            }
        }

        public String ModelClass
        {
            get
            {
                return m_strModelClass;
            }
            set
            {
                m_strModelClass = value;
            }
        }

        public String DialogInformation
        {
            set
            {
                m_labelInfo.Text = value;
            }
        }

        public String CheckBoxSizeText
        {
            set
            {
                m_checkBoxSzie.Text = value;
            }
        }

        public bool SubstituteSize
        {
            get
            {
                return m_checkBoxSzie.Checked;
            }
        }
        #endregion //PublicProperties


        #region EventHandler
        /// <summary>
        /// Clearing the size list raises the size handler with no selection, and that handler
        /// returns early, so PipeSize keeps its last value until a size is selected again.
        /// </summary>
        private void m_listBoxSpec_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_strPipeSpec = m_listBoxSpec.SelectedItem.ToString();
            StringCollection arrStrPipeSizes;
            arrStrPipeSizes = PnP3dInterop.Get3dSizesForSpec(m_strPipeSpec, m_strModelClass);

            m_listBoxSize.Items.Clear();
            foreach (String strSize in arrStrPipeSizes)
            {
                m_listBoxSize.Items.Add(strSize);
            }

            // Example: known size 6" is listed for the new spec, so it is selected and the size
            // handler records it; if the spec lacks that size, nothing is selected and Select is
            // turned off.
            if (m_bIsSizeKnown == true && m_listBoxSize.Items.Contains(m_strKnownSize) == true)
            {
                m_listBoxSize.SelectedItem = m_strKnownSize;
            }

            if (m_listBoxSize.SelectedItem == null)
            {
                Btn_Select.Enabled = false;
            }
            else
            {
                Btn_Select.Enabled = true;
            }
        }

        /// <summary>
        /// Returns early when the selection is cleared, as happens when the spec handler empties
        /// the list.
        /// </summary>
        private void m_listBoxSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_listBoxSize.SelectedItem == null)
            {
                return;
            }
            m_strPipeSize = m_listBoxSize.SelectedItem.ToString();

            if (!string.IsNullOrEmpty(PnIDSize))
            {
                m_checkBoxSzie.Visible = true;
            }

            if (m_listBoxSpec.SelectedItem == null)
            {
                Btn_Select.Enabled = false;
            }
            else
            {
                Btn_Select.Enabled = true;
            }
        }

        private void Btn_EditSizeMappings_Click(object sender, EventArgs e)
        {
            // Opens the size mapping editor as a modal dialog through the AutoCAD application
            // services.
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(new Autodesk.ProcessPower.PnPCommonUIMgdCs.SizeMappingDlg());
        }
        #endregion // EventHandler

        #region Help

        private void Btn_Help_Click(object sender, EventArgs e)
        {
            this.InvokeHelp();
        }

        /// <summary>
        /// The Help button and F1 both open this help topic.
        /// </summary>
        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("SelectSizeAndPipeSpecDialog");
        }

        private void SelectSizePipeSpecDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            this.InvokeHelp();
        }
        #endregion // Help

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Select and Cancel close the form through their DialogResult values; the two lists and
        /// the mapping button are wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectSizePipeSpecDlg));
            this.WarningIcon = new System.Windows.Forms.PictureBox();
            this.m_labelInfo = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.Btn_Select = new System.Windows.Forms.Button();
            this.Btn_Help = new System.Windows.Forms.Button();
            this.Btn_Cancel = new System.Windows.Forms.Button();
            this.m_listBoxSpec = new System.Windows.Forms.ListBox();
            this.m_listBoxSize = new System.Windows.Forms.ListBox();
            this.m_checkBoxSzie = new System.Windows.Forms.CheckBox();
            this.Btn_EditSizeMappings = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.WarningIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // WarningIcon
            // 
            this.WarningIcon.Image = global::Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.Warning;
            resources.ApplyResources(this.WarningIcon, "WarningIcon");
            this.WarningIcon.Name = "WarningIcon";
            this.WarningIcon.TabStop = false;
            // 
            // m_labelInfo
            // 
            resources.ApplyResources(this.m_labelInfo, "m_labelInfo");
            this.m_labelInfo.Name = "m_labelInfo";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // Btn_Select
            // 
            this.Btn_Select.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.Btn_Select, "Btn_Select");
            this.Btn_Select.Name = "Btn_Select";
            this.Btn_Select.UseVisualStyleBackColor = true;
            // 
            // Btn_Help
            // 
            resources.ApplyResources(this.Btn_Help, "Btn_Help");
            this.Btn_Help.Name = "Btn_Help";
            this.Btn_Help.UseVisualStyleBackColor = true;
            this.Btn_Help.Click += new System.EventHandler(this.Btn_Help_Click);
            // 
            // Btn_Cancel
            // 
            this.Btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.Btn_Cancel, "Btn_Cancel");
            this.Btn_Cancel.Name = "Btn_Cancel";
            this.Btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // m_listBoxSpec
            // 
            this.m_listBoxSpec.FormattingEnabled = true;
            resources.ApplyResources(this.m_listBoxSpec, "m_listBoxSpec");
            this.m_listBoxSpec.Name = "m_listBoxSpec";
            this.m_listBoxSpec.SelectedIndexChanged += new System.EventHandler(this.m_listBoxSpec_SelectedIndexChanged);
            // 
            // m_listBoxSize
            // 
            this.m_listBoxSize.FormattingEnabled = true;
            resources.ApplyResources(this.m_listBoxSize, "m_listBoxSize");
            this.m_listBoxSize.Name = "m_listBoxSize";
            this.m_listBoxSize.SelectedIndexChanged += new System.EventHandler(this.m_listBoxSize_SelectedIndexChanged);
            // 
            // m_checkBoxSzie
            // 
            resources.ApplyResources(this.m_checkBoxSzie, "m_checkBoxSzie");
            this.m_checkBoxSzie.Name = "m_checkBoxSzie";
            this.m_checkBoxSzie.UseVisualStyleBackColor = true;
            // 
            // Btn_EditSizeMappings
            // 
            resources.ApplyResources(this.Btn_EditSizeMappings, "Btn_EditSizeMappings");
            this.Btn_EditSizeMappings.Name = "Btn_EditSizeMappings";
            this.Btn_EditSizeMappings.UseVisualStyleBackColor = true;
            this.Btn_EditSizeMappings.Click += new System.EventHandler(this.Btn_EditSizeMappings_Click);
            // 
            // SelectSizePipeSpecDlg
            // 
            this.AcceptButton = this.Btn_Cancel;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Btn_Cancel;
            this.Controls.Add(this.Btn_EditSizeMappings);
            this.Controls.Add(this.m_checkBoxSzie);
            this.Controls.Add(this.m_listBoxSize);
            this.Controls.Add(this.m_listBoxSpec);
            this.Controls.Add(this.Btn_Cancel);
            this.Controls.Add(this.Btn_Help);
            this.Controls.Add(this.Btn_Select);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_labelInfo);
            this.Controls.Add(this.WarningIcon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectSizePipeSpecDlg";
            this.ShowInTaskbar = false;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SelectSizePipeSpecDlg_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.WarningIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        // Private data
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox WarningIcon;
        private System.Windows.Forms.Label m_labelInfo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button Btn_Select;
        private System.Windows.Forms.Button Btn_Help;
        private System.Windows.Forms.Button Btn_Cancel;
        private System.Windows.Forms.ListBox m_listBoxSpec;
        private System.Windows.Forms.ListBox m_listBoxSize;
        /// <summary>
        /// Shown by the size handler; its Checked state is returned as SubstituteSize.
        /// </summary>
        private System.Windows.Forms.CheckBox m_checkBoxSzie;
        private System.Windows.Forms.Button Btn_EditSizeMappings;

        /// <summary>
        /// The last spec and size chosen, updated by the list handlers and the setters; these are
        /// what the caller reads back.
        /// </summary>
        private String m_strPipeSpec;
        private String m_strPipeSize;
        private String m_strPnIDSize;
        private String m_strModelClass;

        /// <summary>
        /// Set once a non-empty PipeSize is given; from then on the spec handler tries to reselect
        /// m_strKnownSize after each refill.
        /// </summary>
        private bool m_bIsSizeKnown = false;
        private String m_strKnownSize;


	}
}
