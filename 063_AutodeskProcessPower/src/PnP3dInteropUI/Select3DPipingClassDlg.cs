/*
 * Presents a modal choice among piping classes, each optionally split by its mapped subtypes, and
 * reports the class and subtype the user picked. A caller sets PnIDClassName first and then passes
 * class names to AddPipingClassNames. For each name, that method asks the interop mapping for the
 * 3D subtypes mapped from the P&ID class and adds one combo entry per subtype, or one entry with
 * an empty subtype when none are mapped. Each entry is a ClassNameImageComboBoxItem, which loads
 * its preview image when its class name is set and builds its label from display names. After the
 * dialog closes, PipingClassName and SubType read back the selected entry.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.Interop.Plant.Code;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.ProjectData;
using Autodesk.ProcessPower.InteropUtils;
using Autodesk.ProcessPower.PnPIDDataManager;

namespace Autodesk.ProcessPower.PnP3dInteropUI
{
    public class Select3DPipingClassDlg : Form
    {
        #region Public Properties
        public Select3DPipingClassDlg()
        {
            // The designer sets the combo's ImageSize to 0x0, so the 32x32 size must be assigned
            // after InitializeComponent or it would be overwritten.
            this.InitializeComponent();
            //pipingclass and subtype has image, so set the imagesize as size of preview images
            m_cmbClassNames.ImageSize = new Size(32, 32);
        }


        /// <summary>
        /// Rebuilds the list from scratch. m_strPnIDClassName must already be set, because it is
        /// passed to the mapping lookup for every name. Example: class A with subtypes S1 and S2,
        /// plus class B with none, gives three entries: A/S1, A/S2 and B with an empty subtype.
        /// </summary>
        public void AddPipingClassNames(StringCollection arrPipingClassNames)
        {
            m_cmbClassNames.Items.Clear();
            foreach (String name in arrPipingClassNames)
            {
                StringCollection collection = PnP3dInteropMapping.GetInteropMapping().GetMapped3dSubTypes(m_strPnIDClassName, name);
                if (collection != null && collection.Count > 0)
                {
                    foreach (String subType in collection)
                    {
                        this.AddItemToComboBox(name, subType);
                    }
                }
                else
                {
                    this.AddItemToComboBox(name, String.Empty);
                }
            }

            // Selects the first entry so the getters below, which read SelectedItem without a null
            // check, find an entry; an empty input list leaves nothing selected.
            if (m_cmbClassNames.Items.Count > 0)
            {
                m_cmbClassNames.SelectedIndex = 0;
            }
        }


        public String PipingClassName
        {
            get
            {
                // Returns the internal name, not the display name, of the selected entry.
                ClassNameImageComboBoxItem selItem = (ClassNameImageComboBoxItem)m_cmbClassNames.SelectedItem;
                return selItem.PipingClassName;
            }
        }

        /// <summary>
        /// Write-only, and read only by AddPipingClassNames, so it has to be set before that call.
        /// </summary>
        public String PnIDClassName
        {
            set
            {
                m_strPnIDClassName = value;
            }
        }


        public String SubType
        {
            get
            {
                ClassNameImageComboBoxItem selItem = (ClassNameImageComboBoxItem)m_cmbClassNames.SelectedItem;
                // Empty when the chosen entry stands for a class that has no mapped subtype.
                return selItem.SubTypeName;
            }
        }



        public String DialogInformation
        {
            set
            {
                m_labelInfo.Text = value;
            }
        }
        #endregion //Public Properties


        #region Help

        private void Btn_Help_Click(object sender, EventArgs e)
        {
            this.InvokeHelp();
        }

        /// <summary>
        /// The Help button and the F1 HelpRequested event both route here, so they open the same
        /// help topic.
        /// </summary>
        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("Select3DPipingClassDialog");
        }

        private void Select3DPipingClassDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            this.InvokeHelp();
        }
        #endregion // Help

        /// <summary>
        /// Builds one entry. Setting PipingClassName also loads the class's preview image. A null
        /// or empty subtype is stored as empty for both name and display name, so ToString shows
        /// only the class display name.
        /// </summary>
        private void AddItemToComboBox(String strPipingClassName, String strSubTypeName)
        {
            ClassNameImageComboBoxItem newItem = new ClassNameImageComboBoxItem();
            newItem.PipingClassName = strPipingClassName;
            newItem.PipingClassDisplayName = PnIDObjectMappingUtils.GetDisplayNameOfPipingClass(strPipingClassName);
            if (String.IsNullOrEmpty(strSubTypeName))
            {
                newItem.SubTypeName = String.Empty;
                newItem.SubTypeDisplayName = String.Empty;
            }
            else
            {
                newItem.SubTypeName = strSubTypeName;
                newItem.SubTypeDisplayName = PnIDObjectMappingUtils.GetDisplayNameOfSubType(strPipingClassName, strSubTypeName);
            }

            this.m_cmbClassNames.Items.Add(newItem);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Select carries DialogResult.OK and is the AcceptButton, and Cancel carries
        /// DialogResult.Cancel. The combo is an owner-drawn drop-down list with variable item
        /// heights, so users can pick only listed entries.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Select3DPipingClassDlg));
            this.m_labelInfo = new System.Windows.Forms.Label();
            this.Btn_Select = new System.Windows.Forms.Button();
            this.Btn_Cancel = new System.Windows.Forms.Button();
            this.Btn_Help = new System.Windows.Forms.Button();
            this.m_cmbClassNames = new Autodesk.ProcessPower.PnP3dInteropUI.ImageComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_labelInfo
            // 
            resources.ApplyResources(this.m_labelInfo, "m_labelInfo");
            this.m_labelInfo.Name = "m_labelInfo";
            // 
            // Btn_Select
            // 
            resources.ApplyResources(this.Btn_Select, "Btn_Select");
            this.Btn_Select.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Btn_Select.Name = "Btn_Select";
            this.Btn_Select.UseVisualStyleBackColor = true;
            // 
            // Btn_Cancel
            // 
            resources.ApplyResources(this.Btn_Cancel, "Btn_Cancel");
            this.Btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Btn_Cancel.Name = "Btn_Cancel";
            this.Btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // Btn_Help
            // 
            resources.ApplyResources(this.Btn_Help, "Btn_Help");
            this.Btn_Help.Name = "Btn_Help";
            this.Btn_Help.UseVisualStyleBackColor = true;
            this.Btn_Help.Click += new System.EventHandler(this.Btn_Help_Click);
            // 
            // m_cmbClassNames
            // 
            resources.ApplyResources(this.m_cmbClassNames, "m_cmbClassNames");
            this.m_cmbClassNames.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.m_cmbClassNames.DropDownHeight = 300;
            this.m_cmbClassNames.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmbClassNames.ImageSize = new System.Drawing.Size(0, 0);
            this.m_cmbClassNames.Name = "m_cmbClassNames";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // Select3DPipingClassDlg
            // 
            this.AcceptButton = this.Btn_Select;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Btn_Cancel;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Btn_Help);
            this.Controls.Add(this.Btn_Cancel);
            this.Controls.Add(this.Btn_Select);
            this.Controls.Add(this.m_cmbClassNames);
            this.Controls.Add(this.m_labelInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Select3DPipingClassDlg";
            this.ShowInTaskbar = false;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Select3DPipingClassDlg_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label m_labelInfo;

        //Store the class name of the P&IDModelData
        private String m_strPnIDClassName;
        /// <summary>
        /// Disposed in Dispose. Nothing here assigns it, so it stays null, which Dispose checks
        /// for.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button Btn_Select;
        private System.Windows.Forms.Button Btn_Cancel;
        private System.Windows.Forms.Button Btn_Help;
        private Autodesk.ProcessPower.PnP3dInteropUI.ImageComboBox m_cmbClassNames;
        private System.Windows.Forms.Label label1;
    }


    /// <summary>
    /// Combo entry that pairs a piping class with an optional subtype, each held as a name plus a
    /// display name.
    /// </summary>
    public class ClassNameImageComboBoxItem : ImageComboBoxItem
    {
        /// <summary>
        /// Builds the label as "Class" or "Class (Subtype)" from the display names and copies it
        /// into Text, so the base item's text matches each time the label is requested. Example:
        /// display names CS150 and Flanged give "CS150 (Flanged)".
        /// </summary>
        public override string ToString()
        {
            String strText;
            if (String.IsNullOrEmpty(m_subtype.DisplayName))
            {
                strText = m_pipingclass.DisplayName;
            }
            else
            {
                strText = m_pipingclass.DisplayName + " (" + m_subtype.DisplayName + ")";
            }

            this.Text = strText;
            return strText;
        }

        public string PipingClassName
        {
            get
            {
                return this.m_pipingclass.Name;
            }

            // Also looks up a local thumbnail path for the new class name and loads it as
            // PreviewImage; when no path comes back, the previous image is kept.
            set
            {
                this.m_pipingclass.Name = value;

                String strLocalPath = PnP3dInterop.GetThumbnail3dPreviewImage(this.m_pipingclass.Name);
                if (!String.IsNullOrEmpty(strLocalPath))
                    PreviewImage = Bitmap.FromFile(strLocalPath);
            }
        }

        public string PipingClassDisplayName
        {
            get
            {
                return this.m_pipingclass.DisplayName;
            }
            set
            {
                this.m_pipingclass.DisplayName = value;
            }
        }

        public string SubTypeName
        {
            get
            {
                return this.m_subtype.Name;
            }
            set
            {
                this.m_subtype.Name = value;
            }
        }



        public string SubTypeDisplayName
        {
            get
            {
                return this.m_subtype.DisplayName;
            }
            set
            {
                this.m_subtype.DisplayName = value;
            }
        }

        /// <summary>
        /// Both holders start as new instances, so the accessors never read through a null holder.
        /// </summary>
        private Autodesk.ProcessPower.InteropUtils.NameAndDisplayName m_pipingclass = new NameAndDisplayName();
        private Autodesk.ProcessPower.InteropUtils.NameAndDisplayName m_subtype = new NameAndDisplayName();
    }
}
