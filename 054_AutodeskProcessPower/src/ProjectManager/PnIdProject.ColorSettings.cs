/*
 * Stores and maintains per-style color settings for painter styles in the project's PnP database,
 * where each row of the color settings table ties a style name and a property value to a
 * serialized color and a transparency. Public methods read, add, modify and delete these rows, and
 * build default palettes that cycle ACI indices 1 to 8. A handler on the database's
 * OperationOccurred event, guarded by m_picklistColorEventsSubscribed, keeps the settings in step
 * when picklist values are inserted or deleted. Colors are stored as base64 text through
 * GetColorString and GetColorFromString. The file also reads and writes painter style columns and
 * collects picklist-typed properties from the engineering item tables and their derived tables.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using Autodesk.AutoCAD.Colors;

using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManager
{
    public partial class PnIdProject : Project
    {
        #region methods

        #region picklist value change events 

        /// <summary>
        /// modify color setting , for given value only
        /// </summary>
        public void ModifyColorSetting(string strStyleName, ColorSetting colorSetting)
        {
            // Any exception raised while looking up or updating rows is caught and ignored, so the
            // caller gets no sign of whether the update happened.
            try
            {
                if (string.IsNullOrEmpty(strStyleName) || colorSetting == null)
                {
                    return;
                }
                PnPDatabase db = DataLinksManager.GetPnPDatabase();
                if (db == null)
                {
                    return;
                }

                if (!CheckStyleExists(strStyleName, db))
                {
                    return;
                }
                PnPTable table = db.Tables[ColorSettingsTable];
                if (table == null)
                {
                    return;
                }
                // select only the rows with the given styleName.    
                string styleNameColumn = PnPDatabase.ToSQLIdentifier(StyleNameColumn);
                // The column is passed through ToSQLIdentifier and the value through ToSQLLiteral,
                // so the filter string takes the form identifier=literal for Select.
                string styleSQLLiteral = PnPDatabase.ToSQLLiteral(strStyleName);
                string selection = string.Format("{0}={1}", styleNameColumn, styleSQLLiteral);

                PnPRow[] rows = table.Select(selection);
                if (rows == null || rows.Length == 0)
                {
                    return;
                }
                // Only the first row whose stored value matches the setting's PropertyValue,
                // ignoring case, is changed, because of the break. Any later rows with the same
                // value keep their old color.
                foreach (PnPRow row in rows)
                {
                    string s = row[PropValueColumn] as string;
                    if (string.Compare(s, colorSetting.PropertyValue, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        string strColor = GetColorString(colorSetting.PropertyColor);
                        // A null PropertyColor serializes to null, so the color column is left as
                        // it was while the transparency is still overwritten.
                        if (!string.IsNullOrEmpty(strColor))
                        {
                            row[ColorValueColumn] = strColor;
                        }
                        row[TransparencyColumn] = colorSetting.TransparenceyValue;
                        break;
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// The flag stops the handler from being attached twice. If there is no database, the flag
        /// stays false, so a later call can try again.
        /// </summary>
        private void AddPicklistColorEventsHandler() {
            if (m_picklistColorEventsSubscribed)
                return;
            PnPDatabase db = this.DataLinksManager?.GetPnPDatabase();
            if (db == null)
                return;
            db.OperationOccurred += new PnPOperationOccurredEventHandler(OnPicklistValueOperationOccurred);
            m_picklistColorEventsSubscribed = true;
        }

        /// <summary>
        /// Removing with a fresh delegate instance works because delegate equality compares the
        /// target object and the method, not the instance.
        /// </summary>
        private void RemovePicklistColorEventsHandler() {
            if (!m_picklistColorEventsSubscribed)
                return;
            PnPDatabase db = this.DataLinksManager?.GetPnPDatabase();
            if (db == null)
                return;
            db.OperationOccurred -= new PnPOperationOccurredEventHandler(OnPicklistValueOperationOccurred);
            m_picklistColorEventsSubscribed = false;
        }

        /// <summary>
        /// Reacts only to row inserts and deletes in the picklist values table. Every other
        /// operation, table or payload type returns early, and the outer catch discards any
        /// exception so the database operation is not disturbed.
        /// </summary>
        private void OnPicklistValueOperationOccurred(object sender, PnPOperationOccurredEventArgs e) {
            try
            {
            if (e.OperationCode != PnPOperationCode.Insert && e.OperationCode != PnPOperationCode.Delete)
                return;
            // Get what's impacted (an insertion or a deletion)
            PnPRow row = e.OperationData as PnPRow;
            // Check if it is a row
            if (row == null || row.Table == null)
                return;
            // Row is not on the correct table
            if (String.Compare(row.Table.Name,PicklistValuesTable, StringComparison.OrdinalIgnoreCase) != 0)
                return;

            string changedValue = row[PicklistValueColumn] as string;
            if (string.IsNullOrEmpty(changedValue))
                return;
            
            // On insert, the new value row's picklist id is resolved to a picklist name through
            // the picklist table. That name lets AddColorSettingForNewPicklistValue find the
            // styles that color by this picklist.
            if (e.OperationCode == PnPOperationCode.Insert) {
                // Get the name of the picklist that was modified
                object oPickListID = row[PicklistIdColumn];
                if (Convert.IsDBNull(oPickListID) || oPickListID == null)
                    return;

                // Convert.ToInt32 accepts any convertible numeric id. DBNull and null have already
                // been rejected above.
                int pickListID = Convert.ToInt32(oPickListID);
                PnPDatabase db = this.DataLinksManager?.GetPnPDatabase();
                if (db == null)
                    return;
                PnPTable pnpPickListTable = db.Tables[PickListTable];
                if (pnpPickListTable == null)
                    return;
                PnPRow picklistRow = pnpPickListTable.Rows.Find(pickListID);
                if (picklistRow == null)
                    return;
                string picklistName = picklistRow[PickListNameColumn] as string;

                if (string.IsNullOrEmpty(picklistName))
                    return;

                AddColorSettingForNewPicklistValue(picklistName, changedValue);
            }
            else {
                // On delete, matching is by value text only, so settings for that value are
                // removed from every style, whichever picklist the style uses.
                DeleteColorSettingForValue(changedValue);
            }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// delete given value 's color setting ( if exists)
        /// </summary>
        public void DeleteColorSettingForValue(string strPropertyValue)
        {
            // Null or empty values are ignored. This method is also called from the picklist
            // delete handler.
            if (string.IsNullOrEmpty(strPropertyValue))
            {
                return;
            }
            PnPDatabase db = DataLinksManager?.GetPnPDatabase();
            if (db == null)
            {
                return;
            }

            if (!db.Tables.Contains(ColorSettingsTable))
            {
                return;
            }
            PnPTable table = db.Tables[ColorSettingsTable];
            // select only the rows with the given property value, and delete them.    
            string propValueColumn = PnPDatabase.ToSQLIdentifier(PropValueColumn);
            string styleSQLLiteral = PnPDatabase.ToSQLLiteral(strPropertyValue);
            string selection = string.Format("{0}={1}", propValueColumn, styleSQLLiteral);

            PnPRow[] rows = table.Select(selection);
            if (rows == null || rows.Length == 0)
            {
                return;
            }
            // Every row whose property value matches the selection is removed, so duplicate
            // entries for one value are all deleted.
            foreach (PnPRow row in rows)
                table.Rows.Remove(row);
        }

        /// <summary>
        /// Walks every painter style and picks those whose ColorBy column, in the style's property
        /// table, has a PickListName attribute equal to the changed picklist. Each such style gets
        /// a new setting for the value unless it already has one.
        /// </summary>
        private void AddColorSettingForNewPicklistValue(string picklistName, string value)
        {
            if (string.IsNullOrEmpty(picklistName) || string.IsNullOrEmpty(value))
            {
                return;
            }
            PnPDatabase db = DataLinksManager?.GetPnPDatabase();
            if (db == null)
            {
                return;
            }

            if (!db.Tables.Contains(PainterStylesTable))
            {
                return;
            }
            PnPTable painterStylesTable = db.Tables[PainterStylesTable];

            PnPRow[] styleRows = painterStylesTable.Select();
            if (styleRows == null || styleRows.Length == 0)
            {
                return;
            }
            PnPColumn styleNameColumn = painterStylesTable.Columns[StyleNameColumn];
            PnPColumn colorByColumn = painterStylesTable.Columns[ColorByColumn];
            PnPColumn propTableColumn = painterStylesTable.Columns[PropertyTableNameColumn];

            foreach (PnPRow styleRow in styleRows)
            {
                string styleName = styleRow[styleNameColumn] as string;
                string colorBy = styleRow[colorByColumn] as string;
                string propTableName = styleRow[propTableColumn] as string;

                if (string.IsNullOrEmpty(styleName) || string.IsNullOrEmpty(colorBy) || string.IsNullOrEmpty(propTableName))
                    continue;

                PnPTable PropertyTable = db.Tables[propTableName];
                if (PropertyTable == null)
                    continue;

                // Reads the "PickListName" attribute of the ColorBy column in the style's property
                // table. A style whose column has no such attribute fails the comparison below and
                // is skipped.
                string picklistNameForStyle = PropertyTable.GetColumnAttribute(colorBy, "PickListName");

                if (string.Compare(picklistNameForStyle, picklistName, StringComparison.OrdinalIgnoreCase) != 0)
                    continue;

                // check if entry for the style and property already exist.
                List<ColorSetting> settingsForStyle = GetColorSettings(styleName);
                // Checks for an existing entry ignoring case, so "Open" and "OPEN" count as the
                // same value. This keeps the event from adding duplicates.
                if (settingsForStyle != null && settingsForStyle.Exists(s => string.Compare(s.PropertyValue, value, StringComparison.OrdinalIgnoreCase) == 0))
                    continue;

                int numberOfSettings = (settingsForStyle == null) ? 0 : settingsForStyle.Count;
                // The default color continues the style's cycle: ACI index = (count % 8) + 1. For
                // example, a style with 10 existing settings gives (10 % 8) + 1 = 3.
                Autodesk.AutoCAD.Colors.Color defaultColor = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, (short)((numberOfSettings % 8) + 1));
            
                ColorSetting newSetting = new ColorSetting();
                newSetting.PropertyValue = value;
                newSetting.PropertyColor = defaultColor;
                newSetting.TransparenceyValue = 0;
                AddColorSetting(styleName, newSetting);
                
            }
        }

        /// <summary>
        /// Adds color settings for given style.
        /// </summary>
        public void AddColorSettings(string strStyleName, List<ColorSetting> colorSettings)
        {
            // A null or empty list is ignored. Each entry goes through AddColorSetting, which
            // always appends a new row, so values that already have a row for this style get a
            // second row.
            if (string.IsNullOrEmpty(strStyleName) || colorSettings == null || colorSettings.Count <= 0)
            {
                return;
            }
            PnPDatabase db = DataLinksManager.GetPnPDatabase();
            if (db == null)
            {
                return;
            }
            if (!CheckStyleExists(strStyleName, db))
            {
                return;
            }
            foreach (ColorSetting colorSetting in colorSettings)
            {
                AddColorSetting(strStyleName, colorSetting);
            }
        }

        /// <summary>
        /// returns default List of colorsettings for given picklist
        /// </summary>
        public List<ColorSetting> GetDefaultColorSettings(string strPickListName)
        {
            // GetPickListValue yields null for an unknown name, so this method returns null rather
            // than an empty list.
            PnPPicklist picklist = GetPickListValue(strPickListName);
            if (picklist == null)
            {
                return null;
            }
            var settings = new List<ColorSetting>();
            for (Int32 i = 0; i < picklist.Count; i++)
            {
                // Items get ACI indices 1 to 8 in order, then wrap around. Item 0 gets 1, item 7
                // gets 8 and item 8 gets 1 again.
                var colorIndex = (short)((i % 8) + 1);
                var color = Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
                var pickListItem = picklist[i];
                var setting = new ColorSetting
                {
                    PropertyValue = pickListItem.Value,
                    PropertyColor = color,
                    TransparenceyValue = 0
                };
                settings.Add(setting);
            }
            return settings;
        }

        /// <summary>
        /// returns default List of colorsettings for given picklist
        /// </summary>
        public List<ColorSetting> GetDefaultColorSettings(string strPickListName, bool bSpecDriven)
        {
            // Only the spec picklist, and only when bSpecDriven is set, takes its values from
            // GetSpecList. Every other picklist name falls through to the ordinary picklist
            // palette.
            if (bSpecDriven && string.Compare(strPickListName, Spec_PickListName, StringComparison.OrdinalIgnoreCase) == 0)   // if spec driven
            {
                List<string> specList = GetSpecList(bSpecDriven);
                return MakeSpecColorSettings(specList);
            }
            else
                return GetDefaultColorSettings(strPickListName);
        }

        public List<ColorSetting> MakeSpecColorSettings(List<string> specList)
        {
            // An empty or null spec list gives null, not an empty list.
            if (specList == null || specList.Count <= 0)
                return null;

            var settings = new List<ColorSetting>();
            for (Int32 i = 0; i < specList.Count; i++)
            {
                var colorIndex = (short)((i % 8) + 1);
                var color = Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
                var setting = new ColorSetting
                {
                    PropertyValue = specList[i],
                    PropertyColor = color,
                    TransparenceyValue = 0
                };
                settings.Add(setting);
            }
            return settings;
        }

        /// <summary>
        /// Appends the two fixed entries, ValueNotSet and ValueNotMatch, continuing the ACI cycle
        /// from the list's current length. With 3 settings they get indices 4 and 5; with 7 they
        /// get 8 and 1. If null is passed, the entries go into a new local list, and the caller's
        /// variable stays null.
        /// </summary>
        public void AddStaticColorSettings(List<ColorSetting> settings)
        {
            if (settings == null)
                settings = new List<ColorSetting>();

            int numberOfSettings = settings.Count;
            ColorSetting valueNotSetSetting = new ColorSetting();
            valueNotSetSetting.PropertyValue = PnIdProject.ValueNotSetPropertyValue;
            valueNotSetSetting.PropertyColor = Color.FromColorIndex(ColorMethod.ByAci, (short)((numberOfSettings % 8) + 1));
            valueNotSetSetting.TransparenceyValue = 0;
            settings.Add(valueNotSetSetting);
            numberOfSettings++;

            ColorSetting comboedSetting = new ColorSetting();
            comboedSetting.PropertyValue = PnIdProject.ValueNotMatchPropertyValue;
            comboedSetting.PropertyColor = Color.FromColorIndex(ColorMethod.ByAci, (short)((numberOfSettings % 8) + 1));
            comboedSetting.TransparenceyValue = 0;
            settings.Add(comboedSetting);
        }

        /// <summary>
        /// Adds default color settings for given style.
        /// </summary>
        private void AddDefaultColorSettings(string strStyleName, string strPickListName)
        {
            // If the picklist is unknown, settings is null here, and AddColorSettings then writes
            // nothing.
            List<ColorSetting> settings = GetDefaultColorSettings(strPickListName);
            AddStaticColorSettings(settings);
            PnPDatabase db = DataLinksManager.GetPnPDatabase();
            if (db == null)
            {
                return;
            }
            if (!CheckStyleExists(strStyleName, db))
            {
                return;
            }
            AddColorSettings(strStyleName, settings);
        }

        /// <summary>
        /// Adds a color setting for given style.
        /// </summary>
        public void AddColorSetting(string strStyleName, ColorSetting setting)
        {
            // Validates the style name, the value and the color, then always inserts a new row
            // without checking for an existing one. Callers that must avoid duplicates check
            // first, as AddColorSettingForNewPicklistValue does.
            if (string.IsNullOrEmpty(strStyleName) || setting == null)
            {
                return;
            }

            string strPropertyValue = setting.PropertyValue;
            if (string.IsNullOrEmpty(strPropertyValue))
            {
                return;
            }

            Autodesk.AutoCAD.Colors.Color color = setting.PropertyColor;
            if (null == color)
            {
                return;
            }

            PnPDatabase db = DataLinksManager.GetPnPDatabase();
            if (db == null)
            {
                return;
            }

            if (!db.Tables.Contains(ColorSettingsTable))
            {
                return;
            }
            PnPTable table = db.Tables[ColorSettingsTable];
            PnPColumn styleNameColumn = table.Columns[StyleNameColumn];
            PnPColumn propNameColumn = table.Columns[PropValueColumn];
            PnPColumn colorValueColumn = table.Columns[ColorValueColumn];
            PnPColumn transparencyColumn = table.Columns[TransparencyColumn];

            // NewRow only creates the row object. It joins the table when Rows.Add runs after all
            // columns are filled.
            PnPRow ColorSettingRow = table.NewRow();

            ColorSettingRow[styleNameColumn] = strStyleName;
            ColorSettingRow[propNameColumn] = strPropertyValue;
            ColorSettingRow[transparencyColumn] = setting.TransparenceyValue;

            string strColor = GetColorString(color);
            ColorSettingRow[colorValueColumn] = strColor;

            table.Rows.Add(ColorSettingRow);
        }

        /// <summary>
        /// mgColorUtils.serializeOutColor fills an ArrayList with the color's bytes. Each element
        /// is unboxed as a byte into a 1024-byte buffer, and only the first al.Count bytes are
        /// base64-encoded. GetColorFromString reverses this.
        /// </summary>
        public static string GetColorString(Autodesk.AutoCAD.Colors.Color color)
        {
            if (null == color)
            {
                return null;
            }
            var al = new System.Collections.ArrayList();
            mgColorUtils.serializeOutColor(color, al);
            var buffer = new byte[1024];
            for (int i = 0; i < al.Count; i++)
            {
                buffer[i] = (byte)al[i];
            }
            return System.Convert.ToBase64String(buffer, 0, al.Count);
        }

        /// <summary>
        /// Null or empty text gives a null color. Any other text must be valid base64, or
        /// Convert.FromBase64String throws a FormatException. The decoded bytes are handed to
        /// serializeInColor to fill a fresh Color.
        /// </summary>
        public static Autodesk.AutoCAD.Colors.Color GetColorFromString(string strColorValue)
        {
            if (string.IsNullOrEmpty(strColorValue))
            {
                return null;
            }
            byte[] inArray = System.Convert.FromBase64String(strColorValue);
            var ar = new System.Collections.ArrayList();
            ar.AddRange(inArray);
            Autodesk.AutoCAD.Colors.Color c = new Autodesk.AutoCAD.Colors.Color();
            mgColorUtils.serializeInColor(c, ar);
            return c;
        }
              

        /// <summary>
        /// Returns color settings for given style.
        /// </summary>
        public List<ColorSetting> GetColorSettings(string strStyleName, bool bSpecDriven = false, bool bColorBySpec=false)
        {
            // Scans every row of the color settings table and keeps those whose style name
            // matches, ignoring case. The two fixed entries, matched by their exact "ValueNotSet"
            // and "ValueNotMatch" text, are held in a separate list and appended last. The spec
            // adjustment and its sort apply only to the ordinary entries.
            PnPDatabase db = DataLinksManager.GetPnPDatabase();
            if (!db.Tables.Contains(ColorSettingsTable))
            {
                return null;
            }
            PnPTable table = db.Tables[ColorSettingsTable];
            PnPRow[] rows = table.Select();
            if (rows == null || rows.Length == 0)
            {
                return null;
            }
            PnPColumn styleColumn = table.Columns[StyleNameColumn];
            PnPColumn propValueColumn = table.Columns[PropValueColumn];
            PnPColumn colorValueColumn = table.Columns[ColorValueColumn];
            PnPColumn transparencyColumn = table.Columns[TransparencyColumn];

            List<ColorSetting> settings = new List<ColorSetting>();
            List<ColorSetting> defaultSettings = new List<ColorSetting>();

            foreach (PnPRow row in rows)
            {
                string styleName = row[styleColumn] as string;
                if (string.IsNullOrEmpty(styleName))
                {
                    continue;
                }
                if (string.Compare(strStyleName, styleName, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    continue;
                }
                string value = row[propValueColumn] as string;
                string strColor = row[colorValueColumn] as string;
                // The transparency cell is unboxed directly as a double, so the stored value must
                // be a boxed double.
                double transparency = (double)row[transparencyColumn];
                // An empty color cell gives a null PropertyColor in the returned setting.
                Autodesk.AutoCAD.Colors.Color color = GetColorFromString(strColor);

                //create new color setting and add to list
                ColorSetting setting = new ColorSetting();
                setting.PropertyValue = value;
                setting.PropertyColor = color;
                setting.TransparenceyValue = transparency;
                if (string.Compare(setting.PropertyValue, "ValueNotSet", StringComparison.Ordinal) == 0 || string.Compare(setting.PropertyValue, "ValueNotMatch", StringComparison.Ordinal) == 0)
                    defaultSettings.Add(setting);
                else
                    settings.Add(setting);
            }

            if (bColorBySpec)
                AddOrRemoveSpecColorSettings(ref settings, bSpecDriven);

            settings.AddRange(defaultSettings);
            // add ValuesNotSet and ValuesNotMatch at end of list.
            return settings;
        }

        /// <summary>
        /// If the spec list and the settings have the same count, the method returns without
        /// adding, removing or sorting, even if their values differ. Otherwise it adds missing spec
        /// items (when spec-driven with more specs) or drops settings absent from the spec list
        /// (when not spec-driven with fewer specs), then sorts.
        /// </summary>
        private void AddOrRemoveSpecColorSettings(ref List<ColorSetting> settings, bool bSpecDriven)
        {
            List<string> specList = GetSpecList(bSpecDriven);
            if (specList.Count == settings.Count) // nothing special to add or remove.
                return;

            List<string> settingsValues = new List<string>();
            foreach (ColorSetting cSetting in settings)
            {
                settingsValues.Add(cSetting.PropertyValue);
            }

            // A new entry's color comes from its position in the spec list, not from the settings
            // count. With specs [A, B, C] and only A present, B gets index 2 and C gets index 3.
            if (bSpecDriven && specList.Count  > settings.Count )   // if spec driven , add one ColorSetting for each spec item
            {
                for (Int32 i = 0; i < specList.Count; i++)
                {
                    if (!settingsValues.Contains(specList[i]))
                    {
                        var colorIndex = (short)((i % 8) + 1);
                        var color = Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
                        var setting = new ColorSetting
                        {
                            PropertyValue = specList[i],
                            PropertyColor = color,
                            TransparenceyValue = 0
                        };
                        settings.Add(setting);
                    }
                }
            }
            else if (!bSpecDriven && specList.Count < settings.Count)   // if not spec driven , remove ColorSettings for not existing spec items
            {
                // Iterates backwards so that RemoveAt does not shift entries that have not been
                // visited yet. Here Contains compares values case-sensitively, unlike the rest of
                // the file.
                for (int i = settings.Count - 1; i >= 0; i--)
                {
                    if (!specList.Contains(settings[i].PropertyValue))
                        settings.RemoveAt(i);
                }
            }
            
            // Sorts by PropertyValue using ordinal comparison, so uppercase letters come before
            // lowercase.
            settings.Sort(delegate(ColorSetting x, ColorSetting y) { return String.Compare(x.PropertyValue, y.PropertyValue, StringComparison.Ordinal); });
        }

        #endregion

        #region "ColorSettings table ..."

        /// <summary>
        /// Any exception thrown by the Picklists indexer, such as for an unknown name, is turned
        /// into a null result.
        /// </summary>
        PnPPicklist GetPickListValue(string strPickListName)
        {
            PnPPicklist picklist = null;
            try
            {
                picklist = Picklists[strPickListName];
            }
            catch 
            {
                picklist = null;
            }

            return picklist;
        }

        /// <summary>
        /// Reads one column of the painter styles row whose style name matches, ignoring case. If
        /// several rows match, the last one wins. A DBNull cell gives an empty string, while no
        /// match gives null.
        /// </summary>
        private string GetStyleTableProperty(string strStyleName, string strColumnName)
        {
            if (string.IsNullOrEmpty(strColumnName) || string.IsNullOrEmpty(strStyleName))
            {
                return null;
            }
            PnPDatabase db = DataLinksManager.GetPnPDatabase();
            if (db == null) { return null; }

            if (!db.Tables.Contains(PainterStylesTable)) { return null; }
            PnPTable table = db.Tables[PainterStylesTable];
            PnPRow[] rows = table.Select();
            if (rows.Length == 0) { return null; }
            string value = null;
            PnPColumn styleNameColumn = table.Columns[StyleNameColumn];
            PnPColumn propertyTableColumn = table.Columns[strColumnName];
            foreach (PnPRow row in rows)
            {
                if (string.Compare(row[styleNameColumn].ToString(), strStyleName,StringComparison.OrdinalIgnoreCase) == 0)
                {
                    value = row[propertyTableColumn].ToString();
                }
            }
            return value;
        }

        /// <summary>
        /// Writes the value into every matching style row. Returns true when at least one row
        /// matched, and false for missing arguments, database or table.
        /// </summary>
        private bool SetStyleTableProperty(string strStyleName, string strColumnName, string value)
        {
            if (string.IsNullOrEmpty(strColumnName) || string.IsNullOrEmpty(strStyleName))
            {
                return false;
            }
            PnPDatabase db = DataLinksManager.GetPnPDatabase();
            
            if (db == null) { return false; }

            if (!db.Tables.Contains(PainterStylesTable)) { return false; }

            PnPTable table = db.Tables[PainterStylesTable];
            
            PnPRow[] rows = table.Select();

            if (rows.Length == 0) { return false; }

            bool bPropertysExist = false;

            PnPColumn styleNameColumn = table.Columns[StyleNameColumn];
            PnPColumn propertyTableColumn = table.Columns[strColumnName];
            foreach (PnPRow row in rows)
            {
                if (string.Compare(row[styleNameColumn].ToString(), strStyleName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    row[propertyTableColumn] = value;
                    bPropertysExist = true;
                }
            }
            return bPropertysExist;
        }

        /// <summary>
        /// These accessor pairs bind the generic painter-style getter and setter to the property
        /// table name, ColorBy and description columns.
        /// </summary>
        public string GetPropertyTableName(string strStyleName)
        {
            return GetStyleTableProperty(strStyleName, PropertyTableNameColumn);
        }

        public bool SetPropertyTableName(string strStyleName, string value)
        {
            return SetStyleTableProperty(strStyleName , PropertyTableNameColumn , value);
        }

        public string GetColorByProperty(string strStyleName)
        {
            return GetStyleTableProperty(strStyleName, ColorByColumn);
        }

        public bool SetColorByProperty(string strStyleName, string value)
        {
            return SetStyleTableProperty(strStyleName, ColorByColumn, value);
        }

        public string GetStyleDescription(string strStyleName)
        {
            return GetStyleTableProperty(strStyleName, DescriptionColumn);
        }

        public bool SetStyleDescription(string strStyleName, string value)
        {
            return SetStyleTableProperty(strStyleName, DescriptionColumn, value);
        }

        public bool HasStyle(List<PainterStyle> styles, string styleName, bool bIsDisplayName = false)
        {
            PainterStyle ps = FindStyle(styles, styleName, bIsDisplayName);
            if (null != ps)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the first style whose Name, or DisplayName when bIsDisplayName is set, equals
        /// styleName ignoring case. Returns null for an empty list or an empty name.
        /// </summary>
        public PainterStyle FindStyle(List<PainterStyle> styles, string styleName, bool bIsDisplayName = false)
        {
            if (styles == null || styles.Count <= 0 || string.IsNullOrEmpty(styleName))
                return null;
            foreach (PainterStyle s in styles)
            {
                string name = s.Name;
                if (bIsDisplayName)
                    name = s.DisplayName;

                if (string.Compare(name, styleName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return s;
                }
            }
            return null;
        }




        /// <summary>
        /// Builds one PainterStyle per painter style row. The display name is looked up in the
        /// runtime string table under the style name and falls back to the raw name. The duplicate
        /// check compares the raw style name against the display names already in the list.
        /// </summary>
        public List<PainterStyle> GetAllPainterStyles()
        {
            PnPDatabase db = DataLinksManager.GetPnPDatabase();
            if (db == null)
            {
                return null;
            }
            
            if (!db.Tables.Contains(PainterStylesTable))
            {
                return null;
            }
            // OwnerPlantProject supplies the string table reader used below, so without it no list
            // is built.
            if (OwnerPlantProject == null)
            {
                return null;
            }
            List<PainterStyle> PaintStyleList = new List<PainterStyle>();
            PnPTable table = db.Tables[PainterStylesTable];
            PnPRow[] rows = table.Select();
            PnPColumn StyleNameColumn = table.Columns[PnIdProject.StyleNameColumn];
            foreach (PnPRow row in rows)
            {
                string strStyleName = row[StyleNameColumn].ToString();
                string displayName = null;
                OwnerPlantProject.GetStringTableReader().FindLocalizedString(Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.RuntimeSTB, strStyleName, ref displayName);
                if (string.IsNullOrEmpty(displayName))
                {
                    displayName = strStyleName;
                }
                if (!HasStyle(PaintStyleList, strStyleName, true))
                {
                    PainterStyle s = new PainterStyle();
                    s.Name = strStyleName;
                    s.DisplayName = displayName;
                    PaintStyleList.Add(s);
                }

            }
            return PaintStyleList;
        }

        /// <summary>
        /// Accepts an info only when no earlier entry has the same property name (ignoring case,
        /// across all tables) and a picklist of that name exists with Type equal to
        /// PicklistRegular.
        /// </summary>
        private bool IsPropertyInfoValid(List<PickListTypePropertyInfo> infos, PickListTypePropertyInfo info)
        {
            if (info == null || infos == null || DoesProperyInfoExist(infos, info))
            {
                return false;
            }
            PnPPicklistCollection pickLists = Picklists;
            if (pickLists == null || pickLists.Count <= 0)
            {
                return false;
            }
            return pickLists.Any(c => string.Compare(c.Name, info.PickListName, StringComparison.OrdinalIgnoreCase) == 0 && c.Type == PicklistRegular);
        }

        private bool DoesProperyInfoExist(List<PickListTypePropertyInfo> infos, PickListTypePropertyInfo info)
        {
            return infos.Any(c => string.Compare(c.PropertyName, info.PropertyName, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Returns an empty list rather than null when there is no database. Properties are
        /// gathered from the four root tables in the order listed, and because duplicates are
        /// rejected, the first table that declares a property name keeps it.
        /// </summary>
        public List<PickListTypePropertyInfo> GetAllPickListTypeProperties()
        {
            StringCollection EngineeringItemTables = new StringCollection() { EngineeringItemsTable, PIPELINEGROUPTABLE, SIGNALLINEGROUPTABLE, NonEngineeringItemsTable };
            List<PickListTypePropertyInfo> PropertyInfoList = new List<PickListTypePropertyInfo>();
            PnPDatabase db = DataLinksManager.GetPnPDatabase();
            if (db == null)
            {
                return PropertyInfoList;
            }
            foreach (string strTableName in EngineeringItemTables)
            {
                GetPickListTypePropertiesFromTable(strTableName, db, PropertyInfoList);
            }
            return PropertyInfoList;
        }

        /// <summary>
        /// Considers only non-system columns whose "type" attribute is PnPPickListType and that
        /// name a picklist. The table's own columns are processed before its derived tables, so a
        /// base table's property wins over a same-named one below it.
        /// </summary>
        private void GetPickListTypePropertiesFromTable(string strTableName, PnPDatabase db, List<PickListTypePropertyInfo> propertyInfos)
        {
            if (string.IsNullOrEmpty(strTableName))
            {
                return;
            }
            PnPTable table = db.Tables[strTableName];
            if (table == null)
            {
                return;
            }
            foreach (PnPColumn column in table.AllColumns)
            {
                if (column == null)
                {
                    continue;
                }
                if (!column.IsSystem && !string.IsNullOrEmpty(column.Name))
                {
                    string strColumnName = column.Name;

                    if (string.Compare(table.GetColumnAttribute(strColumnName, "type"), "PnPPickListType", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        string strPickListName = table.GetColumnAttribute(strColumnName, "PickListName");
                        if (!string.IsNullOrEmpty(strPickListName))
                        {
                            PickListTypePropertyInfo info = new PickListTypePropertyInfo();

                            info.PropertyName = strColumnName;
                            string strPropertyDisplayName = string.Empty;
                            
                            // Prefers the localized runtime string keyed by table and column, and
                            // falls back to the column's display name attribute when none is
                            // found.
                            if(OwnerPlantProject.GetStringTableReader().FindLocalizedString(Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.RuntimeSTB, table.Name, strColumnName, ref strPropertyDisplayName))
                            {
                                info.PropertyDisplayName = strPropertyDisplayName;
                            }
                            else
                            {
                                info.PropertyDisplayName = table.GetColumnAttribute(strColumnName, PnPDatabase.DisplayNameAttribute);
                            }

                            info.PickListName = strPickListName;
                            info.TableName = strTableName;
                            if (IsPropertyInfoValid(propertyInfos, info))
                            {
                                info.PickListDisplayName = GetPickListDisplayName(db, strPickListName);
                                propertyInfos.Add(info);
                            } 
                        }
                    }
                }
            }
            // Recurses depth-first into each derived table, sharing the same result list, so
            // checks against earlier entries span the whole hierarchy.
            foreach (string strDerivedTableName in table.DerivedTables)
            {
                GetPickListTypePropertiesFromTable(strDerivedTableName, db, propertyInfos);
            }
        }

        private string GetPickListDisplayName(PnPDatabase db, string strPickListName)
        {
            if (db == null || string.IsNullOrEmpty(strPickListName))
            {
                return null;
            }
            PnPTable table = db.Tables[PickListTable];
            if (table == null)
            {
                return null;
            }
            string strSelection = PnPDatabase.ToSQLIdentifier(PickListNameColumn) + "=" + PnPDatabase.ToSQLLiteral(strPickListName);

            // Uses the first row matching the picklist name. No match gives null through the
            // null-conditional access.
            PnPRow row = table.Select(strSelection).FirstOrDefault();
            return row?[PickListDisplayNameColumn] as string;
        }

        /// <summary>
        /// Returns -1 when there is no database, no painter styles table or no matching style. When
        /// several rows match, the last row's RowId is returned. A null name is searched as an
        /// empty string literal.
        /// </summary>
        public int GetRowId(string strStyleName)
        {
            int retVal = -1;
            PnPDatabase db = DataLinksManager.GetPnPDatabase();
            if (db == null)
            {
                return retVal;
            }

            if (!db.Tables.Contains(PainterStylesTable))
            {
                return retVal;
            }

            PnPTable table = db.Tables[PainterStylesTable];
            string strSelection = PnPDatabase.ToSQLIdentifier(StyleNameColumn) + "=" + PnPDatabase.ToSQLLiteral(strStyleName ?? string.Empty);

            PnPRow[] prows = table.Select(strSelection);
            foreach (PnPRow prow in prows)
            {
                retVal = prow.RowId;
            }
            return retVal;
        }
        #endregion
        #endregion
    }
}
