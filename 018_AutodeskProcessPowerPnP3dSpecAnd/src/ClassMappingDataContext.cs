/*
 * Holds a PnPMap's class property maps as an editable, observable list for a WPF view, and writes
 * the edited list back to the map on request. The constructor wraps each class map in a
 * PnPClassMapWrapper and selects the first one. Add, remove, reorder and copy operations then work
 * on that list and raise PropertyChanged. The base map changes only when UpdateDataContext
 * rebuilds its ClassPropertyMaps from the wrappers, in list order. PnPClassMapWrapper adds display
 * and editability rules for the base class entry and the port entries.
 */
#pragma warning disable 67

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using Autodesk.ProcessPower.Common;
    using Autodesk.ProcessPower.DataObjects;
    using Autodesk.ProcessPower.PartsRepository;
    using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

    public class ClassMappingDataContext : INotifyPropertyChanged
    {
        // ============================================================================
        // Notify Property Changed
        // ============================================================================
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Always returns the same collection instance, so bound views see Add, Remove and Move
        /// through the collection's own change events.
        /// </summary>
        public ObservableCollection<PnPClassMapWrapper> ClassMaps
        {
            get { return m_pnpClassMaps; }
        }

        public List<String> Plant3DClasses
        {
            get
            {
                // A new list is built on every read, and the spec template is reopened each time.
                List<String> Plant3dClasses = new List<string>();

                String SpecTemplatePath = Helper.GetSpecTemplatePath();
                if (!File.Exists(SpecTemplatePath))
                {
                    // A missing template file, an unattached repository or a missing engineering
                    // items table each give an empty list rather than an exception.
                    return Plant3dClasses;
                }

                PartsRepository SpecTemplatePR = PartsRepository.AttachedRepository(Helper.OpenDatabase(SpecTemplatePath), false);
                if (SpecTemplatePR == null)
                {
                    return Plant3dClasses;
                }
                PnPTable defaultPnPTable = SpecTemplatePR.Database.Tables[HelperUtils.EngineeringItems];
                if (defaultPnPTable == null)
                {
                    return Plant3dClasses;
                }

                // Get the tables
                ListPlant3DTables(ref Plant3dClasses, defaultPnPTable, ref SpecTemplatePR);
                return Plant3dClasses;
            }
        }

        public PnPClassMapWrapper SelectedClassMap
        {
            get { return m_Selected; }
            set
            {
                // Raises a notification only when a different reference is assigned; reassigning
                // the current item is silent.
                if (m_Selected != value)
                {
                    m_Selected = value;
                    NotifyPropertyChanged("SelectedClassMap");
                }
            }
        }

        // ============================================================================
        // Constructors
        // ============================================================================
        public ClassMappingDataContext(PnPMap baseMap)
        {
            // Look for the first class map 
            m_baseMap = baseMap;

            // Build pnpClassMapWrapper ObservableCollection
            m_pnpClassMaps = new ObservableCollection<PnPClassMapWrapper>();
            // The constructor sets m_Selected directly instead of going through SelectedClassMap,
            // so no SelectedClassMap notification is raised.
            foreach (PnPClassMap classMap in baseMap.ClassPropertyMaps)
            {
                PnPClassMapWrapper pnpClassMapW = new PnPClassMapWrapper(classMap);
                m_pnpClassMaps.Add(pnpClassMapW);
            }

            // Set the first item to selected
            if (m_pnpClassMaps.Count > 0)
                m_Selected = m_pnpClassMaps[0];
        }


        // ============================================================================
        // Public methods
        // ============================================================================
        public Boolean IsClassNameUnique(String Name)
        {
            foreach (PnPClassMapWrapper classMapW in m_pnpClassMaps)
            {
                // Ordinal and case-insensitive, so "Pipe" and "PIPE" count as duplicates. An empty
                // list always returns true.
                if (String.Compare(classMapW.Name, Name, System.StringComparison.OrdinalIgnoreCase) == 0)       
                {
                    return false;
                }
            }
            return true;
        }

        public void AddClassMap(PnPClassMapWrapper pnpClassMapW)
        {
            // Does no uniqueness check; callers are expected to call IsClassNameUnique first.
            m_pnpClassMaps.Add(pnpClassMapW);
            NotifyPropertyChanged("ClassMaps");
        }

        public void RemoveClassMap(PnPClassMapWrapper pnpClassMapW)
        {
            // Leaves SelectedClassMap unchanged, even when the removed wrapper was the selected
            // one.
            m_pnpClassMaps.Remove(pnpClassMapW);
            NotifyPropertyChanged("ClassMaps");
        }

        public void UpdateDataContext()
        {
            // Clearing and rebuilding makes the base map match the list exactly. Removed entries
            // disappear, and MoveUp/MoveDown order is kept. Owner is not passed to the new
            // PnPClassMap.
            m_baseMap.ClassPropertyMaps.Clear();
            foreach (PnPClassMapWrapper pnpClassMapW in ClassMaps)
            {
                PnPClassMap classMap = new PnPClassMap(pnpClassMapW.Name, 
                pnpClassMapW.ExternalObjectName, pnpClassMapW.PropertyPairCollection, pnpClassMapW.UIDPropertyNames);
                m_baseMap.ClassPropertyMaps.Add(classMap);
            }
        }

        public void CopyDetailsOver(String SourceName, String TargetName)
        {
            PnPClassMapWrapper source = null;
            PnPClassMapWrapper target = null;

            //find the 2 entries in the collection, one called SourceName and one TargetName
            foreach (PnPClassMapWrapper current in ClassMaps)
            {
                // Both names are tested against every entry, so one entry can match both when the
                // names differ only by case.
                if (String.Compare(current.Name, SourceName, System.StringComparison.OrdinalIgnoreCase) == 0)         
                    source = current;
                if (String.Compare(current.Name, TargetName, System.StringComparison.OrdinalIgnoreCase) == 0)         
                    target = current;

                // Stops scanning once both entries are found.
                if (source != null && target != null)
                    break;
            }
            //if we didnt find both, continue without doing anything
            //if we are trying to copy the items over themselves, continue without doing anything
            if (source == null || target == null || source.Equals(target))
                return;

            //overright the target with the variable by variable in the source
            target.ExternalObjectName = source.ExternalObjectName;
            // The target's pairs are cleared and rebuilt from new PnPPropertyPair objects, so the
            // target does not hold the source's pair instances. The target's Name and
            // UIDPropertyNames are left as they were.
            target.PropertyPairCollection.Clear();

            foreach (PnPPropertyPair current in source.PropertyPairCollection)
            {
                target.PropertyPairCollection.Add(new PnPPropertyPair(current.Name,
                current.ExternalPropertyName, current.Used, current.SyncExtProperty, current.ValueMaps));
            }

            NotifyPropertyChanged("ClassMaps");
        }

        // ============================================================================
        // Private methods
        // ============================================================================
        private void ListPlant3DTables(ref List<String> Plant3dClasses, PnPTable pnpTable, ref PartsRepository PR)
        {
            // This is the bottom of the inheritance tree
            if (pnpTable.DerivedTables == null || pnpTable.DerivedTables.Count == 0)
            {
                // Only leaf tables are listed; a table that has derived tables is never added
                // itself. For example, a root with derived tables A and B, where B has derived
                // table C, yields A and C.
                Plant3dClasses.Add(pnpTable.Name);
                return;
            }

            // Otherwise, recursive search for derived tables
            foreach (String dtName in pnpTable.DerivedTables)
            {
                // Derived tables are looked up by name in the same repository database before
                // recursing.
                PnPTable derivedTable = PR.Database.Tables[dtName];
                ListPlant3DTables(ref Plant3dClasses, derivedTable, ref PR);
            }
        }

        public void MoveUp()
        {
            if (this.SelectedClassMap == null)
            {
                return;
            }

            int selectedindex = this.ClassMaps.IndexOf(this.SelectedClassMap);
            // The first entry cannot move up.
            if (selectedindex == 0)
            {
                return;
            }
            this.ClassMaps.Move(selectedindex, selectedindex - 1);
            // Re-selects the same object, now at the new index. Because the reference is
            // unchanged, the setter raises nothing. For example, moving index 3 gives Move(3, 2)
            // and then selects index 2.
            this.SelectedClassMap = this.ClassMaps[selectedindex - 1];
            NotifyPropertyChanged("ClassMaps");
        }

        public void MoveDown()
        {
            if (this.SelectedClassMap == null)
            {
                return;
            }

            int selectedindex = this.ClassMaps.IndexOf(this.SelectedClassMap);
            // The last entry cannot move down.
            if (selectedindex == this.ClassMaps.Count - 1)
            {
                return;
            }
            this.ClassMaps.Move(selectedindex, selectedindex + 1);
            this.SelectedClassMap = this.ClassMaps[selectedindex + 1];
            NotifyPropertyChanged("ClassMaps");
        }

        private PnPClassMapWrapper m_Selected;
        private PnPMap m_baseMap;

        ObservableCollection<PnPClassMapWrapper> m_pnpClassMaps;
    }

    public class PnPClassMapWrapper : PnPClassMap
    {
        // ============================================================================
        // Constructors
        // ============================================================================
        public PnPClassMapWrapper(PnPClassMap classMap) : base()
        {
            // Copies each member of the given map into this wrapper's base properties.
            this.ExternalObjectName = classMap.ExternalObjectName;
            this.Name = classMap.Name;
            this.Owner = classMap.Owner;
            this.PropertyPairCollection = classMap.PropertyPairCollection;
            this.UIDPropertyNames = classMap.UIDPropertyNames;
        }

        /// <summary>
        /// Used to create a new, empty entry; the caller sets Name.
        /// </summary>
        public PnPClassMapWrapper() : base() { }

        public String DisplayName
        {
            get
            {
                String Name = this.Name;
                // The base class entry shows a resource string instead of its name.
                if (IsBase())
                    Name = Properties.Resources.IDS_MAPPING_BASE_DISPLAY;
                // Port entries show their name formatted into a resource string. This check runs
                // after the base check, so it wins if both match.
                if (IsPort())                       
                    Name = String.Format(Properties.Resources.IDS_MAPPING_BASE_CONNECTION_PORT, this.Name);  
                return Name;
            }
        }

        public Boolean IsExternalObjectNameEditable
        {
            get
            {
                //ExtBaseClass and ExtPortClass cannot have its ext class and props set
                if (IsBase() || IsPort())
                    return false;
                else
                    return true;
            }
        }

        // ============================================================================
        // Private methods
        // ============================================================================
        private Boolean IsBase()
        {
            // The comparison is ordinal and case-insensitive.
            if (String.Compare(Name, PnP3dContentMigration.PnP3dEXTToP3dClassMapping.EXTBASECLASSNAME, System.StringComparison.OrdinalIgnoreCase) == 0)             
                return true;
            return false;
        }

        private Boolean IsPort()
        {
            // Matches PORTSUFFIX followed by one digit from 0 to 9, for example PORTSUFFIX + "3".
            // A suffix of "10" or higher is not a port.
            for (int i = 0; i < 10; i++)
            {
                if (String.Compare(Name, PnP3dContentMigration.PnP3dEXTToP3dClassMapping.PORTSUFFIX + i.ToString(), System.StringComparison.OrdinalIgnoreCase) == 0)           
                    return true;
            }
            return false;
        }
    }
}
#pragma warning restore 67
