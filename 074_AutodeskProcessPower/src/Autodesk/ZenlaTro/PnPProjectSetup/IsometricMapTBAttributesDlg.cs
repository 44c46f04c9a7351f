/*
 * Shows a dialog that lists the attribute data returned by ISOUIUtils.GetAtrDatasFrombtr for the
 * block open in the block editor and lets the user map each attribute to a property display name,
 * or to the not-mapped entry. The constructor builds the controls, fills the grid and then scales
 * the layout for the monitor DPI. Filling the grid loads m_allPropertyItems, and every later
 * lookup between display names, internal names and categories reads that list. On OK, the grid
 * rows become AtrMapping objects, and ModifyExtensionDictionariesOfAtrDefs writes or removes a key
 * in the extension dictionary of each matching attribute definition in model space, all in one
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.ProjectManagerUI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{

    /// <summary>
    /// Contains the result of the mapping one ATR
    /// </summary>
    public class AtrMapping
    {
        #region Private Constants

        /// <summary>
        /// One mapping per grid row. Tag is matched case-insensitively against
        /// AttributeDefinition.Tag, and CategoryName and MappedProperty are the two parts of the
        /// key that gets written.
        /// </summary>
        private string m_atrTag = String.Empty;
        private string m_categoryName = String.Empty;
        private string m_propertyName = String.Empty;
        /// <summary>
        /// Defaults to true, so a new mapping counts as mapped unless GetAtrMappings sets it false
        /// for the not-mapped entry.
        /// </summary>
        private bool m_bNeedMapping = true;
        #endregion

        #region Constructor
        public AtrMapping()
        {
            m_bNeedMapping = true;
            m_atrTag = String.Empty;
            m_propertyName = String.Empty;
            m_categoryName = String.Empty;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// When false, ModifyExtensionDictionariesOfAtrDefs removes the key from the attribute
        /// definition instead of writing one.
        /// </summary>
        public bool NeedMapping
        {
            get
            {
                return m_bNeedMapping;
            }
            set
            {
                m_bNeedMapping = value;
            }
        }
        public string Tag
        {
            get
            {
                return m_atrTag;
            }
            set
            {
                m_atrTag = value;
            }
        }
        public string CategoryName
        {
            get
            {
                return m_categoryName;
            }
            set
            {
                m_categoryName = value;
            }
        }
        public string MappedProperty
        {
            get
            {
                return m_propertyName;
            }
            set
            {
                m_propertyName = value;
            }
        }
         /// <summary>
        /// Get the Formatted class.propertyname
        /// </summary>
        public string FormattedProperty
        {
            // Gives null unless both parts are set. Otherwise spaces are removed from the stored
            // property name before joining, e.g. category "Pipeline" and property "Line Number"
            // give "Pipeline.LineNumber". The stored field itself is overwritten, so
            // MappedProperty also returns "LineNumber" after this is read.
            get
            {
                if (String.IsNullOrEmpty(m_categoryName) ||
                    String.IsNullOrEmpty(m_propertyName))
                {
                    return null;
                }

                // PCP-22405: Added this line to handle properties with space while
                // setting Popup info of Iso attributes for NX catalog
                m_propertyName = m_propertyName.Replace(" ", "");

                return m_categoryName + "." + m_propertyName;
            }
        }

        #endregion
    }

    /// <summary>
    /// Dialog to map the title block attributes to properties.
    /// </summary>
    public class IsometricMapTBAttributesDlg : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label m_mapAtrLab;
        private System.Windows.Forms.DataGridView m_dataGridView;
        private System.Windows.Forms.Label m_blockNameLabel;
        private System.Windows.Forms.Label m_blockName;
        private System.Windows.Forms.Button m_okBtn;
        private System.Windows.Forms.Button m_cancelBtn;

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button m_helpBtn;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn1;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        /// <summary>
        /// Set from the block editor in Initialize. The name label is only overwritten when this is
        /// non-empty.
        /// </summary>
        private string m_curBlockName = string.Empty;
        private System.Windows.Forms.Label m_labelNoAtrExist;
        private System.Windows.Forms.DataGridViewTextBoxColumn BlockAtr;
        private System.Windows.Forms.DataGridViewComboBoxColumn P3DAtr;
        /// <summary>
        /// Loaded in InitializeDataGridViewContent only after at least one attribute is found.
        /// While it is null, every lookup method below returns null.
        /// </summary>
        private List<ItemForAll> m_allPropertyItems;

        /// <summary>
        /// InitializeComponent must run first because Initialize writes to the labels and grid.
        /// Scaling runs last because it reads the final Width and Height.
        /// </summary>
        public IsometricMapTBAttributesDlg()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //get user's selection and the base point
            Initialize();

            HippiScaleControls();
        }

        private void HippiScaleControls()
        {
            // Code added for HiPpi Support
            double dChangeinWidth = 0.0;
            // The width factor grows by one twentieth of the extra DPI scale and the height factor
            // by one tenth. For example, a scale of 1.5 gives 1.025 and 1.05.
            double dChangeinHeight = 0.0;
            double scale = 0.0;
            scale = HiPPI.HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);
            dChangeinWidth = (HiPPI.HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero) - 1) / 20 + 1;
            dChangeinHeight = (HiPPI.HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero) - 1) / 10 + 1;
            MinimumSize = new Size(Convert.ToInt32(Width * dChangeinWidth), Convert.ToInt32(Height * dChangeinHeight));
            // Convert.ToInt32 rounds half to even, so a scale of 1.25 leaves the header height
            // unchanged, 1.5 doubles it and 2.5 also doubles it.
            m_dataGridView.ColumnHeadersHeight = m_dataGridView.ColumnHeadersHeight * Convert.ToInt32(scale);
        }

        private void m_okBtn_Click(object sender, System.EventArgs e)
        {
            // The OK button has DialogResult.OK, so the dialog closes even when no mappings come
            // back. It stays open only if the update below resets DialogResult after an error.
            List<AtrMapping> atrMappings = GetAtrMappings();
            if (atrMappings == null || atrMappings.Count <= 0)
            {
                return;
            }
            
            ModifyExtensionDictionariesOfAtrDefs(atrMappings);
        }

        private void m_helpBtn_Click(object sender, System.EventArgs e)
        {
            InvokeHelp();
        }

        private void IsometricMapTBAttributesDlg_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            InvokeHelp();
        }

        // Invoke context help when user press F1
        private void IsometricMapTBAttributesDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            InvokeHelp();
        }

        private void InvokeHelp()
        {
            // The help button, the title-bar help button and F1 all open this same help topic.
            HelpHookup.InvokeHelp("MapTitleBlockAttributesDialog");
        }

        /// <summary>
        /// Load all the atr definitions of dynamic block
        /// with type of ZenlaTro, and label them in the listview
        /// </summary>
        private void Initialize()
        {
            // The label stays hidden unless the grid fill finds no attribute data.
            m_labelNoAtrExist.Visible = false;

            //get current block name
            m_curBlockName = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.BlockEditor.BlockName;
            if (!String.IsNullOrEmpty(m_curBlockName))
            {
                m_blockName.Text = m_curBlockName;
            }

            // The grid is filled only once, during construction, so there is no refresh when the
            // block changes while the dialog is open.
            InitializeDataGridViewContent();
        }

        private void InitializeDataGridViewContent()
        {
            // When there is no data, the warning label is shown and the method returns before
            // m_allPropertyItems is loaded.
            List<ATRData> atrDatas = ISOUIUtils.GetAtrDatasFrombtr();
            if (atrDatas == null || atrDatas.Count <= 0)
            {
                // There is no any Atrdef in current dynamic block.
                m_labelNoAtrExist.Visible = true;
                return;
            }

            m_labelNoAtrExist.Visible = false;

            // Begin add handling of new property name
            m_allPropertyItems = IsometricTitleBlockAttributeSetupFrm.GetAllPropertyItems();
            // A sorted list of display names. The same list is copied into the combo box of every
            // row.
            List<string> predefinedRowKeys = GetAllPropertyStrings(m_allPropertyItems);
            // End add handling of new property name

            foreach (ATRData atrData in atrDatas)
            {
                // Each row has two cells: the attribute's DisplayName in a read-only text cell,
                // and a combo cell holding the property choices.
                DataGridViewRow row = new DataGridViewRow();
                DataGridViewTextBoxCell blockAtr = new DataGridViewTextBoxCell();
                DataGridViewComboBoxCell pnIDAtr = new DataGridViewComboBoxCell();

                blockAtr.Value = atrData.DisplayName;
                // The not-mapped entry is always item 0, which makes it the default selection
                // whenever no match is found below.
                pnIDAtr.Items.Add(LocalResources.IDS_ISO_ATR_MAP_NOT_MAPPED);
     
                // Begin add handling of new property name
                if (predefinedRowKeys != null && predefinedRowKeys.Count > 0)
                {
                    foreach (string key in predefinedRowKeys)
                    {
                        pnIDAtr.Items.Add(key);
                    }

                    // Cells are added and the row reaches the grid only inside this branch, so
                    // when no property names exist the grid gets no rows at all.
                    row.Cells.Add(blockAtr);
                    row.Cells.Add(pnIDAtr);

                    object defaultItem = pnIDAtr.Items[0];

                    // Preselection order: a non-empty Property is looked up first. Otherwise the
                    // Attribute tag is looked up, and only when that tag is empty is the display
                    // name checked against the predefined tags.
                    string internalName = atrData.Property;
                    if (String.IsNullOrEmpty(internalName))
                    {
                        // "Tag" may be not blank even it is not a P&ID Property.
                        // Try to find the matching property from the block attribute "Tag".
                        string tag = atrData.Attribute;
                        if (!String.IsNullOrEmpty(tag))
                        {
                            // A tag that matches no internal name leaves the row on not-mapped.
                            string itemName = FindItemInPropertyList(tag);
                            if (!String.IsNullOrEmpty(itemName))
                            {
                                defaultItem = itemName;
                            }
                        }
                        else
                        {
                            // If the atr is predefined and there is no any corresponding PnID property,
                            // the "Property" will blank.
                            // We need to recognize it and display it in the "Property" as
                            // the property name.
                            // E.g.: REV  SH   TL  Date
                            // "Rev Number"  "Sheet No."   "Title"    "Creation Date"
                            // This logic is for parts list.
                            string displayName = atrData.DisplayName;
                            // For example, a display name of "REV" is one of the five predefined
                            // tags and is then looked up as an internal name, ignoring case.
                            if (IsPredefinedAtr(displayName))
                            {
                                string propertyDispName = GetDisplayNameFromInternalName(displayName);
                                if (!String.IsNullOrEmpty(propertyDispName))
                                {
                                    defaultItem = propertyDispName;
                                }
                            }
                        }

                    }
                    else
                    {
                        string dispName = FindItemInPropertyList(internalName);
                        if(!String.IsNullOrEmpty(dispName))
                        {
                            defaultItem = dispName;
                        }
                    }
                    // Any value chosen above comes from m_displayName, and those names fill the
                    // Items list, so the combo value is always one of its items.
                    pnIDAtr.Value = defaultItem;

                    m_dataGridView.Rows.Add(row);
                }
                // End add handling of new property name
            }
        }

        /// <summary>
        /// Find item in m_allPropertyItems by last part of property name like/unlike by system keyword.
        /// E.g.: FindItemInPropertyList("Plant.Unit") 
        /// property is "Plant.Unit" and item.m_internalName is "Unit"
        /// or property is "UNIT" and item.m_internalName is "Unit"
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        private string FindItemInPropertyList(string property)
        {
            // Both guards return null, which leaves the row on its not-mapped default.
            if (String.IsNullOrEmpty(property))
            {
                return null;
            }

            if (m_allPropertyItems == null || m_allPropertyItems.Count <= 0)
            {
                return null;
            }

            string propertyName = string.Empty;
            // Only the text after the first dot is kept, e.g. "Plant.Unit" gives "Unit" and
            // "A.B.C" gives "B.C". A value without a dot is used unchanged.
            if (property.Contains("."))
            {
                int pos = property.IndexOf(".", StringComparison.Ordinal);
                propertyName = property.Substring(pos + 1);
            }
            else
            {
                // This block attribute comes from parts list.
                propertyName = GetInternalNameFromKey(property);
            }
            
            foreach (ItemForAll item in m_allPropertyItems)
            {
                // PCP-22405: Removed the blank spaces if available to uniqely identify the property name
                string propertyInternalName = item.Item.m_internalName.Replace(" ", "");
                // Spaces are removed on both sides and case is ignored, so "Line Number" matches
                // "LINENUMBER". The first item that matches wins.
                string otherName = propertyName.Replace(" ", "");
                if (String.Compare(propertyInternalName, otherName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // find the corresponding item
                    return item.Item.m_displayName;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike FindItemInPropertyList, this compares the whole name without removing spaces.
        /// Only case is ignored.
        /// </summary>
        private string GetDisplayNameFromInternalName(string internalName)
        {
            if (String.IsNullOrEmpty(internalName))
            {
                return null;
            }

            if (m_allPropertyItems == null || m_allPropertyItems.Count <= 0)
            {
                return null;
            }

            foreach (ItemForAll item in m_allPropertyItems)
            {
                if (String.Compare(item.Item.m_internalName, internalName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // find the corresponding item
                    return item.Item.m_displayName;
                }
            }

            return null;
        }

        /// <summary>
        /// Get all predefined property names
        /// </summary>
        /// <param name="items">All needed properties to show in "Atr Map to Property" column</param>
        /// <returns></returns>
        private List<string> GetAllPropertyStrings(List<ItemForAll> items)
        {
            // Gives null for an empty input, which the caller treats as having no properties to
            // offer.
            if (items == null || items.Count <= 0)
            {
                return null;
            }

             List<string> allKeys = new List<string>();
             foreach (ItemForAll itemFor in items)
             {
                 // Items whose Item is null are skipped here, so they never appear as choices.
                 if (itemFor.Item != null)
                 {
                     allKeys.Add(itemFor.Item.m_displayName);
                 }
             }

             // The default string comparer sorts by culture. Duplicate display names are kept.
             allKeys.Sort();
             return allKeys;
        }
        
        /// <summary>
        /// Get the Mappings
        /// </summary>
        /// <returns></returns>
        private List<AtrMapping> GetAtrMappings()
        {
            // Runs when OK is clicked and turns each grid row back into an AtrMapping.
            DataGridViewRowCollection rows = m_dataGridView.Rows;
            if (rows == null || rows.Count <= 0)
            {
                return null;
            }

            List<AtrMapping> mappings = new List<AtrMapping>();
            foreach (DataGridViewRow row in rows)
            {
                DataGridViewCellCollection cells = row.Cells;
                if (cells != null && cells.Count == 2)
                {
                    // The tag comes from the first cell, which holds the attribute's DisplayName.
                    // It is later compared with AttributeDefinition.Tag, so only attributes whose
                    // display name equals their tag get updated.
                    object atrTag = cells[0].Value as string;
                    if (!String.IsNullOrEmpty(atrTag as string))
                    {
                        object mappedProperty = cells[1].Value as string;
                        if (!String.IsNullOrEmpty(mappedProperty as string))
                        {
                            AtrMapping mapping = new AtrMapping();
                            // A not-mapped row is still kept, with NeedMapping false, so its
                            // existing key can be removed later.
                            if (String.Compare((string)mappedProperty,
                                LocalResources.IDS_ISO_ATR_MAP_NOT_MAPPED, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // this row did not map to any predefined property.
                                mapping.NeedMapping = false;
                                mapping.Tag = (string)atrTag;
                            }
                            else
                            {
                                // Begin add handling of new property name
                                string categoryName = string.Empty;
                                string propertyName = GetPropertyNameFromDisplayName((string)mappedProperty, out categoryName);
                                // A display name that matches no known item drops the row, so that
                                // attribute definition is left untouched.
                                if (String.IsNullOrEmpty(propertyName) || String.IsNullOrEmpty(categoryName))
                                {
                                    continue;
                                }

                                mapping.Tag = (string)atrTag;
                                mapping.MappedProperty = propertyName;
                                mapping.CategoryName = categoryName;
                            }
                            mappings.Add(mapping);
                        }
                    }
                }
            }
            return mappings;
        }

        /// <summary>
        /// Get the property name and its category name from property DispName
        /// for sample: get "Name" from "Pipeline Name"
        /// </summary>
        /// <param name="displayName"></param>
        /// <returns></returns>
        private string GetPropertyNameFromDisplayName(string displayName, out string categoryName)
        {
            // categoryName is cleared first so that it is empty on every null return.
            categoryName = string.Empty;
            if (String.IsNullOrEmpty(displayName))
            {
                return null;
            }

            if (m_allPropertyItems == null || m_allPropertyItems.Count <= 0)
            {
                return null;
            }

            // find property name
            foreach (ItemForAll itemFor in m_allPropertyItems)
            {
                // Matching ignores case, and the first item with that display name decides both
                // the internal name and the category. For example, if two categories share a
                // display name, the one listed first in m_allPropertyItems is used.
                string dispName = itemFor.Item.m_displayName;
                if (String.Compare(displayName, dispName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // find the corresponding item
                    string propertyName = itemFor.Item.m_internalName;
                    categoryName = itemFor.CategoryName;
                    return propertyName;
                }
            }

            return null;
        }
        

        /// <summary>
        /// Modify the AttributeDefinition to add a Extension Dictionary
        /// with an entry in it for the mapping
        /// </summary>
        /// <param name="mappings"></param>
        public void ModifyExtensionDictionariesOfAtrDefs(List<AtrMapping> mappings)
        {
            // Each early return leaves the drawing unchanged and the dialog closes with its OK
            // result.
            if (mappings == null || mappings.Count <= 0)
            {
                return;
            }
            
            // Get the document, database, and transaction used to access things
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == doc)
            {
                return;
            }

            Database db = doc.Database;
            if (null == db)
            {
                return;
            }

            // Lock the current drawing
            using (DocumentLock thisLock = doc.LockDocument())
            {
                // The document lock is taken before the transaction and outlives it, because the
                // transaction is disposed first when the nested using blocks exit.
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    // Declared outside try so that finally can dispose the enumerator whether the
                    // walk succeeds or throws.
                    BlockTableRecordEnumerator btrEnum = null;

                    try
                    {
                        // get block table
                        BlockTable blockTable = (BlockTable)transaction.GetObject(db.BlockTableId,
                                                   OpenMode.ForRead, false);

                        if (blockTable != null)
                        {
                            // get model space record of the block table
                            BlockTableRecord modelspace = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace],
                                                            OpenMode.ForRead);

                            if (modelspace != null)
                            {
                                btrEnum = modelspace.GetEnumerator();

                                // walk through the entities
                                while (btrEnum.MoveNext())
                                {
                                    // Each model-space entity is opened for write, even ones that
                                    // turn out not to be attribute definitions.
                                    Entity entity = (Entity)transaction.GetObject(btrEnum.Current, OpenMode.ForWrite);
                                    if (null == entity)
                                    {
                                        continue;
                                    }

                                    // check to see if it is attribute definition
                                    if (entity is AttributeDefinition)
                                    {
                                        AttributeDefinition atrDef = entity as AttributeDefinition;

                                        // get atr tag
                                        AtrMapping mappedData = GetMappingData(atrDef.Tag, mappings);
                                        // this relevant atrdef is find in the mapping mappedData
                                        // modify the atr definition
                                        if (mappedData != null)
                                        {
                                            // A mapped attribute gets a key written through
                                            // CreateExtensionDictionary. A not-mapped one only has
                                            // its "IsoAtrDef" entry removed. Attribute definitions
                                            // with no matching tag are skipped.
                                            if (mappedData.NeedMapping)
                                            {
                                                // Added handling for some predefined internal keys
                                                string preDefinedKey = GetPreDefinedATRKey(mappedData);
                                                // Null and empty both fall back to
                                                // FormattedProperty. For example, category "Drawing"
                                                // with property "Unit" writes "Drawing.Unit", while
                                                // another "Drawing" property is written under its
                                                // bare name.
                                                if (String.IsNullOrEmpty(preDefinedKey))
                                                {
                                                    IsometricTitleBlockAttributeSetupFrm.CreateExtensionDictionary(atrDef,
                                                                            mappedData.FormattedProperty, transaction);
                                                }
                                                else
                                                {
                                                    IsometricTitleBlockAttributeSetupFrm.CreateExtensionDictionary(atrDef,
                                                                            preDefinedKey, transaction);
                                                }

                                            }
                                            else
                                            {
                                                // Only delete corresponding items if 
                                                // this ATR is mapped to "Not Mapped"
                                                RemoveATRKeyFromExtensionDic(atrDef, transaction);  
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Commit runs only after every entity is processed, so the catch below
                        // discards all changes made so far.
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Any exception aborts the whole transaction, so either every mapped
                        // attribute definition is updated or none is. The error is shown and
                        // the dialog stays open.
                        transaction.Abort();
                        MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        DialogResult = DialogResult.None;
                    }
                    //dispose of the enumerator
                    finally
                    {
                        if (btrEnum != null)
                        {
                            // The enumerator is disposed here, after commit or abort.
                            btrEnum.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works inside the caller's transaction, so the removal is committed or aborted together
        /// with all the other changes.
        /// </summary>
        private void RemoveATRKeyFromExtensionDic(AttributeDefinition atrDef, Transaction trans)
        {
            // Get the object id of the extension dictionary
            ObjectId extDict = atrDef.ExtensionDictionary;
            // An attribute definition with no extension dictionary has nothing to remove.
            if (extDict == ObjectId.Null)
            {
                return;
            }

            // Get the extension dictionary
            DBDictionary extDictionary = trans.GetObject(extDict, OpenMode.ForWrite) as DBDictionary;

            if (null == extDictionary)
            {
                return;
            }

            // Check if we have an item for the ATR map in the dictionary
            // if so remove it from the dictionary.
            if (extDictionary.Contains("IsoAtrDef"))
            {
                // Only the "IsoAtrDef" entry is removed. The dictionary itself and any other
                // entries stay.
                extDictionary.Remove("IsoAtrDef");
            }
        }

        /// <summary>
        /// Get the AtrMapping the has the specified atr tag
        /// </summary>
        /// <param name="atrTag"></param>
        /// <param name="mappings"></param>
        /// <returns></returns>
        private AtrMapping GetMappingData(string atrTag, List<AtrMapping> mappings)
        {
            // A linear search that ignores case and returns the first match. With duplicate tags,
            // later mappings are never used. The caller has already checked that mappings is
            // non-null.
            foreach (AtrMapping mapping in mappings)
            {
                if (String.Compare(atrTag, mapping.Tag, StringComparison.OrdinalIgnoreCase) == 0)
                {
                     return mapping;
                }
            }
            return null;
        }

        private bool IsPredefinedAtr(string tag)
        {
            // Exactly five tags count as predefined, compared ignoring case.
            if (String.Compare(tag, @"DWGNAME", StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(tag, @"REV", StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(tag, @"SH", StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(tag, @"TL", StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(tag, @"Date", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get corresponding internal name of predefined item display name from
        /// parts gird table.
        /// Be careful when modifing!!
        /// </summary>
        /// <param name="mappingData"></param>
        /// <returns></returns>
        private string GetPreDefinedATRKey(AtrMapping mappingData)
        {
            // There are three outcomes. Null means the category is not "Drawing", and empty means
            // "Drawing" with "Unit". In both of those cases the caller writes FormattedProperty;
            // otherwise it writes the bare MappedProperty.
            if (String.Compare(mappingData.CategoryName, @"Drawing", StringComparison.OrdinalIgnoreCase) != 0)
            {
                return null;
            }

            // For "Unit" in the drawing category there is no predefined key,
            // we need to return String.Empty here.
            if (String.Compare(mappingData.MappedProperty, "Unit", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return String.Empty;
            }

            // This returns MappedProperty as it is stored at this point, without any spaces being
            // removed.
            return mappingData.MappedProperty;
        }

        /// <summary>
        /// Get the internal name for a predefined key.
        /// The key is currently used as the internal name.
        /// </summary>
        /// <param name="predefinedKey"></param>
        /// <returns></returns>
        private string GetInternalNameFromKey(string predefinedKey)
        {
            // Returns the key itself, or null when it is null or empty. FindItemInPropertyList
            // relies on this for tags that have no dot.
            if (String.IsNullOrEmpty(predefinedKey))
            {
                return null;
            }

            return predefinedKey;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. Controls added to the form are
            // disposed by base.Dispose.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IsometricMapTBAttributesDlg));
            this.m_mapAtrLab = new System.Windows.Forms.Label();
            this.m_dataGridView = new System.Windows.Forms.DataGridView();
            this.BlockAtr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.P3DAtr = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.m_blockNameLabel = new System.Windows.Forms.Label();
            this.m_blockName = new System.Windows.Forms.Label();
            this.m_okBtn = new System.Windows.Forms.Button();
            this.m_cancelBtn = new System.Windows.Forms.Button();
            this.m_helpBtn = new System.Windows.Forms.Button();
            this.dataGridViewComboBoxColumn1 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewComboBoxColumn2 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.m_labelNoAtrExist = new System.Windows.Forms.Label();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_mapAtrLab
            // 
            resources.ApplyResources(this.m_mapAtrLab, "m_mapAtrLab");
            this.m_mapAtrLab.Name = "m_mapAtrLab";
            // 
            // m_dataGridView
            // 
            this.m_dataGridView.AllowUserToAddRows = false;
            this.m_dataGridView.AllowUserToDeleteRows = false;
            this.m_dataGridView.AllowUserToResizeRows = false;
            this.m_dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
            this.m_dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.BlockAtr,
            this.P3DAtr});
            this.m_dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            resources.ApplyResources(this.m_dataGridView, "m_dataGridView");
            this.m_dataGridView.Name = "m_dataGridView";
            this.m_dataGridView.RowHeadersVisible = false;
            // 
            // BlockAtr
            // 
            this.BlockAtr.Frozen = true;
            resources.ApplyResources(this.BlockAtr, "BlockAtr");
            this.BlockAtr.Name = "BlockAtr";
            this.BlockAtr.ReadOnly = true;
            this.BlockAtr.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // P3DAtr
            // 
            this.P3DAtr.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.P3DAtr, "P3DAtr");
            this.P3DAtr.Name = "P3DAtr";
            // 
            // m_blockNameLabel
            // 
            resources.ApplyResources(this.m_blockNameLabel, "m_blockNameLabel");
            this.m_blockNameLabel.Name = "m_blockNameLabel";
            // 
            // m_blockName
            // 
            resources.ApplyResources(this.m_blockName, "m_blockName");
            this.m_blockName.Name = "m_blockName";
            // 
            // m_okBtn
            // 
            this.m_okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.m_okBtn, "m_okBtn");
            this.m_okBtn.Name = "m_okBtn";
            this.m_okBtn.UseVisualStyleBackColor = true;
            this.m_okBtn.Click += new System.EventHandler(this.m_okBtn_Click);
            // 
            // m_cancelBtn
            // 
            this.m_cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_cancelBtn, "m_cancelBtn");
            this.m_cancelBtn.Name = "m_cancelBtn";
            this.m_cancelBtn.UseVisualStyleBackColor = true;
            // 
            // m_helpBtn
            // 
            resources.ApplyResources(this.m_helpBtn, "m_helpBtn");
            this.m_helpBtn.Name = "m_helpBtn";
            this.m_helpBtn.UseVisualStyleBackColor = true;
            this.m_helpBtn.Click += new System.EventHandler(this.m_helpBtn_Click);
            // 
            // dataGridViewComboBoxColumn1
            // 
            this.dataGridViewComboBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewComboBoxColumn1, "dataGridViewComboBoxColumn1");
            this.dataGridViewComboBoxColumn1.Name = "dataGridViewComboBoxColumn1";
            // 
            // dataGridViewComboBoxColumn2
            // 
            this.dataGridViewComboBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewComboBoxColumn2, "dataGridViewComboBoxColumn2");
            this.dataGridViewComboBoxColumn2.Name = "dataGridViewComboBoxColumn2";
            // 
            // m_labelNoAtrExist
            // 
            resources.ApplyResources(this.m_labelNoAtrExist, "m_labelNoAtrExist");
            this.m_labelNoAtrExist.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.m_labelNoAtrExist.Name = "m_labelNoAtrExist";
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // IsometricMapTBAttributesDlg
            // 
            this.AcceptButton = this.m_okBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelBtn;
            this.Controls.Add(this.m_labelNoAtrExist);
            this.Controls.Add(this.m_helpBtn);
            this.Controls.Add(this.m_cancelBtn);
            this.Controls.Add(this.m_okBtn);
            this.Controls.Add(this.m_blockName);
            this.Controls.Add(this.m_blockNameLabel);
            this.Controls.Add(this.m_dataGridView);
            this.Controls.Add(this.m_mapAtrLab);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IsometricMapTBAttributesDlg";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.IsometricMapTBAttributesDlg_HelpButtonClicked);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.IsometricMapTBAttributesDlg_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
