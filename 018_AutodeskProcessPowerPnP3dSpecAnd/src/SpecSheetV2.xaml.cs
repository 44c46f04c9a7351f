/*
 * Hosts the spec sheet editor: a list of the rows of one piping spec, plus panels showing the part
 * families picked from it. Requests arrive as SnCManager events in SpecSheetV2_Handler, which
 * dispatches on the event type. Selecting part rows runs SetParts, which builds the
 * m_CurrentPartFamilyWrapperDic dictionary. That dictionary is shared with the family property
 * panel and the size list, and the current spec object and repository are derived from its first
 * entry. So most spec-level commands return early until SetParts has run with at least one part
 * row. Edits to the spec turn off the repository's AutoAccept, write an undo start mark, set
 * SpecModified and re-read the list. GetPrintElement lays the same rows out as page-sized grids.
 */
#region Namespaces
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using PnPLogging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GridLength = System.Windows.GridLength;
using GridUnitType = System.Windows.GridUnitType;
#endregion

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    using PartsRepository = Autodesk.ProcessPower.PartsRepository.PartsRepository;
    public partial class SpecSheetV2 : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name when it is omitted,
        /// so a property setter can call this with no argument.
        /// </summary>
        public virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compared with the value returned by TaskDialog.Show in ShowSpecSavingDialog. Any other
        /// value, such as Cancel or closing the dialog, counts as cancelling.
        /// </summary>
        private const int TaskDialogSaveResult = 1001;
        private const int TaskDialogDiscardResult = 1002;

        /// <summary>
        /// Shared event hub, set once in ExtraInitializeComponent. Its MainWindow is used as the
        /// owner of every dialog this control opens, and RaiseEvent is how buttons forward work to
        /// other listeners.
        /// </summary>
        private SnCManager m_SnCManager;
        /// <summary>
        /// Only used in SpecSheetGrid_SizeChanged, which checks it for null first.
        /// </summary>
        private TabContainer m_parent = null;
        /// <summary>
        /// Row list created in ExtraInitializeComponent and placed in SpecSheetGrid. Selection,
        /// rebinding and column settings all go through it.
        /// </summary>
        private SpecListView m_SpecListView;
        /// <summary>
        /// Size list created in ExtraInitializeComponent and placed in SpecPartSizeListGrid. It
        /// receives the same wrapper dictionary and parts as the family property panel in SetParts.
        /// </summary>
        private PartSizeList m_SpecPartSizeListView ;
        /// <summary>
        /// Keyed by the PartFamilyId of each selected part row and replaced wholesale by SetParts.
        /// Null or empty means no family is loaded, which also makes m_CurrentSpecObj and
        /// m_PartsRepository null.
        /// </summary>
        private Dictionary<string, PartFamilyWrapper> m_CurrentPartFamilyWrapperDic;
        /// <summary>
        /// Parts of every selected family, concatenated in row order. Its first element drives the
        /// preview image, the description label and the catalog jump.
        /// </summary>
        private List<Part> m_CurrentPartList;

        /// <summary>
        /// Result of GetPartFamilyMultiSelectType, or eNone when at most one row is selected or no
        /// parts were found. RefreshPreviewImage and the editor buttons branch on it.
        /// </summary>
        private PartFamilyMultiSelectType m_PartFamilyMultiSelectType = PartFamilyMultiSelectType.eNone;
        /// <summary>
        /// Rebuilt on each RefreshPreviewImage call. It is either the shared multi-family bitmap or
        /// the image returned for the first part.
        /// </summary>
        private System.Drawing.Bitmap m_FamilyPreviewImage;
        /// <summary>
        /// Set by SetParts to eP3dParametric when any selected part's geometry domain is not "BLK",
        /// otherwise eBlockBased. It is passed to the size list and to EditPartsDlg.
        /// </summary>
        private FamilyType domain = FamilyType.eNone;

        #region dependency properties
        /// <summary>
        /// The change callback reads the new value through the CLR wrapper. Buttons are enabled
        /// only when the name is non-empty and SpecFileCollection resolves it to a loaded spec file
        /// object. Null, empty or unknown names disable all five buttons handled by SetBtnsAbility.
        /// </summary>
        public static readonly DependencyProperty CurrentSelectSpecProperty = DependencyProperty.Register(
             "CurrentSelectSpec", typeof(string),
             typeof(SpecSheetV2),
             new PropertyMetadata(
                 null,
                 new PropertyChangedCallback (
                    (DependencyObject obj, DependencyPropertyChangedEventArgs evg) =>
                    {
                        SpecSheetV2 control = obj as SpecSheetV2;
                        if (string.IsNullOrEmpty(control.CurrentSelectSpec))
                        {
                            control.SetBtnsAbility(false);
                            return;
                        }
                        SpecFileObject spo = SpecFileCollection.GetSpecFileObject(control.CurrentSelectSpec);
                        if (spo == null)
                        {
                            control.SetBtnsAbility(false);
                            return;
                        }
                        control.SetBtnsAbility(true);
                        return;
                    }
                 )
             )
         );
        #endregion
        /// <summary>
        /// InitializeComponent must run first, because ExtraInitializeComponent adds children to
        /// grids defined in the XAML.
        /// </summary>
        public SpecSheetV2(TabContainer tabContainer, ref SnCManager sncManager)
        {
            InitializeComponent();
            ExtraInitializeComponent(tabContainer, ref sncManager);
        }

        /// <summary>
        /// Registers SpecSheetV2_Handler with the manager and listens for
        /// TextBoxWithBtn.ClickedEvent bubbling up from any child control. The same manager
        /// reference is passed by ref into both child views, so they raise and receive events on
        /// the same hub as this control.
        /// </summary>
        private void ExtraInitializeComponent(TabContainer tabContainer, ref SnCManager sncManager)
        {
            m_SnCManager = sncManager;
            m_parent = tabContainer;
            m_SnCManager.AddHandler(new SpecAndCatalog_EventHandler(SpecSheetV2_Handler));
            this.AddHandler(TextBoxWithBtn.ClickedEvent,
                            new RoutedEventHandler(OnPartSizePropsClickEvent));
            m_SpecListView = new SpecListView(ref m_SnCManager);
            SpecSheetGrid.Children.Add(m_SpecListView);
            m_SpecPartSizeListView = new PartSizeList(ref m_SnCManager, true);
            SpecPartSizeListGrid.Children.Add(m_SpecPartSizeListView);
        }

        /// <summary>
        /// Derived from the spec file of the first wrapper in the dictionary, not from
        /// CurrentSelectSpec. It stays null after ClearFieldsForEmptySpec and until SetParts has
        /// added at least one family. Null-conditional access also yields null when that wrapper or
        /// its family lacks a spec file.
        /// </summary>
        private SpecFileObject m_CurrentSpecObj
        {
            get
            {
                if (m_CurrentPartFamilyWrapperDic == null || m_CurrentPartFamilyWrapperDic.Count == 0) return null;
                return m_CurrentPartFamilyWrapperDic.First().Value?.PartFamily?.SpecFile;
            }
        }
        /// <summary>
        /// Null whenever m_CurrentSpecObj is null, so callers guard it with a null check or the ?.
        /// operator.
        /// </summary>
        private PartsRepository m_PartsRepository
        {
            get { return m_CurrentSpecObj?.PartsRepository; }
        }
        #region Dependents property
        /// <summary>
        /// Setting this runs the CurrentSelectSpecProperty callback, which enables or disables the
        /// spec buttons.
        /// </summary>
        public string CurrentSelectSpec
        {
            get { return (string)GetValue(CurrentSelectSpecProperty); }
            set { SetValue(CurrentSelectSpecProperty, value); }
        }

        #endregion
        #region private method

        /// <summary>
        /// Acts only when the click came from a PropertyDisplaySetting. The default-operator
        /// property opens the valve operator mapping dialog. Any other such property marks the
        /// event handled so it bubbles no further. Clicks from other source types are left as they
        /// are.
        /// </summary>
        private void OnPartSizePropsClickEvent(object sender, RoutedEventArgs e)
        {
            var proertydisplaysetting = e.OriginalSource as PropertyDisplaySetting;
            if (proertydisplaysetting != null)
            {
                if (proertydisplaysetting.IdentityName == HelperUtils.DefaultOperator)
                {
                    HandleEditValveOperators();
                    return;
                }
                else
                { e.Handled = true; return; }

            }
            ;
        }

        /// <summary>
        /// Returns the family id of the first wrapper whose first part has an actuator according to
        /// HelperUtils.HaveActuator, or an empty string when none does. It reads Parts[0] of each
        /// wrapper it tests, and it needs the dictionary to be non-null.
        /// </summary>
        private string GetFirstSelectValveFamilyGUID()
        {
            var firstvalve = m_CurrentPartFamilyWrapperDic.Values.FirstOrDefault(pfw => HelperUtils.HaveActuator(pfw.Parts[0]));
            if (firstvalve != null)
            {
                return firstvalve.PartFamily.PartFamilyGUID;
            }
            return string.Empty;
        }

        /// <summary>
        /// Pending size-list edits are saved first, so the mapping dialog reads current data. The
        /// dialog gets the spec name, the first selected valve family id (possibly empty) and the
        /// selected size ids. Size properties are refreshed only when the dialog returns true.
        /// Exceptions are logged and shown in a message box.
        /// </summary>
        public void HandleEditValveOperators()
        {
            using (var logger = new UnifiedLogger())
            {
                try
                {
                    m_SpecPartSizeListView?.Save();

                    var modifyoperatormapWindow = new ModifyValveOperatorMappingWindow(this.CurrentSelectSpec, false) { Owner = m_SnCManager.MainWindow };

                    var selected_valvefamilyguid = GetFirstSelectValveFamilyGUID();
                    var selected_sizeguids = m_SpecPartSizeListView.GetSelectedSizeList();
                    modifyoperatormapWindow.SetSelectedPart(selected_valvefamilyguid, selected_sizeguids);
                    if (modifyoperatormapWindow.ShowDialog() == true)
                    {
                        m_SpecPartSizeListView?.RefreshPartSizeProps();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error = ex;
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Rebinds the list after parts were added and selects the rows of the added families. For
        /// example, if newAddedRows holds two parts with family id F, every spec row whose
        /// PartFamilyId is F becomes the new selection. When no row matches, the previous selection
        /// is kept. If nothing can be selected, the detail panels are cleared; otherwise the list
        /// scrolls to the selection.
        /// </summary>
        public void FulFillSpecSheetListForAddToSpec(ArrayList newAddedRows, SpecFileObject spo = null)
        {
            using (var logger = new UnifiedLogger())
            {
                try
                {
                    // These rows are only used to pick the selection. The list is bound to a
                    // second call of GetAllRows further down.
                    var rows = GetAllRows(spo);
                    var newrows = new ArrayList();
                    // Each entry of newAddedRows is cast to a Part and reduced to its family id,
                    // so the list can hold the same id more than once.
                    var parts = newAddedRows != null ? newAddedRows.ToArray().Select(p => p as Autodesk.ProcessPower.PartsRepository.Part).Select(p => p.PartFamilyID).ToList() : null;
                    foreach (var row in rows)
                    {
                        if (row is SpecSheetEditorRow && parts.Contains((row as SpecSheetEditorRow).PartFamilyId))
                        {
                            newrows.Add(row);
                        }
                    }
                    // Falls back to whatever the list had selected before the rebind.
                    if (newrows.Count == 0)
                    {
                        newrows = m_SpecListView.GetSelectedRows();
                    }
                    m_SpecListView.SetDataContext(GetAllRows(spo));
                    if (!m_SpecListView.SetSelectedItems(newrows))
                    {
                        ClearFieldsForEmptySpec();
                    }
                    else
                    {
                        m_SpecListView.ScrollToSelectedItems();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including a null row list when no spec resolves, is logged
                    // and clears the detail panels.
                    logger.Error = ex;
                    ClearFieldsForEmptySpec();
                }
            }
        }
        /// <summary>
        /// Re-reads the spec rows while keeping the selection. The selected rows are captured
        /// before SetDataContext replaces the items, and are then handed back to SetSelectedItems.
        /// If that fails, the family and size panels are emptied. Exceptions are logged and take
        /// the same path.
        /// </summary>
        private void FulFillSpecSheetList(SpecFileObject spo = null)
        {
            using (var logger = new UnifiedLogger())
            {
                try
                {
                    var rows = m_SpecListView.GetSelectedRows();
                    m_SpecListView.SetDataContext(GetAllRows(spo));
                    if (!m_SpecListView.SetSelectedItems(rows))
                    {
                        ClearFieldsForEmptySpec();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error = ex;
                    ClearFieldsForEmptySpec();
                }
            }
        }

        /// <summary>
        /// Full reset used when no spec should be shown. Setting CurrentSelectSpec to null runs the
        /// property callback, which disables the spec buttons. Because the wrapper dictionary is
        /// now null, the final FulFillSpecSheetList finds no spec object, and GetAllRows returns
        /// null for the list.
        /// </summary>
        public void ClearSpecFields()
        {
            m_CurrentPartFamilyWrapperDic = null;
            CurrentSelectSpec = null;
            m_SpecListView.DataContext = null;
            FamilyPreviewImage.Source = null;
            PartDescrpLable.Text = null;
            SpecPartFamilyProps.CurrentPartList = null;
            m_SpecPartSizeListView.CurrentPartList = null;
            FulFillSpecSheetList(null);
        }

        /// <summary>
        /// Clears the selection state and both detail panels, but leaves CurrentSelectSpec and the
        /// list's items alone. Since the dictionary becomes null, m_CurrentSpecObj is null
        /// afterwards, and spec-level commands return early until SetParts runs again.
        /// </summary>
        private void ClearFieldsForEmptySpec()
        {
            m_CurrentPartFamilyWrapperDic = null;
            m_CurrentPartList = null;
            FamilyPreviewImage.Source = null;
            PartDescrpLable.Text = null;
            SpecPartFamilyProps.CurrentPartList = null;
            m_SpecPartSizeListView.CurrentPartList = null;
            SpecPartFamilyProps.ClearFields();
            m_SpecPartSizeListView.ClearFields();

        }

        /// <summary>
        /// Toggles the five spec buttons together. SetParts may later turn the property editor and
        /// catalog buttons back off for a multi-family selection.
        /// </summary>
        private void SetBtnsAbility(bool enabled)
        {
            RemoveFromSpecBtn.IsEnabled = enabled;
            AddToSpecBtn.IsEnabled = enabled;
            PropertyEditorButton.IsEnabled = enabled;
            EditInCatalogBtn.IsEnabled = enabled;
            SaveSpecBtn.IsEnabled = enabled;
        }

        /// <summary>
        /// Passing null re-reads the spec of the currently loaded families via m_CurrentSpecObj.
        /// </summary>
        public void RefreshSpecList(SpecFileObject spo = null)
        {
            FulFillSpecSheetList(spo);
        }

        /// <summary>
        /// An explicit spo takes precedence over m_CurrentSpecObj, and null is returned when
        /// neither exists. File-detail rows are left out by default; GetPrintElement passes false
        /// to include them.
        /// </summary>
        private ArrayList GetAllRows(SpecFileObject spo = null, bool bexcludeFileDetails=true)
        {
            SpecFileObject spectoopen = spo != null ? spo : m_CurrentSpecObj;
            if (spectoopen == null)
            {
                return null;
            }
            var specFilePath = spectoopen.FileName;
            var pspecObj = spectoopen.PipePartSpecification;
            return SpecHelper.FetchSpecRows(specFilePath, pspecObj, bexcludeFileDetails);
        }
        #region handle event

        /// <summary>
        /// Dispatches each manager event by its type. Payloads in e.Data are cast to the type each
        /// event carries, and a direct cast throws if a different type arrives. Handlers that
        /// answer a query do so by setting Flag on the payload object, so the raiser reads the
        /// result from the same object.
        /// </summary>
        private void SpecSheetV2_Handler(object sender, SpecAndCatalog_EventArgs e)
        {
            var READ = e.Data;

            switch (e.EventType)
            {
                case SnCEventType.eSpecSelectionChangedFromSpecTree:
                    // Reloads only when a spec name is set and it differs from the file of the
                    // loaded families. For example, with families loaded from spec A and
                    // CurrentSelectSpec equal to A, nothing happens. If CurrentSelectSpec is B, or
                    // no family is loaded, the rows of B are fetched and the reselected rows are
                    // pushed through SetParts.
                    if (!string.IsNullOrEmpty(CurrentSelectSpec) && !(m_CurrentPartFamilyWrapperDic != null && m_CurrentPartFamilyWrapperDic.Count != 0
                        && m_CurrentPartFamilyWrapperDic.First().Value.PartFamily != null && m_CurrentPartFamilyWrapperDic.First().Value.PartFamily.SpecFile != null
                        && m_CurrentPartFamilyWrapperDic.First().Value.PartFamily.SpecFile.FileName == CurrentSelectSpec))
                    {
                        var spo = SpecFileCollection.GetSpecFileObject(CurrentSelectSpec);
                        FulFillSpecSheetList(spo);
                        // Read after the rebind, so these are the rows FulFillSpecSheetList
                        // managed to reselect. SetParts ignores the non-part rows among them.
                        var rows = GetSelectedRows();

                        SetParts(rows, spo);
                        RefreshPreviewImage();

                    }
                    break;
                case SnCEventType.ePartListSelectionChanged:
                    // When any loaded family has unsaved changes, the user must save or discard
                    // first. A false result from the dialog, which covers cancel and a failed
                    // save, skips the selection handling, so the old families stay loaded.
                    if (m_CurrentPartFamilyWrapperDic != null)
                    {
                        if (m_CurrentPartFamilyWrapperDic.Values.Any(p => p.IsModified))
                        {
                            var bSpecSaved = ShowSpecSavingDialog();
                            if (bSpecSaved == false)
                                break;
                        }
                    }
                    HandleSpecListSelectionChange();
                    break;
                case SnCEventType.eSpecListViewDoubleClick:
                    HandleSpecListViewDoubleClick();
                    break;
                case SnCEventType.eRetrieveEditPartPriorityInfo:
                    // This event must carry a SpecSheetEditorRowData; its Row is the row whose
                    // priority is edited.
                    var pssrRow = (((SpecSheetEditorRowData)READ)).Row;
                    OpenPartUsePriorityDialog(pssrRow);
                    break;
                case SnCEventType.ePartsRepositoryModified:
                    // Refreshes the combo box sources from the repository of the loaded families
                    // before re-reading the rows.
                    if (m_PartsRepository != null)
                    {
                        SpecPartFamilyProps.SetComboxItemSources(m_PartsRepository.Database, true);
                    }
                    RefreshSpecList(null);
                    break;
                case SnCEventType.ePropertyEditorKeyDown:
                    // The integer picks the tab EditPartsDlg shows first: 1 for a key press or
                    // part-list double-click, 0 for the edit menu, 2 for the catalog editor
                    // request.
                    OpenSpecPropertyEditorDialog(1);
                    break;
                case SnCEventType.ePartListRowDblClkOpenEditDlg:
                    OpenSpecPropertyEditorDialog(1);
                    break;
                case SnCEventType.eOpenEditDlgMenuRequest:
                    OpenSpecPropertyEditorDialog(0);
                    break;
                case SnCEventType.eOpenCatalogEditorMenuRequest:
                    OpenSpecPropertyEditorDialog(2);
                    break;
                case SnCEventType.eDoesPipeSpecRequireLongDescStyle:
                    // Answers whether the spec has a family long-description style set. This
                    // requires m_CurrentSpecObj, which is dereferenced directly.
                    IsStyleAvaiable(ref READ, m_CurrentSpecObj.PipePartSpecification.SpecSettings.LongDescPartFamilyStyle);
                    break;
                case SnCEventType.eDoesPartSizeSpecRequireLongDescStyle:
                    IsStyleAvaiable(ref READ, m_CurrentSpecObj.PipePartSpecification.SpecSettings.LongDescPartSizeStyle);
                    break;
                case SnCEventType.eDoesPipeSpecHaveValveOperators:
                    // Answers whether any selected family has a valve actuator.
                    CheckIfRowHaveOperator(ref READ);
                    break;
                case SnCEventType.eOpenLDStylesDialog:
                    OpenEditLDStylesDialog(m_CurrentSpecObj.PipePartSpecification.SpecSettings.LongDescPartFamilyStyle, HelperUtils.PartFamilyLongDesc);
                    break;
                case SnCEventType.eOpenSpecSizeLDStylesDialog:
                    OpenEditLDStylesDialog(m_CurrentSpecObj.PipePartSpecification.SpecSettings.LongDescPartSizeStyle, HelperUtils.PartSizeLongDesc);
                    break;
                case SnCEventType.eReBuildLongDescription:
                    // Regenerates size long descriptions and then family long descriptions from
                    // the spec's two styles, then re-reads the rows so the list shows the new
                    // text.
                    Helper.UpdateLongDescriptions(
                        m_CurrentSpecObj.PartsRepository,
                        m_CurrentSpecObj.PipePartSpecification.SpecSettings.LongDescPartSizeStyle,
                        HelperUtils.PartSizeLongDesc);
                    Helper.UpdateLongDescriptions(
                        m_CurrentSpecObj.PartsRepository,
                        m_CurrentSpecObj.PipePartSpecification.SpecSettings.LongDescPartFamilyStyle,
                        HelperUtils.PartFamilyLongDesc);
                    this.RefreshSpecList();
                    break;
                case SnCEventType.eAddNotesToGroup:
                    HandleAddNotesToGroup();
                    break;
                case SnCEventType.eRemoveNotesFromGroup:
                    HandleRemoveNotesFromGroup();
                    break;
                case SnCEventType.eAliasChange:
                    // A null payload casts to null and gives a null dictionary.
                    var AliasDict = (((IncludePropertiesData)READ))?.PropertiesDict;
                    HandleAliasChange(AliasDict);
                    break;
                case SnCEventType.eAliasReset:
                    var aliasname = (((StringData)READ)).String;
                    HandleAliasReset(aliasname);
                    break;
                case SnCEventType.eHideTitle:
                    var hidetitle = (((StringData)READ)).String;
                    HandleTitleVisibility(true, hidetitle);
                    break;
                case SnCEventType.eViewTitle:
                    var viewtitle = (((StringData)READ)).String;
                    HandleTitleVisibility(false, viewtitle);
                    break;
                case SnCEventType.eMoveClassUp:
                    // The collection's first two strings are passed on as the two names for the
                    // class order move.
                    var ClassCategory = (((StringCollectionData)READ)).Data;
                    HandleClassOrderChange(ClassCategory, true);
                    break;
                case SnCEventType.eMoveClassDown:
                    var ClassCategory1 = (((StringCollectionData)READ)).Data;
                    HandleClassOrderChange(ClassCategory1, false);
                    break;
                case SnCEventType.eMoveCategoryUp:
                    var Category = (((StringData)READ)).String;
                    HandleCategoryOrderChange(Category, true);
                    break;
                case SnCEventType.eMoveCategoryDown:
                    var Category1 = (((StringData)READ)).String;
                    HandleCategoryOrderChange(Category1, false);
                    break;
                // The same path as the remove button, including its confirmation prompt.
                case SnCEventType.eRemovePartsFromSpec:
                    RemovePartFromSpec();
                    break;
            }
        }

        /// <summary>
        /// Passes elements 0 and 1 of the collection unchanged to the class order, so it needs at
        /// least two entries. The spec is then marked modified and the list is re-read so the new
        /// order shows.
        /// </summary>
        private void HandleClassOrderChange(StringCollection CategoryClassName, bool bMoveUp)
        {
            SpecSheetClassOrder classorder = m_CurrentSpecObj.PipePartSpecification.SpecSettings.ClassOrder;
            if (bMoveUp)
            {
                classorder.MoveUp(CategoryClassName[0], CategoryClassName[1]);
            }
            else
            {
                classorder.MoveDown(CategoryClassName[0], CategoryClassName[1]);
            }
            m_CurrentSpecObj.SpecModified = true;
            RefreshSpecList();
        }

        /// <summary>
        /// Single-name form of the order change, used for categories. It marks the spec modified
        /// and refreshes the list.
        /// </summary>
        private void HandleCategoryOrderChange(string CategoryName, bool bMoveUp)
        {
            SpecSheetClassOrder classorder = m_CurrentSpecObj.PipePartSpecification.SpecSettings.ClassOrder;
            if (bMoveUp)
            {
                classorder.MoveUp(CategoryName);
            }
            else
            {
                classorder.MoveDown(CategoryName);
            }
            m_CurrentSpecObj.SpecModified = true;
            RefreshSpecList();
        }      
        /// <summary>
        /// The undo mark is written before the removal attempt. The spec is marked modified and
        /// refreshed only when an alias with that name was actually removed.
        /// </summary>
        private void HandleAliasReset(string ClassName)
        {
            m_CurrentSpecObj.UndoRecorder.WriteStartMark("AliasReset");
            if (m_CurrentSpecObj.PipePartSpecification.SpecSettings.AliasNames.Remove(ClassName))
            {
                m_CurrentSpecObj.SpecModified = true;
                RefreshSpecList();
            }
        }

        /// <summary>
        /// Hiding adds the name to HiddenNames and showing removes it. The spec is marked modified
        /// and refreshed in both cases, whether or not the collection changed.
        /// </summary>
        private void HandleTitleVisibility(bool bHide, string ClassName)
        {
            if (bHide)
            {
                m_CurrentSpecObj.PipePartSpecification.SpecSettings.HiddenNames.Add(ClassName);
            }
            else
            {
                m_CurrentSpecObj.PipePartSpecification.SpecSettings.HiddenNames.Remove(ClassName);
            }

            m_CurrentSpecObj.SpecModified = true;
            RefreshSpecList();
        }
        /// <summary>
        /// Every key/value pair becomes an AliasName added to the spec settings, all under one undo
        /// mark. bSave becomes true exactly when the dictionary has at least one key, so an empty
        /// dictionary leaves the spec unmodified and unrefreshed.
        /// </summary>
        private void HandleAliasChange(Dictionary<string, string> AliasDict)
        {
            bool bSave = false;
            m_CurrentSpecObj.UndoRecorder.WriteStartMark("AliasChange");
            foreach (var key in AliasDict.Keys)
            {
                var aliasname = new AliasName(key, AliasDict[key]);
                m_CurrentSpecObj.PipePartSpecification.SpecSettings.AliasNames.AddNewAlias(aliasname);
                bSave = true;
            }
            if (bSave)
            {
                m_CurrentSpecObj.SpecModified = true;
                RefreshSpecList();
            }
        }
        /// <summary>
        /// Only the first selected row is used. The notes key is always its ClassName, but the name
        /// shown in the dialog varies. Separator rows use their own SpecialRowData. Part and notes
        /// rows use the data of the class separator row found above the selected index. Any other
        /// row keeps the ClassName.
        /// </summary>
        private void HandleAddNotesToGroup()
        {
            var rows = m_SpecListView.GetSelectedRows();
            if (rows.Count > 0)
            {
                var specSheetRow = rows[0] as SpecSheetEditorRow;
                var SpecialRow = specSheetRow.SpecialRow;
                var GroupName = specSheetRow.ClassName;
                if (SpecialRow == SpecialRowType.eClassSeparatorNotControlled || SpecialRow == SpecialRowType.eEmptySeparator)
                {
                    GroupName = specSheetRow.SpecialRowData;
                }
                else if (SpecialRow == SpecialRowType.ePart || SpecialRow == SpecialRowType.eNotes)
                {
                    int index = m_SpecListView.GetSelectedIndex();
                    if (index > -1)
                    {
                        var seperatorRow = m_SpecListView.GetClassSeperatorRowForPartRow(index, specSheetRow.ClassName);
                        if (seperatorRow != null)
                        {
                            GroupName = seperatorRow.SpecialRowData;
                        }
                    }
                }
                OpenAddNotesToGroupDialog(specSheetRow.ClassName, GroupName);
            }
        }
        /// <summary>
        /// GroupName is the key the notes are stored under, and displayGroupName only fills the
        /// dialog's title text. AutoAccept is switched off while the dialog is open and restored
        /// before WriteNotes, which switches it off again itself. Notes are written only when the
        /// dialog result is true.
        /// </summary>
        private void OpenAddNotesToGroupDialog(string GroupName, string displayGroupName)
        {
            if (string.IsNullOrEmpty(GroupName))
                return;
            var bAccept = m_CurrentSpecObj.PartsRepository.AutoAccept;
            m_CurrentSpecObj.PartsRepository.AutoAccept = false;
            var groupNameText = string.Format(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_ANTGD_GROUP_NAME, displayGroupName);
            // The group's existing notes prefill the dialog so the user edits them rather than
            // starting blank.
            var notes = GetRelatedNotes(GroupName);
            var dlg = new AddNotesToGroup(AddNotesToGroup.CurrentRole.eAddNotesToGroup);
            dlg.Owner = m_SnCManager.MainWindow;
            dlg.GroupNameText = groupNameText;
            dlg.Notes = notes;
            dlg.ShowDialog();
            m_CurrentSpecObj.PartsRepository.AutoAccept = bAccept;
            if (dlg.DialogResult == Convert.ToBoolean(true))
            {
                WriteNotes(GroupName, dlg.Notes);
            }
        }

        /// <summary>
        /// Looks up the notes for the group in the pipe spec of the loaded families.
        /// </summary>
        private string GetRelatedNotes(string GroupName)
        {
            return SpecHelper.GetRelatedNotes(GroupName, m_CurrentSpecObj.PipePartSpecification);
        }
        /// <summary>
        /// Removing notes writes an empty note for the first selected row's class. WriteNotes
        /// replaces the group's note, so an entry with empty text remains.
        /// </summary>
        private void HandleRemoveNotesFromGroup()
        {
            var rows = m_SpecListView.GetSelectedRows();
            if (rows.Count > 0)
            {
                var specSheetRow = rows[0] as SpecSheetEditorRow;
                if (specSheetRow == null)
                    return;
                WriteNotes(specSheetRow.ClassName, string.Empty);
            }
        }
        /// <summary>
        /// Replaces the note of a group: any existing note under GroupName is removed before the
        /// new one is added, so one note exists per group name. An empty group name does nothing.
        /// AutoAccept is restored in finally, even when the update throws. The list is refreshed
        /// only when the update succeeded.
        /// </summary>
        private void WriteNotes(string GroupName, string Notes)
        {
            if (string.IsNullOrEmpty(GroupName))
                return;
            bool bSave = false;
            var bAccept = m_CurrentSpecObj.PartsRepository.AutoAccept;
            m_CurrentSpecObj.PartsRepository.AutoAccept = false;
            m_CurrentSpecObj.UndoRecorder.WriteStartMark("Updating Notes");
            using (var logger = new UnifiedLogger())
            {
                try
                {
                    GroupNote groupnote = new GroupNote(GroupName, Notes);
                    var pipeSpec = m_CurrentSpecObj.PipePartSpecification;
                    pipeSpec.Notes.Remove(GroupName);
                    pipeSpec.Notes.Add(groupnote);
                    bSave = true;
                    m_CurrentSpecObj.SpecModified = true;
                }
                catch (Exception ex)
                {
                    logger.Error = ex;
                    HelperUtils.PrintException(ex);
                }
                finally
                {
                    m_CurrentSpecObj.PartsRepository.AutoAccept = bAccept;
                }
            }
            if (bSave)
            {
                RefreshSpecList();
            }
        }
        /// <summary>
        /// When the style dialog is confirmed, the named long-description property is regenerated
        /// across the repository from the edited style, then the list is re-read. Exceptions end
        /// the method without a message.
        /// </summary>
        private void OpenEditLDStylesDialog(string StyleName, string PropertyName)
        {
            try
            {
                LongDescriptionEditorDialog longDescriptionEditorDialog = new LongDescriptionEditorDialog(m_CurrentSpecObj, StyleName);

                if (longDescriptionEditorDialog.ShowDialog() == true)
                {
                    Helper.UpdateLongDescriptions(m_CurrentSpecObj.PartsRepository, StyleName, PropertyName);
                    this.RefreshSpecList();
                }
            }
            catch (Exception ex)
            {
                return;
            }
        }
        /// <summary>
        /// Sets Flag to true only when the payload is a BooleanData and the style name is
        /// non-empty. Flag is never set to false, so otherwise the raiser's initial value stands.
        /// </summary>
        private void IsStyleAvaiable(ref RootEventArgsData READ,string StyleName)
        {
            try
            {
                var desData = READ as BooleanData;
                if (desData != null && !string.IsNullOrEmpty(StyleName))
                {
                    desData.Flag = true;
                }
            }
            catch (Exception ex)
            { return; }

        }

        /// <summary>
        /// Sets Flag to true only when a selected family has an actuator; otherwise Flag is left as
        /// the raiser set it.
        /// </summary>
        private void CheckIfRowHaveOperator(ref RootEventArgsData READ)
        {
            try
            {
                var desData = READ as BooleanData;
                var isAvaiable = !string.IsNullOrEmpty(GetFirstSelectValveFamilyGUID());
                if (desData != null && isAvaiable)
                {
                    desData.Flag = true;
                }
            }
            catch (Exception ex)
            { return; }
        }
        /// <summary>
        /// Returns false when the user cancels or closes the prompt, or when Save fails validation.
        /// It returns true after a successful save or after a discard, and never returns null.
        /// Discard rejects repository changes for each modified family, clears the flags and the
        /// spec's SpecModified, and re-reads the list for CurrentSelectSpec.
        /// </summary>
        public bool? ShowSpecSavingDialog()
        {
            StringCollection DlgBtnArray = new StringCollection();
            DlgBtnArray.Add(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_PIPING_COMP_MODIFIED_OPT_SAVE);
            DlgBtnArray.Add(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_PIPING_COMP_MODIFIED_OPT_DISCARD);
            TaskDialog TaskDlg = new TaskDialog(
                 Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_PIPING_COMP_MODIFIED_TITLE,
                 Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_PIPING_COMP_MODIFIED_MAINTEXT,
                 "",
                 MessageBoxImage.Warning,
                 Autodesk.Windows.TaskDialogCommonButtons.Cancel,
                 DlgBtnArray);
            var clickedBtn = TaskDlg.Show(m_SnCManager.MainWindow);
            var selection = clickedBtn;
            if (selection != TaskDialogSaveResult &&
                selection != TaskDialogDiscardResult)
            {
                return false;
            }

            var bShowSpecSavingDialog = true;
            if (selection == TaskDialogSaveResult)
            {
                if (!Save())
                {
                    return false;  //Cancel the selection change
                }
            }
            else if (selection == TaskDialogDiscardResult)
            {
                foreach (var partFamilyWrapper in m_CurrentPartFamilyWrapperDic.Values.Where(p => p.IsModified))
                {
                    // Uncommitted repository changes are rolled back. The cached data for the
                    // family's part type and the size map is cleared along with them.
                    partFamilyWrapper.PartFamily.Repository.RejectChanges();
                    partFamilyWrapper.PartFamily.Repository.ClearFilterCache(partFamilyWrapper.PartFamily.PartType);
                    partFamilyWrapper.PartFamily.Repository.ClearSizeMap();
                    partFamilyWrapper.IsModified = false;
                }
                // The spec file is taken from the first wrapper, the same object m_CurrentSpecObj
                // returns.
                m_CurrentPartFamilyWrapperDic.First().Value.PartFamily.SpecFile.SpecModified = false;
                var spo = SpecFileCollection.GetSpecFileObject(CurrentSelectSpec);
                FulFillSpecSheetList(spo);
            }

            return bShowSpecSavingDialog;
        }
        /// <summary>
        /// Acts only on a single selected SpecSheetEditorRow. A part row opens the property editor
        /// on its first tab.
        /// </summary>
        private void HandleSpecListViewDoubleClick()
        {
            var selectedArrayList = (m_SpecListView.GetSelectedRows());
            if (selectedArrayList.Count != 1)
            {
                return;
            }
            var row = selectedArrayList[0] as SpecSheetEditorRow;
            if (row == null)
            {
                return;
            }
            if (row.SpecialRow == SpecialRowType.eNotes)
            {
                if (string.IsNullOrEmpty(row.ClassName))
                {
                    return;
                }

                var selectedindex = m_SpecListView.GetSelectedIndex();
                var className = row.ClassName;
                if (selectedindex > -1)
                {
                    var seperatorRow = m_SpecListView.GetClassSeperatorRowForPartRow(selectedindex, row.ClassName);
                    if (seperatorRow != null)
                    {
                        var groupname = seperatorRow.SpecialRowData;
                    }
                }
            }
            else if (row.SpecialRow == SpecialRowType.ePart)
            {
                OpenSpecPropertyEditorDialog();
            }
        }
        /// <summary>
        /// Opens the part editor only when parts are loaded, a spec object exists, and exactly one
        /// family is selected; multi-family selections return here. Pending edits of that family
        /// are pushed with Update before the dialog reads it. Exceptions are logged and the dialog
        /// is not shown.
        /// </summary>
        private void OpenSpecPropertyEditorDialog(int tab_idx = 0)
        {
            using (var logger = new UnifiedLogger())
            {
                try
                {
                    if (m_CurrentPartList == null || m_CurrentPartList.Count == 0)
                    {
                        return;
                    }
                    if (m_CurrentSpecObj == null)
                    {
                        return;
                    }

                    if (m_CurrentPartFamilyWrapperDic == null || m_CurrentPartFamilyWrapperDic.Count != 1)
                    {
                        return;
                    }
                    var firstPartFamilyWrapper = m_CurrentPartFamilyWrapperDic.First().Value;
                    // Update runs only when the wrapper is modified, so unchanged families are
                    // passed as they are.
                    if (firstPartFamilyWrapper.IsModified) firstPartFamilyWrapper.Update();
                    var valueSources = SpecPartFamilyProps?.ComboxSourcesDic;
                    // The dialog receives the catalog file dictionary, the size list's block info,
                    // the current domain and the family panel's combo sources. This lets it
                    // present the same choices as the panels.
                    EditPartsDlg partsDlg = new EditPartsDlg(m_SnCManager, m_CurrentSpecObj, firstPartFamilyWrapper, CatalogFileCollection.CatalogFileDictionary, m_SpecPartSizeListView.CurrentBlockInfoDic, domain, valueSources)
                    {
                        Owner = m_SnCManager.MainWindow
                    };
                    partsDlg.ShowTabByIndex(tab_idx);
                    partsDlg.ShowDialog();
                }
                catch (Exception ex)
                {
                    logger.Error = ex;
                }
            }
        }
        /// <summary>
        /// Method invoked to launch the part priority dialog
        /// </summary>
        private void OpenPartUsePriorityDialog(SpecSheetEditorRow Row)
        {
            // Needs both a loaded spec and a row; otherwise nothing is shown.
            if (this.m_CurrentSpecObj == null)
            {
                return;
            }
            if (Row == null)
            {
                return;
            }
            try
            {
               // The list is refreshed after the dialog closes whatever its result, so priority
               // changes show immediately. Exceptions are printed and the refresh is skipped.
               var partPriority = new PartUsePriority(Row, this.m_CurrentSpecObj) { Owner = m_SnCManager.MainWindow };
                partPriority.ShowDialog();
                RefreshSpecList();
            }
            catch (Exception ex)
            {
                HelperUtils.PrintException(ex);
                return;
            }
        }

        /// <summary>
        /// When no part row is selected, the preview, the description and both panels are emptied,
        /// but the wrapper dictionary is kept. Otherwise the spec is resolved by CurrentSelectSpec
        /// and the selection goes through SetParts and RefreshPreviewImage.
        /// </summary>
        private void HandleSpecListSelectionChange()
        {
            var selectedNormalRows = GetSelectedSpecSheetEditorRows();
            if (selectedNormalRows == null)
            {
                FamilyPreviewImage.Source = null;
                PartDescrpLable.Text = null;
                SpecPartFamilyProps.CurrentPartList = null;
                m_SpecPartSizeListView.CurrentPartList = null;
                return;
            }

            var spo = SpecFileCollection.GetSpecFileObject(CurrentSelectSpec);
            SetParts(selectedNormalRows, spo);
            RefreshPreviewImage();
        }

        /// <summary>
        /// Returns true at once when nothing is loaded. Each family must pass its Check, and both
        /// panels must pass IsPropsValid. Only then are the column layout, the family panel and the
        /// size list saved. Those saves come before AcceptChanges, so the accepted state includes
        /// the panels' edits. Modified flags and SpecModified are cleared last.
        /// </summary>
        public bool Save()
        {
            if (m_CurrentPartFamilyWrapperDic == null || m_CurrentPartFamilyWrapperDic.Count == 0)
            {
                return true;
            }            

            // All stops at the first family whose Check fails, so later families are not checked.
            if (!m_CurrentPartFamilyWrapperDic.Values.All(p =>  p.Check(m_SnCManager.MainWindow)))
                return false;

            if (!IsPropsValid())
            {
                Helper.ShowPropertyInvalidWarning(m_SnCManager.MainWindow);
                return false;
            }

            m_SpecListView.SaveColumnSetting();
            SpecPartFamilyProps.Save();
            m_SpecPartSizeListView.Save();
            m_CurrentSpecObj.PipePartSpecification.AcceptChanges();
            foreach (var partFamilyWrapper in m_CurrentPartFamilyWrapperDic.Values.Where(p => p.IsModified))
            {
                partFamilyWrapper.IsModified = false;
            }
            m_CurrentSpecObj.SpecModified = false;
            return true;
        }

        /// <summary>
        /// Persists only the column layout, leaving the spec data untouched.
        /// </summary>
        public void SaveSettings()
        {
            m_SpecListView.SaveColumnSetting();
        }

        /// <summary>
        /// For multi-selections whose geometry names differ, the shared multi-family bitmap and
        /// text are shown. Otherwise, including several families sharing class and geometry, the
        /// first part's image and family long description are used. The image is 80 wide when
        /// present and 0 wide when absent, so it takes no horizontal space.
        /// </summary>
        private void RefreshPreviewImage()
        {
            System.Drawing.Bitmap geometryImage = null;
            m_FamilyPreviewImage = null;
            if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eDiffClassDiffGeoName ||
                m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassDiffGeoName)
            {
                m_FamilyPreviewImage = Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.MultiplePartFamiles;
                PartDescrpLable.Text = Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_EDIT_MULTIPLE_PART_FAMILIES;
            }
            else
            {
                if (m_CurrentPartList != null && m_CurrentPartList.Count > 0)
                {
                    var firstPart = m_CurrentPartList[0];
                    // The helper fills both bitmaps by ref: the family preview that is displayed
                    // and a geometry image.
                    Helper.GetPartGeomertyImage(firstPart, ref m_FamilyPreviewImage, ref geometryImage);
                    PartDescrpLable.Text = firstPart[HelperUtils.PartFamilyLongDesc].ToString();
                }
            }

            if (m_FamilyPreviewImage != null)
            {
                FamilyPreviewImage.Source = HelperUtils.loadBitmap(m_FamilyPreviewImage);
                FamilyPreviewImage.Width = 80;
                FamilyPreviewImage.Margin = new Thickness(10, -40, 15, 0);
                // The geometry bitmap is disposed only after the preview has been converted for
                // display.
                if (geometryImage != null)
                {
                    geometryImage.Dispose();
                }
            }
            else
            {
                FamilyPreviewImage.Source = null;
                FamilyPreviewImage.Width = 0;
                FamilyPreviewImage.Margin = new Thickness(0, -40, 0, 0);
            }
        }

        /// <summary>
        /// Set the selected parts
        /// </summary>
        public void SetParts(ArrayList selectedRows, SpecFileObject sfo = null)
        {
            // An explicit spec object wins over the one derived from the previous selection; with
            // neither, the selection is left unchanged.
            SpecFileObject spo = sfo != null ? sfo : m_CurrentSpecObj;

            if (spo == null) return;
            // The dictionary is replaced, so wrappers of the previous selection and their unsaved
            // edits are dropped. This is why the part-list selection handler asks to save first.
            m_CurrentPartFamilyWrapperDic = new Dictionary<string, PartFamilyWrapper>();
            var parts = new List<Part>();
            // The typed loop casts each element, so every entry of selectedRows must be a
            // SpecSheetEditorRow; only part rows are turned into families.
            foreach (SpecSheetEditorRow selectedRow in selectedRows)
            {
                if (selectedRow.SpecialRow == SpecialRowType.ePart)
                {
                    string PartClass = selectedRow.PartFamilyId;
                    string familyType = selectedRow.ClassName;
                    // m_PartsRepository is derived from the dictionary just replaced. For the
                    // first part row it is null and no cache is cleared; from the second part row
                    // on it is the first new family's repository.
                    m_PartsRepository?.ClearFilterCache(familyType);
                    PartFamily partFamily = new PartFamily(spo, familyType, PartClass);
                    var partFamilyWrapper = new PartFamilyWrapper(partFamily);
                    partFamilyWrapper.PrepareProperties();
                    Helper.SetPFWUnit(ref partFamilyWrapper);
                    // Keyed by family id, so the dictionary holds one wrapper per distinct family.
                    m_CurrentPartFamilyWrapperDic[PartClass] = partFamilyWrapper;
                    parts.AddRange(partFamily.Parts);
                }
            }            
            // An empty part list gives eBlockBased. For example, a block-based valve plus one
            // parametric pipe give eP3dParametric, because one non-"BLK" domain is enough.
            if (parts.Any(p=> p.Geometry.Domain != "BLK"))
            {
                domain = FamilyType.eP3dParametric;
            }
            else
            {
                domain = FamilyType.eBlockBased;
            }
            // Counts all selected rows, including separators. For example, one part row plus one
            // notes row still goes through the classification, which then sees a single family's
            // parts.
            if (selectedRows.Count > 1 && parts.Count > 0)
            {
                m_PartFamilyMultiSelectType = GetPartFamilyMultiSelectType(parts);
            }
            else
            {
                m_PartFamilyMultiSelectType = PartFamilyMultiSelectType.eNone;
            }

            // The editor and catalog buttons stay enabled only for a single-family selection.
            // OpenSpecPropertyEditorDialog additionally needs exactly one wrapper.
            if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eNone)
            {
                PropertyEditorButton.IsEnabled = true;
                EditInCatalogBtn.IsEnabled = true;
            }
            else
            {
                PropertyEditorButton.IsEnabled = false;
                EditInCatalogBtn.IsEnabled = false;
            }
            
            // By this point the dictionary holds the new families, so the combo sources come from
            // the repository of the new selection.
            if (m_PartsRepository != null)
            {
                SpecPartFamilyProps.SetComboxItemSources(m_PartsRepository.Database, true);
            }
            // Both panels get the same dictionary and part list, so edits made in either go to the
            // same wrappers.
            SpecPartFamilyProps.SetPartFamilyWrapper(m_CurrentPartFamilyWrapperDic, parts, m_PartFamilyMultiSelectType, ref m_SnCManager);
            m_SpecPartSizeListView.SetPartFamilyWrapper(m_CurrentPartFamilyWrapperDic, parts, m_PartFamilyMultiSelectType, domain);
            // Assigned last, after both panels have been set up with the new parts.
            m_CurrentPartList = parts;
        }

        /// <summary>
        /// Requires a non-empty list. A part type differing from the first part's also forces the
        /// geometry flag false, so any class difference gives eDiffClassDiffGeoName. For example,
        /// two elbows with geometry names G1 and G2 give eSameClassDiffGeoName. Comparisons are
        /// ordinal, so names differing only by case count as different.
        /// </summary>
        private PartFamilyMultiSelectType GetPartFamilyMultiSelectType(List<Part> parts)
        {
            // Check whether part classes and geometry names are the same across multiple selected part families
            string firstclass = parts[0].PartType;
            string firstgeom = parts[0].Geometry.Name;
            bool bClassSame = true;
            bool bGeoSame = true;
            foreach (var part in parts)
            {
                if (string.Compare(part.PartType, firstclass, StringComparison.Ordinal) != 0)
                {
                    bClassSame = false;
                    bGeoSame = false;
                }
                if (string.Compare(part.Geometry.Name, firstgeom, StringComparison.Ordinal) != 0)
                {
                    bGeoSame = false;
                }
            }
            if (bClassSame && bGeoSame)
            {
                return PartFamilyMultiSelectType.eSameClassSameGeoName;//both geometry and classes are same
            }
            else if (bClassSame && !bGeoSame)
            {
                return PartFamilyMultiSelectType.eSameClassDiffGeoName;// classes are same, geometry names are diff
            }
            else
            {
                return PartFamilyMultiSelectType.eDiffClassDiffGeoName;//class names are diff
            }
        }

        #endregion
        #endregion


        #region FamilyProperties
        /// <summary>
        /// The family tab shows the family panel and its scroll viewer and hides the size grid; any
        /// other tab does the reverse. Hidden keeps the layout space of the hidden elements, while
        /// Collapsed gives up the size grid's space.
        /// </summary>
        private void PropertyTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PropertyTab.SelectedItem as TabItem == PartFamilyPropertiesTab)
            {
                this.SpecPartFamilyProps.Visibility = Visibility.Visible;
                this.SpecPartSizeListGrid.Visibility = Visibility.Collapsed;
                this.PartFamilyScrollViewer.Visibility = Visibility.Visible;
            }
            else
            {
                this.SpecPartFamilyProps.Visibility = Visibility.Hidden;
                this.SpecPartSizeListGrid.Visibility = Visibility.Visible;
                this.PartFamilyScrollViewer.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Opens the part editor on its first tab.
        /// </summary>
        private void PropertyEditorClicked(object sender, RoutedEventArgs e)
        {
            OpenSpecPropertyEditorDialog();
        }
        /// <summary>
        /// Keeps only selected part rows. It returns null rather than an empty list when the
        /// selection is empty or has no part rows, and callers test for null.
        /// </summary>
        public ArrayList GetSelectedSpecSheetEditorRows()
        {
            var selectedRows = m_SpecListView.GetSelectedRows();
            if (selectedRows == null || selectedRows.Count == 0)
            {
                return null;
            }            
            var array = new ArrayList();
            foreach (var row in selectedRows)
            {
                var normalrow = row as SpecSheetEditorRow;
                if (normalrow != null && normalrow.SpecialRow == SpecialRowType.ePart)
                {
                    array.Add(normalrow);
                }
            }
            if (array.Count != 0)
            {
                return array;
            }
            return null;
        }
        /// <summary>
        /// Raw selection, including separator and notes rows.
        /// </summary>
        public ArrayList GetSelectedRows()
        {
            return m_SpecListView.GetSelectedRows();
        }
        #endregion
        #region Remove Parts From Spec
        private void RemoveFromSpecBtn_Click(object sender, RoutedEventArgs e)
        {
            RemovePartFromSpec();
        }

        /// <summary>
        /// Removes the selected part families, or whole classes for class separator rows, from the
        /// current spec after the user confirms. Every removal happens under one undo mark with
        /// AutoAccept off, and each row advances the progress dialog. Afterwards, if no bolt set
        /// remains, the standard bolt length table is emptied. A next row is then chosen for
        /// selection and the list is re-read.
        /// </summary>
        private void RemovePartFromSpec()
        {
            if (this.m_CurrentSpecObj == null)
            {
                return;
            }
            // The spec object's string form is the name given to the confirmation prompt; an empty
            // one ends the method.
            String specFilePath = this.m_CurrentSpecObj.ToString();
            if (string.IsNullOrEmpty(specFilePath))
            {
                return;
            }
            if (!Helper.ShowPartsRemoveWarning(specFilePath, m_SnCManager.MainWindow))
            {
                return;
            }
            var filterRowTypes = new ArrayList();
            filterRowTypes.Add(SpecialRowType.ePart);
            filterRowTypes.Add(SpecialRowType.eClassSeparatorNotControlled);
            var selectedrows = GetSelectedRows();
            if (selectedrows == null || selectedrows.Count <= 0)
            {
                return;
            }
            var families_remove_valactmap__becomes_emply_list = new List<string>();
            var familyid_list = new List<string>();
            ProgressDialog progressDialog = new ProgressDialog();
            // Each processed row advances the bar by an equal share. For example, four selected
            // rows give 25 per step.
            progressDialog.ProgressIncrement = 100.0 / selectedrows.Count;
            progressDialog.Owner = m_SnCManager.MainWindow;
            progressDialog.SetMainOperationText(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_PROGRESS_REMOVINGFROMSPEC);
            progressDialog.Show();
            var bAccept = m_CurrentSpecObj.PartsRepository.AutoAccept;
            m_CurrentSpecObj.PartsRepository.AutoAccept = false;
            m_CurrentSpecObj.UndoRecorder.WriteStartMark("Remove parts from specification");
            using (var logger = new UnifiedLogger())
            {
                try
                {
                    // The typed loop casts each selected row, so non-SpecSheetEditorRow items
                    // throw and end up in the catch below.
                    foreach (SpecSheetEditorRow row in selectedrows)
                    {
                        if (!filterRowTypes.Contains(row.SpecialRow))
                        {
                            continue;
                        }
                        bool isClassSeperator = false;
                        if (row.SpecialRow == SpecialRowType.eClassSeparatorNotControlled)
                        {
                            isClassSeperator = true;
                            // A class separator removes its whole class, so its class name is
                            // recorded to skip that class when choosing the next selection.
                            families_remove_valactmap__becomes_emply_list.Add(row.ClassName);
                        }
                        string partFamilyClass = row.ClassName;
                        string partFamilyId = row.PartFamilyId;
                        string partFamilyLongDescriptiom = row.LongDesc;
                        familyid_list.Add(row.PartFamilyId);
                        progressDialog.SetSubOperationText(partFamilyLongDescriptiom);
                        progressDialog.ProgressStep();
                        string whereClause = string.Empty;
                        if (!isClassSeperator)
                        {
                            // Part rows are limited to their own family. The empty where clause of
                            // a separator selects every part of the class. A malformed family id
                            // makes the Guid constructor throw, which the catch below logs.
                            whereClause = string.Format("{0} = {1}", "PartFamilyId", PnPDatabase.ToSQLLiteral(new Guid(partFamilyId)));
                        }

                        PartQueryResults partQueryResults = this.m_CurrentSpecObj.PartsRepository.SelectParts(partFamilyClass, whereClause);
                        Part part;
                        // Ordinal, case-sensitive comparison with the valve class name.
                        bool isValveCategory = HelperUtils.Valve == partFamilyClass;
                        List<Part> partList = new List<Part>();
                        while ((part = partQueryResults.NextPart()) != null)
                        {
                            partList.Add(part);
                        }
                        if (partList.Count > 0)
                        {
                            // For valves, actuator map rows tied to them are cleaned before the
                            // parts are removed.
                            if (isValveCategory)
                            {
                                PnPTable partTable = this.m_CurrentSpecObj.PartsRepository.GetPartTable("ValveActuatorMap");
                                CleanValveActuatorMapTable(partTable, partList);
                            }
                            Helper.RemovePartsFromSpec(this.m_CurrentSpecObj, partList);
                            this.m_CurrentSpecObj.SpecModified = true;

                        }
                        partQueryResults.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error = ex;
                    HelperUtils.PrintException(ex);
                }
                finally
                {
                    // AutoAccept is restored even when a removal throws.
                    this.m_CurrentSpecObj.PartsRepository.AutoAccept = bAccept;
                }
            }
            // No bolt set is left when the query returns null or its first result is null. In that
            // case every row of the standard bolt length table is deleted.
            PartQueryResults bQRs = this.m_CurrentSpecObj.PartsRepository.SelectParts("BoltSet", null);
            if (bQRs == null || bQRs.NextPart() == null)
            {
                PnPTable table = this.m_CurrentSpecObj.PartsRepository.GetPartTable("StandardBoltLength");
                if (table != null)
                {
                    // Cached rows are refreshed first so the delete loop acts on the table's
                    // current rows.
                    table.RefreshCachedRows();
                    foreach (PnPRow row in table.Select())
                    {
                        row.Delete();
                    }
                }
            }
            progressDialog.SetMainOperationText(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_PROGRES_REFRESHSPECVIEW);
            progressDialog.SetSubOperationText(string.Empty);
            progressDialog.ProgressStepTo(100.0);
            int idx = -1;
            // Searches forward from the old selection for the first row that is not a separator
            // and belongs to neither a removed class nor a removed family. For example, with the
            // old index at 3, a separator at 4, a removed family at 5 and another family at 6,
            // index 6 is chosen. The index is set before RefreshSpecList, so the rebind captures
            // that row and selects it again.
            int oldselectedindex = m_SpecListView.GetSelectedIndex();
            var allrows = m_SpecListView.GetAllRows();
            // An old index of -1 starts the search at row 0; an old index on the last row skips
            // the search.
            if (allrows.Count > 0 && oldselectedindex < allrows.Count - 1)
            {
                for (int i = oldselectedindex + 1; i < allrows.Count; i++)
                {
                    var familyrow = allrows[i] as SpecSheetEditorRow;
                    if (familyrow != null)
                    {
                        if (familyrow.SpecialRow != SpecialRowType.eClassSeparatorNotControlled && !families_remove_valactmap__becomes_emply_list.Contains(familyrow.ClassName) && !familyid_list.Contains(familyrow.PartFamilyId))
                        {
                            idx = i;
                            break;
                        }
                    }
                }
            }
            if (idx != -1)
            {
                m_SpecListView.SetSelectedIndex(idx);
            }

            RefreshSpecList();
            progressDialog.ProgressStepComplete();
        }
        #endregion
        #region Add parts To Spec
        private void AddToSpecBtn_Click(object sender, RoutedEventArgs e)
        {
            var addpartReadOnlyValue = new RootEventArgsData();
            // Adding is done by whatever listens for eAddPartsToSpec; the payload carries no data.
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eAddPartsToSpec, (RootEventArgsData)addpartReadOnlyValue));
        }
        #endregion
        #region Valve Actuator Map

        /// <summary>
        /// For each valve with a non-empty body family id, the map entries of that body family are
        /// read from the repository. Entries whose actuator id equals the valve's actuator size id
        /// lead to deleting every table row with that valve family id and actuator id.
        /// </summary>
        private void CleanValveActuatorMapTable(PnPTable VAMapTable, List<Part> valvePartsToRemove)
        {
            //for each valve in the list
            foreach (Part valve in valvePartsToRemove)
            {
                // Null or empty body family ids are skipped, so the Guid constructor below only
                // sees non-empty text.
                if (valve[HelperUtils.ValveBodyFamilyId] != null && !string.IsNullOrEmpty(valve[HelperUtils.ValveBodyFamilyId].ToString()))
                {
                    Guid valveBodyFamilyId = new Guid(valve[HelperUtils.ValveBodyFamilyId].ToString());
                    //for each mapentry in specfile matching bodyfamily
                    foreach (var mapEntry in this.m_CurrentSpecObj.PartsRepository.SelectValveActuatorMapEntries(valveBodyFamilyId))
                    {
                        //filter entries based on valve actuatorId
                        if (mapEntry.ActuatorSizeRecordId.Equals(valve[HelperUtils.ActuatorPartSizeId]))
                        {
                            // we find an entry from map whose 2 of the params are those of the valve. now we check
                            //whether there is any map entry exists with those 2 params
                            string whereClause = String.Format("{0}={1} and {2}={3}",
                                PnPDatabase.ToSQLIdentifier("ValvePartFamilyId"),
                                PnPDatabase.ToSQLLiteral(valveBodyFamilyId),
                                PnPDatabase.ToSQLIdentifier(HelperUtils.ActuatorPartSizeId),
                                PnPDatabase.ToSQLLiteral(mapEntry.ActuatorSizeRecordId)); 

                            // The rows are removed from VAMapTable's Rows collection, so the
                            // deletion acts on the table passed in.
                            foreach (var VAMapRow in VAMapTable.Select(whereClause))
                            {
                                VAMapTable.Rows.Remove(VAMapRow);
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region Export
        /// <summary>
        /// Export receives all spec rows with file details left out, plus a blank class separator
        /// row inserted at index 0. When no spec is loaded, null is passed to the export source.
        /// </summary>
        public PnP3dSpecSheetExportSource GetSpecSheetExportElement()
        {
            ArrayList arrayList = GetAllRows();
            if (arrayList != null)
            {
                arrayList.Insert(0, new SpecSheetEditorRow(SpecialRowType.eClassSeparator, string.Empty, string.Empty, string.Empty));
            }
            return new PnP3dSpecSheetExportSource(arrayList);
        }

        /// <summary>
        /// Needs a loaded spec; the export rows are fetched from the spec object's pipe
        /// specification.
        /// </summary>
        public PnP3dSpecDataExportSource GetSpecDataExportElement()
        {
            var filepath = this.m_CurrentSpecObj.FileName;
            var pipeSpecObj = this.m_CurrentSpecObj.PipePartSpecification;
            var NewSpecRows = SpecHelper.FetchSpecDataForExport(pipeSpecObj);
            return new PnP3dSpecDataExportSource(NewSpecRows, pipeSpecObj);
        }
        #endregion

        #region Print
        /// <summary>
        /// Splits the spec rows into page grids sized to the page minus the margins. Each add
        /// helper returns false when its row would pass the page's allowed height; the loop then
        /// opens a new page and retries the same index. A row that fails even right after its own
        /// page was opened gets a page of its own with no height limit. The previous page size is
        /// restored afterwards.
        /// </summary>
        public ArrayList GetPrintElement(double Width, double Height)
        {
            ArrayList elements = new ArrayList();

            // File-detail rows are included here so the detail row can be found and printed.
            ArrayList specRows = GetAllRows(null,false);

            if (specRows == null)
            {
                // No spec loaded yields an empty page list.
                return elements;
            }

            if (specRows.Count == 0)
            {
                return elements;
            }

            int idx = 0;            
            bool bCreate = true;
            
            //Fetch file details row
            SpecSheetEditorRow FileSSER = null;
            // FileSSER holds the first file-detail row; each page that prints details uses it.
            foreach (SpecSheetEditorRow SSER in specRows)
            {
                if (SSER.SpecialRow == SpecialRowType.ePartFileDetail)
                {
                    FileSSER = SSER;
                    break;
                }
            }            

            //Page setup
            PageSetupSettings pageSetupSettings = null;
            XmlIO_Helper.ReadPageSetupUserSettingsXML(ref pageSetupSettings);
            //Print Width 
            double allowedWidth = Width - (pageSetupSettings.LeftMargin + pageSetupSettings.RightMargin);
            //Print Height
            double allowedHeight = Height - (pageSetupSettings.TopMargin + pageSetupSettings.BottomMargin);

            
            //'Print File Details' and 'Include Column Headers' settings
            SpecEditorSettings specSettings = null;
            XmlIO_Helper.ReadSpecEditorUserSettingsXML(ref specSettings);
            // Without saved user settings, a default settings object supplies both print options.
            if (specSettings == null)
            {
                specSettings = new SpecEditorSettings();
            }
            bool bPrintFileDetail = specSettings.PrintFileDetails;
            bool bPrintHeaders = specSettings.PrintColumnHeaders;

            //Keeps track of height of the SpecTable BeingGenerated
            double heightOccupied = 0;

            // Holds the page currently being filled; every page grid is also kept in elements, in
            // page order.
            Grid SpecTableGrid = null;
            // Index of the row that opened the current page. A row that does not fit even on an
            // empty page is placed on a page of its own without the height limit.
            int pageStartIdx = -1;
            bool bOversizedRow = false;
            // Keeps the normal page height so it can be restored after an oversized row.
            double pageHeight = allowedHeight;
            while (idx < specRows.Count)
            {
                if (bCreate)
                {
                    // Reaching the same index as the last page start means the row did not fit on
                    // a page that started with it. For example, a 1200-high note on a 900-high
                    // page fails, a new page opens at the same index, and it fails again. That
                    // page is dropped and the row is retried with no limit.
                    if (idx == pageStartIdx)
                    {
                        elements.Remove(SpecTableGrid);
                        bOversizedRow = true;
                    }
                    pageStartIdx = idx;
                    SpecTableGrid = new Grid();                    
                    SpecTableGrid.Width = allowedWidth;
                    SpecTableGrid.Height = allowedHeight;
                    SpecTableGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
                    SpecTableGrid.VerticalAlignment = VerticalAlignment.Stretch;
                    SpecTableGrid.Margin = new Thickness(pageSetupSettings.LeftMargin, pageSetupSettings.TopMargin, pageSetupSettings.RightMargin, pageSetupSettings.BottomMargin);
                    if (SpecTableGrid != null)
                    {
                        elements.Add(SpecTableGrid);
                    }
                    bCreate = false;
                    // Resetting to 0 also discards the height counted for a row that was just
                    // rejected.
                    heightOccupied = 0;
                    if (bOversizedRow)
                    {
                        // Lifted for this one page only; it is restored after the row is placed.
                        allowedHeight = double.PositiveInfinity;
                    }
                }

                SpecSheetEditorRow SSER = specRows[idx] as SpecSheetEditorRow;
                if (SSER != null)
                {
                    //Add rows if it has not been added
                    if (idx == 0 || heightOccupied == 0)
                    {
                        //Add Column Rows
                        if ((idx == 0) ||bPrintHeaders) 
                        {
                            if (!AddHeaderPrintRow(SSER, ref SpecTableGrid, ref allowedWidth, ref allowedHeight, ref heightOccupied))
                            {
                                bCreate = true;                                
                                continue;
                            }
                        }
                        // File details are printed at every page start when the setting is on. A
                        // page whose first row is the file-detail row also gets them.
                        if ((SSER.SpecialRow == SpecialRowType.ePartFileDetail)|| bPrintFileDetail)
                        {
                            //Add File Details row
                            if (!AddFileDetailsPrintRow(FileSSER, ref SpecTableGrid, ref allowedWidth, ref allowedHeight, ref heightOccupied))
                            {
                                bCreate = true;
                                continue;
                            }
                        }
                    }

                    //Row type = class separator
                    if (SSER.SpecialRow == SpecialRowType.eClassSeparatorNotControlled)
                    {
                        //Add SpecialRow
                        if (!AddClassSeperatorPrintRow(SSER, ref SpecTableGrid, ref allowedWidth, ref allowedHeight, ref heightOccupied))
                        {
                            bCreate = true;
                            continue;
                        }
                    }
                    //Row type = empty separator
                    else if (SSER.SpecialRow == SpecialRowType.eEmptySeparator)
                    {
                        if (!AddEmptySeperatorPrintRow(SSER, ref SpecTableGrid, ref allowedWidth, ref allowedHeight, ref heightOccupied))
                        {
                            bCreate = true;
                            continue;
                        }
                    }
                    //Row type = notes
                    else if (SSER.SpecialRow == SpecialRowType.eNotes)
                    {
                        if (!AddNotesPrintRow(SSER, ref SpecTableGrid, ref allowedWidth, ref allowedHeight, ref heightOccupied))
                        {
                            bCreate = true;
                            continue;
                        }
                    }
                    //Row type = part
                    else if (SSER.SpecialRow == SpecialRowType.ePart)
                    {
                        if (!AddPartPrintRow(SSER, ref SpecTableGrid, ref allowedWidth, ref allowedHeight, ref heightOccupied))
                        {
                            bCreate = true;
                            continue;
                        }
                    }

                    // The index advances only after a row was placed. Row types with no branch
                    // above, such as the file-detail row, are consumed without adding anything
                    // more.
                    idx++;
                    if (bOversizedRow)
                    {
                        // After the oversized row, the limit is restored and a new page is forced,
                        // so later rows do not share the unlimited page.
                        allowedHeight = pageHeight;
                        bOversizedRow = false;
                        bCreate = true;
                    }
                }                
            }
            return elements;
        }

        /// <summary>
        /// Uses the separator layout with an empty label, so no dashed lines are drawn either.
        /// </summary>
        private bool AddEmptySeperatorPrintRow(SpecSheetEditorRow SSER, ref Grid SpecTableGrid, ref double dAllowedWidth, ref double dAllowedHeight, ref double dOccupiedHeight)
        {   
            string sSeparatorString = String.Empty;
            return AddSeperatorPrintRow(ref SpecTableGrid, ref dAllowedWidth, ref dAllowedHeight, ref dOccupiedHeight, sSeparatorString);           
        }

        /// <summary>
        /// The four labels match the column order AddPartPrintRow uses for a part's values.
        /// </summary>
        private bool AddHeaderPrintRow(SpecSheetEditorRow SSER, ref Grid SpecTableGrid, ref double dAllowedWidth, ref double dAllowedHeight, ref double dOccupiedHeight)
        {
            StringCollection PropertyValues = new StringCollection();

            PropertyValues.Add(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_PRINT_MINSIZE);
            PropertyValues.Add(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_PRINT_TO);
            PropertyValues.Add(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_PRINT_MAXSIZE);
            PropertyValues.Add(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_PRINT_LONGDESC);
            return AddPrintRow(PropertyValues, ref SpecTableGrid, ref dAllowedWidth, ref dAllowedHeight, ref dOccupiedHeight,true);
        }
        /// <summary>
        /// Minimum size, "to", maximum size and long description, in the header's column order.
        /// </summary>
        private bool AddPartPrintRow(SpecSheetEditorRow SSER, ref Grid SpecTableGrid, ref double dAllowedWidth, ref double dAllowedHeight, ref double dOccupiedHeight)
        {
            StringCollection PropertyValues = new StringCollection();

            PropertyValues.Add(SSER.MinSize);
            PropertyValues.Add(SSER.To);
            PropertyValues.Add(SSER.MaxSize);
            PropertyValues.Add(SSER.LongDesc);
            return AddPrintRow(PropertyValues, ref SpecTableGrid, ref dAllowedWidth, ref dAllowedHeight, ref dOccupiedHeight, false);
        }

        /// <summary>
        /// Adds one four-column row to the page grid and returns false when it would exceed the
        /// allowed height. The row definition is added first and removed again on overflow.
        /// dOccupiedHeight stays increased even then, which is harmless because the caller always
        /// opens a new page and resets it to 0.
        /// </summary>
        private bool AddPrintRow(StringCollection PropertyValues,ref Grid SpecTableGrid, ref double dAllowedWidth, ref double dAllowedHeight, ref double dOccupiedHeight, bool bHeaderRow)
        {
            //Create new row definition
            RowDefinition rowDefinition = new RowDefinition();
            SpecTableGrid.RowDefinitions.Add(rowDefinition);

            //Create new grid to prepare for the row
            Grid RowGrid = new Grid();
            RowGrid.Width = dAllowedWidth;
            
            //Prepare columns for row
            for (int i = 0; i < PropertyValues.Count; i++)
            {
                ColumnDefinition columnDefinition = new ColumnDefinition();
                RowGrid.ColumnDefinitions.Add(columnDefinition);
                if (i == 1)//'To' row
                {
                    columnDefinition.Width = new GridLength(1, GridUnitType.Star);
                }
                else if (i == 3)//Long Description
                {
                    columnDefinition.Width = new GridLength(5, GridUnitType.Star);
                }
                else
                {
                    // Widths are 2:1:2:5 stars. For example, with 720 units across ten stars, the
                    // columns get 144, 72, 144 and 360.
                    columnDefinition.Width = new GridLength(2, GridUnitType.Star);
                }
                
            }

            
            //Adding the columns
            for (int i = 0; i < PropertyValues.Count; i++)
            {
                Border border = new Border();
                border.HorizontalAlignment = HorizontalAlignment.Stretch;
                border.VerticalAlignment = VerticalAlignment.Stretch;
                // Only header cells get the fixed border, wheat background and centred text; value
                // cells have bare borders.
                if (bHeaderRow)
                {
                    border.CornerRadius = new CornerRadius(0.0);
                    border.BorderThickness = new Thickness(2);
                    border.Background = System.Windows.Media.Brushes.Wheat;
                    border.BorderBrush = System.Windows.Media.Brushes.DarkGray;
                }
                TextBlock HeaderBox = new TextBlock();
                HeaderBox.Text = PropertyValues[i];
                HeaderBox.TextWrapping = TextWrapping.Wrap;
                if (bHeaderRow)
                {
                    HeaderBox.HorizontalAlignment = HorizontalAlignment.Center;
                }

                border.Child = HeaderBox;
                RowGrid.Children.Add(border);
                Grid.SetColumn(border, i);
            }

            // The row grid's Width is fixed, so measuring with unlimited space still lets the star
            // columns resolve and long text wrap to its column. The desired height then becomes
            // the row's pixel height.
            RowGrid.Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity));
            rowDefinition.Height = new GridLength(RowGrid.DesiredSize.Height, GridUnitType.Pixel);
            dOccupiedHeight += RowGrid.DesiredSize.Height;

            if (dOccupiedHeight > dAllowedHeight)
            {
                SpecTableGrid.RowDefinitions.Remove(rowDefinition);
                return false;
            }
                                    
            SpecTableGrid.Children.Add(RowGrid);
            Grid.SetRow(RowGrid, SpecTableGrid.RowDefinitions.Count - 1);

            return true;
        }
        /// <summary>
        /// Stacks the spec name above the spec details on a beige background. It is measured
        /// against the allowed width and height and uses the same overflow rule as the other print
        /// rows.
        /// </summary>
        private bool AddFileDetailsPrintRow(SpecSheetEditorRow SSER, ref Grid SpecTableGrid, ref double dAllowedWidth, ref double dAllowedHeight, ref double dOccupiedHeight)
        {
            //Create new row definition
            RowDefinition rowDefinition = new RowDefinition();
            SpecTableGrid.RowDefinitions.Add(rowDefinition);
                        
            //Create new grid to prepare for the row
            StackPanel RowStack= new StackPanel();
            RowStack.Background=System.Windows.Media.Brushes.Beige;
            RowStack.Orientation = Orientation.Vertical;
            TextBlock textBlock1 = new TextBlock();
            textBlock1.Text = SSER.SpecName;
            RowStack.Children.Add(textBlock1);
            TextBlock textBlock2 = new TextBlock();
            textBlock2.Text = SSER.SpecDetails;
            RowStack.Children.Add(textBlock2);
            
            RowStack.Measure(new System.Windows.Size(dAllowedWidth,dAllowedHeight));
            rowDefinition.Height = new GridLength(RowStack.DesiredSize.Height, GridUnitType.Pixel);
            dOccupiedHeight += RowStack.DesiredSize.Height;

            if (dOccupiedHeight > dAllowedHeight)
            {
                SpecTableGrid.RowDefinitions.Remove(rowDefinition);
                return false;
            }

            SpecTableGrid.Children.Add(RowStack);
            Grid.SetRow(RowStack, SpecTableGrid.RowDefinitions.Count - 1);
            return true;
            
        }
        /// <summary>
        /// Class separators use the row's SpecialRowData as the centred label between dashed lines.
        /// </summary>
        private bool AddClassSeperatorPrintRow(SpecSheetEditorRow SSER, ref Grid SpecTableGrid, ref double dAllowedWidth, ref double dAllowedHeight, ref double dOccupiedHeight)
        {
            string sSeparatorString = SSER.SpecialRowData;            
            return AddSeperatorPrintRow(ref SpecTableGrid, ref dAllowedWidth, ref dAllowedHeight, ref dOccupiedHeight, sSeparatorString);
        }
        /// <summary>
        /// Notes wrap within the allowed width and are measured with unlimited height, so a long
        /// note's full height counts toward the page.
        /// </summary>
        private bool AddNotesPrintRow(SpecSheetEditorRow SSER, ref Grid SpecTableGrid, ref double dAllowedWidth, ref double dAllowedHeight, ref double dOccupiedHeight)
        {
            RowDefinition rowDefinition = new RowDefinition();
            SpecTableGrid.RowDefinitions.Add(rowDefinition);

            TextBlock notesTextBox = new TextBlock();
            notesTextBox.Text = SSER.SpecialRowData;
            notesTextBox.TextWrapping = TextWrapping.Wrap;
            // Measuring before adding sets the row height to the wrapped text's desired height.
            notesTextBox.Measure(new Size(dAllowedWidth, Double.PositiveInfinity));
            rowDefinition.Height = new GridLength(notesTextBox.DesiredSize.Height, GridUnitType.Pixel);
            dOccupiedHeight += notesTextBox.DesiredSize.Height;

            if (dOccupiedHeight > dAllowedHeight)
            {
                SpecTableGrid.RowDefinitions.Remove(rowDefinition);
                return false;
            }
            SpecTableGrid.Children.Add(notesTextBox);
            Grid.SetRow(notesTextBox, SpecTableGrid.RowDefinitions.Count - 1);
            return true;
        }

        /// <summary>
        /// Builds a three-by-three grid: 10-unit spacers above and below an auto-height text line.
        /// The columns are 3:1:3, with the label centred in the middle column and dashed text on
        /// both sides. For example, at 720 units the side columns get about 309 each and the middle
        /// about 103. The dashes appear only when the label is non-empty.
        /// </summary>
        private bool AddSeperatorPrintRow(ref Grid SpecTableGrid, ref double dAllowedWidth, ref double dAllowedHeight, ref double dOccupiedHeight, string SeparatorString)
        {
            RowDefinition rowDefinition = new RowDefinition();
            SpecTableGrid.RowDefinitions.Add(rowDefinition);

            Grid SeparatorRow = new Grid();
            SeparatorRow.Width = dAllowedWidth;

            RowDefinition rowDefinition1 = new RowDefinition();
            SeparatorRow.RowDefinitions.Add(rowDefinition1);
            rowDefinition1.Height = new GridLength(10);
            RowDefinition rowDefinition2 = new RowDefinition();
            SeparatorRow.RowDefinitions.Add(rowDefinition2);
            rowDefinition2.Height = new GridLength(1, GridUnitType.Auto);
            RowDefinition rowDefinition3 = new RowDefinition();
            SeparatorRow.RowDefinitions.Add(rowDefinition3);
            rowDefinition3.Height = new GridLength(10);

            ColumnDefinition columnDefinition1 = new ColumnDefinition();
            SeparatorRow.ColumnDefinitions.Add(columnDefinition1);
            columnDefinition1.Width = new GridLength(3, GridUnitType.Star);
            ColumnDefinition columnDefinition2 = new ColumnDefinition();
            SeparatorRow.ColumnDefinitions.Add(columnDefinition2);
            columnDefinition2.Width = new GridLength(1, GridUnitType.Star);
            ColumnDefinition columnDefinition3 = new ColumnDefinition();
            SeparatorRow.ColumnDefinitions.Add(columnDefinition3);
            columnDefinition3.Width = new GridLength(3, GridUnitType.Star);

            TextBlock TextBlock1 = new TextBlock();
            if (!String.IsNullOrEmpty(SeparatorString))
            {
                TextBlock1.Text = "--------------------------------------------------------------------------------------------------------------------------";
            }

            TextBlock TextBlock2 = new TextBlock();
            TextBlock2.Text = SeparatorString;
            TextBlock2.HorizontalAlignment = HorizontalAlignment.Center;

            TextBlock TextBlock3 = new TextBlock();
            if (!String.IsNullOrEmpty(SeparatorString))
            {
                TextBlock3.Text = "--------------------------------------------------------------------------------------------------------------------------";
            }

            SeparatorRow.Children.Add(TextBlock1);
            SeparatorRow.Children.Add(TextBlock2);
            SeparatorRow.Children.Add(TextBlock3);
            Grid.SetColumn(TextBlock1, 0);
            Grid.SetColumn(TextBlock2, 1);
            Grid.SetColumn(TextBlock3, 2);
            Grid.SetRow(TextBlock1, 1);
            Grid.SetRow(TextBlock2, 1);
            Grid.SetRow(TextBlock3, 1);

            // The grid's Width is fixed, so the star columns resolve even with an unlimited
            // measure size.
            SeparatorRow.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            rowDefinition.Height = new GridLength(SeparatorRow.DesiredSize.Height, GridUnitType.Pixel);
            dOccupiedHeight += SeparatorRow.DesiredSize.Height;

            if (dOccupiedHeight > dAllowedHeight)
            {
                SpecTableGrid.RowDefinitions.Remove(rowDefinition);               
                return false;
            }

            SpecTableGrid.Children.Add(SeparatorRow);
            Grid.SetRow(SeparatorRow, SpecTableGrid.RowDefinitions.Count - 1);

            return true;

        }
        #endregion

        #region CopyPasteUndoRedo
        /// <summary>
        /// Undo and redo act on the recorder of the loaded spec and do nothing when no family is
        /// loaded.
        /// </summary>
        public void Undo()
        {
            if (this.m_CurrentSpecObj != null)
            {
                this.m_CurrentSpecObj.UndoRecorder.Undo();
            }
        }

        /// <summary>
        /// False when no spec is loaded; otherwise true while the undo stack has entries.
        /// </summary>
        public bool CanUndo()
        {
            if (this.m_CurrentSpecObj != null)
            {
                return !this.m_CurrentSpecObj.UndoRecorder.IsUndoStackEmpty;
            }
            return false;
        }

        public void Redo()
        {
            if (this.m_CurrentSpecObj != null)
            {
                this.m_CurrentSpecObj.UndoRecorder.Redo();
            }
        }

        /// <summary>
        /// False when no spec is loaded; otherwise true while the redo stack has entries.
        /// </summary>
        public bool CanRedo()
        {
            if (this.m_CurrentSpecObj != null)
            {
                return !this.m_CurrentSpecObj.UndoRecorder.IsRedoStackEmpty;
            }
            return false;
        }

        /// <summary>
        /// Copying is offered only when the first selected row is a part row. An empty selection
        /// returns false.
        /// </summary>
        public bool CanCopy()
        {
            var selectedrows = GetSelectedRows();
            if (selectedrows.Count <= 0)
            {
                return false;
            }
            var selrow = selectedrows[0] as SpecSheetEditorRow;
            if (selrow == null)
            {
                return false;
            }
            var specialrow = selrow.SpecialRow;
            if (specialrow != SpecialRowType.ePart)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copy button Handler
        /// </summary>
        public void PerformCopy()
        {
            // Copies only while the row list is visible. Every selected row is converted with
            // ToArray(typeof(SpecSheetEditorRow)), which throws if an element is of another type.
            // Separator rows are copied along with part rows.
            if (this.m_SpecListView == null || this.m_SpecListView.Visibility != Visibility.Visible)
            {
                return;
            }

            ArrayList rows = this.m_SpecListView.GetSelectedRows();
            if (rows == null || rows.Count <= 0)
            {
                return;
            }
            var items = new List<PartFamilyIdDesc>();
            foreach (SpecSheetEditorRow row in rows.ToArray(typeof(SpecSheetEditorRow)))
            {
                var all = new PartFamilyIdDesc(row.PartFamilyId,row.LongDesc, row.ClassName);
                items.Add(all);
            }
            if (items.Count <= 0)
                return;
            // OwnerName records the source spec's name, which PerformPaste uses to find the source
            // spec file.
            var partFamilyClipboard = new ClipboardPartBlock
            {
                BlockType = ClipboardPartBlock.PartBlockType.tSpecSheetEditorRows,
                DataContent = items,
                OwnerName = CurrentSelectSpec
            };
            ClipboardHelper.SetDataObject(partFamilyClipboard);
        }

        public bool CanPaste()
        {
            // Pasting needs a loaded target spec and a clipboard block of spec sheet row type.
            if (this.m_CurrentSpecObj == null)
            {
                return false;
            }
            ClipboardPartBlock dataObject;
            if (ClipboardHelper.GetDataObject(out dataObject) && dataObject != null && dataObject.BlockType == ClipboardPartBlock.PartBlockType.tSpecSheetEditorRows)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Paste button Handler
        /// </summary>
        public void PerformPaste()
        {
            // Copies each clipboard family into the current spec under a new family id, renaming
            // the description when the target already has one like it. For valves, the source's
            // valve-actuator mappings are recreated, adding missing actuator parts. Work runs
            // under one undo mark with AutoAccept off and restored in finally. Exceptions are
            // printed, and items pasted before the failure remain.
            ClipboardPartBlock dataObject;
            if (!ClipboardHelper.GetDataObject(out dataObject) || (dataObject == null) ||
                (dataObject.DataContent == null) || dataObject.BlockType != ClipboardPartBlock.PartBlockType.tSpecSheetEditorRows)
            {
                return;
            }
            // The clipboard content is parsed from its string form as JSON into the family id,
            // description and class items.
            var items = JsonSerializer.Deserialize<List<PartFamilyIdDesc>>(dataObject.DataContent.ToString());
            if (items == null || items.Count <= 0)
                return;
            var sourceSpecfileName = dataObject.OwnerName;
            // The source spec must still be loaded in SpecFileCollection, or nothing is pasted.
            var sourceSpecFileObj = SpecFileCollection.GetSpecFileObject(sourceSpecfileName);
            if(sourceSpecFileObj == null )
            {
                return;
            }
            var targetSpecFileObj = m_CurrentSpecObj;
            if (targetSpecFileObj == null)
            {
                return;
            }

            Part thepart = null;
            // Maps each source family id to one new id, ignoring case. Several items from the same
            // family therefore share one new family in the target; for example, "ab12" and "AB12"
            // get the same new id.
            Dictionary<string, string> copyfamilyIdDict = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            bool bAccept = targetSpecFileObj.PartsRepository.AutoAccept;
            targetSpecFileObj.PartsRepository.AutoAccept = false;
            targetSpecFileObj.UndoRecorder.WriteStartMark("Paste spec parts");
            try
            {
                foreach (var copieditem in items)
                {
                    // copypythonType holds the part class used in queries, and copyparttype holds
                    // the source family id.
                    string copypythonType = copieditem.PartType;
                    string copyparttype = copieditem.FamilyId;
                    string newpartFamilyId = string.Empty;
                    var copyplongdescrpt = copieditem.LongDescription;
                    if (!copyfamilyIdDict.TryGetValue(copyparttype, out newpartFamilyId))
                    {
                        Guid tmp = Guid.NewGuid();
                        newpartFamilyId = tmp.ToString();
                        copyfamilyIdDict[copyparttype] = newpartFamilyId;
                    }
                    //for each valve family id encountered, map the valve in target specfile to the actuators as the source specfile
                    var AddedValveBodyIdSet = new Dictionary<Guid, bool>();
                    string whereClause = String.Format("{0} = {1}", "PartFamilyId", PnPDatabase.ToSQLLiteral(new Guid(copyparttype)));
                    // Selects every part of the source family within its class.
                    PartQueryResults prs = sourceSpecFileObj.PartsRepository.SelectParts(
                        copypythonType, whereClause);
                    while ((thepart = prs.NextPart()) != null)
                    {
                        // Each source part becomes a new target part under the family's new id.
                        Part newpart = targetSpecFileObj.PipePartSpecification.NewPart(
                            (Autodesk.ProcessPower.PartsRepository.Part)thepart, newpartFamilyId, true);

                        // check for duplicate part family description
                        bool duplicatefound = false;
                        // Looks for a target part of the same class with the copied long
                        // description. When one exists, the resource suffix is appended to the new
                        // part's family description.
                        using (var partQueryResults = targetSpecFileObj.PartsRepository.SelectPartsByFamilyName(copypythonType, copyplongdescrpt))
                        {
                            duplicatefound = partQueryResults.NextPart() != null;
                        }
                        if (duplicatefound)
                        {
                            //A part with same name already exists, change name
                            string newName = copyplongdescrpt + Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_DUPLICATE_PARTFAMILY_COPY;
                            newpart["PartFamilyLongDesc"] = newName;
                        }

                        targetSpecFileObj.PipePartSpecification.AddPart(newpart);

                        //copy valve-actuators mapping
                        if (PnPDatabase.CompareIdentifiers(HelperUtils.Valve, copypythonType) == 0)
                        {
                            object valvebodyidObj = thepart[HelperUtils.ValveBodyFamilyId];
                            if ((valvebodyidObj != null) && !Convert.IsDBNull(valvebodyidObj))
                            {
                                var valvebodyid = (Guid)valvebodyidObj;
                                AddedValveBodyIdSet[valvebodyid] = false;                                
                            }
                        }
                    }
                    prs.Dispose();
                    //Run valve-actuator maps
                    foreach (Guid valvebodyId in AddedValveBodyIdSet.Keys)
                    {
                        // Target map entries are grouped by actuator id, so each source entry only
                        // compares against entries of its own actuator.
                        var curves = sourceSpecFileObj.PartsRepository.SelectValveActuatorMapEntries(valvebodyId);
                        var tarcurves = targetSpecFileObj.PartsRepository.SelectValveActuatorMapEntries(valvebodyId);
                        Dictionary<Guid, ArrayList> dir = new Dictionary<Guid, ArrayList>();
                        foreach (ValveActuatorMapEntry entry in tarcurves)
                        {
                            ArrayList arr = null;
                            if (!dir.TryGetValue(entry.ActuatorSizeRecordId, out arr))
                            {
                                arr = new ArrayList();
                                dir[entry.ActuatorSizeRecordId] = arr;
                            }                                
                            arr.Add(entry);
                        }
                        foreach (ValveActuatorMapEntry curve in curves)
                        {
                            var sourceActuatorpart = sourceSpecFileObj.PartsRepository.FindPart(curve.ActuatorSizeRecordId);
                            var tarActuatorpart = targetSpecFileObj.PartsRepository.FindPart(curve.ActuatorSizeRecordId);
                            // An actuator found only in the source is copied with its own family
                            // id and part GUID. That keeps the GUID equal to the source entry's
                            // actuator id, so lookups by that id find it.
                            if (sourceActuatorpart != null && tarActuatorpart == null)
                            {
                                tarActuatorpart = targetSpecFileObj.PipePartSpecification.NewPart(
                                    (Autodesk.ProcessPower.PartsRepository.Part)sourceActuatorpart, sourceActuatorpart.PartFamilyID, false);
                                tarActuatorpart.PartGuid = sourceActuatorpart.PartGuid;
                                targetSpecFileObj.PipePartSpecification.AddPart(tarActuatorpart);
                            }
                            
                            if (tarActuatorpart != null)
                            {
                                var existTars = (ArrayList)null;
                                bool createnew=true;
                                // A map row is skipped only when the target already has an entry
                                // for this actuator with equal NdFrom and NdTo. An entry with
                                // equal NdFrom but different NdTo does not count.
                                if(dir.TryGetValue(new Guid(tarActuatorpart.PartGuid), out existTars))
                                {
                                    foreach (ValveActuatorMapEntry tarmap in existTars)
                                    {
                                        if (tarmap.NdFrom.CompareTo(curve.NdFrom) == 0)
                                        {
                                            if (tarmap.NdTo.CompareTo(curve.NdTo) == 0)
                                            {
                                                createnew = false;
                                                break;
                                            }
                                            continue;
                                        }
                                    }
                                }
                                if (createnew)
                                {
                                    // The new map row links the target actuator to the valve body
                                    // family for the source entry's diameter range and unit.
                                    Part map = targetSpecFileObj.PipePartSpecification.NewPart("ValveActuatorMap");
                                    map["ActuatorPartSizeId"] = tarActuatorpart.PartGuid;
                                    map["ValvePartFamilyId"] = valvebodyId;
                                    map["NominalUnit"] = curve.NdFrom.Units;
                                    map["ValveNominalDiameterFrom"] = curve.NdFrom.Value;
                                    map["ValveNominalDiameterTo"] = curve.NdTo.Value;
                                    targetSpecFileObj.PipePartSpecification.AddPart(map);
                                }
                                
                            }
                        }
                    }
                    // Mark spec dirty
                    this.m_CurrentSpecObj.SpecModified = true;
                    // refresh the spec sheet after the spec changed
                    this.RefreshSpecList();
                }
            }
            catch (Exception ex)
            {
                // Items processed before the failure stay in the target spec.
                HelperUtils.PrintException(ex);
            }
            finally
            {
                targetSpecFileObj.PartsRepository.AutoAccept = bAccept;
            }
        }
        #endregion
        #region Branch
        /// <summary>
        /// True only when all of these hold. The spec is loaded and the first selected row is a
        /// part row. Its class is neither in the default branch filter nor of a disabled category.
        /// Its first part has exactly two ports, at least one with a weld-capable end type. Its
        /// family is not yet in the branch table. When the first part cannot be found, the port
        /// check is skipped.
        /// </summary>
        public bool CanUseAsBranch()
        {
            var BranchUseFlag = false;
            if (this.m_CurrentSpecObj == null)
            {
                return false;
            }
            var selectedrows = GetSelectedRows();
            if (selectedrows.Count <= 0)
            {
                return false;
            }
            var row = selectedrows[0] as SpecSheetEditorRow;
            if (row == null)
            {
                return false;
            }
            var normalrow = row as SpecSheetEditorRow;
            if (normalrow == null)
            {
                return false;
            }
            var specialrow = normalrow.SpecialRow;
            if (specialrow != SpecialRowType.ePart)
            {
                return false;
            }

            //check block type
            if (BranchTableSetupHelper.DefaultBranchPartsFilter.Contains(normalrow.ClassName))
            {
                return false;
            }

            bool IsDisabledCategory = false;
            foreach (var disallowed in SpecSheetEditorHelper.DisabledBranchFittingCategory)
            {
                if (this.m_CurrentSpecObj.PartsRepository.IsTypeOfPart(normalrow.ClassName, disallowed))
                {
                    IsDisabledCategory = true;
                    break;
                }
            }
            if (IsDisabledCategory)
            {
                return false;
            }
            //check end weld capability
            var part = SpecSheetEditorHelper.GetFirstPartFromReposity(this.m_CurrentSpecObj.PartsRepository, normalrow.ClassName, normalrow.PartFamilyId);
            if (part != null)
            {
                // For example, a three-port tee returns false, and so does a two-port part with no
                // weld-capable end.
                if (part.Ports.Count == 2)
                {
                    bool IsWeldCapablePort = false;
                    foreach (var port in part.Ports)
                    {
                        if (SpecSheetEditorHelper.WeldCapableEndTypes.Contains(port.EndCondition))
                        {
                            IsWeldCapablePort = true;
                            break;
                        }

                    }
                    if (!IsWeldCapablePort)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            //check whether already exist in table
            bool IsInBranchTable = false;
            // Compares the row's family id with every family already in the spec's cached branch
            // symbol table.
            foreach (var branchsymbolrowinfo in BranchTableHelper.GetCachedSymbolFamilyDict(this.m_CurrentSpecObj.PipePartSpecification, false).Values)
            {
                if (normalrow.PartFamilyId == branchsymbolrowinfo.PartFamilyID)
                {
                    IsInBranchTable = true;
                    break;
                }
            }
            if (!IsInBranchTable)
            {
                BranchUseFlag = true;
            }
            return BranchUseFlag;
        }
        /// <summary>
        /// Repeats only the selection and existing-entry checks of CanUseAsBranch, so callers check
        /// eligibility with that method first. The branch symbol row built from the selection is
        /// sent with eUseAsBranchSymbol.
        /// </summary>
        public void UseAsBranch()
        {
            if (this.m_CurrentSpecObj == null)
            {
                return;
            }
            var selectedrows = GetSelectedRows();
            if (selectedrows.Count <= 0)
            {
                return;
            }
            var row = selectedrows[0] as SpecSheetEditorRow;
            if (row == null)
            {
                return;
            }
            var normalrow = row as SpecSheetEditorRow;
            if (normalrow == null)
            {
                return;
            }
            var specialrow = normalrow.SpecialRow;
            if (specialrow != SpecialRowType.ePart)
            {
                return;
            }
            var IsInBranchTable = false;
            foreach (var branchsymbolrowinfo in BranchTableHelper.GetCachedSymbolFamilyDict(this.m_CurrentSpecObj.PipePartSpecification, false).Values)
            {
                if (normalrow.PartFamilyId == branchsymbolrowinfo.PartFamilyID)
                {
                    IsInBranchTable = true;
                    break;
                }
            }
            if (IsInBranchTable)
            {
                return;
            }
            var branchsymbolrow = Helper.GetBranchSymbolRowFromSpecSheetEditorRow(normalrow, this.m_CurrentSpecObj.PipePartSpecification);
            if (branchsymbolrow == null)
            {
                return;
            }
            var branchrowdata = new BranchSymbolRowData(new ArrayList() { branchsymbolrow });
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eUseAsBranchSymbol, (RootEventArgsData)branchrowdata));
            // The index is taken before the refresh rebinds the list and is set again afterwards,
            // so the same position stays selected.
            var currentindex = this.m_SpecListView.GetSelectedIndex();
            RefreshSpecList();
            this.m_SpecListView.SetSelectedIndex(currentindex);
        }
        #endregion
        
        private void EditInCatalog_Click(object sender, RoutedEventArgs e)
        {
            // Needs exactly one selected part row; the part sent comes from m_CurrentPartList,
            // which SetParts filled from that selection.
            var selectedrows = GetSelectedSpecSheetEditorRows();
            if (selectedrows == null || selectedrows.Count != 1)
            {
                return;
            }
            var normalrow = selectedrows[0] as SpecSheetEditorRow;
            if (normalrow == null || normalrow.SpecialRow != SpecialRowType.ePart)
            {
                return;
            }
            if (m_CurrentPartList == null || m_CurrentPartList.Count == 0)
            {
                return;
            }
            var firstpart = m_CurrentPartList[0];
            var pdata = new Autodesk.ProcessPower.PnP3dCustomControlLibrary.PartData(firstpart);
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eJumpToCatalog, pdata));
        }

        private void SaveSpec_Click(object sender, RoutedEventArgs e)
        {
            var readOnlyValue = new RootEventArgsData();
            // Saving is done by whatever listens for eSaveSpec; the payload carries no data.
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eSaveSpec, (RootEventArgsData)readOnlyValue));
        }

        private void SpecSheetGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (m_parent != null)
            {
                // Lets the parent recompute the description width whenever the list grid is
                // resized.
                m_parent.CalculateSpecDescriptionWidth();
            }
        }

        public bool IsPropsValid()
        {
            // The size list is validated first; && skips the family panel when the size list is
            // already invalid.
            return Helper.IsControlValid(m_SpecPartSizeListView, false) && Helper.IsControlValid(SpecPartFamilyProps, false);
        }
    }
}
