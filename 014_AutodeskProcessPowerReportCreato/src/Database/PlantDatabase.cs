using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.IO;

using Resources = Autodesk.ProcessPower.ReportCreatorUtils.Resources.ReportCreatorUtils;
using Autodesk.ProcessPower.ReportCreatorUtils.Project;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager.Internal;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    // Inside this namespace the plain name would find the utility class or the Resources namespace first.
    using Resources = Autodesk.ProcessPower.ReportCreatorUtils.Resources.ReportCreatorUtils;

    public class PlantDatabase
    {
        #region Constants

        /// <summary>
        /// Delegate for functions that prompt the user for a username and password.
        /// </summary>
        /// <param name="username">Output: Username to use to connect to the project database</param>
        /// <param name="password">Output: Password to use to connect to the project database</param>
        /// <param name="projectName">Input: Name of the project for which we need extra authentication info. This name is used in the login dialog box.</param>
        /// <returns></returns>
        public delegate bool SignInFunc(out string username, out string password, string projectName);

        // Tables
        internal const string PnPDrawingsTable = "PnPDrawings";
        internal const string PnPDataLinksTable = "PnPDataLinks";
        internal const string PnPProjectTable = "PnPProject";
        internal const string PnPProjectCategoriesTable = "PnPProjectCategories";
        internal const string PnPDrawingCategoriesTable = "PnPDrawingCategories";
        internal const string ControlValveTable = "ControlValve";
        internal const string HandValvesTable = "HandValves";

        // Columns
        public static string PnPID = PnPDatabase.PnPID;
        public static string PnPGuid = "PnPGuid";
        internal const string DrawingGUIDProperty = "PnPDrawingGuid";
        internal const string RowIdProperty = "RowId";
        internal const string DwgIdProperty = "DwgId";

        // Columns
        internal const string IsHiddenAttribute = "ISHIDDEN";
        internal const string IsReadOnlyAttribute = "ISREADONLY";
        internal const string TypeAttribute = "TYPE";

        // Class description attribute
        internal const string DescriptionAttribute = "DESCRIPTION";

        // Drawing specific columns
        internal const string DrawingNumberColumn = "PnID";
        internal const string DrawingTitleColumn = "Title";

        // Control valve specific columns
        internal const string BodyTypeColumn = "BodyType";
        internal const string SizeColumn = "Size";
        internal const string SizeValueColumn = "SizeValue";

        // Type of column
        internal const string PickListTypeAttribute = "PICKLISTTYPE";
        internal const string PickListNameAttribute = "PICKLISTNAME";

        // Type of column
        internal const string PickListType = "PnPPickListType";

        // Picklist tables
        internal const string PicklistIdColumn = "PicklistId";
        internal const string PnPPicklistsTable = "PnPPicklists";
        internal const string PnPPicklistValuesTable = "PnPPicklistValues";
        internal const string PicklistNameColumn = "PicklistName";
        internal const string PicklistValueColumn = "PicklistValue";
        internal const string PicklistValueDescriptionColumn = "PicklistValueDescription";
        internal const string RegularPickListType = "Regular";

        internal const string Tag = "Tag";

        #endregion

        #region Class Attributes

        private PnPDatabase m_pnpDatabase;
        private PnPDataView m_dataLinksView;
        private ClassDefinition m_baseClassDefinition;
        private DrawingsClassDefinition m_drawingsDefinition;
        // Dictionary key = table name
        private MultiValueDictionary<string, string> m_tagColumnsDict;
        private Dictionary<string, PicklistItemCollection> m_pickListDict;
        private System.DateTime m_lastDbSyncTime;
        private StringTablesManager m_stringTablesMng;

        #endregion

        /// <summary>
        /// Constructor 1.
        /// </summary>
        public PlantDatabase(string pidDatabaseFileName, StandardType stdType, SignInFunc siFunc, PlantProject plantPrj)
                : this(pidDatabaseFileName, null, stdType, siFunc, plantPrj)
        {

        }

        /// <summary>
        /// PID database attached databases.
        /// </summary>
        private Dictionary<string, PlantDatabase> m_attachedDb = new Dictionary<string, PlantDatabase>();

        /// <summary>
        /// Constructor 2.
        /// </summary>
        public PlantDatabase(string databaseFileName, ICollection<KeyValuePair<string, string>> databaseFilesToAttach, StandardType stdType, SignInFunc siFunc, PlantProject plantPrj)
        {
            string fileNameAssociatedToError = databaseFileName;

            try
            {
                if (!File.Exists(databaseFileName))
                {
                    throw (new FileNotFoundException(string.Format(Resources.FileNotFound, databaseFileName), databaseFileName));
                }

                string prjName = null;
                if (plantPrj != null)
                {
                    prjName = plantPrj.Name;
                }

                // No need to handle errors in the middle.
                // If main DB exists, so do the attached ones.
                string username;
                bool requiresSqlAuth;
                string password;
                // This can prompt the user through siFunc. If the user cancels, it throws
                // SignInException, which the catch below turns into a message-only exception.
                this.m_pnpDatabase = PlantDatabase.OpenMainDatabase(out requiresSqlAuth, out username, out password, siFunc, databaseFileName, prjName);
                // Both the main database and every attached part are put into read-only mode right
                // after opening.
                this.m_pnpDatabase.Mode = PnPDatabaseMode.ReadOnly;

                if (databaseFilesToAttach != null && databaseFilesToAttach.Count > 0)
                {

                    // Use .NET relfection so we can still use old parts repository library (Vault OnDemand -> OD_PartsRepository).
                    // It doesn't cause perf issue since this function isn't called on the hot path.
                    System.Reflection.MethodInfo attachDbMethod = this.m_pnpDatabase.GetType().GetMethod("AttachDatabase", new Type[] { typeof(string), typeof(PnPDatabase) });
                    // If the running library has no AttachDatabase(string, PnPDatabase) overload,
                    // the parts are silently not attached and m_attachedDb stays empty.
                    if (attachDbMethod != null)
                    {
                        foreach (KeyValuePair<string, string> partPidFilePair in databaseFilesToAttach)
                        {
                            // From here on, any failure is reported against the part file being
                            // opened rather than the main database file.
                            fileNameAssociatedToError = partPidFilePair.Value;   //assume part pid filename

                            PnPDatabase pnpDb;

                            // Part databases use the same SQL Server credentials the user supplied
                            // for the main database, so the user is prompted only once.
                            if (requiresSqlAuth)
                            {
                                pnpDb = PnPDatabase.Open(partPidFilePair.Value, username, password);
                            }
                            else
                            {
                                pnpDb = PnPDatabase.Open(partPidFilePair.Value);
                            }
                            pnpDb.Mode = PnPDatabaseMode.ReadOnly;

                            // The parts database is attached under its key before its wrapper is
                            // registered under the same key. A duplicate key makes Dictionary.Add
                            // throw, and the general catch below then reports the failure against
                            // this part's file.
                            attachDbMethod.Invoke(this.m_pnpDatabase, new Object[] { partPidFilePair.Key, pnpDb });

                            PlantDatabase plantDataBase = new PlantDatabase(pnpDb, stdType);
                            this.m_attachedDb.Add(partPidFilePair.Key, plantDataBase);
                        }
                    }
                }

                // String-table setup swallows its own errors, so a missing display-name file never
                // makes the constructor fail. The manager may then be null.
                this.InitializeStringTablesManager(stdType);
            }
            catch (PnPException ex)
            {
                string msg;
                // PnP error codes are mapped to specific error codes, each message naming the file
                // that was being opened. Any other code is reported with the raw error code.
                switch (ex.ErrorCode)
                {
                    case PnPCompletionStatus.DatabaseIsOpenInExclusiveMode:
                        msg = string.Format(Resources.DatabaseAlreadyOpenedInExclusiveMode, fileNameAssociatedToError);
                        throw (new ReportCreatorUtilsException(ErrorCode.DatabaseAlreadyOpenedInExclusiveMode, msg, ex));
                    case PnPCompletionStatus.InvalidDatabase:
                        msg = string.Format(Resources.FailedToOpenDatabase, fileNameAssociatedToError);
                        throw (new ReportCreatorUtilsException(ErrorCode.FailedToOpenDatabase, msg, ex));
                    case PnPCompletionStatus.FileNotFound:
                        msg = string.Format(Resources.DatabaseDoesNotExist, fileNameAssociatedToError);
                        throw (new ReportCreatorUtilsException(ErrorCode.DatabaseDoesNotExist, msg, ex));
                    default:
                        msg = string.Format(Resources.AcadException, ex.ErrorCode);
                        throw (new ReportCreatorUtilsException(ErrorCode.AcadException, msg, ex));
                }
            }
            catch (SignInException ex)
            {
                // Interpret as a message only.
                throw new ReportCreatorUtilsMessageOnlyException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, including reflection invocation errors and duplicate part
                // keys, is reported as a failure to open the file named in
                // fileNameAssociatedToError.
                string msg = string.Format(Resources.FailedToOpenDatabase, fileNameAssociatedToError);
                throw (new ReportCreatorUtilsException(ErrorCode.FailedToOpenDatabase, msg, ex));
            }
        }

        /// <summary>
        /// Constructor for attached databases.
        /// </summary>
        public PlantDatabase(PnPDatabase pnpDatabase, StandardType stdType)
        {
            // Attached databases get their own string-table manager but no attached databases of
            // their own, and they skip the file-existence and sign-in steps.
            this.m_pnpDatabase = pnpDatabase;
            this.InitializeStringTablesManager(stdType);
        }

        /// <summary>
        /// Gets the PlantDatabase object associated with the part that's attached to the current PID.
        /// </summary>
        /// <param name="partName"></param>
        /// <returns></returns>
        public PlantDatabase GetAttachedPlantDatabase(string partName)
        {
            foreach (KeyValuePair<string, PlantDatabase> pair in m_attachedDb)
            {
                // Part names are matched case-insensitively. Returns null when no part matches.
                if (pair.Key.Equals(partName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return pair.Value;
                }
            }

            return null;
        }

        public ClassDefinition GetRootClassDefinition()
        {
            if (this.m_baseClassDefinition == null)
            {
                try
                {
                    // Built once and cached. A missing PnPBase table becomes a BaseTableNotFound
                    // error.
                    PnPTable baseTable = this.m_pnpDatabase.Tables[PnPDatabase.PnPBase];
                    this.m_baseClassDefinition = new ClassDefinition(this, baseTable, null);
                }
                catch (PnPException ex)
                {
                    string msg;
                    if (ex.ErrorCode == PnPCompletionStatus.TableNotFound)
                    {
                        msg = Resources.BaseTableNotFound;
                        throw (new ReportCreatorUtilsException(ErrorCode.BaseTableNotFound, msg, ex));
                    }
                    else
                    {
                        msg = string.Format(Resources.AcadException, ex.ErrorCode);
                        throw (new ReportCreatorUtilsException(ErrorCode.AcadException, msg, ex));
                    }
                }
            }

            return this.m_baseClassDefinition;
        }

        public DrawingsClassDefinition GetDrawingsClassDefinition()
        {
            if (this.m_drawingsDefinition == null)
            {
                // Get PnPDrawings table
                PnPTable drawingTable = this.m_pnpDatabase.Tables[PnPDrawingsTable];
                // Get PnPDrawingCategories table
                PnPTable drawCatTable = this.m_pnpDatabase.Tables[PnPDrawingCategoriesTable];
                // The root class definition is built first, and its errors propagate from here.
                this.m_drawingsDefinition = new DrawingsClassDefinition(this, drawCatTable, drawingTable, this.GetRootClassDefinition());
            }

            return this.m_drawingsDefinition;
        }

        /// <summary>
        /// Gets the class definition for any class in the database.
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public ClassDefinition GetClassDefinition(string className)
        {
            if (string.IsNullOrEmpty(className))
            {
                throw (new ArgumentException(Resources.NullOrEmptyParameter, "className"));
            }

            // Check if it's the drawing class definition.
            ClassDefinition clsDef = this.GetDrawingsClassDefinition();
            // The drawings class is checked first with a case-sensitive name match, because it
            // isn't reached through the PnPBase hierarchy.
            if (clsDef.Name == className) return clsDef;

            // It's not, so go after one of the derived class definition hierarchy.
            return this.GetRootClassDefinition().GetDerivedClassDefinition(className);
        }

        public bool IsValidFilter(string className, string filter)
        {
            System.Boolean ret = false;

            try
            {
                PnPQueryDefinition queryDefinition = new PnPQueryDefinition();
                queryDefinition.QuerySpecification = new PnPTableQuerySpecification(className);
                queryDefinition.Filter = filter;
                PnPQuery query = new PnPQuery(this.m_pnpDatabase, queryDefinition);
                // Prepare throws on an invalid class or filter. Every exception means the filter
                // is invalid, so nothing propagates.
                query.Prepare();
                ret = true;
            }
            catch (System.Exception)
            {
            }

            return ret;
        }

        public StringCollection GetObjectDrawings(System.Int32 objectId)
        {
            // This will store the list of drawings in which the object appears.
            StringCollection drawings = new StringCollection();

            // Checks if the data view with the drawing GUIDs is available.
            if (this.m_dataLinksView == null)
            {
                // Definition of data view used to return the DWG Guid to which an object belongs
                PnPEqualJoinQuerySpecification equalJoinDef = new PnPEqualJoinQuerySpecification();

                // Right table
                PnPTableQuerySpecification rTable = new PnPTableQuerySpecification(
                    PlantDatabase.PnPDrawingsTable);

                // Left table
                PnPTableQuerySpecification lTable = new PnPTableQuerySpecification(
                    PlantDatabase.PnPDataLinksTable);

                equalJoinDef.RightQuerySpecification = rTable;
                equalJoinDef.LeftQuerySpecification = lTable;

                equalJoinDef.RightJoinColumns = new StringCollection();
                equalJoinDef.RightJoinColumns.Add(PlantDatabase.PnPID);

                equalJoinDef.LeftJoinColumns = new StringCollection();
                equalJoinDef.LeftJoinColumns.Add(PlantDatabase.DwgIdProperty);

                equalJoinDef.JoinOperation = JoinType.InnerJoin;

                StringCollection joinColumns = new StringCollection();
                joinColumns.Add(PlantDatabase.DrawingGUIDProperty);
                joinColumns.Add(PlantDatabase.RowIdProperty);

                PnPQueryDefinition queryDefinition = new PnPQueryDefinition(joinColumns, equalJoinDef);

                PnPQuery query = new PnPQuery(this.PnPDatabase, queryDefinition);

                this.m_dataLinksView = new PnPDataView(query);
            }

            // The cached view is reused across calls, so the previous object's filter is removed
            // before the new one is applied.
            this.m_dataLinksView.RemoveFilter();
            // The filter is built from an integer, so it needs no quoting. For example, an
            // objectId of 42 gives "RowId = 42".
            this.m_dataLinksView.Filter = PlantDatabase.RowIdProperty + " = " + objectId.ToString();

            // Gets the table containing the values of the objectId and its DWG GUID.
            DataTable table = (DataTable)this.m_dataLinksView.GetDataTable();

            // Check that there were results.
            if (table != null)
            {
                // Loop to collect the drawing GUIDs.
                foreach (DataRow row in table.Rows)
                {
                    // Gets the GUID of the drawing to which the object belongs.
                    System.String dwgGuid = row[PlantDatabase.DrawingGUIDProperty] as System.String;

                    // A row whose GUID isn't a string adds a null entry to the collection.
                    drawings.Add(dwgGuid);
                }
            }

            return drawings;
        }

        /// <summary>
        /// Gets a collection of properties of a row. The order of the returned property values
        /// is the same as the order of property names supplied in the input argument.
        /// If we cannot find the property with the given property name, then DBNull.Value will be present
        /// in the collection in its place.
        /// </summary>
        /// <param name="rowId"></param>
        /// <param name="pnames"></param>
        /// <returns></returns>
        public Collection<object> GetProperties(int rowId, System.Collections.Specialized.StringCollection pnames)
        {
            PnPRow row = this.GetRow(rowId);
            if (row != null)
            {
                Collection<object> pValues = new Collection<object>();
                foreach (String pname in pnames)
                {
                    object value = null;
                    try
                    {
                        // A property whose value is null is added as DBNull.Value.
                        value = row[pname] ?? DBNull.Value;
                    }
                    catch (System.Exception)
                    {
                    }

                    pValues.Add(value);
                }

                return pValues;
            }
            // Returns null when the row ID maps to no table or no row.
            return null;
        }

        public bool IsTagInUse(string tagName)
        {
            return this.IsStyleInUse(tagName, "TagFormatName");
        }

        public bool IsAnnotationInUse(string annotationName)
        {
            return this.IsStyleInUse(annotationName, "AnnotationStyleName");
        }

        public bool IsSymbolLineInUse(string symbolName)
        {
            return this.IsStyleInUse(symbolName, "GraphicalStyleName");
        }

        public System.Collections.Specialized.StringCollection GetControlValveBodyTypes()
        {
            System.Collections.Specialized.StringCollection bodyTypes = new System.Collections.Specialized.StringCollection();
            // Rows with a missing or empty body type are skipped. Duplicate body types are kept.
            if (this.m_pnpDatabase.Tables.Contains(ControlValveTable))
            {
                PnPTable table = this.m_pnpDatabase.Tables[ControlValveTable];
                if (table.HasRows && table.Columns.Contains(BodyTypeColumn))
                {
                    foreach (PnPRow row in table.Rows)
                    {
                        string value = (row as PnPAbstractRow)[BodyTypeColumn] as string;
                        if (!String.IsNullOrEmpty(value))
                        {
                            bodyTypes.Add(value);
                        }
                    }
                }
            }

            return bodyTypes;
        }

        /// <summary>
        /// This method is used to check whether a class is handvalves.
        /// We have "hard coded" some logic for Handvalves before V2024 project and now we come back to these code and keep the compatibility.
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public bool IsHandValvesClass(string className)
        {
            return (String.Compare(className, PlantDatabase.HandValvesTable, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Removes a class definition from the database.
        /// </summary>
        /// <param name="clsDef"></param>
        /// <returns></returns>
        public bool RemoveClassDefinition(ClassDefinition clsDef)
        {
            // A class that isn't present counts as removed, so removal is idempotent.
            if (!this.m_pnpDatabase.Tables.Contains(clsDef.Name))
            {
                return true;
            }

            return this.m_pnpDatabase.Tables.Remove(clsDef.Name);
        }

        public bool IsClassDefined(string className)
        {
            return this.m_pnpDatabase.Tables.Contains(className);
        }

        public bool IsClassPropertyDefined(string className, string propertyName)
        {
            if (!this.m_pnpDatabase.Tables.Contains(className))
            {
                return false;
            }
            if (!this.m_pnpDatabase.Tables[className].AllColumns.Contains(propertyName))
            {
                return false;
            }

            return true;
        }

        public System.DateTime GetLastWriteTime()
        {
            System.DateTime ret = System.DateTime.MinValue;

            try
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(this.m_pnpDatabase.Name);
                ret = fi.LastWriteTimeUtc;
            }
            catch (System.Exception)
            {
            }

            // The sync time starts at DateTime.MinValue, so the first call with a readable file
            // always clears the caches. After that, the tag-column and picklist caches are dropped
            // only when the file's write time is later than the last reset. If the file can't be
            // read, ret stays at MinValue and nothing is reset.
            if (ret > this.m_lastDbSyncTime)
            {
                this.ResetCachedData();
            }

            return ret;
        }

        public string GetClassTagColumn(string className)
        {
            this.LoadTagColumnsInfo();

            PnPTable table = null;
            if (this.m_pnpDatabase.Tables.Contains(className))
            {
                table = this.m_pnpDatabase.Tables[className];
            }
            if (table != null)
            {
                do
                {
                    // The search walks up the base-table chain, so a class with no tag column of
                    // its own inherits the first one found on an ancestor.
                    if (this.m_tagColumnsDict.ContainsKey(table.Name))
                    {
                        List<System.String> columnNames = this.m_tagColumnsDict[table.Name];
                        if (columnNames != null && columnNames.Count > 0)
                        {
                            // For now, only one tag allowed per class.
                            return columnNames[0];
                        }
                    }

                    table = table.BaseTable;
                }
                while (table != null);
            }

            return null;
        }

        public StringTablesManager StringTablesManager
        {
            get { return this.m_stringTablesMng; }
        }

        internal PnPDatabase PnPDatabase
        {
            get { return this.m_pnpDatabase; }
        }

        internal PicklistItemCollection GetPickListValues(PnPColumn column)
        {
            if (column == null)
            {
                throw (new System.ArgumentNullException("column"));
            }

            PnPTable table = column.Table;
            String undecColumnName = GetUndecoratedColumnName(column.Name);
            if (String.Compare(
                table.GetColumnAttribute(undecColumnName, PlantDatabase.TypeAttribute),
                PlantDatabase.PickListType,
                StringComparison.OrdinalIgnoreCase) != 0)
            {
                return null;
            }

            String pickListName = table.GetColumnAttribute(undecColumnName, PlantDatabase.PickListNameAttribute);
            if (String.IsNullOrEmpty(pickListName))
            {
                return null;
            }

            if (this.m_pickListDict == null)
            {
                this.m_pickListDict = new Dictionary<string, PicklistItemCollection>();
            }
            else
            {
                // Check for the picklist in the hopper first
                if (this.m_pickListDict.ContainsKey(pickListName))
                {
                    return this.m_pickListDict[pickListName];
                }
            }

            // Query for the picklist values
            PnPEqualJoinQuerySpecification joinDef = new PnPEqualJoinQuerySpecification();
            joinDef.RightJoinColumns = new StringCollection();
            joinDef.RightJoinColumns.Add(PlantDatabase.PicklistIdColumn);
            joinDef.LeftJoinColumns = new StringCollection();
            joinDef.LeftJoinColumns.Add(PlantDatabase.PnPID);
            joinDef.JoinOperation = JoinType.InnerJoin;
            joinDef.LeftQuerySpecification = new PnPTableQuerySpecification(PlantDatabase.PnPPicklistsTable);
            joinDef.RightQuerySpecification = new PnPTableQuerySpecification(
                PlantDatabase.PnPPicklistValuesTable);

            PnPQueryDefinition queryDefinition = new PnPQueryDefinition ();
            // Single quotes in the picklist name are doubled so the name stays one string literal
            // inside the filter. For example, O'Ring becomes PicklistName='O''Ring'.
            queryDefinition.Filter                      = "PicklistName='" + pickListName.Replace("'", "''") + "'";
            queryDefinition.QuerySpecification          = joinDef;

            PnPQueryResults queryResults = new PnPQuery(this.m_pnpDatabase, queryDefinition).Execute();
            PicklistItemCollection newPickListValues = null;
            while (queryResults.Next())
            {
                // The collection is created only when the first row arrives, so a picklist with no
                // values is returned as null rather than as an empty collection.
                if (newPickListValues == null)
                {
                    newPickListValues = new PicklistItemCollection();
                    String pickListTypeValue = table.GetColumnAttribute(undecColumnName, PlantDatabase.PickListTypeAttribute);
                    // Only a picklist whose type attribute is "Regular" (any case) accepts values
                    // outside the list. A missing or different type leaves AcceptNewValues false.
                    newPickListValues.AcceptNewValues = String.Equals(pickListTypeValue,
                        PlantDatabase.RegularPickListType,
                        StringComparison.InvariantCultureIgnoreCase);
                }

                PnPRow row = queryResults.CurrentRow;
                String picklistValue = row[PlantDatabase.PicklistValueColumn] as String;
                String picklistValueDesc = row[PlantDatabase.PicklistValueDescriptionColumn] as String;
                PicklistItem picklistItem = new PicklistItem(picklistValue, picklistValueDesc);
                newPickListValues.Add(picklistItem);
            }

            // The entry is stored even when the query returned no rows, in which case the value is
            // null. Later calls for the same picklist then return null from the cache without
            // querying again.
            this.m_pickListDict.Add(pickListName, newPickListValues);

            return this.m_pickListDict[pickListName];
        }

        /// <summary>
        /// Verify if it is a column that is designated to be a Tag by the creator of the class.
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        internal bool IsTagColumn(PnPColumn column)
        {
            if (column == null)
            {
                throw (new System.ArgumentNullException("column"));
            }

            String columnName = PlantDatabase.GetUndecoratedColumnName(column.Name);
            // A column whose undecorated name is "Tag" (any case) always counts as a tag column,
            // without consulting PnPTagEnlistedColumns.
            if (columnName.Equals(PlantDatabase.Tag, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            this.LoadTagColumnsInfo();

            // The lookup uses the table that owns the column, with the undecorated column name.
            return this.m_tagColumnsDict.ContainsValue(column.Table.Name, columnName);
        }

        /// <summary>
        /// Method to get the name of the column without any decoration. When multiple
        /// inheritance is used we can have names of columns that are decorated with the
        /// class name. E.g. PID_BASE.Tag.
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        internal static string GetUndecoratedColumnName(string columnName)
        {
            // The last dot is used, so only the text after the final dot remains. For example,
            // "A.B.Tag" becomes "Tag". A name with no dot is returned unchanged.
            int delimiterIndex = columnName.LastIndexOf('.');
            if (delimiterIndex != -1)
            {
                return columnName.Substring(delimiterIndex + 1);
            }

            return columnName;
        }

        /// <summary>
        /// Returns a value indicating if the column name is decorated with the table name.
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        internal static bool IsColumnNameDecorated(string columnName)
        {
            // An empty name throws ArgumentNullException here as well as a null one.
            if (String.IsNullOrEmpty(columnName))
            {
                throw (new System.ArgumentNullException("columnName"));
            }

            int delimiterIndex = columnName.LastIndexOf('.');

            return delimiterIndex != -1;
        }

        internal String GetLocalizedPropertyDisplayName(PnPTable table, PnPColumn column)
        {
            if (table == null)
            {
                throw (new ArgumentNullException("table"));
            }
            if (column == null)
            {
                throw (new ArgumentNullException("column"));
            }

            String propertyName = PlantDatabase.GetUndecoratedColumnName(column.Name);
            // Get property display name info from stringtables.
            string propDispName = null;
            if (this.m_stringTablesMng != null)
            {
                // The string tables are looked up with the decorated column name, while the
                // database attribute lookup below uses the undecorated name.
                propDispName = this.m_stringTablesMng.GetClassPropertyLocalizedString(table.Name, column.Name);
            }

            // If property display name info isn't found in stringtables, get it from the pid database.
            if (String.IsNullOrEmpty(propDispName))
            {
                // The display name is taken from the first non-empty source, in this order: string
                // tables, then the database attribute, then the raw column name.
                propDispName = table.GetColumnAttribute(propertyName, PnPDatabase.DisplayNameAttribute);
            }

            // If the property display name isn't found in the pid database as well, return the default property name.
            if (String.IsNullOrEmpty(propDispName))
            {
                return column.Name;
            }

            return propDispName;
        }

        internal String GetLocalizedClassDisplayName(PnPTable table)
        {
            string classDispName = null;

            if (this.StringTablesManager != null)
            {
                classDispName = this.StringTablesManager.GetClassLocalizedString(table.Name);
            }

            if (string.IsNullOrEmpty(classDispName))
            {
                // Class display names fall back the same way: string tables, then the table's
                // display-name attribute, then the table name.
                classDispName = table.GetTableAttributeValue(PnPDatabase.DisplayNameAttribute);
            }

            if (String.IsNullOrEmpty(classDispName))
            {
                classDispName = table.Name;
            }

            return classDispName;
        }

        internal static bool IsColumnReadOnly(PnPTable table, PnPColumn column)
        {
            if (table == null)
            {
                throw (new ArgumentNullException("table"));
            }
            if (column == null)
            {
                throw (new ArgumentNullException("column"));
            }

            String propertyName = PlantDatabase.GetUndecoratedColumnName(column.Name);
            // A column counts as read-only if the column itself is, or if its ISREADONLY attribute
            // equals "True" in any case.
            return column.IsReadOnly ||
                   String.Compare(table.GetColumnAttribute(propertyName, PlantDatabase.IsReadOnlyAttribute),
                                bool.TrueString,
                                StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Check whether a column is visible to the users.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        internal static bool IsColumnUserVisible(PnPTable table, PnPColumn column)
        {

            //Check for the params
            if (table == null)
            {
                throw (new System.ArgumentNullException("table"));
            }

            if (column == null)
            {
                throw (new System.ArgumentNullException("column"));
            }

            //Variable declaration            
            bool user_visible;

            String proper_name = PlantDatabase.GetUndecoratedColumnName(column.Name);
            // Only an ISHIDDEN value of "True" (any case) hides a column. A missing attribute
            // leaves the column visible.
            user_visible = (String.Compare(table.GetColumnAttribute(proper_name, PlantDatabase.IsHiddenAttribute),
                                        bool.TrueString,
                                        StringComparison.OrdinalIgnoreCase) != 0);
            /*ID and GUID columns stay visible; other system columns only when unique*/
            if(user_visible)
            {
                // A column not hidden by its attribute stays visible if it is the PnPID or PnPGuid
                // column, if it isn't a system column, or if it is unique.
                user_visible = (proper_name == PnPDatabase.PnPID || PnPGuid == proper_name || (column.IsSystem == false || column.IsUnique == true));
            }

            return user_visible;
        }

        /// <summary>
        /// Gets the StringTablesManager object.
        /// </summary>
        /// <param name="stdType"></param>
        private void InitializeStringTablesManager(StandardType stdType)
        {
            try
            {
                string mainStringTbFNameWithPath = this.GetMainStringTablesFileName();
                string projectDirectory = Path.GetDirectoryName(this.m_pnpDatabase.Name);
                string customStringTbFNameWithPath = this.GetCustomStringTablesFileName(projectDirectory);
                this.m_stringTablesMng = new StringTablesManager(stdType, mainStringTbFNameWithPath, customStringTbFNameWithPath);
            }
            catch (System.Exception)
            { }
        }

        private bool IsStyleInUse(string name, string attribName)
        {
            foreach (PnPTable table in this.m_pnpDatabase.Tables)
            {
                string style = table.GetTableAttributeValue(attribName);
                // The name must match the style attribute of some table exactly, including case.
                if (name == style)
                {
                    return true;
                }
            }

            return false;
        }

        private void ResetCachedData()
        {
            this.m_tagColumnsDict = null;
            this.m_pickListDict = null;
            // This records the UTC time of the reset, which GetLastWriteTime later compares
            // against the file's UTC write time.
            this.m_lastDbSyncTime = System.DateTime.UtcNow;
        }

        private void LoadTagColumnsInfo()
        {
            if (this.m_tagColumnsDict == null)
            {
                // No first-question here, we'll read the info from the database
                this.m_tagColumnsDict = new MultiValueDictionary<string, string>();

                // The PnPTagEnlistedColumns table must exist. Rows with an empty table name or
                // column name are skipped.
                foreach (PnPRow row in this.m_pnpDatabase.Tables["PnPTagEnlistedColumns"].Rows)
                {
                    string tableName = (row as PnPAbstractRow)["TableName"] as string;
                    string columnName = (row as PnPAbstractRow)["ColumnName"] as string;
                    if (!string.IsNullOrEmpty(tableName) && !string.IsNullOrEmpty(columnName))
                    {
                        this.m_tagColumnsDict.Add(tableName, columnName);
                    }
                }
            }

        }

        /// <summary>
        /// Gets the row with the specified rowId, from the corresponding table.
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        private PnPRow GetRow(int rowId)
        {
            string tableName = this.m_pnpDatabase.GetRowTableName(rowId);
            if (string.IsNullOrEmpty(tableName))
            {
                return null;
            }
            
            if (this.m_pnpDatabase.Tables.Contains(tableName))
            {
                PnPTable table = this.m_pnpDatabase.Tables[tableName];
                if (table != null)
                {
                    // An empty Rows collection is filled with GetList before Find, so a table that
                    // hasn't been loaded yet still finds the row.
                    if (table.Rows.Count == 0)
                    {
                        table.GetList();
                    }
                    return table.Rows.Find(rowId);
                }
            }

            return null;
        }

        /// <summary>
        /// Checks if the database needs signing in.
        /// If not, open the database with PnPDatabase.Open(fileName).
        /// If signing in is needed, prompt the user for username and password to sign in to
        /// the database. If the user cancels out of the sign in, throw an exception.
        /// Otherwise, open the database with PnPDatabase.Open(fileName, username, password).
        /// </summary>
        /// <param name="databaseFileName"></param>
        /// <param name="requiresSqlAuth"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="siFunc"></param>
        /// <returns></returns>
        static PnPDatabase OpenMainDatabase
            (out bool requiresSqlAuth, out string username, out string password, SignInFunc siFunc, string databaseFileName, string prjName)
        {
            requiresSqlAuth = false;
            username = null;
            password = null;

            // First determine if signing in to the database is required.
            // You need to do this only when you are on SQL Server Data Provider.
            try
            {
                string dataLink, dataSource;
                string sqlUser, sqlPassword;
                // Sql Authentication info
                requiresSqlAuth = SqlServerSignIn.GetSqlAuthInfoFromDcf(out dataLink, out dataSource, out sqlUser, out sqlPassword, databaseFileName);
            }
            catch
            {
            }

            // SQL authentication is treated as not required when reading the DCF info throws, and
            // then the file is opened without credentials.
            if (!requiresSqlAuth)
            {
                // The project is not deployed to SqlServer.
                return PnPDatabase.Open(databaseFileName);
            }

            // The project is deployed to SqlServer.
            // prompt the user for username and password.
            if (!siFunc(out username, out password, prjName))
            {
                // The user cancelled.
                throw (new SignInException(string.Format(Resources.Msg_FailedToSignInToProject, prjName)));
            }

            // Open the database with user-supplied username and password.
            return PnPDatabase.Open(databaseFileName, username, password);
        }

        // Exception that is thrown when user cancels in the login procedure.
        private class SignInException : Exception
        {
            public SignInException(string message)
                : base(message)
            {
            }
        }

        private string GetCustomStringTablesFileName(string projectDirectoryName)
        {
            // The custom file is named after the current UI culture, for example "fr-FR.xml"
            // inside the project's StringTables folder.
            string customStringTableFileName = string.Format("{0}.xml", System.Globalization.CultureInfo.CurrentUICulture.Name);

            return Path.Combine(Path.Combine(projectDirectoryName, "StringTables"), customStringTableFileName);
        }

        private string GetMainStringTablesFileName()
        {
            // Application folder name
            string applicationFolderName = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            // The main display names are read from a folder named after the UI culture, next to
            // the host executable.
            return Path.Combine(Path.Combine(applicationFolderName, System.Globalization.CultureInfo.CurrentUICulture.Name), "DisplayNames.xml");
        }

        #region Attach parts database.

        // Instantiate it in a using block, and check its member is null before using parts repository.
        // It helps isolate not only compile-time, but also runtime dependency with respect to parts repository.
        public PartsRepositoryAttacher TryCreatePartsRepositoryAttacher()
        {
            return new PartsRepositoryAttacher(this);
        }

        public class PartsRepositoryAttacher : IDisposable
        {
            Autodesk.ProcessPower.PartsRepository.PartsRepository m_partsRep;

            public PartsRepositoryAttacher(PlantDatabase db)
            {
                if (db == null)
                {
                    // With a null database the repository stays null, so callers must check it
                    // before use, and Dispose does nothing.
                    return;
                }

                bool readOnly = false;  // we can extend the class for write and read-write modes.
                // The repository is opened in read-write mode, since readOnly is false.
                m_partsRep = Autodesk.ProcessPower.PartsRepository.PartsRepository.AttachedRepository(db.PnPDatabase, readOnly);
            }

            public void Dispose()
            {
                if(m_partsRep != null)
                {
                    m_partsRep.Dispose();
                }
            }
        }

        #endregion
    }
}
