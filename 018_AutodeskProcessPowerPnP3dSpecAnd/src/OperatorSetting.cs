/*
 * Stores a set of actuator type entries, each keyed by its ActuatorType, and saves or loads them
 * as XML. The private dictionary is the working store used by Add, Remove, Contains and the
 * lookups. The public ActuatorList exists only for XmlSerializer: ToXml copies the dictionary into
 * the list before writing, and LoadFromXml fills the list from the file and then rebuilds the
 * dictionary from it. Between those calls the list can be out of date, so read entries through the
 * dictionary-based methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Actuate type entry for serializing   
    /// </summary>
    [Serializable]
    public class ActuatorTypeEntry
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create entries while
        /// reading a file; it then sets the properties from the XML.
        /// </summary>
        public ActuatorTypeEntry()
        {
        }

        public ActuatorTypeEntry(String actuatorType, String scriptName, String operatorType, Boolean bControlValve)
        {
            ActuatorType = actuatorType;
            ScriptName = scriptName;
            OperatorType = operatorType;
            BeControlValve = bControlValve;
        }
        public String ActuatorType { get; set; }
        public String ScriptName { get; set; }
        public String OperatorType { get; set; }
        public Boolean BeControlValve { get; set; }
    }

    /// <summary>
    /// collection for ActuatorTypeEntry
    /// </summary>
    [Serializable]
    [XmlType("ActuatorTypeSetting")] 
    public class OperatorSetting
    {
        /// <summary>
        /// Entries are written inside a Collection element, one ActuatorEntry element each, in the
        /// order that CopyToList put them.
        /// </summary>
        [XmlArray("Collection")]
        [XmlArrayItem("ActuatorEntry", typeof(ActuatorTypeEntry))]
        public List<ActuatorTypeEntry> ActuatorList { get; set; }

        /// <summary>
        /// Keyed by ActuatorType with the default ordinal, case-sensitive string comparison; a null
        /// key throws in any method that reaches the dictionary with it.
        /// </summary>
        [XmlIgnore()]
        private Dictionary<string, ActuatorTypeEntry> ActuatorTypeEntryDictionary { get; set; }

        public OperatorSetting()
        {
            ActuatorTypeEntryDictionary = new Dictionary<String, ActuatorTypeEntry>();
            ActuatorList = new List<ActuatorTypeEntry>();
        }

        /// <summary>
        /// Empties only the dictionary; ActuatorList keeps its old entries until the next ToXml
        /// rebuilds it.
        /// </summary>
        public void Clear()
        {
            ActuatorTypeEntryDictionary.Clear();
        }

        /// <summary>
        /// Add ActuatorTypeEntry into collection
        /// </summary>
        /// <param name="actuatorType"></param>
        /// <param name="scriptName"></param>
        /// <param name="operatorType"></param>
        public void Add(String actuatorType, String scriptName, String operatorType, Boolean bControlValve)
        {
            ActuatorTypeEntry entry = new ActuatorTypeEntry(actuatorType, scriptName, operatorType, bControlValve);
            Add(entry);
        }

        /// <summary>
        /// Add ActuatorTypeEntry into collecion
        /// </summary>
        /// <param name="entry"></param>
        public void Add(ActuatorTypeEntry entry)
        {
            // Adding an entry whose ActuatorType is already present replaces the stored entry
            // instead of throwing, so the last Add wins.
            if (Contains(entry.ActuatorType))
            {
                ActuatorTypeEntryDictionary[entry.ActuatorType] = entry;
            }
            else
            {
                ActuatorTypeEntryDictionary.Add(entry.ActuatorType, entry);
            }
        }

        /// <summary>
        /// Remove ActuatorTypeEntry with the specified ActuatorType from collection
        /// </summary>
        /// <param name="actuatorType"></param>
        /// <returns></returns>
        public bool Remove(string actuatorType)
        {
            // Returns true when the type is absent, so a caller cannot tell a removal from a
            // missing key by the result.
            return Contains(actuatorType) ? ActuatorTypeEntryDictionary.Remove(actuatorType): true;
        }

        /// <summary>
        /// Return true if collection contains ActuatorTypeEntry with the specified ActuatorType
        /// </summary>
        /// <param name="actuatorType"></param>
        /// <returns></returns>
        public bool Contains(string actuatorType)
        {
            return ActuatorTypeEntryDictionary.ContainsKey(actuatorType);
        }
        
        /// <summary>
        /// Get  ActuatorTypeEntry with the specified ActuatorType
        /// </summary>
        /// <param name="actuatorType"></param>
        /// <returns></returns>
        public ActuatorTypeEntry GetActuatorTypeEntry(String actuatorType)
        {
            // Returns null for an unknown type rather than throwing.
            if (!Contains(actuatorType))
            {
                return null;
            }
            ActuatorTypeEntry res = null;
            ActuatorTypeEntryDictionary.TryGetValue(actuatorType, out res);            
            return res;         
        }

        /// <summary>
        /// Get the first entry match the specified script name
        /// </summary>
        /// <param name="scriptName"></param>
        /// <returns></returns>
        public ActuatorTypeEntry GetFirstMatchEntry(String scriptName)
        {
            // Compares ScriptName ordinally and ignores case, so "ABC" matches "abc". When several
            // entries share a script name, the one reached first in dictionary enumeration order
            // is returned; null is returned if none match.
            foreach(KeyValuePair<string, ActuatorTypeEntry> pair in ActuatorTypeEntryDictionary)
            { 
                ActuatorTypeEntry entry = pair.Value as ActuatorTypeEntry;
                if (String.Compare(entry.ScriptName, scriptName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// Return the count of the collection.
        /// </summary>
        [XmlIgnore]
        public int Count
        {
            get { return ActuatorTypeEntryDictionary.Count; }
        }

        /// <summary>
        /// Get the ActuatorTypeEntry entries in the collection as a Dictionary
        /// </summary>
        /// <returns>A Dictionary with all ActuatorTypeEntry entries in the collection</returns>
        public Dictionary<string, ActuatorTypeEntry> GetActuatorTypeEntryDictionary()
        {
            // Builds a new dictionary, so callers can add or remove keys without touching this
            // collection. The entry objects are shared, so changing an entry's properties changes
            // the stored one.
            Dictionary<String, ActuatorTypeEntry> dictionary = new Dictionary<String, ActuatorTypeEntry>();
 
            foreach (KeyValuePair<string, ActuatorTypeEntry> pair in ActuatorTypeEntryDictionary)
            {
                dictionary.Add(pair.Key, pair.Value);
            }
            return dictionary;
        }

        /// <summary>
        /// Copy ActuatorTypeEntry in dictionary to list.
        /// </summary>
        private void CopyToList()
        {
            ActuatorList.Clear();
            foreach (KeyValuePair<string, ActuatorTypeEntry> pair in ActuatorTypeEntryDictionary)
            {
                ActuatorList.Add(pair.Value);
            }
        }

        /// <summary>
        /// Serialize ActuatorType entry collection into the specified xml file
        /// </summary>
        /// <param name="XMLFilePath">The file path</param>
        public void ToXml(String XMLFilePath)
        {
            // The list must be refreshed first, because the serializer writes ActuatorList and not
            // the dictionary.
            CopyToList();
            String filepath = XMLFilePath;
            // A null or empty path falls back to the fixed path from GetSettingFilePath.
            if (String.IsNullOrEmpty(filepath))
            {
                filepath = GetSettingFilePath();
            }

            XmlSerializer xmlFormat = new XmlSerializer(typeof(OperatorSetting));
            // XmlTextWriter with Encoding.Unicode writes the file as UTF-16 and replaces any
            // existing file at that path.
            XmlWriter xmlWriter = new XmlTextWriter(filepath, Encoding.Unicode);
            xmlFormat.Serialize(xmlWriter, this);
            xmlWriter.Flush();
            xmlWriter.Close();
        }

        /// <summary>
        /// Initial the fictionary 
        /// </summary>
        private void InitDictionary()
        {
            ActuatorTypeEntryDictionary.Clear();
            foreach (ActuatorTypeEntry entry in ActuatorList)
            {
                // Dictionary.Add throws ArgumentException if the file holds two entries with the
                // same ActuatorType, unlike this class's Add, which replaces.
                ActuatorTypeEntryDictionary.Add(entry.ActuatorType, entry);
            }
        }

        public static OperatorSetting LoadFromXml(String XMLFilePath)
        {
            String filepath = XMLFilePath;
            if (String.IsNullOrEmpty(filepath))
            {
                filepath = GetSettingFilePath();
            }
            OperatorSetting  setting = null;
            // Returns null, not an empty setting, when the file does not exist or when its root
            // element is not what the serializer expects.
            if (File.Exists(filepath))
            {
                XmlTextReader xmlReader = new XmlTextReader(filepath);
                // With no resolver, the reader does not fetch external resources named in the
                // document.
                xmlReader.XmlResolver = null;
                XmlSerializer serializer = new XmlSerializer(typeof(OperatorSetting));
                if (serializer.CanDeserialize(xmlReader))
                {
                    setting = (OperatorSetting)serializer.Deserialize(xmlReader);
                }
                xmlReader.Close();
                if (setting != null)
                {
                    setting.InitDictionary();
                }
            }
            return setting;            
        }

        public static String GetSettingFilePath()
        {
            return @"C:\OperatorSetting.xml";
        }
    }
}
