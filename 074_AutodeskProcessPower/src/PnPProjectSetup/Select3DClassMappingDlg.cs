/*
 * A modal dialog in which the user picks one 3D class from a tree and, optionally, some of its
 * subtypes, then confirms with OK. The caller sets the class, subtypes and edit flags before
 * showing it. On Load the dialog fills the tree and reselects the preset class by running the
 * AfterSelect handler. That handler shows a preview, lists subtypes and lists properties. The
 * map-all checkbox and the subtype check handlers share one rule for the OK button: it is enabled
 * only when map-all is checked or at least one subtype is checked. After the dialog closes, the
 * caller reads PipingClassName and SubTypes.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Drawing;

using Autodesk.ProcessPower.InteropUtils;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.ProjectManagerUI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
	/// <summary>
	/// Summary description for Select3DClassMappingDlg.
	/// </summary>
    // disabling compiler warnings calling obsolete methods
    #pragma warning disable 0618

	public class Select3DClassMappingDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TreeView m_treeClasses;
		private System.Windows.Forms.Label m_labelInfo;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.ComponentModel.IContainer components = null;

		private string m_strPnIDClassName = "";
		private string m_strPipingClassName = "";
		/// <summary>
		/// Subtype names supplied by the caller; they are used only to pre-check matching items
		/// whenever a class with subtypes is selected.
		/// </summary>
		private StringCollection m_arrSubTypes = null;
		/// <summary>
		/// True when the selected class returned at least one subtype; OK can only be enabled by
		/// subtype checks when this is set.
		/// </summary>
		private bool m_bHasSubtypes = false;
		private bool m_bShowForEdit = false;
		private string m_strEditingPipingClassName = "";
		/// <summary>
		/// Set during Load in edit mode when no subtypes were supplied. AfterSelect reads it to
		/// re-check map-all when the user returns to the class being edited.
		/// </summary>
		private bool m_bMapAllChecked = false;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button Btn_Ok;
		private System.Windows.Forms.Button Btn_Cancel;
		private System.Windows.Forms.Button Btn_Help;
		private System.Windows.Forms.PictureBox m_picboxModelImg;
		private System.Windows.Forms.Label m_labelSelectedClassDisplayName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel m_panelSubType;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.CheckedListBox m_checkedListBoxSubType;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label m_labelNone;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label m_labelAll;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label m_labelNoImage;
		private System.Windows.Forms.TextBox m_textProperties;
        private System.Windows.Forms.CheckBox m_chkBoxMapAll;
        private System.Windows.Forms.Label m_labelSubTypeInfo;

		public Select3DClassMappingDlg()
		{
			InitializeComponent();
			
			ShowProperties("");
            m_labelSubTypeInfo.Text = "";
            m_labelSelectedClassDisplayName.Text = "";
            m_checkedListBoxSubType.CheckOnClick = true;
            m_panelSubType.Visible = false;
            PreviewAvailable = false;
			Btn_Ok.Enabled = false;

		}

		#region Public Properties
		/// <summary>
		/// Each assignment appends the value to the existing label text rather than replacing it,
		/// so setting it twice shows both values.
		/// </summary>
		public string PnIDClassDisplayName
		{
			set
			{
				m_strPnIDClassName = value;
				m_labelInfo.Text += m_strPnIDClassName;
			}
		}

		// the 3d Class's internal name
		public string PipingClassName
		{
			get
			{
				return m_strPipingClassName;
			}
			set
			{
				m_strPipingClassName = value;
			}
		}

		/// <summary>
		/// Name of the class being edited; AfterSelect compares it ordinally with the selected
		/// class to decide whether map-all is restored.
		/// </summary>
		public string EdittingPipingClassName
		{
			set
			{
				m_strEditingPipingClassName = value;
			}
		}
        
		/// <summary>
		/// Builds a new collection of the internal names of the checked items on each read. When
		/// map-all is checked it returns an empty collection, which the Load logic in turn reads as
		/// meaning map-all.
		/// </summary>
		public StringCollection SubTypes
		{
			get
			{
				StringCollection SubTypesToBeReturned = new StringCollection();
				
				if ( !m_chkBoxMapAll.Checked )
				{
					for (int i = 0; i < m_checkedListBoxSubType.CheckedItems.Count; i++)
					{
						NameAndDisplayName nameAndDisplayName = (NameAndDisplayName)m_checkedListBoxSubType.CheckedItems[i];
						SubTypesToBeReturned.Add( nameAndDisplayName.Name);
					}
				}
				
				return SubTypesToBeReturned;
			}
			set
			{
				// Only stores the list; nothing is checked until a class with subtypes is
				// selected.
				m_arrSubTypes = value;
			}
		}

		public bool ShowForEdit
		{
			get
			{
				return m_bShowForEdit;
			}
			set
			{
				m_bShowForEdit = value;
			}
		}
		#endregion

        /// <summary>
        /// Resets all per-class UI for the newly selected node: preview, subtype list with
        /// pre-checks, map-all state and the property summary. Load also calls it directly with a
        /// built event.
        /// </summary>
        private void Tree_Classes_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The node's Name is the class's internal name, and the later lookups use this name.
            m_strPipingClassName = e.Node.Name;
            m_chkBoxMapAll.Visible = true;
            m_chkBoxMapAll.Checked = false;
            m_labelSelectedClassDisplayName.Text = e.Node.Text;
            // An empty result hides the picture box and shows the no-image label instead.
            string smallImage = PnP3dInterop.GetSmall3dPreviewImage(m_strPipingClassName);
            if (!string.IsNullOrEmpty(smallImage))
            {
                PreviewAvailable = true;
                m_picboxModelImg.Image = Image.FromFile(smallImage);
            }
            else
            {
                PreviewAvailable = false;
            }
            m_labelSubTypeInfo.Text = string.Format(LocalResources.IDS_SUBTYPE_INFO, m_labelSelectedClassDisplayName.Text);

            //SUBTYPES
            m_checkedListBoxSubType.Items.Clear();
            StringCollection subTypeNames = new StringCollection();
            StringCollection subTypeDisplayNames = new StringCollection();
            // The two collections are filled in parallel, so the display name at index i belongs
            // to the name at index i.
            PnP3dInteropMapping.Get3dClassSubTypes(m_strPipingClassName, subTypeNames, subTypeDisplayNames);
            if ((subTypeNames != null) && (subTypeNames.Count > 0))
            {
                m_bHasSubtypes = true;
                for (int i = 0; i < subTypeNames.Count; i++)
                {
                    // The list box holds NameAndDisplayName objects, and the SubTypes getter and
                    // the pre-check loop cast items back to that type to read Name.
                    NameAndDisplayName nameAndDisplayName = new NameAndDisplayName();
                    nameAndDisplayName.Name = subTypeNames[i];
                    nameAndDisplayName.DisplayName = subTypeDisplayNames[i];
                    m_checkedListBoxSubType.Items.Add(nameAndDisplayName);
                	  
                }
                m_panelSubType.Visible = true;
                //Check all those that were checked before
                if ((m_arrSubTypes != null) && (m_arrSubTypes.Count > 0))
                {
                		#region Classes > Subtype selection

                		// Every list item whose Name equals a supplied name gets checked, so
                		// duplicates in either list simply check the same item again.
                		foreach (string strSubTypeName in m_arrSubTypes)
                		{
                			//find item in list box has same name:
                			for (int i = 0; i < m_checkedListBoxSubType.Items.Count; i ++)
                			{
                				if (((NameAndDisplayName)m_checkedListBoxSubType.Items[i]).Name == strSubTypeName)
                				{
                					m_checkedListBoxSubType.SetItemChecked(i, true);
                				}
                			}
                		}
                		#endregion

                }
                // Recomputes OK and the All/None links from the counts now checked.
                SetSubtypeCheckAllNoneEnabledStatus();
               
            }
            else 
            {
                // With no subtypes the panel is hidden. OK then stays disabled unless map-all is
                // checked.
                m_bHasSubtypes = false;
                m_panelSubType.Visible = false;
            }

            //Properties
            #region MapAllPropsCheck

            if (m_bShowForEdit && 
                String.Compare(m_strEditingPipingClassName, m_strPipingClassName, StringComparison.Ordinal) == 0 && 
                m_bMapAllChecked)
                m_chkBoxMapAll.Checked = true;
            else
                m_chkBoxMapAll.Checked = false;

            #endregion

            #region Show Properties

            StringCollection propertyNames = new StringCollection();
            StringCollection propertyDisplayNames = new StringCollection();
            PnP3dInterop.Get3dPropertiesForClass(m_strPipingClassName, propertyNames, propertyDisplayNames);

            // Joins the display names with ", " and replaces the last separator with a period:
            // "A","B" becomes "A, B, " and then "A, B.". No properties leaves an empty string.
            string strTemp = string.Empty;
            foreach (string strProperties in propertyDisplayNames)
            {
                strTemp += strProperties + ", ";
            }
            if (strTemp.Length > 2)
            {
                strTemp = strTemp.Substring(0, strTemp.Length - 2) + ".";
            }
            ShowProperties(strTemp);

            #endregion
            
        }

        /// <summary>
        /// Left click only; checks every subtype and then refreshes the OK and link states.
        /// </summary>
        private void m_labelAll_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                for (int i = 0; i < m_checkedListBoxSubType.Items.Count; i++)
                {
                    m_checkedListBoxSubType.SetItemChecked(i, true);
                }
                SetSubtypeCheckAllNoneEnabledStatus();
            }
        }

        /// <summary>
        /// Left click only; unchecks every subtype, which disables OK through the status refresh
        /// unless map-all is checked.
        /// </summary>
        private void m_labelNone_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                for (int i = 0; i < m_checkedListBoxSubType.Items.Count; i++)
                {
                    m_checkedListBoxSubType.SetItemChecked(i, false);
                }
                SetSubtypeCheckAllNoneEnabledStatus();
            }
        }

        /// <summary>
        /// Order matters here. The tree is filled and the preset class is selected first, and the
        /// map-all state is set afterwards. AfterSelect forces map-all off during this call because
        /// m_bMapAllChecked is still false at that point.
        /// </summary>
        private void Select3DClassMappingDlg_Load(object sender, System.EventArgs e)
        {
            //populate the class tree
            TreeNode topNode = null;
            BaseUserControl.PopulateTreeViewForClass(ref m_treeClasses, ref topNode, false);
            m_treeClasses.Sort();

            if (!string.IsNullOrEmpty(m_strPipingClassName))
            {
                // Searches the whole tree by node key; if the preset class is not found, nothing
                // is selected and OK stays disabled.
                TreeNode[] nodes = m_treeClasses.Nodes.Find(m_strPipingClassName, true);
                if (nodes.Length > 0)
                {
                    m_treeClasses.SelectedNode = nodes[0];
                    //call the event defined on tree_classes.
                    TreeViewEventArgs treeEvent = new TreeViewEventArgs(m_treeClasses.SelectedNode);
                    Tree_Classes_AfterSelect(null, treeEvent);
                }
            }

            if (m_bShowForEdit)
            {
                // In edit mode, an empty or null subtype list means the existing mapping covers
                // all subtypes, so map-all starts checked.
                if ((m_arrSubTypes == null) || (m_arrSubTypes.Count == 0))
                {
                    m_chkBoxMapAll.Checked = true;
                    m_bMapAllChecked = true;
                }
                else
                {
                    m_chkBoxMapAll.Checked = false;
                    m_bMapAllChecked = false;
                }
            }
            else
            {
                m_chkBoxMapAll.Checked = false;
                m_bMapAllChecked = false;
            }
        }

        private void Btn_Help_Click(object sender, System.EventArgs e)
        {
            InvokeHelp();
        }

        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("ProjectSetupDialogPlant3DDWGSettingsSelectClassMapping");
        }

        private void Select3DClassMappingDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            InvokeHelp();
        }

        /// <summary>
        /// Draws a one-pixel border just inside the panel edges; the width and height are reduced
        /// by 1 so the right and bottom lines are visible.
        /// </summary>
        private void panel1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Pen p = new Pen(System.Drawing.SystemColors.InactiveCaption);
            e.Graphics.DrawRectangle(p, 0, 0, panel1.Width - 1, panel1.Height - 1);
        }

        /// <summary>
        /// Resizing changes how the text wraps, so the scrollbar need is checked again.
        /// </summary>
        private void m_textProperty_Resize(object sender, System.EventArgs e)
        {
            AutoAddScrollbarOnTextbox(m_textProperties);
        }

        #region MapAllPropsCheck event handler
        /// <summary>
        /// Map-all overrides subtype choice: the subtype panel is disabled and OK is allowed.
        /// Unchecking returns control to the subtype checks.
        /// </summary>
        private void m_chkBoxMapAll_CheckedChanged(object sender, System.EventArgs e)
        {
            if (m_chkBoxMapAll.Checked)
            {
                // Enabled is changed only when the panel is visible. The else branch always
                // re-enables it, even when it is hidden.
                if (m_panelSubType.Visible)
                    m_panelSubType.Enabled = false;
                Btn_Ok.Enabled = true;
            }
            else
            {
                m_panelSubType.Enabled = true;
                Btn_Ok.Enabled = false;
                SetSubtypeCheckAllNoneEnabledStatus();
            }
        }

        /// <summary>
        /// ItemCheck fires before the item's state changes, so CheckedItems.Count still holds the
        /// old count and the new state comes from e.NewValue.
        /// </summary>
        private void m_checkedListBoxSubType_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
        		
        		int checkedItemNum = m_checkedListBoxSubType.CheckedItems.Count;
        		int itemNum = m_checkedListBoxSubType.Items.Count;
        		m_labelAll.Enabled = true;
        		m_labelNone.Enabled = true;
        		
        		if (e.NewValue == CheckState.Checked) //check this item
        		{
        			Btn_Ok.Enabled = true;
        			// With 3 items and 2 already checked, checking the third gives 2 == 3-1, so
        			// All is disabled because everything is about to be checked.
        			if (checkedItemNum == (itemNum-1))
        			{
        				m_labelAll.Enabled = false;
        				m_labelNone.Enabled = true;
        			}
        		}
        		else if (e.NewValue == CheckState.Unchecked)
        		{
        			// An old count of 1 while unchecking means nothing will remain checked, so OK
        			// and None are disabled.
        			if (checkedItemNum == 1)  //to uncheck, and only one is checked
        			{
        				//The only checked one will be uncheck then
        				Btn_Ok.Enabled = false;

        				m_labelNone.Enabled = false;
        				m_labelAll.Enabled = true;
        			}

        		}
        }
        /// <summary>
        /// Computes the OK and link states from the current checked count. With an empty list, 0
        /// equals the item count, so the first branch disables All and leaves None enabled.
        /// </summary>
        private void SetSubtypeCheckAllNoneEnabledStatus()
        {
            int checkedItemNum = m_checkedListBoxSubType.CheckedItems.Count;
            if (m_bHasSubtypes && (checkedItemNum != 0))
                Btn_Ok.Enabled = true;
            else
                Btn_Ok.Enabled = false;

            if (checkedItemNum == m_checkedListBoxSubType.Items.Count)
            {
                m_labelAll.Enabled = false;
                m_labelNone.Enabled = true;

            }
            else if (checkedItemNum == 0)
            {
                m_labelNone.Enabled = false;
                m_labelAll.Enabled = true;
            }
            else
            {
                m_labelAll.Enabled = true;
                m_labelNone.Enabled = true;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Measures the text wrapped to the box's width and shows a vertical scrollbar only when
        /// the measured height exceeds the box height.
        /// </summary>
        private void AutoAddScrollbarOnTextbox(TextBox texbox)
        {
            Graphics objGraphics = this.CreateGraphics();
            SizeF sizeTextBox2 = objGraphics.MeasureString(texbox.Text, texbox.Font, texbox.Width);

            if (sizeTextBox2.Height > texbox.Height)
            {
                texbox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            }
            else
            {
                texbox.ScrollBars = System.Windows.Forms.ScrollBars.None;
            }
        }

        /// <summary>
        /// Every change to the property text goes through here so the scrollbar state stays in step
        /// with the content.
        /// </summary>
        private void ShowProperties(string strProperties)
        {
            m_textProperties.Text = strProperties;
            AutoAddScrollbarOnTextbox(m_textProperties);
        }

        /// <summary>
        /// The preview image and the no-image label are always shown one at a time: setting true
        /// shows only the picture, and false shows only the label.
        /// </summary>
        private bool PreviewAvailable
        {
            set
            {
                m_picboxModelImg.Visible = value;
                m_labelNoImage.Visible = !value;
            }
        }

        #endregion

        #region Miscellaneous methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released, and only on an explicit dispose; the base form
			// releases its controls in either case.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Select3DClassMappingDlg));
            this.m_treeClasses = new System.Windows.Forms.TreeView();
            this.m_labelInfo = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_labelSubTypeInfo = new System.Windows.Forms.Label();
            this.m_chkBoxMapAll = new System.Windows.Forms.CheckBox();
            this.m_textProperties = new System.Windows.Forms.TextBox();
            this.m_labelNoImage = new System.Windows.Forms.Label();
            this.m_panelSubType = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.m_labelNone = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.m_labelAll = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.m_checkedListBoxSubType = new System.Windows.Forms.CheckedListBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.m_picboxModelImg = new System.Windows.Forms.PictureBox();
            this.m_labelSelectedClassDisplayName = new System.Windows.Forms.Label();
            this.Btn_Ok = new System.Windows.Forms.Button();
            this.Btn_Cancel = new System.Windows.Forms.Button();
            this.Btn_Help = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.m_panelSubType.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_picboxModelImg)).BeginInit();
            this.SuspendLayout();
            // 
            // m_treeClasses
            // 
            resources.ApplyResources(this.m_treeClasses, "m_treeClasses");
            this.m_treeClasses.HideSelection = false;
            this.m_treeClasses.Name = "m_treeClasses";
            this.m_treeClasses.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.Tree_Classes_AfterSelect);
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
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.m_labelSubTypeInfo);
            this.panel1.Controls.Add(this.m_chkBoxMapAll);
            this.panel1.Controls.Add(this.m_textProperties);
            this.panel1.Controls.Add(this.m_labelNoImage);
            this.panel1.Controls.Add(this.m_panelSubType);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.m_picboxModelImg);
            this.panel1.Controls.Add(this.m_labelSelectedClassDisplayName);
            this.panel1.Name = "panel1";
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // m_labelSubTypeInfo
            // 
            resources.ApplyResources(this.m_labelSubTypeInfo, "m_labelSubTypeInfo");
            this.m_labelSubTypeInfo.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_labelSubTypeInfo.Name = "m_labelSubTypeInfo";
            // 
            // m_chkBoxMapAll
            // 
            resources.ApplyResources(this.m_chkBoxMapAll, "m_chkBoxMapAll");
            this.m_chkBoxMapAll.Name = "m_chkBoxMapAll";
            this.m_chkBoxMapAll.UseVisualStyleBackColor = true;
            this.m_chkBoxMapAll.CheckedChanged += new System.EventHandler(this.m_chkBoxMapAll_CheckedChanged);
            // 
            // m_textProperties
            // 
            resources.ApplyResources(this.m_textProperties, "m_textProperties");
            this.m_textProperties.BackColor = System.Drawing.SystemColors.Window;
            this.m_textProperties.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_textProperties.Name = "m_textProperties";
            this.m_textProperties.ReadOnly = true;
            this.m_textProperties.TabStop = false;
            this.m_textProperties.Resize += new System.EventHandler(this.m_textProperty_Resize);
            // 
            // m_labelNoImage
            // 
            this.m_labelNoImage.BackColor = System.Drawing.SystemColors.ControlDark;
            this.m_labelNoImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.m_labelNoImage, "m_labelNoImage");
            this.m_labelNoImage.Name = "m_labelNoImage";
            // 
            // m_panelSubType
            // 
            resources.ApplyResources(this.m_panelSubType, "m_panelSubType");
            this.m_panelSubType.Controls.Add(this.panel2);
            this.m_panelSubType.Controls.Add(this.m_checkedListBoxSubType);
            this.m_panelSubType.Controls.Add(this.label8);
            this.m_panelSubType.Name = "m_panelSubType";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.m_labelNone);
            this.panel2.Controls.Add(this.label5);
            this.panel2.Controls.Add(this.m_labelAll);
            this.panel2.Controls.Add(this.label4);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // m_labelNone
            // 
            resources.ApplyResources(this.m_labelNone, "m_labelNone");
            this.m_labelNone.Cursor = System.Windows.Forms.Cursors.Hand;
            this.m_labelNone.ForeColor = System.Drawing.Color.Blue;
            this.m_labelNone.Name = "m_labelNone";
            this.m_labelNone.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_labelNone_MouseClick);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // m_labelAll
            // 
            resources.ApplyResources(this.m_labelAll, "m_labelAll");
            this.m_labelAll.Cursor = System.Windows.Forms.Cursors.Hand;
            this.m_labelAll.ForeColor = System.Drawing.Color.Blue;
            this.m_labelAll.Name = "m_labelAll";
            this.m_labelAll.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_labelAll_MouseClick);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // m_checkedListBoxSubType
            // 
            resources.ApplyResources(this.m_checkedListBoxSubType, "m_checkedListBoxSubType");
            this.m_checkedListBoxSubType.CheckOnClick = true;
            this.m_checkedListBoxSubType.FormattingEnabled = true;
            this.m_checkedListBoxSubType.Name = "m_checkedListBoxSubType";
            this.m_checkedListBoxSubType.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.m_checkedListBoxSubType_ItemCheck);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_picboxModelImg
            // 
            this.m_picboxModelImg.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.m_picboxModelImg, "m_picboxModelImg");
            this.m_picboxModelImg.Name = "m_picboxModelImg";
            this.m_picboxModelImg.TabStop = false;
            // 
            // m_labelSelectedClassDisplayName
            // 
            resources.ApplyResources(this.m_labelSelectedClassDisplayName, "m_labelSelectedClassDisplayName");
            this.m_labelSelectedClassDisplayName.Name = "m_labelSelectedClassDisplayName";
            // 
            // Btn_Ok
            // 
            resources.ApplyResources(this.Btn_Ok, "Btn_Ok");
            this.Btn_Ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Btn_Ok.Name = "Btn_Ok";
            this.Btn_Ok.UseVisualStyleBackColor = true;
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
            // Select3DClassMappingDlg
            // 
            this.AcceptButton = this.Btn_Cancel;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Btn_Cancel;
            this.Controls.Add(this.Btn_Help);
            this.Controls.Add(this.Btn_Cancel);
            this.Controls.Add(this.Btn_Ok);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_labelInfo);
            this.Controls.Add(this.m_treeClasses);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Select3DClassMappingDlg";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.Select3DClassMappingDlg_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Select3DClassMappingDlg_HelpRequested);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.m_panelSubType.ResumeLayout(false);
            this.m_panelSubType.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_picboxModelImg)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        #endregion
        #pragma warning restore 0618
    }
}
