/*
 * Edits every part of one part family in a WPF data grid, with one row per part, for either a spec
 * file or a catalog file, and writes the edits back to the parts repository on Save. Construction
 * takes the spec or catalog path, loads the parts and the combo-box item lists, builds the column
 * descriptions in m_columns from the first part, and fills m_PropertyDataContext with
 * PropertyTableRow objects. Each row pairs an editable copy of a part (Part) with the repository
 * part it came from (PartRef). Grid columns are created lazily from m_columns as the grid loads,
 * scrolls or widens, and the property-type combo filters which of them appear. Change handlers on
 * the cell editors record undo entries and copy family-property edits to every row; Ctrl+Z replays
 * the undo stack, and copy, paste and delete move tab-separated text between the clipboard and
 * rows, single cells or cell blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnPDataObjects;
using PnPLogging;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnPHIGControls;
using Autodesk.ProcessPower.ExtensionMethods;
using System.Diagnostics.Tracing;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Shapes;
using System.ComponentModel;
using Autodesk.ProcessPower.PnP3dCommonUtilities;
using Autodesk.ProcessPower.PnP3dContentMigration;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for EditPartsList.xaml
    /// </summary>
    /// 
    public partial class EditPartsList : System.Windows.Controls.UserControl
    {
        #region Properties
        /// <summary>
        /// Each list supplies the ItemsSource of one combo-box column. SetComboBoxCol builds its
        /// binding path as "AllAvailiable" + property name + "s" and resolves it against the
        /// enclosing UserControl, so a property named EndType finds AllAvailiableEndTypes. The
        /// registered names must keep exactly this spelling, or those combos get no items. The
        /// default value in each PropertyMetadata is a single List instance shared by all controls
        /// of this type; ExtraInitializeCommonComponent replaces it through the setters.
        /// </summary>
        public static readonly DependencyProperty AllAvailiableEndTypesProperty = DependencyProperty.Register("AllAvailiableEndTypes", typeof(List<string>), typeof(EditPartsList), new PropertyMetadata(new List<string>()));
        public static readonly DependencyProperty AllAvailiableFacingsProperty = DependencyProperty.Register("AllAvailiableFacings", typeof(List<string>), typeof(EditPartsList), new PropertyMetadata(new List<string>()));
        public static readonly DependencyProperty AllAvailiableSKEYsProperty = DependencyProperty.Register("AllAvailiableSKEYs", typeof(List<string>), typeof(EditPartsList), new PropertyMetadata(new List<string>()));
        public static readonly DependencyProperty AllAvailiablePressureClasssProperty = DependencyProperty.Register("AllAvailiablePressureClasss", typeof(List<string>), typeof(EditPartsList),new PropertyMetadata(new List<string>()));
        public static readonly DependencyProperty AllAvailiableSchedulesProperty = DependencyProperty.Register("AllAvailiableSchedules", typeof(List<string>), typeof(EditPartsList), new PropertyMetadata(new List<string>()));
        public static readonly DependencyProperty AllAvailiableTYPEsProperty = DependencyProperty.Register("AllAvailiableTYPEs", typeof(List<string>), typeof(EditPartsList), new PropertyMetadata(new List<string>()));
        public static readonly DependencyProperty AllAvailiableWeightUnitsProperty = DependencyProperty.Register("AllAvailiableWeightUnits", typeof(List<string>), typeof(EditPartsList), new PropertyMetadata(new List<string>()));
        public static readonly DependencyProperty AllAvailiableLinearWeightUnitsProperty = DependencyProperty.Register("AllAvailiableLinearWeightUnits", typeof(List<string>), typeof(EditPartsList), new PropertyMetadata(new List<string>()));
        public static readonly DependencyProperty AllAvailiableComponentDesignationsProperty = DependencyProperty.Register("AllAvailiableComponentDesignations", typeof(List<string>), typeof(EditPartsList), new PropertyMetadata(new List<string>()));
        public static readonly DependencyProperty AllAvailiableShop_FieldsProperty = DependencyProperty.Register("AllAvailiableShop_Fields", typeof(List<string>), typeof(EditPartsList), new PropertyMetadata(new List<string>()));
        /// <summary>
        /// Items for the NominalUnit combo boxes. SetNominalUnitCol binds to this property by name,
        /// and initialization fills it from Helper.GetNominalUnits.
        /// </summary>
        public static readonly DependencyProperty NominalUnitsProperty = DependencyProperty.Register("NominalUnits", typeof(List<string>), typeof(EditPartsList), new PropertyMetadata(new List<string>()));

        /// <summary>
        /// Public static list of property names. Inside this class the editor for a column is
        /// chosen from Helper.EditableComboboxProps, Helper.FixedNormalComboboxProps and direct
        /// NominalUnit and DefaultOperator name checks, not from this list.
        /// </summary>
        public static readonly StringCollection ComboboxProps = new StringCollection() { HelperUtils.EndType, HelperUtils.Facing, HelperUtils.WeightUnit, HelperUtils.LinearWeightUnit, HelperUtils.NominalUnit, HelperUtils.DefaultOperator};


        /// <summary>
        /// CLR wrapper over the dependency property, like the ten that follow. Assigning a new list
        /// replaces the value, so bound combo boxes pick up the new items. Adding to the current
        /// List in place raises no collection-change notification, so the combos would not see the
        /// added items.
        /// </summary>
        public List<string> AllAvailiableEndTypes
        {
            get
            {
                return (List<string>)GetValue(AllAvailiableEndTypesProperty);
            }

            set
            {
                SetValue(AllAvailiableEndTypesProperty, value);
            }
        }

        public List<string> AllAvailiableFacings
        {
            get
            {
                return (List<string>)GetValue(AllAvailiableFacingsProperty);
            }

            set
            {
                SetValue(AllAvailiableFacingsProperty, value);
            }
        }

        public List<string> AllAvailiableSKEYs
        {
            get
            {
                return (List<string>)GetValue(AllAvailiableSKEYsProperty);
            }

            set
            {
                SetValue(AllAvailiableSKEYsProperty, value);
            }
        }


        public List<string> AllAvailiablePressureClasss
        {
            get
            {
                return (List<string>)GetValue(AllAvailiablePressureClasssProperty);
            }

            set
            {
                SetValue(AllAvailiablePressureClasssProperty, value);
            }
        }


        public List<string> AllAvailiableSchedules
        {
            get
            {
                return (List<string>)GetValue(AllAvailiableSchedulesProperty);
            }

            set
            {
                SetValue(AllAvailiableSchedulesProperty, value);
            }
        }

        public List<string> AllAvailiableTYPEs
        {
            get
            {
                return (List<string>)GetValue(AllAvailiableTYPEsProperty);
            }

            set
            {
                SetValue(AllAvailiableTYPEsProperty, value);
            }
        }

        public List<string> AllAvailiableWeightUnits
        {
            get
            {
                return (List<string>)GetValue(AllAvailiableWeightUnitsProperty);
            }

            set
            {
                SetValue(AllAvailiableWeightUnitsProperty, value);
            }
        }

        public List<string> AllAvailiableLinearWeightUnits
        {
            get
            {
                return (List<string>)GetValue(AllAvailiableLinearWeightUnitsProperty);
            }

            set
            {
                SetValue(AllAvailiableLinearWeightUnitsProperty, value);
            }
        }

        public List<string> AllAvailiableComponentDesignations
        {
            get
            {
                return (List<string>)GetValue(AllAvailiableComponentDesignationsProperty);
            }

            set
            {
                SetValue(AllAvailiableComponentDesignationsProperty, value);
            }
        }

        public List<string> AllAvailiableShop_Fields
        {
            get
            {
                return (List<string>)GetValue(AllAvailiableShop_FieldsProperty);
            }

            set
            {
                SetValue(AllAvailiableShop_FieldsProperty, value);
            }
        }

        public List<string> NominalUnits
        {
            get
            {
                return (List<string>)GetValue(NominalUnitsProperty);
            }

            set
            {
                SetValue(NominalUnitsProperty, value);
            }
        }

        #endregion

        #region Private members
        /// <summary>
        /// Undo stack. Each entry lists the cells touched by one user action, identified by row
        /// Guid and PartPortProperty, together with each cell's value before that action.
        /// PerformUndo pops one entry and writes those values back.
        /// </summary>
        private Stack<List<PropertyModification>> m_UndoHistory = new Stack<List<PropertyModification>>();        
        /// <summary>
        /// Set to a non-empty Guid while one user action is being recorded. The first change
        /// handler in a cascade stores its own Guid here and pushes the undo entry. Handlers raised
        /// by the writes that follow get fresh Guids, find the scope already open and record
        /// nothing, so one action yields one undo entry.
        /// </summary>
        private Guid m_UndoScopeFlag = Guid.Empty;

        private SnCManager m_sncManager = null;
        //SpecFileObject
        private SpecFileObject m_SpecFileObject = null;
        private CatalogFileObject m_ReferencedCFO = null;
        //CatFileObject
        private CatalogFileObject m_CataFileObject = null;

        /// <summary>
        /// Family being edited. It supplies the parts, the unit settings and the catalog size
        /// display strings, and its IsModified flag is raised by most of the edit paths below.
        /// </summary>
        private PartFamilyWrapper CurrentPartFamilyWrapper;

        /// <summary>
        /// UndoRecord built from the rows after each finished edit. RecordUndoState looks up
        /// pre-edit values in it by row Guid, because by the time a change handler runs, the
        /// binding has already written the new value into the live row.
        /// </summary>
        private UndoRecord m_DataSnapshot = null;
        /// <summary>
        /// True while PerformUndo writes old values back. RecordUndoState checks it, so the change
        /// handlers fired by those writes do not push new undo entries.
        /// </summary>
        private bool m_IsPerformUndo = false;

        /// <summary>
        /// Parts of the family shown as rows. The first element decides the family id, the class
        /// name and the column set, so the list must not be empty when initialization reads index
        /// 0.
        /// </summary>
        private ArrayList m_SelectedObjects = new ArrayList();
        private PartsRepository.PartsRepository m_PartsRepository;

        /// <summary>
        /// Family id read from the first part. RefreshView does nothing while it is still empty.
        /// </summary>
        private string m_PartFamilyId = string.Empty;
        /// <summary>
        /// Part type of the first part. It is used as the class name for repository lookups of port
        /// property descriptors and display names.
        /// </summary>
        private string m_ClassName = string.Empty;
        private bool m_IsInUndoScope => m_UndoScopeFlag != Guid.Empty;
        /// <summary>
        /// True on the spec path. It makes Size come from the stored part, makes part-parameter
        /// text cells read-only, and allows the valve DefaultOperator column.
        /// </summary>
        private bool m_bIsSpecCase = false;
        public bool IsSpec { get { return m_bIsSpecCase; } }
        /// <summary>
        /// Reads the live keyboard state when called rather than the modifiers of an event, so it
        /// also works inside selection and mouse handlers.
        /// </summary>
        public bool IsCtrlKeyDown => (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl));
        public bool IsShiftKeyDown => (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));

        /// <summary>
        /// Column descriptions keyed by property name, or by property name plus port name for port
        /// properties so that each port gets its own column. For example, a property X on ports P1
        /// and P2 gives keys XP1 and XP2. CreateColumns walks Values by position, and Size is added
        /// first.
        /// </summary>
        private Dictionary<string, PartPortProperty> m_columns = new Dictionary<string, PartPortProperty>();

        /// <summary>
        /// Predicate set by FilterTableCols from the property-type combo. CreateColumns skips
        /// entries it rejects; while it is null, no entry is filtered.
        /// </summary>
        private Func<PartPortProperty, bool> _columnFilter = null;
        /// <summary>
        /// Position in m_columns.Values that CreateColumns has reached. It counts every entry
        /// examined, including skipped ones, so it marks how far the lazy column build has gone.
        /// FilterTableCols resets it to 0 when it clears the grid columns.
        /// </summary>
        private int m_curColumIndex = 0;
           
        /// <summary>
        /// Comparer installed as CustomSort on the grid's collection view. Its SortBy and
        /// SortDirection keep the last sort, so a second double-click on the same header reverses
        /// the direction.
        /// </summary>
        private PropertyRowCustomComparer m_Sorter = new PropertyRowCustomComparer();
        //all parts, not part familyId specific
        private ObservableCollection<PropertyTableRow> m_PropertyDataContext = new ObservableCollection<PropertyTableRow>();
        #endregion

        #region constructors
        /// <summary>
        /// Spec-file variant. m_sncManager is assigned after ExtraInitializeComponent, so nothing
        /// reached during initialization can use it. No PartList_Handler is registered on this
        /// path.
        /// </summary>
        public EditPartsList(SpecFileObject specFileObject, SnCManager sncmanager,PartFamilyWrapper pfw, CatalogFileObject rcfo = null, Dictionary<string, List<string>> comboSrc = null)
        {
            InitializeComponent();
            ExtraInitializeComponent(specFileObject, pfw, rcfo, comboSrc);
            this.m_sncManager = sncmanager;
           
        }

        /// <summary>
        /// Catalog-file variant. It registers PartList_Handler so that actuator assignment and
        /// delete-with-tool events from the manager update rows that are already shown.
        /// </summary>
        public EditPartsList(CatalogFileObject catalogFileObject, SnCManager sncmanager, PartFamilyWrapper pfw, Dictionary<string, List<string>> comboSrc = null)
        {
            InitializeComponent();
            ExtraInitializeComponent(catalogFileObject, pfw, comboSrc);
            this.m_sncManager = sncmanager;
            m_sncManager.AddHandler(PartList_Handler);
         }
        #endregion

        #region Initialize

        /// <summary>
        /// m_bIsSpecCase must be true before the common initialization runs.
        /// CurrentPartFamilyWrapper must be set before RefreshView, because column and row
        /// generation read it.
        /// </summary>
        private void ExtraInitializeComponent(SpecFileObject specFileObject, PartFamilyWrapper pfw, CatalogFileObject rcfo = null, Dictionary<string, List<string>> comboSrc = null)
        {
            m_SpecFileObject = specFileObject;
            m_bIsSpecCase = true;
            ExtraInitializeCommonComponent(PartHelper.getParts(pfw.Parts), comboSrc);
            m_ReferencedCFO = rcfo;
            CurrentPartFamilyWrapper = pfw;
                        
            RefreshView();
        }
        
        /// <summary>
        /// Helper.SetPFWUnit receives the wrapper field by ref and runs before RefreshView, so any
        /// unit it sets is in place when catalog size strings are formatted for the rows.
        /// </summary>
        private void ExtraInitializeComponent(CatalogFileObject catalogFileObject, PartFamilyWrapper pfw, Dictionary<string, List<string>> comboSrc = null)
        {
            m_CataFileObject = catalogFileObject;
            m_bIsSpecCase = false;
            ExtraInitializeCommonComponent(PartHelper.getParts(pfw.Parts),comboSrc);
            CurrentPartFamilyWrapper = pfw;
            Helper.SetPFWUnit(ref CurrentPartFamilyWrapper);
            RefreshView();
        }

        /// <summary>
        /// Sets up the shared state for both paths. When comboSrc is given, the dictionary indexer
        /// requires all seven keys used below. m_SpecFileObject or m_CataFileObject must already be
        /// set, because GetPartsRepository picks the repository from whichever one is non-null.
        /// </summary>
        private void ExtraInitializeCommonComponent(ArrayList SelectedParts ,Dictionary<string, List<string>> comboSrc = null)
        {
            m_SelectedObjects?.Clear();
            m_SelectedObjects = SelectedParts;
            // A caller-supplied dictionary provides the end type, facing, SKEY, TYPE, shop/field,
            // pressure class and schedule lists. Without it, end type, facing and shop/field come
            // from PropertiesLists, and the other four start empty.
            if (comboSrc != null)
            {
                AllAvailiableEndTypes = comboSrc[HelperUtils.EndType];
                AllAvailiableFacings = comboSrc[HelperUtils.Facing];
                AllAvailiableSKEYs = comboSrc[HelperUtils.Skey];
                AllAvailiableTYPEs = comboSrc[HelperUtils.Type];
                AllAvailiableShop_Fields = comboSrc[HelperUtils.Shop_Field];
                AllAvailiablePressureClasss = comboSrc[HelperUtils.PressureClass];
                AllAvailiableSchedules = comboSrc[HelperUtils.Schedule];
            }
            else
            {
                AllAvailiableEndTypes = PropertiesLists.EndTypeList;
                AllAvailiableFacings = PropertiesLists.FacingList;
                AllAvailiableSKEYs = new List<string>();
                AllAvailiableTYPEs = new List<string>();
                AllAvailiableShop_Fields = PropertiesLists.ShopFieldsList;
                AllAvailiablePressureClasss = new List<string>();
                AllAvailiableSchedules = new List<string>();
            }
            // Weight units, linear weight units, component designations and nominal units come
            // from fixed sources whether or not comboSrc was given.
            AllAvailiableWeightUnits = PropertiesLists.WeightUnitList;
            AllAvailiableLinearWeightUnits = PropertiesLists.LinearWeightUnitList;
            AllAvailiableComponentDesignations = PropertiesLists.ComponentDesignationList;
            NominalUnits = Helper.GetNominalUnits();
            // Only the first part is read for the family id and the class name. All parts in the
            // list are treated as members of the same family.
            Part firstPart = m_SelectedObjects[0] as Part;
            m_PartFamilyId = firstPart[HelperUtils.PartFamilyId].ToString();
            m_ClassName = firstPart.PartType;
            // Must run after the spec or catalog file object is stored, since the repository is
            // taken from it.
            GetPartsRepository();
        }

        #endregion

        #region Values config
        /// <summary>
        /// Reacts to manager events for rows already in the grid. AssignActuator swaps in a part
        /// and converts port nominal diameters to the display unit. P3dDeleteWithTool drops the
        /// rows whose RefPartGuid is listed in the event data.
        /// </summary>
        private void PartList_Handler(object sender, SpecAndCatalog_EventArgs e)
        {
            SnCEventType eventType = e.EventType;
            switch (eventType)
            {
                case SnCEventType.AssignActuator:
                    {
                        ObjectData read = e.Data as ObjectData;
                        if (read.O is Part part)
                        {
                            // The row is matched by its RefPartGuid. It is updated only when it
                            // has an editable Part with the same port count as the incoming part,
                            // so ports can be paired by name.
                            PropertyTableRow row = m_PropertyDataContext.FirstOrDefault(p => p.RefPartGuid == read.US);
                            if (row != null && row.Part != null && row.Part.Ports.Count == part.Ports.Count)

                            {
                                // Scale is 1 when the family's native and display units agree, and
                                // ConvertNominalValue then returns each value unchanged. Otherwise
                                // NominalDiameter.GetScale supplies a value that
                                // ConvertNominalValue uses only to decide that conversion is
                                // needed.
                                double scale = CurrentPartFamilyWrapper.NativeUnit == CurrentPartFamilyWrapper.CurrentDisplayUnit ? 1 : NominalDiameter.GetScale(CurrentPartFamilyWrapper.NativeUnit, CurrentPartFamilyWrapper.CurrentDisplayUnit);

                                // The row now refers to the incoming part, so Save writes into it
                                // and later events match on its GUID.
                                row.PartRef = part;
                                row.RefPartGuid = part.PartGuid;
                                foreach (Port port in row.Part.Ports)
                                {
                                    Port actuatorPart = part.Ports.FirstOrDefault(p => p.Name == port.Name);
                                    if (actuatorPart != null)
                                    {
                                        // Each port of the editable copy takes the nominal
                                        // diameter of the same-named port on the incoming part,
                                        // converted to the display unit. Ports without a namesake
                                        // keep their value.
                                        port[HelperUtils.NominalDiameter] = ConvertNominalValue(actuatorPart[HelperUtils.NominalDiameter], scale, CurrentPartFamilyWrapper.NativeUnit);
                                    }
                                }

                                row.OnPropertyChange("Part");
                                // The undo stack is emptied after the swap, so Ctrl+Z cannot
                                // replay entries recorded against the earlier part.
                                m_UndoHistory.Clear();
                            }
                        }
                    }

                    break;
                case SnCEventType.P3dDeleteWithTool:
                    {
                        ObjectData read = e.Data as ObjectData;
                        List<string> removedPartGuids = read.O as List<string>;
                        if (removedPartGuids is not null && removedPartGuids.Any())
                        {
                            // Matching rows are first collected into a separate list and then
                            // removed. Removing from m_PropertyDataContext while enumerating it
                            // with Where would fail.
                            List<PropertyTableRow> rows = m_PropertyDataContext.Where(p => removedPartGuids.Contains(p.RefPartGuid)).ToList();
                            for (int i = 0; i < rows.Count; i++)
                            {
                                m_PropertyDataContext.Remove(rows[i]);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the alternative nominal diameter for a value in fromUnit, for example a metric
        /// size for an imperial one. The value is returned unchanged when scale is 1, when it is
        /// null or DBNull, when its text contains either invalid-number marker from Helper, or when
        /// no alternative exists.
        /// </summary>
        private object ConvertNominalValue(object value, double scale, Units fromUnit)
        {

            if (scale == 1 || value == DBNull.Value || value == null)
            {
                return value;
            }
            string strValue = value.ToString();
            if (strValue.Contains(Helper.InvalidMetricNumber.ToString()) || strValue.Contains(Helper.InvalidNumber.ToString()))
            {
                return value;
            }
            // The value is parsed with the invariant culture, so the text "2.5" reads as 2.5
            // whatever the user's locale.
            double numericValue = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            string displayType = fromUnit == Units.Imperial ? NominalDiameter.Imperial : NominalDiameter.Metric;

            NominalDiameter nominalDiameter = new NominalDiameter(displayType, numericValue);
            // The actual conversion comes from the alternative-ND lookup, not from multiplying by
            // scale.
            NominalDiameter alternative = nominalDiameter.GetAlternativeND(null);
            if (alternative.IsNull)
            {
                return value;
            }
            return alternative.Value;
        }


        #endregion
        #region Events


        /// <summary>
        /// Ignores selection changes raised before the control and the combo are loaded;
        /// RefreshView applies the filter itself during construction.
        /// </summary>
        private void PropertyTypeCombo_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded || PropertyTypeCombo == null || !PropertyTypeCombo.IsLoaded || PropertyTypeCombo.SelectedValue == null)
            {
                return;
            }

            FilterTableCols();
        }

        #region Filter Cols

        /// <summary>
        /// Rebinds the grid to the full row collection and keeps the current columns.
        /// </summary>
        private void ShowTableAllRows()
        {
            UpdateDataContext(m_PropertyDataContext);//not reset column
        }

        /// <summary>
        /// Family properties are written to every row by UpdatePropertyValueForWholeFamily, so the
        /// family view shows only the first item in the grid's current order. With zero or one
        /// item, the view is left as it is.
        /// </summary>
        private void ShowTableFirstRow()
        {
            if (dataGrid.Items.Count <= 1)
            {
                return;
            }
            // The one-item collection is a new object, but it holds the same PropertyTableRow, so
            // edits made in this view land in m_PropertyDataContext.
            ObservableCollection<PropertyTableRow> arraylist = new ObservableCollection<PropertyTableRow>() { dataGrid.Items[0] as PropertyTableRow };
            UpdateDataContext(arraylist);
        }

        /// <summary>
        /// Clearing DataContext before assigning it forces the grid to rebind even when the same
        /// collection instance is assigned again. Setting a dependency property to its current
        /// value raises no change.
        /// </summary>
        private void UpdateDataContext(ObservableCollection<PropertyTableRow> arraylist)
        {
            dataGrid.DataContext = null;
            dataGrid.DataContext = arraylist;
        }

        /// <summary>
        /// Maps the combo index to a column predicate. Index 0 shows every column; 1 shows family
        /// properties plus port-name columns; 2 shows per-size properties plus port-name columns; 3
        /// shows user-added properties plus Size. Any other index keeps the previous predicate. The
        /// columns are then rebuilt from scratch.
        /// </summary>
        private void FilterTableCols()
        {
            if (PropertyTypeCombo.SelectedIndex == 0)
            {
                _columnFilter = (ppp) =>
                {
                    return true;
                };
            }
            else if (PropertyTypeCombo.SelectedIndex == 1)//part family
            {
                _columnFilter = (ppp) =>
                {
                    return (ppp != null && (ppp.IsFamilyProperty || ppp.Name == HelperUtils.PortName));
                };
            }
            else if (PropertyTypeCombo.SelectedIndex == 2)//part size
            {
                _columnFilter = (ppp) =>
                {
                    return (ppp == null || !ppp.IsFamilyProperty || ppp.Name == HelperUtils.PortName);
                };
            }
            else if (PropertyTypeCombo.SelectedIndex == 3)//user defined
            {
                _columnFilter = (ppp) =>
                {
                    return (ppp == null || ppp.IsAdded || string.Compare(ppp.Name, HelperUtils.Size, StringComparison.OrdinalIgnoreCase) == 0);
                };
            }
            // The column cursor and the grid columns are reset together. CreateColumns resumes
            // from m_curColumIndex, so leaving either one stale would skip or duplicate columns.
            m_curColumIndex = 0;
            dataGrid.Columns.Clear();
            // The layout is updated so the scroll viewer reflects the cleared columns before
            // dataGrid_Loaded adds columns until a horizontal scroll bar appears.
            dataGrid.UpdateLayout();
            dataGrid_Loaded(null, null);
            // Rows are switched after the columns, so the family view ends up showing one row and
            // the other views show all rows.
            RefreshRowsVisibily();
        }

        /// <summary>
        /// Index 1 is the family view, which shows a single row; every other index shows all rows.
        /// </summary>
        private void RefreshRowsVisibily()
        {
            if (PropertyTypeCombo.SelectedIndex == 1)//only part family show first row
            {
                ShowTableFirstRow();
            }
            else
            {
                ShowTableAllRows();
            }

        }

        private void ClearCols()
        {
            dataGrid.Columns.Clear();
        }

        #endregion
        /// <summary>
        /// Full rebuild in this order: column descriptions, then rows, then filtered grid columns.
        /// It returns without work while no family id or no parts are known.
        /// RefreshTableData(false) keeps the current part list.
        /// </summary>
        public void RefreshView()
        {
            if (string.IsNullOrEmpty(m_PartFamilyId))
            {
                return;
            }
            if (m_SelectedObjects.Count == 0)
            {
                return;
            }
            // Grid columns are dropped first because GenerateColumnList rebuilds the descriptions
            // they were created from.
            ClearCols();
            GenerateColumnList(m_SelectedObjects);//generate cols
            RefreshTableData(false);
            FilterTableCols();
        }
        /// <summary>
        /// Rebuilds the column descriptions and grid columns but keeps the rows. RefreshTableData
        /// calls it when properties are added or removed.
        /// </summary>
        public void RefreshCols()
        {
            ClearCols();
            GenerateColumnList(m_SelectedObjects);//generate cols
            FilterTableCols();
        }

        /// <summary>
        /// Rebuilds m_columns from the first selected part after asking the wrapper to regenerate
        /// its properties.
        /// </summary>
        private void GenerateColumnList(ArrayList SelectedObjects)
        {
            if (CurrentPartFamilyWrapper != null)
            {
                CurrentPartFamilyWrapper.ReGenerateProperties();
            }
            Part Part_First = SelectedObjects[0] as Part;
            m_columns.Clear();
            // Size is inserted first, so its column is at display index 0 in every view except the
            // family view. The selection and mouse handlers rely on that position.
            // AddAllPartProperties skips Size, which keeps Dictionary.Add from meeting a duplicate
            // key.
            PartPortProperty part_size_ppp = new PartPortProperty(Part_First.GetPropertyDesc(HelperUtils.Size));            
            m_columns.Add(HelperUtils.Size, part_size_ppp);//add first size column
            GenerateAllProperties(Part_First);
        }
        
        /// <summary>
        /// Adds the part and port columns, then, for a valve in the spec case with a non-empty
        /// ValveBodyFamilyId, replaces the actuator family name and type columns with a string
        /// DefaultOperator column whose display name comes from the repository.
        /// </summary>
        private void GenerateAllProperties(Part Part_First)
        {            
            AddAllPartProperties(Part_First);            
            if (Part_First.PartType == HelperUtils.Valve && m_bIsSpecCase && !string.IsNullOrEmpty(Convert.ToString(Part_First[HelperUtils.ValveBodyFamilyId])))
            {
                if (m_columns.ContainsKey(HelperUtils.ActuatorFamilyName))
                    m_columns.Remove(HelperUtils.ActuatorFamilyName);
                if (m_columns.ContainsKey(HelperUtils.ActuatorType))
                    m_columns.Remove(HelperUtils.ActuatorType);

                // This column is bound to the row's DefaultOperator property rather than to a part
                // value; see SetColValueBinding.
                PartPortProperty prop = new PartPortProperty(HelperUtils.DefaultOperator, typeof(string), false, false, false, Helper.GetPropertyDisplayName(m_PartsRepository, m_ClassName, HelperUtils.DefaultOperator), string.Empty);
                m_columns.Add(HelperUtils.DefaultOperator, prop);
            }
        }
        /// <summary>
        /// Marks columns that must not be left empty. Part family long description, nominal
        /// diameter and part size long description are always required. ActuatorType is required
        /// only on ValveActuator parts. EndType and OuterDiameter are required on every part type
        /// except BoltSet. Nothing here resets IsRequired to false.
        /// </summary>
        private void SetRequired(PartPortProperty ppp, Part part)
        {
            if (ppp.Name == HelperUtils.PartFamilyLongDesc
                || HelperUtils.NominalDiameter == ppp.Name
                || HelperUtils.PartSizeLongDesc == ppp.Name)
            {
                ppp.IsRequired = true;
            }
            if (ppp.Name == HelperUtils.ActuatorType && part.PartType == "ValveActuator")
            {
                ppp.IsRequired = true;
            }

            // Required columns get DataGridRequiredValidationRule in SetNormalTextCol and are
            // checked again by IsPropertiesValid.
            if (ppp.Name == HelperUtils.EndType && part.PartType != "BoltSet")
            {
                ppp.IsRequired = true;
            }
            if (HelperUtils.OuterDiameter == ppp.Name && part.PartType != "BoltSet")
            {
                ppp.IsRequired = true;
            }


        }
        /// <summary>
        /// Fills m_columns with one entry per part property and one per property of each port.
        /// Membership in the family property collections decides IsFamilyProperty, and that flag
        /// selects the handlers that copy an edit to all rows.
        /// </summary>
        private void AddAllPartProperties(Part Part_First)
        {
            // Piping and custom family properties are merged into one lookup for the membership
            // test below.
            OrderedKeyValueCollection<string, PartPortProperty> dict = PartHelper.getPartFamilyPipingProperties(Part_First);
            dict.Append(PartHelper.getPartFamilyCustomProperties(Part_First));
            //populate rows                       
            foreach (string propName in Part_First.PropertyNames)
            {
                // Size already has its column. NominalUnit is skipped at part level, so
                // NominalUnit columns come only from the port loop.
                if (string.Compare(propName, HelperUtils.Size, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(propName, HelperUtils.NominalUnit, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    continue;
                }
                PartPortProperty ppp = new PartPortProperty(Part_First.GetPropertyDesc(propName));
                // The ISO symbol definition is split into child properties. Each child gets its
                // own column, marked as a family property, and the parent property gets no column.
                if (ppp.Name == HelperUtils.ContentIsoSymbolDefinition)//breakDown
                {
                    ArrayList childProps = PartHelper.GenerateChildProps(ppp);
                    foreach (PartPortProperty childPpp in childProps)
                    {
                        if (childPpp != null)
                        {
                            childPpp.IsFamilyProperty = true;
                            // Dictionary.Add throws on a duplicate key, so child names must not
                            // collide with other part property names.
                            m_columns.Add(childPpp.Name, childPpp);
                        }
                    }
                    continue;
                }
                // A property listed by the family collections becomes a family column: edits to it
                // are copied to every row, and it is shown in the family view.
                if (dict.Keys.Contains(ppp.Name))
                {
                    ppp.IsFamilyProperty = true;
                }
                if (ppp.Name == HelperUtils.ConnectionPortCount)
                {
                    ppp.IsReadOnly = true;
                }
                SetRequired(ppp, Part_First);
                m_columns.Add(ppp.Name, ppp);
            }
            // ValveActuator parts are not searched for ports, as the inline note says.
            if (Part_First.PartType != "ValveActuator")//valve actuator has not port, for efficiency
            {
                foreach (Port port in Part_First.Ports)
                {
                    PortPropertiesKeyValueCollection ppkvc = PartHelper.getPortFamilyProperties(port, Part_First.PartType);

                    foreach (string portPropName in port.PropertyNames)
                    {

                        // The descriptor comes from the repository by class name and property
                        // name. Setting PortName on it makes its binding and its storage target
                        // this port.
                        PartPortProperty ppp = new PartPortProperty(m_PartsRepository.GetPortProperty(m_ClassName, portPropName));
                        ppp.PortName = port.Name;
                        if (ppp.Name == HelperUtils.PortName)
                        {
                            ppp.IsReadOnly = true;
                        }
                        if (ppkvc.Keys.Contains(ppp.Name))
                        {
                            ppp.IsFamilyProperty = true;
                        } 
                        SetRequired(ppp, Part_First);
                        // The key joins property and port names, so the same property on different
                        // ports yields separate columns.
                        m_columns.Add(ppp.Name + port.Name, ppp);
                    }
                }
            }
        }

        /// <summary>
        /// Creates up to addedColCount visible columns, starting at position index of
        /// m_columns.Values. m_curColumIndex advances for each entry examined, including null,
        /// hidden, part-level ND and filtered entries. Example: from 0 with count 1 and entries
        /// [Size, part ND, A], the call creates Size and leaves the cursor at 1. A count of 0 or
        /// less never reaches zero on decrement, so the call creates every remaining column.
        /// </summary>
        private void CreateColumns(int index = 0, int addedColCount = 8)
        {
            for (int i = index; i < m_columns.Values.Count; i++)
            {
                m_curColumIndex++;
                var ppp = m_columns.Values.ElementAt(i);
                if (ppp != null && !ppp.IsHidden)
                {
                    // The part-level nominal diameter never gets a column; the per-port ND columns
                    // carry the values.
                    if (string.Compare(ppp.Name, HelperUtils.NominalDiameter, StringComparison.OrdinalIgnoreCase) == 0 && string.IsNullOrEmpty(ppp.PortName))//hide ND 
                    {
                        continue;
                    }
                    if (_columnFilter != null && !_columnFilter.Invoke(ppp))
                    {
                        continue;
                    }
                    CreateColumn(ppp);
                    if (--addedColCount == 0)
                    {
                        break;
                    }

                }
            }
        }
     
        /// <summary>
        /// Builds one template column: the header carries the PartPortProperty in its Tag, and the
        /// cell template hosts the editor chosen for that property, bound to the row.
        /// </summary>
        private void CreateColumn(PartPortProperty ppp)
        {
            //Generate col
            DataGridTemplateColumn dataColumn = new DataGridTemplateColumn();
            //set header
            dataColumn.Header = SetDataGridColumnHeader(ppp);
            //Set col value binding
            Binding bdValueBindingText = SetColValueBinding(ppp);
            //Column main element
            FrameworkElementFactory elementColProperty = SetColPropertyColumnElement(ppp, bdValueBindingText);
            //Set template
            DataTemplate colTemplate = new DataTemplate();
            colTemplate.VisualTree = elementColProperty;
            dataColumn.CellTemplate = colTemplate;
            //add to current dataGrid
            dataGrid.Columns.Add(dataColumn);
        }

        #region  Set column header
        /// <summary>
        /// The header is a grid with centred text and a small triangle at the right. The triangle
        /// stays hidden until this column is sorted. Tag holds the PartPortProperty, which
        /// GetPropertyRowAndPPP and DataGridHelper read back to map a cell to its property.
        /// Double-clicking the header sorts.
        /// </summary>
        private DataGridColumnHeader SetDataGridColumnHeader(PartPortProperty ppp)
        {
            if (ppp == null)
            {
                return null;
            }
            //add tag
            Grid dataGridColumHeader = new Grid();
            dataGridColumHeader.HorizontalAlignment = HorizontalAlignment.Stretch;
          
            TextBlock textBlockHeader = new TextBlock();
            textBlockHeader.HorizontalAlignment = HorizontalAlignment.Center;
            textBlockHeader.VerticalAlignment = VerticalAlignment.Center;
            textBlockHeader.Text = ppp.DisplayName;
            textBlockHeader.Margin = new Thickness(0, 3,0, 3);
         
            dataGridColumHeader.Children.Add(textBlockHeader);                       
            // The points form an upward triangle 10 wide and 5 high; the fourth point closes the
            // outline. Sort rotates it 180 degrees about (5, 2.5) to point down.
            Polygon polygon = new Polygon();
            polygon.Points.Add(new Point(0, 5));
            polygon.Points.Add(new Point(5, 0));
            polygon.Points.Add(new Point(10, 5));
            polygon.Points.Add(new Point(0, 5));
            polygon.Fill = SystemColors.ControlDarkBrush;            
            dataGridColumHeader.Children.Add(polygon);
            polygon.HorizontalAlignment = HorizontalAlignment.Right;
            polygon.VerticalAlignment = VerticalAlignment.Center;
            // Measuring with unbounded space gives the text's DesiredSize before layout. The
            // triangle is then placed past the text: for text 60 wide it sits at a left margin of
            // 80, or 100 for EndType.
            textBlockHeader.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            if (string.Compare(ppp.Name, HelperUtils.EndType, StringComparison.OrdinalIgnoreCase) == 0)//EndType
            {
                polygon.Margin = new Thickness(textBlockHeader.DesiredSize.Width + 40, 0, 0, 0);
            }
            else
            {
                polygon.Margin = new Thickness(textBlockHeader.DesiredSize.Width + 20, 0, 0, 0);
            }

            polygon.Visibility = Visibility.Hidden;
            var header = new DataGridColumnHeader();
            header.MouseUp -= DGCHeader_MouseDown;
            header.Content = dataGridColumHeader;
            header.Tag = ppp;
            header.MouseDoubleClick += DGCHeader_MouseDown;

            return header;
        }

        /// <summary>
        /// Double-click on a header enables column sorting and hands the header to Sort.
        /// </summary>
        private void DGCHeader_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var columnHeader = sender as DataGridColumnHeader;
            if (columnHeader == null)
            {
                return;
            }
            dataGrid.CanUserSortColumns = true;
            Sort(columnHeader);
        }
        /// <summary>
        /// Resets the rotation of every header triangle, shows the triangle only for columns whose
        /// property name matches, and hides it elsewhere. Matching is by name, so every port column
        /// of that property shows it. The triangle flips when m_Sorter already reports an ascending
        /// sort by this name, the same test the next Sort overload uses to switch to descending.
        /// </summary>
        private void Sort(DataGridColumnHeader header)
        {
            PartPortProperty thispppName = header.Tag as PartPortProperty;
            if (thispppName == null)
            {
                return;
            }
            foreach (DataGridColumn column in this.dataGrid.Columns)
            {
                var polygon = DataGridHelper.getColumnHeaderPoly(column);
                if (polygon != null)
                {
                    // A fresh zero-angle transform is set on each header first, so a triangle
                    // flipped by an earlier sort points up again.
                    RotateTransform rt = new RotateTransform(0, 5, 2.5);
                    polygon.RenderTransform = rt;
                    var pppName = DataGridHelper.getColumnHeaderTagPPP(column) as PartPortProperty;
                    if (pppName != null)
                    {
                        if (pppName.Name == thispppName.Name)
                        {
                            polygon.Visibility = Visibility.Visible;
                            if (m_Sorter.SortBy.Equals(thispppName.Name) && m_Sorter.SortDirection == ListSortDirection.Ascending)
                            {
                                rt.Angle = 180;
                                rt.CenterX = 5;
                                rt.CenterY = 2.5;
                                polygon.RenderTransform = rt;
                            }
                        }
                        else
                        {
                            polygon.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            Sort(thispppName);
        }

        /// <summary>
        /// Toggles the direction: the sort is descending only when the comparer is already
        /// ascending on this property name, and ascending otherwise, including the first click on a
        /// new column.
        /// </summary>
        private void Sort(PartPortProperty ppp)
        {
            var direction = ListSortDirection.Ascending;
            if (m_Sorter.SortBy.Equals(ppp.Name) && m_Sorter.SortDirection == ListSortDirection.Ascending)
            {
                direction = ListSortDirection.Descending;
            }
            Sort(ppp, direction);
        }

        /// <summary>
        /// Sorts the default collection view of the grid's ItemsSource with m_Sorter. The cast to
        /// ListCollectionView matches the view WPF creates for an IList such as
        /// ObservableCollection. The refresh re-applies the order.
        /// </summary>
        private void Sort(PartPortProperty SortByPPP, ListSortDirection Direction)
        {
            ListCollectionView collectionView = (ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
            m_Sorter.SortByPPP = SortByPPP;
            m_Sorter.SortDirection = Direction;
            collectionView.CustomSort = m_Sorter;
            dataGrid.Items.Refresh();
        }
        /// <summary>
        /// Sorts by property name; an empty name falls back to Size. dataGrid_Loaded and
        /// RefreshTableData use it to restore a name-based sort.
        /// </summary>
        private void Sort(string propname, ListSortDirection Direction)
        {
            ListCollectionView collectionView = (ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
            m_Sorter.SortBy = string.IsNullOrEmpty(propname) ? HelperUtils.Size : propname;
            m_Sorter.SortDirection = Direction;
            collectionView.CustomSort = m_Sorter;
            dataGrid.Items.Refresh();
        }
        #endregion

        #region Set column tempalte (value present and edit element)

        /// <summary>
        /// Wraps the editor in a stretched grid. The transparent background, unlike a null one,
        /// makes the whole cell area take mouse hits. The editor is chosen in order: Size gets a
        /// read-only text block, bool gets a checkbox, then NominalUnit, then DefaultOperator, then
        /// combo-box properties, and everything else gets a text box. A bool property therefore
        /// gets a checkbox even if a combo list names it.
        /// </summary>
        private FrameworkElementFactory SetColPropertyColumnElement(PartPortProperty ppp, Binding ValueBindingText)
        {
            FrameworkElementFactory elementFactoryValueGrid = new FrameworkElementFactory(typeof(Grid));
            elementFactoryValueGrid.SetValue(Grid.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            elementFactoryValueGrid.SetValue(Grid.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            elementFactoryValueGrid.SetValue(Grid.BackgroundProperty, new SolidColorBrush(Colors.Transparent));
            FrameworkElementFactory elementFactoryColSub = null;
            if (ppp.Name == HelperUtils.Size)//Size not editable
            {
                elementFactoryColSub = SetSizeCol(ppp, ValueBindingText);
                elementFactoryValueGrid.AppendChild(elementFactoryColSub);
                return elementFactoryValueGrid;
            }
            if (ppp.Type.Equals(typeof(bool)))
            {
                elementFactoryColSub = SetBoolCol(ppp, ValueBindingText);
            }
            else if ((string.Compare(ppp.Name, HelperUtils.NominalUnit, StringComparison.OrdinalIgnoreCase) == 0))
            {
                elementFactoryColSub = SetNominalUnitCol(ppp, ValueBindingText);
            }
            else if (string.Compare(ppp.Name, HelperUtils.DefaultOperator, StringComparison.OrdinalIgnoreCase) == 0)
            {
                elementFactoryColSub = SetDefaultOperatorsCol(ppp, ValueBindingText);
            }
            else if ((Helper.EditableComboboxProps.Contains(ppp.Name) || Helper.FixedNormalComboboxProps.Contains(ppp.Name)))
            {
                elementFactoryColSub = SetComboBoxCol(ppp, ValueBindingText);
            }
            else
            {
                elementFactoryColSub = SetNormalTextCol(ppp, ValueBindingText);
            }            
            elementFactoryValueGrid.AppendChild(elementFactoryColSub);
            return elementFactoryValueGrid;
        }

        /// <summary>
        /// Size is shown as plain text; the editors elsewhere skip it for paste and delete.
        /// </summary>
        private FrameworkElementFactory SetSizeCol(PartPortProperty ppp, Binding ValueBindingText)
        {
            FrameworkElementFactory colRootUIElementText = new FrameworkElementFactory(typeof(TextBlock));
            colRootUIElementText.SetBinding(TextBlock.TextProperty, ValueBindingText);
            colRootUIElementText.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            colRootUIElementText.SetValue(TextBlock.MarginProperty, new Thickness(3, 0, 0, 0));
            return colRootUIElementText;
        }

     

        /// <summary>
        /// Builds a combo box whose items come from this control's matching AllAvailiable list and
        /// whose text is bound to the cell value. Editable combos accept free text, fixed combos
        /// accept only listed items. Family columns copy changes to all rows, while fixed per-size
        /// columns only record undo.
        /// </summary>
        private FrameworkElementFactory SetComboBoxCol(PartPortProperty ppp, Binding ValueBindingText)
        {
            // Example: for EndType the path is "AllAvailiableEndTypes". FindAncestor with level 1
            // resolves it on the nearest UserControl above the cell, which is this control.
            Binding bd_ItemsSource = new Binding("AllAvailiable" + ppp.Name + "s");
            bd_ItemsSource.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(System.Windows.Controls.UserControl), 1);
            //combobox
            FrameworkElementFactory colRootUIElementCombo = new FrameworkElementFactory(typeof(System.Windows.Controls.ComboBox));
            colRootUIElementCombo.SetBinding(ComboBox.ItemsSourceProperty, bd_ItemsSource);
            colRootUIElementCombo.SetValue(ComboBox.TextProperty, ValueBindingText);
            if (Helper.EditableComboboxProps.Contains(ppp.Name))
            {
                colRootUIElementCombo.SetValue(ComboBox.IsEditableProperty, true);
                Style style = (Style)FindResource("dg_Editable_ComboboxStyle");
                colRootUIElementCombo.SetValue(ComboBox.StyleProperty, style);
                // Text changes from the editable combo's inner text box bubble up as
                // TextChangedEvent, so typing and picking an item both reach the family handler.
                if (ppp.IsFamilyProperty)//trigger to update all
                {
                    colRootUIElementCombo.AddHandler(TextBox.TextChangedEvent, new System.Windows.Controls.TextChangedEventHandler(Editable_Combobox_Family_Prop_Changed));
                }
            }
            else
            {
                Style style = (Style)FindResource("HIGComboboxStandard");
                colRootUIElementCombo.SetValue(ComboBox.StyleProperty, style);
                if (ppp.IsFamilyProperty)//trigger to update all
                {
                    colRootUIElementCombo.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(Combobox_Family_Prop_Changed));
                } 
                else 
                {
                    colRootUIElementCombo.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(Combobox_Size_Prop_Changed));
                }
            }
            return colRootUIElementCombo;
        }

        /// <summary>
        /// Text box editor. Required columns get a required-value rule. Double columns get a
        /// culture converter and a numeric rule, and their bindings update on LostFocus. Family
        /// columns copy every text change to all rows; nominal-diameter columns react on LostFocus;
        /// other columns only record undo.
        /// </summary>
        private FrameworkElementFactory SetNormalTextCol(PartPortProperty ppp, Binding ValueBindingText)
        {
            FrameworkElementFactory colRootUIElementText = new FrameworkElementFactory(typeof(TextBox));
            if (ppp.IsRequired)
            {
                // The rules are added to the Binding object that SetColValueBinding created for
                // this column, so they apply only to this column's cells.
                DataGridRequiredValidationRule rule = new DataGridRequiredValidationRule();
                rule.ValidatesOnTargetUpdated = true;
                ValueBindingText.ValidationRules.Add(rule);
            }
            // CurrentCulture is passed to the converter, so numbers appear with the user's decimal
            // separator.
            if (ppp.Type == typeof(double))
            {
                ValueBindingText.Converter = new CultureDoubleConverter();
                ValueBindingText.ConverterCulture = CultureInfo.CurrentCulture;
                ValueBindingText.NotifyOnValidationError = true;
                ValueBindingText.ValidatesOnDataErrors = true;
                DataGridDoubleValidationRule rule = new DataGridDoubleValidationRule();
                rule.ValidatesOnTargetUpdated = true;
                ValueBindingText.ValidationRules.Add(rule); 
            }
            colRootUIElementText.SetBinding(TextBox.TextProperty, ValueBindingText);
            Style style = (Style)FindResource("PropertyTableCell_Text");
            colRootUIElementText.SetValue(TextBox.StyleProperty, style);
            colRootUIElementText.AddHandler(TextBox.GotFocusEvent, new RoutedEventHandler(TextboxGotFocus));
            // In the spec editor, part-parameter text boxes are disabled but still display their
            // value. Elsewhere the box is enabled unless the column is read-only.
            if (ppp.IsPartParameter && IsSpec)//part parameter properties in spec editor is read-only; only can display.
            {
                colRootUIElementText.SetValue(TextBox.IsEnabledProperty, false);
            }
            else
            {
                colRootUIElementText.SetValue(TextBox.IsEnabledProperty, !ppp.IsReadOnly);
            }

            // A family text column copies each keystroke to every row through
            // HandlePPPValueChange. The nominal diameter column waits for LostFocus, so the Size
            // string is recomputed once per edit, not once per character.
            if (ppp.IsFamilyProperty)//trigger to update all
            {
                colRootUIElementText.AddHandler(TextBox.TextChangedEvent, new System.Windows.Controls.TextChangedEventHandler(Text_Family_Prop_Changed));
            }
            else if (ppp.Name == HelperUtils.NominalDiameter)
            {
                colRootUIElementText.AddHandler(TextBox.LostFocusEvent, new RoutedEventHandler(Text_ND_Prop_Changed));
            }
            else
            {
                colRootUIElementText.AddHandler(TextBox.TextChangedEvent, new System.Windows.Controls.TextChangedEventHandler(Text_Size_Prop_Changed));
            }
            return colRootUIElementText;
        }

        /// <summary>
        /// NominalUnit combo: the items come from NominalUnits, and NUConverter is placed on the
        /// value binding before it is attached. A family column goes to
        /// NominalUnit_Combobox_Changed, which also refreshes the Size strings.
        /// </summary>
        private FrameworkElementFactory SetNominalUnitCol(PartPortProperty ppp, Binding ValueBindingText)
        {
            Binding bd_NominalUnitItemsSource = new Binding("NominalUnits");
            bd_NominalUnitItemsSource.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(System.Windows.Controls.UserControl), 1);
            //combobox
            FrameworkElementFactory colRootUIElementCombo = new FrameworkElementFactory(typeof(System.Windows.Controls.ComboBox));
            colRootUIElementCombo.SetBinding(ComboBox.ItemsSourceProperty, bd_NominalUnitItemsSource);
            ValueBindingText.Converter = new NUConverter();
            colRootUIElementCombo.SetValue(ComboBox.TextProperty, ValueBindingText);
            Style style = (Style)FindResource("HIGComboboxStandard");
            colRootUIElementCombo.SetValue(ComboBox.StyleProperty, style);
            if (ppp.IsFamilyProperty)
            {
                colRootUIElementCombo.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(NominalUnit_Combobox_Changed));
            }
            else
            {
                colRootUIElementCombo.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(Combobox_Size_Prop_Changed));
            }
            return colRootUIElementCombo;
        }

        /// <summary>
        /// DefaultOperator combo. Its ItemsSource path has no RelativeSource, so it resolves
        /// against the cell's DataContext, the PropertyTableRow, and each row lists its own
        /// operators.
        /// </summary>
        private FrameworkElementFactory SetDefaultOperatorsCol(PartPortProperty ppp, Binding ValueBindingText)
        {
            Binding bd_DefaultOperatorItemsSource = new Binding("DefaultOperators");
            //combobox
            FrameworkElementFactory colRootUIElementCombo = new FrameworkElementFactory(typeof(System.Windows.Controls.ComboBox));
            colRootUIElementCombo.SetBinding(ComboBox.ItemsSourceProperty, bd_DefaultOperatorItemsSource);
            colRootUIElementCombo.SetValue(ComboBox.TextProperty, ValueBindingText);
            Style style = (Style)FindResource("HIGComboboxStandard");
            colRootUIElementCombo.SetValue(ComboBox.StyleProperty, style);
            colRootUIElementCombo.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(Valve_DefaultOperator_Changed));
            return colRootUIElementCombo;
        }
        /// <summary>
        /// Checkbox editor. Checked and Unchecked both go to the same handler, so either direction
        /// is recorded, and family columns copy the new state to all rows.
        /// </summary>
        private FrameworkElementFactory SetBoolCol(PartPortProperty ppp, Binding ValueBindingText)
        {
            //checkbox
            FrameworkElementFactory colRootUIElementCheck = new FrameworkElementFactory(typeof(CheckBox));
            colRootUIElementCheck.SetBinding(CheckBox.IsCheckedProperty, ValueBindingText);
            colRootUIElementCheck.SetValue(TextBox.IsEnabledProperty, !ppp.IsReadOnly);

            Style style = (Style)FindResource("HIGCheckBoxStandard");
            colRootUIElementCheck.SetValue(CheckBox.StyleProperty, style);
            if (ppp.IsFamilyProperty)
            {
                colRootUIElementCheck.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(CheckBox_Family_Prop_Changed));
                colRootUIElementCheck.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(CheckBox_Family_Prop_Changed));
            }
            else
            {
                colRootUIElementCheck.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(CheckBox_Size_Prop_Changed));
                colRootUIElementCheck.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(CheckBox_Size_Prop_Changed));
            }

            return colRootUIElementCheck;
        }

        /// <summary>
        /// Picks the binding path for a column. Examples: Size gives "Size"; property X on port P1
        /// gives "Part.Ports[P1][X]"; a child property gives
        /// "PartChildProperties[X].PropertyValue"; any other property gives "Part[X]". The result
        /// is null when ppp is null.
        /// </summary>
        private Binding SetColValueBinding(PartPortProperty ppp)
        {
            if (ppp == null)
            {
                return null;
            }
            string pppName = ppp.Name;
            string bindName;
            if (ppp.Name == HelperUtils.Size)
            {
                bindName = "Size";
            }
            else if (ppp.Name == HelperUtils.DefaultOperator)
            {
                bindName = "DefaultOperator";
            }
            else
            if (!string.IsNullOrEmpty(ppp.PortName))
            {
                bindName = "Part.Ports[" + ppp.PortName + "][" + pppName + "]";
            }
            else if (ppp is ChildPartPortProperty)
            {
                bindName = "PartChildProperties[" + pppName + "].PropertyValue";
            }
            else
            {
                bindName = "Part[" + pppName + "]";
            }
            // Read-only columns bind once; others bind two-way. Doubles push on LostFocus so
            // half-typed numbers are not written, while other types push on every change.
            // Exceptions thrown by the source setter surface as validation errors.
            return new Binding()
            {
                Path = new PropertyPath(bindName),
                Mode = ppp.IsReadOnly ? BindingMode.OneTime : BindingMode.TwoWay,
                UpdateSourceTrigger = ppp.Type == typeof(double) ? UpdateSourceTrigger.LostFocus : UpdateSourceTrigger.PropertyChanged,
                ValidatesOnExceptions = true
            };
        }

        #endregion

        #region Addintional Operations
        /// <summary>
        /// Acts only when the chosen item is the edit-assignment entry that getDefaultOperators
        /// appends. It opens the valve operator mapping dialog for the current row's size. OK
        /// refreshes that row; Cancel puts the previously shown item back. Picking a normal
        /// operator changes only the row's DefaultOperator through the binding.
        /// </summary>
        private void Valve_DefaultOperator_Changed(object sender, RoutedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;

            if (comboBox == null || !this.IsLoaded || !comboBox.IsLoaded)
            {
                return;
            }
            object prev = comboBox.SelectionBoxItem;
            // The dialog works on the grid's current row, which is the row whose combo was just
            // changed.
            if (comboBox.SelectedItem?.ToString() == Properties.Resources.IDS_EP_EDIT_ASSIGNMENT)//Edit assignment 
            {
                PropertyTableRow row = dataGrid.CurrentItem as PropertyTableRow;
                if (row == null)
                {
                    return;
                }
                string valveName = (row.Part[HelperUtils.PartFamilyLongDesc]).ToString();
                // Without an actuator a message is shown and the method returns, leaving the combo
                // on the edit-assignment entry.
                if (!HelperUtils.HaveActuator(row.Part, true))
                {
                    System.Windows.MessageBox.Show(String.Format(Properties.Resources.IDS_NO_ACTUATOR, valveName));
                    return;
                }
                using (UnifiedLogger Uli = new UnifiedLogger())
                {
                    Uli.WithValue("Changing Valve Operator, original ", prev.ToString());
                    try
                    {
                        // The DefaultOperator column is created only in the spec case, so the spec
                        // file object is passed here by ref.
                        ModifyValveOperatorMappingWindow ValveOperatorsWindow_2 = new ModifyValveOperatorMappingWindow(ref m_SpecFileObject, false);
                        ValveOperatorsWindow_2.SetSelectedPart(m_PartFamilyId, new List<string>() { row.Size });
                        bool? dgRes = ValveOperatorsWindow_2.ShowDialog();
                        // Only a true dialog result counts as accepted; false and null both take
                        // the cancel path.
                        if (dgRes == true)
                        {
                            RefreshOperators(row);
                        }
                        else if (prev != null)
                        {
                            comboBox.SelectedItem = prev;
                        }
                        return;//do not calculate same value
                    }
                    catch (System.Exception ex)
                    {
                        Uli.Error = ex;
                        System.Windows.MessageBox.Show(ex.Message);
                    }
                }                
            }
        }

        /// <summary>
        /// Reloads the valve from the repository by its PartRef GUID after the operator mapping
        /// changed. It rebuilds the row's operator list and default operator, and copies actuator
        /// width, height and operator type into the editable copy. A row whose part is not found is
        /// left unchanged.
        /// </summary>
        private void RefreshOperators(PropertyTableRow row)
        {
            if (row == null || row.Part == null)
            {
                return;
            }
            // The reloaded part replaces PartRef, so Save writes into the current repository
            // object.
            Part valve = this.m_PartsRepository.FindPart(row.PartRef.PartGuid);
            if (valve == null)
            {
                return;
            }
            row.PartRef = valve;
            row.DefaultOperators = getDefaultOperators(row.PartRef);
            row.DefaultOperator = PartHelper.GetSpecValveDefaultOperator(m_PartsRepository, row.PartRef.PartGuid);
            row.Part[HelperUtils.ActuatorWidth] = valve[HelperUtils.ActuatorWidth];
            row.Part[HelperUtils.ActuatorHeight] = valve[HelperUtils.ActuatorHeight];
            row.Part[HelperUtils.OperatorType] = valve[HelperUtils.OperatorType];
            row.OnPropertyChange("Part");
            CurrentPartFamilyWrapper.IsModified = true;
        }

        /// <summary>
        /// Recomputes the Size text of every row. The spec case reads the stored Size of PartRef,
        /// so unsaved edits are not reflected. The catalog case formats the editable Part through
        /// the wrapper, so unit and ND edits show immediately.
        /// </summary>
        private void RefreshSizeCol()
        {
            foreach (PropertyTableRow row in m_PropertyDataContext)
            {
                row.Size = IsSpec ? row.PartRef[HelperUtils.Size].ToString() : CurrentPartFamilyWrapper.GetCatalogPartSizeDisplayStr(row.Part);
                row.OnPropertyChange("Size");
            }
        }
        /// <summary>
        /// Same as RefreshSizeCol, but only for the row holding the current cell.
        /// </summary>
        private void RefreshCurrentSizeCol()
        {
            var cellInfo = dataGrid.CurrentCell;
            PropertyTableRow row = cellInfo.Item as PropertyTableRow;
            if (row == null)
            {
                return;
            }
            row.Size = IsSpec ? row.PartRef[HelperUtils.Size].ToString() : CurrentPartFamilyWrapper.GetCatalogPartSizeDisplayStr(row.Part);
            row.OnPropertyChange("Size");
        }
        #endregion

        #region param change

        /// <summary>
        /// Standard handler shape: find the row and property from the cell, open or join the undo
        /// scope, copy the new value to the whole family, then close the scope if this handler
        /// opened it. Events from unloaded controls are ignored, since templates raise them while
        /// cells are being built.
        /// </summary>
        private void CheckBox_Family_Prop_Changed(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as System.Windows.Controls.CheckBox;

            if (checkBox == null || !this.IsLoaded || !checkBox.IsLoaded)
            {
                return;
            }
            var (row, ppp, cellInfo) = GetPropertyRowAndPPP(checkBox);
            if (row == null || ppp == null)
            {
                return;
            }
            // The row already holds the new value through the two-way binding, so the undo entry
            // takes the old value from m_DataSnapshot, not from the row.
            Guid flag = RecordForPropertyChanged(row, ppp);
            HandlePPPValueChange(checkBox, checkBox.IsChecked, ppp);
            ClearUndoFlag(flag);
        }
             
        /// <summary>
        /// Per-size checkbox: the binding has already stored the value, so only the undo entry is
        /// recorded.
        /// </summary>
        private void CheckBox_Size_Prop_Changed(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as System.Windows.Controls.CheckBox;

            if (checkBox == null || !this.IsLoaded || !checkBox.IsLoaded)
            {
                return;
            }
            var (row, ppp, cellInfo) = GetPropertyRowAndPPP(checkBox);
            if (row == null || ppp == null)
            {
                return;
            }
            Guid flag = RecordForPropertyChanged(row, ppp);
            ClearUndoFlag(flag);
        }

        /// <summary>
        /// Runs on every keystroke in a family text column. HandlePPPValueChange discards values
        /// that fail the weight-unit or double checks, so only valid text reaches the other rows.
        /// </summary>
        private void Text_Family_Prop_Changed(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            System.Windows.Controls.TextBox textBox = sender as System.Windows.Controls.TextBox;

            if (textBox == null || !this.IsLoaded || !textBox.IsLoaded)
            {
                return;
            }
            var (row, ppp, cellInfo) = GetPropertyRowAndPPP(textBox);
            if (row == null || ppp == null)
            {
                return;
            }
            Guid flag = RecordForPropertyChanged(row, ppp);
            HandlePPPValueChange(textBox, textBox.Text, ppp);
            ClearUndoFlag(flag);
        }
        //To make sure ND change to only one value, when shoter focus or enter
        private void Text_ND_Prop_Changed(object sender, RoutedEventArgs e)
        {
            // Recomputes the current row's Size once focus leaves the ND box, after the LostFocus
            // binding has stored the value.
            System.Windows.Controls.TextBox textBox = sender as System.Windows.Controls.TextBox;

            if (textBox == null || !this.IsLoaded || !textBox.IsLoaded)
            {
                return;
            }
            var (row, ppp, cellInfo) = GetPropertyRowAndPPP(textBox);
            if (row == null || ppp == null)
            {
                return;
            }
            Guid flag = RecordForPropertyChanged(row, ppp);
            RefreshCurrentSizeCol();
            ClearUndoFlag(flag);
        }

        /// <summary>
        /// Per-size text change: the binding stores the value, and this handler only records undo.
        /// </summary>
        private void Text_Size_Prop_Changed(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            System.Windows.Controls.TextBox textBox = sender as System.Windows.Controls.TextBox;

            if (textBox == null || !this.IsLoaded || !textBox.IsLoaded)
            {
                return;
            }
            var(row,ppp, cellInfo) = GetPropertyRowAndPPP(textBox);            
            if(row==null || ppp== null) 
            {
                return; 
            }
            Guid flag = RecordForPropertyChanged(row, ppp);
            ClearUndoFlag(flag);
        }

        /// <summary>
        /// After the family write, if this handler opened the undo scope and the property belongs
        /// to a port, the same text is put into the matching combo of every realized row. The scope
        /// check keeps the change events raised by those assignments from cascading again.
        /// </summary>
        private void Editable_Combobox_Family_Prop_Changed(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox comboBox = sender as System.Windows.Controls.ComboBox;

            if (comboBox == null || !this.IsLoaded || !comboBox.IsLoaded)
            {
                return;
            }
            var (row, ppp, cellInfo) = GetPropertyRowAndPPP(comboBox);
            if (row == null || ppp == null)
            {
                return;
            }
            Guid flag = RecordForPropertyChanged(row, ppp);
            HandlePPPValueChange(comboBox, comboBox.Text, ppp);
            // flag equals m_UndoScopeFlag only in the handler that started this action; nested
            // handlers hold other Guids.
            if (flag == m_UndoScopeFlag && !(ppp is ChildPartPortProperty) && !string.IsNullOrEmpty(ppp.PortName))
            {
                TriggerPortPropertyComboBoxUpdates(cellInfo.Column, ppp, comboBox.Text);
            }
            ClearUndoFlag(flag);

        }

        /// <summary>
        /// Like the family combo handler, but it writes the stored form of the selected unit and
        /// then refreshes every Size string, since sizes are displayed in that unit.
        /// </summary>
        private void NominalUnit_Combobox_Changed(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as System.Windows.Controls.ComboBox;

            if (comboBox == null || !this.IsLoaded || !comboBox.IsLoaded)
            {
                return;
            }
            var (row, ppp, cellInfo) = GetPropertyRowAndPPP(comboBox);
            if (row == null || ppp == null)
            {
                return;
            }
            Guid flag = RecordForPropertyChanged(row, ppp);
            // The combo lists display names. Helper.SwitchNominalUnitFromDisplayName turns the
            // selection into the value written to the rows, and TriggerPortPropertyComboBoxUpdates
            // maps it back for display.
            string newVal = Helper.SwitchNominalUnitFromDisplayName(comboBox.SelectedItem);
            HandlePPPValueChange(comboBox, newVal, ppp);
            RefreshSizeCol();
            if (flag == m_UndoScopeFlag && !(ppp is ChildPartPortProperty) && !string.IsNullOrEmpty(ppp.PortName))
            {
                TriggerPortPropertyComboBoxUpdates(cellInfo.Column, ppp, newVal);
            }
            ClearUndoFlag(flag);
        }

        /// <summary>
        /// Fixed family combo: SelectedItem is written to all rows, while the realized combos of
        /// the column receive the combo's Text.
        /// </summary>
        private void Combobox_Family_Prop_Changed(object sender, RoutedEventArgs e)
        {
            ComboBox comboBox = sender as System.Windows.Controls.ComboBox;

            if (comboBox == null || !this.IsLoaded || !comboBox.IsLoaded)
            {
                return;
            }
            var (row, ppp, cellInfo) = GetPropertyRowAndPPP(comboBox);
            if (row == null || ppp == null)
            {
                return;
            }
            Guid flag = RecordForPropertyChanged(row, ppp);
            HandlePPPValueChange(comboBox, comboBox.SelectedItem, ppp);
            if (flag == m_UndoScopeFlag && !(ppp is ChildPartPortProperty) && !string.IsNullOrEmpty(ppp.PortName))
            {
                TriggerPortPropertyComboBoxUpdates(cellInfo.Column, ppp, comboBox.Text);
            }
            ClearUndoFlag(flag);

        }

        /// <summary>
        /// Per-size combo: the binding stores the selection, and this handler only records undo.
        /// </summary>
        private void Combobox_Size_Prop_Changed(object sender, RoutedEventArgs e)
        {
            ComboBox comboBox = sender as System.Windows.Controls.ComboBox;

            if (comboBox == null || !this.IsLoaded || !comboBox.IsLoaded)
            {
                return;
            }
            var (row, ppp, cellInfo) = GetPropertyRowAndPPP(comboBox);
            if (row == null || ppp == null)
            {
                return;
            }
            Guid flag = RecordForPropertyChanged(row, ppp);            
            ClearUndoFlag(flag);
        }

        /// <summary>
        /// Every call returns a new Guid. Only a call made while no scope is open stores its Guid
        /// as the scope and records the undo entry. Callers compare the returned Guid with
        /// m_UndoScopeFlag to learn whether they own the scope. Example: an edit opens scope g1 and
        /// records; handlers raised by writes to other rows get g2, g3 and record nothing;
        /// ClearUndoFlag(g1) closes the scope.
        /// </summary>
        private Guid RecordForPropertyChanged(List<PropertyModification> propModifyList)
        {

            Guid flag = Guid.NewGuid();
            // The scope opens even when RecordUndoState declines to push, for example during
            // PerformUndo, so nested handlers still stay silent.
            if (!m_IsInUndoScope)//first property, record whole table
            {
                m_UndoScopeFlag = flag;
                RecordUndoState(propModifyList);
            }
            return flag;
        }

        /// <summary>
        /// Wraps one cell as a one-entry modification list. The value read from the row here is
        /// replaced by RecordUndoState from m_DataSnapshot when that row is in the snapshot.
        /// </summary>
        private Guid RecordForPropertyChanged(PropertyTableRow row, PartPortProperty ppp)
        {
            List<PropertyModification> propModifyList = new List<PropertyModification>();
            PropertyModification propModify = new PropertyModification()
            {
                RowGuid = row.Guid,
                PPP = ppp,
                Value = row.GetPropValueFromPPP(ppp)
            };
            propModifyList.Add(propModify);
            return RecordForPropertyChanged(propModifyList);
        }

        /// <summary>
        /// Only the owner of the scope closes it. The snapshot is taken first, so the next action
        /// finds these values as its before-state.
        /// </summary>
        private void ClearUndoFlag(Guid flag)
        {
            if (flag == m_UndoScopeFlag)
            {
                DataSnapshot();//record snapshot after successful modified
                m_UndoScopeFlag = Guid.Empty;
            }
        }
        /// <summary>
        /// Only WeightUnit and LinearWeightUnit are checked: a non-empty value must appear in the
        /// matching HelperUtils list. Empty values and all other property names pass.
        /// </summary>
        private static bool DoesPPPAndValueMatch(string ppp_name, object ppp_val)
        {
            if (string.Compare(ppp_name, HelperUtils.WeightUnit, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!HelperUtils.WeightUnits.Contains(ppp_val.ToString()) && !string.IsNullOrEmpty(ppp_val.ToString()))
                {
                    return false;
                }
            }
            else if (string.Compare(ppp_name, HelperUtils.LinearWeightUnit, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!HelperUtils.LinearWeightUnits.Contains(ppp_val.ToString()) && !string.IsNullOrEmpty(ppp_val.ToString()))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Accepts text that parses in the display culture and neither contains the other separator
        /// nor ends with the decimal separator. With "," as separator: "1,5" passes, "1.5" fails,
        /// and "1," fails. The string cast and Contains throw for non-string or null values, and
        /// the catch turns those into false.
        /// </summary>
        private bool IsValidDouble(object value)
        {

            try
            {
                string decimalSeparator = GlobalizationService.NumberDisplayCultrulInfo.NumberFormat.NumberDecimalSeparator;
                // '.' and ',' are treated as the only decimal separators: whichever one the
                // culture does not use is rejected.
                string invalidSeparator = (decimalSeparator == ".") ? "," : ".";

                // 检查是否包含非法的分隔符
                if (((string)value).Contains(invalidSeparator))
                {
                    return false;
                }
                // The parsed number is discarded; the call serves only to throw on unparsable
                // text.
                GlobalizationService.Parse((string)value, GlobalizationService.NumberDisplayCultrulInfo.NumberFormat);//0> ->0
                // Trailing-separator text such as "3." is rejected, so the family copy is skipped
                // while the user is still typing.
                if (value.ToString().EndsWith(decimalSeparator, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Maps an editor to its cell by walking up the visual tree to the DataGridCell. The row is
        /// the cell's item, and the property comes from the column header's Tag. Any step that
        /// finds nothing yields nulls and a default cell info, and the callers then return early.
        /// </summary>
        private (PropertyTableRow, PartPortProperty, DataGridCellInfo) GetPropertyRowAndPPP(FrameworkElement element)
        {
            DataGridCell target = UIUtils.FindVisualParent<DataGridCell>(element);
            if (target == null)
            {
                return (null, null, default);
            }
            DataGridCellInfo cellInfo = new DataGridCellInfo(target);
            PropertyTableRow row = cellInfo.Item as PropertyTableRow;
            if (row == null)
            {
                return (null, null, default);
            }
            // The header Tag set in SetDataGridColumnHeader is the only link from a grid column
            // back to its PartPortProperty.
            PartPortProperty ppp = DataGridHelper.getColumnHeaderTagPPP(target.Column) as PartPortProperty;
            if (ppp == null)
            {
                return (null, null, default);
            }
            return (row, ppp, cellInfo);
        }
       
        /// <summary>
        /// For family properties, validates the value and copies it to every row. A WeightUnit
        /// change also sets LinearWeightUnit to the related value across the family, and the
        /// reverse holds too. The wrapper is marked modified unless validation rejected the value.
        /// </summary>
        private void HandlePPPValueChange(FrameworkElement element, object new_val, PartPortProperty ppp)
        {
            if (ppp == null)
            {
                return;
            }
            if (ppp.IsFamilyProperty)
            {
                if (!DoesPPPAndValueMatch(ppp.Name, new_val))//filter the wrong value
                {
                    return;
                }
                if (ppp.Type == typeof(double) && !IsValidDouble(new_val))
                {
                    return;
                }
                UpdatePropertyValueForWholeFamily(ppp, new_val);
                // The linked unit is updated only if its column currently exists in the grid,
                // since GetColumnTagProp searches the created columns.
                if (string.Compare(ppp.Name, HelperUtils.WeightUnit, StringComparison.OrdinalIgnoreCase) == 0)//add for LinearWeightUnit
                {
                    object newRelatedVal = Helper.GetRelatedWeightUnitPropValue(new_val);
                    PartPortProperty linearWidthProp = GetColumnTagProp(HelperUtils.LinearWeightUnit);
                    if (linearWidthProp != null)
                    {
                        UpdatePropertyValueForWholeFamily(linearWidthProp, newRelatedVal);
                    }
                }
                else if (string.Compare(ppp.Name, HelperUtils.LinearWeightUnit, StringComparison.OrdinalIgnoreCase) == 0)//add for WeightUnit
                {
                    object newRelatedVal = Helper.GetRelatedWeightUnitPropValue(new_val);
                    PartPortProperty linearWidthProp = GetColumnTagProp(HelperUtils.WeightUnit);
                    if (linearWidthProp != null)
                    {
                        UpdatePropertyValueForWholeFamily(linearWidthProp, newRelatedVal);
                    }
                }
            }
            // Reached for per-size properties as well, so any handled change marks the family as
            // modified.
            CurrentPartFamilyWrapper.IsModified = true;
        }

        /// <summary>
        /// Finds a property by name among the columns already created. It returns the first match,
        /// or null when that column has not been created or is filtered out.
        /// </summary>
        private PartPortProperty GetColumnTagProp(string propName)
        {
            foreach (DataGridColumn col in this.dataGrid.Columns)
            {
                PartPortProperty prop = (col.Header as DataGridColumnHeader).Tag as PartPortProperty;

                if (prop != null && prop.Name == propName)
                {
                    return prop;
                }
            }
            return null;
        }
        /// <summary>
        /// Writes one value into every row of m_PropertyDataContext, including rows hidden by the
        /// family view's one-row collection. The storage differs for child properties, part
        /// properties and port properties. The grid must have a current row, or nothing is written.
        /// </summary>
        private void UpdatePropertyValueForWholeFamily(PartPortProperty ppp, object newVal)
        {            
            // The current cell serves only as a guard here; the writes below go to all rows.
            var cellInfo = dataGrid.CurrentCell;
            PropertyTableRow propertyTableRow = cellInfo.Item as PropertyTableRow;
            if (propertyTableRow == null)
            {
                return; // logic must intensively depend on PropertyTableRow , All are putting into PropertyTableRow.
            }
            // Child properties live in each row's PartChildProperties, not in the Part, and are
            // notified under that name.
            if (ppp is ChildPartPortProperty)
            {
                foreach (PropertyTableRow row in m_PropertyDataContext)
                {
                    row.PartChildProperties[ppp.Name].PropertyValue = newVal;
                    row.OnPropertyChange("PartChildProperties");
                }
            }
            else if (string.IsNullOrEmpty(ppp.PortName))
            {
                foreach (PropertyTableRow row in m_PropertyDataContext)
                {
                    if (row != null && row.Part != null && newVal != row.Part[ppp.Name])
                    {                                      
                        row.Part[ppp.Name] = newVal;
                        row.OnPropertyChange("Part");
                    }
                }
            }
            else
            {
                // For a port property the value goes to the same-named port of every row's
                // editable Part.
                foreach (PropertyTableRow row in m_PropertyDataContext)
                {
                    if (row != null && row.Part != null)
                    {
                        row.Part.Ports[ppp.PortName][ppp.Name] = newVal;
                        row.OnPropertyChange("Part");
                    }
                }
            }
        }

        /// <summary>
        /// Puts newVal into the first ComboBox of each realized cell in the column. When no column
        /// is passed, the first created column whose property name matches is used. NominalUnit
        /// values are shown as display names. Cells that TryToFindGridCell cannot find are skipped.
        /// </summary>
        private void TriggerPortPropertyComboBoxUpdates(DataGridColumn column, PartPortProperty ppp, object newVal)
        {
            //dyn edit combobox val should not move
            DataGridColumn useColumn = column;
            // PerformUndo passes null because it has no cell; the column is then found by property
            // name.
            if (useColumn == null)
            {
                foreach (DataGridColumn c in this.dataGrid.Columns)
                {
                    PartPortProperty _ppp = DataGridHelper.getColumnHeaderTagPPP(c) as PartPortProperty;
                    if (_ppp != null && _ppp.Name == ppp.Name)
                    {
                        useColumn = c;
                        break;
                    }
                }
            }
            if (useColumn == null)
            {
                return;
            }
            // Iterates the grid's items, which in the family view are just the first row.
            for (int i = 0; i < dataGrid.Items.Count; i++)
            {
                object currentItem = dataGrid.Items[i];
                if (currentItem == null)
                {
                    continue;
                }
                DataGridCellInfo cellInfo = new DataGridCellInfo(currentItem, useColumn);
                DataGridCell currentCell = DataGridHelper.TryToFindGridCell(dataGrid, cellInfo);
                if (currentCell != null)
                {
                    ComboBox box = currentCell.FindVisualChilds<ComboBox>().FirstOrDefault();//NominalUnit
                    if (box != null)
                    {
                        // NominalUnit combos list display names, so the stored value is translated
                        // before it is set as Text.
                        if (string.Compare(ppp.Name, HelperUtils.NominalUnit, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            box.Text = Helper.SwitchNominalUnitToDisplayName(newVal?.ToString() ?? string.Empty);
                        }
                        else
                        {
                            box.Text = newVal?.ToString() ?? string.Empty;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// True for the properties edited through combo boxes; PerformUndo uses it to decide
        /// whether realized combos need their text reset.
        /// </summary>
        private bool IsComboxPortProperty(PartPortProperty ppp)
        {
            return Helper.EditableComboboxProps.Contains(ppp.Name) || Helper.FixedNormalComboboxProps.Contains(ppp.Name) || string.Compare(ppp.Name, HelperUtils.NominalUnit, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Rebuilds the rows. With refreshSrc the part list is reloaded from the wrapper and the
        /// repository's GUID filter is reset. Columns are rebuilt only when properties were added
        /// or removed. Each rebuild gives rows new Guids, so earlier undo entries no longer match
        /// any row and PerformUndo skips them.
        /// </summary>
        public void RefreshTableData(bool refreshSrc, List<string> newprops = null, List<string> removeprops = null)
        {
            // The old list is cleared in place before the field points at the new list from the
            // wrapper.
            if (refreshSrc)
            {
                m_SelectedObjects?.Clear();
                m_SelectedObjects = PartHelper.getParts(CurrentPartFamilyWrapper.Parts);
                m_PartsRepository.ResetGUIDFilter();
            }
            if ((newprops != null && newprops.Count > 0) || (removeprops != null && removeprops.Count > 0))
            {
                RefreshCols();
            }
            if (m_SelectedObjects != null)
            {
                // Rows are built even for an empty part list, which leaves an empty grid.
                List<PropertyTableRow> rows = PopulateWithRows(m_SelectedObjects, CurrentPartFamilyWrapper);
                m_PropertyDataContext = new ObservableCollection<PropertyTableRow>(rows);
                dataGrid.DataContext = m_PropertyDataContext;
                // After a reload the last name-based sort is re-applied.
                if (refreshSrc)
                {
                    Sort(m_Sorter.SortBy, m_Sorter.SortDirection);
                }
            }
            // The snapshot must match the new rows before the next edit records its before-values.
            DataSnapshot();
        }

        /// <summary>
        /// Builds one row per part. The row's Part is an editable copy made by the part's
        /// repository, while PartRef keeps the original that Save writes back into. Parts without a
        /// repository, or whose copy cannot be made, produce no row.
        /// </summary>
        private List<PropertyTableRow> PopulateWithRows(ArrayList SelectedObjects, PartFamilyWrapper pfw)
        {
            List<PropertyTableRow> rows = new List<PropertyTableRow>();
            //populate rows
            for (int i = 0; i < SelectedObjects.Count; i++)
            {
                Part Part_First_DR = SelectedObjects[i] as Part;
                if (Part_First_DR != null)
                {

                    // Edits go to this copy, so the repository part changes only when Save runs.
                    Part part_temp = (Part_First_DR.Repository == null) ? null : Part_First_DR.Repository.NewPart(Part_First_DR, Part_First_DR.PartFamilyID, false);
                    if (part_temp == null)
                    {
                        continue;
                    }
                    // The spec case shows the stored Size; the catalog case asks the wrapper to
                    // format the size from the part GUID.
                    string Sizestr = IsSpec ? Part_First_DR[HelperUtils.Size].ToString() : pfw.GetCatalogPartSizeDisplayStr(Part_First_DR.PartGuid, false);
                    // A bool column whose source value is DBNull gets false in the copy, so its
                    // checkbox is bound to a real value.
                    foreach (PartPortProperty ppp in m_columns.Values)//bool type need default value is false, avoid null in checkbox UI
                    {
                        if (ppp.Type.Equals(typeof(bool)) && Part_First_DR[ppp.Name] == System.DBNull.Value)
                        {
                            part_temp[ppp.Name] = false;
                        }
                    }
                    // The Guid is new for each row and keys undo entries and snapshot lookups.
                    // RefPartGuid is what manager events match against.
                    PropertyTableRow propertyTableRow = new PropertyTableRow()
                    {
                        Guid = Guid.NewGuid().ToString(),
                        Part = part_temp,
                        PartRef = Part_First_DR,
                        RefPartGuid = Part_First_DR.PartGuid,
                        Size = Sizestr,
                        PartChildProperties = getPartChildProperties(Part_First_DR),
                        DefaultOperators = getDefaultOperators(Part_First_DR),
                        DefaultOperator = PartHelper.GetSpecValveDefaultOperator(m_PartsRepository, Part_First_DR.PartGuid)
                    };                    
                    rows.Add(propertyTableRow);
                }
            }
            return rows;
        }
        /// <summary>
        /// Operators available for the part, plus the edit-assignment entry added once at the end.
        /// Choosing that entry opens the mapping dialog in Valve_DefaultOperator_Changed.
        /// </summary>
        private List<string> getDefaultOperators(Part part)
        {
            List<string> Result = PartHelper.GetSpecAvailableValveOperators(m_PartsRepository, part);
            if (!Result.Contains(Properties.Resources.IDS_EP_EDIT_ASSIGNMENT))
            {
                Result.Add(Properties.Resources.IDS_EP_EDIT_ASSIGNMENT);
            }
            return Result;
        }
        /// <summary>
        /// Splits the part's ISO symbol definition into child properties that hold this row's
        /// values. They are flagged as family properties, matching the columns built in
        /// AddAllPartProperties.
        /// </summary>
        private OrderedKeyValueCollection<string, PartPortProperty> getPartChildProperties(Part part)
        {
            if (part == null)
            {
                return null;
            }
            PartPortProperty pppContent = new PartPortProperty(part.GetPropertyDesc(HelperUtils.ContentIsoSymbolDefinition));
            if (pppContent == null)
            {
                return null;
            }
            pppContent.PropertyValue = part[HelperUtils.ContentIsoSymbolDefinition];
            ArrayList assemblyParts = PartHelper.GenerateChildProps(pppContent);
            OrderedKeyValueCollection<string, PartPortProperty> assemblyProps = new OrderedKeyValueCollection<string, PartPortProperty>();
            foreach (PartPortProperty ppp in assemblyParts)
            {
                ppp.IsFamilyProperty = true;
                assemblyProps.Add(ppp.Name, ppp);
            }
            return assemblyProps;
        }

        /// <summary>
        /// The spec file's repository takes precedence, then the catalog's, and otherwise the field
        /// is null.
        /// </summary>
        public void GetPartsRepository()
        {
            if (m_SpecFileObject != null)
            {
                m_PartsRepository = m_SpecFileObject.PartsRepository;
            }
            else if (m_CataFileObject != null)
            {
                m_PartsRepository = m_CataFileObject.PartsRepository;
            }
            else
            {
                m_PartsRepository = null;
            }
        }
        #endregion

        #region operation records
        /// <summary>
        /// Rebuilds m_DataSnapshot from the current rows; RecordUndoState reads before-values from
        /// it by row Guid.
        /// </summary>
        private void DataSnapshot()
        {
            m_DataSnapshot = new UndoRecord(m_PropertyDataContext);
        }

        /// <summary>
        /// Pushes a modification list onto the undo stack. Nothing is pushed during an undo, for an
        /// empty list, or while no snapshot exists. With fillValue, each entry's Value is replaced
        /// by the snapshot's value for its row, because the live row already holds the new value.
        /// Errors are logged and swallowed, so an edit is never blocked by undo recording.
        /// </summary>
        private void RecordUndoState(List<PropertyModification> propModifyList, bool fillValue = true)
        {
            if (m_IsPerformUndo || m_PropertyDataContext == null || propModifyList == null || propModifyList.Count == 0)
            {
                return;
            }
            try
            {
                if (m_DataSnapshot != null)
                {
                    // Paste passes false because it reads the cells before changing them, so its
                    // values are already the before-state.
                    if (fillValue)
                    {
                        foreach (var row in m_DataSnapshot.DataSnapshot)
                        {
                            if (string.IsNullOrWhiteSpace(row.Guid))
                            {
                                continue;
                            }
                            var props = propModifyList.Where(p => p.RowGuid == row.Guid);
                            if (props.Any())
                            {
                                foreach (PropertyModification prop in props)
                                {
                                    prop.Value = row.GetPropValueFromPPP(prop.PPP);
                                }
                            }
                        }
                    }

                    // The list itself is pushed, so one action with many cells undoes as one step.
                    m_UndoHistory.Push(propModifyList);
                }
            }
            catch (Exception ex)
            {
                using (UnifiedLogger Uli = new UnifiedLogger())
                {
                    Uli.Error = ex;
                    Uli.WithValue("RecordUndoState Error", ex.Message);
                }
            }
        }

        /// <summary>
        /// Pops the last entry and writes each recorded value back to its row, skipping rows that
        /// no longer exist and values that already match as text. Family properties are then copied
        /// to every row again. Returns false when nothing can be undone or an error is logged.
        /// </summary>
        private bool PerformUndo()
        {
            if (!CanUndo())
            {
                return false;
            }

            try
            {                
                // Set before any write, so the change handlers fired by these writes push no new
                // undo entries.
                m_IsPerformUndo = true;
                var snapshot = m_UndoHistory.Pop();
                // Grouping by row Guid finds each row once, however many of its cells the entry
                // covers.
                var snapshotGroups = snapshot.GroupBy(p => p.RowGuid);
                foreach (var group in snapshotGroups)
                {
                    var row = m_PropertyDataContext.FirstOrDefault(p => p.Guid == group.Key);
                    if (row == null)
                    {
                        continue;
                    }
                    foreach (PropertyModification modification in group.ToArray())
                    {                        
                        PartPortProperty ppp = modification.PPP;
                        // Values are compared as text, so a cell that already shows the recorded
                        // value is not written again.
                        if (row.GetPropValueFromPPP(ppp).SafeToString() == modification.Value.SafeToString())
                        {
                            continue;
                        }
                        if (ppp is ChildPartPortProperty)
                        {                            
                            row.PartChildProperties[ppp.Name].PropertyValue = modification.Value; 
                            row.OnPropertyChange("PartChildProperties");
                        }
                        else if (string.IsNullOrEmpty(ppp.PortName))
                        {
                            row.Part[ppp.Name] = modification.Value;
                            row.OnPropertyChange("Part");
                        }
                        else
                        {
                            row.Part.Ports[ppp.PortName][ppp.Name] = modification.Value;
                            row.OnPropertyChange("Part");
                            // Combo boxes of port properties are reset explicitly. The inline note
                            // above FocusCurrentCell says their selection does not follow the undo
                            // on its own.
                            if (IsComboxPortProperty(ppp))
                            {
                                TriggerPortPropertyComboBoxUpdates(null, ppp, modification.Value);
                            }
                        }
                        // HandlePPPValueChange copies the restored value to the whole family; it
                        // needs the grid's current row, as UpdatePropertyValueForWholeFamily
                        // returns without one.
                        if (ppp.IsFamilyProperty)// update whole family value
                        {
                            HandlePPPValueChange(null, modification.Value, ppp); 
                        }
                    }

                }
                CurrentPartFamilyWrapper.IsModified = true;
                return true;
            }
            catch (Exception ex)
            {
                using (UnifiedLogger Uli = new UnifiedLogger())
                {
                    Uli.Error = ex;
                    Uli.WithValue("PerformUndo Error", ex.Message);
                }
                return false;
            }
            finally
            {
                // The flag is cleared and a fresh snapshot taken even after a failure, so the next
                // edit records against the restored state.
                m_IsPerformUndo = false;
                dataGrid.Focus();
                DataSnapshot();
            }
        }
        /// <summary>
        /// True while at least one entry is on the undo stack.
        /// </summary>
        public bool CanUndo()
        {
            return (m_UndoHistory.Count > 0);
        }

       
        #endregion

        #region save

        /// <summary>
        /// Flags whichever file object is open as modified; the spec file wins if both are set.
        /// </summary>
        private void SetModified(bool bModified)
        {
            if (m_SpecFileObject != null)
            {
                m_SpecFileObject.SpecModified = bModified;
            }
            else if (m_CataFileObject != null)
            {
                m_CataFileObject.CatalogModified = bModified;
            }
        }

        /// <summary>
        /// Copies part properties, then port properties into ports with the same name. Catalog
        /// family id, category and the actuator fields are skipped: the actuator fields are only
        /// shown in the grid. Failing properties are skipped one by one so one bad value does not
        /// stop the rest. Properties listed in newprops are not copied.
        /// </summary>
        private void AssignPartProps(Part srcPart, Part targetPart, List<string> newprops)
        {
            if (srcPart == null || targetPart == null)
                return;
            //General special props
            if (srcPart.PropertyNames != null && srcPart.PropertyNames.Count > 0)
            {
                foreach (string propname in srcPart.PropertyNames)
                {
                    try
                    {
                        if (propname == HelperUtils.CatalogPartFamilyId || propname == HelperUtils.PartCategory)
                        {
                            continue;
                        }
                        if (propname == HelperUtils.ActuatorFamilyId || propname == HelperUtils.ActuatorFamilyName
                            || propname == HelperUtils.ActuatorPartSizeId || propname == HelperUtils.ActuatorType)
                        {
                            //just to provide info for datagrid , not necessary to save them
                            continue;
                        }
                        // An empty ComponentDesignation is stored as DBNull. The copy below still
                        // applies whenever newprops does not contain the name.
                        if (propname == HelperUtils.ComponentDesignation && srcPart[propname].Equals(string.Empty))
                        {
                            targetPart[propname] = DBNull.Value;
                        }
                        if (newprops == null || !newprops.Contains(propname))//those properties are generated new not in original Part_First, value has been null, copy will cause error
                        {
                            targetPart[propname] = srcPart[propname];
                        }
                    }
                    catch
                    {

                    }
                }
            }

            // Port property        
            if (srcPart.Ports != null && srcPart.Ports.Count > 0)
            {
                foreach (Port port in srcPart.Ports)
                {
                    Port targetPort = null;
                    try
                    {
                        // Any failure looking up a port of the same name leaves targetPort null,
                        // and that port is skipped.
                        targetPort = targetPart.Ports[port.Name];
                    }
                    catch
                    {
                    }
                    if (targetPort != null)
                    {
                        StringCollection propnames = port.PropertyNames;
                        if (propnames != null && propnames.Count > 0)
                        {
                            foreach (string propname in propnames)
                            {
                                try
                                {
                                    targetPort[propname] = port[propname];
                                }
                                catch
                                {

                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies every row's edited Part into its PartRef, then updates the non-general properties
        /// and the ISO symbol definition for that part. With bApply the rows are rebuilt
        /// afterwards, with columns regenerated for added or removed properties.
        /// </summary>
        public void Save(bool bApply = false, List<string> newaddprops = null, List<string> removeprops = null)
        {
            // Commits an edit still open in a cell, so its value is in the row before copying.
            dataGrid.CommitEdit();
            // The writes below run with the repository's AutoAccept off. The original value is put
            // back after the loop, where the code notes the commit to the database, and in the
            // catch.
            bool orgAutoAccept = m_PartsRepository.AutoAccept;
            m_PartsRepository.AutoAccept = false;
            var dataContext = m_PropertyDataContext;
            // The step is 100 divided by the row count in integer arithmetic: 3 rows give 33, and
            // more than 100 rows give 0. Zero rows count as one.
            int nStep = (dataContext.Count == 0 ? 1 : dataContext.Count);
            ProgressDialog pProgDlg = new ProgressDialog(100 / nStep);
            pProgDlg.SetMainOperationText(Properties.Resources.IDS_PROGRESS_SAVINGPARTPROPERTIES);
            pProgDlg.Show();
            using (UnifiedLogger Uli = new UnifiedLogger())
            {
                try
                {
                    Uli.WithValue("Saving Part List", m_PartsRepository.Name);
                    foreach (PropertyTableRow row in dataContext)
                    {
                        Part srcPart = row.Part as Part;
                        if (srcPart != null)
                        {
                            Part targetPart = row.PartRef as Part;
                            if (targetPart == null)
                            {
                                return;
                            }

                            // Names in newaddprops are not copied; see AssignPartProps.
                            AssignPartProps(srcPart, targetPart, newaddprops);
                            PartNonGeneralPropertiesKeyValueCollection ngpProps = null;
                            // A part whose non-general property collection cannot be built is
                            // copied, but skips the update below.
                            try
                            {
                                ngpProps = new PartNonGeneralPropertiesKeyValueCollection(targetPart);
                            }
                            catch
                            {
                            }
                            if (ngpProps != null)
                            {
                                #region ChildPartProps
                                // The parent ISO symbol property is reached through the first
                                // child property. Its current value is written to the repository
                                // part.
                                if (row.PartChildProperties != null)
                                {
                                    ChildPartPortProperty childProp = row.PartChildProperties[0] as ChildPartPortProperty;
                                    if (childProp != null && childProp.Parent != null)
                                    {
                                        string parentPropName = childProp.Parent.Name;//ContentIsoSymbolDefinition
                                        object parentPropValue = childProp.Parent.PropertyValue;
                                        try
                                        {
                                            targetPart[parentPropName] = parentPropValue;
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                #endregion
                                // Runs after the part and the ISO symbol value are copied, so the
                                // update sees the final values.
                                ngpProps.Update();

                            }

                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Uli.Error = ex;
                    pProgDlg.ProgressStepComplete();
                    m_PartsRepository.AutoAccept = orgAutoAccept;
                    return;
                }
            }
            //commit to DB
            m_PartsRepository.AutoAccept = orgAutoAccept;



            // Marks the spec or catalog file as modified after a save that completes.
            SetModified(true);
            pProgDlg.ProgressStepComplete();
            // Apply reloads parts from the wrapper and rebuilds the rows, so the grid shows what
            // was stored.
            if (bApply)
            {
                RefreshTableData(true, newaddprops, removeprops);
            }

        }

        #endregion

        #region DataGrid operations

        /// <summary>
        /// When the current cell is in column 0, the Size column outside the family view, the
        /// selection in that column becomes whole-row selection. Ctrl+A is left to the grid's
        /// select-all.
        /// </summary>
        private void dataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {


            if ((IsCtrlKeyDown && Keyboard.IsKeyDown(Key.A)))
            {
                return;
            }
            var cellInfo = dataGrid.CurrentCell;
            if (cellInfo.Column == null)
            {
                return;
            }
            // In the family view Size is filtered out, so column 0 is an ordinary property column
            // there and keeps cell selection.
            if (cellInfo.Column.DisplayIndex == 0 && PropertyTypeCombo.SelectedIndex != 1)
            {
                try
                {
                    // The handler is detached while the selection is rewritten, because changing
                    // SelectedCells would raise this event again; finally reattaches it.
                    dataGrid.SelectedCellsChanged -= dataGrid_SelectedCellsChanged;
                    var selectedRows = dataGrid.SelectedCells.Where(p => p.Column.DisplayIndex == 0).ToList();
                    dataGrid.SelectedCells.Clear();
                    foreach (var cell in selectedRows)
                    {
                        if (cell.Item is not PropertyTableRow row)
                        {
                            continue;
                        }
                        dataGrid.SelectedItems.Add(row);
                    }
                }
                finally
                {
                    dataGrid.SelectedCellsChanged += dataGrid_SelectedCellsChanged;
                }




            }



        }

        /// <summary>
        /// Keyboard routing for the grid: Enter moves focus into the cell's editor, Ctrl+Z undoes,
        /// Ctrl+C copies rows, a cell block or one cell, Ctrl+V pastes into selected cells, Delete
        /// clears them, and Escape refocuses the editor. Keys that fall through, Escape included,
        /// mark the family as modified.
        /// </summary>
        private void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)//must
            {
                bool ret = KeyEnterEvent();
                e.Handled = ret;
                return;
            }
            else if (IsCtrlKeyDown && e.Key == Key.Z)
            {
                // Ctrl+Z is marked handled even when there is nothing to undo, so a text box never
                // runs its own undo here.
                if (CanUndo())
                {
                    PerformUndo();
                }
                e.Handled = true;
                return;
            }
            else if (IsCtrlKeyDown && e.Key == Key.C)//copy
            {
                // Whole-row selection copies rows; more than one selected cell copies a block;
                // otherwise one cell's value is copied.
                if (dataGrid.SelectedItems != null && dataGrid.SelectedItems.Count > 0)
                {
                    CopySelectedRows();
                    e.Handled = true;
                }
                else if (dataGrid.SelectedCells != null && dataGrid.SelectedCells.Count > 1)
                {
                    CopySelectedCells();
                    e.Handled = true;
                }
                else
                {
                    // CopyCellValue returns false while a text box is being edited, leaving the
                    // key to the text box so it copies its own selection.
                    bool isCopyHandled = CopyCellValue();
                    if (isCopyHandled)
                    {
                        e.Handled = isCopyHandled;
                    }
                }
                return;
            }
            else if (IsCtrlKeyDown && e.Key == Key.V)//paste
            {
                // Pasting here needs clipboard text, no whole rows selected and at least one
                // selected cell.
                if (Clipboard.ContainsText() && dataGrid.SelectedItems.Count == 0 && dataGrid.SelectedCells.Count > 0)//one cell
                {
                    DataGridCell cell = DataGridHelper.TryToFindGridCell(dataGrid, dataGrid.CurrentCell);
                    // After pasting, focus goes back to the cell and KeyEnterEvent moves it into
                    // the editor.
                    PastOrDeleteValue(Clipboard.GetText());
                    cell?.Focus();
                    KeyEnterEvent();
                }
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Delete)//delete                
            {
                // Delete clears selected cells only when no whole rows are selected.
                if (dataGrid.SelectedItems.Count == 0 && dataGrid.SelectedCells.Count > 0)//cell
                {
                    DataGridCell cell = DataGridHelper.TryToFindGridCell(dataGrid, dataGrid.CurrentCell);
                    // With one selected cell whose DataGridCell does not itself hold focus, for
                    // example while its text box is being edited, the key is left unhandled so the
                    // text box deletes characters as usual.
                    if ((cell == null || !cell.IsFocused) && dataGrid.SelectedCells.Count == 1)
                    {
                        return;
                    }
                    PastOrDeleteValue(string.Empty, true);
                    cell?.Focus();
                    KeyEnterEvent();

                }
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape puts focus back on the current cell.
                var (cell_editor, ppp) = GetCurrentCellPartPortProperty();
                cell_editor?.Focus();
            }
            // Every key that reaches this line flags the family as modified, whether or not it
            // changed a value.
            CurrentPartFamilyWrapper.IsModified = true;
        }

        /// <summary>
        /// Moves keyboard focus into the current cell's editor and returns true when the Enter key
        /// should count as handled. It returns false when the editor already has focus or the text
        /// cell is read-only, so the grid's own Enter behaviour runs. Size, unknown columns and
        /// missing editors swallow the key.
        /// </summary>
        private bool KeyEnterEvent()
        {
            var (cell, ppp) = GetCurrentCellPartPortProperty();
            // A non-null ppp implies a non-null cell, since GetCurrentCellPartPortProperty returns
            // (null, null) when no cell is found.
            if (ppp == null || ppp.Name == HelperUtils.Size)
            {
                return true;
            }
            FrameworkElement editor = null;
            // Read-only checkboxes swallow Enter; editable ones receive focus.
            if (ppp.Type.Equals(typeof(bool)))//checkbox
            {
                if (ppp.IsReadOnly)
                {
                    return true;
                }
                editor = cell.FindVisualChilds<CheckBox>().FirstOrDefault();
                if (editor == null)
                {
                    return true;
                }
            }
            else if (string.Compare(ppp.Name, HelperUtils.NominalUnit, StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(ppp.Name, HelperUtils.DefaultOperator, StringComparison.OrdinalIgnoreCase) == 0
                || (Helper.FixedNormalComboboxProps.Contains(ppp.Name)))
            {

                editor = cell.FindVisualChilds<ComboBox>().FirstOrDefault();
                if (editor == null)
                {
                    return true;
                }
            }
            else
            {
                if (ppp.IsPartParameter && IsSpec)//part parameter properties in spec editor is read-only; only can display.
                {
                    return true;
                }
                // A read-only text cell returns false, so Enter moves to the next row as in a
                // plain grid.
                if (ppp.IsReadOnly)
                {
                    return false;
                }

                editor = cell.FindVisualChilds<TextBox>().FirstOrDefault();// ComboBox in DataGridComboboxColumn  contains TextBox           
                if (editor == null)
                {
                    return true;
                }
            }
            // If the editor is already focused, Enter is not handled, so the binding and the grid
            // can commit the edit.
            if (editor.IsFocused)//can not focus in textbox, enter will loss focus
            {
                return false;
            }
            editor.Focus();
            return true;
        }
        
        /// <summary>
        /// Copies the selected rows as tab-separated text. The columns are taken from m_columns
        /// through ShowColumn, not from the grid, so properties whose columns were not yet created
        /// are copied too. A header row of display names is added when every row is selected.
        /// </summary>
        private void CopySelectedRows()
        {
            List<List<string>> copiedRows = new List<List<string>>();
            // The header row appears only when the whole grid is selected, for example after
            // Ctrl+A.
            if (dataGrid.SelectedItems.Count == dataGrid.Items.Count)
            {
                List<string> headerName = new List<string>();
                foreach (PartPortProperty ppp in this.m_columns.Values)
                {
                    if (!ShowColumn(ppp))
                    {
                        continue;
                    }
                    headerName.Add(ppp.DisplayName);
                }
                copiedRows.Add(headerName);
            }
            foreach (PropertyTableRow row in dataGrid.SelectedItems)
            {
                List<string> copiedCells = new List<string>();
                foreach (PartPortProperty ppp in this.m_columns.Values)
                {
                    if (!ShowColumn(ppp))
                    {
                        continue;
                    }
                    copiedCells.Add(GetCellBindValue(row, ppp));
                }
                copiedRows.Add(copiedCells);
            }
            if (copiedRows.Count > 0)
            {
                System.Text.StringBuilder sbRows = new System.Text.StringBuilder();

                // A tab follows every cell, including the last, and AppendLine ends each row. One
                // row with values a and b becomes "a\tb\t" followed by a line break.
                foreach (List<string> copiedCells in copiedRows)
                {
                    foreach (var copiedCell in copiedCells)
                    {
                        sbRows.Append(copiedCell);
                        sbRows.Append('\t');
                    }
                    sbRows.AppendLine();
                }
                Clipboard.SetDataObject(sbRows.ToString());
            }
        }

        /// <summary>
        /// Decides whether a property is visible in the current view, with the same rules as the
        /// CreateColumns filter plus the hidden-column and part-level ND checks.
        /// </summary>
        private bool ShowColumn(PartPortProperty ppp)
        {
            if (ppp == null || ppp.IsHidden)
            {
                return false;
            }
            if (string.Compare(ppp.Name, HelperUtils.NominalDiameter, StringComparison.OrdinalIgnoreCase) == 0 && string.IsNullOrEmpty(ppp.PortName))//hide ND 
            {
                return false;
            }
            if (PropertyTypeCombo.SelectedIndex == 1)//part family
            {
                return (ppp.IsFamilyProperty || ppp.Name == HelperUtils.PortName);
            }
            else if (PropertyTypeCombo.SelectedIndex == 2)//part size
            {
                return !ppp.IsFamilyProperty || ppp.Name == HelperUtils.PortName;
            }
            else if (PropertyTypeCombo.SelectedIndex == 3)//user defined
            {
                return ppp.IsAdded || string.Compare(ppp.Name, HelperUtils.Size, StringComparison.OrdinalIgnoreCase) == 0;
            }
            return true;
        }
        /// <summary>
        /// Copies one cell's displayed value. It returns false, meaning not handled, while an
        /// enabled text box in the cell has focus, so that box copies its own selection. With
        /// several selected cells it returns true without copying anything.
        /// </summary>
        private bool CopyCellValue()
        {
            var (cell, ppp) = GetCurrentCellPartPortProperty();
            if (ppp == null)
            {
                return false;
            }
            TextBox txtBox = cell.FindVisualChilds<TextBox>().FirstOrDefault();
            // An enabled, focused text box is left to copy its own selected text.
            if (txtBox != null && txtBox.IsEnabled && txtBox.IsFocused)
            {
                return false;
            }
            if (dataGrid.SelectedCells.Count > 1)
            {
                return true;
            }
            PropertyTableRow row = dataGrid.CurrentCell.Item as PropertyTableRow;
            if (row == null)
            {
                return false;
            }
            Clipboard.SetText((GetCellBindValue(row, ppp)));
            return true;
        }
        /// <summary>
        /// Copies a selected block of cells as tab-separated rows. The check below requires every
        /// selected row to have the same set of columns; rows or columns between them may be
        /// unselected and are left out.
        /// </summary>
        private void CopySelectedCells()//must be vertical and horizonal continuous selected cells
        {
            if (dataGrid.SelectedCells == null || dataGrid.SelectedCells.Count == 0)
            {
                return;
            }
            // 1. Group cells by row data
            var rowGroups = dataGrid.SelectedCells
                .GroupBy(cell => cell.Item)
                .ToList();// Groups contain their own cells and the data item (row)

            // 2. Order rows by position in ItemsSource
            var orderedRows = rowGroups
                .OrderBy(group => dataGrid.Items.IndexOf(group.Key))
                .ToList();

            // 3. Collect all column indexes, row indexes
            var colIndexes = dataGrid.SelectedCells
                .Select(p => p.Column.DisplayIndex)
                .Distinct()
                .OrderBy(idx => idx)
                .ToList();

            var rowIndexes = rowGroups
                .Select(group => dataGrid.Items.IndexOf(group.Key))
                .Distinct()
                .OrderBy(idx => idx)
                .ToList();

            // 4. Validate that selection forms a continuous block
            //    (Number of columns * Number of rows == Number of selected cells)
            int expectedGridCount = colIndexes.Count * rowIndexes.Count;
            // Example: cells at (row 0, col 1), (row 0, col 2) and (row 1, col 1) give 2 distinct
            // rows × 2 distinct columns = 4, which differs from 3 selected cells, so a warning is
            // shown and nothing is copied.
            if (expectedGridCount != dataGrid.SelectedCells.Count)
            {
                MessageBox.Show(Properties.Resources.IDS_CAN_NOT_COPY_CELLS, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // 5. Copy from min col to max col, grouped by row
            var copiedRows = new Dictionary<int, List<string>>();

            // Rows and columns are visited in ascending index order, and indexes not in the
            // selection are skipped, so the copied text keeps the grid's visual order.
            for (int rowIndex = rowIndexes.First(); rowIndex <= rowIndexes.Last(); rowIndex++)
            {
                if (rowIndexes.Contains(rowIndex))
                {
                    List<string> copiedCells = new List<string>();
                    for (int colIndex = colIndexes.First(); colIndex <= colIndexes.Last(); colIndex++)
                    {
                        if (!colIndexes.Contains(colIndex))
                        {
                            continue;
                        }
                        var cellInfo = dataGrid.SelectedCells
                            .FirstOrDefault(
                                p => p.Column.DisplayIndex == colIndex &&
                                dataGrid.Items.IndexOf(p.Item) == rowIndex);
                        if (cellInfo.Column == null)
                        {
                            continue;
                        }
                        var row = cellInfo.Item as PropertyTableRow;
                        if (row == null)
                        {
                            continue;
                        }
                        var ppp = DataGridHelper.getColumnHeaderTagPPP(cellInfo.Column) as PartPortProperty;
                        if (ppp != null)
                        {
                            string cellValue = GetCellBindValue(row, ppp);
                            copiedCells.Add(cellValue ?? string.Empty);
                        }
                        else
                        {
                            copiedCells.Add(string.Empty);
                        }
                    }
                    copiedRows[rowIndex] = copiedCells;
                }

            }

            // 6. Place copied data into clipboard
            if (copiedRows.Count > 0)
            {
                var sbRows = new System.Text.StringBuilder();
                foreach (var kvp in copiedRows)
                {
                    sbRows.AppendLine(string.Join("\t", kvp.Value));
                }
                Clipboard.SetText(sbRows.ToString());
            }
        }

        /// <summary>
        /// Paste or delete for selected cells, run as one undoable action. Text containing a tab or
        /// a line break takes the multi-cell path, unless the call is a delete. Text ending in a
        /// line break, such as "abc\r\n", is pasted as a 1×1 block into the top-left selected cell
        /// only.
        /// </summary>
        private void PastOrDeleteValue(string text, bool isDelete = false)
        {
            if (dataGrid.SelectedCells == null || dataGrid.SelectedCells.Count == 0)
            {
                return;
            }
            bool isMultipleCells = (text.Contains('\t') || text.Contains('\n') || text.Contains('\r'));
            try
            {
                // The scope is opened here with a Guid no handler holds, so the change events
                // raised by writing cells record nothing. The sub-methods push the combined entry
                // themselves.
                m_UndoScopeFlag = Guid.NewGuid();
                if (isMultipleCells && !isDelete)
                {
                    PasteMultiCellData(text);
                }
                else
                {
                    PasteSingleValueToAllCells(text, isDelete);
                }
            }
            finally
            {
                // The snapshot is taken and the scope closed even if pasting throws.
                DataSnapshot();
                m_UndoScopeFlag = Guid.Empty;
            }
        }
        /// <summary>
        /// Pastes a tab- and line-separated block with its top-left corner at the smallest selected
        /// row index and column display index. Values that would fall past the last row or last
        /// column are dropped, and the Size column is never written. All before-values are recorded
        /// first, and then all cells are written.
        /// </summary>
        private void PasteMultiCellData(string text)
        {
            if (dataGrid.SelectedCells == null || dataGrid.SelectedCells.Count == 0 || string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            //Parse the clipboard into rows and columns
            //Excel-like multi-cell data: rows are separated by '\r' and columns by '\t'
            var rows = new List<List<string>>();
            // Splitting on both '\r' and '\n' with RemoveEmptyEntries drops blank lines.
            // "a\tb\r\n\r\nc" gives the rows [a, b] and [c]. Cell values are trimmed.
            foreach (var line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (string.IsNullOrEmpty(line))
                {
                    continue;
                }
                var cells = line.Split('\t').ToList();
                cells = cells.Select(cell => cell?.Trim() ?? string.Empty).ToList();
                rows.Add(cells);
            }
            if (rows.Count == 0)
            {
                return;
            }

            // 1: Gather current selection boundaries
            var selectedCellsGroupedByRow = dataGrid.SelectedCells.GroupBy(cell => cell.Item).ToList();
            // The anchor row is the lowest item index among the selected cells.
            var startRowInfo = selectedCellsGroupedByRow
                                .OrderBy(group => dataGrid.Items.IndexOf(group.Key))//Origin Location 
                                .ToList()
                                .Min(g => dataGrid.Items.IndexOf(g.Key));
            int startCellInfo = dataGrid.SelectedCells.Min(c => c.Column.DisplayIndex);
            int pasteRowCount = rows.Count;
            int pasteColMaxCount = rows.Max(row => row.Count);


            // Columns are created lazily, so extra ones are created for a block that reaches past
            // the last created column. Example: anchor column 3, block width 5 and 6 existing
            // columns need 2 more. Each CreateColumns call may skip filtered entries before it
            // creates one.
            if (startCellInfo + pasteColMaxCount > dataGrid.Columns.Count && m_curColumIndex < m_columns.Values.Count)
            {
                // create sufficient columns
                for (int i = startCellInfo + pasteColMaxCount - dataGrid.Columns.Count; i > 0; i--)
                {
                    CreateColumns(m_curColumIndex, addedColCount: 1);
                    if (m_curColumIndex >= m_columns.Values.Count)
                    {
                        break;
                    }
                }
                dataGrid.UpdateLayout();
            }
            // First pass: read the current value of every target cell so one undo entry covers the
            // whole paste.
            List<PropertyModification> propertyCellUndoRecords = new List<PropertyModification>();
            for (int rowOffset = 0; rowOffset < pasteRowCount; rowOffset++)
            {
                var rowValues = rows[rowOffset];
                int targetRowIndx = startRowInfo + rowOffset;
                if (targetRowIndx >= dataGrid.Items.Count)
                {
                    break;
                }
                var item = dataGrid.Items[targetRowIndx];
                for (int colOffset = 0; colOffset < rowValues.Count; colOffset++)
                {
                    int targetColIndex = startCellInfo + colOffset;
                    if (targetColIndex >= dataGrid.Columns.Count)
                    {
                        break;
                    }
                    else if (colOffset >= pasteColMaxCount)
                    {
                        continue;
                    }
                    var column = dataGrid.Columns[targetColIndex];
                    string cellValue = rowValues[colOffset];
                    var targetCellInfo = new DataGridCellInfo(item, column);
                    var ppp = DataGridHelper.getColumnHeaderTagPPP(targetCellInfo.Column) as PartPortProperty;
                    if (ppp == null || ppp.Name == HelperUtils.Size)
                    {
                        continue;
                    }
                    PropertyTableRow propertyTableRow = targetCellInfo.Item as PropertyTableRow;
                    if (propertyTableRow == null)
                    {
                        continue;
                    }
                    PropertyModification propModify = new PropertyModification()
                    {
                        RowGuid = propertyTableRow.Guid,
                        PPP = ppp,
                        Value = propertyTableRow.GetPropValueFromPPP(ppp)
                    };
                    propertyCellUndoRecords.Add(propModify);
                }
            }

            // fillValue is false because these values were read before any cell changed.
            RecordUndoState(propertyCellUndoRecords, false);

            // Assign clipboard values into cells (cascade propagation occurs via PropertyChanged)
            for (int rowOffset = 0; rowOffset < pasteRowCount; rowOffset++)
            {
                var rowValues = rows[rowOffset];
                int targetRowIndex = startRowInfo + rowOffset;
                if (targetRowIndex >= dataGrid.Items.Count)
                {
                    break;
                }
                var item = dataGrid.Items[targetRowIndex];
                for (int colOffset = 0; colOffset < rowValues.Count; colOffset++)
                {
                    int targetColIndex = startCellInfo + colOffset;
                    if (targetColIndex >= dataGrid.Columns.Count)
                    {
                        break;
                    }
                    string cellValue = rowValues[colOffset];
                    var column = dataGrid.Columns[targetColIndex];
                    var targetCell = new DataGridCellInfo(item, column);
                    // Values go through the cell editors, so bindings, validation and the family
                    // handlers apply as if the user had typed them.
                    ApplyValueToCell(targetCell, cellValue, isDelete: false);
                }
            }
            CurrentPartFamilyWrapper.IsModified = true;
        }

        /// <summary>
        /// Writes the same text into every selected cell, or clears them for Delete, after
        /// recording their current values as one undo entry.
        /// </summary>
        private void PasteSingleValueToAllCells(string text, bool isDelete)
        {
            List<PropertyModification> propertyCellUndoRecords = new List<PropertyModification>();
            foreach (var cellInfo in dataGrid.SelectedCells)
            {
                var ppp = DataGridHelper.getColumnHeaderTagPPP(cellInfo.Column) as PartPortProperty;
                if (ppp == null || ppp.Name == HelperUtils.Size)
                {
                    continue;
                }
                PropertyTableRow propertyTableRow = cellInfo.Item as PropertyTableRow;
                if (propertyTableRow == null)
                {
                    continue;
                }
                PropertyModification propModify = new PropertyModification()
                {
                    RowGuid = propertyTableRow.Guid,
                    PPP = ppp,
                    Value = propertyTableRow.GetPropValueFromPPP(ppp)
                };
                propertyCellUndoRecords.Add(propModify);
            }
            // Recorded before any write, so fillValue is false.
            RecordUndoState(propertyCellUndoRecords, false);

            foreach (var cellInfo in dataGrid.SelectedCells)
            {
                ApplyValueToCell(cellInfo, text, isDelete);
            }
        }
        /// <summary>
        /// Sets one realized cell's editor to text. Unchanged values, Size and cells that cannot be
        /// found are skipped. Checkboxes take text that bool.TryParse accepts, such as "true" or
        /// "False". Editable combos take any text, and fixed combos only items in their list. Text
        /// boxes skip read-only and spec part-parameter cells. Delete clears text boxes only.
        /// </summary>
        private void ApplyValueToCell(DataGridCellInfo cellInfo, string text, bool isDelete)
        {
            var cell = DataGridHelper.TryToFindGridCell(dataGrid, cellInfo);
            if (cell == null)
            {
                return;
            }
            var ppp = DataGridHelper.getColumnHeaderTagPPP(cellInfo.Column) as PartPortProperty;
            if (ppp == null || ppp.Name == HelperUtils.Size)
            {
                return;// do not copy size
            }
            PropertyTableRow row = cellInfo.Item as PropertyTableRow;
            if (row == null)
            {
                return;
            }
            // Comparing with the displayed value first avoids re-assigning cells that would not
            // change.
            string currentVal = GetCellBindValue(row, ppp);//seems a little expensive; for efficiency only copy not equally  property values
            if (currentVal == text)
            {
                return;
            }
            if (ppp.Type.Equals(typeof(bool)))//checkbox
            {
                if (isDelete || ppp.IsReadOnly)
                {
                    return;
                }
                bool isChecked = false;
                // Text that bool.TryParse rejects leaves the checkbox as it is.
                if (!bool.TryParse(text, out isChecked))
                {
                    return;
                }

                var checkBox = cell.FindVisualChilds<CheckBox>().FirstOrDefault();
                if (checkBox == null || checkBox.IsChecked == isChecked)
                {
                    return;
                }
                checkBox.IsChecked = isChecked;
            }
            else if (string.Compare(ppp.Name, HelperUtils.NominalUnit, StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(ppp.Name, HelperUtils.DefaultOperator, StringComparison.OrdinalIgnoreCase) == 0
                || Helper.EditableComboboxProps.Contains(ppp.Name) || Helper.FixedNormalComboboxProps.Contains(ppp.Name))
            {
                // Delete leaves combo-box values as they are.
                if (isDelete)
                {
                    return;
                }
                var comboX = cell.FindVisualChilds<ComboBox>().FirstOrDefault();
                if (comboX == null || comboX.Text == text)
                {
                    return;
                }
                // Editable combos accept any text, the same way the user can type it.
                if (Helper.EditableComboboxProps.Contains(ppp.Name))
                {
                    comboX.Text = text;
                }
                else
                {
                    // Fixed combos change only when the text is one of their items and differs
                    // from the current selection.
                    if (comboX.Items == null || comboX.Items.Count == 0 || !comboX.Items.Contains(text) || comboX.SelectedItem.SafeToString() == text)
                    {
                        return;
                    }
                    comboX.SelectedItem = text;
                }


            }
            else
            {
                if (ppp.IsPartParameter && IsSpec)//part parameter properties in spec editor is read-only; only can display.
                {
                    return;
                }
                if (ppp.IsReadOnly)
                {
                    return;
                }
                var textX = cell.FindVisualChilds<TextBox>().FirstOrDefault();// ComboBox in DataGridComboboxColumn  contains TextBox  
                if (textX == null || textX.Text == text)
                {
                    return;
                }

                // Double bindings update on LostFocus, so the box gets focus before its text is
                // set, and the value reaches the row when focus later leaves it.
                if (ppp.Type.Equals(typeof(double)))
                {
                    textX.Focus();
                }
                textX.Text = text;
            }
        }


        /// <summary>
        /// Returns the text a cell shows, which copy and paste comparisons use. Size uses the row's
        /// Size string, NominalUnit its display name, child properties their own value, and
        /// DefaultOperator the row's selection. Everything else uses the bound value as text.
        /// </summary>
        private string GetCellBindValue(PropertyTableRow propertyTableRow, PartPortProperty partPortProperty)
        {
            string val = string.Empty;
            if (partPortProperty.Name == HelperUtils.Size)
            {
                val = propertyTableRow.Size.ToString();
            }
            else if (partPortProperty.Name == HelperUtils.NominalUnit)
            {
                // Stored nominal units are converted to the display names shown in the combo, so
                // copied text can be pasted back into one.
                val = Helper.SwitchNominalUnitToDisplayName(propertyTableRow.GetPropValueFromPPP(partPortProperty));
            }
            else if (partPortProperty is ChildPartPortProperty)
            {
                val = propertyTableRow.PartChildProperties[partPortProperty.Name].PropertyValue.SafeToString();
            }
            else if (string.Compare(partPortProperty.Name, HelperUtils.DefaultOperator, StringComparison.OrdinalIgnoreCase) == 0)
            {
                val = propertyTableRow.DefaultOperator.SafeToString();
            }
            else//cell , editable combox include
            {
                val = propertyTableRow.GetPropValueFromPPP(partPortProperty).SafeToString();
            }
            return val;
        }

        /// <summary>
        /// Returns the current cell and its property, or (null, null) when the cell is not
        /// realized. The property can still be null for a cell whose header has no
        /// PartPortProperty.
        /// </summary>
        private (DataGridCell, PartPortProperty) GetCurrentCellPartPortProperty()
        {
            DataGridCellInfo cellInfo = dataGrid.CurrentCell;
            DataGridCell cell = DataGridHelper.TryToFindGridCell(dataGrid, cellInfo);
            if (cell == null)
            {
                return (null, null);
            }
            PartPortProperty ppp = DataGridHelper.getColumnHeaderTagPPP(cellInfo.Column) as PartPortProperty;
            return (cell, ppp);
        }
        /// <summary>
        /// Focusing a text box puts the caret at the end without selecting text, so typing appends
        /// rather than replaces.
        /// </summary>
        private void TextboxGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            if (textBox != null)
            {
                textBox.Select(textBox.Text.Length, 0);
            }
        }
        /// <summary>
        /// Builds the right-click menu. The clicked cell becomes the selection unless it is already
        /// part of it. Row selection offers Copy. A single cell offers Cut, Copy and Paste, working
        /// on its text box when it has one. Several cells offer block Copy and Paste.
        /// </summary>
        private void dataGrid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextBox txtBox;
            // The event is marked handled at the start, so the grid's default right-click handling
            // is suppressed on every path, including the early returns.
            e.Handled = true;
            if (!(e.OriginalSource is DependencyObject originalSource))
            {
                return;
            }
            var cell = originalSource.FindVisualParent<DataGridCell>();
            if (cell == null)
            {
                return;
            }
            DataGridCellInfo cellInfo = new DataGridCellInfo(cell);
            if (cell.Column == null)
            {
                return;
            }
            PartPortProperty ppp = DataGridHelper.getColumnHeaderTagPPP(cell.Column) as PartPortProperty;
            if (ppp == null)
            {
                return;
            }
            // Right-clicking outside the current selection replaces it with just that cell, so the
            // menu acts on what was clicked.
            if (!dataGrid.SelectedCells.Contains(cellInfo) && !dataGrid.SelectedItems.Contains(cellInfo.Item))
            {
                dataGrid.SelectedItems.Clear();
                dataGrid.SelectedCells.Clear();
                dataGrid.SelectedCells.Add(cellInfo);
            }
            // Whole-row selection offers only Copy, which copies the rows.
            if (dataGrid.SelectedItems.Count > 0)
            {
                ContextMenu cm = new ContextMenu();
                cm.StaysOpen = false;
                MenuItem newItemCopy = new MenuItem();
                newItemCopy.Header = Properties.Resources.IDS_MVOW_COPY_MENU;
                newItemCopy.Click += MenuItemCopy_Click;
                newItemCopy.IsEnabled = true;
                newItemCopy.InputGestureText = "Ctrl+C";
                cm.Items.Add(newItemCopy);
                dataGrid.ContextMenu = cm;
                cm.IsOpen = true;
                e.Handled = true;
            }
            else if (dataGrid.SelectedCells.Count == 1)
            {
                ContextMenu cm = new ContextMenu();
                cm.StaysOpen = false;
                cm.Focusable = false;
                // A text box in the cell switches Cut, Copy and Paste to text-box operations on
                // its selection and caret.
                txtBox = cell.FindVisualChilds<TextBox>().FirstOrDefault();

                bool hasTxtBox = txtBox != null;                
                bool txtHasSelection = hasTxtBox && !string.IsNullOrWhiteSpace(txtBox.SelectedText);                
                if (hasTxtBox)
                {
                    MenuItem newItemTxtCut = new MenuItem();
                    newItemTxtCut.Header = Properties.Resources.IDS_MVOW_CUT_MENU;
                    newItemTxtCut.Click += MenuItemTxtCut_Click;
                    newItemTxtCut.IsEnabled = txtHasSelection;
                    newItemTxtCut.InputGestureText = "Ctrl+X";
                    newItemTxtCut.Tag = txtBox;
                    cm.Items.Add(newItemTxtCut);
                }
                MenuItem newItemCopy = new MenuItem();
                newItemCopy.Header = Properties.Resources.IDS_MVOW_COPY_MENU; 
                if (hasTxtBox)
                {
                    newItemCopy.Click += MenuItemTxtCopy_Click;
                    // Copy is enabled when text is selected or the box is disabled; a disabled box
                    // copies its whole text.
                    newItemCopy.IsEnabled = txtHasSelection ||  !txtBox.IsEnabled;
                    newItemCopy.Tag = txtBox;
                }
                else
                {
                    newItemCopy.Click += MenuItemCopy_Click;
                    newItemCopy.IsEnabled = true;
                }
                newItemCopy.InputGestureText = "Ctrl+C";
                cm.Items.Add(newItemCopy);
                MenuItem newItemPaste = new MenuItem();
                newItemPaste.Header = Properties.Resources.IDS_MVOW_PASTE_MENU;
                bool isMultipleCells = false;
                string clipText = Clipboard.GetText();
                if ((!string.IsNullOrWhiteSpace(clipText) && clipText.Contains('\t')) || clipText.Contains('\n') || clipText.Contains('\r'))
                {
                    isMultipleCells = true;
                }
                // Clipboard text with a tab or a line break is pasted as a block through
                // PastOrDeleteValue; other text is inserted into the text box.
                if (isMultipleCells)
                {
                    newItemPaste.Click += MenuItemPaste_Click;                   
                }
                else 
                {
                    newItemPaste.Click += MenuItemTxtPaste_Click;
                    // With no text box in the cell the Tag is null, and the paste click does
                    // nothing.
                    newItemPaste.Tag = txtBox;                    
                }
                newItemPaste.IsEnabled = Clipboard.ContainsText();
                newItemPaste.InputGestureText = "Ctrl+V";
                cm.Items.Add(newItemPaste);
                // The menu is attached to the text box itself, and focus is restored through the
                // dispatcher after the menu closes, so the box's text selection is redrawn; the
                // inline note calls this a workaround.
                if (hasTxtBox)
                {
                    //Workaround: to correctly refresh text selection in textbox, focus will be back after context menu closed
                    txtBox.ContextMenu = cm;
                    // BeginInvoke at Input priority defers the refocus until the closing menu has
                    // finished its own focus changes.
                    cm.Closed += (s, args) =>
                    {
                        txtBox.Dispatcher.BeginInvoke(() => {
                            txtBox.Focus();                            
                            System.Windows.Input.Keyboard.Focus(txtBox);
                            }, System.Windows.Threading.DispatcherPriority.Input);
                    };
                    cm.IsOpen = true;
                }
                else
                {
                    dataGrid.ContextMenu = cm;
                    cm.IsOpen = true;
                }
            }
            else if (dataGrid.SelectedCells.Count > 1)
            {
                ContextMenu cm = new ContextMenu();
                cm.StaysOpen = false;
                MenuItem newItemCopy = new MenuItem();
                newItemCopy.Header = Properties.Resources.IDS_MVOW_COPY_MENU;
                newItemCopy.Click += MenuItemCopy_Click;
                newItemCopy.IsEnabled = true;
                newItemCopy.InputGestureText = "Ctrl+C";
                cm.Items.Add(newItemCopy);
                MenuItem newItemPaste = new MenuItem();
                newItemPaste.Header = Properties.Resources.IDS_MVOW_PASTE_MENU;
                newItemPaste.Click += MenuItemPaste_Click;
                newItemPaste.IsEnabled = Clipboard.ContainsText();
                newItemPaste.InputGestureText = "Ctrl+V";
                cm.Items.Add(newItemPaste);
                dataGrid.ContextMenu = cm;
                cm.IsOpen = true;
            }
        }
        /// <summary>
        /// Cut puts the selected text on the clipboard and removes it from the box, which raises
        /// the box's change handlers.
        /// </summary>
        private void MenuItemTxtCut_Click(object sender, RoutedEventArgs e)
        {
            // Get menu item
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                TextBox txtBox = menuItem.Tag as TextBox;
                if (txtBox != null && !string.IsNullOrWhiteSpace(txtBox.SelectedText))
                {
                    Clipboard.SetText(txtBox.SelectedText);
                    txtBox.SelectedText = "";
                }
            }                      
        }
        /// <summary>
        /// Copy from the menu. A disabled box copies its whole text; an enabled box copies only a
        /// non-blank selection.
        /// </summary>
        private void MenuItemTxtCopy_Click(object sender, RoutedEventArgs e)
        {
            // Get menu item
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                TextBox txtBox = menuItem.Tag as TextBox;
                if (txtBox != null)
                {
                    if (!txtBox.IsEnabled) // Copy whole if both readonly and selection
                    {
                        Clipboard.SetText(txtBox.Text);
                        return;
                    }
                    if (!string.IsNullOrWhiteSpace(txtBox.SelectedText))
                    {
                        Clipboard.SetText(txtBox.SelectedText);
                    }
                }
            }
        }
        /// <summary>
        /// Pastes plain clipboard text into an enabled box. It replaces the selection when there is
        /// one, and otherwise inserts at the caret; the caret ends after the pasted text. Example:
        /// text "12", caret at 1 and clipboard "5" give "152" with the caret at 2.
        /// </summary>
        private void MenuItemTxtPaste_Click(object sender, RoutedEventArgs e)
        {
            // Get menu item
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                TextBox txtBox = menuItem.Tag as TextBox;
                if (txtBox != null && txtBox != null && txtBox.IsEnabled && Clipboard.ContainsText())
                {
                    string clipText = Clipboard.GetText();
                    if (!string.IsNullOrEmpty(txtBox.SelectedText))
                    {
                        int insertIndex = txtBox.SelectionStart;
                        txtBox.SelectedText = clipText;
                        txtBox.CaretIndex = insertIndex + clipText.Length; // Move caret after inserted text
                    }
                    else
                    {
                        int insertIndex = txtBox.CaretIndex;
                        txtBox.Text = txtBox.Text.Insert(insertIndex, clipText);
                        txtBox.CaretIndex = insertIndex + clipText.Length; // Move caret after inserted text
                    }
                    txtBox.Focus();
                }
            }
        }
        /// <summary>
        /// Block paste from the context menu, going through the same undoable path as Ctrl+V.
        /// </summary>
        private void MenuItemPaste_Click(object sender, RoutedEventArgs e)
        {
            if (Clipboard.ContainsText())
            {
                PastOrDeleteValue(Clipboard.GetText());
            }
        }

        /// <summary>
        /// Same copy routing as Ctrl+C: rows, then a cell block, then a single cell.
        /// </summary>
        private void MenuItemCopy_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid.SelectedItems != null && dataGrid.SelectedItems.Count > 0)
            {
                CopySelectedRows();
            }
            else if (dataGrid.SelectedCells != null && dataGrid.SelectedCells.Count > 1)
            {
                CopySelectedCells();
            }
            else
            {
                CopyCellValue();
            }
        }

        #endregion

        /// <summary>
        /// Clicking an ordinary cell while whole rows are selected drops the row selection and
        /// keeps the clicked cell selected, returning to cell editing. Clicks on the Size column
        /// outside the family view keep row selection.
        /// </summary>
        private void dataGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var cellInfo = dataGrid.CurrentCell;
            if (cellInfo.Column == null || (cellInfo.Column.DisplayIndex == 0 && PropertyTypeCombo.SelectedIndex != 1))
            {
                return;
            }
            if (dataGrid.SelectedItems != null && dataGrid.SelectedItems.Count > 0)
            {
                dataGrid.SelectedItems.Clear();
                if (!dataGrid.SelectedCells.Contains(cellInfo))
                {
                    dataGrid.SelectedCells.Add(cellInfo);
                }

            }
        }

        #region Dynmically create columns; generate col by index when scrollChange
        /// <summary>
        /// Horizontal scrolling creates at most one more column per scroll event, until every entry
        /// of m_columns has been examined.
        /// </summary>
        private void dataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)// mast to copy all related data no matter when and hove many cols ,create these cols
        {
            if (e.HorizontalChange != 0 && m_curColumIndex < m_columns.Values.Count)//horizon
            {
                CreateColumns(m_curColumIndex, 1);
            }
        }
        /// <summary>
        /// Widening the grid creates one more column, since the new space may show another column.
        /// </summary>
        private void dataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                if (e.NewSize.Width - e.PreviousSize.Width > 0 && m_curColumIndex < m_columns.Values.Count)
                {
                    CreateColumns(m_curColumIndex, 1);
                }
            }
        }
        /// <summary>
        /// Creates columns one at a time until a horizontal scroll bar appears or m_columns is used
        /// up, scrolls back to the left edge, creates one more column, and sorts by Size ascending.
        /// FilterTableCols calls it directly with null arguments. Errors are swallowed, so a failed
        /// layout pass does not break loading.
        /// </summary>
        private void dataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ScrollViewer myScrollViewer = dataGrid.FindVisualChilds<ScrollViewer>().FirstOrDefault();
                if (myScrollViewer == null)
                {
                    return;
                }
                // UpdateLayout after each column lets ComputedHorizontalScrollBarVisibility
                // reflect the added width before the next check.
                while (myScrollViewer.ComputedHorizontalScrollBarVisibility != Visibility.Visible && m_curColumIndex < m_columns.Values.Count)//use first row to set scroll bar visibility
                {
                    CreateColumns(m_curColumIndex, 1);
                    dataGrid.UpdateLayout();
                }
                myScrollViewer.ScrollToLeftEnd();
                CreateColumns(m_curColumIndex, 1);
                // Runs on every filter change as well, so a sort the user picked is replaced by
                // Size ascending.
                Sort(HelperUtils.Size, ListSortDirection.Ascending);
            }
            catch
            {

            }
        }
        #endregion
        /// <summary>
        /// Control-level Ctrl+Z: it undoes one step when possible and marks the key handled even
        /// when the stack is empty.
        /// </summary>
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (IsCtrlKeyDown && e.Key == Key.Z)
            {
                if (CanUndo())
                {
                    PerformUndo();
                }
                e.Handled = true;
            }
        }

        //[children selection didn't change when perform undo in datagrid cell] To modify the related combobox, must refresh current cell
        public void FocusCurrentCell()
        {
            // Focusing the current cell makes its editor refresh after an undo has changed values
            // under it.
            DataGridCellInfo cellInfo = dataGrid.CurrentCell;
            DataGridCell cell = DataGridHelper.TryToFindGridCell(dataGrid, cellInfo);
            if (cell == null)
            {
                return;
            }
            cell.Focus();
        }

        /// <summary>
        /// Validates every row for all required or double-typed columns, including rows and columns
        /// not currently shown. It returns true when no such columns exist. It fails on a binding
        /// error in the grid, an empty required value, or a double that has the wrong separator,
        /// does not parse, or lies within 0.01 of either invalid-number value in Helper.
        /// </summary>
        public bool IsPropertiesValid()
        {
            // With no required or double columns there is nothing to check, and the properties
            // count as valid.
            if (m_columns == null || m_columns.Values?.Where(p => p.IsRequired || p.Type == typeof(double)) == null || 
                m_columns.Values.Where(p => p.IsRequired || p.Type == typeof(double)).Count() == 0)
            {
                return true;
            }
            // Bindings that have not yet pushed to their source still carry validation errors on
            // the controls, so the grid is checked before the row values; the inline note explains
            // the same gap.
            if (!Helper.IsControlValid(dataGrid, true))// when read textbox from library textboxes, source not updated yet , check below( GetCellBindValue include required) is not enough.
            {
                return false;
            }
            // when textbox from library together, when first text is empty, datagrid.CurrentItem value did not update yet. GetCellBindValue is not enough
            foreach (PropertyTableRow row in m_PropertyDataContext)
            {
                foreach (PartPortProperty ppp in m_columns.Values.Where(p => p.IsRequired || p.Type == typeof(double)))
                {
                    if (ppp != null)
                    {
                        // Hidden columns and the part-level nominal diameter are shown nowhere, so
                        // they are not validated.
                        if (ppp.IsHidden || (string.Compare(ppp.Name, HelperUtils.NominalDiameter, StringComparison.OrdinalIgnoreCase) == 0 && string.IsNullOrEmpty(ppp.PortName)))//hide ND 
                        {
                            continue;
                        }
                        object val = row.GetPropValueFromPPP(ppp);
                        // An empty required value fails at once; the double checks run only for
                        // values that passed this test.
                        if (ppp.IsRequired && string.IsNullOrWhiteSpace(val.SafeToString()))
                        {
                            return false;
                        }
                        else
                        {
                            // Double values are validated with the same separator rule as
                            // IsValidDouble, and then parsed in the display culture.
                            if (ppp.Type == typeof(double))
                            {
                                string val_str = val.SafeToString();
                                if (val != null && !string.IsNullOrWhiteSpace(val_str))
                                {
                                    try
                                    {
                                        NumberFormatInfo numberFormatInfo = GlobalizationService.NumberDisplayCultrulInfo.NumberFormat;
                                        string decimalSeparator = numberFormatInfo.NumberDecimalSeparator;
                                        string invalidSeparator = (decimalSeparator == ".") ? "," : ".";

                                        // 检查是否包含非法的分隔符
                                        if (val_str.Contains(invalidSeparator))
                                        {
                                            return false;
                                        }
                                        double val_double = GlobalizationService.Parse(val_str, numberFormatInfo);
                                        // A parsed value within 0.01 of either invalid-number
                                        // value in Helper counts as unset and fails validation.
                                        if (Math.Abs(val_double - Helper.InvalidNumber) < 0.01 || Math.Abs(val_double - Helper.InvalidMetricNumber) < 0.01)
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
            }
            return true;
        }
        #endregion
    }
}
