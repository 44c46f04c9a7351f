/*
 * Settings page that shows each file name format as a FileNameFormatPropertyItem stacked in
 * m_panel_properties, and saves the edited set through a FileNameFormatDefinition. Initialize
 * loads the stored formats once. The add button and the panel's ControlRemoved handler keep the
 * header titles, the "no format" label and the dirty flag in step as items come and go.
 * SaveSettings reads the items back in panel order, stamps newly added ones with their added
 * order, and hands the list to SaveFileNameFormat, which reorders it by AddedIndex before writing.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPCommonUI;
using Autodesk.ProcessPower.PnPUtilities;
using Autodesk.Windows;
using Autodesk.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class FileNameFormatDefinitionUserCtrl : UserControl
    {
        private EditProjectSettingsDlg m_form;

        // Used to store the new FileNameFormat options being added;
        private FileNameFormatDefinition m_format;

        private bool m_bInitialized;
        private bool m_bDirty;
        
        /// <summary>
        /// Counter for items added in this session; each new item stores its current value in Tag,
        /// which SaveSettings later copies to AddedIndex.
        /// </summary>
        private int nAddedIndex = 0;
        public bool IsCancelFileNameValidation = false;

        public FileNameFormatDefinitionUserCtrl()
        {
            InitializeComponent();

            // dpi scaling
            Autodesk.Windows.Forms.ContainerExtensions.EnableDefaultAutoScale(this, AutoScaleMode.Dpi);
        }

        public void Initialize(TreeNode node)
        {
            // Runs only once per control; later calls keep the current items and any unsaved
            // edits.
            if (m_bInitialized) 
            {
                return;
            }

            m_form = (EditProjectSettingsDlg)this.ParentForm;

            // new instance of FileNameFormatDefinition object
            m_format = new FileNameFormatDefinition();

            m_format.Initialize();

            m_panel_properties.SuspendLayout();

            // The handler is detached while clearing, so removing old items doesn't mark the page
            // dirty or move header titles.
            m_panel_properties.ControlRemoved -= m_panel_properties_ControlRemoved;

            m_panel_properties.Controls.Clear();

            m_panel_properties.ControlRemoved += m_panel_properties_ControlRemoved;

            for (int i = 0; i < m_format.FileNameFormat.Count; ++i)
            {
                FileNameFormatPropertyItem fnfi_temp = new FileNameFormatPropertyItem(m_format.FileNameFormat[i], this);
                fnfi_temp.FileNameFormatControl = this;
                fnfi_temp.Dock = DockStyle.Top;

                m_panel_properties.Controls.Add(fnfi_temp);
                // Each item is pushed to child index 0. Docking lays out Top controls from the
                // highest index down, so the earliest item stays at the top, and only the first
                // one added (Count == 1) shows the header titles.
                m_panel_properties.Controls.SetChildIndex(fnfi_temp, 0);  
                
                if (m_panel_properties.Controls.Count == 1)
                {
                    m_lb_no_format.Visible = false;

                    fnfi_temp.HeaderTitlesVisible = true;
                }
                else
                {
                    fnfi_temp.HeaderTitlesVisible = false;
                }

            }

            m_panel_properties.ResumeLayout();

            m_bInitialized = true;

            IsDirty = false;
        }
        
        internal bool IsDirty
        {
            get {return m_bDirty;}
            set 
            {
                m_bDirty = value;
            }
        }

        public bool SaveSettings()
        {
            if (m_format == null)
            {
                return false;
            }

            // With no edits, nothing is written and the call counts as success.
            if (!IsDirty)
            {
                return true;
            }

            m_format.ClearAll();

            // initialize a hashtable. which could help me save format with sequence saved in File Name Format definition panel.
            Hashtable dicSortedList = new Hashtable();

            // Maps each item's child index to the item, so the loop below can walk from the
            // highest index (the top of the panel) down to 0.
            foreach (FileNameFormatPropertyItem item in m_panel_properties.Controls)
            {
                int pos = m_panel_properties.Controls.GetChildIndex(item);

                dicSortedList.Add(pos, item);
            }

            for (int i = m_panel_properties.Controls.Count - 1; i >= 0; i--)
            {
                if (dicSortedList.ContainsKey(i))
                {
                    FileNameFormatPropertyItem temp_item = dicSortedList[i] as FileNameFormatPropertyItem;

                    FileNameFormat temp_format = temp_item.Property;

                    if (temp_format != null)
                    {
                        // This local shadows the nAddedIndex field. Items loaded by Initialize
                        // have no Tag, so they keep the AddedIndex they were read with.
                        int nAddedIndex = -1;
                        if (temp_item.Tag != null)
                        {
                            nAddedIndex = System.Convert.ToInt16(temp_item.Tag);
                        }

                        if (nAddedIndex >= 0)
                        {
                            temp_format.AddedIndex = nAddedIndex;
                        }

                        // AddProperty drops an item whose name exactly matches one already added,
                        // so only the topmost of such items is saved.
                        m_format.AddProperty(temp_format);
                    }
                }
            }

            // IsDirty stays true if the project part can't be found, so a later call writes again.
            if (m_format.SaveFileNameFormat())
            {
                IsDirty = false;
                return true;
            }

            return false;
        }

        private void m_add_Click(object sender, EventArgs e)
        {
            // If Util.SetCurrentProjectExclusiveMode returns false, no item is added.
            if (!Util.SetCurrentProjectExclusiveMode(true, true, m_form))
                return;

            FileNameFormatPropertyItem field = new FileNameFormatPropertyItem(new FileNameFormat("", "String", -1, "", false), this);
            field.FileNameFormatControl = this;
            field.Dock = DockStyle.Top;

            field.Tag = nAddedIndex;
            nAddedIndex++;

            m_panel_properties.Controls.Add(field);
            m_panel_properties.Controls.SetChildIndex(field, 0);         

            // After the new item takes index 0, the previous bottom item is at index 1 and is
            // called with true; the removal handler calls the new bottom item with false.
            FileNameFormatPropertyItem firstItem = GetPropertyItemByChildIndex(1);
            if(firstItem != null)
            {
                firstItem.AddOrRemoveDefaultDelimiter(true);
            }
            
            if (m_panel_properties.Controls.Count == 1)
            {
                m_lb_no_format.Visible = false;

                field.HeaderTitlesVisible = true;
            }
            else
            {
                field.HeaderTitlesVisible = false;
            }

            field.SetNameFocused();

            IsDirty = true;
        }

        /// <summary>
        /// Case-insensitive, unlike the ordinal check in FileNameFormatDefinition; a null or empty
        /// name never counts as a duplicate.
        /// </summary>
        private bool IsDuplicateName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            foreach (FileNameFormatPropertyItem format in m_panel_properties.Controls)
            {
                if (string.Compare(format.Property.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null when index is out of range; otherwise scans the items for the one at that
        /// child index.
        /// </summary>
        private FileNameFormatPropertyItem GetPropertyItemByChildIndex(int index)
        {
            if (m_panel_properties.Controls.Count > index)
            {
                foreach (FileNameFormatPropertyItem formatItem in m_panel_properties.Controls)
                {
                    if (m_panel_properties.Controls.GetChildIndex(formatItem) == index)
                    {
                        return formatItem;
                    }
                }
            }
            return null;
        }

        private void m_panel_properties_ControlRemoved(object sender, ControlEventArgs e)
        {
            // Assumes every panel child is a FileNameFormatPropertyItem. When the top item that
            // holds the header titles is removed, the titles move to the new top item at index
            // Count - 1. Once the panel is empty, the "no format" label is shown again.
            if ((e.Control as FileNameFormatPropertyItem).HeaderTitlesVisible)
            {
                if (m_panel_properties.Controls.Count > 0)
                {
                    FileNameFormatPropertyItem lastItem = GetPropertyItemByChildIndex(m_panel_properties.Controls.Count - 1);
                    if (lastItem != null)
                    {
                        lastItem.HeaderTitlesVisible = true;
                    }
                }
                else
                {
                    m_lb_no_format.Visible = true;
                }
            }

            FileNameFormatPropertyItem firstItem = GetPropertyItemByChildIndex(0);
            if(firstItem != null)
            {
                firstItem.AddOrRemoveDefaultDelimiter(false);
            }

            IsDirty = true;
        }
    }
}
