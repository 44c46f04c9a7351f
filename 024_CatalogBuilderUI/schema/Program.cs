// Writes the plain catalog schema (Pn3DCatalogSchema.dcfx) that the catalog builder makes new catalogs from: the
// repository descriptor, the engineering items with the properties the builder writes and the spec and catalog editor
// reads (the family ids as GUIDs, as it reads them), the piping part classes derived from them, the ports and the
// part-port relationship, the wall thickness map and the standard bolt lengths.
using System;
using System.IO;
using Autodesk.ProcessPower.DataObjects;

internal static class Program
{
    /// <summary>
    /// Each name here becomes a Guid column with size 0 on EngineeringItems.
    /// </summary>
    private static readonly string[] Guids = { "PartFamilyId", "CatalogPartFamilyId" };
    /// <summary>
    /// Each name here becomes a string column 255 characters wide on EngineeringItems.
    /// </summary>
    private static readonly string[] Texts = { "PartCategory", "PartSubType", "ShortDescription", "PartFamilyLongDesc",
        "PartSizeLongDesc", "NominalUnit", "PressureClass", "Schedule", "Facing", "Material", "MaterialCode", "CatalogId",
        "CompatibleStandard", "DesignStd", "LengthUnit", "ContentDomain", "Manufacturer", "WeightUnit", "LinearWeightUnit",
        "ContentGeometryTemplate", "ContentGeometryParamDefinition", "ContentIsoSymbolDefinition", "FlangeStd", "GasketStd",
        "BlockInfo", "SizeRecordId", "EndType", "ComponentDesignation", "ItemCode", "Status" };
    /// <summary>
    /// Each name here becomes a double column with size 0 on EngineeringItems.
    /// </summary>
    private static readonly string[] Numbers = { "NominalDiameter", "MatchingPipeOd", "WallThickness", "Length", "Weight",
        "LinearWeight", "EngagementLength", "DesignPressureFactor" };
    /// <summary>
    /// Each name becomes its own table built with EngineeringItems as its base table, so all nine
    /// share the columns defined above.
    /// </summary>
    private static readonly string[] Classes = { "Pipe", "Elbow", "Tee", "Reducer", "Cap", "Coupling", "Flange", "Gasket", "Valve" };

    /// <summary>
    /// Takes exactly one argument, the schema file path; returns 1 with a usage message when the
    /// count is anything else, and 0 after the schema is written and the path is echoed.
    /// </summary>
    private static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("Usage: MakeCatalogSchema <schema file>");
            return 1;
        }
        // An existing file at the path is removed first, so the schema always goes into a new file
        // rather than being added to an old one.
        if (File.Exists(args[0]))
            File.Delete(args[0]);
        PnPDatabaseLink link = new PnPDatabaseLink();
        // The database is a SQLite file whose data source is the path given on the command line.
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", args[0]);
        // The using block disposes the database once every table and the relationship type have
        // been added and AcceptChanges has run.
        using (PnPDatabase db = PnPDatabase.Create(link))
        {
            PnPTable descriptor = new PnPTable("RepositoryDescriptor");
            descriptor.Columns.Add(new PnPColumn("Name", typeof(string), 255));
            descriptor.Columns.Add(new PnPColumn("Description", typeof(string), 255));
            db.Tables.Add(descriptor);

            PnPTable items = new PnPTable("EngineeringItems");
            foreach (string name in Guids)
                items.Columns.Add(new PnPColumn(name, typeof(Guid), 0));
            foreach (string name in Texts)
                items.Columns.Add(new PnPColumn(name, typeof(string), 255));
            foreach (string name in Numbers)
                items.Columns.Add(new PnPColumn(name, typeof(double), 0));
            // ConnectionPortCount is the only integer column and is added after all the Guid,
            // string and double columns.
            items.Columns.Add(new PnPColumn("ConnectionPortCount", typeof(int), 0));
            db.Tables.Add(items);
            // The class tables are added after EngineeringItems is in the database, since each is
            // built on it.
            foreach (string name in Classes)
                db.Tables.Add(new PnPTable(name, items, false));

            // Port holds the port-level copies of several item properties: size, unit, end type,
            // rating, schedule and facing.
            PnPTable port = new PnPTable("Port");
            foreach (string name in new[] { "PortName", "NominalUnit", "EndType", "SizeRecordId", "PressureClass", "Schedule", "Facing" })
                port.Columns.Add(new PnPColumn(name, typeof(string), 255));
            foreach (string name in new[] { "NominalDiameter", "MatchingPipeOd", "WallThickness", "EngagementLength" })
                port.Columns.Add(new PnPColumn(name, typeof(double), 0));
            db.Tables.Add(port);

            // PartPort links one EngineeringItems row in the Part role to many Port rows in the
            // Port role, so it is added only after both tables exist.
            PnPRelationshipType partPort = new PnPRelationshipType("PartPort");
            partPort.RoleTypes.Add(new PnPRoleType("Part", "EngineeringItems", RoleCardinality.One));
            partPort.RoleTypes.Add(new PnPRoleType("Port", "Port", RoleCardinality.Many));
            db.RelationshipTypes.Add(partPort);

            // The wall thickness map has string columns for nominal unit, schedule and length
            // unit, plus double columns for nominal diameter and wall thickness.
            PnPTable map = new PnPTable("WallThicknessMap");
            foreach (string name in new[] { "NominalUnit", "Schedule", "LengthUnit" })
                map.Columns.Add(new PnPColumn(name, typeof(string), 255));
            foreach (string name in new[] { "NominalDiameter", "WallThickness" })
                map.Columns.Add(new PnPColumn(name, typeof(double), 0));
            db.Tables.Add(map);

            // Bolt lengths are stored per compatible standard and bolt size, with one double
            // StandardLength and its unit.
            PnPTable bolts = new PnPTable("StandardBoltLength");
            foreach (string name in new[] { "BoltCompatibleStd", "BoltSize", "LengthUnit" })
                bolts.Columns.Add(new PnPColumn(name, typeof(string), 255));
            bolts.Columns.Add(new PnPColumn("StandardLength", typeof(double), 0));
            db.Tables.Add(bolts);
            // AcceptChanges is called once, after all tables and the relationship type have been
            // added and before the database is disposed.
            db.AcceptChanges();
        }
        // On success the schema path is written to standard output.
        Console.WriteLine(args[0]);
        return 0;
    }
}
