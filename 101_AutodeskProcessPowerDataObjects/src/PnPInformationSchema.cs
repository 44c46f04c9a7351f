namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>Names of the database's own schema objects: the SQL tables that describe its
    /// tables, columns, attributes and relationship types, and their columns.</summary>
    public static class PnPInformationSchema
    {
        /// <summary>The base table every class table derives from.</summary>
        public const string PNPBASE = PnPDatabase.PnPBase;
        /// <summary>One row: the data revision and the last id the database gave out.</summary>
        public const string DATABASE = "PnPDatabase";
        public const string TABLES = "PnPTables";
        public const string COLUMNS = "PnPProperties";
        public const string TABLEATTRIBUTES = "PnPTableAttributes";
        public const string COLUMNATTRIBUTES = "PnPColumnAttributes";
        public const string ROLES = "PnPRoles";
        /// <summary>A row per role of each relationship: the row, the relationship, its type.</summary>
        public const string ROWRELATIONS = "PnPRowRelations";
        /// <summary>The GUIDs of deleted rows of the tables that track them.</summary>
        public const string TOMBSTONE = "PnPTombstone";

        public static class PNPBASE_TABLE
        {
            public const string PNPGUID = "PnPGuid";
        }

        public static class DATABASE_TABLE
        {
            public const string DATAREVISION = "DataRevision";
            public const string LASTROWID = "LastRowId";
        }

        public static class TABLES_TABLE
        {
            public const string TABLENAME = "TableName";
            public const string BASETABLENAME = "BaseTableName";
            public const string ISABSTRACT = "IsAbstract";
            public const string PHYSICALNAME = "PhysicalName";
        }
    }
}
