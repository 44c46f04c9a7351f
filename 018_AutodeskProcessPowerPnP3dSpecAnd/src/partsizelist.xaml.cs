/*
 * Lists the sizes of one or more part families and feeds the parts behind the selected rows to an
 * embedded PartSizeProps panel, in spec or catalog mode according to IsSpec. SetPartFamilyWrapper
 * stores the wrappers, the multi-select type and the domain, then assigns CurrentPartList, whose
 * change callback hooks an SnCManager handler and rebuilds the list. Selection changes pass a
 * validity gate, are mapped to parts and pushed to the panel, and toolbar handlers add, duplicate
 * and remove parts through the wrappers. For block-based families a per-part BlockInfo dictionary
 * is read from a family DWG, and changed blocks and previews are written back before saving.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using Microsoft.Win32;
using PnPLogging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
#pragma warning disable CA1416
namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI {
    public partial class PartSizeList : UserControl, INotifyPropertyChanged {

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Returns the live dictionary keyed by PartGuid that FillPartListView and LoadBlockInfos
        /// fill, so callers see later reloads and any picks the block selection window records in
        /// it.
        /// </summary>
        public Dictionary<string, BlockInfo> CurrentBlockInfoDic { get { return m_currentBlockInfoDic; } }

        /// <summary>
        /// Raises PropertyChanged with the calling member's name filled in through
        /// CallerMemberName, so a property setter can call it without arguments.
        /// </summary>
        public virtual void NotifyPropertyChanged([CallerMemberName] string? propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Manager handed to the constructor; used to register the spec or catalog event handler,
        /// to raise save, refresh and size-management events, and as the owner window for dialogs
        /// and warnings.
        /// </summary>
        private SnCManager m_SnCManager;
        /// <summary>
        /// Family wrappers keyed by family GUID, set by SetPartFamilyWrapper. Several paths treat
        /// the first entry as the family being edited, while the merged-size paths walk every
        /// entry.
        /// </summary>
        private Dictionary<string, PartFamilyWrapper>? m_CurrentPartFamilyWrapperDic;
        /// <summary>
        /// Decides how the list is built and which actions are allowed: eSameClassSameGeoName shows
        /// one row per part of the first family, and any other value merges rows by size string
        /// across all families.
        /// </summary>
        private PartFamilyMultiSelectType m_PartFamilyMultiSelectType;
        private PartSizeProps m_PartSizeProps;
        /// <summary>
        /// True while HanldeSelectionChanged rebinds the panel, so OnValidationError ignores the
        /// validation errors that rebinding raises.
        /// </summary>
        private bool m_isSwitchingPart;
        private FamilyType m_domain = FamilyType.eNone;
        /// <summary>
        /// BlockInfo per PartGuid for block-based families; cleared at the start of every list
        /// rebuild, filled by LoadBlockInfos and AddNewPart2List, and passed to
        /// SelectBlockDefinitionWindow, which records the user's picks in each entry's
        /// NewBlockInfo.
        /// </summary>
        private Dictionary<string, BlockInfo> m_currentBlockInfoDic = new Dictionary<string, BlockInfo>();

        /// <summary>
        /// GUIDs of parts known or assumed to be invalid; SetCurrentPartValid re-checks them while
        /// they are not selected and drops each one that passes. Cleared whenever new wrappers are
        /// set.
        /// </summary>
        private List<string> m_CheckErrorPartList = new List<string>();
        /// <summary>
        /// Row index to reselect after a removal; -1 means none, and SetPartListStatus falls back
        /// to row 0 when the stored index is out of range.
        /// </summary>
        private int m_preSelectIdx = -1;

        /// <summary>
        /// Assigning CurrentPartList drives the whole list: a non-empty list runs SetData and then
        /// FillListView, while null or an empty list clears the rows and disables the toolbar
        /// buttons. Assigning the same list instance again raises no callback, because dependency
        /// properties only report actual value changes.
        /// </summary>
        public static readonly DependencyProperty CurrentPartListProperty =
        DependencyProperty.Register(
        "CurrentPartList",
        typeof(List<Part>),
        typeof(PartSizeList),
        new PropertyMetadata(null, (DependencyObject obj, DependencyPropertyChangedEventArgs evg) => {
            PartSizeList p = obj as PartSizeList;
            List<Part>? parts = p?.CurrentPartList;
            if (parts != null && parts.Count != 0) {
                p.SetData();
                p.FillListView();
            } else {
                p.ClearFields();
            }
        }));
        public List<Part> CurrentPartList {
            get { return (List<Part>)GetValue(CurrentPartListProperty); }
            set { SetValue(CurrentPartListProperty, value); }
        }


        /// <summary>
        /// Defaults to true; the constructor overwrites it with isSpecCase. It selects spec or
        /// catalog behaviour for the event handler, row content, context menu, block loading,
        /// removal and the save events.
        /// </summary>
        public static readonly DependencyProperty IsSpecProperty = DependencyProperty.Register(
            "IsSpec",
            typeof(bool),
            typeof(PartSizeList),
            new PropertyMetadata(true));
        public bool IsSpec {
            get { return (bool)GetValue(IsSpecProperty); }
            set { SetValue(IsSpecProperty, value); }
        }

        /// <summary>
        /// InitializeComponent must run first, because ExtraInitializeComponent adds the properties
        /// panel to PartSizePropsGrid, an element created by the markup.
        /// </summary>
        public PartSizeList(ref SnCManager sncManager, bool isSpecCase = true) {
            InitializeComponent();
            ExtraInitializeComponent(ref sncManager, isSpecCase);
        }

        /// <summary>
        /// Creates the PartSizeProps panel with this control as its ParentWindow and hosts it in
        /// PartSizePropsGrid; IsSpec is set here before any data arrives, and SetData later copies
        /// it onto the panel.
        /// </summary>
        private void ExtraInitializeComponent(ref SnCManager sncManager, bool isSpecCase = true) {
            m_SnCManager = sncManager;
            IsSpec = isSpecCase;
            m_PartSizeProps = new PartSizeProps(ref m_SnCManager);
            m_PartSizeProps.ParentWindow = this;
            PartSizePropsGrid.Children.Add(m_PartSizeProps);
        }

        /// <summary>
        /// Catalog-mode reaction to SnCManager events: when a catalog image edit ends without a
        /// catalog copy and the event's US key names one of the shown families, the stored wrapper
        /// is replaced by the one carried in the event and the list is rebuilt.
        /// </summary>
        private void PartSizeList_Catalog_Handler(object? sender, SpecAndCatalog_EventArgs e) {
            if (e.EventType == SnCEventType.ImgEdit_NoCatalogCopy) {
                if (e.Data is ObjectData objData) {
                    if (m_CurrentPartFamilyWrapperDic.ContainsKey(objData.US)) {
                        m_CurrentPartFamilyWrapperDic[objData.US] = objData.O as PartFamilyWrapper;
                        FillListView();
                    }

                }

            }

        }
        /// <summary>
        /// Spec-mode counterpart: on ImgEdit_NoSpecCopy for a shown family it only rebuilds the
        /// list from the wrappers already held, without swapping any of them.
        /// </summary>
        private void PartSizeList_Spec_Handler(object? sender, SpecAndCatalog_EventArgs e) {
            if (e.EventType == SnCEventType.ImgEdit_NoSpecCopy) {
                if (e.Data is ObjectData objData) {
                    if (m_CurrentPartFamilyWrapperDic.ContainsKey(objData.US)) {
                        FillListView();
                    }

                }

            }

        }

        /// <summary>
        /// Runs the block replacement dialog, then pushes the possibly updated BlockInfo dictionary
        /// to the panel so it can show new block names and previews.
        /// </summary>
        public void HanldeBLKDWGChange() {
            ChangeBLKDWG();
            m_PartSizeProps.RefreshBLKInfo(m_currentBlockInfoDic);
        }
        /// <summary>
        /// Called from the CurrentPartList change callback before FillListView; registers the
        /// mode-specific SnCManager handler and gives the panel the current IsSpec value.
        /// </summary>
        private void SetData() {

            if (CurrentPartList == null || CurrentPartList.Count == 0) return;

            SetEventHanlder();

            m_PartSizeProps.IsSpec = IsSpec;

        }

        /// <summary>
        /// Registers only one of the two handlers: the catalog handler when IsSpec is false, the
        /// spec handler otherwise.
        /// </summary>
        private void SetEventHanlder() {
            if (!IsSpec)
                this.m_SnCManager.AddHandler(PartSizeList_Catalog_Handler);
            else {
                this.m_SnCManager.AddHandler(PartSizeList_Spec_Handler);
            }
        }



        /// <summary>
        /// Set the wrapper dictionary related to the current catalog.
        /// </summary>
        public void SetPartFamilyWrapper(
            Dictionary<string, PartFamilyWrapper> partFamilyWrapperDic,
            List<Part> currentPartList,
            PartFamilyMultiSelectType partFamilyMultiSelectType,
            FamilyType domain) {
            // A null or empty dictionary returns at once and keeps all earlier state, including
            // the rows. The fields and the panel are updated before CurrentPartList is assigned on
            // the last line, because that assignment runs the callback that rebuilds the list from
            // these fields.
            if (partFamilyWrapperDic == null || partFamilyWrapperDic.Count == 0) return;

            m_domain = domain;
            m_CurrentPartFamilyWrapperDic = partFamilyWrapperDic;
            m_PartFamilyMultiSelectType = partFamilyMultiSelectType;
            m_PartSizeProps.SetPartFamilyWrapper(partFamilyWrapperDic, partFamilyMultiSelectType, m_domain);
            // Clearing the tracked invalid parts here means flags from the previous families are
            // never re-checked against the new wrappers.
            m_CheckErrorPartList.Clear();
            CurrentPartList = currentPartList;
        }

        /// <summary>
        /// Fill the list view this the sizelist.
        /// </summary>
        private void FillListView() {
            // Rebuild order: clear the rows and the panel's parts, fill the rows with the
            // selection handler detached so adding and sorting rows pushes nothing to the panel,
            // then reattach it before SetPartListStatus picks a default row, so that pick does go
            // through the handler.
            ClearItems();
            try {
                PartSizeListView.SelectionChanged -= ListView_SelectionChanged;
                FillPartListView();
            } finally {
                PartSizeListView.SelectionChanged += ListView_SelectionChanged;
            }
            SetPartListStatus();
            SetBtnStatus();
        }

        /// <summary>
        /// Sets the context menu for the mode, selects a row when none is selected (m_preSelectIdx
        /// if in range, else row 0), and enables or disables the list by multi-select type.
        /// Example: after removing row 3 of 5 rows, m_preSelectIdx is 3 and four rows remain, so
        /// row 3 is selected; after removing row 3 of 4 rows, only three remain, 3 is out of range
        /// and row 0 is chosen.
        /// </summary>
        private void SetPartListStatus() {
            if (IsSpec) {
                PartSizeListView.ContextMenu = this.Resources["PartSizeListViewCM_Spec"] as ContextMenu;
            } else {
                PartSizeListView.ContextMenu = this.Resources["PartSizeListViewCM_Catalog"] as ContextMenu;
            }
            if (PartSizeListView.Items.Count > 0 && PartSizeListView.SelectedIndex == -1) {
                if (m_preSelectIdx < 0 || m_preSelectIdx >= PartSizeListView.Items.Count) {
                    PartSizeListView.SelectedIndex = 0;
                } else {
                    PartSizeListView.SelectedIndex = m_preSelectIdx;
                }

            }


            // ClearItems leaves the panel without parts; if row 0 is selected but the panel still
            // holds none, the selection is handled directly so the panel does not stay empty.
            if (m_PartSizeProps.CurrentPartList == null && PartSizeListView.SelectedIndex == 0) {
                HanldeSelectionChanged();
            }


            // For the two different-geometry-name types the whole list is disabled, so the user
            // cannot change the selection of merged rows; every other type enables it.
            if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassDiffGeoName
                || m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eDiffClassDiffGeoName) {
                PartSizeListView.IsEnabled = false;
            } else {
                PartSizeListView.IsEnabled = true;
            }
        }

        /// <summary>
        /// Sets all four toolbar buttons alike and leaves the context menu items as they are;
        /// ClearFields uses it to disable them.
        /// </summary>
        public void SetBtnsAbility(bool enabled) {
            ManageSizeBtn.IsEnabled = enabled;
            SizeAddBtn.IsEnabled = enabled;
            SizeDupicateBtn.IsEnabled = enabled;
            SizeRemoveBtn.IsEnabled = enabled;
        }
        /// <summary>
        /// Enables toolbar buttons and context menu items by multi-select type:
        /// eSameClassSameGeoName enables everything; any other type disables manage, add and
        /// duplicate plus the add and duplicate menu items, and removal stays enabled unless the
        /// type is one of the two different-geometry-name types. Menu items are matched by Name, so
        /// these strings must equal the names given to the menu items.
        /// </summary>
        private void SetBtnStatus() {
            var bar = PartSizeListView.ContextMenu;
            if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassSameGeoName) {
                ManageSizeBtn.IsEnabled = true;
                SizeAddBtn.IsEnabled = true;
                SizeDupicateBtn.IsEnabled = true;
                SizeRemoveBtn.IsEnabled = true;

                if (bar != null) {
                    foreach (var item in bar.Items) {
                        if (item is MenuItem menuItem) {
                            menuItem.IsEnabled = true;
                        }
                    }
                }


            } else {

                ManageSizeBtn.IsEnabled = false;
                SizeAddBtn.IsEnabled = false;
                SizeDupicateBtn.IsEnabled = false;


                if (bar != null) {
                    foreach (var item in bar.Items) {
                        if (item is MenuItem menuItem) {
                            if (menuItem.Name == "AddSizeButtonCM" || menuItem.Name == "DuplicateSizeButtonCM") {
                                menuItem.IsEnabled = false;
                            }
                        }
                    }
                }

                if (m_PartFamilyMultiSelectType != PartFamilyMultiSelectType.eSameClassDiffGeoName
                    && m_PartFamilyMultiSelectType != PartFamilyMultiSelectType.eDiffClassDiffGeoName) {
                    SizeRemoveBtn.IsEnabled = true;
                    if (bar != null) {
                        foreach (var item in bar.Items) {
                            if (item is MenuItem menuItem) {
                                if (menuItem.Name == "RemoveSizeButtonCM" || menuItem.Name == "RemoveSizeButtonCM_Spec") {
                                    menuItem.IsEnabled = true;
                                }
                            }
                        }
                    }
                } else {
                    SizeRemoveBtn.IsEnabled = false;
                    foreach (var item in bar.Items) {
                        if (item is MenuItem menuItem) {
                            if (menuItem.Name == "RemoveSizeButtonCM" || menuItem.Name == "RemoveSizeButtonCM_Spec") {
                                menuItem.IsEnabled = false;
                            }
                        }
                    }
                }


            }
        }

        /// <summary>
        /// ClearFields infomation window 
        /// </summary>
        public void ClearFields() {
            // Used for an empty part list: empties the rows and the panel's parts and disables the
            // toolbar buttons; context menu items keep their current state.
            ClearItems();
            SetBtnsAbility(false);
        }
        /// <summary>
        /// Nulls the panel's parts and empties the rows with the selection handler detached, so
        /// clearing the rows neither runs validation nor pushes an empty selection to the panel.
        /// </summary>
        private void ClearItems() {
            m_PartSizeProps.CurrentPartList = null;
            PartSizeListView.SelectionChanged -= ListView_SelectionChanged;
            PartSizeListView.Items.Clear();
            PartSizeListView.SelectionChanged += ListView_SelectionChanged;
        }

        /// <summary>
        /// Fill list view with PartTyle list.
        /// </summary>
        private void FillPartListView() {
            // Block info is cleared before the empty-wrapper check, so an empty dictionary leaves
            // no stale block data. Rows are then built, block infos loaded for block-based
            // families, rows sorted by size and the columns resized.
            m_currentBlockInfoDic.Clear();

            if (m_CurrentPartFamilyWrapperDic == null || m_CurrentPartFamilyWrapperDic.Count == 0) {
                return;
            }

            // One row per part of the first family; each row carries the part's GUID and the
            // result of checking the part's non-general properties.
            if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassSameGeoName) {
                //get the specified wrapper
                var wrapper = m_CurrentPartFamilyWrapperDic.First().Value;

                foreach (Part p in wrapper.Parts) {
                    if (p == null) continue;

                    bool isPartValid = wrapper.PartsNonGeneralProperties[p.PartGuid].Check();

                    ISizeItem item = null;

                    // A part may pick a block only when its family is not newly created and is not
                    // a pipe family, and the row counts as valid only when the part is valid and
                    // picking is allowed. UpdatePartSizeListView passes an item's Model in the
                    // constructor's second position.
                    if (m_domain == FamilyType.eBlockBased) {
                        BlockInfo info = null;
                        bool canSelectBlock = false;
                        if (!wrapper.PartFamily.IsNewCreated) {
                            canSelectBlock = true;
                        }
                        if (wrapper.IsPipe) {
                            canSelectBlock = false;
                        }

                        bool isBlockPropsValid = isPartValid && canSelectBlock;
                        item = new SizeGridViewItem(p[HelperUtils.Size].ToString(), canSelectBlock, isBlockPropsValid, p.PartGuid);
                        // Stores a null placeholder for the part; LoadBlockInfos, called after the
                        // loop, replaces the entries it can resolve.
                        m_currentBlockInfoDic[p.PartGuid]= info;
                    } else {
                        // Spec rows show only the size value; catalog rows also get the wrapper's
                        // catalog display string for the part.
                        if (IsSpec) {
                            item = new SizeListItem(p[HelperUtils.Size].ToString(), p.PartGuid, isPartValid);
                        } else {
                            item = new SizeListItem(p[HelperUtils.Size].ToString(), wrapper.GetCatalogPartSizeDisplayStr(p.PartGuid), p.PartGuid, isPartValid);
                        }

                    }
                    PartSizeListView.Items.Add(item);
                }

            } else {

                // Merged mode: one row per distinct size string across all families. Each row's
                // SizeDic maps every family GUID to the part GUIDs of that size, seeded with the
                // IDS_UNDEFINED marker that is removed once the family contributes a part.
                // Example: family A has sizes 1 and 2, family B only 2; row 1 gets A:[a1],
                // B:[marker], and row 2 gets A:[a2], B:[b2].
                Dictionary<string, ISizeItem> dic = new Dictionary<string, ISizeItem>();
                foreach (PartFamilyWrapper wrapper in m_CurrentPartFamilyWrapperDic.Values) {
                    foreach (Part p in wrapper.Parts) {
                        if (p == null) continue;

                        bool isPartValid = wrapper.PartsNonGeneralProperties[p.PartGuid].Check();
                        string size = p[HelperUtils.Size].ToString();
                        // The first part of a size creates the row; its SizeDic needs an entry for
                        // every family up front, so a family that never has this size keeps the
                        // marker, which later marks the row as varying.
                        if (!dic.Keys.Contains(size)) {
                            var d = new Dictionary<string, List<string>>();
                            foreach (var familyWrapper in m_CurrentPartFamilyWrapperDic.Values) {
                                d.Add(familyWrapper.PartFamily.PartFamilyGUID, new List<string> { Properties.Resources.IDS_UNDEFINED });
                            }
                            d[wrapper.PartFamily.PartFamilyGUID].Add(p.PartGuid);
                            if (d[wrapper.PartFamily.PartFamilyGUID].Contains(Properties.Resources.IDS_UNDEFINED)) {
                                d[wrapper.PartFamily.PartFamilyGUID].Remove(Properties.Resources.IDS_UNDEFINED);
                            }

                            ISizeItem item = null;
                            if (m_domain == FamilyType.eBlockBased) {
                                bool canSelectBlock = false;
                                if (!wrapper.PartFamily.IsNewCreated) {
                                    canSelectBlock = true;
                                }
                                if (wrapper.IsPipe) {
                                    canSelectBlock = false;
                                }

                                bool isBlockPropsValid = isPartValid && canSelectBlock;
                                item = new SizeGridViewItem(p[HelperUtils.Size].ToString(), canSelectBlock, d, isBlockPropsValid);
                            } else {
                                if (IsSpec) {
                                    item = new SizeListItem(size, d, isPartValid);
                                } else {
                                    item = new SizeListItem(size, wrapper.GetCatalogPartSizeDisplayStr(p.PartGuid), d, isPartValid);
                                }
                            }

                            dic.Add(size, item);

                        } else {
                            // A later part of the same size, from this or another family, is
                            // appended to its family's list and the marker dropped; the row stays
                            // valid only if every part merged into it is valid.
                            ISizeItem item = dic[size];

                            item.SizeDic[wrapper.PartFamily.PartFamilyGUID].Add(p.PartGuid);
                            if (item.SizeDic[wrapper.PartFamily.PartFamilyGUID].Contains(Properties.Resources.IDS_UNDEFINED)) {
                                item.SizeDic[wrapper.PartFamily.PartFamilyGUID].Remove(Properties.Resources.IDS_UNDEFINED);
                            }
                            item.IsPartPropsValid = item.IsPartPropsValid && isPartValid;
                        }
                    }
                }
                // Rows are added in dictionary order and then put in size order by SortSize below.
                foreach (string key in dic.Keys) {
                    PartSizeListView.Items.Add(dic[key]);
                }
            }

            if (m_domain == FamilyType.eBlockBased) {
                LoadBlockInfos();
            }


            if (PartSizeListView.Items.Count > 0) {
                SortSize(PartSizeListView.Items);
            }

            ResizePartSizeListView();
        }

        /// <summary>
        /// Fills m_currentBlockInfoDic for every shown family: parts of newly created families get
        /// empty BlockInfo entries carrying only the family preview path, and other families are
        /// read from their DWG by the overload.
        /// </summary>
        public void LoadBlockInfos() {
            foreach (var wrapper in m_CurrentPartFamilyWrapperDic.Values) {
                if (wrapper.PartFamily.IsNewCreated) {
                    foreach (Part p in wrapper.PartFamily.Parts) {
                        BlockInfo info = new BlockInfo() {
                            PartGuid = p.PartGuid,
                            BlockName = string.Empty,
                            DWGPath = string.Empty,
                            PreviewImagePath = string.Empty,
                            IsEmpty = true,
                            PartFamilyPreviewImagePath = wrapper.PartFamily.BlockFamilyPreviewImagePath
                        };
                        m_currentBlockInfoDic[p.PartGuid] = info;
                    }
                    continue;
                }
                LoadBlockInfos(wrapper);
            }
        }
        /// <summary>
        /// Reads one existing family's blocks from the family DWG in the catalog support folder.
        /// Families with no parts and pipe families are skipped, which leaves whatever entries
        /// FillPartListView stored for them.
        /// </summary>
        private void LoadBlockInfos(PartFamilyWrapper wrapper) {
            var partFamily = wrapper.PartFamily;
            if (partFamily.Parts == null || partFamily.Parts.Count == 0) {
                return;
            }
            if (partFamily.IsPipe) return;

            var catalogFilePath = string.Empty;
            var xmlSupportFolderPath = string.Empty;
            var partFamilyId = partFamily.PartFamilyGUID;
            // In spec mode the family's parts point at a catalog: the first part supplies the
            // catalog id and the catalog family id, and the catalog id must be among the spec's
            // catalog references, otherwise nothing is loaded. Catalog mode uses the family's own
            // catalog file and GUID.
            if (IsSpec) {
                if (partFamily.SpecFile == null || partFamily.SpecFile.CatalogFileReferences == null
                    || partFamily.SpecFile.CatalogFileReferences.Count == 0) {
                    return;
                }

                Part part = partFamily.Parts[0];
                string catalogId = string.Empty;
                var cat = part[HelperUtils.CatalogId];
                if (cat != null) {
                    catalogId = cat.ToString();
                }
                //For caltalog xml support data, we should get correct part family id firstly.
                var cid = part[HelperUtils.CatalogPartFamilyId];
                if (cid != null) {
                    partFamilyId = cid.ToString();
                }
                if (string.IsNullOrWhiteSpace(partFamilyId)) {
                    //if we cannot get catalog family id, we use it only from part family id.
                    var pid = part[HelperUtils.PartFamilyId];
                    if (pid != null) {
                        partFamilyId = pid.ToString();
                    }
                }
                //Check the catalog compentent whether exist or not.
                if (string.IsNullOrWhiteSpace(catalogId) || string.IsNullOrWhiteSpace(partFamilyId)
                    || !partFamily.SpecFile.CatalogFileReferences.Contains(catalogId)) {
                    return;
                }

                catalogFilePath = partFamily.SpecFile.CatalogFileReferences.GetCatalogFileReference(catalogId);

            } else {
                catalogFilePath = partFamily.CatalogFile.FileName;
            }


            // Looks up the catalog support directory; if that fails the folder is created and
            // looked up again, and any failure returns without loading block info.
            bool result = Helper.GetCatalogSupportDirectory(catalogFilePath, ref xmlSupportFolderPath);

            var _200Folder = string.Empty;
            var pFamilyFolder = string.Empty;
            var pDWGFullPath = string.Empty;

            if (!result) {//the catalog support folder was not created successfully.
                if (!Helper.CreateCatalogSupportFolder(string.Empty, catalogFilePath)) {
                    return;
                }
                if (!Helper.GetCatalogSupportDirectory(catalogFilePath, ref xmlSupportFolderPath)) {
                    return;
                }
            }

            //Set the _200Folder Path in case it maybe created in upper code.
            pDWGFullPath = xmlSupportFolderPath + @"\DWG" + @"\" + partFamilyId + ".dwg";
            // Example: support folder S and family id F give the DWG S\DWG\F.dwg and part previews
            // under S\200\F, one PNG per part GUID.
            _200Folder = xmlSupportFolderPath + @"\200" + @"\" + partFamilyId;

            // Without the family DWG every part of this family gets an empty BlockInfo; a later
            // GenerateFamilyDwgAndImage also switches to building a new DWG when the file is
            // missing.
            if (!File.Exists(pDWGFullPath)) {
                foreach (Part p in wrapper.PartFamily.Parts) {
                    BlockInfo info = new BlockInfo() {
                        PartGuid = p.PartGuid,
                        BlockName = string.Empty,
                        DWGPath = string.Empty,
                        PreviewImagePath = string.Empty,
                        IsEmpty = true,
                        PartFamilyPreviewImagePath = wrapper.PartFamily.BlockFamilyPreviewImagePath
                    };
                    m_currentBlockInfoDic[p.PartGuid] = info;
                }
                return;
            }

            // The DWG is read into a side database with no default drawing and shared read access;
            // a read error is logged and returns, leaving this family's parts without loaded block
            // info.
            using (UnifiedLogger logger = new UnifiedLogger()) {
                Database db = null;
                try {
                    db = new Database(false, true);
                    db.ReadDwgFile(pDWGFullPath, FileOpenMode.OpenTryForReadShare, true, null);
                } catch (Autodesk.AutoCAD.Runtime.Exception ex) {
                    logger.Error = ex;
                    HelperUtils.PrintException(ex);
                    return;
                }
                using (Transaction tr = db.TransactionManager.StartTransaction()) {
                    var bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                    // Each part's block record is looked up by its PartGuid. When found, the
                    // display name comes from the BLOCK_NAME xdata (falling back to the GUID) and
                    // the preview path is kept only if that PNG exists; when missing, the name is
                    // empty and IsEmpty is true.
                    foreach (Part p in partFamily.Parts) {
                        BlockTableRecord catalogBTR = null;
                        var blockName = p.PartGuid;
                        var previewImagePath = string.Empty;
                        if (bt.Has(p.PartGuid)) {
                            var id = bt[p.PartGuid];
                            catalogBTR = tr.GetObject(id, OpenMode.ForRead) as BlockTableRecord;
                            GetBlockNameInXdata(catalogBTR.XData, ref blockName);
                            previewImagePath = _200Folder + @"\" + p.PartGuid + ".png";
                            if (!File.Exists(previewImagePath)) {
                                previewImagePath = string.Empty;
                            }
                        } else {
                            blockName = string.Empty;
                        }
                        BlockInfo info = new BlockInfo() {
                            PartGuid = p.PartGuid,
                            BlockName = blockName,
                            DWGPath = pDWGFullPath,
                            IsEmpty = catalogBTR == null,
                            PreviewImagePath = previewImagePath,
                            PartFamilyPreviewImagePath = partFamily.BlockFamilyPreviewImagePath,
                            Size = wrapper.GetCatalogPartSizeDisplayStr(p.PartGuid, false)
                        };
                        m_currentBlockInfoDic[p.PartGuid] = info;

                    }
                    tr.Commit();
                }

                db.Dispose();
            }


        }
        /// <summary>
        /// Scans xdata for an ASCII string equal to BLOCK_NAME and copies the next ASCII string
        /// into name. Returns true when the marker was found, even if no value follows it, in which
        /// case name keeps its input. Example: [BLOCK_NAME, Gate] sets name to Gate.
        /// </summary>
        private bool GetBlockNameInXdata(ResultBuffer xdata, ref string name) {
            if (xdata == null) return false;

            var datas = xdata.AsArray();
            if (datas == null || datas.Length == 0) return false;
            const string BLKNAME = "BLOCK_NAME";
            bool bFind = false;
            foreach (var data in datas) {
                if (data.TypeCode == (int)DxfCode.ExtendedDataAsciiString && data.Value.ToString() == BLKNAME) {
                    bFind = true;
                } else if (bFind && data.TypeCode == (int)DxfCode.ExtendedDataAsciiString) {
                    name = data.Value.ToString();
                    break;
                }
            }
            return bFind;
        }
        /// <summary>
        /// Replaces the target's xdata with a buffer holding every typed value of the source; any
        /// exception while copying is swallowed.
        /// </summary>
        private void CopyXdata(BlockTableRecord sourceBtr, BlockTableRecord targeBtr) {
            if (sourceBtr == null || sourceBtr.XData == null) return;
            try {
                ResultBuffer xdata = new ResultBuffer();
                foreach (var item in sourceBtr.XData.AsArray()) {
                    xdata.Add(item);
                }
                targeBtr.XData = xdata;
            } catch { }
        }
        /// <summary>
        /// Rewrites the BLOCK_NAME pair and returns false if anything throws. Without xdata it
        /// creates a buffer holding just the marker and name; otherwise it rebuilds the buffer
        /// without the marker and the value right after it, and appends a new pair only when name
        /// is not blank, so a blank name removes the entry.
        /// </summary>
        private bool SetBlockNameInXdata(BlockTableRecord btr, string name) {
            if (btr == null) return false;
            const string BLKNAME = "BLOCK_NAME";
            try {
                if (btr.XData == null) {
                    btr.XData = new ResultBuffer(
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, BLKNAME),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, name)
                    );
                } else {
                    var rb = btr.XData;
                    var datas = rb.AsArray();
                    rb = new ResultBuffer();
                    bool bFind = false;
                    // Example: [A, BLOCK_NAME, Old, B] with name New becomes [A, B, BLOCK_NAME,
                    // New].
                    foreach (var data in datas) {
                        if (data.TypeCode == (int)DxfCode.ExtendedDataAsciiString && data.Value.ToString() == BLKNAME) {
                            bFind = true;
                            continue;
                        } else if (bFind) {
                            bFind = false;
                            continue;
                        }
                        rb.Add(data);
                    }
                    if (!string.IsNullOrWhiteSpace(name)) {
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, BLKNAME));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, name));
                    }
                    btr.XData = rb;
                }
                return true;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// Returns the parts of CurrentPartList whose GUID appears in guids, or null when either
        /// list is null or empty.
        /// </summary>
        private List<Part> getPartByPartsGUID(string[] guids) {
            if (CurrentPartList == null || CurrentPartList.Count == 0
                || guids == null || guids.Length == 0) {
                return null;
            }
            return CurrentPartList.Where(p => guids.Contains(p.PartGuid)).ToList();
        }

        /// <summary>
        /// set data grid rows 
        /// </summary>
        /// <param name="rows">data grid rows</param>
        public void SetRows(ArrayList rows) {
            // Catalog-only: mirrors rows selected in a data grid in this list. Spec mode, empty
            // rows and the two different-geometry-name types do nothing, and a family with a
            // single part simply selects that part.
            if (rows == null || rows.Count == 0 || IsSpec) {
                return;
            }

            if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassDiffGeoName
                || m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eDiffClassDiffGeoName) {
                return;
            }

            if (CurrentPartList.Count == 1) {
                this.SelectPartByPartGuid(CurrentPartList[0].PartGuid);
                return;
            }

            List<string> partSizes = new List<string>();
            foreach (var r in rows) {
                // Any row that is not a CatalogPartRow, or that has a Quantity column, cancels the
                // whole sync without changing the selection; otherwise each row's size value is
                // collected.
                if (!(r is CatalogPartRow row) || row.Contains("Quantity")) {
                    return;
                }
                var size = row.PropertyValue(HelperUtils.Size).ToString();
                partSizes.Add(size);
            }
            this.SelectPartBySize(partSizes);
        }
        /// <summary>
        /// Selects every row whose Size is in partSizes. The old selection is cleared with the
        /// handler detached, but each SelectedItems.Add runs with it attached, so the panel follows
        /// the new selection; with no matches the current selection stays.
        /// </summary>
        private void SelectPartBySize(List<string> partSizes) {
            List<ISizeItem> selectedItems = new List<ISizeItem>();
            foreach (ISizeItem sizeItem in PartSizeListView.Items) {
                if (partSizes.Contains(sizeItem.Size)) {
                    selectedItems.Add(sizeItem);
                }
            }
            if (selectedItems.Count > 0) {
                PartSizeListView.SelectionChanged -= ListView_SelectionChanged;
                PartSizeListView.SelectedItems.Clear();
                PartSizeListView.SelectionChanged += ListView_SelectionChanged;
                foreach (ISizeItem sizeItem in selectedItems) {
                    PartSizeListView.SelectedItems.Add(sizeItem);
                }
            }
        }
        /// <summary>
        /// Selects the first row carrying this PartGuid and scrolls it into view; the assignment
        /// goes through the selection handler.
        /// </summary>
        private void SelectPartByPartGuid(string partGuid) {
            foreach (ISizeItem sizeItem in PartSizeListView.Items) {
                if (sizeItem.PartGuid == partGuid) {
                    PartSizeListView.SelectedItem = sizeItem;
                    this.PartSizeListView.ScrollIntoView(sizeItem);
                    break;
                }
            }
        }
        /// <summary>
        /// Returns the selected rows as ISizeItem. When nothing is selected but rows exist, row 0
        /// is selected first, and that assignment raises SelectionChanged if the handler is
        /// attached.
        /// </summary>
        private List<ISizeItem> GetCurrentListSelectedItems() {
            IList list = PartSizeListView.SelectedItems;
            if (list == null) {
                return null;
            }
            if (list.Count == 0) {
                if (PartSizeListView.Items.Count > 0) {
                    PartSizeListView.SelectedIndex = 0;
                    list = PartSizeListView.SelectedItems;
                }
            }
            List<ISizeItem> sizeItems = new List<ISizeItem>();
            foreach (var item in list) {
                if (item is ISizeItem sizeItem) {
                    sizeItems.Add(sizeItem);
                }
            }

            return sizeItems;
        }
        /// <summary>
        /// Size strings of the selected rows, or null when there are none; like
        /// GetCurrentListSelectedItems it may select row 0.
        /// </summary>
        public List<string> GetSelectedSizeList() {
            List<ISizeItem> sizeItems = GetCurrentListSelectedItems();
            if (sizeItems == null || sizeItems.Count == 0) {
                return null;
            }
            List<string> sizeList = new List<string>();
            foreach (ISizeItem sizeItem in sizeItems) {
                sizeList.Add(sizeItem.Size);
            }
            return sizeList;
        }

        /// <summary>
        /// Refreshes the text of the selected rows after size values change: each selected row of
        /// the domain's item type is rebuilt with the first family's current catalog display
        /// string, put back at its old position, the list re-sorted and the rebuilt rows
        /// reselected, all with the selection handler detached. Nothing happens when no row is
        /// selected.
        /// </summary>
        public void UpdatePartSizeListView() {

            int idx = PartSizeListView.SelectedIndex;
            if (idx < 0) return;

            try {
                PartSizeListView.SelectionChanged -= ListView_SelectionChanged;
                bool bBlockBased = m_domain == FamilyType.eBlockBased;
                // dynamic lets one loop handle SizeGridViewItem and SizeListItem lists alike;
                // which type is used follows m_domain.
                dynamic oldItems;
                dynamic newItems;
                if (bBlockBased) {
                    oldItems = new List<SizeGridViewItem>();
                    newItems = new List<SizeGridViewItem>();
                } else {
                    oldItems = new List<SizeListItem>();
                    newItems = new List<SizeListItem>();
                }

                foreach (var item in PartSizeListView.SelectedItems) {
                    if (bBlockBased) {
                        if (item is SizeGridViewItem gviewItem) {
                            oldItems.Add(gviewItem);
                        }
                    } else {
                        if (item is SizeListItem listItem) {
                            oldItems.Add(listItem);
                        }
                    }

                }

                PartFamilyWrapper wrapper = m_CurrentPartFamilyWrapperDic.First().Value;

                foreach (dynamic data in oldItems) {
                    string partGuid = data.PartGuid;
                    idx = PartSizeListView.Items.IndexOf(data);
                    string size = wrapper.GetCatalogPartSizeDisplayStr(partGuid, true);
                    dynamic newItem;
                    if (bBlockBased) {
                        // Grid rows keep their Model and validity flags; list rows are rebuilt as
                        // valid.
                        newItem = new SizeGridViewItem(size, data.Model, data.IsPartPropsValid, partGuid);
                    } else {
                        newItem = new SizeListItem(size, partGuid, true);
                    }

                    if (newItem != data) {
                        PartSizeListView.Items.Remove(data);
                        PartSizeListView.Items.Insert(idx, newItem);
                        newItems.Add(newItem);
                    } else {
                        newItems.Add(data);
                    }
                    // Sorting and reselecting run inside the loop, so each rebuilt row is placed
                    // by size before the next row's index is looked up.
                    SortSize(PartSizeListView.Items);

                    foreach (dynamic item in newItems) {
                        PartSizeListView.SelectedItems.Add(item);
                    }

                }

            } finally {
                PartSizeListView.SelectionChanged += ListView_SelectionChanged;
            }

            ResizePartSizeListView();
        }

        private void PartSizeListView_SizeChanged(object sender, SizeChangedEventArgs e) {

            ResizePartSizeListView();
        }
        /// <summary>
        /// Sizes the first column to fit the longest DisplaySize by character count, starting from
        /// 100 units and subtracting the scrollbar width when the rows likely overflow, judged by a
        /// fixed row height of 17.9. Example: 10 rows need 179 units, so a list 150 units high
        /// loses the scrollbar width; text measured wider than what remains sets the column to text
        /// width plus 5. The second column is fixed at 20.
        /// </summary>
        private void ResizePartSizeListView() {
            if (PartSizeListView.Items == null || PartSizeListView.Items.Count == 0) {
                return;
            }
            double column1Width = 100;

            string longestSize = string.Empty;
            double lineHeight = 17.9;
            if (PartSizeListView.ActualHeight < lineHeight * PartSizeListView.Items.Count) {
                column1Width -= SystemParameters.VerticalScrollBarWidth;
            }
            foreach (ISizeItem item in PartSizeListView.Items) {
                if (item.DisplaySize.Length > longestSize.Length) {
                    longestSize = item.DisplaySize;
                }
            }

            // Measures with the list's own font family and size at the list's DPI, so the width
            // matches what the list renders.
            FormattedText ft = new FormattedText(longestSize, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface(PartSizeListView.FontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), PartSizeListView.FontSize, Brushes.Black, VisualTreeHelper.GetDpi(PartSizeListView).PixelsPerDip);


            if (ft.WidthIncludingTrailingWhitespace > column1Width) {
                column1Width = ft.WidthIncludingTrailingWhitespace + 5;
            }
            if (PartSizeListView.View is GridView gView) {
                if (gView.Columns.Count < 2) {
                    return;
                }
                gView.Columns[0].Width = column1Width;
                gView.Columns[1].Width = 20;
            }

        }

        /// <summary>
        /// Refresh the infomation of right window.
        /// </summary>
        public void RefreshPartSizeProps() {
            // Reloads the panel's data and then its displayed properties; both calls are skipped
            // while the panel does not exist.
            m_PartSizeProps?.RefreshData();
            m_PartSizeProps?.RefreshPartSizeProps();
        }
        /// <summary>
        /// Bubble sort of the rows in place by their ToString text, swapping neighbours when
        /// SizeExpressionCompare returns 1. If a comparison throws, a left-hand row whose text is
        /// undefined (any case) is swapped right, so such rows drift to the end. Example, assuming
        /// 1 is returned when the left size is larger: [2, undefined, 1] becomes [2, 1, undefined]
        /// in the first pass and [1, 2, undefined] in the second.
        /// </summary>
        private void SortSize(ItemCollection itemCollection) {
            for (int i = 0; i < itemCollection.Count - 1; i++) {
                for (int j = 0; j < itemCollection.Count - 1 - i; j++) {
                    try {

                        if (HelperUtils.SizeExpressionCompare((itemCollection[j]).ToString(), (itemCollection[j + 1]).ToString()) == 1) {
                            object item = itemCollection[j + 1];
                            itemCollection[j + 1] = itemCollection[j];
                            itemCollection[j] = item;
                        }
                    } catch (System.Exception) {
                        if (string.Compare((itemCollection[j]).ToString(), "undefined", StringComparison.OrdinalIgnoreCase) == 0) {
                            object item = itemCollection[j + 1];
                            itemCollection[j + 1] = itemCollection[j];
                            itemCollection[j] = item;
                        }
                    }
                }
            }
        }

        public void Save() {
            m_PartSizeProps.Save();
        }
        /// <summary>
        /// Gate for selection changes: while the panel reports validation errors, the previous
        /// selection (e.RemovedItems) is restored with the handler detached and a warning is shown,
        /// so the user stays on the part with invalid values; otherwise the new selection is
        /// handled.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            if (!IsPartSizePropsValid()) {
                try {
                    PartSizeListView.SelectionChanged -= ListView_SelectionChanged;
                    PartSizeListView.SelectedItems.Clear();
                    foreach (var removedItem in e.RemovedItems) {
                        PartSizeListView.SelectedItems.Add(removedItem);
                    }
                    Helper.ShowPropertyInvalidWarning(m_SnCManager.MainWindow);
                } finally {
                    PartSizeListView.SelectionChanged += ListView_SelectionChanged;
                }


            } else {
                HanldeSelectionChanged();
            }
        }
        /// <summary>
        /// Handle PartSizeListView selection changed event.
        /// </summary>
        private void HanldeSelectionChanged() {
            // Sets the switching flag around the panel update. When the selection yields parts,
            // block info (block-based only), field permissions and then the parts are given to the
            // panel; the validity of the selected rows is refreshed in either case.
            m_isSwitchingPart = true;
            var (parts, bAllVaries) = GetCurrentListSelectedParts();

            if (parts != null && parts.Count > 0) {
                //Handle block based catalog part.
                if (m_domain == FamilyType.eBlockBased) {
                    m_PartSizeProps.SetBlockInfo(m_currentBlockInfoDic);
                }

                var (bGenearlPropFieldPermission, bLocationPropFieldPermission) = GetFieldsPermission(bAllVaries);
                m_PartSizeProps.SetFieldsPermission(bGenearlPropFieldPermission, bLocationPropFieldPermission);
                m_PartSizeProps.CurrentPartList = parts;
            }

            CheckCurrentPartValidFlag();
            m_isSwitchingPart = false;
        }

        /// <summary>
        /// Maps the selected rows to parts. The bool is true when a selected merged row lacks its
        /// size in some family (an IDS_UNDEFINED entry), which GetFieldsPermission uses to lock
        /// general fields. Returns (null, false) when nothing is selected or no wrappers are held.
        /// </summary>
        private (List<Part>, bool) GetCurrentListSelectedParts() {
            if (m_CurrentPartFamilyWrapperDic == null || m_CurrentPartFamilyWrapperDic.Count == 0
                || PartSizeListView.SelectedItems == null || PartSizeListView.SelectedItems.Count == 0) {
                return (null, false);
            }

            // Several rows of one family: all their GUIDs must still be in the family's parts,
            // otherwise no parts are returned at all.
            if (PartSizeListView.SelectedItems.Count > 1) {
                if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassSameGeoName) {

                    List<string> partGuids = new List<string>();
                    //get the specified wrapper
                    var wrapper = m_CurrentPartFamilyWrapperDic.First().Value;

                    foreach (dynamic item in PartSizeListView.SelectedItems) {
                        partGuids.Add(item.PartGuid);
                    }
                    if (wrapper.Parts.Contains(partGuids)) {
                        return (wrapper.Parts.GetPartList(partGuids), false);
                    } else {
                        return (null, false);
                    }

                } else {
                    // Several merged rows: parts are gathered from every family entry of every
                    // selected row whose family is still held; GUIDs the wrapper no longer finds
                    // are skipped.
                    List<Part> parts = new List<Part>();
                    bool bAllVaries = false;
                    foreach (dynamic item in PartSizeListView.SelectedItems) {
                        if (item.SizeDic != null) {
                            foreach (string familyguid in item.SizeDic.Keys) {
                                if (m_CurrentPartFamilyWrapperDic.ContainsKey(familyguid)) {
                                    var wrapper = m_CurrentPartFamilyWrapperDic[familyguid];
                                    if (!item.SizeDic[familyguid].Contains(Properties.Resources.IDS_UNDEFINED)) {
                                        foreach (var partGuid in item.SizeDic[familyguid]) {
                                            Part p = wrapper.Parts[partGuid];
                                            if (p != null) {
                                                parts.Add(p);
                                            }
                                        }
                                    } else {
                                        bAllVaries = true;
                                    }
                                }
                            }
                        }
                    }
                    return (parts, bAllVaries);
                }
            } else {
                // Single row: it must be of the domain's item type, otherwise no parts are
                // returned.
                dynamic item = null;
                if (m_domain == FamilyType.eBlockBased) {
                    item = PartSizeListView.SelectedItems[0] as SizeGridViewItem;
                } else {
                    item = PartSizeListView.SelectedItems[0] as SizeListItem;
                }
                if (item == null) {
                    return (null, false);
                }
                List<Part> list = new List<Part>();
                bool bAllVaries = false;
                if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassSameGeoName) {
                    //In this case, user can select one item whose guid is not null
                    string partGuid = item.PartGuid;
                    var wrapper = m_CurrentPartFamilyWrapperDic.First().Value;
                    if (wrapper.Parts.Contains(partGuid)) {
                        list.Add(wrapper.Parts[partGuid]);
                    }
                } else {
                    //In this case, user can select one item whose dic contains keys for all wrappers
                    if (item.SizeDic == null) {
                        return (null, false);
                    }
                    foreach (string partFamilyGUID in item.SizeDic.Keys) {
                        if (!item.SizeDic[partFamilyGUID].Contains(Properties.Resources.IDS_UNDEFINED)) {
                            if (m_CurrentPartFamilyWrapperDic.ContainsKey(partFamilyGUID)) {
                                var wrapper = m_CurrentPartFamilyWrapperDic[partFamilyGUID];
                                foreach (var partGUID in item.SizeDic[partFamilyGUID]) {
                                    Part p = wrapper.Parts[partGUID];
                                    if (p != null) {
                                        list.Add(p);
                                    }
                                }
                            }
                        } else {
                            bAllVaries = true;
                        }
                    }
                }

                return (list, bAllVaries);
            }
        }

        /// <summary>
        /// Returns (lock general fields, lock location fields), where true means locked, as the
        /// comments below state. Several rows: one family locks nothing, merged families lock
        /// general fields only when a size is missing in some family. One row: for one family
        /// bAllVaries is false, so nothing is locked; same class with different geometry also locks
        /// location; different class locks both. Locking general fields always locks location too.
        /// </summary>
        private (bool, bool) GetFieldsPermission(bool bAllVaries) {
            bool bGenearlField = false;
            bool bLocationField = false;
            if (PartSizeListView.SelectedItems.Count > 1) {
                if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassSameGeoName) {
                    //All selected parts can be edited
                } else {
                    //multiple items selected requires exactly consistency of all selected items
                    bGenearlField = bAllVaries;
                }
            } else {
                //one item selected

                if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassSameGeoName) {
                    //All selected part can be edited
                    bGenearlField = bAllVaries;
                } else if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassDiffGeoName) {
                    //Common property can be edited, location property cannot be edited
                    bGenearlField = bAllVaries;
                    bLocationField = true;
                } else if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eDiffClassDiffGeoName) {
                    //Common and Location proerty cannot be edited
                    bGenearlField = true;
                    bLocationField = true;
                }
            }

            if (bGenearlField) {
                //disable modifying of both fields is equivalent to prohibit editing of all fields.
                bLocationField = true;
            }

            return (bGenearlField, bLocationField);
        }

        /// <summary>
        /// Replace block frame to catalog.
        /// </summary>
        private void ChangeBLKDWG() {
            // Lets the user take block definitions for the selected parts from another DWG.
            // Pending wrapper edits are committed first, then a file is chosen; it needs a
            // companion file with .xml appended to its full name, so Valves.dwg needs
            // Valves.dwg.xml, otherwise a message is shown and nothing changes.
            if (m_CurrentPartFamilyWrapperDic == null || m_CurrentPartFamilyWrapperDic.Count == 0) {
                return;
            }

            var wrapper = m_CurrentPartFamilyWrapperDic.Values.First();

            if (wrapper.IsModified) {
                wrapper.Update(false);
            }
            OpenFileDialog blockEditDlg = new OpenFileDialog();
            blockEditDlg.Filter = Properties.Resources.IDS_CATALOG_PROPERTIES_BROWSER_FILTER;
            blockEditDlg.RestoreDirectory = true;
            if (blockEditDlg.ShowDialog().Value) {
                //File name
                if (!File.Exists(blockEditDlg.FileName + ".xml")) {
                    MessageBox.Show(Properties.Resources.IDS_CE_PLANT_CONVERT);
                    return;
                }
                var dwgFile = blockEditDlg.FileName;

                // The first selected part decides the port count passed to the selection window;
                // ValveActuator parts pass 0 ports.
                var (listSelParts, bAllVaries) = GetCurrentListSelectedParts();
                if (listSelParts == null || listSelParts.Count == 0) {
                    return;
                }
                Part? selPart = listSelParts[0];
                int numOfport = selPart.Ports.Count;
                if (string.Compare(selPart.PartType, "ValveActuator", StringComparison.OrdinalIgnoreCase) == 0) {
                    numOfport = 0;
                }

                // The window receives the shared block info dictionary and records picks in each
                // entry's NewBlockInfo; nothing is written to disk at this point.
                SelectBlockDefinitionWindow win = new SelectBlockDefinitionWindow(dwgFile, numOfport, wrapper, m_currentBlockInfoDic) {
                    ShowInTaskbar = false,
                    Owner = m_SnCManager.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                var result = win.ShowDialog();
                if (result.Value) {
                    // Any entry with a NewBlockInfo, including picks from earlier runs, marks
                    // every shown family and its catalog file as modified, and the matching grid
                    // rows as modified with Model set to true, which ValidateBlockInfo checks
                    // before saving.
                    var bChanged = m_currentBlockInfoDic.Values.Where(p => p.NewBlockInfo != null).Select(p => p.PartGuid).ToList();
                    if (bChanged.Any()) {
                        foreach (var w in m_CurrentPartFamilyWrapperDic.Values) {
                            w.IsModified = true;
                            w.PartFamily.CatalogFile.CatalogModified = true;
                        }
                        foreach (SizeGridViewItem vitem in PartSizeListView.Items) {
                            if (bChanged.Contains(vitem.PartGuid)) {
                                vitem.IsModified = true;
                                vitem.Model = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// False as soon as one grid row has Model false, such as a row that never received a
        /// block; every row must be a SizeGridViewItem here.
        /// </summary>
        private bool ValidateBlockInfo() {
            bool result = true;
            foreach (SizeGridViewItem item in PartSizeListView.Items) {
                if (!item.Model) {
                    return false;
                }
            }
            return result;
        }
        /// <summary>
        /// Lets the panel finish its map property handling before a save.
        /// </summary>
        public void ProcessMapPropsBeforeSave() {
            m_PartSizeProps?.HandleMapPropsBeforeSave();
        }

        /// <summary>
        /// Handle the block info before saving the catalog.
        /// </summary>
        /// <returns></returns>
        public bool ProcessBLKInfoBeforeSave() {
            // Pre-save step for block-based families: every row needs a block, then for a first
            // family that is not a pipe family the family DWG is built from scratch when the
            // family is new, or patched when some part has a new block pick. Returns false only
            // when validation or the DWG work fails.
            if (!ValidateBlockInfo()) {
                MessageBox.Show(Properties.Resources.IDS_SAVETOCATALOG_PART_SIZES_NO_BLOCK);
                return false;
            }
            var wrapper = m_CurrentPartFamilyWrapperDic.First().Value;
            //if blockinfo exist second preview image we must extract the block defination and generate preview image again.

            bool bChanged = m_currentBlockInfoDic.Values.Any(p => p.NewBlockInfo != null);

            bool bNewCreat = wrapper.PartFamily.IsNewCreated;
            // for pipe family , do nothing.
            bool result = true;
            if (!wrapper.PartFamily.IsPipe) {
                if (bNewCreat) {
                    result = GenerateFamilyDwgAndImage(wrapper, true);
                } else if (bChanged) {
                    result = GenerateFamilyDwgAndImage(wrapper, false);
                }
            }
            return result;
        }
        /// <summary>
        /// Writes block picks into the family DWG under the support folder's DWG subfolder and part
        /// previews into a per-family folder under 200, creating folders as needed. A missing DWG
        /// forces the full-build branch. Returns true early when no entry has a NewBlockInfo, and
        /// false when the support folder or the existing DWG cannot be opened.
        /// </summary>
        private bool GenerateFamilyDwgAndImage(PartFamilyWrapper wrapper, bool bNewCreatFamilyDwg) {
            using (UnifiedLogger logger = new UnifiedLogger()) {
                var partFamily = wrapper.PartFamily;
                var catalogFilePath = partFamily.CatalogFile.FileName;
                var xmlSupportFolderPath = string.Empty;
                if (!Helper.GetCatalogSupportDirectory(catalogFilePath, ref xmlSupportFolderPath)) {
                    if (!Helper.CreateCatalogSupportFolder(string.Empty, catalogFilePath)) {
                        return false;
                    }
                    if (!Helper.GetCatalogSupportDirectory(catalogFilePath, ref xmlSupportFolderPath)) {
                        return false;
                    }
                }
                string DWGFolder = xmlSupportFolderPath + @"\DWG";
                string _200Folder = xmlSupportFolderPath + @"\200";
                string _200FamilyFolder = _200Folder + @"\" + partFamily.PartFamilyGUID;
                string tmpPngFile = _200FamilyFolder + @"\tmp";

                if (!Directory.Exists(DWGFolder)) {
                    Directory.CreateDirectory(DWGFolder);
                }
                if (!Directory.Exists(_200Folder)) {
                    Directory.CreateDirectory(_200Folder);
                }
                if (!Directory.Exists(_200FamilyFolder)) {
                    Directory.CreateDirectory(_200FamilyFolder);
                }

                // A fresh tmp folder under the family's preview folder holds copies of source
                // previews during the patch branch, which deletes it again at its end.
                if (Directory.Exists(tmpPngFile)) {
                    Directory.Delete(tmpPngFile, true);
                }
                Directory.CreateDirectory(tmpPngFile);
                string pDWGFullPath = DWGFolder + @"\" + partFamily.PartFamilyGUID + ".dwg";

                // Family preview path, e.g. part type Valve and family GUID G give Valve_G_200.png
                // in the 200 folder.
                string familyBlockPreviewImage = _200Folder + @"\" + partFamily.PartType
                    + "_" + partFamily.PartFamilyGUID + "_200.png";

                if (!File.Exists(pDWGFullPath)) {
                    bNewCreatFamilyDwg = true;
                }

                var bChanged = m_currentBlockInfoDic.Values.Where(p => p.NewBlockInfo != null).ToList();
                if (bChanged.Count == 0) {
                    return true;
                }

                // Full build: a new database with default objects receives a block named by the
                // part GUID for each block info entry of this family's parts, and the first pick
                // with an existing preview file also becomes the family preview image.
                if (bNewCreatFamilyDwg) {
                    bool bFamilyPreviewImageGenerated = false;
                    Database db = new Database(true, true);
                    foreach (var key in m_currentBlockInfoDic.Keys) {
                        // Only entries whose part is in CurrentPartList and belongs to this family
                        // are copied into the new DWG.
                        Part p = CurrentPartList.FirstOrDefault(p => p.PartGuid == key);
                        if (p == null) continue;
                        if (p.PartFamilyID != partFamily.PartFamilyGUID) continue;
                        var info = m_currentBlockInfoDic[key];
                        var catalogPartImagePath = _200FamilyFolder + @"\" + info.PartGuid + ".png";
                        CopyBlockDefination(info, db, catalogPartImagePath, new Dictionary<string, string>(), new Dictionary<string, string>());
                        if (!bFamilyPreviewImageGenerated && info.NewBlockInfo != null
                            && !string.IsNullOrWhiteSpace(info.NewBlockInfo.PreviewImagePath)
                            && File.Exists(info.NewBlockInfo.PreviewImagePath)) {
                            File.Copy(info.NewBlockInfo.PreviewImagePath, familyBlockPreviewImage, true);
                            bFamilyPreviewImageGenerated = true;
                        }
                    }

                    // Saved in the AC1021 DWG format; Helper's content folder cache is cleared
                    // after the file is written.
                    db.SaveAs(pDWGFullPath, DwgVersion.AC1021);
                    db.Dispose();

                    Helper.ClearContentFoldersCache();
                } else {

                    // Patch branch: previews of picks that name another part of this family are
                    // first copied to uniquely named files in tmp, because copying blocks
                    // overwrites the family's part previews, possibly including the files these
                    // picks point at. Example: when parts A and B swap blocks, A's preview is
                    // written from the tmp copy of B's before B's own preview is replaced.
                    Dictionary<string, string> tmpPreviewPNGDic = new Dictionary<string, string>();
                    foreach (var item in bChanged.Select(p => p.NewBlockInfo)) {
                        if (!string.IsNullOrWhiteSpace(item.PartGuid) && !string.IsNullOrWhiteSpace(item.PreviewImagePath)
                            && !tmpPreviewPNGDic.Keys.Contains(item.PartGuid) && File.Exists(item.PreviewImagePath)) {
                            var tmpPngPreviewFile = tmpPngFile + @"\" + Guid.NewGuid().ToString("N") + ".png";
                            File.Copy(item.PreviewImagePath, tmpPngPreviewFile, true);
                            tmpPreviewPNGDic.Add(item.PartGuid, tmpPngPreviewFile);
                        }
                    }
                    // The family DWG is opened for exclusive read and write; a read error is
                    // logged and returns false, leaving tmp in place.
                    Database db = new Database(false, true);
                    try {
                        db.ReadDwgFile(pDWGFullPath, FileOpenMode.OpenForReadAndWriteNoShare, true, null);
                    } catch (Autodesk.AutoCAD.Runtime.Exception ex) {
                        logger.Error = ex;
                        HelperUtils.PrintException(ex);
                        return false;
                    }

                    // Blocks named by in-family picks are backed up under random names before any
                    // is replaced, so swaps still find their source. Example: A takes B's block
                    // and B takes A's; backups T_B and T_A are made, A is rebuilt from T_B and B
                    // from T_A, then both backups are erased.
                    var bNewBlockInfo = bChanged.Select(p => p.NewBlockInfo).Where(p => !string.IsNullOrWhiteSpace(p.PartGuid)).ToArray();

                    var tmpBlockMapping = TemporaryBackupBlockComonents(db, bNewBlockInfo.Select(p => p.PartGuid).ToArray());

                    foreach (var info in bChanged) {
                        var catalogPartImagePath = _200FamilyFolder + @"\" + info.PartGuid + ".png";
                        CopyBlockDefination(info, db, catalogPartImagePath, tmpBlockMapping, tmpPreviewPNGDic);
                    }
                    if (tmpBlockMapping.Count > 0) {
                        DeleteTemporaryBlockComonents(db, tmpBlockMapping.Values.ToArray());
                    }
                    // Save writes back to the file the database was read from.
                    db.Save();
                    db.Dispose();

                    if (Directory.Exists(tmpPngFile)) {
                        Directory.Delete(tmpPngFile, true);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Clears the panel's preview and raises ImgEdit_Repreview so listeners can redraw their
        /// previews.
        /// </summary>
        private void CleanPreviewDisplayImage() {
            m_PartSizeProps.CleanPreviewDisplayImage();
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.ImgEdit_Repreview, new RootEventArgsData()));
        }

        /// <summary>
        /// For each part GUID with a block in familyDB, creates a new record, deep-clones the
        /// original's entities into it, copies its xdata and names it with a fresh GUID. Returns a
        /// map from original name to backup name; parts without a block, or whose copy throws, are
        /// left out, and CopyBlockDefination returns false for picks that name them.
        /// </summary>
        private Dictionary<string, string> TemporaryBackupBlockComonents(Database familyDB, string[] partGuids) {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (partGuids == null || partGuids.Length == 0) {
                return result;
            }

            using (Transaction tr = familyDB.TransactionManager.StartTransaction()) {
                var btDest = tr.GetObject(familyDB.BlockTableId, OpenMode.ForWrite) as BlockTable;

                foreach (var part in partGuids) {
                    if (btDest.Has(part)) {
                        var preBlockId = btDest[part];
                        if (preBlockId.IsNull || !preBlockId.IsValid) { continue; }
                        var preBtr = tr.GetObject(preBlockId, OpenMode.ForRead) as BlockTableRecord;
                        try {
                            BlockTableRecord btr = new BlockTableRecord();
                            var blockId = btDest.Add(btr);
                            tr.AddNewlyCreatedDBObject(btr, true);

                            var idMap = new IdMapping();
                            idMap.DestinationDatabase = familyDB;
                            ObjectIdCollection ids = new ObjectIdCollection();
                            foreach (var id in preBtr) {
                                ids.Add(id);
                            }
                            // DeepCloneObjects clones within one database, with the new record as
                            // owner of the cloned entities.
                            familyDB.DeepCloneObjects(ids, blockId, idMap, false);
                            CopyXdata(preBtr, btr);

                            btr.Name = Guid.NewGuid().ToString();

                            result[part] = btr.Name;
                        } catch { continue; }

                    }
                }
                tr.Commit();
            }
            return result;
        }

        /// <summary>
        /// Erases the backup records by name in one transaction; names not found are skipped.
        /// </summary>
        private void DeleteTemporaryBlockComonents(Database familyDB, string[] ids) {
            if (ids == null || ids.Length == 0) {
                return;
            }
            using (Transaction tr = familyDB.TransactionManager.StartTransaction()) {
                var btDest = tr.GetObject(familyDB.BlockTableId, OpenMode.ForWrite) as BlockTable;

                foreach (var part in ids) {
                    if (btDest.Has(part)) {
                        var preBlockId = btDest[part];
                        if (preBlockId.IsNull || !preBlockId.IsValid) { continue; }
                        var preBtr = tr.GetObject(preBlockId, OpenMode.ForWrite) as BlockTableRecord;
                        preBtr.Erase();
                    }
                }
                tr.Commit();
            }
        }
        /// <summary>
        /// Replaces the block named by blockInfo.PartGuid with the one its NewBlockInfo points at,
        /// then updates the part's preview PNG. A pick with a PartGuid copies from that part's
        /// backup record in familyDB; a pick without one wblock-clones the block named BlockName
        /// from the pick's DWG. Returns false when there is no pick or its source cannot be found.
        /// </summary>
        private bool CopyBlockDefination(BlockInfo blockInfo, Database familyDB, string catalogPartImagePath,
            Dictionary<string, string> tmpBlockMapping, Dictionary<string, string> sourcePreviewImagePathDic) {
            using (UnifiedLogger logger = new UnifiedLogger()) {

                BlockInfo b = blockInfo.NewBlockInfo;
                if (b == null || familyDB == null) {
                    return false;
                }
                if (!string.IsNullOrWhiteSpace(b.PartGuid)) {
                    if (!tmpBlockMapping.ContainsKey(b.PartGuid)) {
                        return false;
                    }
                    var key = tmpBlockMapping[b.PartGuid];

                    using (Transaction tr = familyDB.TransactionManager.StartTransaction()) {
                        var btDest = tr.GetObject(familyDB.BlockTableId, OpenMode.ForWrite) as BlockTable;
                        if (!btDest.Has(key)) { return false; }
                        var preBlockId = btDest[key];
                        if (preBlockId.IsNull || !preBlockId.IsValid) { return false; }
                        var preBtr = tr.GetObject(preBlockId, OpenMode.ForRead) as BlockTableRecord;
                        try {
                            // The old record of that name is erased before the new one is named,
                            // because block names within a block table must be unique.
                            if (btDest.Has(blockInfo.PartGuid)) {
                                var id = btDest[blockInfo.PartGuid];
                                if (!id.IsNull && id.IsValid) {
                                    (tr.GetObject(id, OpenMode.ForWrite) as BlockTableRecord).Erase();
                                }
                            }
                            BlockTableRecord btr = new BlockTableRecord();
                            var blockId = btDest.Add(btr);
                            tr.AddNewlyCreatedDBObject(btr, true);

                            var idMap = new IdMapping();
                            idMap.DestinationDatabase = familyDB;
                            ObjectIdCollection ids = new ObjectIdCollection();
                            foreach (var id in preBtr) {
                                ids.Add(id);
                            }
                            familyDB.DeepCloneObjects(ids, blockId, idMap, false);
                            btr.Name = blockInfo.PartGuid;
                            string name = string.Empty;
                            // BLOCK_NAME xdata keeps the pick's block name only when the pick has
                            // both a preview and a name; otherwise an empty name is passed, which
                            // removes the pair from the xdata copied over from the backup.
                            if (!string.IsNullOrWhiteSpace(b.PreviewImagePath) && !string.IsNullOrWhiteSpace(b.BlockName)) {
                                name = b.BlockName;
                            }
                            CopyXdata(preBtr, btr);

                            SetBlockNameInXdata(btr, name);

                        } catch {
                            return false;
                        }
                        tr.Commit();
                    }
                } else {

                    var name = string.IsNullOrWhiteSpace(b.PartGuid) ? b.BlockName : b.PartGuid;
                    if (string.IsNullOrWhiteSpace(b.DWGPath) || string.IsNullOrWhiteSpace(name)) {
                        return false;
                    }

                    Database sourceDB = new Database(false, true);
                    try {
                        sourceDB.ReadDwgFile(b.DWGPath, FileOpenMode.OpenTryForReadShare, true, null);
                    } catch (Autodesk.AutoCAD.Runtime.Exception ex) {
                        logger.Error = ex;
                        HelperUtils.PrintException(ex);
                        return false;
                    }

                    ObjectId id = ObjectId.Null;
                    using (Transaction tr = sourceDB.TransactionManager.StartTransaction()) {
                        var btSour = tr.GetObject(sourceDB.BlockTableId, OpenMode.ForRead) as BlockTable;
                        // Looks up the source block id in a short read transaction; a missing name
                        // returns false.
                        if (btSour.Has(name)) {
                            id = btSour[name];
                        }
                        tr.Commit();
                    }
                    if (id.IsNull || !id.IsValid) {
                        return false;
                    }

                    using (Transaction tr = familyDB.TransactionManager.StartTransaction()) {
                        var objectIdCollection = new ObjectIdCollection();
                        objectIdCollection.Add(id);
                        // Undo recording in the target is off while cloning;
                        // DuplicateRecordCloning.Ignore keeps an existing record of the same name
                        // in familyDB rather than overwriting it, and the id mapping is then asked
                        // for the cloned id.
                        familyDB.DisableUndoRecording(true);

                        IdMapping iMap = new IdMapping();
                        sourceDB.WblockCloneObjects(objectIdCollection, familyDB.BlockTableId,
                            iMap, DuplicateRecordCloning.Ignore, false);
                        familyDB.DisableUndoRecording(false);
                        ObjectId clonedId = ObjectId.Null;
                        if (iMap.Contains(id)) {
                            clonedId = iMap.Lookup(id).Value;
                        }
                        iMap.Dispose();
                        objectIdCollection.Dispose();

                        // Renaming happens only for a valid clone and a non-empty part GUID;
                        // otherwise the clone keeps its source name.
                        if (!clonedId.IsNull && clonedId.IsValid && !string.IsNullOrEmpty(blockInfo.PartGuid)) {
                            var btDest = tr.GetObject(familyDB.BlockTableId, OpenMode.ForRead) as BlockTable;
                            ObjectId oldId = ObjectId.Null;
                            if (btDest.Has(blockInfo.PartGuid)) {
                                oldId = btDest[blockInfo.PartGuid];
                                if (!oldId.IsNull && oldId.IsValid) {
                                    (tr.GetObject(oldId, OpenMode.ForWrite) as BlockTableRecord).Erase();
                                }
                            }
                            var btr = (tr.GetObject(clonedId, OpenMode.ForWrite) as BlockTableRecord);
                            btr.Name = blockInfo.PartGuid;

                            string name2 = string.Empty;
                            if (!string.IsNullOrWhiteSpace(b.PreviewImagePath) && !string.IsNullOrWhiteSpace(b.BlockName)) {
                                name2 = b.BlockName;
                            }

                            SetBlockNameInXdata(btr, name2);
                        }
                        tr.Commit();
                    }
                    sourceDB.Dispose();
                }
                // The preview source is the tmp copy for in-family picks and the pick's own
                // preview path otherwise. A pick without a preview deletes the part's existing
                // PNG; otherwise the source is copied over it.
                var png = string.Empty;
                if (!string.IsNullOrWhiteSpace(b.PartGuid) && sourcePreviewImagePathDic.Keys.Contains(b.PartGuid)) {
                    png = sourcePreviewImagePathDic[b.PartGuid];
                } else {
                    png = b.PreviewImagePath;
                }

                if (string.IsNullOrWhiteSpace(b.PreviewImagePath)) {
                    if (File.Exists(catalogPartImagePath)) {
                        File.Delete(catalogPartImagePath);
                    }
                } else {
                    File.Copy(png, catalogPartImagePath, true);
                }


                return true;
            }
        }
        /// <summary>
        /// Asks listeners to open size management: Part_ImgSize in spec mode, ImgEdit_PartSize in
        /// catalog mode.
        /// </summary>
        private void ManageSizeBtn_Click(object sender, RoutedEventArgs e) {
            if (IsSpec) {
                this.m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.Part_ImgSize, new RootEventArgsData()));
            } else {
                this.m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.ImgEdit_PartSize, new RootEventArgsData()));
            }
        }

        /// <summary>
        /// Validation errors from the panel mark the selected rows invalid, except while a
        /// selection switch is rebinding the panel.
        /// </summary>
        private void OnValidationError(object sender, ValidationErrorEventArgs e) {
            if (!m_isSwitchingPart) {
                SetCurrentPartValid(false);
            }
        }

        /// <summary>
        /// Check current part that selected in the listview whether valid or not and set attribute of signle param object.
        /// </summary>
        public void CheckCurrentPartValidFlag() {
            // Applies the panel's current validation state to the selected rows and the tracked
            // invalid parts.
            bool bValid = IsPartSizePropsValid();
            SetCurrentPartValid(bValid);
        }

        /// <summary>
        /// for each tested controls, get the errors from validation errors and check whether error exist or not.
        /// </summary>
        /// <returns></returns>
        public bool IsPartSizePropsValid() {
            // Asks Helper whether the controls inside PartSizePropsGrid are free of validation
            // errors.
            return Helper.IsControlValid(PartSizePropsGrid);
        }

        /// <summary>
        /// Marks the selected rows with isValid, selecting row 0 first if none is selected. In
        /// single-family mode an invalid result tracks the first selected part, and every tracked
        /// part not selected is re-checked through its non-general properties: its row shows the
        /// result, and parts that pass stop being tracked. Example: part P is flagged and the user
        /// moves to Q; on Q's next check P is re-checked and, if valid, unflagged.
        /// </summary>
        private void SetCurrentPartValid(bool isValid) {
            var items = GetCurrentListSelectedItems();
            if (items != null) {
                foreach (ISizeItem item in items) {
                    item.IsPartPropsValid = isValid;
                }
            }
            if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassSameGeoName) {
                if (!isValid && items.Count > 0) {
                    if (!m_CheckErrorPartList.Any(p => p == items[0].PartGuid)) {
                        m_CheckErrorPartList.Add(items[0].PartGuid);
                    }
                }

                var wrapper = m_CurrentPartFamilyWrapperDic.FirstOrDefault().Value;
                if (wrapper == null) { return; }
                List<string> list = new List<string>();
                foreach (var partGuid in m_CheckErrorPartList) {
                    if (!items.Any(p => p.PartGuid == partGuid)) {
                        // Tracked parts without an entry in PartsNonGeneralProperties stay tracked
                        // and their rows are left unchanged.
                        if (wrapper.PartGeneralProperties == null || !wrapper.PartsNonGeneralProperties.Contains(partGuid)) {
                            continue;
                        }
                        var isValidAfter = wrapper.PartsNonGeneralProperties[partGuid].Check();
                        if (isValidAfter) {
                            list.Add(partGuid);
                        }
                        foreach (ISizeItem item in PartSizeListView.Items) {
                            if (item.PartGuid == partGuid) {
                                item.IsPartPropsValid = isValidAfter;
                                break;
                            }
                        }
                    }
                }
                if (list.Any()) {
                    foreach (string s in list) {
                        m_CheckErrorPartList.Remove(s);
                    }
                }
            }
        }

        // toolbar button
        private void Add_Button_Click(object sender, RoutedEventArgs e) {
            // Single-family only: attaches a new part based on the family's SiblingPart and
            // appends its row; the new row starts invalid and is tracked until a check passes.
            if (m_PartFamilyMultiSelectType != PartFamilyMultiSelectType.eSameClassSameGeoName) {
                return;
            }
            var wrapper = m_CurrentPartFamilyWrapperDic.First().Value;

            Part part = wrapper.PartFamily.SiblingPart;
            Part newPart = null;
            wrapper.AttachNewPart(part, false, null, out newPart);

            AddNewPart2List(newPart, wrapper.GetCatalogPartSizeDisplayStr(newPart.PartGuid), wrapper);

            ResizePartSizeListView();
        }
        // toolbar button
        private void Remove_Button_Click(object sender, RoutedEventArgs e) {
            // Removes the parts behind the selected rows after the user confirms: pending wrapper
            // edits are committed, each part is detached from its wrapper (and in spec mode also
            // removed from the spec file, with the wrapper updated at once), then the rows are
            // removed and the panel cleared. Afterwards a row near the old position is reselected
            // and save events are raised.
            if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassDiffGeoName
                || m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eDiffClassDiffGeoName) {
                return;
            }
            var fileName = m_CurrentPartFamilyWrapperDic?.FirstOrDefault().Value?.PartFamily?.FileName;
            if (!Helper.ShowPartsRemoveWarning(fileName, m_SnCManager.MainWindow, IsSpec)) {
                return;
            }

            if (this.PartSizeListView.SelectedItems.Count <= 0) {
                return;
            }
            this.Cursor = Cursors.Wait;
            // Remembered so SetPartListStatus reselects the same position after removal; reset to
            // -1 at the end.
            m_preSelectIdx = this.PartSizeListView.SelectedIndex;
            PartFamily selPartFamily;

            using (UnifiedLogger logger = new UnifiedLogger()) {
                try {
                    var wrapper = m_CurrentPartFamilyWrapperDic.First().Value;
                    if (wrapper == null) {
                        return;
                    }
                    if (wrapper.IsModified) {
                        wrapper.Update(false);
                    }

                    // Detached for the whole removal so removing parts and rows pushes nothing to
                    // the panel; the finally block reattaches it even when an error is logged.
                    this.PartSizeListView.SelectionChanged -= ListView_SelectionChanged;
                    List<ISizeItem> items = new List<ISizeItem>();
                    foreach (ISizeItem item in this.PartSizeListView.SelectedItems) {
                        // Single-family rows carry a PartGuid and merged rows carry SizeDic, whose
                        // family lists are walked the same way; a row that has both is handled by
                        // both paths.
                        if (item.PartGuid != null) {
                            var part = wrapper.Parts[item.PartGuid];
                            CurrentPartList.Remove(part);
                            if (IsSpec) {
                                wrapper.DetachPart(part);
                                Helper.RemovePartFromSpec(wrapper.PartFamily?.SpecFile, part);
                                wrapper.Update(false);
                            } else
                                wrapper.DetachPart(part);
                        }
                        if (item.SizeDic != null) {
                            foreach (string keyFamilyGUID in item.SizeDic.Keys) {
                                var w = m_CurrentPartFamilyWrapperDic[keyFamilyGUID];
                                if (w == null) {
                                    continue;
                                }
                                foreach (string partGuid in item.SizeDic[keyFamilyGUID]) {
                                    var part = w.Parts[partGuid];
                                    CurrentPartList.Remove(part);
                                    if (IsSpec) {
                                        w.DetachPart(part);
                                        Helper.RemovePartFromSpec(w.PartFamily?.SpecFile, part);
                                        w.Update(false);
                                    } else
                                        w.DetachPart(part);
                                }
                            }
                        }
                        items.Add(item);
                    }
                    // Rows are removed after the loop, because removing them from Items while
                    // enumerating SelectedItems would change the collection being enumerated.
                    foreach (var item in items) {
                        PartSizeListView.Items.Remove(item);
                    }
                    m_PartSizeProps.ClearFields();
                    this.PartSizeListView.SelectedIndex = -1;

                } catch (System.Exception ex) {
                    logger.Error = ex;
                } finally {
                    this.PartSizeListView.SelectionChanged += ListView_SelectionChanged;
                }
            }

            // Runs with the handler attached, so the reselected row reaches the panel through the
            // normal selection path.
            SetPartListStatus();
            selPartFamily = m_CurrentPartFamilyWrapperDic.First().Value.PartFamily;
            if (selPartFamily != null) {
                if (IsSpec) {
                    this.m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.Spec_SavePartFamily, new RootEventArgsData()));
                } else {
                    this.m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.Catalog_SavePartFamily, new RootEventArgsData()));
                    this.m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.ValidateAndRefreshMapProp, new StringData(selPartFamily.CatalogFile.FileName)));

                }
            }

            m_preSelectIdx = -1;
            this.Cursor = Cursors.Arrow;
        }
        // toolbar button
        private void Duplicate_Button_Click(object sender, RoutedEventArgs e) {

            // Single-family only: for each selected row whose part still exists, a new part is
            // attached based on it with AttachNewPart's flag set to true, and a row is appended;
            // these rows start invalid and are tracked like added parts.
            if (m_PartFamilyMultiSelectType != PartFamilyMultiSelectType.eSameClassSameGeoName) {
                return;
            }
            var wrapper = m_CurrentPartFamilyWrapperDic.First().Value;
            if (wrapper == null) {
                return;
            }

            foreach (ISizeItem item in this.PartSizeListView.SelectedItems) {
                var part = wrapper.Parts[item.PartGuid];
                if (part != null) {
                    Part newPart = null;
                    wrapper.AttachNewPart(part, true, null, out newPart);

                    AddNewPart2List(newPart, wrapper.GetCatalogPartSizeDisplayStr(newPart.PartGuid), wrapper);
                }
            }

        }

        /// <summary>
        /// Shared by Add and Duplicate: block-based families get an empty BlockInfo and a grid row
        /// created with block picking and validity both false, others get a list row with the size
        /// and display strings. The GUID is tracked as invalid and the part added to
        /// CurrentPartList in place, which does not raise the CurrentPartList callback.
        /// </summary>
        private void AddNewPart2List(Part newPart, string sizeDisplayStr, PartFamilyWrapper pfw) {
            dynamic newItem;
            if (m_domain == FamilyType.eBlockBased) {
                BlockInfo info = new BlockInfo() {
                    PartGuid = newPart.PartGuid,
                    BlockName = string.Empty,
                    DWGPath = string.Empty,
                    PreviewImagePath = string.Empty,
                    IsEmpty = true,
                    PartFamilyPreviewImagePath = pfw.PartFamily.BlockFamilyPreviewImagePath
                };
                newItem = new SizeGridViewItem(sizeDisplayStr, false, false, newPart.PartGuid);
                m_currentBlockInfoDic[newPart.PartGuid]= info;
            } else {
                newItem = new SizeListItem(newPart[HelperUtils.Size].ToString(), sizeDisplayStr, newPart.PartGuid, false);
            }
            m_CheckErrorPartList.Add(newPart.PartGuid);
            PartSizeListView.Items.Add(newItem);
            CurrentPartList.Add(newPart);
        }
    }
}
