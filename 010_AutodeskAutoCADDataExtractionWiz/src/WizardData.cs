// The wizard's state (WizardData and the data of each page): what the pages show and what the user chose,
// loaded from and saved to the extraction settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using Autodesk.AutoCAD.DataExtraction;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// Each page keeps its data here between visits. Dirty starts true, so a page loads from its
    /// data the first time it is shown. DefineSourcePanel sets the object page's flag again when
    /// the drawing list changes.
    /// </summary>
    public abstract class PanelData
    {
        /// <summary>True when the page must reload its controls from this data.</summary>
        public bool Dirty { get; set; } = true;
    }

    public class BeginPanelData : PanelData
    {
        public string DxFileName { get; set; } = string.Empty;
        public string CreateTemplateFileName { get; set; } = string.Empty;
        public string EditTemplateFileName { get; set; } = string.Empty;
        public bool IsUsingTemplate { get; set; }
        /// <summary>
        /// Defaults to true, matching the initial check of BeginPanel's Create radio button.
        /// </summary>
        public bool IsCreate { get; set; } = true;
    }

    public class SourcePanelData : PanelData
    {
        public bool UseCurrentDrawing { get; set; } = true;
        /// <summary>
        /// Get-only, so Load and DefineSourcePanel refill this list in place instead of replacing
        /// it.
        /// </summary>
        public List<string> Drawings { get; } = new List<string>();
    }

    /// <summary>
    /// The object types found in the drawings: ObjectTable columns CheckBox, GlobalName, Object, DisplayName, Type,
    /// IsInUse (some object of the type is in a drawing) and IsExcludableBlock (a block without attributes).
    /// </summary>
    public class ObjectPanelData : PanelData
    {
        public enum DisplayModeEnum
        {
            All = 0,
            BlockOnly = 1,
            NonBlockOnly = 2,
        }

        /// <summary>
        /// Other code reads these columns by name, so the names must stay as written. For example,
        /// SaveCommittedSelection reads GlobalName, DisplayName and Object.
        /// </summary>
        public ObjectPanelData()
        {
            ObjectTable.Columns.Add("CheckBox", typeof(bool));
            ObjectTable.Columns.Add("GlobalName", typeof(string));
            ObjectTable.Columns.Add("Object", typeof(string));
            ObjectTable.Columns.Add("DisplayName", typeof(string));
            ObjectTable.Columns.Add("Type", typeof(string));
            ObjectTable.Columns.Add("IsInUse", typeof(bool));
            ObjectTable.Columns.Add("IsExcludableBlock", typeof(bool));
        }

        public DataTable ObjectTable { get; } = new DataTable("Objects");
        public DisplayModeEnum DisplayMode { get; set; } = DisplayModeEnum.All;
        public bool ExcludeBlock { get; set; }
        public bool DisplayUsedTypeOnly { get; set; } = true;
        public bool SelectAllType { get; set; }
        /// <summary>
        /// Settable because Load replaces it with a fresh copy of the settings' object types.
        /// </summary>
        public List<string> SelectedTypes { get; set; } = new List<string>();
        public Dictionary<string, string> ObjectDisplayNamePair { get; } = new Dictionary<string, string>();

        /// <summary>Takes the display names the user typed in the table.</summary>
        public void SaveCommittedSelection()
        {
            // The typed DisplayName is used when the cell holds a string, including an empty one.
            // A DBNull cell makes the as-cast give null, so the Object name is used. For example,
            // a row with Object "Circle" and no display name stores "Circle". Later rows with the
            // same GlobalName overwrite earlier ones, and a DBNull GlobalName makes the cast
            // throw.
            foreach (DataRow row in ObjectTable.Rows)
                ObjectDisplayNamePair[(string)row["GlobalName"]] = row["DisplayName"] as string ?? (string)row["Object"];
        }
    }

    /// <summary>The properties of the chosen types: PropertyTable columns CheckBox, GlobalName, Property, DisplayName, Category.</summary>
    public class PropertyPanelData : PanelData
    {
        public PropertyPanelData()
        {
            PropertyTable.Columns.Add("CheckBox", typeof(bool));
            PropertyTable.Columns.Add("GlobalName", typeof(string));
            PropertyTable.Columns.Add("Property", typeof(string));
            PropertyTable.Columns.Add("DisplayName", typeof(string));
            PropertyTable.Columns.Add("Category", typeof(string));
        }

        public DataTable PropertyTable { get; } = new DataTable("Properties");
        public List<string> SelectedProperties { get; } = new List<string>();
        public List<string> UnSelectedCategories { get; } = new List<string>();
        public bool SelectAllProperty { get; set; }
        public Dictionary<string, string> PropertyDisplayPair { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Checks every row in the table but leaves SelectedProperties as it is.
        /// </summary>
        public void SelectAll()
        {
            foreach (DataRow row in PropertyTable.Rows)
                row["CheckBox"] = true;
        }

        /// <summary>Checks the rows of the properties chosen before, so a rebuilt table keeps the choice.</summary>
        public void Merge()
        {
            // Checks follow SelectedProperties alone, so a checked row whose key is not in the
            // list becomes unchecked. DisplayName is replaced only when a saved name exists for
            // the key; otherwise the row keeps its own value.
            foreach (DataRow row in PropertyTable.Rows)
            {
                string key = (string)row["GlobalName"];
                row["CheckBox"] = SelectedProperties.Contains(key);
                if (PropertyDisplayPair.TryGetValue(key, out string display))
                    row["DisplayName"] = display;
            }
        }

        public void SaveCommittedSelection()
        {
            // Same rule as the object page, except that a DBNull display name falls back to the
            // Property column.
            foreach (DataRow row in PropertyTable.Rows)
                PropertyDisplayPair[(string)row["GlobalName"]] = row["DisplayName"] as string ?? (string)row["Property"];
        }
    }

    public class RefinePanelData : PanelData
    {
        /// <summary>
        /// Built with a null argument; this class reads and writes only its InAggregateMode.
        /// </summary>
        public TableLook TableLook { get; internal set; } = new TableLook(null);
        public DataTable AcDbTable { get; set; }
    }

    public class OutputPanelData : PanelData
    {
        /// <summary>
        /// Load ANDs this with the settings' value, so once it is false, later loads cannot turn it
        /// back on.
        /// </summary>
        public bool IsInsertTable { get; set; } = true;
        public bool IsOutputToFile { get; set; }
        public string OutputFileName { get; set; } = string.Empty;
    }

    public class TStylePanelData : PanelData
    {
        public string Title { get; set; } = string.Empty;
    }

    /// <summary>
    /// Holds one data object per page, each created once for the wizard's lifetime. Load copies
    /// extraction settings into them, and Save copies them back.
    /// </summary>
    public class WizardData
    {
        public bool IsUsingTemplate { get; set; }
        public bool IsEditMode { get; set; }
        public bool IsCreateDxeFile { get; set; } = true;
        public BeginPanelData BeginPanelData { get; } = new BeginPanelData();
        public SourcePanelData SourcePanelData { get; } = new SourcePanelData();
        public ObjectPanelData ObjectPanelData { get; } = new ObjectPanelData();
        public PropertyPanelData PropertyPanelData { get; } = new PropertyPanelData();
        public RefinePanelData RefinePanelData { get; } = new RefinePanelData();
        public OutputPanelData OutputPanelData { get; } = new OutputPanelData();
        public TStylePanelData TStylePanelData { get; } = new TStylePanelData();

        /// <summary>
        /// DisplayNames are split by key. For example, with ObjectTypes ["Circle"] and DisplayNames
        /// {Circle: Round, Radius: R}, Circle goes to the object names and Radius to the property
        /// names. The two display-name dictionaries are not cleared, so entries from earlier loads
        /// remain unless overwritten.
        /// </summary>
        public void Load(IDxExtractionSettings settings)
        {
            SourcePanelData.UseCurrentDrawing = settings.UseCurrentDrawing;
            // Clearing before AddRange makes a repeated load replace the list rather than append
            // to it.
            SourcePanelData.Drawings.Clear();
            SourcePanelData.Drawings.AddRange(settings.Drawings);
            // ToList copies the types, so later edits to SelectedTypes do not touch the settings
            // object.
            ObjectPanelData.SelectedTypes = settings.ObjectTypes.ToList();
            PropertyPanelData.SelectedProperties.Clear();
            PropertyPanelData.SelectedProperties.AddRange(settings.Properties);
            foreach (var pair in settings.DisplayNames)
            {
                if (settings.ObjectTypes.Contains(pair.Key))
                    ObjectPanelData.ObjectDisplayNamePair[pair.Key] = pair.Value;
                else
                    PropertyPanelData.PropertyDisplayPair[pair.Key] = pair.Value;
            }
            OutputPanelData.OutputFileName = settings.OutputSettings.FileName;
            // Output to a file is not stored separately: a non-empty file name means it is on.
            OutputPanelData.IsOutputToFile = !string.IsNullOrEmpty(settings.OutputSettings.FileName);
            OutputPanelData.IsInsertTable = OutputPanelData.IsInsertTable && settings.OutputSettings.InsertTable;
            RefinePanelData.TableLook.InAggregateMode = settings.CombineIdenticalRows;
        }

        /// <summary>
        /// Each list is cleared before it is refilled, so the settings end up holding exactly the
        /// wizard's current choices.
        /// </summary>
        public void Save(DxExtractionSettings settings)
        {
            settings.UseCurrentDrawing = SourcePanelData.UseCurrentDrawing;
            settings.Drawings.Clear();
            settings.Drawings.AddRange(SourcePanelData.Drawings);
            settings.ObjectTypes.Clear();
            settings.ObjectTypes.AddRange(ObjectPanelData.SelectedTypes);
            settings.Properties.Clear();
            settings.Properties.AddRange(PropertyPanelData.SelectedProperties);
            settings.DisplayNames.Clear();
            // Only names of selected items are written. For example, a type renamed and then
            // unchecked loses its display name in the saved settings.
            foreach (var pair in ObjectPanelData.ObjectDisplayNamePair.Where(p => ObjectPanelData.SelectedTypes.Contains(p.Key)))
                settings.DisplayNames[pair.Key] = pair.Value;
            foreach (var pair in PropertyPanelData.PropertyDisplayPair.Where(p => PropertyPanelData.SelectedProperties.Contains(p.Key)))
                settings.DisplayNames[pair.Key] = pair.Value;
            // Writing an empty name when file output is off lets Load derive IsOutputToFile as
            // false again, so the flag survives a save and load.
            settings.OutputSettings.FileName = OutputPanelData.IsOutputToFile ? OutputPanelData.OutputFileName : string.Empty;
            settings.OutputSettings.InsertTable = OutputPanelData.IsInsertTable;
            settings.CombineIdenticalRows = RefinePanelData.TableLook.InAggregateMode;
        }
    }
}
