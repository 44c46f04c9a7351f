/*
 * Builds the lists shown by an add-property picker for isometric annotation schemes: a class tree,
 * the properties of a chosen class, PCF attribute names and two symbol entries. Constructors fill
 * the PCF and symbol lists at once, while the class tree is built on first read of ClassTreeItems.
 * The property list is filled only when UpdateProperties is called with a tree item. Setters raise
 * change notifications so bound views refresh.
 */
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnIDGUIUtil;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// View model for the add-property picker; change notification comes from DataSourceItem
    /// through NotifyPropertyChanged.
    /// </summary>
    public class AddPropertyDataSource : DataSourceItem
    {
        private string m_schemeName;
        /// <summary>
        /// Stays true when the third constructor is used, since that constructor does not assign
        /// it.
        /// </summary>
        private bool m_bPCFItemEnabled = true;
        private bool m_bPlantItemEnabled;
        /// <summary>
        /// Decides whether built property items show a check box (Visible) or hide it (Collapsed).
        /// </summary>
        private bool m_bHasCheckBox = true;
        private ClassPropertyItem m_selectedProperty;
        private List<ClassTreeItem> m_classTreeItems;
        private List<ClassPropertyItem> m_propertyItems;
        private List<ClassPropertyItem> m_pcfPropertyItems;
        private List<ClassPropertyItem> m_symbolItems;
        /// <summary>
        /// Defaults to a localized header; only the third constructor replaces it.
        /// </summary>
        private string m_pcfHeaderName = Local_Resources.Isometric_Add_Property_PCF;

        public ClassPropertyItem SelectedProperty
        {
            get => m_selectedProperty;
            set
            {
                m_selectedProperty = value;
                NotifyPropertyChanged("SelectedProperty");
            }
        }

        public List<ClassTreeItem> ClassTreeItems
        {
            get
            {
                // A null or empty cached list is rebuilt on every read, so an empty result is
                // never kept.
                if (m_classTreeItems == null || m_classTreeItems.Count <= 0)
                {
                    // With no class names the full tree is loaded; otherwise only the named
                    // classes, with their extra setup.
                    if (m_classNames == null || m_classNames.Count <= 0)
                    {
                        m_classTreeItems = GetAllClassTreeItems();
                    }
                    else
                    {
                        m_classTreeItems = GetClassTreeItems(m_classNames);
                    }
                }

                return m_classTreeItems;
            }
        }

        /// <summary>
        /// Starts as an empty list, but the constructors that take class names may set it to null,
        /// which the getter above handles.
        /// </summary>
        private List<string> m_classNames = new List<string>();

        public List<ClassPropertyItem> PropertyItems
        {
            get => m_propertyItems;
            set
            {
                m_propertyItems = value;
                NotifyPropertyChanged("PropertyItems");
            }
        }

        public List<ClassPropertyItem> PCFPropertyItems
        {
            get => m_pcfPropertyItems;
            set
            {
                m_pcfPropertyItems = value;
                NotifyPropertyChanged("PCFPropertyItems");
            }
        }

        public List<ClassPropertyItem> SymbolItems
        {
            get => m_symbolItems;
            set
            {
                m_symbolItems = value;
                NotifyPropertyChanged("SymbolItems");
            }
        }

        public bool IsPlant3DTabItemEnabled => m_bPlantItemEnabled;
        public bool IsPCFTabItemEnabled => m_bPCFItemEnabled;
        /// <summary>
        /// Index of the first enabled tab in the order Plant 3D (0), then PCF (1); when both are
        /// disabled it falls back to 2.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                if (IsPlant3DTabItemEnabled)
                {
                    return 0;
                }
                else if (IsPCFTabItemEnabled)
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
        }

        public string PCFTabItemHeader => m_pcfHeaderName;
        public bool HasCheckBoxes => m_bHasCheckBox;

        public AddPropertyDataSource(string schemeName, bool bIsPlant3DTabItemEnabled = true, bool bIsPCFTabItemEnabled = true, bool bHasCheckBox = true)
        {
            m_schemeName = schemeName;
            m_bHasCheckBox = bHasCheckBox;
            m_bPlantItemEnabled = bIsPlant3DTabItemEnabled;
            m_bPCFItemEnabled = bIsPCFTabItemEnabled;
            // Leaves the PCF list null when that tab is disabled, so bound views get no items.
            m_pcfPropertyItems = m_bPCFItemEnabled ? GetPCFProperties(schemeName) : null;
            m_symbolItems = GetSymbolProperties();
        }

        public AddPropertyDataSource(List<string> classNames, IsoAnnoScheme scheme, bool bIsPlant3DTabItemEnabled = true, bool bIsPCFTabItemEnabled = true, bool bHasCheckBox = true)
        {
            m_classNames = classNames;
            // A null scheme gives a null name, and then no scheme-specific PCF property is added.
            m_schemeName = scheme?.Name;
            m_bHasCheckBox = bHasCheckBox;
            m_bPlantItemEnabled = bIsPlant3DTabItemEnabled;
            m_bPCFItemEnabled = bIsPCFTabItemEnabled;
            m_pcfPropertyItems = m_bPCFItemEnabled ? GetPCFProperties(m_schemeName) : null;
            m_symbolItems = GetSymbolProperties();
        }

        /// <summary>
        /// Used when PCF items come from existing model properties rather than the fixed list; the
        /// scheme name stays null and check boxes stay enabled by default.
        /// </summary>
        public AddPropertyDataSource(List<string> classNames, string pcfHeader, List<PnPProjectSetup.ModelPropertyItem> mItems)
        {
            m_classNames = classNames;
            m_pcfHeaderName = pcfHeader;
            m_bPlantItemEnabled = true;
            m_pcfPropertyItems = GetExistingAttributes(mItems);
            m_symbolItems = GetSymbolProperties();
        }

        public static List<ClassTreeItem> GetAllClassTreeItems()
        {
            return PnPUtilClass.GetAllClassTreeItems(false, false, false);
        }

        /// <summary>
        /// Returns null when no class names are given or when the Piping project part, its data
        /// links manager, or its database and tables cannot be reached.
        /// </summary>
        public static List<ClassTreeItem> GetClassTreeItems(List<string> classNames)
        {
            if (classNames == null || classNames.Count <= 0)
            {
                return null;
            }

            var prj = PlantInstance.PlantApplication.ProjectPart("Piping");
            if (prj == null)
            {
                return null;
            }

            var dlm = prj.DataLinksManager;
            if (dlm == null)
            {
                return null;
            }

            var db = dlm.GetPnPDatabase();
            if (db == null || db.Tables == null)
            {
                return null;
            }

            var treeItems = PnPUtilClass.GetClassTreeItems(classNames, false, false);
            if (treeItems != null && treeItems.Count > 0)
            {
                // Selects the first root item, and for each of its direct children named in
                // TablesToBeExpanded (case-insensitive) clears the child list and rebuilds it from
                // the database with GetDerivedTreeItems.
                treeItems[0].IsSelected = true;
                treeItems[0].SubClassTreeItems?.ForEach(c =>
                {
                    if (IsometricAddProperty.TablesToBeExpanded.Contains(c.Name, System.StringComparer.InvariantCultureIgnoreCase))
                    {
                        c.SubClassTreeItems.Clear();
                        PnPUtilClass.GetDerivedTreeItems(c, db, prj, false, true);
                    }

                });
            }

            return treeItems;
        }

        public void UpdateProperties(ClassTreeItem classItem)
        {
            // Going through the property setter raises the PropertyItems notification so the bound
            // list updates.
            PropertyItems = GetProperties(classItem);
        }

        private List<ClassPropertyItem> GetPCFProperties(string schemeName)
        {
            var props = new List<ClassPropertyItem>();
            // Fixed PCF attribute names, already in ordinal order; ClassName is null because they
            // belong to no table.
            var p = new List<string>() { "CO-ORDS", "DIRECTION", "ITEM-CODE", "ITEM-DESCRIPTION", "NAME", "PIPING-SPEC", "WEIGHT" };
            p.ForEach(p =>
            {
                var ci = new ClassPropertyItem() { ClassName = null, PropertyName = p, PropertyDisplayName = p, CheckBoxVisibility = m_bHasCheckBox ? Visibility.Visible : Visibility.Collapsed };
                props.Add(ci);
            });
            // May add one property and re-sort; with scheme "Line", PIPELINE-REFERENCE is inserted
            // after NAME and before PIPING-SPEC, since at the fourth character 'E' sorts before
            // 'I'.
            AddAnnotationConnectionSpecialProperties(props, schemeName);
            return props;
        }

        private List<ClassPropertyItem> GetSymbolProperties()
        {
	        // PropertyName holds an escaped code-point text, while Tag holds the matching
	        // character; IsSymbol marks these entries apart from data properties.
	        return new List<ClassPropertyItem>()
	        {
		        new ClassPropertyItem(){ PropertyName = "\\U+2104", PropertyDisplayName = Local_Resources.Isometric_Add_Property_Symbol_Centerline, IsSymbol = true, Tag = "℄"},
		        new ClassPropertyItem(){ PropertyName = "\\U+2205", PropertyDisplayName = Local_Resources.Isometric_Add_Property_Symbol_Diameter, IsSymbol = true, Tag = "∅"}
	        };
        }

        private List<ClassPropertyItem> GetExistingAttributes(List<PnPProjectSetup.ModelPropertyItem> mItems)
        {
	        // Each model item becomes a property item keyed by its category and property name, and
	        // the original item is kept in Tag so callers can reach it.
	        var ps = mItems.Select(i => new ClassPropertyItem() { ClassName = i.CategoryName, PropertyName = i.PropertyName, PropertyDisplayName = i.DisplayName, Tag = i });
	        if (ps == null)
		        return null;
	        return ps.ToList();
        }

        private void AddAnnotationConnectionSpecialProperties(List<ClassPropertyItem> properties, string name)
        {
            if (string.IsNullOrEmpty(name))
                return;

            string propName = null;
            // Scheme names are matched case-insensitively; Line and EndConnectionsPipe both map to
            // PIPELINE-REFERENCE, and any unlisted name adds nothing.
            if (string.Compare(name, "Line", StringComparison.OrdinalIgnoreCase) == 0)
            {
                propName = "PIPELINE-REFERENCE";
            }
            else if (string.Compare(name, "EndConnectionsPipe", StringComparison.OrdinalIgnoreCase) == 0)
            {
                propName = "PIPELINE-REFERENCE";
            }
            else if (string.Compare(name, "EndConnectionsEquipment", StringComparison.OrdinalIgnoreCase) == 0)
            {
                propName = "CONNECTION-REFERENCE";
            }
            else if (string.Compare(name, "EndConnectionsTo", StringComparison.OrdinalIgnoreCase) == 0)
            {
                propName = "REFERENCE-TO";
            }
            else if (string.Compare(name, "EndConnectionsFrom", StringComparison.OrdinalIgnoreCase) == 0)
            {
                propName = "REFERENCE-FROM";
            }

            if (string.IsNullOrEmpty(propName))
                return;

            var cpi = new ClassPropertyItem() { ClassName = null, PropertyName = propName, PropertyDisplayName = propName };
            properties.Add(cpi);
            // Re-sorts by display name with ordinal comparison, so uppercase letters sort before
            // lowercase.
            properties.Sort((x, y) => string.Compare(x.PropertyDisplayName, y.PropertyDisplayName, StringComparison.Ordinal));
        }

        private List<ClassPropertyItem> GetProperties(ClassTreeItem classItem)
        {
            if (classItem == null || string.IsNullOrEmpty(classItem.Name))
                return null;

            // Properties already on the tree item are returned as they are, unsorted and without
            // check-box settings.
            if (classItem.Properties != null && classItem.Properties.Count > 0)
            {
                 return classItem.Properties;
            }

            var table = classItem.Table;
            if (table == null)
                return null;

            var properties = new List<ClassPropertyItem>();
            // Builds one item per table column. The built list is not stored back on classItem, so
            // each call builds it again.
            foreach (var col in table.AllColumns)
            {
                var name = col.Name;

                // Skips columns whose names start with PnP, in any case, and the
                // AcquisitionProperties column.
                if (name.StartsWith("PnP", StringComparison.InvariantCultureIgnoreCase))
                    continue;

                if (string.Compare(name, "AcquisitionProperties", StringComparison.OrdinalIgnoreCase) == 0)
                    continue;

                // The display name is looked up per table and column, and sorting below uses it
                // rather than the raw column name.
                var cpi = new ClassPropertyItem() { ClassName = table.Name, PropertyName = name, PropertyDisplayName = PnP3dUtils.GetDisplayName(table.Name, name), CheckBoxVisibility = m_bHasCheckBox ? Visibility.Visible : Visibility.Collapsed };
                properties.Add(cpi);
            }

            properties.Sort((x, y) => string.Compare(x.PropertyDisplayName, y.PropertyDisplayName, StringComparison.Ordinal));

            return properties;
        }
    }
}
