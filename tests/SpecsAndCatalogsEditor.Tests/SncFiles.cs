using System;
using System.IO;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

/// <summary>
/// Makes a catalog and a spec for the tests through 101: engineering items (PartFamilyId and CatalogPartFamilyId
/// as GUIDs) with the part types Pipe, Flange, Valve and Tee, ports related by PartPort, and the standard bolt
/// lengths. The catalog "CS150" holds pipe in 2 and 4 inches (one family), a 2 inch flange, a 2 inch valve and a
/// 4 x 2 inch tee; the spec "CS150Spec" holds none.
/// </summary>
internal static class SncFiles
{
    public static readonly Guid PipeFamily = new Guid("11111111-1111-1111-1111-111111111111");
    public static readonly Guid FlangeFamily = new Guid("22222222-2222-2222-2222-222222222222");
    public static readonly Guid ValveFamily = new Guid("33333333-3333-3333-3333-333333333333");
    public static readonly Guid TeeFamily = new Guid("44444444-4444-4444-4444-444444444444");

    public static string Folder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "snc-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static string MakeCatalog(string folder)
    {
        string fileName = Path.Combine(folder, "CS150.pcat");
        using (PnPDatabase db = MakeSchema(fileName, "CS150"))
        {
            AddPart(db, "Pipe", PipeFamily, "PIPE", "Pipe, Seamless", "2p", new[] { 2.0, 2.0 });
            AddPart(db, "Pipe", PipeFamily, "PIPE", "Pipe, Seamless", "4p", new[] { 4.0, 4.0 });
            AddPart(db, "Flange", FlangeFamily, "FLG", "Flange, Weld Neck", "2f", new[] { 2.0, 2.0 });
            AddPart(db, "Valve", ValveFamily, "GATE", "Gate Valve", "2v", new[] { 2.0, 2.0 });
            AddPart(db, "Tee", TeeFamily, "TEE", "Tee, Reducing", "42t", new[] { 4.0, 4.0, 2.0 });
            db.AcceptChanges();
        }
        return fileName;
    }

    public static string MakeSpec(string folder)
    {
        string fileName = Path.Combine(folder, "CS150Spec.pspc");
        using (PnPDatabase db = MakeSchema(fileName, "CS150Spec"))
            db.AcceptChanges();
        return fileName;
    }

    private static PnPDatabase MakeSchema(string fileName, string name)
    {
        PnPDatabaseLink link = new PnPDatabaseLink();
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", fileName);
        PnPDatabase db = PnPDatabase.Create(link);
        PnPTable descriptor = new PnPTable("RepositoryDescriptor");
        descriptor.Columns.Add(new PnPColumn("Name", typeof(string), 255));
        descriptor.Columns.Add(new PnPColumn("Description", typeof(string), 255));
        db.Tables.Add(descriptor);
        PnPRow descriptorRow = descriptor.NewRow();
        descriptorRow["Name"] = name;
        descriptor.Rows.Add(descriptorRow);

        PnPTable items = new PnPTable("EngineeringItems");
        items.Columns.Add(new PnPColumn("PartFamilyId", typeof(Guid), 0));
        items.Columns.Add(new PnPColumn("CatalogPartFamilyId", typeof(Guid), 0));
        foreach (string column in new[] { "PartCategory", "PartFamilyLongDesc", "PartSizeLongDesc", "ShortDescription", "CatalogId", "SizeRecordId" })
            items.Columns.Add(new PnPColumn(column, typeof(string), 255));
        items.Columns.Add(new PnPColumn("NominalDiameter", typeof(double), 0));
        foreach (string column in Helper_Column.SpecAdditionalColumns)
        {
            if (!items.Columns.Contains(column))
                items.Columns.Add(new PnPColumn(column, typeof(string), 255));
        }
        db.Tables.Add(items);
        foreach (string type in new[] { "Pipe", "Flange", "Valve", "Tee" })
            db.Tables.Add(new PnPTable(type, items, false));

        PnPTable port = new PnPTable("Port");
        foreach (string column in new[] { "PortName", "NominalUnit", "EndType", "SizeRecordId" })
            port.Columns.Add(new PnPColumn(column, typeof(string), 255));
        port.Columns.Add(new PnPColumn("NominalDiameter", typeof(double), 0));
        db.Tables.Add(port);
        PnPRelationshipType partPort = new PnPRelationshipType("PartPort");
        partPort.RoleTypes.Add(new PnPRoleType("Part", "EngineeringItems", RoleCardinality.One));
        partPort.RoleTypes.Add(new PnPRoleType("Port", "Port", RoleCardinality.Many));
        db.RelationshipTypes.Add(partPort);

        PnPTable bolts = new PnPTable("StandardBoltLength");
        foreach (string column in new[] { "BoltCompatibleStd", "BoltSize", "LengthUnit" })
            bolts.Columns.Add(new PnPColumn(column, typeof(string), 255));
        bolts.Columns.Add(new PnPColumn("StandardLength", typeof(double), 0));
        db.Tables.Add(bolts);
        return db;
    }

    private static void AddPart(PnPDatabase db, string type, Guid family, string shortDesc, string longDesc, string sizeRecord, double[] portSizes)
    {
        PnPRow part = db.Tables[type].NewRow();
        part["PartFamilyId"] = family;
        part["PartCategory"] = type == "Pipe" ? "Pipe" : type == "Valve" ? "Valves" : "Fittings";
        part["PartFamilyLongDesc"] = longDesc;
        part["PartSizeLongDesc"] = longDesc + " " + portSizes[portSizes.Length - 1] + "\"";
        part["ShortDescription"] = shortDesc;
        part["CatalogId"] = "CS150";
        part["SizeRecordId"] = sizeRecord;
        part["NominalDiameter"] = portSizes[0];
        part["NominalUnit"] = "in";
        part["Material"] = "CS";
        db.Tables[type].Rows.Add(part);
        PnPRelationshipType partPort = db.RelationshipTypes["PartPort"];
        for (int i = 0; i < portSizes.Length; i++)
        {
            PnPRow port = db.Tables["Port"].NewRow();
            port["PortName"] = "S" + (i + 1);
            port["NominalDiameter"] = portSizes[i];
            port["NominalUnit"] = "in";
            port["EndType"] = type == "Flange" ? "FL" : "BV";
            db.Tables["Port"].Rows.Add(port);
            PnPRelationship relationship = new PnPRelationship(partPort);
            relationship["Part"] = part.RowId;
            relationship["Port"] = port.RowId;
            partPort.Relationships.Add(relationship);
        }
    }
}
