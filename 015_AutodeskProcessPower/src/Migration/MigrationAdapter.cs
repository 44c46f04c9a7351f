using System;
using System.Collections.Specialized;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.Migration
{
    using Project = Autodesk.ProcessPower.ProjectManager.Project;

    /// <summary>
    /// One step of project migration (from one project format version to the next): whether it applies to a
    /// version, the files it changes, and what it does to each part's database, settings file and drawings. The
    /// Safe* helpers change a database's schema and rows and return false, instead of throwing, when the change
    /// can't be made or is already there.
    /// </summary>
    public abstract class MigrationAdapter
    {
        public abstract bool IsApplicable(string ver);

        public abstract StringCollection GetAffectedFiles(PlantProject prj, StringCollection missingOptionalFiles);

        public virtual bool IsDrawingEditorRequired()
        {
            return false;
        }

        public virtual bool MigrateDatabase(string strFileName, Project prj)
        {
            return true;
        }

        public virtual bool MigratePartXml(string strFileName, Project resPrj)
        {
            return true;
        }

        public virtual bool MigrateProjectDrawing(Database target, Database pss, Project prj)
        {
            return true;
        }

        public virtual bool MigrateProjectStylesDrawing(Database targetPss, Database sourcePss, Project prj)
        {
            return true;
        }

        public virtual bool MigrateOther(string strFileName, PlantProject prj)
        {
            return true;
        }

        /// <summary>Carries the settings of the project's previous iso configuration into it; a step that changes none leaves it.</summary>
        public virtual bool DoIsoConfigMigration(ref IsoConfigDefinition previous, IsoConfigDefinition current)
        {
            return previous != null;
        }

        private static PnPTable FindTable(PnPDatabase db, string tableName)
        {
            return db != null && !string.IsNullOrEmpty(tableName) && db.Tables.Contains(tableName) ? db.Tables[tableName] : null;
        }

        /// <summary>The table of that name when the database holds it.</summary>
        public static bool TryGetTable(out PnPTable table, PnPDatabase db, string tableName)
        {
            table = FindTable(db, tableName);
            return table != null;
        }

        public static bool SafeAddTable(PnPDatabase db, string tableName, string baseTableName, bool isAbstract)
        {
            if (db == null || string.IsNullOrEmpty(tableName) || db.Tables.Contains(tableName))
                return false;
            PnPTable baseTable = FindTable(db, baseTableName);
            if (!string.IsNullOrEmpty(baseTableName) && baseTable == null)
                return false;
            db.Tables.Add(new PnPTable(tableName, baseTable, isAbstract));
            return true;
        }

        public static bool SafeRemoveTable(PnPDatabase db, string tableName)
        {
            return FindTable(db, tableName) != null && db.Tables.Remove(tableName);
        }

        public static bool SafeAddColumn(PnPDatabase db, string tableName, string columnName, Type columnType, int columnLength)
        {
            return SafeAddColumn(FindTable(db, tableName), columnName, columnType, columnLength);
        }

        /// <summary>Adds the column to table; false when the table is missing, the type unknown or the column there.</summary>
        public static bool SafeAddColumn(PnPTable table, string columnName, Type columnType, int columnLength)
        {
            if (table == null || columnType == null || string.IsNullOrEmpty(columnName) || table.AllColumns.Contains(columnName))
                return false;
            table.Columns.Add(new PnPColumn(columnName, columnType, columnLength));
            return true;
        }

        public static bool SafeAddColumnWithExpression(PnPTable table, string columnName, Type columnType, int columnLength, string expression)
        {
            if (table == null || columnType == null || string.IsNullOrEmpty(columnName) || table.AllColumns.Contains(columnName))
                return false;
            table.Columns.Add(new PnPColumn(columnName, columnType, columnLength, expression));
            return true;
        }

        public static bool SafeRemoveColumn(PnPDatabase db, string tableName, string columnName)
        {
            PnPTable table = FindTable(db, tableName);
            if (table == null || !table.Columns.Contains(columnName))
                return false;
            table.Columns.Remove(columnName);
            return true;
        }

        public static bool SafeSetColumnAttribute(PnPDatabase db, string tableName, string columnName, string attrName, string attrValue)
        {
            return SafeSetColumnAttribute(FindTable(db, tableName), columnName, attrName, attrValue);
        }

        public static bool SafeSetColumnAttribute(PnPTable table, string columnName, string attrName, string attrValue)
        {
            if (table == null || string.IsNullOrEmpty(attrName) || !table.AllColumns.Contains(columnName))
                return false;
            table.SetColumnAttribute(columnName, attrName, attrValue);
            return true;
        }

        public static bool SafeRemoveColumnAttribute(PnPDatabase db, string tableName, string columnName, string attrName)
        {
            PnPTable table = FindTable(db, tableName);
            return table != null && table.RemoveColumnAttribute(columnName, attrName);
        }

        public static bool SafeAddTableAttribute(PnPDatabase db, string tableName, string attrName, string attrValue, string attrType)
        {
            PnPTable table = FindTable(db, tableName);
            if (table == null || string.IsNullOrEmpty(attrName))
                return false;
            table.SetTableAttribute(attrName, attrValue, attrType);
            return true;
        }

        public static bool SafeRemoveTableAttribute(PnPDatabase db, string tableName, string attrName)
        {
            PnPTable table = FindTable(db, tableName);
            return table != null && table.RemoveTableAttribute(attrName);
        }

        /// <summary>Adds a row to the table with the values of pairs; names the table lacks are skipped.</summary>
        public static bool SafeAddRow(PnPDatabase db, string tableName, PnPPropertyNameValuePairCollection pairs)
        {
            PnPTable table = FindTable(db, tableName);
            if (table == null || pairs == null)
                return false;
            PnPRow row = table.NewRow();
            foreach (PnPPropertyNameValuePair pair in pairs)
            {
                if (!string.IsNullOrEmpty(pair.PropertyName) && table.AllColumns.Contains(pair.PropertyName))
                    row[pair.PropertyName] = pair.PropertyValue;
            }
            table.Rows.Add(row);
            return true;
        }
    }
}
