/*
 * Lists the sizes of one part family in a data grid and saves edits either to a spec or to a
 * catalog, depending on the spec flag set by the constructor. Each constructor fills an
 * ObservableCollection of PartSizeRow objects from the family wrapper, builds columns from the
 * geometry properties of the first part and binds the grid to that collection. Grid handlers add,
 * duplicate, remove, resize or re-block rows and set the wrapper's IsModified flag, while removed
 * catalog parts wait in a list until Save runs. Save commits any pending cell edit and then
 * dispatches to Save2Spec or Save2Catalog. Results and part replacements are announced through the
 * shared SnCManager events.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ExtensionMethods;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnPHIGControls;
using PnPLogging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Bitmap = System.Drawing.Bitmap;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    using PartsRepository = Autodesk.ProcessPower.PartsRepository.PartsRepository;
    using PipePartCatalog = Autodesk.ProcessPower.PartsRepository.Catalog.PipePartCatalog;

    /// <summary>
    /// Interaction logic for ManageSizes.xaml
    /// </summary>
    public partial class ManageSizes : UserControl
    {
        #region instance member variables

        /// <summary>
        /// Holds the current sort key and direction. Sort reuses this one comparer, so Duplicate
        /// can re-sort with the last chosen order and the header click can toggle based on
        /// SortDirection.
        /// </summary>
        private readonly PartSizeRowCustomComparer m_Sorter = new PartSizeRowCustomComparer();
        /// <summary>
        /// Assigned only by the spec constructor; its PipePartSpecification is what
        /// DoesPartExistInSpec checks rows against.
        /// </summary>
        private SpecFileObject m_SpecFileObject;
        /// <summary>
        /// Optional catalog in the spec case; when present, its parts that are missing from the
        /// spec are shown as unchecked rows.
        /// </summary>
        private CatalogFileObject m_ReferencedCFO;
        /// <summary>
        /// Catalog used in the catalog case for the undo start mark and for rebuilding the family
        /// when the catalog family is updated.
        /// </summary>
        private CatalogFileObject m_CataFileObject;
        /// <summary>
        /// Rows bound to the grid. The collection is readonly and is cleared and refilled rather
        /// than replaced, so every method works on the same instance the grid shows.
        /// </summary>
        private readonly ObservableCollection<PartSizeRow> m_dataContext = new ObservableCollection<PartSizeRow>();
        private PartFamilyWrapper m_CurrentPartFamilyWrapper;
        /// <summary>
        /// Parts whose rows were removed by the Remove button; they are detached from the wrapper
        /// and dropped from the block dictionary only inside Save2Catalog.
        /// </summary>
        private readonly List<Part> m_RemovedParts = new List<Part>();
        /// <summary>
        /// Geometry properties of the first part. They define the generated columns and are the
        /// reference list that IsPropertiesValid checks every row against.
        /// </summary>
        private PartParameterPropertiesKeyValueCollection m_PartGeometries;
        /// <summary>
        /// Keyed by part GUID and supplied by the caller, so the entries Save2Catalog and
        /// UpdatePart write or remove are visible to whoever passed the dictionary in.
        /// </summary>
        private Dictionary<string, BlockInfo> m_CurrentBlockInfoDic;
        /// <summary>
        /// Item source for the size combo. The metadata default is one list instance shared by
        /// every control until ExtraInitializeComponent sets a value.
        /// </summary>
        public static readonly DependencyProperty AllAvailiableSizesProperty =
            DependencyProperty.Register("AllAvailiableSizes", typeof(List<string>), typeof(ManageSizes), new PropertyMetadata(new List<string>()));

        /// <summary>
        /// Block choices for the block combo; the catalog initialisation fills it with the
        /// non-empty and pending block infos, sorted by block name.
        /// </summary>
        public static readonly DependencyProperty AllAvailiableBlockInfosProperty =
            DependencyProperty.Register("AllAvailiableBlockInfos", typeof(List<BlockInfo>), typeof(ManageSizes), new PropertyMetadata(new List<BlockInfo>()));
        public Window ParentWindow { get; set; }

        public List<string> AllAvailiableSizes
        {
            get { return (List<string>)GetValue(AllAvailiableSizesProperty); }
            set { SetValue(AllAvailiableSizesProperty, value); }
        }

        public List<BlockInfo> AllAvailiableBlockInfos
        {
            get { return (List<BlockInfo>)GetValue(AllAvailiableBlockInfosProperty); }
            set { SetValue(AllAvailiableBlockInfosProperty, value); }
        }

        /// <summary>
        /// Chooses spec or catalog behaviour. Constructors set the backing field before
        /// ExtraInitializeComponent because column creation and row loading read it.
        /// </summary>
        public bool IsSpecCase
        {
            get { return m_isSpecCase; }
            set { m_isSpecCase = value; }
        }

        /// <summary>
        /// Zero size for the unit of the first part, used as the starting size of rows created by
        /// Add. It is assigned only in the catalog initialisation and only when a default nominal
        /// diameter map exists.
        /// </summary>
        private NominalDiameter zeroNominalDiamer;
        private bool m_isSpecCase;

        /// <summary>
        /// Routing families that are not pipes get a block column and block-based previews; every
        /// other case uses part geometry images.
        /// </summary>
        private FamilyType m_domain = FamilyType.eNone;
        #endregion

        /// <summary>
        /// Last geometry image produced for the preview; FillSizePreviewImg resets it before each
        /// request.
        /// </summary>
        private Bitmap m_SizePreviewImage;
        private SnCManager m_sncManager;
        /// <summary>
        /// Family id of the first spec part, passed with each spec lookup so the spec checks stay
        /// within this family.
        /// </summary>
        private string m_PartFamilyId = string.Empty;
        #region designer constructors

        /// <summary>
        /// Only used for code compliance and designer support.
        /// </summary>
        public ManageSizes()
        {
            // Builds only the XAML. No family is loaded, so m_domain stays eNone and the routing
            // branch in the Loaded handler is skipped.
            InitializeComponent();
        }

        #endregion
        #region public constructors

        /// <summary>
        /// Creates a new instance of the control used to manage sizes and parts.
        /// This constructor is meant to be used by the spec case.
        /// </summary>
        /// <param name="sfo"></param>
        /// <param name="pfw"></param>
        /// <param name="sncmanager"></param>
        /// <param name="currentBlockInfoDic"></param>
        /// <param name="rcfo"></param>
        /// <param name="isSpec"></param>
        public ManageSizes(SpecFileObject sfo, PartFamilyWrapper pfw, SnCManager sncmanager,
            Dictionary<string, BlockInfo> currentBlockInfoDic, FamilyType domain, CatalogFileObject rcfo = null, bool isSpec = true)
        {
            InitializeComponent();
            // Must be set before ExtraInitializeComponent, because HandleCheckboxCol,
            // HandleSizeCol and LoadDataContext branch on it.
            m_isSpecCase = isSpec;
            ExtraInitializeComponent(sfo, pfw, currentBlockInfoDic, domain, rcfo);
            // The spec constructor registers no handler, so catalog family updates are followed
            // only in the catalog case.
            m_sncManager = sncmanager;
        }

        /// <summary>
        /// Creates a new instance of the control used to manage sizes and parts.
        /// This constructor is meant to be used by the catalog case.
        /// Note: This constructor must be called only from the catalog editor.
        /// </summary>
        /// <param name="catalogFileObject"></param>
        /// <param name="pfw"></param>
        /// <param name="sncmanager"></param>
        /// <param name="currentBlockInfoDic"></param>
        /// <param name="isSpec"></param>
        public ManageSizes(CatalogFileObject catalogFileObject, PartFamilyWrapper pfw, SnCManager sncmanager,
            Dictionary<string, BlockInfo> currentBlockInfoDic,FamilyType domain,  bool isSpec = false)
        {
            InitializeComponent();
            m_isSpecCase = isSpec;
            ExtraInitializeComponent(catalogFileObject, pfw, currentBlockInfoDic, domain);
            m_sncManager = sncmanager;
            // From here on, catalog events raised through the manager reach ManageSizes_Handler.
            m_sncManager.AddHandler(ManageSizes_Handler);
        }

        /// <summary>
        /// On CatalogPartFamilyUpdated it re-reads the family from the catalog file, using the
        /// current part type and family GUID, and wraps it with prepared properties. It then
        /// rebroadcasts the new wrapper as PartFamilyWrapperUpdated. Only the wrapper field is
        /// replaced; the rows in m_dataContext keep their existing Part references.
        /// </summary>
        private void ManageSizes_Handler(object sender, SpecAndCatalog_EventArgs e)
        {
            if (e.EventType == SnCEventType.CatalogPartFamilyUpdated)
            {
                PartFamily pf = new PartFamily(m_CataFileObject,
                    m_CurrentPartFamilyWrapper.PartFamily.PartType,
                    m_CurrentPartFamilyWrapper.PartFamily.PartFamilyGUID);
                m_CurrentPartFamilyWrapper = new PartFamilyWrapper(pf);
                m_CurrentPartFamilyWrapper.PrepareProperties();
                ObjectData objectdata = new ObjectData(m_CurrentPartFamilyWrapper.PartFamily.PartFamilyGUID, m_CurrentPartFamilyWrapper);
                m_sncManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.PartFamilyWrapperUpdated, objectdata));
            }
        }
        /// <summary>
        /// Catalog initialisation. It needs at least one part, since Parts[0] drives the columns,
        /// the unit and the preview. All family parts load as checked, editable rows. The size list
        /// drops zero values, so a unit list of 0, 1/2 and 1 yields two entries. For routing
        /// non-pipe families the block list gathers the non-empty infos plus each distinct pending
        /// NewBlockInfo, sorted by name; otherwise the first part's geometry image is shown.
        /// </summary>
        private void ExtraInitializeComponent(CatalogFileObject catalogFileObject, PartFamilyWrapper pfw,
            Dictionary<string, BlockInfo> currentBlockInfoDic,FamilyType domain)
        {
            m_dataContext?.Clear();
            m_CataFileObject = catalogFileObject;
            m_CurrentPartFamilyWrapper = pfw;
            m_CurrentBlockInfoDic = currentBlockInfoDic;
            m_domain = domain;
            CreateColumns(pfw.Parts[0], true);
            LoadDataContext(pfw.Parts, true);
            if (NominalDiameterMap.DefaultMap != null)
            {
                string nominalDiameterUnit = pfw.Parts[0].NominalDiameter.Units;
                List<NominalDiameter> Sizes = Helper.GetAvailableFullSizes(nominalDiameterUnit);
                if (Sizes != null && Sizes.Count > 0)
                {
                    AllAvailiableSizes = new List<string>(Sizes
                        .Where(c => c.Value != 0)
                        .Select(c => c.ToDisplayString(null)));
                }
                zeroNominalDiamer = Helper.GetZeroND(nominalDiameterUnit);
            }
            if (domain== FamilyType.eRouting && !pfw.IsPipe)
            {
                SizePreivewImage.Width = 300;
                SizePreivewImage.Height = 300;
                if (m_CurrentBlockInfoDic != null && m_CurrentBlockInfoDic.Any())
                {
                    List<BlockInfo> allBlockInfo = new List<BlockInfo>();
                    foreach (var blockInfo in currentBlockInfoDic.Values)
                    {
                        if (!blockInfo.IsEmpty)
                        {
                            allBlockInfo.Add(blockInfo);
                        }
                        if (blockInfo.NewBlockInfo != null && allBlockInfo.Any(p => p.Equals(blockInfo.NewBlockInfo)) == false)
                        {
                            allBlockInfo.Add(blockInfo.NewBlockInfo);
                        }
                    }
                    allBlockInfo = allBlockInfo.OrderBy(p => p.BlockName).ToList();
                    AllAvailiableBlockInfos = allBlockInfo;
                }
                else
                {
                    AllAvailiableBlockInfos = new List<BlockInfo>();
                }
            }
            else
            {
                FillSizePreviewImg(pfw.Parts[0]);
            }
            SizeList_DataGrid.DataContext = m_dataContext;
        }

        /// <summary>
        /// Spec initialisation. Columns are created read-only (isEnabled false). RefreshSpecRows
        /// clears and loads the rows, and SanitizeSpecParts must run after it because it walks
        /// m_dataContext. For routing non-pipe families the preview is left to the Loaded handler,
        /// which picks the first row after sorting.
        /// </summary>
        private void ExtraInitializeComponent(SpecFileObject sfo, PartFamilyWrapper pfw,
            Dictionary<string, BlockInfo> currentBlockInfoDic,FamilyType domain, CatalogFileObject rcfo = null)
        {
            m_SpecFileObject = sfo;
            m_ReferencedCFO = rcfo;
            m_CurrentPartFamilyWrapper = pfw;
            m_CurrentBlockInfoDic = currentBlockInfoDic;
            m_domain = domain;
            m_PartFamilyId = pfw.Parts[0].PartFamilyID;

            CreateColumns(pfw.Parts[0], false);
            RefreshSpecRows();
            SanitizeSpecParts();
            if (domain != FamilyType.eRouting || pfw.IsPipe)
                FillSizePreviewImg(pfw.Parts[0]);
        }

        /// <summary>
        /// Loads the family's spec parts as checked rows, then the referenced catalog's parts that
        /// the spec lacks as unchecked rows, so ticking a box is how a catalog size enters the
        /// spec. It runs at start-up and again after an applied save.
        /// </summary>
        private void RefreshSpecRows()
        {
            m_dataContext?.Clear();
            LoadDataContext(m_CurrentPartFamilyWrapper.Parts, true);
            if (m_ReferencedCFO != null)
            {
                // The first spec part identifies which catalog family to read.
                ArrayList notContained = GetCatalogParts(m_CurrentPartFamilyWrapper.Parts[0]);
                if (notContained != null && notContained.Count > 0)
                    LoadDataContext(notContained, false);
            }
            SizeList_DataGrid.DataContext = m_dataContext;
            // Scrolls to the first checked row so the sizes already in the spec are in view.
            PartSizeRow part = m_dataContext.FirstOrDefault(c => c.IsSizeChecked == true);
            SizeList_DataGrid.ScrollIntoView(part);
        }
        /// <summary>
        /// Make sure that the OG + min Spec-To-Catalog parts are valid (catalog family id)
        /// </summary>
        private void SanitizeSpecParts()
        {
            // With no rows there is nothing to sanitize.
            if (m_dataContext == null || m_dataContext.Count <= 0)
                return;

            foreach (PartSizeRow partSizeRow in m_dataContext)
            {
                // Only checked rows that carry a part are touched; unchecked catalog rows are left
                // as they are.
                if (!partSizeRow.IsSizeChecked || partSizeRow.Part == null) continue;

                // Ensure CatalogPartFamilyId is valid from the Spec Part (for pulling props later)
                try
                {
                    // Writes only when the part already exposes the property; nothing is added to
                    // parts that lack it.
                    if (partSizeRow.Part.PropertyNames?.Contains(HelperUtils.CatalogPartFamilyId) == true)
                    {
                        var currentCatFamId = partSizeRow.Part[HelperUtils.CatalogPartFamilyId];
                        // For example, an empty or null catalog family id is filled with the
                        // part's own PartFamilyID, when that id is non-empty.
                        if (currentCatFamId == null || string.IsNullOrEmpty(currentCatFamId.ToString()))
                        {
                            string specToCatalogFamilyId = partSizeRow.Part.PartFamilyID;
                            if (!string.IsNullOrEmpty(specToCatalogFamilyId))
                            {
                                partSizeRow.Part[HelperUtils.CatalogPartFamilyId] = specToCatalogFamilyId;
                            }
                        }
                    }
                }
                catch
                {
                    // ignore sanitation errors
                }

                //Ensure that part has the correct category
                try
                {
                    // A separate try block lets the category step run even when the family id step
                    // failed for the same part.
                    if (partSizeRow.Part.PartType == HelperUtils.BoltSet)
                    {
                        if (partSizeRow.Part.PropertyNames?.Contains(HelperUtils.PartCategory) == true)
                        {
                            var partCategory = partSizeRow.Part[HelperUtils.PartCategory];
                            if (string.IsNullOrEmpty(partCategory?.SafeToString()))
                            {
                                // Only bolt sets whose category is present but empty receive this
                                // default; any existing category is kept.
                                partSizeRow.Part[HelperUtils.PartCategory] = "Fasteners";
                            }
                        }
                    }
                }
                catch
                {
                    // ignore sanitation errors
                }
            }
        }

        #endregion
        #region column creation

        /// <summary>
        /// Columns are cleared and re-added in a fixed order: the checkbox (spec only), the size,
        /// the block (routing non-pipe only), then one column per non-null geometry property in the
        /// order getPartGeos returns them.
        /// </summary>
        private void CreateColumns(Part part, bool isEnabled)
        {
            SizeList_DataGrid.Columns.Clear();
            HandleCheckboxCol();
            HandleSizeCol();
            HandleBlockCol();
            // Kept in a field so IsPropertiesValid can later check every row against the same
            // property list.
            m_PartGeometries = PartHelper.getPartGeos(part);
            for (int i = 0; i < m_PartGeometries.Count; i++)
            {
                PartPortProperty ppp = m_PartGeometries[i];
                if (ppp != null)
                {
                    CreateColumn(ppp, isEnabled);
                }
            }
        }

        /// <summary>
        /// The checkbox column appears only in the spec case, where checking decides which sizes
        /// belong to the spec.
        /// </summary>
        private void HandleCheckboxCol()
        {
            if (m_isSpecCase)
            {
                SizeList_DataGrid.Columns.Add(CheckBoxCol);
            }
        }

        /// <summary>
        /// In the spec case, sizes are only picked, so the add, duplicate and remove buttons are
        /// hidden and the size cell keeps its read-only template. Only the catalog case gets the
        /// editable combo template.
        /// </summary>
        private void HandleSizeCol()
        {
            SizeList_DataGrid.Columns.Add(SizeCol);
            if (IsSpecCase)
            {
                SizeAddBtn.Visibility = Visibility.Collapsed;
                SizeDupicateBtn.Visibility = Visibility.Collapsed;
                SizeRemoveBtn.Visibility = Visibility.Collapsed;
                return;
            }
            SizeCol.CellEditingTemplate = (DataTemplate)FindResource("comboEditable");
        }

        /// <summary>
        /// Skips the block column for non-routing domains and for pipes; the spec case shows blocks
        /// but gets no editing template.
        /// </summary>
        private void HandleBlockCol()
        {
            if (m_domain != FamilyType.eRouting || m_CurrentPartFamilyWrapper.IsPipe)
            {
                return;
            }
            SizeList_DataGrid.Columns.Add(BlockCol);
            if (!IsSpecCase)
            {
                BlockCol.CellEditingTemplate = (DataTemplate)FindResource("blockComboEditable");
            }
        }

        /// <summary>
        /// Creates a template column bound to the given geometry property.
        /// </summary>
        private void CreateColumn(PartPortProperty ppp, bool isEnabled)
        {
            // The binding path indexes the row's PartGeometries by property name; a property named
            // D binds to "PartGeometries[D].PropertyValue". Double values push on LostFocus, so
            // conversion and validation run once when editing ends rather than on every keystroke.
            DataGridTemplateColumn column = new DataGridTemplateColumn();
            column.Header = ppp.Name;
            string bindingPath = "PartGeometries[" + ppp.Name + "].PropertyValue";
            Binding binding = new Binding()
            {
                Path = new PropertyPath(bindingPath),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = ppp.Type == typeof(double) ? UpdateSourceTrigger.LostFocus : UpdateSourceTrigger.PropertyChanged,
                ValidatesOnExceptions = true
            };
            if (ppp.Type == typeof(double))
            {
                // Doubles are converted with the current culture and checked by the number and
                // required rules. ValidatesOnTargetUpdated makes the rules also run when the value
                // is loaded into the cell, so bad stored values are flagged without an edit.
                binding.Converter = new CultureDoubleConverter();
                binding.ConverterCulture = CultureInfo.CurrentCulture;
                binding.NotifyOnValidationError = true;
                binding.ValidatesOnDataErrors = true;
                DataGridDoubleValidationRule doubleRule = new DataGridDoubleValidationRule();
                doubleRule.ValidatesOnTargetUpdated = true;
                binding.ValidationRules.Add(doubleRule);
                DataGridRequiredValidationRule requiredRule = new DataGridRequiredValidationRule();
                requiredRule.ValidatesOnTargetUpdated = true;
                binding.ValidationRules.Add(requiredRule);
            }

            // The wrapping Grid stores the property name in Tag so GetTagPPPName can tell which
            // property a TextBox edits. Its transparent background keeps the whole cell
            // hit-testable.
            FrameworkElementFactory gridFactory = new FrameworkElementFactory(typeof(Grid));
            gridFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            gridFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            gridFactory.SetValue(Panel.BackgroundProperty, new SolidColorBrush(Colors.Transparent));
            gridFactory.SetValue(FrameworkElement.TagProperty, ppp.Name);

            FrameworkElementFactory contentFactory;
            // isEnabled is true only in the catalog case, which gets TextBoxes with focus and key
            // handlers; the spec case gets plain TextBlocks.
            if (isEnabled)
            {
                contentFactory = new FrameworkElementFactory(typeof(TextBox));
                contentFactory.SetBinding(TextBox.TextProperty, binding);
                Style textStyle = (Style)FindResource("PropertyTableCell_Text");
                contentFactory.SetValue(FrameworkElement.StyleProperty, textStyle);
                contentFactory.SetValue(UIElement.IsEnabledProperty, true);
                contentFactory.AddHandler(UIElement.GotFocusEvent, new RoutedEventHandler(TextboxGotFocus));
                contentFactory.AddHandler(UIElement.LostFocusEvent, new RoutedEventHandler(TextboxLostFocus));
                contentFactory.AddHandler(UIElement.KeyUpEvent, new KeyEventHandler(TextboxKeyUp));
                contentFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
                contentFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(3, 0, 0, 0));
            }
            else
            {
                contentFactory = new FrameworkElementFactory(typeof(TextBlock));
                contentFactory.SetBinding(TextBlock.TextProperty, binding);
                Style textBlockStyle = (Style)FindResource("Cell_TextBlock_Style");
                contentFactory.SetValue(FrameworkElement.StyleProperty, textBlockStyle);
            }
            gridFactory.AppendChild(contentFactory);

            // The template is built in code because the geometry columns are known only after the
            // family's part is read.
            DataTemplate cellTemplate = new DataTemplate();
            cellTemplate.VisualTree = gridFactory;
            column.CellTemplate = cellTemplate;
            SizeList_DataGrid.Columns.Add(column);
        }

        /// <summary>
        /// Up and Down always move focus between rows. Right or Left leave the box only when the
        /// caret is already at that edge: in "12.5", Right moves on only when SelectionStart is 4,
        /// and before that it just moves the caret. Every key-up is marked handled.
        /// </summary>
        private void TextboxKeyUp(object sender, KeyEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            if (e.Key == Key.Down)
            {
                textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
            }
            if (e.Key == Key.Up)
            {
                textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
            }
            if (e.Key == Key.Right && textBox.SelectionStart == textBox.Text.Length)
            {
                textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
            }
            if (e.Key == Key.Left && textBox.SelectionStart == 0)
            {
                textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
            }
            e.Handled = true;
        }

        /// <summary>
        /// Places the caret at the end with nothing selected, so typing appends to the current
        /// value instead of replacing it.
        /// </summary>
        private void TextboxGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.Select(textBox.Text.Length, 0);
            }
        }

        /// <summary>
        /// After an edit, rows without a part are seeded through AssignInitValue. The edited
        /// property and the wrapper are then flagged as modified so that Save writes the geometries
        /// and Update runs.
        /// </summary>
        private void TextboxLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            PartSizeRow row = textBox.DataContext as PartSizeRow;
            if (row != null)
            {
                string propName = GetTagPPPName(textBox);
                if (row.Part == null || row.PartGeometries == null)
                {
                    // AssignInitValue returns at once when PartGeometries is null, so this only
                    // has an effect for rows that have geometries but no part, such as rows made
                    // by Add or Duplicate.
                    AssignInitValue(row, propName, textBox.Text);
                }
                if (row.PartGeometries != null)
                {
                    PartPortProperty ppp = row.PartGeometries[propName];
                    if (ppp != null)
                    {
                        ppp.IsModified = true;
                        m_CurrentPartFamilyWrapper.IsModified = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the property name stored on the TextBox's parent Grid by CreateColumn, or an
        /// empty string when the TextBox has no parent.
        /// </summary>
        private string GetTagPPPName(TextBox txt)
        {
            Grid parent = (Grid)txt.Parent;
            string name = string.Empty;
            if (parent != null)
            {
                name = parent.Tag as string;
            }
            return name;
        }

        #endregion

        /// <summary>
        /// Used for the catalog parts the spec lacks. Every part in the list becomes a row, with
        /// geometries read from that part and the checked state taken from isPartInDB.
        /// </summary>
        private void LoadDataContext(ArrayList list, bool isPartInDB)
        {
            foreach (Part p in list)
            {
                PartSizeRow psr = new PartSizeRow()
                {
                    IsSizeChecked = isPartInDB,
                    Size = p[HelperUtils.Size].ToString(),
                    Part = p,
                    PartGeometries = PartHelper.getPartGeos(p)
                };
                if (m_domain == FamilyType.eRouting && !m_CurrentPartFamilyWrapper.IsPipe && m_CurrentBlockInfoDic != null && m_CurrentBlockInfoDic.ContainsKey(p.PartGuid))
                {
                    // The row gets a copy of the dictionary entry, so block edits in the grid
                    // change the shared dictionary only when Save2Catalog writes the row's
                    // BlockInfo back.
                    psr.BlockInfo = TransReflection<BlockInfo, BlockInfo>(m_CurrentBlockInfoDic[p.PartGuid]);
                }
                // Subscribing here routes later Size edits on this row through UpdatePart.
                psr.PropertyChanged += Psr_PropertyChanged;
                m_dataContext.Add(psr);
            }
        }

        /// <summary>
        /// Only Size changes are acted on; other property notifications from the row are ignored.
        /// </summary>
        private void Psr_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PartSizeRow row = sender as PartSizeRow;
            if (e.PropertyName == "Size")
            {
                UpdatePart(row, row.Size);
            }
        }

        /// <summary>
        /// Loads only the parts that belong to the wrapper's part family. In the spec case
        /// geometries are read from each part. In the catalog case they come from the wrapper's
        /// non-general property cache keyed by part GUID and are null when the cache has no entry.
        /// Only this overload sets ND.
        /// </summary>
        private void LoadDataContext(PartCollection list, bool isPartInDB)
        {
            foreach (Part p in list)
            {
                if (!m_CurrentPartFamilyWrapper.PartFamily.Parts.Contains(p))
                {
                    continue;
                }
                PartSizeRow psr = new PartSizeRow()
                {
                    IsSizeChecked = isPartInDB,
                    Size = p[HelperUtils.Size].ToString(),
                    Part = p,
                    PartGeometries =IsSpecCase?PartHelper.getPartGeos(p): m_CurrentPartFamilyWrapper.PartsNonGeneralProperties?[p.PartGuid]?.Geometries,
                    ND = p.NominalDiameter

                };
                // Same block copy as the ArrayList overload, so grid edits stay off the dictionary
                // until saved.
                if (m_domain == FamilyType.eRouting && !m_CurrentPartFamilyWrapper.IsPipe && m_CurrentBlockInfoDic != null && m_CurrentBlockInfoDic.ContainsKey(p.PartGuid))
                {
                    psr.BlockInfo = TransReflection<BlockInfo, BlockInfo>(m_CurrentBlockInfoDic[p.PartGuid]);
                }
                psr.PropertyChanged += Psr_PropertyChanged;
                m_dataContext.Add(psr);
            }
        }

        /// <summary>
        /// Sort items manually (as opposed to XAML) so we can catch any parse exceptions related to ND parts.
        /// </summary>
        private void Sort(string SortByPropertyName, ListSortDirection Direction)
        {
            // First, get the default view for the item source of the sorting container
            ListCollectionView collViewSource = (ListCollectionView)CollectionViewSource.GetDefaultView(SizeList_DataGrid.ItemsSource);

            // Perform sorting based off property name and direction specified
            m_Sorter.SortBy = SortByPropertyName;
            m_Sorter.SortDirection = Direction;

            // Assigning CustomSort makes the view order rows with the comparer and its current
            // SortBy and SortDirection.
            collViewSource.CustomSort = m_Sorter;

            // Refresh collection view
            SizeList_DataGrid.Items.Refresh();
        }
        #region public member functions

        /// <summary>
        /// CommitEdit runs first so a cell still in edit mode pushes its value into its row before
        /// the save reads the rows. bApply matters only for the spec path.
        /// </summary>
        public void Save(bool bApply = false)
        {
            SizeList_DataGrid.CommitEdit();
            if (IsSpecCase)
                Save2Spec(bApply);
            else
                Save2Catalog();
        }

        /// <summary>
        /// Writes the grid to the catalog inside an undo start mark, with the repository's
        /// AutoAccept switched off and restored in finally. Rows without a part become new catalog
        /// parts. Existing ones are attached if absent and their block info is written back. Every
        /// row's geometries are saved, queued removals are detached, the wrapper is updated if
        /// modified and the result is broadcast. Any exception is logged and makes the method
        /// return false.
        /// </summary>
        private bool Save2Catalog()
        {
            bool result = true;
            // The previous AutoAccept value is kept so the finally block can restore it whether
            // the save succeeds or fails.
            bool isAutoAccept = this.m_CurrentPartFamilyWrapper.PartFamily.Repository.AutoAccept;
            this.m_CurrentPartFamilyWrapper.PartFamily.Repository.AutoAccept = false;
            this.m_CataFileObject.UndoRecorder.WriteStartMark("Update catalog file");
            using (PnPLogging.UnifiedLogger log = new PnPLogging.UnifiedLogger())
            {
                try
                {
                    log.WithValue("Saving Manage Size", this.m_CurrentPartFamilyWrapper.PartFamily.CatalogFile.FileName);
                    foreach (var row in SizeList_DataGrid.ItemsSource)
                    {

                        var partSizeData = row as PartSizeRow;
                        if (partSizeData != null)
                        {

                            if (partSizeData.Part == null)
                            {
                                // RefPartGUID is cleared once consumed, because the row now holds
                                // its own part.
                                partSizeData.Part = AddPartToCatalog(partSizeData.ND, partSizeData.RefPartGUID);
                                partSizeData.RefPartGUID = string.Empty;
                                try
                                {
                                    // The size text is split on 'x' and assigned port by port when
                                    // the counts match: "2x1" on a two-port part gives port 0 size
                                    // 2 and port 1 size 1. On a count mismatch the ports keep the
                                    // sizes set by AddPartToCatalog, and parse failures are
                                    // swallowed.
                                    var sizeArray = new string[] { };
                                    sizeArray = partSizeData.Size.Split('x');

                                    if (sizeArray.Length == partSizeData.Part.Ports.Count)
                                    {
                                        for (int i = 0; i < sizeArray.Length; i++)
                                        {
                                            var nd = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(
                                                    Autodesk.ProcessPower.PartsRepository.NominalDiameterMap.DefaultMap, sizeArray[i]);
                                            partSizeData.Part.Ports[i].NominalDiameter = nd;
                                        }
                                    }
                                }
                                catch
                                {

                                }
                                // The new part's GUID becomes both the block's PartGuid and its
                                // BlockName, and the block is registered in the shared dictionary
                                // under that GUID. Rows from Add and Duplicate always carry a
                                // BlockInfo in this domain.
                                if (m_domain == FamilyType.eRouting && !m_CurrentPartFamilyWrapper.IsPipe)
                                {
                                    partSizeData.BlockInfo.PartGuid = partSizeData.Part.PartGuid;
                                    partSizeData.BlockInfo.BlockName = partSizeData.Part.PartGuid;
                                    m_CurrentBlockInfoDic[partSizeData.Part.PartGuid] = partSizeData.BlockInfo;
                                }
                            }
                            else
                            {
                                // A part can be in the catalog without being in the wrapper, for
                                // example one created by UpdatePart; it is attached here so the
                                // wrapper update includes it.
                                if (!m_CurrentPartFamilyWrapper.Parts.Contains(partSizeData.Part))
                                {
                                    m_CurrentPartFamilyWrapper.AttachPart(partSizeData.Part);
                                }
                                // Only keys that already exist are overwritten here; new keys are
                                // added only in the new-part branch above.
                                if (m_domain == FamilyType.eRouting && m_CurrentBlockInfoDic.Keys.Contains(partSizeData.Part.PartGuid))
                                {
                                    m_CurrentBlockInfoDic[partSizeData.Part.PartGuid] = partSizeData.BlockInfo;
                                }
                            }
                            // Runs for both new and existing rows, so geometry edits are saved
                            // either way.
                            SavePartGeometries(partSizeData);
                        }
                    }

                    // Removals are applied only now, after the surviving rows have been written.
                    foreach (var part in m_RemovedParts)
                    {
                        var partGuid = part.PartGuid;
                        if (m_CurrentPartFamilyWrapper.Parts.Contains(part))
                        {
                            RemovePartFromCFW(part);
                        }

                        if (m_CurrentBlockInfoDic.ContainsKey(partGuid))
                        {
                            m_CurrentBlockInfoDic.Remove(partGuid);
                        }
                    }

                    //Save part family.
                    if (m_CurrentPartFamilyWrapper.IsModified)
                    {
                        m_CurrentPartFamilyWrapper.Update(false);
                    }

                    // A pending NewBlockInfo in any entry means a chosen block still needs its
                    // preview image referenced, which the listeners handle.
                    if (m_domain == FamilyType.eRouting)
                    {
                        if (m_CurrentBlockInfoDic.Values.Any(p => p.NewBlockInfo != null))
                            m_sncManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.AddPartFamilyPreviewImageToFileReference, new RootEventArgsData()));
                    }
                    var objectData =
                        new Autodesk.ProcessPower.PnP3dCustomControlLibrary.ObjectData(m_CurrentPartFamilyWrapper.PartFamily.PartFamilyGUID, m_CurrentPartFamilyWrapper);
                    m_sncManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.PartFamilyWrapperUpdated, objectData));
                }
                catch (Exception ex)
                {
                    log.Error = ex;
                    result = false;
                }
                finally
                {
                    // Restored even on failure so the repository returns to its earlier
                    // auto-accept setting.
                    m_CurrentPartFamilyWrapper.PartFamily.Repository.AutoAccept = isAutoAccept;
                }
            }

            return result;
        }

        /// <summary>
        /// Update part geometries to the target part.
        /// </summary>
        /// <param name="row"></param>
        private void SavePartGeometries(PartSizeRow row)
        {
            // Assigning the row's part before Update directs the write to that part. This matters
            // for rows whose geometry collection was built from another part, as in Duplicate.
            // Rows without a part are skipped.
            Part part = row.Part;
            if (part == null) return;
            PartParameterPropertiesKeyValueCollection geometriesProperties = row.PartGeometries;
            if (geometriesProperties != null)
            {
                geometriesProperties.Part = part;
                geometriesProperties.Update();
            }
        }

        /// <summary>
        /// Adds the part to the catalog and initializes its properties.
        /// </summary>
        /// <returns></returns>
        private Part AddPartToCatalog(NominalDiameter nd, string refguid)
        {
            // A RefPartGUID that names a part in the wrapper (set by Duplicate) uses that part as
            // the source and attaches it. Otherwise the family's sibling part is the source. It
            // returns null when no source exists. The new part gets the default values of added
            // properties. Afterwards the non-general property cache is cleared and rebuilt so the
            // new part's GUID can be found in it.
            Part sourcePart;
            bool attachParts = false;
            if (!string.IsNullOrEmpty(refguid) && m_CurrentPartFamilyWrapper.Parts.Contains(refguid))
            {
                sourcePart = m_CurrentPartFamilyWrapper.Parts[refguid];
                attachParts = true;
            }
            else
            {
                sourcePart = m_CurrentPartFamilyWrapper.PartFamily.SiblingPart;
            }

            if (sourcePart == null) return null;
            Part newPart = null;
            var defaultProperties = GetAddedPropertiesDefaultValue();
            m_CurrentPartFamilyWrapper.AttachNewPart(sourcePart, attachParts, defaultProperties, out newPart);

            // Without a reference, every port gets the size, and a null size stores DBNull. With a
            // reference, only port 0 is set; Save2Catalog may then overwrite each port from the
            // size text.
            if (string.IsNullOrEmpty(refguid))
            {
                foreach (Port p in newPart.Ports)
                {
                    if (nd.IsNull)
                    {
                        p[HelperUtils.NominalDiameter] = DBNull.Value;
                    }
                    else
                    {
                        p.NominalDiameter = nd;
                    }
                }
            }
            else
            {
                newPart.Ports[0].NominalDiameter = nd;
            }

            //Update general properties for the new part
            PartsNonGeneralProperties data = this.m_CurrentPartFamilyWrapper.PartsNonGeneralProperties as PartsNonGeneralProperties;
            // Rebuilding the cache lets lookups by the new part's GUID succeed, as LoadDataContext
            // and the geometry save need.
            data.Clear();
            data.PrepareProperties();
            return newPart;
        }

        // removes the part from the cfw class.
        private void RemovePartFromCFW(Part part)
        {
            m_CurrentPartFamilyWrapper.DetachPart(part);
        }

        /// <summary>
        /// Makes the spec match the checkboxes. Unchecked rows whose part is in the spec are
        /// detached and removed from it. Checked rows whose part is missing are added, together
        /// with a valve actuator for valve bodies and the referenced catalog's file name. A failed
        /// removal is logged and the loop continues; any other exception ends the loop and is
        /// logged.
        /// </summary>
        private void Save2Spec(bool bApply)
        {
            using (PnPLogging.UnifiedLogger log = new PnPLogging.UnifiedLogger())
            {
                try
                {
                    foreach (var row in SizeList_DataGrid.ItemsSource)
                    {
                        var psr = row as PartSizeRow;
                        if (psr != null)
                        {
                            Part part = psr.Part;
                            if (!psr.IsSizeChecked)
                            {
                                //If not checked, make sure it is not in spec.
                                try
                                {
                                    // Only parts actually in the spec are removed, so unchecked
                                    // catalog rows that were never added cost nothing.
                                    if (Helper.DoesPartExistInSpec(this.m_SpecFileObject.PipePartSpecification, m_PartFamilyId, part))
                                    {
                                        m_CurrentPartFamilyWrapper.DetachPart(part);
                                        m_CurrentPartFamilyWrapper.IsModified = true;

                                        //Remove Part in specification.
                                        Helper.RemovePartFromSpec(this.m_SpecFileObject, part);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    log.Error = ex;
                                }
                            }
                            else
                            {
                                //Save part selected in specificaiton.
                                if (!Helper.DoesPartExistInSpec(m_SpecFileObject.PipePartSpecification, m_PartFamilyId, part))
                                {
                                    // The helper returns the actuator paired with a valve body so
                                    // both move into the spec together.
                                    Part pValve = Helper.GetValveActuatorPartFromBody(part);
                                    PartTransferData pTD = new PartTransferData(part, pValve, true);
                                    ArrayList ptdList = new ArrayList();
                                    ptdList.Add(pTD);
                                    string catalogFileName = string.Empty;
                                    if (this.m_ReferencedCFO != null)
                                    {
                                        catalogFileName = this.m_ReferencedCFO.FileName;
                                    }
                                    // Passed by ref, so the helper can replace the spec object and
                                    // the wrapper held in these fields.
                                    Helper.AddCatalogPartsToSpecAndPFWrapper(ref this.m_SpecFileObject, ref this.m_CurrentPartFamilyWrapper, ptdList, catalogFileName, m_PartFamilyId);
                                }
                            }
                        }
                    }

                    //save part family data to the spec
                    if (m_CurrentPartFamilyWrapper.IsModified)
                    {
                        m_CurrentPartFamilyWrapper.Update(false);
                    }
                    // On apply the rows are reloaded, so newly added parts appear as spec rows and
                    // removed ones go back to catalog rows.
                    if (bApply)
                    {
                        RefreshSpecRows();
                    }
                }
                catch (Exception ex)
                {
                    log.Error = ex;
                }
            }
        }

        /// <summary>
        /// For each part type among the wrapper's parts, it collects the properties flagged IsAdded
        /// with their default values, keyed by display name. It returns an empty dictionary when
        /// there are no part types or no repository.
        /// </summary>
        private Dictionary<string, object> GetAddedPropertiesDefaultValue()
        {
            Dictionary<string, object> defaultProperties = new Dictionary<string, object>();
            ArrayList partTypes = PartHelper.GetSelectedPartTypes(m_CurrentPartFamilyWrapper.Parts);
            if (partTypes.Count == 0)
            {
                return defaultProperties;
            }
            //NOTE: By design all the partTypes are handled by only one family part type.
            PartsRepository repository = m_CurrentPartFamilyWrapper.PartFamily.Repository;
            if (repository == null) return defaultProperties;
            foreach (string partType in partTypes)
            {
                var propNames = repository.GetPartPropertyNames(partType, false);
                foreach (string propName in propNames)
                {
                    PartProperty property = repository.GetPartProperty(partType, propName);
                    if (property.IsAdded)
                    {
                        defaultProperties.Add(property.DisplayName, property.DefaultValue);
                    }
                }
            }
            return defaultProperties;
        }

        #endregion

        /// <summary>
        /// Sorts ascending by size on first display. For routing non-pipe families it then previews
        /// the block of the row that sorted first, which is how the spec case gets its first
        /// preview.
        /// </summary>
        private void ManageSizes_Loaded(object sender, RoutedEventArgs e)
        {
            //initial sorting.
            Sort(HelperUtils.Size, ListSortDirection.Ascending);

            if (m_domain == FamilyType.eRouting && !m_CurrentPartFamilyWrapper.IsPipe && SizeList_DataGrid.Items != null && SizeList_DataGrid.Items.Count > 0)
            {
                var psr = SizeList_DataGrid.Items[0] as PartSizeRow;
                if (psr != null)
                {
                    FillSizePreviewImg(psr.Part);
                }
            }
        }

        /// <summary>
        /// Applies the tick to every selected row, so one click checks a whole multi-selection, and
        /// marks the wrapper modified.
        /// </summary>
        private void Row_Checked(object sender, RoutedEventArgs e)
        {
            if (SizeList_DataGrid.SelectedItems.Count > 0)
            {
                foreach (var item in SizeList_DataGrid.SelectedItems)
                {
                    ((PartSizeRow)item).IsSizeChecked = true;
                }
                m_CurrentPartFamilyWrapper.IsModified = true;
            }
        }

        /// <summary>
        /// Mirror of Row_Checked: clears the tick on every selected row and marks the wrapper
        /// modified.
        /// </summary>
        private void Row_UnChecked(object sender, RoutedEventArgs e)
        {
            if (SizeList_DataGrid.SelectedItems.Count > 0)
            {
                foreach (var item in SizeList_DataGrid.SelectedItems)
                {
                    ((PartSizeRow)item).IsSizeChecked = false;
                }
                m_CurrentPartFamilyWrapper.IsModified = true;
            }
        }

        /// <summary>
        /// Example: a row from Add with no part gets 12 typed into D. The value is stored, the row
        /// takes the family's sibling part and a PartGeometries change is raised so its bindings
        /// refresh. An unchanged value (ordinal match) returns early.
        /// </summary>
        private void AssignInitValue(PartSizeRow row_data, string propName = null, string propValue = null)
        {
            if (row_data.PartGeometries == null)
                return;

            Part part = m_CurrentPartFamilyWrapper.PartFamily.SiblingPart;

            PartPortProperty ppp = row_data.PartGeometries[propName];
            if (string.Compare(ppp.PropertyValue.ToString(), propValue, StringComparison.Ordinal) == 0)
                return;
            ppp.PropertyValue = propValue;

            row_data.Part = part;
            row_data.OnPropertyChange(nameof(row_data.PartGeometries));
        }

        /// <summary>
        /// After confirmation, removes every selected row. Rows that have parts queue those parts
        /// for Save2Catalog and report their GUIDs in one RemovedPartsAction event; rows without
        /// parts are just dropped.
        /// </summary>
        private void Remove_Button_Click(object sender, RoutedEventArgs e)
        {
            //Confirm with needed wrapperEvents.
            if (!Helper.ShowPartsRemoveWarning(this.m_CurrentPartFamilyWrapper?.PartFamily?.CatalogFile?.ToString(), this.ParentWindow))
            {
                return;
            }
            IList itemsToRemove = SizeList_DataGrid.SelectedItems;
            List<string> removedPartGuids = new List<string>();
            // Each pass takes the first selected row; removing it from the bound collection also
            // drops it from SelectedItems, which is what moves the loop forward.
            while (itemsToRemove.Count > 0)
            {
                PartSizeRow psr = itemsToRemove[0] as PartSizeRow;
                m_dataContext.Remove(psr);
                if (psr.Part != null)
                {
                    m_RemovedParts.Add(psr.Part);
                    removedPartGuids.Add(psr.Part.PartGuid);
                }

                m_CurrentPartFamilyWrapper.IsModified = true;
            }
            // The event is raised only when at least one real part was removed.
            if (removedPartGuids.Any())
            {
                var obj = new ObjectData(string.Empty, removedPartGuids);
                m_sncManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.RemovedPartsAction, obj));
            }
        }

        /// <summary>
        /// Copies the selected row into a new row with no part. RefPartGUID makes AddPartToCatalog
        /// clone the source part on save. Every copied geometry is marked modified so the save
        /// writes them all. The grid is then re-sorted with the current order and scrolled to the
        /// copy.
        /// </summary>
        private void Duplicate_Button_Click(object sender, RoutedEventArgs e)
        {
            PartSizeRow psr = SizeList_DataGrid.SelectedItem as PartSizeRow;
            if (psr != null)
            {
                PartSizeRow newRow = new PartSizeRow()
                {
                    Size = psr.Size,
                    Part = null,
                    PartGeometries = PartHelper.getPartGeos(psr.Part),
                    ND = psr.ND,
                    RefPartGUID = psr.Part == null ? string.Empty : psr.Part.PartGuid
                };
                if (newRow.PartGeometries != null && newRow.PartGeometries.Values != null)
                {
                    foreach (var item in newRow.PartGeometries.Values)
                    {
                        ((PartPortProperty)item).IsModified = true;
                    }
                }

                if (m_domain == FamilyType.eRouting && !m_CurrentPartFamilyWrapper.IsPipe)
                {
                    BlockInfo bi = new BlockInfo()
                    {
                        PartGuid = string.Empty,
                        BlockName = string.Empty,
                        DWGPath = string.Empty,
                        PreviewImagePath = string.Empty,
                        IsEmpty = true,
                        PartFamilyPreviewImagePath = m_CurrentPartFamilyWrapper.PartFamily.BlockFamilyPreviewImagePath
                    };
                    if (psr.BlockInfo != null)
                    {
                        // The copy's pending block is the source's pending block if it has one,
                        // otherwise its current block. A source whose NewBlockInfo points to block
                        // B gives the copy a fresh copy of B.
                        bi.NewBlockInfo = TransReflection<BlockInfo, BlockInfo>(psr.BlockInfo.NewBlockInfo == null ? psr.BlockInfo : psr.BlockInfo.NewBlockInfo);
                    }
                    newRow.BlockInfo = bi;
                }

                m_dataContext.Add(newRow);

                //Sort
                Sort(m_Sorter.SortBy, m_Sorter.SortDirection);
                SizeList_DataGrid.ScrollIntoView(newRow);

                m_CurrentPartFamilyWrapper.IsModified = true;
            }
        }

        /// <summary>
        /// Adds an unsized row. It takes the sibling part's geometries with every value blanked,
        /// the zero size and an empty block. It is not re-sorted, and IsPropertiesValid fails while
        /// any required value stays blank.
        /// </summary>
        private void Add_Button_Click(object sender, RoutedEventArgs e)
        {
            PartParameterPropertiesKeyValueCollection geoList = PartHelper.getPartGeos(m_CurrentPartFamilyWrapper.PartFamily.SiblingPart);

            foreach (var item in geoList.Values)
            {
                ((PartPortProperty)item).PropertyValue = string.Empty;
            }

            PartSizeRow newRow = new PartSizeRow()
            {
                Size = zeroNominalDiamer.ToDisplayString(null),
                Part = null,
                PartGeometries = geoList,
                ND = zeroNominalDiamer,
            };
            if (m_domain == FamilyType.eRouting && !m_CurrentPartFamilyWrapper.IsPipe)
            {
                BlockInfo bi = new BlockInfo()
                {
                    PartGuid = string.Empty,
                    BlockName = string.Empty,
                    DWGPath = string.Empty,
                    PreviewImagePath = string.Empty,
                    IsEmpty = true,
                    PartFamilyPreviewImagePath = m_CurrentPartFamilyWrapper.PartFamily.BlockFamilyPreviewImagePath
                };
                newRow.BlockInfo = bi;
            }
            m_dataContext.Add(newRow);
            m_CurrentPartFamilyWrapper.IsModified = true;
        }

        /// <summary>
        /// Applies the first newly chosen size to the selected row, then commits the row edit so
        /// the combo closes.
        /// </summary>
        private void Size_ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PartSizeRow partsize = SizeList_DataGrid.SelectedItem as PartSizeRow;
            if (partsize != null)
            {
                UpdatePart(partsize, e.AddedItems[0].ToString());
            }
            SizeList_DataGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }

        /// <summary>
        /// Update the part & its size with the given size.
        /// </summary>
        /// <param name="partsize">The part size row.</param>
        /// <param name="newSize">A size (eg: [40x40x40] or [DN 40x 40] or [DN 40x DN40]).</param>
        private void UpdatePart(PartSizeRow partsize, string newSize)
        {
            // An empty size changes nothing.
            if (string.IsNullOrEmpty(newSize) == true)
                return;

            // A row without a part only records the text and the size parsed from it; the part is
            // created at save time.
            if (partsize.Part == null)
            {
                partsize.Size = newSize;
                partsize.ND = NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, partsize.Size);
                return;
            }

            PipePartCatalog pc = m_CurrentPartFamilyWrapper.PartFamily.CatalogFile.PipePartCatalog;

            // A row that has a part gets a new catalog part cloned from it under the same
            // PartFamilyId, instead of having its old part resized.
            var newPart = pc.NewPart(partsize.Part, partsize.Part["PartFamilyId"].ToString());

            // "DN 40x DN 25" on a two-port part sets ports 0 and 1 separately. A single value
            // sizes every port. Any other count returns before anything is added.
            string[] sizeArray = newSize.Split('x');

            if (sizeArray.Length == newPart.Ports.Count)
            {
                for (int i = 0; i < sizeArray.Length; i++)
                {
                    var nd = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(
                        Autodesk.ProcessPower.PartsRepository.NominalDiameterMap.DefaultMap, sizeArray[i]);
                    newPart.Ports[i].NominalDiameter = nd;
                }
            }
            else if (sizeArray.Length == 1)
            {
                foreach (var port in newPart.Ports)
                {

                    var nd = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(
                        Autodesk.ProcessPower.PartsRepository.NominalDiameterMap.DefaultMap, sizeArray[0]);
                    port.NominalDiameter = nd;
                }
            }
            else return;

            // The part goes into the catalog here but not into the wrapper; Save2Catalog attaches
            // it later because the wrapper's parts do not contain it.
            pc.AddPart(newPart);
            // The replacement row keeps the old row's geometry collection; its size text is read
            // back from the new part.
            PartSizeRow newPartSizeRow = new PartSizeRow()
            {
                ND = newPart.NominalDiameter,
                Size = newPart[HelperUtils.Size].ToString(),
                PartGeometries = partsize.PartGeometries,
                Part = newPart,
            };
            // The new block starts empty under the new GUID and carries over the old row's pending
            // or current block as NewBlockInfo.
            if (m_domain == FamilyType.eRouting && !m_CurrentPartFamilyWrapper.IsPipe)
            {
                BlockInfo bi = new BlockInfo()
                {
                    PartGuid = newPart.PartGuid,
                    BlockName = string.Empty,
                    DWGPath = string.Empty,
                    PreviewImagePath = string.Empty,
                    IsEmpty = true,
                    PartFamilyPreviewImagePath = m_CurrentPartFamilyWrapper.PartFamily.BlockFamilyPreviewImagePath
                };
                if (partsize.BlockInfo != null)
                {
                    bi.NewBlockInfo = TransReflection<BlockInfo, BlockInfo>(partsize.BlockInfo.NewBlockInfo == null ? partsize.BlockInfo : partsize.BlockInfo.NewBlockInfo);
                }
                newPartSizeRow.BlockInfo = bi;
                m_CurrentBlockInfoDic[newPart.PartGuid] = bi;
            }
            m_dataContext.Add(newPartSizeRow);
            // The old part is detached and its row dropped, so the grid shows only the
            // replacement.
            RemovePartFromCFW(partsize.Part);
            m_dataContext.Remove(partsize);
            m_CurrentPartFamilyWrapper.IsModified = true;
            if (partsize.Part != null)
            {
                // Listeners get the old GUID with the new part so they can re-point anything that
                // referenced the replaced part.
                var obj = new ObjectData(partsize.Part.PartGuid, newPart);
                m_sncManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.ReplacedPartAction, obj));
            }
        }
        #region sorting methods.

        /// <summary>
        /// Toggles the size sort: anything other than descending, including the initial ascending
        /// sort, switches to descending, and descending switches back.
        /// </summary>
        private void Size_Col_Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Change sorting
            if (m_Sorter.SortDirection != ListSortDirection.Descending)
            {
                // Sort by sizeProperty; descending
                Sort(HelperUtils.Size, ListSortDirection.Descending);
            }
            else
            {
                // otherwise sort by sizeProperty; ascending
                Sort(HelperUtils.Size, ListSortDirection.Ascending);
            }
        }
        #endregion

        /// <summary>
        /// Puts the current cell into edit mode when its column has an editing template, so the
        /// size and block combos open without a second click in the catalog case.
        /// </summary>
        private void DataGrid_CellChanged(object sender, EventArgs e)
        {
            DataGrid grid = sender as DataGrid;
            DataGridCellInfo cellInfo = grid.CurrentCell;
            DataGridCell cell = DataGridHelper.TryToFindGridCell(grid, cellInfo);
            if (cell != null)
            {
                DataGridTemplateColumn dataGridColumn = cell.Column as DataGridTemplateColumn;
                if (dataGridColumn != null && dataGridColumn.CellEditingTemplate != null)
                {
                    cell.IsEditing = true;
                }
            }
        }

        /// <summary>
        /// Enter is swallowed only when KeyEnterEvent asks for it. Escape moves focus back to the
        /// current cell without marking the key handled.
        /// </summary>
        private void SizeList_DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                //Handle takes care of situtation.
                var handled = KeyEnterEvent();
                e.Handled = handled;
            }
            else if (e.Key == Key.Escape)
            {
                DataGridCell cell = DataGridHelper.TryToFindGridCell(SizeList_DataGrid, SizeList_DataGrid.CurrentCell);
                cell?.Focus();
            }
        }
        /// <summary>
        /// Returns true to swallow Enter and false to let the grid commit and move down. If the
        /// cell's editor is not focused yet, the first Enter focuses it and is swallowed; once it
        /// is focused, Enter passes through. Non-template cells and missing cells swallow the key.
        /// </summary>
        private bool KeyEnterEvent()
        {
            DataGridCellInfo cellInfo = SizeList_DataGrid.CurrentCell;
            DataGridCell cell = DataGridHelper.TryToFindGridCell(SizeList_DataGrid, cellInfo);
            if (cell == null)
                return true;
            DataGridTemplateColumn dataGridColumn = cell.Column as DataGridTemplateColumn;
            FrameworkElement editor = null;
            if (dataGridColumn == null)
            {
                return true;
            }
            if (dataGridColumn == CheckBoxCol)
            {
                editor = cell.FindVisualChilds<CheckBox>()?.FirstOrDefault();
            }
            else if (IsSpecCase)
            {
                // In the spec case only the checkbox is editable, so Enter on other columns goes
                // to the grid.
                return false;
            }
            else if (dataGridColumn == SizeCol || dataGridColumn == BlockCol)
            {
                editor = cell.FindVisualChilds<ComboBox>()?.FirstOrDefault();
                //there are cases where popup appear on a click event, so we need to make sure we dump that event.
                if (editor == null)
                {
                    cell.IsEditing = true;
                    return true;
                }
                // A focused size combo lets Enter through so the grid commits the chosen size.
                if (dataGridColumn == SizeCol && editor.IsKeyboardFocusWithin)
                {
                    return false;
                }

            }
            else
            {
                editor = cell.FindVisualChilds<TextBox>()?.FirstOrDefault();
            }
            if (editor == null)
                return true;

            if (editor.IsFocused == true)
                return false;
            editor.Focus();
            return true;
        }

        /// <summary>
        /// Picking the row's own block clears its pending choice. Any other block is copied into
        /// NewBlockInfo with its own NewBlockInfo cleared, so pending choices stay one level deep.
        /// The preview then follows, and the wrapper is marked modified in both cases.
        /// </summary>
        private void Block_ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox == null)
            {
                return;
            }
            PartSizeRow partsize = SizeList_DataGrid.SelectedItem as PartSizeRow;
            if (partsize != null)
            {
                m_CurrentPartFamilyWrapper.IsModified = true;
                BlockInfo selectedBlock = comboBox.SelectedValue as BlockInfo;
                if (partsize.BlockInfo.Equals(selectedBlock))
                {
                    partsize.BlockInfo.NewBlockInfo = null;
                }
                else
                {
                    partsize.BlockInfo.NewBlockInfo = TransReflection<BlockInfo, BlockInfo>(selectedBlock);
                    partsize.BlockInfo.NewBlockInfo.NewBlockInfo = null;
                }
                FillBlockBasedPreviewImg(partsize.BlockInfo);

            }
        }

        /// <summary>
        /// Block previews show only when exactly one row is selected; no selection or several
        /// selected rows clear the image.
        /// </summary>
        private void SizeList_DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_domain == FamilyType.eRouting && !m_CurrentPartFamilyWrapper.IsPipe)
            {
                if (SizeList_DataGrid.SelectedItems.Count > 1 || SizeList_DataGrid.SelectedItems.Count == 0)
                {
                    FillBlockBasedPreviewImg(null);
                    return;
                }
                PartSizeRow psr = SizeList_DataGrid.SelectedItems[0] as PartSizeRow;
                if (psr != null)
                {
                    FillBlockBasedPreviewImg(psr.BlockInfo);
                }
            }
        }
        #region Private methods

        /// <summary>
        /// Creates a new instance of the type specified from data object.
        /// </summary>
        /// <typeparam name="TIn"></typeparam>
        /// <typeparam name="TOut"></typeparam>
        /// <param name="tIn"></param>
        /// <returns></returns>
        private static TOut TransReflection<TIn, TOut>(TIn tIn)
        {
            // Shallow copy: creates a TOut through its parameterless constructor and, for each
            // public property of TOut, copies the value of the same-named property on the input's
            // runtime type when that property is writable. Reference-valued properties end up
            // shared by both objects.
            TOut tOut = Activator.CreateInstance<TOut>();
            var tInType = tIn.GetType();
            foreach (var item in tOut.GetType().GetProperties())
            {
                PropertyInfo pi = tInType.GetProperty(item.Name);
                if (pi != null && pi.CanWrite)
                {
                    item.SetValue(tOut, pi.GetValue(tIn));
                }
            }
            return tOut;
        }
        #endregion
        /// <summary>
        /// Public so a host can return keyboard focus to the grid's current cell; it does nothing
        /// when that cell cannot be found.
        /// </summary>
        public void FocusCurrentCell()
        {
            DataGridCellInfo cellInfo = SizeList_DataGrid.CurrentCell;
            var cell = DataGridHelper.TryToFindGridCell(SizeList_DataGrid, cellInfo);
            if (cell == null) return;
            cell.Focus();
        }
        /// <summary>
        /// Routing non-pipe parts show the block registered for their GUID, or no image. Other
        /// parts show a geometry image from the helper, or no image when none is returned.
        /// </summary>
        private void FillSizePreviewImg(Part part)
        {
            if (part == null)
            {
                return;
            }
            if (m_domain == FamilyType.eRouting && !m_CurrentPartFamilyWrapper.IsPipe)
            {
                if (m_CurrentBlockInfoDic != null && m_CurrentBlockInfoDic.Any() && m_CurrentBlockInfoDic.ContainsKey(part.PartGuid))
                {
                    FillBlockBasedPreviewImg(m_CurrentBlockInfoDic[part.PartGuid]);
                }
                else
                {
                    FillBlockBasedPreviewImg(null);
                }

            }
            else
            {
                Bitmap partImage = null;
                // Reset first so a missing image shows as empty rather than the previous part's
                // picture.
                m_SizePreviewImage = null;
                Helper.GetPartGeomertyImage(part, ref partImage, ref m_SizePreviewImage);
                if (m_SizePreviewImage != null)
                {
                    SizePreivewImage.Source = HelperUtils.loadBitmap(m_SizePreviewImage);
                }
                else
                {
                    SizePreivewImage.Source = null;
                }
            }
        }
        /// <summary>
        /// For dynamic/SP3D.
        /// NOTE: For regular blocks (non-dynamic) we use PnP3dGraphWin.
        /// </summary>
        /// <param name="blockInfo"></param>
        private void FillBlockBasedPreviewImg(BlockInfo blockInfo)
        {
            // Path priority is the pending block's preview, then the block's own preview, then the
            // family preview when both are blank. An empty block with no pending choice shows
            // nothing, and so does a path to a file that does not exist.
            string imagepath = string.Empty;
            if (blockInfo != null)
            {
                if (!blockInfo.IsEmpty || blockInfo.NewBlockInfo != null)
                {
                    if (blockInfo.NewBlockInfo != null)
                    {
                        imagepath = blockInfo.NewBlockInfo.PreviewImagePath;
                    }
                    else
                    {
                        imagepath = blockInfo.PreviewImagePath;
                    }
                    if (string.IsNullOrWhiteSpace(imagepath))
                    {
                        imagepath = blockInfo.PartFamilyPreviewImagePath;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(imagepath) || !File.Exists(imagepath))
            {
                SizePreivewImage.Source = null;
                return;
            }
            var bitmap = new Bitmap(imagepath);
            SizePreivewImage.Source = HelperUtils.loadBitmap(bitmap);
        }
        /// <summary>
        /// Reads the catalog family that matches the first spec part and returns its parts that the
        /// spec does not contain; these become the unchecked rows.
        /// </summary>
        private ArrayList GetCatalogParts(Part specPart0)
        {
            PartCollection pc = getPFW(m_ReferencedCFO, specPart0).PartFamily.Parts;
            ArrayList alist = new ArrayList();
            foreach (Part p in pc)
            {
                if (!Helper.DoesPartExistInSpec(m_SpecFileObject.PipePartSpecification, m_PartFamilyId, p))
                {
                    alist.Add(p);
                }
            }
            return alist;
        }
        /// <summary>
        /// Locates the family in the given catalog by the part's catalog class name and catalog
        /// family id; a null part yields null.
        /// </summary>
        private PartFamilyWrapper getPFW(CatalogFileObject cfo, Part part0)
        {
            if (part0 == null)
            {
                return null;
            }
            string pc = PartHelper.GetPartCatalogClassName(part0, part0.PartType);
            string pf = PartHelper.GetPartCatalogFamilyId(part0);
            return new PartFamilyWrapper(new PartFamily(cfo, pc, pf));
        }

        /// <summary>
        /// Returns true when there are no geometry columns and false when the grid reports
        /// validation errors. Otherwise it checks each row against the reference properties: a
        /// blank required value fails, and a double fails if it has the wrong separator, throws
        /// while parsing or parses to one of the helper's invalid-number markers (within 0.01).
        /// </summary>
        public bool IsPropertiesValid()
        {

            if (m_PartGeometries == null || m_PartGeometries.Count == 0)
            {
                return true;
            }
            if (!Helper.IsControlValid(SizeList_DataGrid, true))
            {
                return false;
            }
            foreach (PartSizeRow item in this.m_dataContext)
            {
                for (int i = 0; i < this.m_PartGeometries.Count; i++)
                {
                    PartPortProperty ppp = this.m_PartGeometries[i];
                    if (item.PartGeometries != null)
                    {
                        object propValue = item.PartGeometries[ppp.Name]?.PropertyValue;

                        if (ppp.IsRequired && (string.IsNullOrWhiteSpace(propValue.SafeToString())))
                        {
                            return false;
                        }

                        if (ppp.Type == typeof(double))
                        {
                            var strValue = propValue.SafeToString();
                            if (propValue != null && !string.IsNullOrWhiteSpace(strValue))
                            {
                                try
                                {
                                    var currentCulture = GlobalizationService.NumberDisplayCultrulInfo.NumberFormat;
                                    // With "," as the culture's decimal separator, "1.5" fails
                                    // here; with "." as the separator, "1,5" fails.
                                    var errorDoubleSeperator = (currentCulture.NumberDecimalSeparator == ".") ? "," : ".";
                                    if(strValue.Contains(errorDoubleSeperator))//Making sure that . exits if , is cultures seperation or vice-versa.
                                    {
                                        return false;
                                    }
                                    double dv = GlobalizationService.Parse(strValue, currentCulture);
                                    bool isFailedToParseNumber = Math.Abs(dv - Helper.InvalidNumber) < 0.01 || Math.Abs(dv - Helper.InvalidMetricNumber) < 0.01;
                                    if (isFailedToParseNumber)
                                    {
                                        return false;
                                    }
                                }
                                catch (Exception)
                                {
                                    return false;
                                }

                            }
                        }
                    }
                }
            }
            return true;
        }
    }
}
