/*
 * Records, for each part class, which properties are updated automatically. The data lives in
 * SizeSettingDataSet as one DataTable per class and is saved to XML through XmlSerializer.
 * GetFromDBSchema builds the tables from the parts repository schema, starting at EngineeringItems
 * and recursing into derived classes, while LoadFromXml restores a saved set and ToXml writes one
 * back. Built-in always-update and never-update lists are chosen by the setting type, built lazily
 * on first use and left out of the tables. The query methods merge a class's own table with those
 * of its base classes up to EngineeringItems, then add the built-in lists to give the final update
 * or unchecked property sets.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs;

using PartsRepository = Autodesk.ProcessPower.PartsRepository.PartsRepository;

/// <summary>
/// The root element takes the class name with no namespace, and LoadFromXml's CanDeserialize check
/// depends on that. XmlSerializer writes only the public read/write properties, so the repository,
/// setting type and file path are not saved.
/// </summary>
[XmlRoot(Namespace = "", IsNullable = false)]
public class SpecUpdateSettings
{
    /// <summary>
    /// These name the columns of every settings table: PROPERTY is the column name at index 0,
    /// PROPERTY_NAME the display name at index 1 and also the sort key, and UPDATE_AUTOMATICALLY
    /// the bool flag at index 2. Most of the code reads them by index; getPartClassSettingStatus
    /// reads by name.
    /// </summary>
    private static readonly string UPDATE_AUTOMATICALLY = "Update Automatically";

    private static readonly string PROPERTY_NAME = "Property Name";

    private static readonly string PROPERTY = "Property";

    /// <summary>
    /// This is where ToXml writes. It is set only through SetXmlFilePath or a ToXml argument and
    /// never by LoadFromXml.
    /// </summary>
    private string m_SettingFileName;

    /// <summary>
    /// Set only by GetFromDBSchema and used while building tables to resolve display names, so
    /// instances made by LoadFromXml carry none.
    /// </summary>
    private PartsRepository m_Repository;

    /// <summary>
    /// Selects which built-in lists InitDefaultProperties builds. Those lists are cached, so the
    /// type must be in place before the first default lookup.
    /// </summary>
    private SettingType m_SettingType;

    /// <summary>
    /// Maps a class name to the property names that are always updated. It is null until the first
    /// default lookup and then built once per instance; keys compare case-sensitively.
    /// </summary>
    private Dictionary<string, StringCollection> DefaultUpdateClassProps;

    /// <summary>
    /// Maps a class name to the property names that are never updated, and is built in the same
    /// call as DefaultUpdateClassProps.
    /// </summary>
    private Dictionary<string, StringCollection> DefaultNotUpdateClassProps;

    /// <summary>
    /// Holds one table per part class, named after the class, with one row per property the user
    /// can choose. XmlSerializer saves it along with the two flags.
    /// </summary>
    public DataSet SizeSettingDataSet { get; set; }

    public bool BeUpdateUserAddedProperty { get; set; }

    public bool BeUpdateGeometryProperty { get; set; }

    /// <summary>
    /// Callers get instances through GetFromDBSchema or LoadFromXml; the data set starts empty.
    /// </summary>
    private SpecUpdateSettings()
    {
        SizeSettingDataSet = new DataSet();
    }

    public void SetXmlFilePath(string filePath)
    {
        m_SettingFileName = filePath;
    }

    /// <summary>
    /// Returns null for a null repository. The object initializer sets m_SettingType before
    /// AddPartClassSetting runs. This order matters because building the tables triggers
    /// InitDefaultProperties, whose cached lists depend on the type. Every row starts checked and
    /// both flags are set to true.
    /// </summary>
    public static SpecUpdateSettings GetFromDBSchema(PartsRepository repos, SettingType type)
    {
        if (repos == null)
        {
            return null;
        }
        var specUpdateSettings = new SpecUpdateSettings
        {
            m_Repository =  repos, m_SettingType =  type
        };
        specUpdateSettings.AddPartClassSetting(HelperStringUtils.EngineeringItems);
        specUpdateSettings.BeUpdateUserAddedProperty = true;
        specUpdateSettings.BeUpdateGeometryProperty = true;
        return specUpdateSettings;
    }

    /// <summary>
    /// Returns null when the file is missing, when its root element is not SpecUpdateSettings, or
    /// when reading throws, since every exception is caught here. The loaded instance has no
    /// repository and no file path, so a bare ToXml call writes nothing until SetXmlFilePath is
    /// called.
    /// </summary>
    public static SpecUpdateSettings LoadFromXml(string filePath, SettingType type)
    {
        SpecUpdateSettings result = null;
        try
        {
            if (File.Exists(filePath))
            {
                var reader =  new XmlTextReader(filePath);
                // With no resolver, external DTDs or entities that the file references are not
                // fetched.
                reader.XmlResolver = null;
                var serializer = new XmlSerializer(typeof(SpecUpdateSettings));
                if (serializer.CanDeserialize(reader))
                {
                    result = serializer.Deserialize(reader) as SpecUpdateSettings;
                    // The setting type is not serialized, so it is restored here, before any
                    // default lookup caches the lists.
                    result.m_SettingType =  type;
                }
                reader.Close();
            }
        }
        catch (Exception e)
        {
        }
        return result;
    }

    /// <summary>
    /// Copies the flags of otherSetting into the destination's existing rows, matched first by
    /// table name and then by property key. Unmatched rows keep their values, and tables that exist
    /// only in otherSetting are not added. Example: destination Elbow {A: true, B: true} with other
    /// Elbow {A: false} gives {A: false, B: true}. Both bool flags are copied too; a null argument
    /// changes nothing.
    /// </summary>
    public static void MergeCopy(ref SpecUpdateSettings destinationSetting, SpecUpdateSettings otherSetting)
    {
        if (destinationSetting == null || otherSetting == null)
        {
            return;
        }
        foreach (DataTable dt in destinationSetting.SizeSettingDataSet.Tables)
        {
            // Null when otherSetting has no table of this name, and such a table is skipped.
            Dictionary<string, bool> temp = otherSetting.getPartClassSettingDictionary(dt.TableName);
            if (temp != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    string str = row[0] as string;
                    if (temp.ContainsKey(str))
                    {
                        row[2] = temp[str];
                    }
                }
            }
        }
        destinationSetting.BeUpdateUserAddedProperty = otherSetting.BeUpdateUserAddedProperty;
        destinationSetting.BeUpdateGeometryProperty = otherSetting.BeUpdateGeometryProperty;
    }

    /// <summary>
    /// Rebuilds both dictionaries from scratch for m_SettingType; any type other than eSpecEditor
    /// or eProject leaves both empty. The default lookups call it lazily when their dictionary is
    /// null.
    /// </summary>
    private void InitDefaultProperties()
    {
        DefaultUpdateClassProps = new Dictionary<string, StringCollection>();
        DefaultNotUpdateClassProps = new Dictionary<string, StringCollection>();
        switch (m_SettingType)
        {
            // Spec editor mode forces the listed EngineeringItems properties to update and never
            // updates the cut values of Elbow, PipeBend and Pipe.
            case SettingType.eSpecEditor:
            {
                var updateEngineeringItems = new StringCollection
                {
                    "ContentDomain",
                    "ContentGeometryParamDefinition",
                    "ContentGeometryTemplate",
                    "CatalogId",
                    "CatalogPartId",
                    "PartStatus",
                    "PartVersion",
                    "ConnectionPortCount",
                    "ComponentDesignation"
                };
                DefaultUpdateClassProps.Add(HelperStringUtils.EngineeringItems, updateEngineeringItems);
                var elbow = new StringCollection();
                elbow.Add("CutbackAngle");
                DefaultNotUpdateClassProps.Add("Elbow", elbow);
                var bend = new StringCollection();
                bend.Add("CutLength");
                DefaultNotUpdateClassProps.Add("PipeBend", bend);
                var pipe = new StringCollection();
                pipe.Add("CutLength");
                DefaultNotUpdateClassProps.Add("Pipe", pipe);
                break;
            }
            // Project mode keeps a shorter EngineeringItems update list and adds SpecRecordId for
            // PipeRunComponent and Fasteners. It also marks the listed properties of
            // EngineeringItems, Fasteners, PipeRunComponent, Elbow, PipeBend, Instrument, Pipe and
            // Valve as never updated.
            case SettingType.eProject:
            {
                var updateEngineeringItems2 = new StringCollection
                {
                    "ConnectionPortCount",
                    "ComponentDesignation"
                };
                DefaultUpdateClassProps.Add(HelperStringUtils.EngineeringItems, updateEngineeringItems2);
                var pipeRunComponent = new StringCollection();
                pipeRunComponent.Add("SpecRecordId");
                DefaultUpdateClassProps.Add("PipeRunComponent", pipeRunComponent);
                var fasteners = new StringCollection();
                fasteners.Add("SpecRecordId");
                DefaultUpdateClassProps.Add("Fasteners", fasteners);
                var notUpdateEngineeringItems = new StringCollection
                {
                    "AcquisitionProperties", "Position X", "Position Y", "Position Z",
                    "Spec", "COG X", "COG Y", "COG Z"
                };
                DefaultNotUpdateClassProps.Add(HelperStringUtils.EngineeringItems, notUpdateEngineeringItems);
                var notUpdateFasteners = new StringCollection
                {
                    "InsulationSpec", "InsulationThickness", "InsulationType", "LineNumberTag",
                    "Required Spec", "Service", "SpoolNumber", "TracingSpec",
                    "TracingType", "Unit"
                };
                DefaultNotUpdateClassProps.Add("Fasteners", notUpdateFasteners);
                var notUpdatePipeRunComponent = new StringCollection
                {
                    "InsulationSpec", "InsulationThickness", "InsulationType", "LineNumberTag",
                    "Required Spec", "Service", "SpoolNumber", "Tag",
                    "TieInNumber", "TracingSpec", "TracingType", "Unit"
                };
                DefaultNotUpdateClassProps.Add("PipeRunComponent", notUpdatePipeRunComponent);
                var noTouchElbow = new StringCollection();
                noTouchElbow.Add("CutbackAngle");
                DefaultNotUpdateClassProps.Add("Elbow", noTouchElbow);
                var noTouchBend = new StringCollection();
                noTouchBend.Add("CutLength");
                DefaultNotUpdateClassProps.Add("PipeBend", noTouchBend);
                var noTouchInst = new StringCollection();
                noTouchInst.Add("Area");
                noTouchInst.Add("Type");
                noTouchInst.Add("LoopNumber");
                DefaultNotUpdateClassProps.Add("Instrument", noTouchInst);
                var noTouchPipe = new StringCollection();
                noTouchPipe.Add("CutLength");
                DefaultNotUpdateClassProps.Add("Pipe", noTouchPipe);
                var noTouchValve = new StringCollection();
                noTouchValve.Add("Number");
                DefaultNotUpdateClassProps.Add("Valve", noTouchValve);
                break;
            }
        }
    }

    /// <summary>
    /// Returns a new copy of the class's own always-update list with no duplicates, or an empty
    /// collection when the class has no entry. Ancestors are not included, and the lookup is
    /// case-sensitive.
    /// </summary>
    public StringCollection GetDefaultUpdateClassProps(string className)
    {
        if (DefaultUpdateClassProps == null)
        {
            InitDefaultProperties();
        }
        var defaultProps = new StringCollection();
        if (DefaultUpdateClassProps.ContainsKey(className))
        {
            StringCollection props = DefaultUpdateClassProps[className];
            if (props is { Count: > 0 })
            {
                foreach (string prop in props)
                {
                    if (!defaultProps.Contains(prop))
                    {
                        defaultProps.Add(prop);
                    }
                }
            }
        }
        return defaultProps;
    }

    /// <summary>
    /// Works like GetDefaultUpdateClassProps, but returns the class's own never-update list.
    /// </summary>
    public StringCollection GetDefaultNotUpdateClassProps(string className)
    {
        if (DefaultNotUpdateClassProps == null)
        {
            InitDefaultProperties();
        }
        var defaultProps = new StringCollection();
        if (DefaultNotUpdateClassProps.ContainsKey(className))
        {
            StringCollection props = DefaultNotUpdateClassProps[className];
            if (props is { Count: > 0 })
            {
                foreach (string prop in props)
                {
                    if (!defaultProps.Contains(prop))
                    {
                        defaultProps.Add(prop);
                    }
                }
            }
        }
        return defaultProps;
    }

    /// <summary>
    /// Starts from the class's own list, then follows BaseTable links and adds each ancestor's
    /// list, skipping names already present. Returns null for a null repository.
    /// </summary>
    public StringCollection GetDefaultUpdateFullClassProps(string className, PartsRepository repos)
    {
        if (repos == null)
        {
            return null;
        }
        if (DefaultUpdateClassProps == null)
        {
            InitDefaultProperties();
        }
        var defaultProps = new StringCollection();
        if (DefaultUpdateClassProps.ContainsKey(className))
        {
            StringCollection props = DefaultUpdateClassProps[className];
            if (props is { Count: > 0 })
            {
                foreach (string prop in props)
                {
                    if (!defaultProps.Contains(prop))
                    {
                        defaultProps.Add(prop);
                    }
                }
            }
        }
        PnPTable table = repos.Database.Tables[className];
        // The name is checked before stepping up, so a chain that reaches EngineeringItems adds
        // that class's list once and then stops. Example in eProject mode: if PipeRunComponent's
        // base is EngineeringItems, the result for PipeRunComponent is SpecRecordId,
        // ConnectionPortCount, ComponentDesignation.
        while (string.Compare(table.Name, HelperStringUtils.EngineeringItems, StringComparison.Ordinal) != 0 && table.BaseTable != null)
        {
            table = table.BaseTable;
            if (DefaultUpdateClassProps.ContainsKey(table.Name))
            {
                StringCollection props2 = DefaultUpdateClassProps[table.Name];
                if (props2 is { Count: > 0 })
                {
                    foreach (string prop2 in props2)
                    {
                        if (!defaultProps.Contains(prop2))
                        {
                            defaultProps.Add(prop2);
                        }
                    }
                }
            }
        }
        return defaultProps;
    }

    /// <summary>
    /// Mirrors GetDefaultUpdateFullClassProps for the never-update lists. In eProject mode with the
    /// same chain, PipeRunComponent gives its twelve listed names followed by the eight
    /// EngineeringItems names, twenty in all.
    /// </summary>
    public StringCollection GetDefaultNotUpdateFullClassProps(string className, PartsRepository repos)
    {
        if (repos == null)
        {
            return null;
        }
        if (DefaultNotUpdateClassProps == null)
        {
            InitDefaultProperties();
        }
        var defaultProps = new StringCollection();
        if (DefaultNotUpdateClassProps.ContainsKey(className))
        {
            StringCollection props = DefaultNotUpdateClassProps[className];
            if (props is { Count: > 0 })
            {
                foreach (string prop in props)
                {
                    if (!defaultProps.Contains(prop))
                    {
                        defaultProps.Add(prop);
                    }
                }
            }
        }
        PnPTable table = repos.Database.Tables[className];
        while (string.Compare(table.Name, HelperStringUtils.EngineeringItems, StringComparison.Ordinal) != 0 && table.BaseTable != null)
        {
            table = table.BaseTable;
            if (DefaultNotUpdateClassProps.ContainsKey(table.Name))
            {
                StringCollection props2 = DefaultNotUpdateClassProps[table.Name];
                if (props2 is { Count: > 0 })
                {
                    foreach (string prop2 in props2)
                    {
                        if (!defaultProps.Contains(prop2))
                        {
                            defaultProps.Add(prop2);
                        }
                    }
                }
            }
        }
        return defaultProps;
    }

    /// <summary>
    /// Returns true when otherSetting has, for every table in this instance, a table with the same
    /// row count and the same flag for each key. An empty table matches a missing or empty table on
    /// the other side, but a non-empty table never matches a missing one. Example: {A: true}
    /// compared with {A: false} returns false at the first row.
    /// </summary>
    public bool PropertySetCompare(SpecUpdateSettings otherSetting)
    {
        if (otherSetting == null)
        {
            return false;
        }
        var identical = true;
        foreach (DataTable dt in SizeSettingDataSet.Tables)
        {
            Dictionary<string, bool> dic = otherSetting.getPartClassSettingDictionary(dt.TableName);
            if (dt.Rows.Count == 0)
            {
                if (dic == null || dic.Count == 0)
                {
                    continue;
                }
                return false;
            }
            // The keys inside a dictionary are unique, so equal counts plus every key being found
            // means both sides hold the same key set.
            if (dic == null || dt.Rows.Count != dic.Count)
            {
                return false;
            }
            foreach (DataRow row in dt.Rows)
            {
                string str = row[0] as string;
                var value = (bool)row[2];
                if (!dic.ContainsKey(str) || value != dic[str])
                {
                    return false;
                }
            }
        }
        return identical;
    }

    /// <summary>
    /// A non-empty filePath replaces the stored path, and with no path stored nothing is written.
    /// The target file is overwritten, and any failure is caught and ignored.
    /// </summary>
    public void ToXml(string filePath = null)
    {
        if (!string.IsNullOrEmpty(filePath))
        {
            SetXmlFilePath(filePath);
        }
        if (string.IsNullOrEmpty(m_SettingFileName))
        {
            return;
        }
        try
        {
            var serializer = new XmlSerializer(typeof(SpecUpdateSettings));
            TextWriter textWriter = new StreamWriter(m_SettingFileName);
            serializer.Serialize(textWriter, this);
            textWriter.Close();
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Tries, in order, the part property's display name, the port property's display name and the
    /// resource text for the DefaultOperator pseudo-property. If none applies it returns the raw
    /// name, and it also returns the raw name when there is no repository.
    /// </summary>
    private string GetPropertyDisplayName(string ClassName, string PropertyName)
    {
        if (m_Repository == null)
        {
            return PropertyName;
        }
        var partProperty = m_Repository.GetPartProperty(ClassName, PropertyName, false);
        if (partProperty != null)
        {
            return partProperty.DisplayName;
        }
        var portProperty = m_Repository.GetPortProperty(ClassName, PropertyName);
        if (portProperty != null)
        {
            return portProperty.DisplayName;
        }
        if (string.Compare(PropertyName, HelperStringUtils.DefaultOperator, StringComparison.OrdinalIgnoreCase) == 0)
        {
            return Resources.IDS_Default_Actuator_Display_Name;
        }
        return PropertyName;
    }

    private DataTable InitDataTableForPnPTable(PnPTable BaseTable)
    {
        var table = new DataTable();
        string name = BaseTable.Name;
        table.TableName = name;
        table.Columns.Add(PROPERTY, typeof(string));
        table.Columns.Add(PROPERTY_NAME, typeof(string));
        table.Columns.Add(UPDATE_AUTOMATICALLY, typeof(bool));
        StringCollection updateProps = GetDefaultUpdateClassProps(name);
        StringCollection notUpdateProps = GetDefaultNotUpdateClassProps(name);
        foreach (PnPColumn col in BaseTable.Columns)
        {
            if (col.IsSystem || col.IsAutogenerated || col.IsUnique)
            {
                continue;
            }
            string colName = col.Name;
            if (updateProps.Contains(colName) || notUpdateProps.Contains(colName))
            {
                continue;
            }
            // Guid columns are dropped, with one exception. A Valve column named
            // ActuatorPartSizeId, with both names matched case-insensitively, becomes the row
            // DefaultOperator. Its display name comes from the repository or, failing that, from
            // the resource text.
            if (col.ColumnType.FullName.Equals("System.Guid"))
            {
                if (string.Compare(name, "Valve", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (string.Compare(colName, "ActuatorPartSizeId", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        continue;
                    }
                    colName = HelperStringUtils.DefaultOperator;
                }
                else
                {
                    continue;
                }
            }
            string dispName = GetPropertyDisplayName(name, colName);
            DataRow row = table.NewRow();
            row[0] = colName;
            row[1] = dispName;
            row[2] = true;
            table.Rows.Add(row);
        }
        // Sorts the rows by display name. ToTable returns a new table, which replaces the unsorted
        // one.
        if (table.Rows.Count > 1)
        {
            DataView dView = table.DefaultView;
            dView.Sort = PROPERTY_NAME;
            table = dView.ToTable();
        }
        return table;
    }

    /// <summary>
    /// Adds the class's table unless a table of that name already exists, then recurses into every
    /// derived class except Equipment and Nozzle, which leaves out their entire subtrees. An
    /// unknown class name ends that branch without error.
    /// </summary>
    private void AddPartClassSetting(string tableName)
    {
        PnPTable t = m_Repository.Database.Tables[tableName];
        if (t == null)
        {
            return;
        }
        DataTable table = InitDataTableForPnPTable(t);
        if (!SizeSettingDataSet.Tables.Contains(table.TableName))
        {
            SizeSettingDataSet.Tables.Add(table);
        }
        foreach (string derivedTableName in t.DerivedTables)
        {
            if (string.Compare(derivedTableName, HelperStringUtils.Equipment, StringComparison.OrdinalIgnoreCase) != 0 && string.Compare(derivedTableName, HelperStringUtils.Nozzle, StringComparison.OrdinalIgnoreCase) != 0)
            {
                AddPartClassSetting(derivedTableName);
            }
        }
    }

    /// <summary>
    /// Returns null when the data set has no table with this name.
    /// </summary>
    public DataTable getPartClassSettingDataTable(string className)
    {
        DataTable dataTable = null;
        if (SizeSettingDataSet.Tables.Contains(className))
        {
            dataTable = SizeSettingDataSet.Tables[className];
        }
        return dataTable;
    }

    /// <summary>
    /// Sets every flag in the class's stored table to true in place and returns that same table, or
    /// null when there is none.
    /// </summary>
    public DataTable getPartClassSettingDataTableAllChecked(string className)
    {
        DataTable dataTable = getPartClassSettingDataTable(className);
        if (dataTable != null)
        {
            foreach (DataRow row in dataTable.Rows)
            {
                row[2] = true;
            }
        }
        return dataTable;
    }

    /// <summary>
    /// Sets every flag in the stored table to false in place and returns it, or null when there is
    /// none.
    /// </summary>
    public DataTable getPartClassSettingDataTableAllUnchecked(string className)
    {
        DataTable dataTable = getPartClassSettingDataTable(className);
        if (dataTable != null)
        {
            foreach (DataRow row in dataTable.Rows)
            {
                row[2] = false;
            }
        }
        return dataTable;
    }

    /// <summary>
    /// Returns false and leaves both counters unchanged when the class has no table. Example: five
    /// rows, three of them checked, give totalNum 5 and checkedNun 3.
    /// </summary>
    public bool getPartClassSettingStatus(string className, ref int totalNum, ref int checkedNun)
    {
        DataTable dataTable = getPartClassSettingDataTable(className);
        if (dataTable == null)
        {
            return false;
        }
        totalNum = dataTable.Rows.Count;
        checkedNun = 0;
        foreach (DataRow row in dataTable.Rows)
        {
            if (bool.Parse(row[UPDATE_AUTOMATICALLY].ToString()))
            {
                checkedNun++;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns true when the class has no table or no row has that key. If several rows match, the
    /// last one wins, and an exception during the scan leaves the value found so far.
    /// </summary>
    public bool getPropertyStatus(string className, string propertyName)
    {
        var result = true;
        DataTable dataTable = SizeSettingDataSet.Tables[className];
        if (dataTable != null)
        {
            try
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    if ((row[0] as string).Equals(propertyName))
                    {
                        result = bool.Parse(row[2].ToString());
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Maps each property key to its flag. Returns null when the class has no table or the table
    /// has fewer than three columns; a duplicate key makes Dictionary.Add throw.
    /// </summary>
    public Dictionary<string, bool> getPartClassSettingDictionary(string className)
    {
        DataTable dataTable = getPartClassSettingDataTable(className);
        if (dataTable == null)
        {
            return null;
        }
        if (dataTable.Columns.Count < 3)
        {
            return null;
        }
        var result = new Dictionary<string, bool>();
        foreach (DataRow row in dataTable.Rows)
        {
            string key = row[0] as string;
            var value = bool.Parse(row[2].ToString());
            result.Add(key, value);
        }
        return result;
    }

    /// <summary>
    /// Returns null only when the repository is null.
    /// </summary>
    public Dictionary<string, bool> getPartClassFullSettingDictionary(string className, PartsRepository repos)
    {
        if (repos == null)
        {
            return null;
        }
        Dictionary<string, bool> fullDict = null;
        try
        {
            // A class with no table of its own starts from an empty dictionary, so its ancestors
            // still contribute.
            fullDict = getPartClassSettingDictionary(className) ?? new Dictionary<string, bool>();
            PnPTable table = repos.Database.Tables[className];
            // Derived-class rows win over ancestor rows, because a key is added only when it is
            // absent. Any exception, including a null table, is swallowed and leaves whatever was
            // merged so far.
            while (string.Compare(table.Name, HelperStringUtils.EngineeringItems, StringComparison.Ordinal) != 0 && table.BaseTable != null)
            {
                table = table.BaseTable;
                Dictionary<string, bool> dict = getPartClassSettingDictionary(table.Name);
                if (dict == null)
                {
                    continue;
                }
                foreach (KeyValuePair<string, bool> pair in dict)
                {
                    if (!fullDict.ContainsKey(pair.Key))
                    {
                        fullDict.Add(pair.Key, pair.Value);
                    }
                }
            }
        }
        catch (Exception e)
        {
        }
        return fullDict;
    }

    /// <summary>
    /// Builds the union of the checked keys from the class and its ancestors and the built-in
    /// always-update names for the same chain. When bIncludeCustomProp is set, it also adds columns
    /// whose ADDEDPROPERTY attribute is "true", ignoring case. Names already present are not added
    /// again.
    /// </summary>
    public StringCollection getPartClassUpdateProps(string className, PartsRepository repos, bool bIncludeCustomProp)
    {
        if (repos == null)
        {
            return null;
        }
        // Empty when the class has no settings table of its own. It is null only if reading that
        // table threw, and the foreach below then throws.
        Dictionary<string, bool> dictionary = getPartClassFullSettingDictionary(className, repos);
        var properties = new StringCollection();
        foreach (KeyValuePair<string, bool> pair in dictionary)
        {
            if (pair.Value)
            {
                properties.Add(pair.Key);
            }
        }
        StringCollection defaultProps = GetDefaultUpdateFullClassProps(className, repos);
        GetDefaultNotUpdateFullClassProps(className, repos);
        foreach (string defaultProp in defaultProps)
        {
            if (!properties.Contains(defaultProp))
            {
                properties.Add(defaultProp);
            }
        }
        if (bIncludeCustomProp)
        {
            PnPTable table = repos.Database.Tables[className];
            if (table != null)
            {
                foreach (PnPColumn col in table.AllColumns)
                {
                    var str = table.GetColumnAttribute(col.Name, "ADDEDPROPERTY");
                    if (str != null && string.Compare(str, "true", StringComparison.OrdinalIgnoreCase) == 0 && !properties.Contains(col.Name))
                    {
                        properties.Add(col.Name);
                    }
                }
            }
        }
        return properties;
    }

    /// <summary>
    /// Builds the union of the unchecked keys from the class and its ancestors and the built-in
    /// never-update names for the same chain, skipping repeats. Returns null for a null repository.
    /// </summary>
    public StringCollection getPartClassUncheckedProps(string className, PartsRepository repos)
    {
        if (repos == null)
        {
            return null;
        }
        Dictionary<string, bool> dictionary = getPartClassFullSettingDictionary(className, repos);
        var properties = new StringCollection();
        foreach (KeyValuePair<string, bool> pair in dictionary)
        {
            if (!pair.Value)
            {
                properties.Add(pair.Key);
            }
        }
        StringCollection defaultProps = GetDefaultNotUpdateFullClassProps(className, repos);
        foreach (string noUpdateProp in defaultProps)
        {
            if (!properties.Contains(noUpdateProp))
            {
                properties.Add(noUpdateProp);
            }
        }
        return properties;
    }

    /// <summary>
    /// Lists the class's AllColumns entries whose isNewCreation attribute is "true", ignoring case,
    /// and returns an empty collection for an unknown class. This attribute is separate from the
    /// ADDEDPROPERTY attribute that getPartClassUpdateProps reads.
    /// </summary>
    public StringCollection getPartClassCustomProps(string className, PartsRepository repos)
    {
        if (repos == null)
        {
            return null;
        }
        var properties = new StringCollection();
        PnPTable table = repos.Database.Tables[className];
        if (table != null)
        {
            foreach (PnPColumn col in table.AllColumns)
            {
                var str = table.GetColumnAttribute(col.Name, "isNewCreation");
                if (str != null && string.Compare(str, "true", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    properties.Add(col.Name);
                }
            }
        }
        return properties;
    }
}
