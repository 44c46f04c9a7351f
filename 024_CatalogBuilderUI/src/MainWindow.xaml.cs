/*
 * Drives the catalog builder's main window: a navigation tree of categories, component classes and
 * part families, and a main area that switches between a tile view, a list view and a
 * single-family editor. Selecting a tree node goes through CategoryTreeView_SelectedItemChanged.
 * It first writes the on-screen edits of the current family back into the template through
 * SaveBeforeCutover, then loads the chosen family into CurrentCatalogTemplate.CurrentFamily and
 * lets ShowMainArea refill the graphic and port controls. Port settings live in a dictionary keyed
 * 1 to 100; the port controls read from and write to it, and CollectData copies the family's ports
 * out of it. Geometry comes from a parametric script, a drawing's blocks or a custom compiled
 * script, and the panel on show decides which graphic mode CollectGraphicData builds.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections;
using System.ComponentModel;
using Microsoft.Win32;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using Autodesk.ProcessPower.PnP3dContentMgd;
using CatalogBuilderUI.Models;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace CatalogBuilderUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static, so a single instance is shared by every MainWindow and is created before the
        /// first window.
        /// </summary>
        public static CatalogBuilderCommands builderCommands = new CatalogBuilderCommands();

        // Main Area Of Data Binding Members
        private CollectionViewSource GroupListDataView;
        /// <summary>
        /// View over the tree data; ExternalInitialize attaches ShowCategoryFilter so that it keeps
        /// only families of m_curCategory.
        /// </summary>
        private CollectionViewSource treeDataView;

        /// <summary>
        /// Per-port settings keyed 1 to PortMaxNum, filled by InitPortDictionary; every key must
        /// exist because handlers index ports 1 to 100 directly. Port 1 doubles as the primary
        /// port: its end type follows the primary end type combo box, and the composed family name
        /// reads its pressure class or schedule.
        /// </summary>
        private Dictionary<int, PortProperty> m_PortInfoDictionary = new Dictionary<int, PortProperty>();

        /// <summary>
        /// Backing list of script thumbnails, exposed through GraphicsThumbnails;
        /// PreparePreviewImages clears and refills it whenever the preview list is rebuilt.
        /// </summary>
        private GraphicsThumbnailCollection m_graphicsThumbnailCollection = new GraphicsThumbnailCollection();

        /// <summary>
        /// Which geometry panel is active; set by the Show...Mode methods and read by
        /// CollectGraphicData to decide which graphic mode to build on save.
        /// </summary>
        private FamilyGeometryType m_newFamilyGeometryType;
        /// <summary>
        /// Category of the checked category button, set in Category_Checked; both view filters and
        /// SetFamilyDefault compare against it.
        /// </summary>
        private string m_curCategory;
        /// <summary>
        /// Dirty flag for the thumbnail list: set when the component or the primary end type
        /// changes, and cleared by UpdateP3DPreviewList once it has rebuilt the thumbnails.
        /// </summary>
        bool m_bNeedUpadteP3DPreviewList;

        // Right Context Menu
        private ContextMenu m_RowContextMenu;

        /// <summary>
        /// Current search text for the group views, where empty means no search; the search boxes
        /// store it with their placeholder word turned into empty.
        /// </summary>
        private string m_SearchStringValue = string.Empty;
        /// <summary>
        /// Which family field MatchSearchValue compares against; RefreshGroupView steps it through
        /// the enum values in order.
        /// </summary>
        private SearchProppertyType m_SearchProppertyType;

        /// <summary>
        /// The values follow the order in which RefreshGroupView tries the fields, from class name
        /// down to gasket standard.
        /// </summary>
        enum SearchProppertyType
        {
            eClassName = 0,
            eFamilyLongDesc = 1,
            eShortDesc = 2,
            ePrimaryEndType = 3,
            ePrimaryPressureClass = 4,
            ePrimarySchedule = 5,
            ePrimaryFacing = 6,
            ePrimaryFlangeStd = 7,
            eMaterial = 8,
            eMaterialCode = 9,
            ePrimaryGasketStd = 10,
        }

        /// <summary>
        /// True only while InitializeSizeRange clears and refills the two size range combo boxes.
        /// </summary>
        bool bSizeRangeInitializing;

        // Script Basic Info
        bool m_bManualChangeComponent;

        // for AC block source
        private List<string> m_blockNames;      // block names to use
        /// <summary>
        /// Both fields are filled by GetPreviewAndBlocklist or from a loaded family's block mode,
        /// and CollectGraphicData copies them into a new block mode on save.
        /// </summary>
        private string m_blockPreviewImagePath; // preview image path

        //flag whether skip the functions which are triggered by item change event. 
        private bool bSkipItemChange = false;

        /// <summary>
        /// Holds the 1-based key of the port shown in the port controls: SetPortKey stores 1 to
        /// PortMaxNum, and PortKeyComboBox_SelectionChanged sets 0 when nothing is selected.
        /// </summary>
        private int m_CurrentPortKey;		        // current port key from zero to (m_PortNum - 1).
        /// <summary>
        /// Also the number of entries in m_PortInfoDictionary and of items in PortKeyComboBox.
        /// </summary>
        private const int PortMaxNum = 100;		    // Max number of ports.
        /// <summary>
        /// Set only by UpdatePortIndexComboBox; ComposeCurrentPartFamilyName reads it to know
        /// whether a port 1 exists.
        /// </summary>
        private int m_PortNum;					    // the port number of the family

        public MainWindow()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it reads XAML resources and named controls
            // that exist only once the markup is loaded.
            ExternalInitialize();
        }

        public string DefaultClassName { get; set; }
        public MainAreaType ViewState { get; set; }

        private void ExternalInitialize()
        {
            // set window icon.
            this.Icon = HelperUtils.loadIcon(Autodesk.ProcessPower.PnPAcExeBrandRes.Resourses.CTBAppIcon);

            // treeDataView and listingDataView come from the window's resources; once the filters
            // are attached, every refresh of a view reruns them for each item.
            treeDataView = (this.Resources["treeDataView"] as CollectionViewSource);
            treeDataView.Filter += ShowCategoryFilter;

            // init the view type.
            ViewState = MainAreaType.eGroupTileView;

            // The port key combo box is filled with items 1 to 100 before the dictionary is built,
            // and InitPortDictionary seeds each port's end type from PrimaryEndTypeComboBox as it
            // reads at this point.
            InitPortIndexComboBox();
            InitPortDictionary();

            // Makes Fittings the category button that starts checked.
            FittingsBtn.IsChecked = true;

            // Initialize combobox items.
            InitCommonPropertiesLists();
            
            // init current geometry type.
            P3DGeometryRadioButton.IsChecked = true;
            // Kept in step with the radio button checked just above, so CollectGraphicData builds
            // a parametric mode until the user picks another panel.
            m_newFamilyGeometryType = FamilyGeometryType.eP3DGeometry;

            //Init Tabs
            UpdateTabControlTabs();

            // Lists every known script name, for picking a script by name rather than by
            // thumbnail.
            Plant3DShapeCB.ItemsSource = PropertiesLists.GetAllScriptNames();

            //Init ChevronUp
            Chevron.Tag = false;

	        // init non primary port end type control with PropertiesLists.EndType() 
	        InitNonPrimaryPortEndType();

            // init listing view
            GroupListDataView = (CollectionViewSource)(this.Resources["listingDataView"]);
            // ShowFamilysFilter decides which families the list and tile views show;
            // RefreshGroupView reruns it with different search fields.
            GroupListDataView.Filter += ShowFamilysFilter;

            // Row menu for the list view with New, Duplicate and Delete; the list view's
            // right-button handlers attach and detach it rather than setting it once.
            MenuItem[] lst = new MenuItem[3];        // create new ContextMenu
            lst[0] = new MenuItem();
            lst[0].Header = Properties.Resources.IDS_RIGHTCLICK_NEW;
            lst[0].Click += NewFamily_MenuItem_Click;
            lst[1] = new MenuItem();
            lst[1].Header = Properties.Resources.IDS_RIGHTCLICK_DUPLICATE;
            lst[1].Click += DuplicateFamily_MenuItem_Click;
            lst[2] = new MenuItem();
            lst[2].Header = Properties.Resources.IDS_RIGHTCLICK_DELETE;
            lst[2].Click += DeleteFamily_MenuItem_Click;

            m_RowContextMenu = new ContextMenu();
            m_RowContextMenu.ItemsSource = lst;
        }

        //fill the details of the current family.
        private void InitFamilyDetail(FamilyTemplate family)
        {
        }

        /// <summary>
        /// Compares one family field, picked by m_SearchProppertyType, with the search text. The
        /// match is whole-value and case-insensitive, so "gate" matches "Gate" but not "Gate
        /// Valve"; on the branches that check for it, a null or empty field never matches.
        /// </summary>
        bool MatchSearchValue(FamilyTemplate family, string searchValue)
        {
            switch (m_SearchProppertyType)
            {
                case SearchProppertyType.eClassName:
                    if (family.ClassName.Equals(searchValue, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    break;
                case SearchProppertyType.eFamilyLongDesc:
                    if (!string.IsNullOrEmpty(family.FamilyLongDesc) && family.FamilyLongDesc.Equals(searchValue, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    break;
                case SearchProppertyType.eShortDesc:
                    if (!string.IsNullOrEmpty(family.ShortDescription) && family.ShortDescription.Equals(searchValue, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    break;
                case SearchProppertyType.ePrimaryEndType:
                    if (family.PrimaryEndType.Equals(searchValue, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    break;
                case SearchProppertyType.ePrimaryPressureClass:
                    if (!string.IsNullOrEmpty(family.PrimaryPressureClass) && family.PrimaryPressureClass.Equals(searchValue, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    break;
                case SearchProppertyType.ePrimarySchedule:
                    if (!string.IsNullOrEmpty(family.PrimarySchedule) && family.PrimarySchedule.Equals(searchValue, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    break;
                case SearchProppertyType.ePrimaryFacing:
                    if (!string.IsNullOrEmpty(family.PrimaryFacing) && family.PrimaryFacing.Equals(searchValue, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    break;
                case SearchProppertyType.ePrimaryFlangeStd:
                    if (!string.IsNullOrEmpty(family.PrimaryFlangeStd) && family.PrimaryFlangeStd.Equals(searchValue, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    break;
                case SearchProppertyType.eMaterial:
                    if (!string.IsNullOrEmpty(family.Material) && family.Material.Equals(searchValue, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    break;
                case SearchProppertyType.eMaterialCode:
                    if (!string.IsNullOrEmpty(family.MaterialCode) && family.MaterialCode.Equals(searchValue, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    break;
                case SearchProppertyType.ePrimaryGasketStd:
                    if (!string.IsNullOrEmpty(family.PrimaryGasketStd) && family.PrimaryGasketStd.Equals(searchValue, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    break;
            }

            // Reached when the chosen field differs from the search text or is empty.
            return false;
        }

        // Handle listing view & tiled view filter by CollectionViewSource
        private void ShowFamilysFilter(object sender, FilterEventArgs e)
        {
            // Accepts a family according to the selected tree node. No selection rejects every
            // family; a category node accepts families of m_curCategory; a class node accepts
            // families whose class name equals the node header. In both node cases a non-empty
            // search text must also pass MatchSearchValue, and for any other tag e.Accepted is
            // left as it came in.
            FamilyTemplate family = e.Item as FamilyTemplate;
            if (family != null)
            {
                TreeViewItem item = this.CategoryTreeView.SelectedItem as TreeViewItem;

                if (item == null)
                {
                    e.Accepted = false;
                    return;
                }

                // Only a tag of exactly "Family" takes this branch; family nodes built by the
                // navigation code carry "Family" followed by the Guid and fall through to the
                // later checks.
                if (item.Tag.ToString() == "Family") // when the item is a family item which is not in the context of navigation mode
                {
                    e.Accepted = false;
                    return;
                }

                if (item.Tag.ToString() == "Category")
                {
                    #region // when select a category item
                    if (family.Category == m_curCategory)
                    {
                        if (string.IsNullOrEmpty(m_SearchStringValue))
                        {
                            e.Accepted = true;
                            return;
                        }
                        else
                        {
                            if (MatchSearchValue(family, m_SearchStringValue))
                            {
                                e.Accepted = true;
                                return;
                            }

                            e.Accepted = false;
                            return;
                        }
                    }
                    else
                    {
                        e.Accepted = false;
                        return;
	                    #endregion
                    }
                }

                if (item.Tag.ToString() == "Class")
                {
                    #region // when select a class item
                    if (family.ClassName == item.Header.ToString())
                    {
                        if (string.IsNullOrEmpty(m_SearchStringValue))
                        {
                            e.Accepted = true;
                            return;
                        }
                        else
                        {
                            if (MatchSearchValue(family, m_SearchStringValue))
                            {
                                e.Accepted = true;
                                return;
                            }

                            e.Accepted = false;
                            return;
                        }
                    }
                    else
                    {
                        e.Accepted = false;
                    }
                    #endregion
                }
            }
        }

        // Handle the navigation view filter by CollectionViewSource
        private void ShowCategoryFilter(object sender, FilterEventArgs e)
        {
            // Keeps items whose Category equals m_curCategory; items that are not FamilyTemplate
            // keep their incoming Accepted value.
            FamilyTemplate family = e.Item as FamilyTemplate;
            if (family != null)
            {
                if (family.Category == m_curCategory)
                    e.Accepted = true;
                else
                    e.Accepted = false;
            }
        }

	    /// <summary>
	    /// Pulls the editor's state into CurrentFamily: graphic data first, then the shown port's
	    /// controls into the dictionary, and last the first PortCount dictionary entries into
	    /// OptionalProperties.PortProps. CollectPortProps must run before the copy loop, or the
	    /// edits on the port being shown would not reach the family.
	    /// </summary>
	    private void CollectData()
	    {
		    //collect parameter info
		    CollectGraphicData();
		    
		    //collect port properties info
		    CollectPortProps();

		    List<PortProperty> portProps = new List<PortProperty>();
		    for (int i = 0; i < CurrentCatalogTemplate.CurrentFamily.PortCount; i++)
		    {
			    // Dictionary keys are 1-based, so loop index 0 is port 1; with a PortCount of 3
			    // the list gets ports 1, 2 and 3 in that order.
			    int portKey = i + 1;

			    // The list receives new PortProperty objects built from the dictionary entries,
			    // not the entries themselves.
			    PortProperty property = new PortProperty(m_PortInfoDictionary[portKey]);
			    portProps.Add(property);
		    }
		    CurrentCatalogTemplate.CurrentFamily.OptionalProperties.PortProps = portProps;
	    }

        //save the current family information with the information in the right part of UI
        public bool SaveBeforeCutover()
        {
            // Looks the current family up by Guid; an index outside the family list, as when the
            // Guid is not found, makes the method return false without collecting anything.
            int index = CurrentCatalogTemplate.Template.FindFamilyIndex(CurrentCatalogTemplate.CurrentFamily.Guid);

			if ( index < 0 || index >= CurrentCatalogTemplate.Template.FamilyTemplates.Count )
	            return false;

            {
                {
		            // Only reached for a family that exists in the template; the collected state
		            // then replaces the stored copy, and ReplaceFamily's result becomes the return
		            // value.
		            CollectData();
	            }

                return CurrentCatalogTemplate.Template.ReplaceFamily(CurrentCatalogTemplate.CurrentFamily);
            }
        }

        public void UpdateTitle()
        {
            // The title shows the catalog builder name followed by the template's directory and
            // file name in parentheses.
            string templateFullPath = TemplateInfo.TemplatePathDir + "\\" + TemplateInfo.TemplateFullName;
            if (!string.IsNullOrEmpty(templateFullPath))
            {
                Window.Title = Helper.GetCatalogBuilderName() + " (" + templateFullPath + ")";
            }
            else
            {
                Window.Title = Helper.GetCatalogBuilderName();
            }
        }

        // refresh for new creating file
        public void RefreshForNewCreatedTemplate()
        {
			//update size range
			InitializeSizeRange(); 

            //clear old objects
            CurrentCatalogTemplate.Template.FamilyTemplates.Clear();

	        //clear the current family info
            CurrentCatalogTemplate.CurrentFamily.Guid = null;

			//init tree
            ReInitNavigationPanel();

			// A new template also gets the graphic panels reset to their placeholders and all 100
			// port entries rebuilt, which the opened-template refresh below does not do.
			ClearGraphicUIInput();

			// Rebuilding the dictionary seeds every port's end type from the primary end type
			// combo box as it currently reads.
			InitPortDictionary();
		}

        // refresh for new opened file
        public void RefreshForNewOpenedTemplate()
        {
			//update size range
			InitializeSizeRange();

	        //clear the current family info
	        CurrentCatalogTemplate.CurrentFamily.Guid = null;

			//init tree
			ReInitNavigationPanel();
		}

        /// <summary>
        /// Fills a new family with defaults for the current category and the default class. It also
        /// switches the geometry panel and rewrites all 100 port entries, so calling it changes the
        /// editor as well as the family. Values come from the category settings table when the
        /// global override is on and a table exists for the category and unit; otherwise built-in
        /// defaults are used.
        /// </summary>
        private void SetFamilyDefault(FamilyTemplate family)
        {
	        family.Category = m_curCategory;
	        family.ClassName = DefaultClassName;
	        family.ShortDescription = DefaultClassName;

	        // Unit strings other than "in" and "mm" leave the imperial default in place.
	        Units unit = Units.eUnit_Imperial;
	        string strUnit = CurrentCatalogTemplate.Template.Settings.Unit;
	        if ( strUnit == "in" )
	        {
		        unit = Units.eUnit_Imperial;
	        }
	        else if ( strUnit == "mm" )
	        {
		        unit = Units.eUnit_Metric;
	        }

	        String strPrimaryEndtType = String.Empty;
	        String strSizeFrom = String.Empty;
	        String strSizeTo = String.Empty;
	        string strGraphicMode = string.Empty;
	        string strPressureClass = string.Empty;
	        string strSchedule = string.Empty;
	        string strMaterial = string.Empty;
	        string strMaterialCode = string.Empty;

	        // A missing settings table turns the override off, so the built-in defaults below are
	        // used instead.
	        bool bDefaultValue = StaticGlobalSetting.GlobalSettingInfo.BOverrideDefaultValue ;
	        DataTable dataTable = StaticGlobalSetting.FindCategorySettingTable(this.m_curCategory, unit);
	        if ( dataTable == null )
	        {
		        bDefaultValue = false;
	        }

	        if ( bDefaultValue )
	        {
		        // Each row names a property and its value. Rows for other properties are skipped,
		        // a property listed twice keeps its last value, and a property with no row keeps
		        // the empty string.
		        foreach ( DataRow dr in dataTable.Rows )
		        {
			        if ( String.Compare(dr["Property"].ToString(), "Graphics", StringComparison.Ordinal) == 0 )
			        {
				        strGraphicMode = dr["Value"].ToString();
			        }
			        else if ( String.Compare(dr["Property"].ToString(), "SizeFrom", StringComparison.Ordinal) == 0 )
			        {
				        strSizeFrom = dr["Value"].ToString();
			        }
			        else if ( String.Compare(dr["Property"].ToString(), "SizeTo", StringComparison.Ordinal) == 0 )
			        {
				        strSizeTo = dr["Value"].ToString();
			        }
			        else if ( String.Compare(dr["Property"].ToString(), "EndType", StringComparison.Ordinal) == 0 )
			        {
				        strPrimaryEndtType = dr["Value"].ToString();
			        }
			        else if ( String.Compare(dr["Property"].ToString(), "PressureClass", StringComparison.Ordinal) == 0 )
			        {
				        strPressureClass = dr["Value"].ToString();
			        }
			        else if ( String.Compare(dr["Property"].ToString(), "Schedule", StringComparison.Ordinal) == 0 )
			        {
				        strSchedule = dr["Value"].ToString();
			        }
			        else if ( String.Compare(dr["Property"].ToString(), "Material", StringComparison.Ordinal) == 0 )
			        {
				        strMaterial = dr["Value"].ToString();
			        }
			        else if ( String.Compare(dr["Property"].ToString(), "MaterialCode", StringComparison.Ordinal) == 0 )
			        {
				        strMaterialCode = dr["Value"].ToString();
			        }
			        else
			        {
				        continue;
			        }
		        }
	        }
	        else
	        {
		        // Built-in defaults: the parametric shape mode, sizes from 2" to 10" in imperial
		        // or 50 to 250 in metric, end type "BV", and empty pressure class, schedule,
		        // material and material code.
		        strGraphicMode = "Plant 3D Shape";

		        if ( Units.eUnit_Imperial == unit)
		        {
			        strSizeFrom = "2\"";
		        }
		        else
		        {
			        strSizeFrom = "50";
		        }

                if ( Units.eUnit_Imperial == unit)
		        {
			        strSizeTo = "10\"";
		        }
		        else
		        {
			        strSizeTo = "250";
		        }

		        strPrimaryEndtType = "BV";

		        strPressureClass = "";
		        strSchedule = "";
		        strMaterial = "";
		        strMaterialCode = "";
	        }

	        family.PrimaryEndType = strPrimaryEndtType;
	        // The range keeps the raw unit string from the settings, not the resolved enum value.
	        family.SizeRange = new FamilySizeRange(strUnit, strSizeFrom, strSizeTo, false);

	        // The graphic mode string must match one of the two custom labels exactly; any other
	        // value, empty included, gives the parametric mode. Each branch also shows the
	        // matching panel, which sets m_newFamilyGeometryType.
	        FamilyGraphicMode graphicMode = null;

	        // Create graphic mode.
	        if ( "Custom (AutoCAD Block)" == strGraphicMode)
	        {
		        graphicMode = new ACADBlockMode();
                ShowCustomerGeometryMode();
            }
	        else if ( "Custom (Script Shape)" == strGraphicMode)
	        {
		        graphicMode = new CustomScriptMode();
                ShowCustomerPythonGeometryMode();
            }
	        else
	        {
		        graphicMode = new P3DParamMode();
                ShowP3DGeometryMode();
            }

        	family.GraphicMode = graphicMode;

                // Each of the 100 ports gets the family's primary end type and the default
                // pressure class and schedule, so all ports start from the same values whatever
                // port count the geometry ends up with.
                for (int portKey = 1; portKey <= PortMaxNum; portKey++)
                {
                    this.m_PortInfoDictionary[portKey].EndType = family.PrimaryEndType;
                    this.m_PortInfoDictionary[portKey].PressureClass = strPressureClass;
                    this.m_PortInfoDictionary[portKey].Schedule = strSchedule;
                }

	        // A fresh optional-properties object replaces any existing one and carries only
	        // material and material code.
	        family.OptionalProperties = new FamilyOptionalProperties();
	        family.OptionalProperties.Material = strMaterial;
	        family.OptionalProperties.MaterialCode = strMaterialCode;
        }

        public void CreateNewFamily()
        {
	        // Writes back the family being edited first; the new family is created whatever
	        // SaveBeforeCutover returns, for example when no family is current.
	        SaveBeforeCutover();
            // add new family
            FamilyTemplate family = new FamilyTemplate();

	        SetFamilyDefault(family);

            CurrentCatalogTemplate.Template.AddFamily(family);
            // CurrentFamily becomes a copy of the new family, so ReInitNavigationPanel, which
            // callers run next, finds and selects its node by Guid.
            CurrentCatalogTemplate.CurrentFamily.TotalCopy(family);
        }

        public bool DuplicateCurrentFamily()
        {
            // Saving first is needed only in family view, where the editor holds the edits; a
            // failed save cancels the duplicate. In the group views the editor is hidden and
            // nothing is collected.
            if (ViewState == MainAreaType.eFamilyView)
            {
                if (!SaveBeforeCutover())
                {
                    return false;
                }
            }

            FamilyTemplate family = new FamilyTemplate();
            // The copy is made from CurrentFamily, so in family view it includes the edits just
            // saved.
            family.DuplicateCopy(CurrentCatalogTemplate.CurrentFamily);
            CurrentCatalogTemplate.Template.AddFamily(family);
	        // Only the Guid is switched to the copy's; the rest of CurrentFamily still holds the
	        // data the copy was made from.
	        CurrentCatalogTemplate.CurrentFamily.Guid = family.Guid;
			return true;
        }

        public void DeleteCurrentFamily()
        {
            // Removes the current family if the template still has it. The Guid is cleared either
            // way, so afterwards no family is current and the tree rebuild that follows falls back
            // to the default class node.
            FamilyTemplate family = CurrentCatalogTemplate.Template.FindFamily(CurrentCatalogTemplate.CurrentFamily.Guid);
			if ( family != null )
			{
				CurrentCatalogTemplate.Template.RemoveFamily(family);
            }

	        CurrentCatalogTemplate.CurrentFamily.Guid = null;
        }

        #region  Init ComboBoxItem Objects
        /// <summary>
        /// Moves the panels defined inside tab items into plain grids. Each tab's Content is
        /// cleared first because a WPF element can have only one logical parent, and then the tab
        /// controls are emptied. From then on the panels are switched by Visibility in ShowMainArea
        /// and the Show...Mode methods instead of by tab selection.
        /// </summary>
        private void UpdateTabControlTabs()
        {
			MainArea_Family_Tab.Content = null;
			MainArea_GroupListView_Tab.Content = null;
			MainArea_GroupTileView_Tab.Content = null;
			MainAreaTabControl.Items.Clear();
			MainAreaGrid.Children.Add(MainArea_Family_Grid);
			MainAreaGrid.Children.Add(MainArea_GroupListView_Grid);
			MainAreaGrid.Children.Add(MainArea_GroupTileView_Grid);

			P3DGeometryTab.Content = null;
			CustomerBlockGeometryTab.Content = null;
			CustomerPythonGeometryTab.Content = null;
			NoGeometryTab.Content = null;
			GraphicPropertyTabControl.Items.Clear();
			GraphicPropertyGrid.Children.Add(P3DGeometry);
			GraphicPropertyGrid.Children.Add(CustomerGeometry);
			GraphicPropertyGrid.Children.Add(CustomerPython);
			// NoGeometryPanel goes to GraphicGrid rather than GraphicPropertyGrid, so
			// HandleGeometryAndPortForSpecialCase can hide the whole property grid and still show
			// this panel.
			GraphicGrid.Children.Add(NoGeometryPanel);
        }

        private void Chevron_Click(object sender, RoutedEventArgs e)
        {
            // Chevron.Tag holds a bool that is false while the detail group is shown; it starts
            // false in ExternalInitialize, and the unboxing cast needs it to stay a bool.
            if ((bool)Chevron.Tag == false)
            {
                DetailInformationGroup.Visibility = System.Windows.Visibility.Collapsed;
                Chevron.Tag = true;
                // In the collapsed state the chevron is drawn turned 180 degrees; expanding turns
                // it back to 0.
                RotateChevron(180.0);
            }
            else
            {
                DetailInformationGroup.Visibility = System.Windows.Visibility.Visible;
                Chevron.Tag = false;
                RotateChevron(0.0);
            }

        }

        private void RotateChevron(double Angle)
        {
            // rotate Chevron
            RotateTransform myRotateTransform = new RotateTransform(Angle, 9, 9);
            // The pivot is fixed at (9, 9) in the chevron's own coordinates, and a new transform
            // replaces the old one each time, so angles do not add up.
            Chevron.RenderTransform = myRotateTransform;
        }
        #endregion

        #region usercontrol cb event

        /// <summary>
        /// Builds the display name from the short description, the primary end type and port 1's
        /// pressure class or schedule, joined with ", ". For example, the description "Gate Valve",
        /// end type "FL" and pressure class "150" give "Gate Valve, FL, 150". With no pressure
        /// class the schedule is used instead, and empty parts are left out.
        /// </summary>
        private string ComposeCurrentPartFamilyName()
        {
            string name = string.Empty;

            string longDesc = this.ShortDescription_TB.Text; // the long description control is use short description control name for convenience
            name = ShortDescription_TB.Text;

			// BoltSet families, and a hidden end type combo box, get no end type part.
			if (!CurrentCatalogTemplate.CurrentFamily.ClassName.Equals("BoltSet")
				&& this.PrimaryEndTypeComboBox.IsVisible
				&& this.PrimaryEndTypeComboBox.Text != null)
            {
                string s = this.PrimaryEndTypeComboBox.Text.Trim();

                if (!string.IsNullOrEmpty(s))
                {
                    name = name + ", " + s;
                }
            }

	        // attach attribute
	        string pressure = string.Empty;
	        string schedule = string.Empty;
	
			// Pressure class and schedule are added only while a port key of 1 or more is shown.
			// On port 1 the text boxes are read directly because they may hold edits not yet
			// written to the dictionary; on any other port the stored values of port 1 are used.
			if (m_CurrentPortKey >= 1 )
			{
				if ( m_CurrentPortKey == 1 )
				{
					pressure = PortPressureTB.Text;
					schedule = PortScheduleTB.Text;
				}
				else 
				{
					// An m_PortNum of 0 means the current geometry has no ports, so nothing is
					// appended.
					if ( m_PortNum > 0 )
					{
						PortProperty property = m_PortInfoDictionary[1];
						if ( property != null )
						{
							pressure = property.PressureClass;
							schedule = property.Schedule;
						}
					}
				}
			}

			// Pressure class takes precedence over schedule, and at most one of them is appended.
			if ( !String.IsNullOrEmpty(pressure ) )
			{
				name = name + ", " + pressure;
			}
			else if ( !String.IsNullOrEmpty(schedule ) )
			{
				name = name + ", " + schedule;
			}

            return name;
        }

        /// <summary>
        /// Refills both size range combo boxes with the sorted nominal sizes for the template's
        /// unit and selects the first size in each. A missing settings object or an unknown unit
        /// string keeps the imperial list.
        /// </summary>
        public void InitializeSizeRange()
        {
            Units unit = Units.eUnit_Imperial;
	        if ( CurrentCatalogTemplate.Template.Settings != null )
	        {
		        String strUnit = CurrentCatalogTemplate.Template.Settings.Unit;
		        if ( strUnit == "in" )
		        {
			        unit = Units.eUnit_Imperial;
		        }
		        if ( strUnit == "mm" )
		        {
			        unit = Units.eUnit_Metric;
		        }
	        }

            ArrayList arrayList = HelperUtils.GetSortedValidNDList(unit);

            bSizeRangeInitializing = true;
            SizeRangeToComboBox.Items.Clear();
            SizeRangeFromComboBox.Items.Clear();
            // Each box gets its own ComboBoxItem for every size, since one item element cannot sit
            // in two item controls at once.
            foreach (var v in arrayList)
            {
                ComboBoxItem item1 = new ComboBoxItem();
                item1.Content = v;
                SizeRangeFromComboBox.Items.Add(item1);

                ComboBoxItem item2 = new ComboBoxItem();
                item2.Content = v;
                SizeRangeToComboBox.Items.Add(item2);
            }

			// The flag is lowered before the selections are set, so the selection changes made
			// here happen with the flag already false.
			bSizeRangeInitializing = false;
			// An empty size list leaves both boxes without a selection.
			if ( arrayList.Count > 0 )
			{
		        SizeRangeFromComboBox.SelectedIndex = 0;
		        SizeRangeToComboBox.SelectedIndex = 0;
	        }
        }

		// Control the state of each item of the SizeRangeToCB.
        private void UpdateToComboBoxSizeRange(int fromComboBoxIndex)
        {
	        int i = fromComboBoxIndex > -1 ? fromComboBoxIndex : 0;

	        // Items before the From index are collapsed and the rest are shown, so the To list
	        // never offers a size smaller than From. With From at index 3, To items 0 to 2 are
	        // hidden and a To selection at index 1 moves up to 3; a From index of -1 hides
	        // nothing.
	        i = 0;
	        while ( i < fromComboBoxIndex && i < SizeRangeToComboBox.Items.Count)
	        {
		        ComboBoxItem item = SizeRangeToComboBox.Items[i] as ComboBoxItem;
		        if ( item != null )
		        {
                    item.Visibility = Visibility.Collapsed;
		        }

				i++;
	        }

	        while ( i < SizeRangeToComboBox.Items.Count )
	        {
		        ComboBoxItem item = SizeRangeToComboBox.Items[i] as ComboBoxItem;
		        if ( item != null )
		        {
                    item.Visibility = Visibility.Visible;
		        }

				i++;
	        }

	        if ( SizeRangeToComboBox.SelectedIndex < fromComboBoxIndex && fromComboBoxIndex < SizeRangeToComboBox.Items.Count )
	        {
		        SizeRangeToComboBox.SelectedIndex = fromComboBoxIndex;
	        }
        }

        /// <summary>
        /// Adds one item tagged with its type name and selects it when asked. The type name is
        /// matched case-insensitively against three known kinds; any other type name adds nothing.
        /// </summary>
        private void AddItem(ComboBox comboBox, string typeName, string item, bool bSelected)
        {
            switch (typeName.ToLower())
            {
                case "partcategory":
                    {
                        ComboBoxItem cbi = new ComboBoxItem();
                        cbi.Tag = typeName;
                        cbi.Content = item;
                        comboBox.Items.Add(cbi);

                        if (bSelected)
                        {
                            comboBox.SelectedItem = cbi;
                        }
                    }
                    break;
                case "pnpclassname":
                    {
                        ComboBoxItem cbi = new ComboBoxItem();
                        cbi.Tag = typeName;
                        cbi.Content = item;
                        comboBox.Items.Add(cbi);

                        if (bSelected)
                        {
                            comboBox.SelectedItem = cbi;
                        }
                    }
                    break;
                case "endtype":
                    {
                        ComboBoxItem cbi = new ComboBoxItem();
                        cbi.Content = item;
                        cbi.Tag = typeName;
                        comboBox.Items.Add(cbi);
                        if (bSelected)
                        {
                            comboBox.SelectedItem = cbi;
						}
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Only the first item is added as selected, so each box ends with its first entry chosen.
		/// Only the class name and end type kinds have a target box; for other type names the loop
		/// runs without adding anything.
		/// </summary>
		private void AddItems(string typeName, IEnumerable<string> items)
		{
			int i = 0;
            foreach (string item in items)
            {
                bool bSelected = false;
                if (i == 0)
                {
                    bSelected = true;
                }

                switch (typeName.ToLower())
                {
                    case "pnpclassname":
                        {
                            AddItem(ComponetComboBox, typeName, item, bSelected);
                        }
                        break;
                    case "endtype":
                        {
                            AddItem(PrimaryEndTypeComboBox, typeName, item, bSelected);
                        }
                        break;
                }

                i++;
            }
        }

        /// <summary>
        /// Replaces a box's items and selects index 0 when the list is not empty, which raises
        /// SelectionChanged for the new first item. The sequence is enumerated twice: once to add
        /// the items and once by Any.
        /// </summary>
        private void ReloadItems(ComboBox comboBox, string typeName, IEnumerable<string> items)
        {
            comboBox.Items.Clear();

            foreach (string item in items)
            {
                AddItem(comboBox, typeName, item, false);
            }

			if ( items.Any() )
			{
                comboBox.SelectedIndex = 0;
			}
        }

        // Initialize combobox items.
        private void InitCommonPropertiesLists()
        {
            // Fills PrimaryEndTypeComboBox with every end type and selects the first one.
            AddItems("EndType", PropertiesLists.EndTypes);
        }

		private void InitNonPrimaryPortEndType()
		{
			foreach ( string endType in PropertiesLists.EndTypes )
			{
				// The per-port end type box gets the same list without tags, and its text starts
				// out equal to the primary end type, which is why this runs after
				// InitCommonPropertiesLists.
				ComboBoxItem cbi = new ComboBoxItem();
				cbi.Content = endType;
				this.PortEndTypeComboBox.Items.Add(cbi);
			}
			PortEndTypeComboBox.Text = PrimaryEndTypeComboBox.Text;
		}

        private void PrimaryEndTypeCB_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox cb = sender as System.Windows.Controls.ComboBox;
            // Assumes the sender is a ComboBox; the trimmed text is what gets stored.
            string primaryEndType = cb.Text.Trim();

            // A non-empty end type rebuilds the thumbnail list for the new end type, updates port
            // 1 (and ports 2 to 100 when all ports are linked), then refreshes the family name in
            // the tile and the tree. An empty one only clears the port end types and leaves
            // thumbnails and names as they are.
            if ( !String.IsNullOrEmpty(primaryEndType) )
            {
                m_bNeedUpadteP3DPreviewList = true;
                UpdateP3DPreviewList();

				// The port end type box mirrors the primary end type only while port 1 or no port
				// is shown; a key of 0 or -1 counts as no port.
				if ( m_CurrentPortKey <= 1 )
				{
					PortEndTypeComboBox.Text = primaryEndType;
				}
                m_PortInfoDictionary[1].EndType = primaryEndType;

                if (AllPortCheck.IsChecked == true)
                {
                    for (int i = 2; i <= PortMaxNum; i++)
                    {
                        this.m_PortInfoDictionary[i].EndType = m_PortInfoDictionary[1].EndType;
                    }
                }

                UpdateCurrentFamilyNameTile();
                UpdateCurrentFamlyTreeNode();
            }
            else
            {
                primaryEndType = string.Empty;

				if ( m_CurrentPortKey <= 1 )
				{
					PortEndTypeComboBox.Text = primaryEndType;
				}
                m_PortInfoDictionary[1].EndType = primaryEndType;

                if (AllPortCheck.IsChecked == true)
                {
                    for (int i = 2; i <= PortMaxNum; i++)
                    {
                        this.m_PortInfoDictionary[i].EndType = m_PortInfoDictionary[1].EndType;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the start of a user pick: SelectionChanged events raised while the drop-down is
        /// open count as manual, and DropDownClosed clears the mark.
        /// </summary>
        private void ComponetComboBox_DropDownOpened(object sender, EventArgs e)
        {
            m_bManualChangeComponent = true;
        }

        private void ComponetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox != ComponetComboBox)
            {
                return;
            }

            // Any change of component makes the thumbnail list stale, whether the change came from
            // the user or from ReloadItems.
            m_bNeedUpadteP3DPreviewList = true;

            // A manual pick renames the current family's class, drops the thumbnail selection,
            // saves, and rebuilds the tree so the family moves under its new class node. A
            // programmatic change, such as the first item selected by Category_Checked, only
            // rebuilds the preview list.
            if (m_bManualChangeComponent)
            {
                ComboBoxItem item = comboBox.SelectedItem as ComboBoxItem;
                if (item == null)
                    return;

                string scriptName = item.Content.ToString();
				CurrentCatalogTemplate.CurrentFamily.ClassName = scriptName;

                P3dGraphicsThumbnailListBox.SelectedItem = null;

		        SaveBeforeCutover();
				ReInitNavigationPanel();
            }
            else
            {
                UpdateP3DPreviewList();
            }
        }

        private void ComponetComboBox_DropDownClosed(object sender, EventArgs e)
        {
            m_bManualChangeComponent = false;
        }

        /// <summary>
        /// Keeps the thumbnail list and the port key range in step with the component and the
        /// primary end type. It does nothing unless the parametric panel is visible and both a
        /// component and a non-empty end type are chosen. When the dirty flag is set it rebuilds
        /// the thumbnails and resets the port count to 0; otherwise it only takes the port count
        /// from the selected thumbnail.
        /// </summary>
        private void UpdateP3DPreviewList()
        {
            // check-out
            if (this.P3DGeometry.Visibility != Visibility.Visible)
                return;

            ComboBoxItem item = ComponetComboBox.SelectedItem as ComboBoxItem;
            if (item == null)
                return;

            string part = item.Content.ToString();

            if (string.IsNullOrEmpty(part))
                return;

            if (this.PrimaryEndTypeComboBox.Text == null)
                return;

            string endType = this.PrimaryEndTypeComboBox.Text.Trim();
            if (string.IsNullOrEmpty(endType))
                return;

            if (m_bNeedUpadteP3DPreviewList)
            {
                // invalidate flag.
                m_bNeedUpadteP3DPreviewList = false;

                List<string> scriptNames = null;
                // ValveActuator scripts are looked up with an empty end type, so they do not
                // depend on the primary end type.
                if (part.Equals("ValveActuator"))
                {
                    scriptNames = GetScriptNames(part, "");
                }
                else
                {
                    scriptNames = GetScriptNames(part, endType);
                }
                PreparePreviewImages(scriptNames);

                // Clearing the selection after the rebuild leaves no script chosen, so the port
                // range drops to 0 until a thumbnail is picked.
                this.P3dGraphicsThumbnailListBox.SelectedItem = null;

                this.UpdatePortIndexComboBox(0);
            }
            else
            {
                GraphicsThumbnail thumbnail = P3dGraphicsThumbnailListBox.SelectedItem as GraphicsThumbnail;
                if (thumbnail != null)
                {
                    this.UpdatePortIndexComboBox(thumbnail.PortCount);
                }
                else
                {
                    this.UpdatePortIndexComboBox(0);
                }
            }
        }
        #endregion

	    /// <summary>
	    /// Shows the composed name on the family tile.
	    /// </summary>
	    private void UpdateCurrentFamilyNameTile()
	    {
            string partFamilyName = ComposeCurrentPartFamilyName();
		    FamilyNameTile.Content = partFamilyName;
	    }

		/// <summary>
		/// Renames the selected tree node only when it is the node of the current family. Family
		/// tags are "Family" followed by the Guid, so the Guid is whatever follows the six-letter
		/// prefix; class and category nodes are left alone.
		/// </summary>
		private void UpdateCurrentFamlyTreeNode()
		{
			TreeViewItem item = this.CategoryTreeView.SelectedItem as TreeViewItem;
			if ( item == null )
				return;

			bool bFamily = false;
			string strGuid = null;

			string strCategory = item.Tag.ToString();
			if ( strCategory.Length >= "Family".Length && strCategory.Substring(0, "Family".Length) == "Family" )
			{
				bFamily = true;

				strGuid = strCategory.Substring("Family".Length, strCategory.Length - "Family".Length);
			}

			if (bFamily && strGuid.Equals(CurrentCatalogTemplate.CurrentFamily.Guid) )
			{
				string partFamilyName = ComposeCurrentPartFamilyName();
				// The header is set only when it differs, so keystrokes that leave the name
				// unchanged cause no header change.
				if ( item.Header.ToString() != partFamilyName )
				{
					item.Header = partFamilyName;
				}
			}
		}

        #region usercontrol tb event

        /// <summary>
        /// The short description is the first part of the composed family name, so each edit
        /// refreshes the tile and the tree node.
        /// </summary>
        private void ShortDescription_TB_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateCurrentFamilyNameTile();
	        UpdateCurrentFamlyTreeNode();
        }
        #endregion

	    #region Update Graphic propterty

        /// <summary>
        /// Reset all controls of graphic UI 
        /// </summary>
	    private void ClearGraphicUIInput()
	    {
			// p3d geometry
			P3dGraphicsThumbnailListBox.SelectedItem = null;
			// Clearing the by-name check box returns the editor to picking by thumbnail.
			this.BeSpecifyScriptByName = false;
			Plant3DShapeCB.SelectedItem = null;

			// custom block
			DwgFilePathTB.Text = "Required";

			// m_blockNames is null until a drawing or a block-mode family has been loaded, so it
			// is cleared only when present.
			if ( m_blockNames != null )
			{
				m_blockNames.Clear();
			}
			m_blockPreviewImagePath = null;
			BlockPreviewImageHolder.Visibility = Visibility.Visible;
			BlockPreviewImage.Source          = null;
			BlockPreviewImage.Visibility      = Visibility.Collapsed;
	        // The port count goes back to the first entry of the port number box.
	        PortNumCombo.SelectedIndex = 0;

			// custom python
			PythonPathTB.Text = "Required";
			// "Required" and "Optional" are placeholder texts. CollectGraphicData keeps a preview
			// path only when a file exists at it, so an untouched "Optional" is saved as an empty
			// path.
			PreviewImagePathTB.Text = "Optional";
			PreviewImageHolder.Visibility = Visibility.Visible;
			PreviewImage.Source = null;
			PreviewImage.Visibility = Visibility.Collapsed;
			DimPreviewImagePathTB.Text = "Optional";
			DimPreviewImageHolder.Visibility = Visibility.Visible;
			DimPreviewImage.Source = null;
			DimPreviewImage.Visibility = Visibility.Collapsed;
	    }

	    /// <summary>
	    /// Called when navigation event is triggerred. 
	    /// </summary>
        private void InitGraphicUIInput(FamilyTemplate family)
        {
		    // Pipes and Fasteners families cannot use block geometry, so that radio button is
		    // hidden in both button sets; every other category shows all three.
		    if ( family.Category == "Pipes" || family.Category == "Fasteners" )
		    {
			    this.P3DGeometryRadioButton.Visibility = Visibility.Visible;
			    this.CustomerGeometryRadioButton.Visibility = Visibility.Collapsed;
			    this.CustomerPythonRadioButton.Visibility = Visibility.Visible;

			    this.P3DGeometryRadioButton_Python.Visibility = Visibility.Visible;
			    this.CustomerGeometryRadioButton_Python.Visibility = Visibility.Collapsed;
			    this.CustomerPythonRadioButton_Python.Visibility = Visibility.Visible;
		    }
		    else
		    {
			    this.P3DGeometryRadioButton.Visibility = Visibility.Visible;
			    this.CustomerGeometryRadioButton.Visibility = Visibility.Visible;
			    this.CustomerPythonRadioButton.Visibility = Visibility.Visible;

			    this.P3DGeometryRadioButton_Python.Visibility = Visibility.Visible;
			    this.CustomerGeometryRadioButton_Python.Visibility = Visibility.Visible;
			    this.CustomerPythonRadioButton_Python.Visibility = Visibility.Visible;
		    }

            // After the panel's radio button is checked, the stored graphic mode is shown in that
            // panel's controls.
            if (family.GraphicMode is P3DParamMode)
            {
                this.P3DGeometryRadioButton.IsChecked = true;

                P3DParamMode parammode = family.GraphicMode as P3DParamMode;

                // A script chosen by name is selected in the name list and the thumbnail is
                // cleared; otherwise the thumbnail whose script matches the stored name is
                // selected. The loop does not stop at a match, so with duplicate scripts the last
                // one stays selected, and with no match or no stored name nothing is selected.
                if (parammode.BeSpecifiedScript)
                {
                    this.BeSpecifyScriptByName = true;
                    this.Plant3DShapeCB.SelectedItem = parammode.ScriptName;
                    this.P3dGraphicsThumbnailListBox.SelectedItem = null;
                }
                else
                {
                    this.BeSpecifyScriptByName = false;
                    this.Plant3DShapeCB.SelectedItem = null;

                    bool findSelectedScript = false;
                    if (!string.IsNullOrEmpty(parammode.ScriptName))
                    {
                        foreach (GraphicsThumbnail item in this.P3dGraphicsThumbnailListBox.Items)
                        {
                            if ( item.P3dParametricScript == parammode.ScriptName )
                            {
                                P3dGraphicsThumbnailListBox.SelectedItem = item;
                                findSelectedScript = true;
                            }
                        }
                    }

                    if (!findSelectedScript)
                    {
                        this.P3dGraphicsThumbnailListBox.SelectedItem = null;
                    }
                }
            }
            else if (family.GraphicMode is ACADBlockMode)
            {
                this.CustomerGeometryRadioButton.IsChecked = true;
				
		        ACADBlockMode acblockmode = family.GraphicMode as ACADBlockMode;
				DwgFilePathTB.Text = acblockmode.DwgPath;
				// The block list and preview path are taken over from the stored mode, so a later
				// save writes them back unchanged unless a new drawing is chosen.
				m_blockNames = acblockmode.Blocks;
				m_blockPreviewImagePath = acblockmode.PreviewPath;
				// The preview is loaded only if the file still exists; a file that fails to load
				// leaves the image empty and shows no message.
				if ( System.IO.File.Exists(acblockmode.PreviewPath) )
				{
					BlockPreviewImageHolder.Visibility = Visibility.Collapsed;
					try
					{
						System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(m_blockPreviewImagePath);
						BlockPreviewImage.Source     = HelperUtils.loadBitmap(bitmap);
						BlockPreviewImage.Visibility = Visibility.Visible;
					}
					catch (Exception)
					{
					}
				}

		        //port num
                PortNumCombo.Text = acblockmode.PortNum.ToString();
            }
            else if (family.GraphicMode is CustomScriptMode)
            {
                this.CustomerPythonRadioButton.IsChecked = true;

                CustomScriptMode custommode = family.GraphicMode as CustomScriptMode;
				// InitCustomScriptControl checks the stored script path again and fills the path,
				// port count and parameter labels, or clears them if the file is no longer valid.
				InitCustomScriptControl(custommode.ScriptPath);
				PreviewImagePathTB.Text = custommode.PreviewPath;
				if ( System.IO.File.Exists(custommode.PreviewPath) )
				{
					PreviewImageHolder.Visibility = Visibility.Collapsed;
					try
					{
						System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(custommode.PreviewPath);
						PreviewImage.Source = HelperUtils.loadBitmap(bitmap);
						PreviewImage.Visibility = Visibility.Visible;
					}
					catch (Exception)
					{
					}
				}
				DimPreviewImagePathTB.Text = custommode.DimPreviewPath;
				if ( System.IO.File.Exists(custommode.DimPreviewPath) )
				{
					DimPreviewImageHolder.Visibility = Visibility.Collapsed;
					try
					{
						System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(custommode.DimPreviewPath);
						DimPreviewImage.Source = HelperUtils.loadBitmap(bitmap);
						DimPreviewImage.Visibility = Visibility.Visible;
					}
					catch (Exception)
					{
					}
				}
            }

        }

        /// <summary>
        /// Builds a new graphic mode from the active panel and stores it on CurrentFamily,
        /// replacing whatever mode it had. BoltSet families are skipped because
        /// HandleGeometryAndPortForSpecialCase gives them a fixed one-port mode. ValveActuator
        /// families keep the mode's default port count in every branch.
        /// </summary>
        private void CollectGraphicData()
        {
			if ( CurrentCatalogTemplate.CurrentFamily.ClassName.Equals("BoltSet") )
			{
				return;
			}

		    // Get graphic mode and compose it.
            if (this.m_newFamilyGeometryType == FamilyGeometryType.eP3DGeometry)
            {
                P3DParamMode mode = new P3DParamMode();

                // By-name mode reads the parameter names and port count from the script's
                // metadata, while thumbnail mode reuses the values cached on the thumbnail. With
                // nothing selected, the parametric mode is still stored, just without a script.
                if (this.BeSpecifyScriptByName)
                {
                    // graphic specified by user directly.
                    if (this.Plant3DShapeCB.SelectedItem != null)
                    {
                        string scriptName = this.Plant3DShapeCB.SelectedItem.ToString();
                        if (!string.IsNullOrEmpty(scriptName))
                        {
                            mode.BeSpecifiedScript = true;

                            PnP3dACPScript script = HelperUtils.ACPAdapter.getMetaData(scriptName);
                            mode.ScriptName = scriptName;

                            List<string> paramList = new List<string>();

                            foreach (PnP3dACPParam param in script.Params)
                            {
                                paramList.Add(param.ParamName);
                            }

                            mode.ScriptParams = paramList;
							if ( !CurrentCatalogTemplate.CurrentFamily.ClassName.Equals("ValveActuator") )
							{
								mode.PortNum = script.ConnPortNum;
							}
                        }
                    }
                }
                else
                {
                    object item = this.P3dGraphicsThumbnailListBox.SelectedItem;
                    if (item != null)
                    {
                        GraphicsThumbnail thumbnail = item as GraphicsThumbnail;

                        mode.ScriptName = thumbnail.P3dParametricScript;
                        mode.ScriptParams = thumbnail.ScriptParams;
						if ( !CurrentCatalogTemplate.CurrentFamily.ClassName.Equals("ValveActuator") )
						{
                    		mode.PortNum = thumbnail.PortCount;
						}
                    }
                }

                CurrentCatalogTemplate.CurrentFamily.GraphicMode = mode;
            }
            else if (m_newFamilyGeometryType == FamilyGeometryType.eCustomerGeometry)
            {
                ACADBlockMode acadblockmode = new ACADBlockMode();
				acadblockmode.DwgPath = DwgFilePathTB.Text;
                acadblockmode.Blocks = m_blockNames;
                acadblockmode.PreviewPath = m_blockPreviewImagePath;
				if ( !CurrentCatalogTemplate.CurrentFamily.ClassName.Equals("ValveActuator") )
				{
					// PortNumCombo must hold an integer here; PortNumCombo_OnLostFocus rewrites
					// its text to a clamped number whenever the box loses focus.
					int portNum = int.Parse(PortNumCombo.Text);
	                acadblockmode.PortNum = portNum;
				}
                CurrentCatalogTemplate.CurrentFamily.GraphicMode = acadblockmode;
            }
            else if (m_newFamilyGeometryType == FamilyGeometryType.eCustomerPython)
            {
                CustomScriptMode scriptmode = new CustomScriptMode();
                scriptmode.ScriptPath = PythonPathTB.Text;
                // The script name comes from the Tag set by InitCustomScriptControl, not from the
                // file path; without a Tag the name stays at the new mode's default, and the
                // metadata lookup uses that.
                if (PythonPathTB.Tag != null)
                {
                    scriptmode.ScriptName = PythonPathTB.Tag.ToString();
                }

                PnP3dACPAdapter pcosAdapter = new PnP3dACPAdapter();
                PnP3dACPScript script = pcosAdapter.getMetaData(scriptmode.ScriptName);
                if (script != null)
                {
                    foreach (PnP3dACPParam pp in script.Params)
                    {
                        scriptmode.ScriptParams.Add(pp.ParamName);
                    }

	                if ( !CurrentCatalogTemplate.CurrentFamily.ClassName.Equals("ValveActuator") )
	                {
						scriptmode.PortNum = script.ConnPortNum;
	                }
                }

	            // Preview paths are kept only when a file exists there, so the "Optional"
	            // placeholder or a deleted file is saved as an empty string.
	            scriptmode.PreviewPath = System.IO.File.Exists(PreviewImagePathTB.Text) ? PreviewImagePathTB.Text : string.Empty;
	            scriptmode.DimPreviewPath = System.IO.File.Exists(DimPreviewImagePathTB.Text) ? DimPreviewImagePathTB.Text : string.Empty;

	            CurrentCatalogTemplate.CurrentFamily.GraphicMode = scriptmode;
            }
        }

        private void P3DGeometryRadioButton_Click(object sender, RoutedEventArgs e)
        {
            ShowP3DGeometryMode();
        }


        /// <summary>
        /// Shows the parametric panel, checks its radio button, rebuilds the preview list and
        /// records the geometry type. The panel must be visible before UpdateP3DPreviewList runs,
        /// because that method returns early while the panel is hidden.
        /// </summary>
        private void ShowP3DGeometryMode()
        {
            P3DGeometry.Visibility = System.Windows.Visibility.Visible;
            CustomerGeometry.Visibility = System.Windows.Visibility.Collapsed;
            CustomerPython.Visibility = System.Windows.Visibility.Collapsed;

            this.P3DGeometryRadioButton.IsChecked = true;
            this.CustomerGeometryRadioButton.IsChecked = false;
            this.CustomerPythonRadioButton.IsChecked = false;

            UpdateP3DPreviewList();

            this.m_newFamilyGeometryType = FamilyGeometryType.eP3DGeometry;
        }

        private void CustomerGeometryRadioButton_Click(object sender, RoutedEventArgs e)
        {
            ShowCustomerGeometryMode();
        }

        /// <summary>
        /// Shows the block panel and sizes the port key range from PortNumCombo, whose text must
        /// parse as an integer.
        /// </summary>
        private void ShowCustomerGeometryMode()
        {
            P3DGeometry.Visibility = System.Windows.Visibility.Collapsed;
            CustomerGeometry.Visibility = System.Windows.Visibility.Visible;
            CustomerPython.Visibility = System.Windows.Visibility.Collapsed;

            this.P3DGeometryRadioButton_Block.IsChecked = false;
            this.CustomerGeometryRadioButton_Block.IsChecked = true;
            this.CustomerPythonRadioButton_Block.IsChecked = false;

            int iPortNum = int.Parse(PortNumCombo.Text);
            this.UpdatePortIndexComboBox(iPortNum);

            this.m_newFamilyGeometryType = FamilyGeometryType.eCustomerGeometry;
        }

        private void CustomerPythonRadioButton_Click(object sender, RoutedEventArgs e)
        {
            ShowCustomerPythonGeometryMode();
        }

        /// <summary>
        /// Shows the custom script panel and reruns InitCustomScriptControl on the current path
        /// text; a placeholder or a missing file clears the script labels and sets the port range
        /// to 0.
        /// </summary>
        private void ShowCustomerPythonGeometryMode()
        {
            P3DGeometry.Visibility = System.Windows.Visibility.Collapsed;
            CustomerGeometry.Visibility = System.Windows.Visibility.Collapsed;
            CustomerPython.Visibility = System.Windows.Visibility.Visible;

            this.P3DGeometryRadioButton_Python.IsChecked = false;
            this.CustomerGeometryRadioButton_Python.IsChecked = false;
            this.CustomerPythonRadioButton_Python.IsChecked = true;

            this.m_newFamilyGeometryType = FamilyGeometryType.eCustomerPython;

	        InitCustomScriptControl(PythonPathTB.Text);
        }

        #region support p3d geometry mode
        //p3d mode data.
        public GraphicsThumbnailCollection GraphicsThumbnails
        {
            get
            {
                return m_graphicsThumbnailCollection;
            }
        }

        /// <summary>
        /// Backed directly by the check box, so an indeterminate box reads as false.
        /// </summary>
        public bool BeSpecifyScriptByName
        {
            get
            {
                return SpecifyGraphicByNameCB.IsChecked == true;
            }
            set
            {
                SpecifyGraphicByNameCB.IsChecked = value;
            }
        }

        /// <summary>
        /// Asks the adapter for the scripts of a part type and end type and sorts them with the
        /// default string comparer; without an adapter the result is an empty list.
        /// </summary>
        private List<string> GetScriptNames(string partType, string endType)
        {
            List<string> scriptNames = new List<string>();
            if (HelperUtils.ACPAdapter != null)
            {
                scriptNames = HelperUtils.ACPAdapter.getScripts(partType, endType);
                scriptNames.Sort();
            }

            return scriptNames;
        }

        /// <summary>
        /// Replaces the thumbnail collection with one entry per script name, each carrying the
        /// preview image, short tip, port count, parameter definition and parameter names. Without
        /// an adapter the old thumbnails stay. Any exception stops the loop, keeps the thumbnails
        /// added so far and shows no message.
        /// </summary>
        private void PreparePreviewImages(List<string> scriptNames)
        {
            try
            {
                if (HelperUtils.ACPAdapter == null)
                    return;

                m_graphicsThumbnailCollection.Clear();

                foreach (string scriptName in scriptNames)
                {
                    Bitmap image = HelperUtils.ACPAdapter.getPreviewImage(scriptName);
                    PnP3dACPScript script = HelperUtils.ACPAdapter.getMetaData(scriptName);

                    string name = script.Name;
                    string shortTip = script.ShortTip;

                    GraphicsThumbnail thumbnail = new GraphicsThumbnail();
                    thumbnail.ScriptName = name;
                    thumbnail.Image = HelperUtils.loadBitmap(image);
                    thumbnail.Description = shortTip;
                    thumbnail.PortCount = script.ConnPortNum;

                    // P3dParametricScript keeps the name used for the lookup, which
                    // InitGraphicUIInput and CollectGraphicData match against, while ScriptName
                    // holds the name from the metadata.
                    thumbnail.P3dParametricScript = scriptName;
                    thumbnail.P3dGeometryParamDefinition = HelperUtils.ACPAdapter.getCompoundMetaData(script.Params);

                    List<string> paramList = new List<string>();
                    foreach (PnP3dACPParam param in script.Params)
                    {
                        paramList.Add(param.ParamName);
                    }

                    thumbnail.ScriptParams = paramList;

                    m_graphicsThumbnailCollection.Add(thumbnail);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Picking a thumbnail sets the port key range to that script's port count; clearing the
        /// selection sets it to 0.
        /// </summary>
        private void P3dGraphicsThumbnail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GraphicsThumbnail thumbnail = P3dGraphicsThumbnailListBox.SelectedItem as GraphicsThumbnail;
            if (thumbnail != null)
            {
                this.UpdatePortIndexComboBox(thumbnail.PortCount);
            }
            else
            {
                this.UpdatePortIndexComboBox(0);
            }
        }

        /// <summary>
        /// Runs after the check box has toggled, so the port range comes from whichever source is
        /// now active: the selected thumbnail when unchecked, or the named script's metadata when
        /// checked. A missing selection or an unknown script gives 0 ports.
        /// </summary>
        private void SpecifyGraphicByNameCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!this.BeSpecifyScriptByName)
            {
                GraphicsThumbnail thumbnail = P3dGraphicsThumbnailListBox.SelectedItem as GraphicsThumbnail;
                int portCount = 0;
                if (thumbnail != null)
                {
                    portCount = thumbnail.PortCount;
                }

                this.UpdatePortIndexComboBox(portCount);
            }
            else
            {
                string scriptName = this.Plant3DShapeCB.SelectedItem as string;
                int portCount = 0;
                if (!string.IsNullOrEmpty(scriptName))
                {
                    PnP3dACPScript script = HelperUtils.ACPAdapter.getMetaData(scriptName);
                    if (script != null)
                    {
                        portCount = script.ConnPortNum;
                    }
                }

                this.UpdatePortIndexComboBox(portCount);
            }
        }

        /// <summary>
        /// Changes in the name list matter only while by-name mode is on.
        /// </summary>
        private void Plant3DShapeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.BeSpecifyScriptByName)
            {
                string scriptName = this.Plant3DShapeCB.SelectedItem as string;
                int portCount = 0;
                if (!string.IsNullOrEmpty(scriptName))
                {
                    PnP3dACPScript script = HelperUtils.ACPAdapter.getMetaData(scriptName);
                    if (script != null)
                    {
                        portCount = script.ConnPortNum;
                    }
                }

                this.UpdatePortIndexComboBox(portCount);
            }
        }
        #endregion

        #region support custom block path mode
        /// <summary>
        /// Accepts a drawing only when a configuration file named after it exists; for example,
        /// "valve.dwg" needs "valve.dwg.xml" beside it. The block list for the current port count
        /// is read from that file, then each block is exported into a temporary drawing as a trial.
        /// If any export throws, an error is shown and the path box keeps its old value.
        /// </summary>
        private void SelectDwgBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = Properties.Resources.IDS_DWG_FILE_SELECTION_DLG_TITLE;
            dlg.Filter = Properties.Resources.IDS_DLG_FILTER_DWGFILE + "|*.dwg";
            dlg.RestoreDirectory = true;
            dlg.ValidateNames = true;
            if (dlg.ShowDialog() == true)
            {
                string filePath = dlg.FileName;
                // check wether the xml configuration file exists.
                string partFilePath = filePath + ".xml";
                if (!System.IO.File.Exists(partFilePath))
                {
                    System.Windows.MessageBox.Show(Properties.Resources.IDS_DWG_FILE_SELECTION_DLG_ALERT);
                    return;
                }

				// The drawing runtime is set up before the exports below use it.
				HelperUtils.InitACADRuntime();

                if (GetPreviewAndBlocklist(filePath))
                {
                    // All blocks go into one temporary file named by this Guid, and that file is
                    // removed afterwards whether or not the exports succeeded.
                    string tempFamilyDwgGuid = Guid.NewGuid().ToString();
                    string tempFamilyDwgPath = System.IO.Path.GetTempPath();

                    bool bSucceed = true;
                    foreach (string blockName in m_blockNames)
                    {
                        try
                        {
                            HelperUtils.GenerateFamilyDwgFile(tempFamilyDwgGuid, filePath, blockName, Guid.NewGuid().ToString(), tempFamilyDwgPath);
                        }
                        catch (Exception exp)
                        {
                            bSucceed = false;
                            System.Windows.MessageBox.Show(Properties.Resources.IDS_DWG_FILE_SELECTION_INVALID + exp.Message);
                            break;
                        }
                    }

                    string tempDwgFile = System.IO.Path.Combine(tempFamilyDwgPath, tempFamilyDwgGuid + ".dwg");
                    if (System.IO.File.Exists(tempDwgFile))
                    {
                        System.IO.File.Delete(tempDwgFile);
                    }

                    if (!bSucceed)
                        return;

                    DwgFilePathTB.Text = filePath;
                }
                }
        }

        // read preview png and block name list section from dwg xml configuration file.
        private bool GetPreviewAndBlocklist(string dwgFilePath)
        {
            // A missing or empty path returns false and leaves the block list and preview path
            // unchanged.
            if (string.IsNullOrEmpty(dwgFilePath) || !System.IO.File.Exists(dwgFilePath))
            {
                return false;
            }

            // read preview png and block name list section from dwg xml configuration file.
            int portNum;
            // An unparsable port count becomes 0, so only blocks declared with 0 ports can match.
            int.TryParse(PortNumCombo.Text, out portNum);
            // From here on, the previous block list and preview are discarded even if the
            // configuration turns out to be invalid.
            m_blockNames = new List<string>();
            m_blockPreviewImagePath = null;

            string outputPath = System.IO.Path.GetDirectoryName(dwgFilePath);
            string configFilePath = dwgFilePath + ".xml";
            // Without a configuration file the method still returns true, with an empty block list
            // and no preview.
            if (System.IO.File.Exists(configFilePath))
            {
                BlockInfoCollection blockInfoCollection = BlockInfoCollection.FromXml(configFilePath);
                if (blockInfoCollection == null)
                {
                    return false;
                }

                // Keeps the blocks whose port count equals the chosen one, and the first kept
                // block whose image file exists beside the drawing supplies the preview. With
                // three blocks of 2, 2 and 4 ports and a port count of 2, the first two are kept.
                for (int i = 0; i < blockInfoCollection.Count; i++)
                {
                    BlockDescription desc = blockInfoCollection[i];
                    if (desc.portCnt == portNum)
                    {
                        m_blockNames.Add(desc.name);
                        if (String.IsNullOrEmpty(m_blockPreviewImagePath))
                        {
                            string imageFilePath = outputPath + "\\" + desc.imageName;
                            if (System.IO.File.Exists(imageFilePath))
                            {
                                m_blockPreviewImagePath = imageFilePath;
                            }
                        }
                    }
                }

                // No block for this port count rejects the drawing with a message and returns
                // false.
                if (m_blockNames.Count == 0)
                {
                    // give up saving path.
                    System.Windows.MessageBox.Show(Properties.Resources.IDS_DWG_FILE_SELECTION_INVALID_PORTNUM);
                    return false;
                }
            }

            // set preview image.
            if (m_blockPreviewImagePath != null)
            {
				BlockPreviewImageHolder.Visibility = Visibility.Collapsed;
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(m_blockPreviewImagePath);
                BlockPreviewImage.Source = HelperUtils.loadBitmap(bitmap);
                BlockPreviewImage.Visibility = Visibility.Visible;
            }

            return true;
        }

        /// <summary>
        /// When the port number box loses focus, the block list is read again for the new count,
        /// the text is clamped to 0 through PortMaxNum, and the port key range is updated. "150"
        /// becomes 100, "-3" becomes 0, and non-numeric text becomes 0 through the catch.
        /// </summary>
        private void PortNumCombo_OnLostFocus(object sender, RoutedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox != this.PortNumCombo)
            {
                return;
            }

            // Ignored until the combo box is loaded, so focus changes during window construction
            // do nothing.
            if (!comboBox.IsLoaded)
            {
                return;
            }

            GetPreviewAndBlocklist(DwgFilePathTB.Text);

            int portCount = 0;
            try
            {
                portCount = Int32.Parse(comboBox.Text);
                if (portCount <= 0)
                    portCount = 0;
                else if (portCount > PortMaxNum)
                    portCount = PortMaxNum;

                comboBox.Text = portCount.ToString();
                UpdatePortIndexComboBox(portCount);
            }
            catch
            {
                UpdatePortIndexComboBox(portCount);
                comboBox.Text = portCount.ToString();
            }
        }
        #endregion

        #region support custom python mode
        /// <summary>
        /// Opens a picker for compiled scripts and hands the chosen path to
        /// InitCustomScriptControl, which checks it.
        /// </summary>
        private void SelectPytonBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = Properties.Resources.IDS_SCRIPT_FILE_SELECTION_DLG_TITLE;
            dlg.Filter = Properties.Resources.IDS_DLG_FILTER_SCRIPTFILE + "|*.pyc";
            dlg.ValidateNames = true;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == true)
            {
                string filePath = dlg.FileName;

		        InitCustomScriptControl(filePath);
            }
        }

	    /// <summary>
	    /// Checks a compiled script path with GetCustomPytonInfo. On success it stores the script
	    /// name in PythonPathTB.Tag, shows the path, port count and comma-joined parameter names,
	    /// and sets the primary end type from the script group; parameters A, B and C show as
	    /// "A,B,C" after the trailing comma is trimmed. On failure the path, Tag and labels are
	    /// cleared and the port range drops to 0.
	    /// </summary>
	    private void InitCustomScriptControl(string pycFilePath)
	    {
			string strPcosScript  = string.Empty;
			string strPrimaryEndType = string.Empty;
			if (GetCustomPytonInfo(pycFilePath, ref strPcosScript, ref strPrimaryEndType) )
            {
                PythonPathTB.Tag      = strPcosScript;
                PythonPathTB.Text     = pycFilePath;
                PnP3dACPAdapter pcosAdapter = new PnP3dACPAdapter();
                PnP3dACPScript pcosScript   = pcosAdapter.getMetaData(strPcosScript);

                if (pcosScript != null)
                {
                    PortNumLbl.Content    = pcosScript.ConnPortNum;
		            // The port count is also written into the current family's graphic mode right
		            // away, not only at save time.
		            CurrentCatalogTemplate.CurrentFamily.GraphicMode.PortNum = pcosScript.ConnPortNum;
                    UpdatePortIndexComboBox(pcosScript.ConnPortNum);

                    char separator = ',';
                    string strParam = string.Empty;
                    foreach (PnP3dACPParam pp in pcosScript.Params)
                    {
                        strParam = strParam + pp.ParamName + separator;
                    }
                    strParam = strParam.TrimEnd(separator);
                    ParametersLbl.Content = strParam;
                }

				// Setting this text raises PrimaryEndTypeCB_TextChanged, which updates port 1 and
				// the family name.
				PrimaryEndTypeComboBox.Text = strPrimaryEndType;
            }
            else
            {
                PythonPathTB.Tag = null;
                PythonPathTB.Text = string.Empty;

                PortNumLbl.Content          = string.Empty;
                ParametersLbl.Content       = string.Empty;

                this.UpdatePortIndexComboBox(0);
            }
	    }

	    /// <summary>
	    /// Checks that a compiled script sits in the CustomScripts folder of the common content
	    /// path, directly or in its __pycache__ subfolder, and that the folder holds the script's
	    /// XML description and ScriptGroup.xml. On success, scriptName is replaced by the Name
	    /// attribute from the description, and mainEndType by the first port end type in the group
	    /// file. A missing file or configuration returns false silently; the other failures show a
	    /// message first.
	    /// </summary>
	    private bool GetCustomPytonInfo(string pycFilePath, ref string scriptName, ref string mainEndType)
	    {
		    if ( !File.Exists(pycFilePath) )
	            return false;

		    // check whether the pyc file is in correct path of catalog builder.
		    string dir = Path.GetDirectoryName(pycFilePath);
		    // A compiled file in a __pycache__ subfolder is judged by the folder above it.
		    if ( dir.EndsWith("__pycache__", StringComparison.Ordinal ) )
		    {
			    dir = Path.GetDirectoryName(dir);
		    }

		    scriptName = Path.GetFileNameWithoutExtension(pycFilePath);
		    // Strips an interpreter tag such as ".cpython-37": "valve.cpython-37.pyc" gives
		    // "valve.cpython-37" and then "valve".
		    if( Regex.IsMatch (scriptName, "\\.cpython-\\d+") )
		    {
			    scriptName = Path.GetFileNameWithoutExtension(scriptName);
		    }

		    PnP3dContentConfig cfgMgr = PnP3dContentConfig.GetInstance();
		    if ( cfgMgr == null )
		    {
			    return false;
		    }

		    string strScriptPath = Path.Combine(cfgMgr.CPackCommon.Path, "CustomScripts");
		    // The folder must equal the expected path exactly, compared as an ordinal,
		    // case-sensitive string.
		    if ( !dir.Equals(strScriptPath) )
		    {
                System.Windows.MessageBox.Show(Properties.Resources.IDS_SCRIPT_FILE_SELECTION_DLG_INVALID_PATH);
			    return false;
		    }

		    string strScriptFileName = Path.Combine(strScriptPath, scriptName) + ".xml";
		    if ( !File.Exists(strScriptFileName) )
		    {
                System.Windows.MessageBox.Show(Properties.Resources.IDS_SCRIPT_FILE_SELECTION_DLG_INVALID_SCRIPT);
                return false;
            }

		    string strScriptGroupFile = Path.Combine(strScriptPath, "ScriptGroup.xml");
		    if ( !File.Exists(strScriptGroupFile) )
		    {
                System.Windows.MessageBox.Show(Properties.Resources.IDS_SCRIPT_FILE_SELECTION_DLG_INVALID_SCRIPT);
                return false;
            }

		    XmlDocument doc = new XmlDocument();
		    doc.Load(strScriptFileName);

		    // Only the first Script element with a Name attribute under the root ArrayOfScript is
		    // used.
		    string sName = "/ArrayOfScript/Script[@Name]";
		    XmlNode node = doc.SelectSingleNode(sName);
		    if ( node == null )
		    {
                System.Windows.MessageBox.Show(Properties.Resources.IDS_SCRIPT_FILE_SELECTION_DLG_INVALID_SCRIPT);
                return false;
            }

		    XmlAttribute attribute = node.Attributes["Name"];
		    if ( attribute == null )
		    {
                System.Windows.MessageBox.Show(Properties.Resources.IDS_SCRIPT_FILE_SELECTION_DLG_INVALID_SCRIPT);
                return false;
            }

		    scriptName = attribute.Value;

            // "BV" is the fallback when the group file has no FirstPortEndtypes element or that
            // element is empty.
            mainEndType = "BV";
            XmlDocument doc2 = new XmlDocument();
		    doc2.Load(strScriptGroupFile);

		    string sEndType = "/ScriptInfo/ScriptGroup/FirstPortEndtypes";
		    XmlNode node2 = doc2.SelectSingleNode(sEndType);
		    if ( node2 != null )
		    {
			    mainEndType = String.IsNullOrEmpty(node2.InnerText) ? "BV" : node2.InnerText;
		    }

            return true;
	    }
        #endregion

        #region support common properties of preview
        /// <summary>
        /// Loading the picked file into a bitmap doubles as a check: a file that fails to load
        /// shows an error and clears the path box, so CollectGraphicData saves no preview.
        /// </summary>
        private void SelectPreviewImageBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = Properties.Resources.IDS_PREVIEW_FILE_SELECTION_DLG_TITLE;
            dlg.Filter = Properties.Resources.IDS_DLG_FILTER_IMAGEFILE + "|*.png";
            dlg.ValidateNames = true;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == true)
            {
                string filePath = dlg.FileName;

                if (System.IO.File.Exists(filePath))
                {
					PreviewImagePathTB.Text = filePath;

                    PreviewImageHolder.Visibility = Visibility.Collapsed;
                    try
                    {
                        System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(filePath);
                        PreviewImage.Source = HelperUtils.loadBitmap(bitmap);
                        PreviewImage.Visibility = Visibility.Visible;
                    }
                    catch (Exception)
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.IDS_INVALID_PNG_FILE);
                        PreviewImagePathTB.Text = string.Empty;
                    }
                }
            }
        }

		/// <summary>
		/// Same flow as the preview picker, for the dimension preview image and its own controls.
		/// </summary>
		private void SelectDimPreviewImageBtn_Click(object sender, RoutedEventArgs e)
		{
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = Properties.Resources.IDS_PREVIEW_FILE_SELECTION_DLG_TITLE;
            dlg.Filter = Properties.Resources.IDS_DLG_FILTER_IMAGEFILE + "|*.png";
            dlg.ValidateNames = true;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == true)
            {
                string filePath = dlg.FileName;

                if (System.IO.File.Exists(filePath))
                {
					DimPreviewImagePathTB.Text = filePath;

                    DimPreviewImageHolder.Visibility = Visibility.Collapsed;
                    try
                    {
                        System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(filePath);
                        DimPreviewImage.Source = HelperUtils.loadBitmap(bitmap);
                        DimPreviewImage.Visibility = Visibility.Visible;
                    }
                    catch (Exception)
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.IDS_INVALID_PNG_FILE);
					    DimPreviewImagePathTB.Text = string.Empty;
                    }
                }
			}
		}
        #endregion

        #endregion

        #region Navigation Panel update

        private void Category_Checked(object sender, RoutedEventArgs e)
        {
            // Fires for each category button change; the unchecked half of a switch is ignored, so
            // only the newly checked button's Tag becomes the category.
            ToggleButton aRadioButton = sender as ToggleButton;

            // it is a reaction of check events. ignore UnChecked
            if (aRadioButton.IsChecked == false)
                return;

            // Category Name
            string curCategory = (string)aRadioButton.Tag;

            //assign current Category.
            m_curCategory = curCategory;
            // The tree is rebuilt before the component list is reloaded; the reload selects the
            // first component, which reaches ComponetComboBox_SelectionChanged as a non-manual
            // change.
            InitNavigationPanel(curCategory);

            ReloadItems(ComponetComboBox, "PnPClassName", PropertiesLists.ComponentList(m_curCategory));
        }

        // update for  listing view and tiled view
        private void UpdateGroupView(string Category, string ClassName)
        {
            // Both group views get the same collection for the category and class.
            FamilyCollection families = CurrentCatalogTemplate.Template.FindFamilies(Category, ClassName);
            this.GroupTileView_LB.ItemsSource = families;
            this.GroupListView_LV.ItemsSource = families;
        }

        // update tree 
        public void ReInitNavigationPanel()
        {
            // Clearing family nodes under the skip flag keeps CategoryTreeView_SelectedItemChanged
            // from reacting while a selected family node disappears.
            this.bSkipItemChange = true;
            foreach (object obj in this.CategoryTreeRoot.Items)
            {
                TreeViewItem cate = obj as TreeViewItem;
                cate.Items.Clear();
            }
            this.bSkipItemChange = false;
 
			bool bUpdated = false;
			foreach ( object obj in this.CategoryTreeRoot.Items )
			{
                TreeViewItem cate = obj as TreeViewItem;
				string className = cate.Header.ToString();
				// Class nodes are refilled from the template by their header text, with an empty
				// category argument. A node whose family Guid equals the current family's is
				// selected, and the selection handler then opens it.
				foreach (FamilyTemplate family in CurrentCatalogTemplate.Template.FindFamilies("", className))
				{
					TreeViewItem childItem = new TreeViewItem();
					childItem.Header = family.PartFamilyName;
					childItem.Tag = "Family" + family.Guid;
					childItem.Selected += new RoutedEventHandler(familyItem_Selected);
					childItem.Unselected += new RoutedEventHandler(familyItem_Unselected);
					cate.Items.Add(childItem);

					if (family.Guid == CurrentCatalogTemplate.CurrentFamily.Guid)
					{
						childItem.IsSelected = true;
						bUpdated = true;
					}
				}
			}

			// When no current family was found among the nodes, the default class node is selected
			// again, or the root if the root is the selected node. Deselecting first under the
			// skip flag makes the following select a real change, so the selection handler runs
			// and refreshes the view even when the node was already selected.
			if (!bUpdated)
			{
				if ( !this.CategoryTreeRoot.IsSelected)
				{
                    foreach (TreeViewItem item in this.CategoryTreeRoot.Items)
                    {
                        if (DefaultClassName == item.Header.ToString())
                        {
                            if (item.IsSelected)
                            {
                                this.bSkipItemChange = true;
                                item.IsSelected = false;
                                this.bSkipItemChange = false;
                            }

                            item.IsSelected = true;
                        }
                    }
				}
				else
				{
					this.bSkipItemChange = true;
					this.CategoryTreeRoot.IsSelected = false;
					this.bSkipItemChange = false;

					this.CategoryTreeRoot.IsSelected = true;
				}
			}

			// refresh the number of each category
            RefreshCategoryNum();
		}

        /// <summary>
        /// Updates the family count badge of every category.
        /// </summary>
        private void RefreshCategoryNum()
        {
            List<string> categorys = PropertiesLists.Categories.ToList();
            foreach (string category in categorys)
            {
                RefreshCategoryNum(category);
            }
        }

        /// <summary>
        /// Adds up the families of each class in the category and shows the sum on that category's
        /// badge, or an empty badge when the sum is 0. Categories with no badge here are counted
        /// but not shown.
        /// </summary>
        private void RefreshCategoryNum(string category)
        {
            int iNum = 0;
            List<string> componentList = PropertiesLists.ComponentList(category).ToList();
            foreach (string component in componentList)
            {
                FamilyCollection families = CurrentCatalogTemplate.Template.FindFamilies(category, component);
                iNum += families.Count;
            }

            if ("Fittings" == category)
            {
                if (iNum > 0)
                {
                    this.FittingsNumTB.Text = iNum.ToString();
                }
                else
                {
                    this.FittingsNumTB.Text = "";
                }
            }
            else if ("Flanges" == category)
            {
                if (iNum > 0)
                {
                    this.FlangesNumTB.Text = iNum.ToString();
                }
                else
                {
                    this.FlangesNumTB.Text = "";
                }
            }
            else if ("Fasteners" == category)
            {
                if (iNum > 0)
                {
                    this.FastenersNumTB.Text = iNum.ToString();
                }
                else
                {
                    this.FastenersNumTB.Text = "";
                }
            }
            else if ("Miscellaneous" == category)
            {
                if (iNum > 0)
                {
                    this.MiscellaneousNumTB.Text = iNum.ToString();
                }
                else
                {
                    this.MiscellaneousNumTB.Text = "";
                }
            }
            else if ("Olets" == category)
            {
                if (iNum > 0)
                {
                    this.OletsNumTB.Text = iNum.ToString();
                }
                else
                {
                    this.OletsNumTB.Text = "";
                }
            }
            else if ("Pipes" == category)
            {
                if (iNum > 0)
                {
                    this.PipesNumTB.Text = iNum.ToString();
                }
                else
                {
                    this.PipesNumTB.Text = "";
                }
            }
            else if ("Valves and Operators" == category)
            {
                if (iNum > 0)
                {
                    this.VONumTB.Text = iNum.ToString();
                }
                else
                {
                    this.VONumTB.Text = "";
                }
            }
            else if ("Instruments" == category)
            {
                if (iNum > 0)
                {
                    this.InstrumentsNumTB.Text = iNum.ToString();
                }
                else
                {
                    this.InstrumentsNumTB.Text = "";
                }
            }
        }

        /// <summary>
        /// Rebuilds the tree for one category: one expanded class node per component, tagged
        /// "Class", with one child per family tagged "Family" plus its Guid. At the end the root is
        /// deselected and selected again, so the selection handler runs every time and shows the
        /// category's group view.
        /// </summary>
        private void InitNavigationPanel(string category)
        {
            //To remove all items from class item expand node.
            this.CategoryTreeRoot.Items.Clear();

            List<string> componentList = PropertiesLists.ComponentList(category).ToList();
            foreach (string component in componentList)
            {
                TreeViewItem classItem = new TreeViewItem();
                classItem.Header = component;
                classItem.Tag = "Class";
                classItem.Selected += new RoutedEventHandler(classItem_Selected);
				classItem.Unselected += new RoutedEventHandler(classItem_Unselected);
                CategoryTreeRoot.Items.Add(classItem);

                FamilyCollection familyItems = CurrentCatalogTemplate.Template.FindFamilies(category, component);
                foreach (FamilyTemplate family in familyItems)
                {
                    TreeViewItem childItem = new TreeViewItem();
                    childItem.Header = family.PartFamilyName;
                    childItem.Tag = "Family" + family.Guid;
                    childItem.Selected += new RoutedEventHandler(familyItem_Selected);
                    childItem.Unselected += new RoutedEventHandler(familyItem_Unselected);
                    classItem.Items.Add(childItem);
                }

                classItem.IsExpanded = true;
            }

            this.CategoryTreeRoot.IsExpanded = true;
            if (this.CategoryTreeRoot.IsSelected)
            {
                this.CategoryTreeRoot.IsSelected = false;
            }
            this.CategoryTreeRoot.IsSelected = true;
        }

        private void CategoryTreeRoot_Selected(object sender, RoutedEventArgs e)
        {
            // To prevent event bubble
            if (this.CategoryTreeView.SelectedItem == sender)
            {
                // Selected bubbles up from child nodes, so the sender check gives the group menu
                // only to the node that is actually selected.
                TreeViewItem item = sender as TreeViewItem;
                item.ContextMenu = this.Resources["GroupNodeMenu"] as ContextMenu;
            }
        }

        private void CategoryTreeRoot_Unselected(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            // The menu is removed again on unselect, so only the selected node offers one.
            item.ContextMenu = null;
        }

        private void classItem_Selected(object sender, RoutedEventArgs e)
        {
            // To prevent event bubble
            if (this.CategoryTreeView.SelectedItem == sender)
            {
                TreeViewItem item = sender as TreeViewItem;
                item.ContextMenu = this.Resources["GroupNodeMenu"] as ContextMenu;
            }
        }

        private void classItem_Unselected(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            item.ContextMenu = null;
        }

        private void familyItem_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;

            // Family nodes are leaves, so they get the family menu without a sender check.
            item.ContextMenu = this.Resources["FamilyNodeMenu"] as ContextMenu;
        }

        private void familyItem_Unselected(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            item.ContextMenu = null;
        }

		/// <summary>
		/// Makes the family with the given Guid current by copying it from the template into
		/// CurrentFamily. An empty Guid clears the current family, the same Guid is left as it is,
		/// and a Guid not in the template returns false without changing anything.
		/// </summary>
		private bool ResetCurrentFamily(string familyGuid)
		{
			if ( String.IsNullOrEmpty(familyGuid) )
			{
                                CurrentCatalogTemplate.CurrentFamily.Guid = null;
                        }
			else if ( familyGuid != CurrentCatalogTemplate.CurrentFamily.Guid)
			{
                                FamilyTemplate currentFamily = CurrentCatalogTemplate.Template.FindFamily(familyGuid);
                                if (currentFamily != null)
                                {
                                        CurrentCatalogTemplate.CurrentFamily.TotalCopy(currentFamily);
                                }
				else
				{
					return false;
				}
			}

			return true;
		}

        private void CategoryTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.bSkipItemChange)
                return;

            TreeViewItem item = this.CategoryTreeView.SelectedItem as TreeViewItem;
            if (item == null)
                return;

			bool bFamily = false;
			string strGuid = null;

			// Family nodes carry "Family" plus the Guid in their Tag; other nodes are compared
			// with "Category" and "Class" further down.
			string strCategory = item.Tag.ToString();
			if ( strCategory.Length >= "Family".Length && strCategory.Substring(0, "Family".Length) == "Family" )
			{
				bFamily = true;

				strGuid = strCategory.Substring("Family".Length, strCategory.Length - "Family".Length);
			}

			// Selecting the node of the family already being edited skips the save and reload and
			// only switches to family view.
			if ( bFamily && strGuid.Equals(CurrentCatalogTemplate.CurrentFamily.Guid) )
			{
                //TreeView reset  select item as current family, don't reset it from template file again, otherwise when the mouse double  click the same item can't fresh listing view and tiled view
                if ( ViewState != MainAreaType.eFamilyView)
				{
                    ViewState = MainAreaType.eFamilyView;
				}
				ShowMainArea();
				return;
			}

			// Any current family is written back before the selection moves, so its edits stay in
			// the template.
			if ( !string.IsNullOrEmpty(CurrentCatalogTemplate.CurrentFamily.Guid) )
	        {
		        SaveBeforeCutover();
	        }

			if (bFamily )
            {
                TreeViewItem parentItem = item.Parent as TreeViewItem;
                // The parent class node's header becomes the default class for new families.
                DefaultClassName = parentItem.Header.ToString();

				if ( !String.IsNullOrEmpty(strGuid) && strGuid != CurrentCatalogTemplate.CurrentFamily.Guid )
				{
					ResetCurrentFamily(strGuid);
				}

                ViewState = MainAreaType.eFamilyView;
				ShowMainArea();
			}
			else 
			{
				// For the category root, the first class node supplies the default class; a root
				// with no class nodes leaves it unchanged.
				if ( strCategory == "Category" )
				{
					if ( item.HasItems )
					{
						TreeViewItem item2 = item.Items[0] as TreeViewItem;
						DefaultClassName = item2.Header.ToString();
					}
				}
				else if ( strCategory == "Class" )
				{
					DefaultClassName = item.Header.ToString();
				}

                // The group views have no current family until a tile or row is picked.
                CurrentCatalogTemplate.CurrentFamily.Guid = null;
				RefreshGroupView();

                // The disabled view button marks the group view shown last; family view only hides
                // the buttons, so the user's list or tile choice survives the change of node.
                if (!ListViewButton.IsEnabled && TiledViewButton.IsEnabled)
                {
                    ViewState = MainAreaType.eGroupListView;
                }
                else
                {
                    ViewState = MainAreaType.eGroupTileView;
                }
                ShowMainArea();
			}
        }

        /// <summary>
        /// Applies the search by trying one family field at a time in enum order, refreshing the
        /// filter each time, and stops at the first field that leaves at least one item in the tile
        /// list. With an empty search, the class name pass accepts everything and stops at once.
        /// Searching "150" where no class name, description or end type matches but a pressure
        /// class does stops at the pressure class pass; if no field matches, the gasket standard
        /// pass stays in force with an empty view.
        /// </summary>
        private void RefreshGroupView()
        {
            // Selections are cleared first, so the refreshed views start without a picked family.
            this.GroupTileView_LB.SelectedItem = null;
            this.GroupListView_LV.SelectedItem = null;

	        if ( null != GroupListDataView )
	        {
                // className
                this.m_SearchProppertyType = SearchProppertyType.eClassName;
				GroupListDataView.View.Refresh();

                // longDesc
                if (this.GroupTileView_LB.Items.Count < 1)
                {
                    this.m_SearchProppertyType = SearchProppertyType.eFamilyLongDesc;
                    GroupListDataView.View.Refresh();
                }
                else
                {
                    return;
                }

                // shortDesc
                if (this.GroupTileView_LB.Items.Count < 1)
                {
                    this.m_SearchProppertyType = SearchProppertyType.eShortDesc;
                    GroupListDataView.View.Refresh();
                }
                else
                {
                    return;
                }

                // primaryEndType
                if (this.GroupTileView_LB.Items.Count < 1)
                {
                    this.m_SearchProppertyType = SearchProppertyType.ePrimaryEndType;
				    GroupListDataView.View.Refresh();
                }
                else
                {
                    return;
                }

                // pressureClass
                if (this.GroupTileView_LB.Items.Count < 1)
                {
                    this.m_SearchProppertyType = SearchProppertyType.ePrimaryPressureClass;
                    GroupListDataView.View.Refresh();
                }
                else
                {
                    return;
                }

                // schedule
                if (this.GroupTileView_LB.Items.Count < 1)
                {
                    this.m_SearchProppertyType = SearchProppertyType.ePrimarySchedule;
                    GroupListDataView.View.Refresh();
                }
                else
                {
                    return;
                }

                // facing
                if (this.GroupTileView_LB.Items.Count < 1)
                {
                    this.m_SearchProppertyType = SearchProppertyType.ePrimaryFacing;
                    GroupListDataView.View.Refresh();
                }
                else
                {
                    return;
                }

                // flangeStandard
                if (this.GroupTileView_LB.Items.Count < 1)
                {
                    this.m_SearchProppertyType = SearchProppertyType.ePrimaryFlangeStd;
                    GroupListDataView.View.Refresh();
                }
                else
                {
                    return;
                }

                // material
                if (this.GroupTileView_LB.Items.Count < 1)
                {
                    this.m_SearchProppertyType = SearchProppertyType.eMaterial;
                    GroupListDataView.View.Refresh();
                }
                else
                {
                    return;
                }

                // materialCode
                if (this.GroupTileView_LB.Items.Count < 1)
                {
                    this.m_SearchProppertyType = SearchProppertyType.eMaterialCode;
                    GroupListDataView.View.Refresh();
                }
                else
                {
                    return;
                }

                // gasketStd
                if (this.GroupTileView_LB.Items.Count < 1)
                {
                    this.m_SearchProppertyType = SearchProppertyType.ePrimaryGasketStd;
                    GroupListDataView.View.Refresh();
                }
                else
                {
                    return;
                }
            }
        }
        #endregion

        #region support port info mode
		/// <summary>
		/// Adds one item per port, numbered 1 to 100; UpdatePortIndexComboBox later hides those
		/// above the current port count.
		/// </summary>
		private void InitPortIndexComboBox()
		{
			for ( int i = 1; i <= PortMaxNum; i++ )
			{
				ComboBoxItem cbi = new ComboBoxItem();
				cbi.Content = i;
				this.PortKeyComboBox.Items.Add(cbi);
			}

			SetPortKey(-1);
		}

		/// <summary>
		/// Rebuilds all 100 entries from scratch with the primary end type and empty strings,
		/// dropping any earlier port data.
		/// </summary>
		private void InitPortDictionary()
		{
			m_PortInfoDictionary.Clear();

			for ( int i = 1; i <= PortMaxNum; i++ )
			{
				PortProperty property = new PortProperty();
				property.EndType = PrimaryEndTypeComboBox.Text;
				property.Facing = string.Empty;
                property.PressureClass = string.Empty;
				property.FlangeStd = string.Empty;
				property.Schedule = string.Empty;
				property.GasketStd = string.Empty;

				m_PortInfoDictionary.Add(i, property);
			}
		}

		/// <summary>
		/// Resets the ports to defaults and then lays the family's saved ports over them in order
		/// from key 1. With the global override on, the pressure class and schedule defaults come
		/// from the category settings table for the family's unit; facing, flange standard and
		/// gasket standard default to empty.
		/// </summary>
		private void InitPortDictionary(FamilyTemplate family)
		{
			string strFacingDefault = string.Empty;
            string strPressureClassDefault = string.Empty;
			string strFlangeStdDefault = string.Empty;
			string strScheduleDefault = string.Empty;
			string strGasketStdDefault = string.Empty;

			if ( StaticGlobalSetting.GlobalSettingInfo.BOverrideDefaultValue )
			{
				Units unit = Units.eUnit_Imperial;
				string strUnit = family.Unit;
				if ( strUnit == "in" )
				{
					unit = Units.eUnit_Imperial;
				}
				else if ( strUnit == "mm" )
				{
					unit = Units.eUnit_Metric;
				}
                DataTable dataTable = StaticGlobalSetting.FindCategorySettingTable(family.Category, unit);
				if ( dataTable != null )
				{
					foreach ( DataRow dr in dataTable.Rows )
					{
						if ( String.Compare(dr["Property"].ToString(), "PressureClass", StringComparison.Ordinal) == 0 )
						{
                            strPressureClassDefault = dr["Value"].ToString();
						}
						else if ( String.Compare(dr["Property"].ToString(), "Schedule", StringComparison.Ordinal) == 0 )
						{
							strScheduleDefault = dr["Value"].ToString();
						}
					}
				}
			} 

			// init valid ports of all
			for ( int i = 1; i <= PortMaxNum; i++ )
			{
				// EndType is not part of this reset, so ports beyond the family's saved list keep
				// the end type they held before.
				this.m_PortInfoDictionary[i].Facing = strFacingDefault;
                this.m_PortInfoDictionary[i].PressureClass = strPressureClassDefault;
				this.m_PortInfoDictionary[i].FlangeStd = strFlangeStdDefault;
				this.m_PortInfoDictionary[i].Schedule = strScheduleDefault;
				this.m_PortInfoDictionary[i].GasketStd = strGasketStdDefault;
			}

			// Saved ports are matched by position: the first saved entry goes to port 1, the
			// second to port 2, and so on.
			int portKey = 1;
			foreach ( PortProperty property in family.OptionalProperties.PortProps )
			{
				this.m_PortInfoDictionary[portKey].EndType = property.EndType;
				this.m_PortInfoDictionary[portKey].Facing = property.Facing;
                this.m_PortInfoDictionary[portKey].PressureClass = property.PressureClass;
				this.m_PortInfoDictionary[portKey].FlangeStd = property.FlangeStd;
				this.m_PortInfoDictionary[portKey].Schedule = property.Schedule;
				this.m_PortInfoDictionary[portKey].GasketStd = property.GasketStd;

				portKey++;
			}
		}

		/// <summary>
		/// Called when selection changed.
		/// </summary>
		private void InitPortUIInput(FamilyTemplate family)
        {
			// init dictionary
			InitPortDictionary(family);

			// init the max port key
			UpdatePortIndexComboBox(family.PortCount);

			// init port key
			if ( family.PortCount > 0 )
			{
				SetPortKey(1);
			}
			else
			{
				SetPortKey(-1);
			}
			// The controls are filled for m_CurrentPortKey as it stands after SetPortKey; a key
			// outside 1 to 100 clears them.
			InitPortPropControls(m_CurrentPortKey);
        }

		/// <summary>
		/// Selects a 1-based port key in the combo box and enables the port end type box for every
		/// port except port 1, whose end type follows the primary one. For -1 only the selection is
		/// cleared; m_CurrentPortKey is then set to 0 by PortKeyComboBox_SelectionChanged when the
		/// change reaches it on a loaded box.
		/// </summary>
		private void SetPortKey(int portKey)
		{
			if ( portKey == -1 )
			{
				this.PortKeyComboBox.SelectedItem = null;
			}
			else
			{
				// Setting SelectedIndex can raise PortKeyComboBox_SelectionChanged, which first
				// saves the controls into the entry of the port shown before.
				this.PortKeyComboBox.SelectedIndex = portKey - 1;
				m_CurrentPortKey = portKey;

				if ( 1 == m_CurrentPortKey )
		        {
			        this.PortEndTypeComboBox.IsEnabled = false;
		        }
		        else
		        {
			        this.PortEndTypeComboBox.IsEnabled = true;
		        }
			}
		}

		/// <summary>
		/// Shows one port's stored values in the port controls; a key outside 1 to PortMaxNum, such
		/// as 0 or -1, empties them.
		/// </summary>
		private void InitPortPropControls(int portKey)
		{
			if ( portKey < 1 || portKey > PortMaxNum )
			{
				PortEndTypeComboBox.Text = "";
				PortPressureTB.Text  = "";
				PortScheduleTB.Text = "";
				PortFacingComboBox.Text = "";
				PortFlangeStdTB.Text = "";
				PortGasketStdTB.Text = "";
			}
			else
			{
				PortEndTypeComboBox.Text = m_PortInfoDictionary[portKey].EndType;
				PortPressureTB.Text  = m_PortInfoDictionary[portKey].PressureClass;
				PortScheduleTB.Text = m_PortInfoDictionary[portKey].Schedule;
				PortFacingComboBox.Text = m_PortInfoDictionary[portKey].Facing;
				PortFlangeStdTB.Text = m_PortInfoDictionary[portKey].FlangeStd;
				PortGasketStdTB.Text = m_PortInfoDictionary[portKey].GasketStd;
			}
		}

        /// <summary>
        /// Called when we save family.
        /// </summary>
		private void CollectPortProps()
		{
			// Writes the port controls into the entry of the port shown, so it must run before
			// m_CurrentPortKey changes; nothing is saved while no port is shown.
			int portKey = m_CurrentPortKey;
			if ( portKey <= 0 || portKey > PortMaxNum )
				return;

			string strEndType = string.Empty;
            string strPressureClass = string.Empty;
			string strFlangeStd = string.Empty;
			string strSchedule = string.Empty;
			string strFacing = string.Empty;
			string strGasketStd = string.Empty;

			strEndType = PortEndTypeComboBox.Text;
            strPressureClass = PortPressureTB.Text;
			strSchedule = PortScheduleTB.Text;                                          
			// Facing, flange standard and gasket standard are saved as empty while their controls
			// are disabled.
			if ( this.PortFacingComboBox.IsEnabled )
			{
				strFacing = PortFacingComboBox.Text;
			}
			else
			{
				strFacing = "";
			}
			if ( this.PortFlangeStdTB.IsEnabled )
			{
				strFlangeStd = PortFlangeStdTB.Text;
			}
			else
			{
				strFlangeStd = "";
			}
			if ( this.PortGasketStdTB.IsEnabled )
			{
				strGasketStd = PortGasketStdTB.Text;
			}
			else
			{
				strGasketStd = "";
			}

			// save data.
			if ( AllPortCheck.IsChecked == true )
			{
				if ( portKey == 1 )
				{
					for ( int i = 1; i <= PortMaxNum; i++ )
					{
						m_PortInfoDictionary[i].EndType = strEndType;
						m_PortInfoDictionary[i].PressureClass = strPressureClass;
						m_PortInfoDictionary[i].Schedule = strSchedule;
						m_PortInfoDictionary[i].Facing = strFacing;
						m_PortInfoDictionary[i].FlangeStd = strFlangeStd;
						m_PortInfoDictionary[i].GasketStd = strGasketStd;
					}
				}
				else
				{
					for ( int i = 2; i <= PortMaxNum; i++ )
					{
						m_PortInfoDictionary[i].EndType = m_PortInfoDictionary[1].EndType;
						m_PortInfoDictionary[i].PressureClass = m_PortInfoDictionary[1].PressureClass;
						m_PortInfoDictionary[i].Schedule = m_PortInfoDictionary[1].Schedule;
						m_PortInfoDictionary[i].Facing = m_PortInfoDictionary[1].Facing;
						m_PortInfoDictionary[i].FlangeStd = m_PortInfoDictionary[1].FlangeStd;
						m_PortInfoDictionary[i].GasketStd = m_PortInfoDictionary[1].GasketStd;
					}
				}
			}
			else
			{
				m_PortInfoDictionary[portKey].EndType = strEndType;
                m_PortInfoDictionary[portKey].PressureClass = strPressureClass;
				m_PortInfoDictionary[portKey].Schedule = strSchedule;
				m_PortInfoDictionary[portKey].Facing = strFacing;
				m_PortInfoDictionary[portKey].FlangeStd = strFlangeStd;
				m_PortInfoDictionary[portKey].GasketStd = strGasketStd;
			}
		}

        #region port events
        /// <summary>
        /// Linking all ports takes effect only when at least one port key is visible. Then the
        /// shown port's edits are saved and port 1 is selected, because port 1's values are the
        /// ones that get shared.
        /// </summary>
        private void AllPortCheckBox_Checked(object sender, RoutedEventArgs e)
        {
			bool bVisible = false;
			for ( int i = 0; i < PortKeyComboBox.Items.Count; i++ )
			{
				ComboBoxItem item = PortKeyComboBox.Items[i] as ComboBoxItem;
				if ( item != null )
                {
                    if (item.Visibility == Visibility.Visible)
                    {
                        bVisible = true;
                        break;
                    }
                }
			}

			if ( !bVisible )
			{
				return;
			}

			// Save the data of current port.
			CollectPortProps();

			// selete port 1.
			SetPortKey(1);
        }
		#endregion

		/// <summary>
		/// Sets the number of ports. The first portCount keys are shown and the rest collapsed, the
		/// all-ports check box is enabled only for two or more ports, and the selection moves to
		/// port 1 if none is selected or the selected key is beyond the count. With 3 ports and
		/// port 5 selected (index 4), 3 &lt;= 4, so port 1 is selected; 0 ports clears the
		/// selection.
		/// </summary>
		private void UpdatePortIndexComboBox(int portCount)
		{
			m_PortNum = portCount;

			if ( portCount <= 1 )
			{
				this.AllPortCheck.IsEnabled = false;
			}
			else
			{
				this.AllPortCheck.IsEnabled = true;
			}

			// update the key combobox items.
			int i = 0;
			while ( i < portCount && i < PortKeyComboBox.Items.Count )
			{
				ComboBoxItem item = PortKeyComboBox.Items[i] as ComboBoxItem;
				if ( item != null )
				{
                    item.Visibility = Visibility.Visible;
				}

				i++;
			}

			while ( i < PortKeyComboBox.Items.Count )
			{
				ComboBoxItem item = PortKeyComboBox.Items[i] as ComboBoxItem;
				if ( item != null )
				{
                    item.Visibility = Visibility.Collapsed;
				}

				i++;
			}
        
	        if ( portCount <= 0 )
	        {
		        // set portkey -1
		        SetPortKey(-1);
	        }
	        else
	        {
		        if ( -1 == PortKeyComboBox.SelectedIndex || portCount <= PortKeyComboBox.SelectedIndex )
		        {
			        // set portkey 1
			        SetPortKey(1);
		        }
	        }
		}

		private void PortKeyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			if ( comboBox != this.PortKeyComboBox )
				return;

			// Events raised before the box is loaded are ignored, so filling it during
			// construction saves nothing.
			if ( !comboBox.IsLoaded )
				return;

			// Save the data of current port.
			CollectPortProps();

			 // Init with new data.
			ComboBoxItem selectItem = comboBox.SelectedItem as ComboBoxItem;
			if ( selectItem == null )
			{
				m_CurrentPortKey = 0;
			}
			else
			{
				int selectedIndex = comboBox.SelectedIndex;

				// A selected key that is collapsed, because it lies beyond the port count, falls
				// back to index 0, which is port 1; setting SelectedIndex here raises this handler
				// once more for that item.
				if ( selectItem.Visibility != Visibility.Visible)
				{
					selectedIndex = 0;

					// update item.
					comboBox.SelectedIndex = 0;
				}

				int portKey = selectedIndex + 1;

				m_CurrentPortKey = portKey;
			}

			// update UI
			InitPortPropControls(m_CurrentPortKey);

			if ( 1 == m_CurrentPortKey )
			{
				this.PortEndTypeComboBox.IsEnabled = false;
			}
			else
			{
				this.PortEndTypeComboBox.IsEnabled = true;
			}
        }

        /// <summary>
        /// Port 1's pressure class and schedule appear in the family name, so edits refresh it;
        /// edits on other ports leave the composed name as it was.
        /// </summary>
        private void PortPressureTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateCurrentFamilyNameTile();
	        UpdateCurrentFamlyTreeNode();
        }

        private void PortScheduleTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateCurrentFamilyNameTile();
	        UpdateCurrentFamlyTreeNode();
        }

	    /// <summary>
	    /// Adjusts the editor for two classes. A BoltSet gets no end type (placeholder controls
	    /// replace both end type boxes), no geometry panel, and a fixed parametric mode with one
	    /// port; a ValveActuator hides the port information groups. Other classes get the normal
	    /// controls back, and ShowMainArea runs this last so these overrides win.
	    /// </summary>
	    private void HandleGeometryAndPortForSpecialCase()
	    {
		    if ( CurrentCatalogTemplate.CurrentFamily.ClassName.Equals("BoltSet") )
		    {
			    this.PrimaryEndTypeComboBox.Visibility = Visibility.Hidden;
				this.PrimaryEndTypeComboBoxGhost.Visibility = Visibility.Visible;

			    this.PortEndTypeComboBox.Visibility = Visibility.Hidden;
				this.PortEndTypeComboBoxGhost.Visibility = Visibility.Visible;
			    CurrentCatalogTemplate.CurrentFamily.PrimaryEndType = "";

			    this.GraphicPropertyGrid.Visibility = Visibility.Collapsed;
			    this.NoGeometryPanel.Visibility = Visibility.Visible;

			    CurrentCatalogTemplate.CurrentFamily.GraphicMode = new P3DParamMode();
                // This replaces the family's mode, which is why CollectGraphicData leaves BoltSet
                // families alone.
                CurrentCatalogTemplate.CurrentFamily.GraphicMode.PortNum = 1;
                UpdatePortIndexComboBox(1);
		    }
		    else
		    {
			    if ( this.PrimaryEndTypeComboBox.Visibility != Visibility.Visible )
			    {
					this.PrimaryEndTypeComboBox.Visibility = Visibility.Visible;
					this.PrimaryEndTypeComboBoxGhost.Visibility = Visibility.Hidden;
			    }
			    if ( this.PortEndTypeComboBox.Visibility != Visibility.Visible )
			    {
					this.PortEndTypeComboBox.Visibility = Visibility.Visible;
					this.PortEndTypeComboBoxGhost.Visibility = Visibility.Hidden;
			    }
			    if ( this.GraphicPropertyGrid.Visibility != Visibility.Visible )
			    {
				    this.GraphicPropertyGrid.Visibility = Visibility.Visible;
				    this.NoGeometryPanel.Visibility = Visibility.Collapsed;
			    }
		    }

            if (CurrentCatalogTemplate.CurrentFamily.ClassName.Equals("ValveActuator"))
            {
                this.BaisPortInfoGrid.Visibility = Visibility.Collapsed;
                this.PortPropertyGroup.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (this.BaisPortInfoGrid.Visibility != Visibility.Visible)
                {
                    this.BaisPortInfoGrid.Visibility = Visibility.Visible;
                }
                if ( this.PortPropertyGroup.Visibility != Visibility.Visible )
			    {
                    this.PortPropertyGroup.Visibility = Visibility.Visible;
			    }
            }
	    }
        #endregion

	    /// <summary>
	    /// Shows the panel for ViewState. Family view rebuilds the editor from CurrentFamily in a
	    /// fixed order: preview list, cleared graphic controls, stored graphic mode, port data,
	    /// then the BoltSet and ValveActuator overrides. The group views instead bring their
	    /// selection in line with the current family.
	    /// </summary>
	    public void ShowMainArea()
        {
            if (ViewState == MainAreaType.eFamilyView)
            {
                MainArea_Family_Grid.Visibility = Visibility.Visible;
                MainArea_GroupTileView_Grid.Visibility = Visibility.Collapsed;
                MainArea_GroupListView_Grid.Visibility = Visibility.Collapsed;

                ListViewButton.Visibility = Visibility.Collapsed;
                TiledViewButton.Visibility = Visibility.Collapsed;

                UpdateP3DPreviewList();

				ClearGraphicUIInput();
	            InitGraphicUIInput(CurrentCatalogTemplate.CurrentFamily);
                InitPortUIInput(CurrentCatalogTemplate.CurrentFamily);

				HandleGeometryAndPortForSpecialCase();
            }

            if (ViewState == MainAreaType.eGroupTileView)
            {
                MainArea_Family_Grid.Visibility = Visibility.Collapsed;
                MainArea_GroupTileView_Grid.Visibility = Visibility.Visible;
                MainArea_GroupListView_Grid.Visibility = Visibility.Collapsed;

                ListViewButton.Visibility = Visibility.Visible;
                TiledViewButton.Visibility = Visibility.Visible;
                ListViewButton.IsEnabled = true;
                TiledViewButton.IsEnabled = false;

                // If the selected tile is not the current family, the tile of the current family
                // is selected under the skip flag so the selection handler does not reload it;
                // when no such tile exists, the selection is cleared.
                if (this.GroupTileView_LB.SelectedItem != null)
                {
                    FamilyTemplate family = this.GroupTileView_LB.SelectedValue as FamilyTemplate;
                    if (family != null && family.Guid != CurrentCatalogTemplate.CurrentFamily.Guid)
                    {
                        // find the family which is at the same family tree node, select it in tiled view.
                        bool bProcessed = false;
                        foreach (FamilyTemplate expectedFamily in this.GroupTileView_LB.Items)
                        {
                            if (expectedFamily != null && expectedFamily.Guid == CurrentCatalogTemplate.CurrentFamily.Guid)
                            {
                                this.bSkip_GroupTileView_LB_SelectionChanged = true;
                                this.GroupTileView_LB.SelectedValue = expectedFamily;
                                this.bSkip_GroupTileView_LB_SelectionChanged = false;

                                bProcessed = true;
                                break;
                            }
                        }
                        if (!bProcessed)
                        {
                            this.GroupTileView_LB.SelectedItem = null;
                        }
                    }
                }
            }

            if (ViewState == MainAreaType.eGroupListView)
            {
                MainArea_Family_Grid.Visibility = Visibility.Collapsed;
                MainArea_GroupTileView_Grid.Visibility = Visibility.Collapsed;
                MainArea_GroupListView_Grid.Visibility = Visibility.Visible;

                ListViewButton.Visibility = Visibility.Visible;
                TiledViewButton.Visibility = Visibility.Visible;
                ListViewButton.IsEnabled = false;
                TiledViewButton.IsEnabled = true;

                if (this.GroupListView_LV.SelectedItem != null)
                {
                    FamilyTemplate family = this.GroupListView_LV.SelectedValue as FamilyTemplate;
                    if (family != null && family.Guid != CurrentCatalogTemplate.CurrentFamily.Guid)
                    {
                        // find the family which is at the same family tree node, select it in list view.
                        bool bProcessed = false;
                        foreach (FamilyTemplate expectedFamily in this.GroupListView_LV.Items)
                        {
                            if (expectedFamily != null && expectedFamily.Guid == CurrentCatalogTemplate.CurrentFamily.Guid)
                            {
                                this.bSkip_GroupListView_LV_SelectionChanged = true;
                                this.GroupListView_LV.SelectedValue = expectedFamily;
                                this.bSkip_GroupListView_LV_SelectionChanged = false;

                                bProcessed = true;
                                break;
                            }
                        }
                        if (!bProcessed)
                        {
                            this.GroupListView_LV.SelectedItem = null;
                        }
                    }
                }
            }
        }

	    #region File operations
        /// <summary>
        /// Focusing the window first takes focus away from the control being edited, so its
        /// LostFocus handling runs before saving. Only a cancelled prompt or a failed save keeps
        /// the window open.
        /// </summary>
        private void Window_CatalogBuilder_Closing(object sender, CancelEventArgs e)
        {
            base.Focus();
            if (SaveCatalogTemplateFile(true) == FileSaveStatus.eCancel)
            {
                e.Cancel = true;
            }
        }

	    /// <summary>
	    /// Collects the editor into the template, then saves only if the template is marked
	    /// modified. An unmodified template gives eSave without writing. With a prompt, No gives
	    /// eNoSave and Cancel gives eCancel. A read-only file gives eNoSave after a message, a save
	    /// exception gives eCancel after its message is shown, and otherwise the file is written
	    /// and eSave is returned.
	    /// </summary>
	    public FileSaveStatus SaveCatalogTemplateFile(bool bPrompt)
	    {
            FileSaveStatus bFlag = FileSaveStatus.eSave;

		    // if the file is modified, update it into the instance.
		    SaveBeforeCutover();

		    // check whether it needs to save file if this instance is changed.
		    if ( !CurrentCatalogTemplate.Template.IsModified )
		    {
			    return bFlag;
		    }

		    // The path is the template directory joined with its file name.
		    string folderPath = TemplateInfo.TemplatePathDir + "\\" + TemplateInfo.TemplateFullName;

		    if ( bPrompt )
		    {
			    bFlag = PromptToSave(folderPath);
		    }

            if ( bFlag == FileSaveStatus.eSave )
		    {
			    if ( IsFileReadOnly(folderPath) )
			    {
				    PromptCannotSave(folderPath);
                    return FileSaveStatus.eNoSave;
			    }

			    try
			    {
				    // Save errors are shown and eCancel is returned so the window stays open.
				    CurrentCatalogTemplate.Template.Save(folderPath);
			    }
			    catch (Exception ex)
			    {
				    MessageBox.Show(ex.Message, Autodesk.ProcessPower.PnPAcExeBrandRes.Helper.GetCatalogBuilderName(), MessageBoxButton.OK, MessageBoxImage.Error);
				    return FileSaveStatus.eCancel;
			    }
		    }

		    return bFlag;
	    }

        /// <summary>
        /// Maps Yes to save, No to don't save, and any other result, such as closing the box, to
        /// cancel.
        /// </summary>
        private FileSaveStatus PromptToSave(string FileName)
        {
            string title = Autodesk.ProcessPower.PnPAcExeBrandRes.Helper.GetCatalogBuilderName();                       
			MessageBoxResult ret = System.Windows.MessageBox.Show( string.Format(Properties.Resources.IDS_SAVE_DLG_PROMPT, FileName),  title,
				MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
			if ( ret == MessageBoxResult.Yes ) 
		    {
                return FileSaveStatus.eSave;
		    } 
		    else if ( ret == MessageBoxResult.No )
		    {
                return FileSaveStatus.eNoSave;
		    }
		    else
		    {
                return FileSaveStatus.eCancel;
		    }
        }

        /// <summary>
        /// A file that does not exist yet is not read-only, so a new template can be saved.
        /// </summary>
        private bool IsFileReadOnly(string FileName)
        {
            // if the flie exists and is readonly then will pop a message to let the user to choose.
            if ( File.Exists(FileName) && (File.GetAttributes(FileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly )
            {
                return true;
            }
            return false;
        }

        private void PromptCannotSave(string FileName)
        {
            string title = Properties.Resources.IDS_FILE_READONLY;
			MessageBox.Show( string.Format(Properties.Resources.IDS_FILE_READONLY_ALERT, FileName), title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

	    /// <summary>
	    /// Only an explicit Yes confirms the removal.
	    /// </summary>
	    public bool PromptToRemoveFamily()
	    {
		    string title = Properties.Resources.IDS_REMOVE_FAMILY_CAPTION;
		    MessageBoxResult result = MessageBox.Show( 
			    string.Format(Properties.Resources.IDS_REMOVE_FAMILY_CONFIRM), 
			    title, 
			    MessageBoxButton.YesNo,
			    MessageBoxImage.Warning );
		    if ( result == MessageBoxResult.Yes )
		    {
                return true;
		    }
            return false;
	    }
	    #endregion

        #region  main area view mode

        /// <summary>
        /// F1 opens the help topic of the view being shown.
        /// </summary>
        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                if (ViewState == MainAreaType.eFamilyView)
                {
                    HelpHookup.InvokeHelp("catalogbuilderpartfamilyview");
                }
                else if (ViewState == MainAreaType.eGroupTileView)
                {
                    HelpHookup.InvokeHelp("catalogbuildergrouptileview");
                }
                else if (ViewState == MainAreaType.eGroupListView)
                {
                    HelpHookup.InvokeHelp("catalogbuildergrouplistview");
                }
            }
        }

        /// <summary>
        /// ToggleButton Event
        /// </summary>
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // The buttons are told apart by their Tag text; any other Tag does nothing.
            Button senderButton = sender as Button;
            if (senderButton.Tag.ToString() == "TiledView")
            {
                ViewState = MainAreaType.eGroupTileView;
                ShowMainArea();
            }
            else if (senderButton.Tag.ToString() == "ListView")
            {
                ViewState = MainAreaType.eGroupListView;
                ShowMainArea();
            }

        }

        // Double click to enter family part view.
        private void GroupTileView_LB_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking a tile selects the matching family node under its class node, and
            // the tree's selection handler then opens the family view.
            ListBox list = sender as ListBox;
            if (list != null)
            {
                FamilyTemplate family = list.SelectedValue as FamilyTemplate;
                if (family != null)
                {
                    string strGuid = "Family" + family.Guid;

                    foreach (TreeViewItem classNode in this.CategoryTreeRoot.Items)
                    {
                        if (family.ClassName == classNode.Header.ToString())
                        {
                            foreach (TreeViewItem childNode in classNode.Items)
                            {
                                if (childNode.Tag.ToString() == strGuid)
                                {
                                    childNode.IsSelected = true;
                                }
                            }
                        }
                    }
                }
            }
            
        }

        // Double click to enter family part view.
        private void GroupListView_LV_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // List view counterpart of the tile double-click: the family's node is found by class
            // header and Guid tag and then selected.
            ListView list = sender as ListView;
            if (list != null)
            {
                FamilyTemplate family = list.SelectedValue as FamilyTemplate;
                if (family != null)
                {
                    string strGuid = "Family" + family.Guid;

                    foreach (TreeViewItem classNode in this.CategoryTreeRoot.Items)
                    {
                        if (family.ClassName == classNode.Header.ToString())
                        {
                            foreach (TreeViewItem childNode in classNode.Items)
                            {
                                if (childNode.Tag.ToString() == strGuid)
                                {
                                    childNode.IsSelected = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The preview handler below attaches the row menu on every right press, and this bubbling
        /// handler removes it when the press reaches the list itself; the menu stays only when an
        /// element under the pointer handled the press first.
        /// </summary>
        private void GroupListView_LV_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.GroupListView_LV.ContextMenu != null)
            {
                this.GroupListView_LV.ContextMenu = null;
            }
        }

        private void GroupListView_LV_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.GroupListView_LV.ContextMenu = this.m_RowContextMenu;
        }
        #endregion

        // When selection changed then reset the current family.
        private bool bSkip_GroupTileView_LB_SelectionChanged;
        /// <summary>
        /// Picking a tile makes that family current without leaving the group view; ShowMainArea
        /// sets the skip flag while it changes the selection itself.
        /// </summary>
        private void GroupTileView_LB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			if ( bSkip_GroupTileView_LB_SelectionChanged )
				return;

            ListBox list = sender as ListBox;
            if (list != null)
            {
                FamilyTemplate family = list.SelectedValue as FamilyTemplate;
                if (family != null && family.Guid != CurrentCatalogTemplate.CurrentFamily.Guid)
                {
                    ResetCurrentFamily(family.Guid);
                }
            }
        }

        // When selection changed then reset the current family
        private bool bSkip_GroupListView_LV_SelectionChanged;
        /// <summary>
        /// List view counterpart of the tile handler; ShowMainArea sets this skip flag too.
        /// </summary>
        private void GroupListView_LV_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			if ( bSkip_GroupListView_LV_SelectionChanged )
				return;

            ListView list = sender as ListView;
            if (list != null)
            {
                FamilyTemplate family = list.SelectedValue as FamilyTemplate;
                if (family != null && family.Guid != CurrentCatalogTemplate.CurrentFamily.Guid)
                {
                    ResetCurrentFamily(family.Guid);
                }
            }
        }

        /// <summary>
        /// When a family is current, its class becomes the default class, so the new family joins
        /// the class being looked at.
        /// </summary>
        private void NewFamily_MenuItem_Click(object sender, RoutedEventArgs e)
        {
			if ( CurrentCatalogTemplate.CurrentFamily.Guid != null && CurrentCatalogTemplate.CurrentFamily.ClassName != DefaultClassName )
			{
				DefaultClassName = CurrentCatalogTemplate.CurrentFamily.ClassName;
			}
            CreateNewFamily();
            // The rebuilt tree selects the new family's node by Guid, which opens it in family
            // view.
            ReInitNavigationPanel();
        }

        private void DuplicateFamily_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(CurrentCatalogTemplate.CurrentFamily.Guid))
                return;

            // In the group views the Guid is cleared again, so the rebuilt tree falls back to the
            // class node and stays in group view; in family view the copy's node is selected and
            // opened.
            if (DuplicateCurrentFamily())
            {
                if (ViewState != MainAreaType.eFamilyView)
		        {
	                CurrentCatalogTemplate.CurrentFamily.Guid = null;
		        }

		        ReInitNavigationPanel();
            }
        }

        private void DeleteFamily_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(CurrentCatalogTemplate.CurrentFamily.Guid))
                return;

            // Deleting clears the current family, so the rebuilt tree falls back to the default
            // class node.
            if (PromptToRemoveFamily())
            {
                DeleteCurrentFamily();
		        ReInitNavigationPanel();
            }
        }

        private void NewFamily_TreeMenu_Click(object sender, RoutedEventArgs e)
        {
			if ( CurrentCatalogTemplate.CurrentFamily.Guid != null && CurrentCatalogTemplate.CurrentFamily.ClassName != DefaultClassName )
			{
				DefaultClassName = CurrentCatalogTemplate.CurrentFamily.ClassName;
			}
		    CreateNewFamily();
	        // Same as the list menu's New command, except that the tree is focused before it is
	        // rebuilt.
	        this.CategoryTreeView.Focus();
            ReInitNavigationPanel();
        }

        private void DuplicateFamily_TreeMenu_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(CurrentCatalogTemplate.CurrentFamily.Guid))
                return;

            if (DuplicateCurrentFamily())
            {
                if (ViewState != MainAreaType.eFamilyView)
		        {
	                 CurrentCatalogTemplate.CurrentFamily.Guid = null;
		        }

                this.CategoryTreeView.Focus();
                ReInitNavigationPanel();
            }
        }

        #region Search GroupView
        private void GroupTileViewSearchTB_GotFocus(object sender, RoutedEventArgs e)
        {
            // "Search" is a placeholder: it is cleared on focus and put back when the box is left
            // empty, and a search text equal to "Search" counts as empty.
            if (this.GroupTileViewSearchTB.Text.Equals("Search"))
            {
                this.GroupTileViewSearchTB.Text = "";
            }
        }
        private void GroupTileViewSearchTB_LostFocus(object sender, RoutedEventArgs e)
        {
			if(String.IsNullOrEmpty(this.GroupTileViewSearchTB.Text))
			{
                this.GroupTileViewSearchTB.Text = "Search";
			}

			// Leaving the box stores the search text but does not refresh the view; Enter applies
			// it.
			m_SearchStringValue = this.GroupTileViewSearchTB.Text.Equals("Search") ? string.Empty : this.GroupTileViewSearchTB.Text;
        }
        private void GroupTileViewSearchTB_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
				// Enter applies the search through RefreshGroupView.
				m_SearchStringValue = this.GroupTileViewSearchTB.Text.Equals("Search") ? string.Empty : this.GroupTileViewSearchTB.Text;
                RefreshGroupView();
            }
        }

        private void GroupListViewSearchTB_GotFocus(object sender, RoutedEventArgs e)
        {
            // Same placeholder handling as the tile view's search box; both boxes write the one
            // shared m_SearchStringValue.
            if (this.GroupListViewSearchTB.Text.Equals("Search"))
            {
                this.GroupListViewSearchTB.Text = "";
            }
        }
        private void GroupListViewSearchTB_LostFocus(object sender, RoutedEventArgs e)
        {
			if(String.IsNullOrEmpty(this.GroupListViewSearchTB.Text))
			{
                this.GroupListViewSearchTB.Text = "Search";
			}

			m_SearchStringValue = this.GroupListViewSearchTB.Text.Equals("Search") ? string.Empty : this.GroupListViewSearchTB.Text;
        }
        private void GroupListViewSearchTB_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
				m_SearchStringValue = this.GroupListViewSearchTB.Text.Equals("Search") ? string.Empty : this.GroupListViewSearchTB.Text;
                RefreshGroupView();
            }
        }
        #endregion

        private void CustomBlockHelpLink_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the help topics for the block panel and the custom script panel.
            HelpHookup.InvokeHelp("plantpartconvert");
        }

        private void CustomPythonHelpLink_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HelpHookup.InvokeHelp("plantregistercustomscript");
        }
    }
}
