/*
 * A user control that shows and edits the properties of the part families selected in a catalog,
 * and saves those changes back to the catalog. SetCatalog must supply the catalog first. Selected
 * rows then arrive through the CurrentSelectedRows dependency property, and its change callback
 * runs SetData and then FillView. SetData resolves the rows to parts, classifies the parts'
 * geometry domain and the kind of multi-selection, and has SetPartFamily build one
 * PartFamilyWrapper per family for the family panel and the part-size list. SaveToCatalog
 * validates and preprocesses the data, then updates every wrapper inside one undo mark with
 * AutoAccept off, and raises catalog tree events. SnCManager events and embedded button clicks
 * also route into the editor dialog, the block-info processing and the valve mapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PnPLogging;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.Windows;
using Size = System.Windows.Size;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    ///     Interaction logic for CatalogPropsV2.xaml
    /// </summary>
    public partial class CatalogPropsV2 : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The change callback runs SetData before FillView, because FillView reads the
        /// CurrentPartList and PartFamilyMultiSelectType that SetData sets. A null or empty list
        /// clears the fields and disables the buttons instead.
        /// </summary>
        public static readonly DependencyProperty CurrentSelectedRowsProperty = DependencyProperty.Register(
            "CurrentSelectedRows",
            typeof(ArrayList),
            typeof(CatalogPropsV2),
            new PropertyMetadata(null,
                (obj, evg) =>
                {
                    var catalogProp = obj as CatalogPropsV2;
                    var catpartrows = catalogProp?.CurrentSelectedRows;
                    // The property pattern matches only a non-null list with at least one element,
                    // so an empty ArrayList takes the clearing branch.
                    if (catpartrows is { Count: > 0 })
                    {
                        catalogProp.SetData(catpartrows);
                        catalogProp.FillView();
                    }
                    else
                    {
                        catalogProp.ClearFields();

                        // Let child do clear
                        catalogProp.SetBtnsAbility(false);
                    }
                }));

        /// <summary>
        /// Hub for raising and receiving spec and catalog events, and the source of the main window
        /// that owns every dialog opened here; it is also handed by ref to the child views.
        /// </summary>
        private SnCManager m_SnCManager;

        /// <summary>
        /// Child view that lists the part sizes. It is created once during construction and hosted
        /// in PartSizeListGrid.
        /// </summary>
        private PartSizeList m_PartSizeListView;

        /// <summary>
        /// Catalog whose parts are shown. SetCatalog sets it, and ClearFields keeps it; while it is
        /// null, saving, undo/redo and most other actions return early.
        /// </summary>
        private CatalogFileObject m_CurCatalogFileObject;

        /// <summary>
        /// Bitmap behind the preview image; CleanPreViewImg disposes it and clears the reference.
        /// </summary>
        private Bitmap m_FamilyPreviewImage;

        /// <summary>
        /// Rows last accepted by SetData; it changes only when those rows resolve to at least one
        /// part.
        /// </summary>
        private ArrayList m_CatalogPartsSelectedRows;

        /// <summary>
        /// One PartFamily per distinct family ID, in the order of first appearance in
        /// CurrentPartList; the editor dialog receives element 0.
        /// </summary>
        private List<PartFamily> m_CurrentPartFamilyList;

        /// <summary>
        /// InitializeComponent must run first because the extra setup uses the named XAML elements.
        /// </summary>
        public CatalogPropsV2(ref SnCManager sncManager)
        {
            InitializeComponent();
            ExtraInitializeComponent(ref sncManager);
        }

        /// <summary>
        /// Registers the manager handler, listens for the embedded-button ClickedEvent bubbling up
        /// from property rows, creates the part-size list, and starts with the buttons disabled;
        /// SetBtnsAbility needs the list, so that call comes last.
        /// </summary>
        private void ExtraInitializeComponent(ref SnCManager sncManager)
        {
            m_SnCManager = sncManager;
            m_SnCManager.AddHandler(CatalogPropsV2_Handler);

            AddHandler(TextBoxWithBtn.ClickedEvent,
                new RoutedEventHandler(OnPartSizePropsClickEvent));

            m_PartSizeListView = new PartSizeList(ref m_SnCManager, false);
            PartSizeListGrid.Children.Add(m_PartSizeListView);

            Helper.UseTheScrollViewerScrolling(m_PartFamilyProps);

            SetBtnsAbility(false);
        }

        /// <summary>
        /// Routes embedded-button clicks by the property's IdentityName: the default operator opens
        /// valve mapping, the block name goes to the part-size list, and any other property's click
        /// is marked handled. Sources that are not PropertyDisplaySetting pass through untouched.
        /// </summary>
        private void OnPartSizePropsClickEvent(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is PropertyDisplaySetting ps)
            {
                if (ps.IdentityName == HelperUtils.DefaultOperator)
                {
                    ValveMapping();
                }
                else if (ps.IdentityName == HelperUtils.BlockName)
                {
                    m_PartSizeListView?.HanldeBLKDWGChange();
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// BDEdit opens the property editor on tab index 1, beginEdit processes pending block
        /// infos, and MSOurRefresh clears the preview; any other event type is ignored.
        /// </summary>
        private void CatalogPropsV2_Handler(object sender, SpecAndCatalog_EventArgs e)
        {
            var sencEventType = e.EventType;
            switch (sencEventType)
            {
                case SnCEventType.BDEdit:
                    ShowCatalogPropertyEditorDialog(1);
                    break;

                case SnCEventType.beginEdit:
                    m_PartSizeListView.ProcessBLKInfoBeforeSave();
                    break;

                case SnCEventType.MSOurRefresh:
                    CleanPreViewImg();
                    break;
            }
        }

        /// <summary>
        /// When the argument is omitted, CallerMemberName supplies the name of the calling
        /// property.
        /// </summary>
        public virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ArrayList CurrentSelectedRows
        {
            get => (ArrayList)GetValue(CurrentSelectedRowsProperty);
            set => SetValue(CurrentSelectedRowsProperty, value);
        }

        /// <summary>
        /// Wrappers keyed by PartFamilyID and rebuilt by SetPartFamily; the value is null after
        /// ClearFields or after a failed load.
        /// </summary>
        public Dictionary<string, PartFamilyWrapper> CurrentPartFamilyWrapperDic { get; private set; }

        /// <summary>
        /// Parts resolved from the current rows, or null when the selection was rejected.
        /// </summary>
        public List<Part> CurrentPartList { get; private set; }

        /// <summary>
        /// eNone for a single row, otherwise the result of GetPartFamilyMultiSelectType; it
        /// controls the editor button, the preview and valve mapping.
        /// </summary>
        public PartFamilyMultiSelectType PartFamilyMultiSelectType { get; private set; }

        /// <summary>
        /// SetPartFamily shows the duplicate dropdown only on the ePart tab.
        /// </summary>
        public CatalogTabType CatalogTabType { get; set; }

        /// <summary>
        /// GUID of a family just created in the component editor. SetPartFamily marks a matching
        /// family IsNewCreated, and a save or discard clears the value.
        /// </summary>
        public string NewCreatedFamilyID { get; set; }

        public string NewDuplicatedFamilyID { get; set; }

        // The current part family domain
        private FamilyType domain = FamilyType.eNone;

        /// <summary>
        /// Opens the property editor for the first wrapper's family. It returns without a catalog,
        /// parts or wrappers. Pending wrapper edits are pushed with Update(false) so the dialog
        /// sees them. For block-based non-pipe families, new block infos are processed and reloaded
        /// first, and a failure cancels opening.
        /// </summary>
        public void ShowCatalogPropertyEditorDialog(int tab_idx = 0)
        {
            if (m_CurCatalogFileObject == null ||
                CurrentPartList == null || CurrentPartList.Count == 0 ||
                CurrentPartFamilyWrapperDic == null || CurrentPartFamilyWrapperDic.Count == 0)
                return;

            var partFamilyWrapper = CurrentPartFamilyWrapperDic.First().Value;
            if (partFamilyWrapper.IsModified)
                partFamilyWrapper.Update(false);

            if (domain == FamilyType.eBlockBased && !partFamilyWrapper.IsPipe)
            {
                // In the property editor, we also need to process BlockInfos before it is launched
                if (m_PartSizeListView.CurrentBlockInfoDic.Values.Any(p => p.NewBlockInfo != null))
                {
                    if (!m_PartSizeListView.ProcessBLKInfoBeforeSave())
                        return;

                    m_PartSizeListView.LoadBlockInfos();
                }
            }

            // The dialog shares the family panel's combo sources. tab_idx picks the opening tab: 0
            // from the button, 1 from BDEdit.
            var ComboxSourcesDic = m_PartFamilyProps?.ComboxSourcesDic;
            var props = new EditPartsDlg(m_SnCManager, m_CurCatalogFileObject, m_CurrentPartFamilyList[0],
                m_PartSizeListView.CurrentBlockInfoDic, domain, ComboxSourcesDic)
            {
                Owner = m_SnCManager.MainWindow
            };
            props.ShowTabByIndex(tab_idx);
            props.ShowDialog();
        }

        /// <summary>
        /// Rejects a missing catalog, no rows, or a lone gasket special row. In those cases it
        /// nulls CurrentPartList and disables only the delete, editor and size-list buttons,
        /// leaving the create and save buttons as they were.
        /// </summary>
        private void SetData(ArrayList rows)
        {
            // && binds tighter than ||, so the gasket test applies only when there is exactly one
            // row.
            if (m_CurCatalogFileObject == null || rows == null || rows.Count == 0 ||
                rows.Count == 1 &&
                (rows[0] as CatalogPartRow).SpecialRowType == SpecialRowType.GasketSpecialRow)
            {
                CurrentPartList = null;

                DisableBtnsWithInvalidFilter();
                return;
            }

            using (var lg = new UnifiedLogger())
            {
                try
                {
                    // 0 - when select from catalog, clean cache for mutiselect or single selecting to avoid a issue on import molded parts
                    // which the service will clear part cache due to PartsRepositoryService.ClearConditionCache()

                    for (var i = 0; i < rows.Count; i++)
                    {
                        var rowObj = rows[i] as CatalogPartRow;
                        m_CurCatalogFileObject.PartsRepository.ClearFilterCache(rowObj.ClassName());
                    }

                    // When no parts resolve, it returns and leaves the earlier parts, wrappers and
                    // rows in place.
                    var curParts = Helper.GetSelectedPartsByFamilyGuid(rows, m_CurCatalogFileObject.PartsRepository);

                    if (curParts.Count == 0)
                        return;

                    SetBtnsAbility(true);

                    m_CatalogPartsSelectedRows = rows;

                    CurrentPartList = curParts;

                    if (CurrentPartList.Any(p => p.Geometry.Domain != "BLK"))
                        domain = FamilyType.eP3dParametric;
                    else
                        domain = FamilyType.eBlockBased;

                    // The type must be set before SetButtonPermissions and SetPartFamily, which
                    // pass it to both child views, and before FillView picks the preview.
                    if (m_CatalogPartsSelectedRows.Count > 1)
                        PartFamilyMultiSelectType = GetPartFamilyMultiSelectType();
                    else
                        PartFamilyMultiSelectType = PartFamilyMultiSelectType.eNone;

                    SetButtonPermissions(); // this needs to be after PartFamilyMultiSelectType is set. 
                    SetPartFamily();

                    // The child receives the raw rows only after its wrappers have been set.
                    m_PartSizeListView.SetRows(rows);
                }
                catch (Exception e)
                {
                    // Any failure is logged. Fields are then cleared, buttons disabled, and the
                    // family list and wrappers dropped, so the save and editor guards return
                    // early.
                    lg.Error = e;

                    ClearFields();
                    SetBtnsAbility(false);

                    m_CurrentPartFamilyList = null;
                    CurrentPartFamilyWrapperDic = null;
                }
            }
        }

        /// <summary>
        /// Compares every part with the first one by PartType and Geometry.Name using ordinal
        /// comparison. For example, (Valve, G1) and (Valve, G2) give eSameClassDiffGeoName, while
        /// (Valve, G1) and (Flange, G1) give eDiffClassDiffGeoName even though the names match.
        /// </summary>
        private PartFamilyMultiSelectType GetPartFamilyMultiSelectType()
        {
            var classStr = CurrentPartList[0].PartType;
            var geometryName = CurrentPartList[0].Geometry.Name;
            var isSameClass = true;
            var isSameGeoName = true;

            foreach (var curPart in CurrentPartList)
            {
                if (string.Compare(curPart.PartType, classStr, StringComparison.Ordinal) != 0)
                {
                    isSameClass = false;
                    isSameGeoName = false; // Once isSameClass is set to false, never let isSameGeoName to be true
                }

                if (string.Compare(curPart.Geometry.Name, geometryName, StringComparison.Ordinal) != 0)
                {
                    isSameGeoName = false;
                }
            }

            if (isSameClass && isSameGeoName)
                return PartFamilyMultiSelectType.eSameClassSameGeoName;
            if (isSameClass && !isSameGeoName)
                return PartFamilyMultiSelectType.eSameClassDiffGeoName;
            return PartFamilyMultiSelectType.eDiffClassDiffGeoName;
        }

        /// <summary>
        /// Enables the buttons for a catalog and disables them for null. Only a non-null catalog
        /// reloads the family panel's combo sources from its database.
        /// </summary>
        public void SetCatalog(CatalogFileObject CatalogObject)
        {
            m_CurCatalogFileObject = CatalogObject;

            SetBtnsAbility(true);

            if (m_CurCatalogFileObject == null)
            {
                SetBtnsAbility(false);
                return;
            }

            SetPartFamilyComboxItemSources();
        }

        public void SetPartFamilyComboxItemSources()
        {
            m_PartFamilyProps.SetComboxItemSources(m_CurCatalogFileObject?.PartsRepository?.Database, false);
        }

        public void SetNewCreatedFamilyID(string newCreatedFamilyID)
        {
            NewCreatedFamilyID = newCreatedFamilyID;
        }

        public void ClearNewCreatedFamilyID()
        {
            NewCreatedFamilyID = string.Empty;
        }

        /// <summary>
        /// Builds one PartFamily and one wrapper per distinct PartFamilyID and skips repeat IDs
        /// through a linear Contains. Each wrapper prepares its properties and gets its units
        /// before being stored, and a family whose GUID matches NewCreatedFamilyID is flagged as
        /// new.
        /// </summary>
        private void SetPartFamily()
        {
            m_CurrentPartFamilyList = new List<PartFamily>();
            CurrentPartFamilyWrapperDic = new Dictionary<string, PartFamilyWrapper>();
            PartFamily curPartFamily = null;
            PartFamilyWrapper pfw = null;
            var familyIndex = new ArrayList();

            foreach (var curPart in CurrentPartList)
                if (!familyIndex.Contains(curPart.PartFamilyID))
                {
                    familyIndex.Add(curPart.PartFamilyID);
                    curPartFamily = new PartFamily(m_CurCatalogFileObject, curPart.PartType,
                        curPart.PartFamilyID);
                    if (curPartFamily.PartFamilyGUID == NewCreatedFamilyID)
                        curPartFamily.IsNewCreated = true;
                    pfw = new PartFamilyWrapper(curPartFamily);
                    pfw.PrepareProperties();
                    Helper.SetPFWUnit(ref pfw);
                    m_CurrentPartFamilyList.Add(curPartFamily);
                    CurrentPartFamilyWrapperDic[curPart.PartFamilyID] = pfw;
                }

            // Duplicating needs exactly one family on the part tab; in every other case the popup
            // is closed and the dropdown collapsed.
            if (familyIndex.Count == 1 && CatalogTabType == CatalogTabType.ePart)
                SetDupBtnAbility(true);
            else
            {
                HideDupComponent();
                SetDupBtnAbility(false);
            }

            // Both child views receive the same dictionary and part list; the size list also
            // receives the domain for its block handling.
            m_PartFamilyProps.SetPartFamilyWrapper(CurrentPartFamilyWrapperDic, CurrentPartList,
                PartFamilyMultiSelectType, ref m_SnCManager);
            m_PartSizeListView.SetPartFamilyWrapper(CurrentPartFamilyWrapperDic, CurrentPartList,
                PartFamilyMultiSelectType, domain);
        }

        /// <summary>
        /// The property editor is enabled only for a single-row selection.
        /// </summary>
        private void SetButtonPermissions()
        {
            if (PartFamilyMultiSelectType == PartFamilyMultiSelectType.eNone)
                PropertyEditorButton.IsEnabled = true;
            else
                PropertyEditorButton.IsEnabled = false;
        }

        /// <summary>
        /// Resets both child part lists, the preview, the description and the family state; the
        /// catalog stays so that the next selection can still resolve parts.
        /// </summary>
        private void ClearFields()
        {
            m_PartFamilyProps.CurrentPartList = null;
            m_PartSizeListView.CurrentPartList = null;

            CleanPreViewImg();
            PartDescrpLable.Text = string.Empty;

            // Do not clean m_CurCatalogFileObject
            m_CurrentPartFamilyList = null;
            CurrentPartFamilyWrapperDic = null;
        }

        /// <summary>
        /// Detaches the image source before disposing the bitmap, then collapses the image to width
        /// 0, keeping the same -40 top margin used when it is shown.
        /// </summary>
        private void CleanPreViewImg()
        {
            FamilyPreviewImage.Source = null;
            if (m_FamilyPreviewImage != null)
            {
                m_FamilyPreviewImage.Dispose();
                m_FamilyPreviewImage = null;
            }

            FamilyPreviewImage.Width = 0;
            FamilyPreviewImage.Margin = new Thickness(0, -40, 0, 0);
        }

        /// <summary>
        /// Refreshes only the preview, from the first part; errors are swallowed so a failed image
        /// does not undo the loaded selection.
        /// </summary>
        private void FillView()
        {
            if (CurrentPartList == null || CurrentPartList.Count == 0)
            {
                ClearFields();
                return;
            }

            try
            {
                RefreshPreviewImage(CurrentPartList[0]);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Reads the part's PartFamilyLongDesc value through the part indexer and shows its text.
        /// </summary>
        private void RefreshPartDescrp(Part part)
        {
            PartDescrpLable.Text = part[HelperUtils.PartFamilyLongDesc].ToString();
        }

        /// <summary>
        /// Selections with differing geometry names show a shared resource image and text. A single
        /// part or same-name multi-selection asks Helper for the first part's geometry image. A
        /// shown image gets width 80 and side margins; otherwise the preview is cleared.
        /// </summary>
        private void RefreshPreviewImage(Part part)
        {
            Bitmap hwNewGeoImage = null;

            m_FamilyPreviewImage = null;

            if (PartFamilyMultiSelectType == PartFamilyMultiSelectType.eDiffClassDiffGeoName ||
                PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassDiffGeoName)
            {
                m_FamilyPreviewImage = Properties.Resources.MultiplePartFamiles;

                PartDescrpLable.Text = Properties.Resources.IDS_EDIT_MULTIPLE_PART_FAMILIES;
            }
            else
            {
                Helper.GetPartGeomertyImage(part, ref m_FamilyPreviewImage, ref hwNewGeoImage);

                PartDescrpLable.Text = part[HelperUtils.PartFamilyLongDesc].ToString();
            }

            if (m_FamilyPreviewImage != null)
            {
                FamilyPreviewImage.Source = HelperUtils.loadBitmap(m_FamilyPreviewImage);
                FamilyPreviewImage.Width = 80;
                FamilyPreviewImage.Margin = new Thickness(10, -40, 15, 0);
                if (hwNewGeoImage != null) hwNewGeoImage.Dispose();
            }
            else
            {
                CleanPreViewImg();
            }
        }

        /// <summary>
        /// Reports true when the selected family is new, or when any wrapper is modified; with no
        /// wrappers it reports false.
        /// </summary>
        public bool NeedSavingChanges()
        {
            if (CurrentPartFamilyWrapperDic == null || CurrentPartFamilyWrapperDic.Count == 0)
                return false;

            if (IsNewlyOrDupPartFamily())
                return true;

            if (CurrentPartFamilyWrapperDic.Values.Any(p => p.IsModified))
                return true;

            return false;
        }

        /// <summary>
        /// Only the first wrapper's family GUID is compared, and an empty NewCreatedFamilyID always
        /// gives false.
        /// </summary>
        public bool IsNewlyOrDupPartFamily()
        {
            if (!string.IsNullOrEmpty(NewCreatedFamilyID))
                if (CurrentPartFamilyWrapperDic.First().Value.PartFamily.PartFamilyGUID == NewCreatedFamilyID)
                    return true;
            return false;
        }

        /// <summary>
        /// Asks whether to save or discard pending changes. Results 1001 (save) and 1002 (discard)
        /// match the two custom options; any other result, such as Cancel, returns false so callers
        /// abort.
        /// </summary>
        public bool? ShowSavingDlg()
        {
            var lstString = new StringCollection();
            lstString.Add(Properties.Resources.IDS_PIPING_COMP_MODIFIED_OPT_SAVE);
            lstString.Add(Properties.Resources.IDS_PIPING_COMP_MODIFIED_OPT_DISCARD);
            var dlg = new PnP3dCustomControlLibrary.TaskDialog(Properties.Resources.IDS_PIPING_COMP_MODIFIED_TITLE,
                Properties.Resources.IDS_PIPING_COMP_MODIFIED_MAINTEXT,
                "",
                MessageBoxImage.Warning,
                TaskDialogCommonButtons.Cancel, lstString);

            var res = dlg.Show(m_SnCManager.MainWindow);
            if (res != 1001 && res != 1002) return false;

            var commitTransaction = true;
            switch (res)
            {
                case 1001:
                    // Saves without commit, and the caller continues only when the save succeeded.
                    commitTransaction = SaveToCatalog();
                    break;

                case 1002:

                    // Discard rejects changes on the first wrapper's repository and clears the
                    // catalog-modified flag. A new family is then announced as gone through
                    // PFCreateDup with null data and its wrappers are emptied; otherwise the tree
                    // properties are refreshed.
                    var pfw = CurrentPartFamilyWrapperDic.First().Value;
                    pfw.PartFamily.Repository.RejectChanges();
                    pfw.PartFamily.CatalogFile.CatalogModified = false;

                    if (IsNewlyOrDupPartFamily())
                    {
                        NewCreatedFamilyID = string.Empty;
                        m_SnCManager.RaiseEvent(this,
                            new SpecAndCatalog_EventArgs(SnCEventType.PFCreateDup, new StringData(null)));
                        // No need to refresh props in catalog tree as the part exists no more
                        CurrentPartFamilyWrapperDic.Clear();
                    }
                    else
                    {
                        m_SnCManager.RaiseEvent(this,
                            new SpecAndCatalog_EventArgs(SnCEventType.RefreshTreeProp, new RootEventArgsData()));
                    }

                    break;
            }

            return commitTransaction;
        }

        /// <summary>
        /// Clears filter caches per part type, then rebuilds the wrappers for the same parts; a
        /// failure, including a null part list, is logged and the wrappers are dropped.
        /// </summary>
        public void RefreshProps()
        {
            using (var lg = new UnifiedLogger())
            {
                try
                {
                    // clean cache for mutiselect or single selecting to avoid a issue on import molded parts
                    // which the service will clear part cache due to PartsRepositoryService.ClearConditionCache()
                    foreach (var part in CurrentPartList)
                    {
                        m_CurCatalogFileObject.PartsRepository.ClearFilterCache(part.PartType);
                    }
                    SetPartFamily();
                }
                catch (Exception e)
                {
                    lg.Error = e;

                    m_CurrentPartFamilyList = null;
                    CurrentPartFamilyWrapperDic = null;
                }
            }
        }

        /// <summary>
        /// Checks run in order: catalog present, file writable (with a prompt), wrappers present,
        /// properties valid (with a warning), each wrapper's Check (All stops at the first false),
        /// then block-info or mapping preprocessing. Any failure returns false before anything is
        /// written. The Save button passes bCommit true; the saving dialog passes false.
        /// </summary>
        public bool SaveToCatalog(bool bCommit = false)
        {
            if (m_CurCatalogFileObject == null) return false;

            if (Helper.IsFileReadOnly(m_CurCatalogFileObject.FileName))
            {
                PromptCannotSave(m_CurCatalogFileObject.FileName);
                return false;
            }

            if (CurrentPartFamilyWrapperDic == null || CurrentPartFamilyWrapperDic.Count == 0) return false;

            if (!IsPropsValid())
            {
                Helper.ShowPropertyInvalidWarning(m_SnCManager.MainWindow);
                return false;
            }

            if (!CurrentPartFamilyWrapperDic.Values.All(p => p.Check(m_SnCManager.MainWindow))) return false;

            if (domain == FamilyType.eBlockBased)
            {
                if (!m_PartSizeListView.ProcessBLKInfoBeforeSave())
                    return false;
            }
            else
            {
                m_PartSizeListView.ProcessMapPropsBeforeSave();
            }

            var returnVal = true;

            // AutoAccept stays off while the wrappers update and is restored in finally, even
            // after an exception; the start mark groups all the updates into one undo step.
            var oldAutoAcceptMode = m_CurCatalogFileObject.PartsRepository.AutoAccept;
            m_CurCatalogFileObject.PartsRepository.AutoAccept = false;

            m_CurCatalogFileObject.UndoRecorder.WriteStartMark("Update properties");

            using (var lg = new UnifiedLogger())
            {
                try
                {
                    foreach (var pfw in CurrentPartFamilyWrapperDic.Values)
                    {
                        pfw.Update(bCommit);

                        // Saved families stop counting as new or duplicated, so NeedSavingChanges
                        // no longer reports them.
                        if (pfw.PartFamily.PartFamilyGUID == NewCreatedFamilyID)
                            NewCreatedFamilyID = string.Empty;

                        if (pfw.PartFamily.PartFamilyGUID == NewDuplicatedFamilyID)
                            NewDuplicatedFamilyID = string.Empty;
                    }

                    UpdateCurrentPartFamilyInCatalogListView();
                }
                catch (Exception e)
                {
                    lg.Error = e;

                    returnVal = false;
                }
                finally
                {
                    m_CurCatalogFileObject.PartsRepository.AutoAccept = oldAutoAcceptMode;
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Collects the GUIDs of the wrapped families whose catalog matches the current one by
        /// ToString, then raises refresh and select events with the same data.
        /// </summary>
        private void UpdateCurrentPartFamilyInCatalogListView()
        {
            var partFamilyIDs = CurrentPartFamilyWrapperDic.Values.Where(c =>
                    c.PartFamily.CatalogFile.ToString() == m_CurCatalogFileObject.ToString())
                .Select(p => p.PartFamily.PartFamilyGUID).ToArray();
            var data = new ObjectData("PartFamilyId", partFamilyIDs);

            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.CatalogTreeRefreshPropById, data));
            m_SnCManager.RaiseEvent(this,
                new SpecAndCatalog_EventArgs(SnCEventType.CatalogTreeSelectPartFamilies, data));
        }

        private void PromptCannotSave(string FileName)
        {
            var caption = Properties.Resources.IDS_FILE_READ_ONLY;
            MessageBox.Show(string.Format(Properties.Resources.IDS_FILE_READ_ONLY_CANNOT_SAVE, FileName), caption,
                MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Undo and redo delegate to the catalog's UndoRecorder; without a catalog they do nothing
        /// and the Can methods return false.
        /// </summary>
        public void Undo()
        {
            if (m_CurCatalogFileObject == null) return;

            m_CurCatalogFileObject.UndoRecorder.Undo();
        }

        public bool CanUndo()
        {
            if (m_CurCatalogFileObject == null) return false;

            return !m_CurCatalogFileObject.UndoRecorder.IsUndoStackEmpty;
        }

        public void Redo()
        {
            if (m_CurCatalogFileObject == null) return;

            m_CurCatalogFileObject.UndoRecorder.Redo();
        }

        public bool CanRedo()
        {
            if (m_CurCatalogFileObject == null) return false;

            return !m_CurCatalogFileObject.UndoRecorder.IsRedoStackEmpty;
        }

        /// <summary>
        /// Runs only for a single-row selection with parts. The size list is saved first so the
        /// mapping window sees current values, and its properties are refreshed after the window
        /// closes; errors are logged and shown.
        /// </summary>
        public void ValveMapping()
        {
            if (PartFamilyMultiSelectType != PartFamilyMultiSelectType.eNone || CurrentPartList == null ||
                CurrentPartList.Count == 0)
            {
                return;
            }

            var part = CurrentPartList[0];
            var descrp = part[HelperUtils.PartFamilyLongDesc].ToString();

            using (var lg = new UnifiedLogger())
            {
                try
                {
                    m_PartSizeListView?.Save();
                    var CMWin = new ValveOperatorMappingWindow(m_CurCatalogFileObject, descrp, part);
                    CMWin.Owner = m_SnCManager.MainWindow;
                    CMWin.SnCManager = m_SnCManager;
                    CMWin.ShowDialog();

                    // refresh the current part size property listview to show the new mapping properties
                    m_PartSizeListView.RefreshPartSizeProps();
                }
                catch (Exception ex)
                {
                    lg.Error = ex;
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void PropertyEditorClicked(object sender, RoutedEventArgs e)
        {
            ShowCatalogPropertyEditorDialog();
        }

        private void SaveToCatalog_Click(object sender, RoutedEventArgs e)
        {
            SaveToCatalog(true);
        }

        private void DelComponentBtn_Click(object sender, RoutedEventArgs e)
        {
            var data = new RootEventArgsData();
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.PFDelete, data));
        }

        /// <summary>
        /// A click on the dropdown toggles the duplicate popup; a click anywhere else starts the
        /// new-component flow.
        /// </summary>
        private void NewComponent_MouseDown(object sender, RoutedEventArgs e)
        {
            var actualSource = e.Source as FrameworkElement;
            if (actualSource == null) return;

            if (actualSource.Name == DropdownBtn.Name)
            {
                if (!DupPopup.IsOpen)
                    DupPopup.IsOpen = true;
                else
                    HideDupComponent();
            }
            else
            {
                // Cannot directly NewComponentBtn_Click as it is named only in duplicating case
                // where an infinite loop occurs.
                NewComponentBtn_Click();
            }
        }

        private void HideDupComponent()
        {
            DupPopup.IsOpen = false;
        }

        /// <summary>
        /// Enabling shows and enables the dropdown, while disabling only collapses it and leaves
        /// IsEnabled unchanged.
        /// </summary>
        private void SetDupBtnAbility(bool enabled)
        {
            if (enabled)
            {
                DropdownBtn.IsEnabled = enabled;
                DropdownBtn.Visibility = Visibility.Visible;
            }
            else
            {
                DropdownBtn.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toggles the four main buttons, the duplicate dropdown and the child's buttons together.
        /// </summary>
        private void SetBtnsAbility(bool enabled)
        {
            DelComponent.IsEnabled = enabled;
            CreateComponentBtn.IsEnabled = enabled;
            PropertyEditorButton.IsEnabled = enabled;
            SaveToCatalogBtn.IsEnabled = enabled;

            SetDupBtnAbility(enabled);
            m_PartSizeListView.SetBtnsAbility(enabled);
        }

        private void DisableBtnsWithInvalidFilter()
        {
            DelComponent.IsEnabled = false;
            PropertyEditorButton.IsEnabled = false;
            m_PartSizeListView.SetBtnsAbility(false);
        }

        /// <summary>
        /// When changes are pending it offers to save first; a false result (cancel or failed save)
        /// aborts before the component editor opens.
        /// </summary>
        private void NewComponentBtn_Click()
        {
            HideDupComponent();
            if (NeedSavingChanges())
            {
                var res = ShowSavingDlg();
                if (res == false) return;
            }

            ShowComponentEditorDlg();
        }

        private void ShowComponentEditorDlg()
        {
            if (m_CurCatalogFileObject != null)
            {
                var dlg = new ComponentEditorDlg(ref m_SnCManager);
                dlg.CompEditor.SetCatalog(m_CurCatalogFileObject);
                dlg.Owner = m_SnCManager.MainWindow;
                dlg.ShowDialog();

                // The dialog's new family ID is recorded so that SetPartFamily flags the family as
                // new once it is selected.
                NewCreatedFamilyID = dlg.NewCreatedFamilyID;
            }
            else
            {
                MessageBox.Show(Properties.Resources.IDS_EXPORT_FILENOTOPEN_TITLE, Properties.Resources.IDS_CE_REMINDER);
            }
        }

        private void DupComponentBtn_Click(object sender, RoutedEventArgs e)
        {
            HideDupComponent();

            var data = new RootEventArgsData();
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.PFDuplicateComponent, data));

            // The duplicate event carries empty root data.
            e.Handled = true; // within SnC UI, SnC UI should not let this bubble up
        }

        /// <summary>
        /// Measures with unbounded space to get desired widths, then widens the narrower side. For
        /// example, create 100 plus dropdown 20 against duplicate 90 makes the duplicate 120 wide;
        /// against duplicate 150 the create button becomes 130.
        /// </summary>
        private void CalculateDupComponentWidth()
        {
            CreateComponentBtn.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            DropdownBtn.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            DupComponent.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var createComponentBtnW = CreateComponentBtn.DesiredSize.Width;
            var dropdownBtnW = DropdownBtn.DesiredSize.Width;
            var dupComponentW = DupComponent.DesiredSize.Width;

            if (createComponentBtnW + dropdownBtnW > dupComponentW) DupComponent.Width = createComponentBtnW + dropdownBtnW;
            else CreateComponentBtn.Width = dupComponentW - dropdownBtnW;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded, after the buttons exist in the loaded control, so that measuring
            // gives real widths.
            CalculateDupComponentWidth();
        }

        // -- Property chekcing --

        public bool IsPropsValid()
        {
            // && short-circuits, so the part-size list is not checked when the family properties
            // are already invalid.
            return m_PartFamilyProps.IsPartFamilyPropsValid() && m_PartSizeListView.IsPartSizePropsValid();
        }
    }
}
