/*
 * Model behind the property editor. It keeps user-defined properties in a dictionary from part
 * class (table) name to a PED_UserDefinedPropertyCollection. The constructor fills the dictionary
 * from a UserDefinedPropertyCollection, and SavePropertyEditorData writes it back. The class
 * hierarchy comes from the spec template's parts repository: GetBaseTableNames walks it upward and
 * GetDerivedTableNames walks it downward. CurrentUserDefinedPropertyCollection combines the
 * current class's own properties with flagged copies of its ancestors' properties. Validation
 * keeps a name from being reused along one inheritance line. Add and remove raise PropertyChanged
 * so bound lists re-read the combined collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using CatalogBuilderUI.Models;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace CatalogBuilderUI
{
    public class PropertyEditorData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Built anew on every read, so edits to the returned objects never reach the dictionary.
        /// Changes must go through AddNewUserDefinedProperty or RemoveExistingUserDefinedProperty.
        /// </summary>
        public PED_UserDefinedPropertyCollection CurrentUserDefinedPropertyCollection
        {
            get
            {
                // With no current class the getter returns null, and a list bound to it shows
                // nothing.
                if (string.IsNullOrEmpty(CurrentClassName))
                {
                    return null;
                }

                PED_UserDefinedPropertyCollection userDefinedPropertyCollection = new PED_UserDefinedPropertyCollection();

                if (PEDUserDefinedPropertyDictionary.ContainsKey(CurrentClassName))
                    foreach (PED_UserDefinedProperty pedCurrentClassProperty in PEDUserDefinedPropertyDictionary[CurrentClassName])
                    {
                        // Own properties come first. They are copied, so each keeps its stored
                        // flag.
                        userDefinedPropertyCollection.Add(new PED_UserDefinedProperty(pedCurrentClassProperty));
                    }

                // Ancestors follow, nearest first, and each copy is flagged inherited. For class C
                // with base B and B with base A, B's properties come before A's.
                StringCollection baseTableNames = new StringCollection();
                GetBaseTableNames(CurrentClassName, PRTemplate, ref baseTableNames);

                foreach (string baseTableName in baseTableNames)
                {
                    if (!string.IsNullOrEmpty(baseTableName) && PEDUserDefinedPropertyDictionary.ContainsKey(baseTableName))
                    {
                        foreach (PED_UserDefinedProperty pedBaseClassProperty in PEDUserDefinedPropertyDictionary[baseTableName])
                        {
                            PED_UserDefinedProperty pedInheritedProperty = new PED_UserDefinedProperty(pedBaseClassProperty);
                            pedInheritedProperty.PropertyIsInherited = true;
                            userDefinedPropertyCollection.Add(pedInheritedProperty);
                        }
                    }
                }

                return userDefinedPropertyCollection;
            }
        }

        /// <summary>
        /// Assigning this raises no PropertyChanged, so views must refresh themselves after the
        /// class changes.
        /// </summary>
        public string CurrentClassName { get; set; }

        public Autodesk.ProcessPower.PartsRepository.PartsRepository PRTemplate { get; set; }
        /// <summary>
        /// Keyed by the owning class name. Only own properties are stored here, never inherited
        /// copies.
        /// </summary>
        public Dictionary<string, PED_UserDefinedPropertyCollection> PEDUserDefinedPropertyDictionary { get; set; }

        public PropertyEditorData(UserDefinedPropertyCollection mUserDefinedPropertyCollection)
        {
            // Attaches the parts repository of the database at the spec template path. Every
            // hierarchy lookup below depends on it.
            PRTemplate = Autodesk.ProcessPower.PartsRepository.PartsRepository.AttachedRepository(Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.OpenDatabase(Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.GetSpecTemplatePath()), false);
            PEDUserDefinedPropertyDictionary = new Dictionary<string, PED_UserDefinedPropertyCollection>();

            // Each stored property is filed under its ClassName, and properties of one class keep
            // their input order.
            foreach (UserDefinedProperty userDefinedProperty in mUserDefinedPropertyCollection)
            {
                AddUserDefinedProperty(userDefinedProperty.ClassName, new PED_UserDefinedProperty(userDefinedProperty));
            }
        }

        public void SavePropertyEditorData(ref UserDefinedPropertyCollection mUserDefinedPropertyCollection)
        {
            // Clearing first means the target ends up holding exactly the dictionary's contents:
            // one entry per stored property with its class name. Inherited copies and the
            // inherited flag are not written.
            mUserDefinedPropertyCollection.Clear();
            foreach (KeyValuePair<string, PED_UserDefinedPropertyCollection> KVPUserDefinedPropertyCollection in PEDUserDefinedPropertyDictionary)
            {
                string sClassName = KVPUserDefinedPropertyCollection.Key;
                foreach (PED_UserDefinedProperty property in KVPUserDefinedPropertyCollection.Value)
                {
                    mUserDefinedPropertyCollection.Add(new UserDefinedProperty(sClassName, property.PropertyName,
                        property.PropertyDisplayName, property.PropertyType, property.PropertyLength, property.PropertyDefaultValue));
                }
            }
        }

        /// <summary>
        /// Creates the class's collection on first use. Names are not checked here, because the add
        /// button runs ValidatePropertyNameDeep before reaching this point.
        /// </summary>
        private void AddUserDefinedProperty(string className, PED_UserDefinedProperty pedUserDefinedProperty)
        {
            if (PEDUserDefinedPropertyDictionary.ContainsKey(className))
            {
                PEDUserDefinedPropertyDictionary[className].Add(pedUserDefinedProperty);
            }
            else
            {
                PED_UserDefinedPropertyCollection userDefinedPropertyCollection = new PED_UserDefinedPropertyCollection();
                userDefinedPropertyCollection.Add(pedUserDefinedProperty);
                PEDUserDefinedPropertyDictionary.Add(className, userDefinedPropertyCollection);
            }
        }

        /// <summary>
        /// An unknown class is ignored. A collection emptied by removal stays in the dictionary and
        /// adds nothing when saved.
        /// </summary>
        private void RemoveUserDefinedProperty(string className, string propertyName)
        {
            if (PEDUserDefinedPropertyDictionary.ContainsKey(className))
            {
                PEDUserDefinedPropertyDictionary[className].Remove(propertyName);
            }
        }

        /// <summary>
        /// Appends the direct base table's name and then recurses on it, so the list runs from
        /// parent up to root. A table with no base adds nothing.
        /// </summary>
        private static void GetBaseTableNames(string className, Autodesk.ProcessPower.PartsRepository.PartsRepository prTemplate, ref StringCollection baseTableNames)
        {
            PnPTable pnpTable = prTemplate.GetPartTable(className);
            if (pnpTable.BaseTable != null)
            {
                baseTableNames.Add(pnpTable.BaseTable.Name);
                GetBaseTableNames(pnpTable.BaseTable.Name, prTemplate, ref baseTableNames);
            }
        }

        /// <summary>
        /// Depth-first, with each derived table added before its own descendants. If C has children
        /// X and Y, and X has child Z, the result is X, Z, Y.
        /// </summary>
        private static void GetDerivedTableNames(string className, Autodesk.ProcessPower.PartsRepository.PartsRepository prTemplate, ref StringCollection derivedTableNames)
        {
            PnPTable pnpTable = prTemplate.GetPartTable(className);
            foreach (string sDerivedTableName in pnpTable.DerivedTables)
            {
                derivedTableNames.Add(sDerivedTableName);
                GetDerivedTableNames(sDerivedTableName, prTemplate, ref derivedTableNames);
            }
        }

        /// <summary>
        /// Accepts a non-empty name that contains no character from Path.GetInvalidFileNameChars,
        /// such as '*' or '|'.
        /// </summary>
        public static bool ValidatePropertyName(string sPropertyName)
        {
            if (string.IsNullOrEmpty(sPropertyName))
                return false;

            foreach (char c in Path.GetInvalidFileNameChars())
            {
                if (sPropertyName.Contains(c.ToString()))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Also passes when no name in the class, its ancestors or its descendants matches, so
        /// siblings and unrelated classes may reuse a name. Example: with C deriving from B, adding
        /// "Size" to C fails if B already has "SIZE".
        /// </summary>
        public bool ValidatePropertyNameDeep(string sPropertyName, string sCurrentClassName, Dictionary<string, PED_UserDefinedPropertyCollection> pedUserDefinedPropertyDictionary)
        {
            //Need user to input Class Name
            if (pedUserDefinedPropertyDictionary == null || string.IsNullOrEmpty(sCurrentClassName))
                return false;

            if (pedUserDefinedPropertyDictionary.ContainsKey(sCurrentClassName))
                if (pedUserDefinedPropertyDictionary[sCurrentClassName].Contains(sPropertyName))
                    return false;

            // Ancestors and descendants share one list, because a clash in either direction would
            // show the same name twice in some class's combined list.
            StringCollection tableNames = new StringCollection();
            GetBaseTableNames(sCurrentClassName, PRTemplate, ref tableNames);
            GetDerivedTableNames(sCurrentClassName, PRTemplate, ref tableNames);

            foreach (string sTableName in tableNames)
            {
                if (!string.IsNullOrEmpty(sTableName) && pedUserDefinedPropertyDictionary.ContainsKey(sTableName))
                    if (pedUserDefinedPropertyDictionary[sTableName].Contains(sPropertyName))
                        return false;
            }

            return true;
        }

        /// <summary>
        /// Index 0 (string) or an empty default always passes, and so does any index outside 1 to
        /// 4. Otherwise the text must parse as int (1), double (2), bool (3) or Guid (4). For
        /// example, "3" passes for 1 and 2, and "true" passes only for 3. Any parse exception gives
        /// false.
        /// </summary>
        public static bool ValidatePropertyDefaultValue(int iPropertyTypeSelectedIndex, string sPropertyDefaultValue)
        {
            try
            {
                if (!string.IsNullOrEmpty(sPropertyDefaultValue) && iPropertyTypeSelectedIndex != 0)
                {
                    if (iPropertyTypeSelectedIndex == 1)
                    {
                        //Integer
                        int iPropertyLength = int.Parse(sPropertyDefaultValue);
                    }
                    else if (iPropertyTypeSelectedIndex == 2)
                    {
                        //Double
                        double dPropertyLength = double.Parse(sPropertyDefaultValue);
                    }
                    else if (iPropertyTypeSelectedIndex == 3)
                    {
                        //Bool
                        bool bPropertyDefaultValue = bool.Parse(sPropertyDefaultValue);
                    }
                    else if (iPropertyTypeSelectedIndex == 4)
                    {
                        //GUID
                        Guid guidPropertyDefaultValue = Guid.Parse(sPropertyDefaultValue);
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires a whole number above zero: "5" passes, while "0", "-2" and "abc" fail.
        /// </summary>
        public static bool ValidatePropertyLength(string sPropertyLength)
        {
            try
            {
                int iPropertyLength = int.Parse(sPropertyLength);
                if (iPropertyLength <= 0)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Looks only at the current class's own stored properties and ignores case. A name that
        /// appears in the list only through inheritance returns false.
        /// </summary>
        public bool ValidateExistingUserDefinedProperty(string PropertyName)
        {
            if (PEDUserDefinedPropertyDictionary.ContainsKey(CurrentClassName))
                if (PEDUserDefinedPropertyDictionary[CurrentClassName].Contains(PropertyName))
                {
                    return true;
                }

            return false;
        }

        /// <summary>
        /// Files the new property under CurrentClassName with PropertyIsInherited false. It then
        /// raises PropertyChanged for CurrentUserDefinedPropertyCollection, so bindings call the
        /// getter again.
        /// </summary>
        public void AddNewUserDefinedProperty(string propertyName, string propertyDisplayName, string propertyType, string propertyLength, string propertyDefaultValue)
        {
            AddUserDefinedProperty(CurrentClassName, new PED_UserDefinedProperty(propertyName, propertyDisplayName, propertyType,
                propertyLength, propertyDefaultValue));
            OnPropertyChanged(new PropertyChangedEventArgs("CurrentUserDefinedPropertyCollection"));
        }

        /// <summary>
        /// Removes the first case-insensitive match from the current class, then notifies in the
        /// same way as AddNewUserDefinedProperty.
        /// </summary>
        public void RemoveExistingUserDefinedProperty(string propertyName)
        {
            RemoveUserDefinedProperty(CurrentClassName, propertyName);
            OnPropertyChanged(new PropertyChangedEventArgs("CurrentUserDefinedPropertyCollection"));
        }
    }
}
