using System;
using System.IO;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PartsRepository.Specification;

/// <summary>
/// A catalog made with 104 (a pipe family in two sizes, 2" and 4", a flange and a valve, ports with schedule and
/// wall thickness, a wall thickness map for 2" and 3" schedule 40) and empty specs of the same schema.
/// </summary>
internal static class EditorFiles
{
    public static readonly Guid PipeFamily = Guid.NewGuid();

    public static PnPDatabaseLink Link(string fileName)
    {
        PnPDatabaseLink link = new PnPDatabaseLink();
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", fileName);
        return link;
    }

    private static string Schema(string folder)
    {
        string fileName = Path.Combine(folder, "Pn3DCatalogSchema.dcfx");
        using (PnPDatabase db = PnPDatabase.Create(Link(fileName)))
        {
            PnPTable descriptor = new PnPTable("RepositoryDescriptor");
            descriptor.Columns.Add(new PnPColumn("Name", typeof(string), 255));
            db.Tables.Add(descriptor);
            PnPTable items = new PnPTable("EngineeringItems");
            foreach (string name in new[] { "PartFamilyId", "CatalogPartFamilyId" })
                items.Columns.Add(new PnPColumn(name, typeof(Guid), 0));
            foreach (string name in new[] { "PartCategory", "ShortDescription", "NominalUnit", "Material", "CatalogId", "PartFamilyLongDesc", "PartSizeLongDesc" })
                items.Columns.Add(new PnPColumn(name, typeof(string), 255));
            items.Columns.Add(new PnPColumn("NominalDiameter", typeof(double), 0));
            db.Tables.Add(items);
            foreach (string type in new[] { "Pipe", "Flange", "Valve" })
                db.Tables.Add(new PnPTable(type, items, false));
            PnPTable port = new PnPTable("Port");
            foreach (string name in new[] { "PortName", "EndType", "NominalUnit", "Schedule" })
                port.Columns.Add(new PnPColumn(name, typeof(string), 255));
            foreach (string name in new[] { "NominalDiameter", "WallThickness" })
                port.Columns.Add(new PnPColumn(name, typeof(double), 0));
            db.Tables.Add(port);
            PnPRelationshipType partPort = new PnPRelationshipType("PartPort");
            partPort.RoleTypes.Add(new PnPRoleType("Part", "EngineeringItems", RoleCardinality.One));
            partPort.RoleTypes.Add(new PnPRoleType("Port", "Port", RoleCardinality.Many));
            db.RelationshipTypes.Add(partPort);
            PnPTable map = new PnPTable("WallThicknessMap");
            foreach (string name in new[] { "NominalUnit", "Schedule", "LengthUnit" })
                map.Columns.Add(new PnPColumn(name, typeof(string), 255));
            foreach (string name in new[] { "NominalDiameter", "WallThickness" })
                map.Columns.Add(new PnPColumn(name, typeof(double), 0));
            db.Tables.Add(map);
            db.AcceptChanges();
        }
        return fileName;
    }

    private static void AddPart(PartsRepository catalog, string type, Guid family, string description, double size, string endType)
    {
        Part part = catalog.NewPart(type);
        part["PartFamilyId"] = family;
        part["ShortDescription"] = description;
        part["NominalDiameter"] = size;
        part["NominalUnit"] = "in";
        part["Material"] = "CS";
        part["CatalogId"] = "CS150 Catalog";
        foreach (string portName in new[] { "S1", "S2" })
        {
            Port port = part.NewPort(portName);
            port["EndType"] = endType;
            port["NominalDiameter"] = size;
            port["NominalUnit"] = "in";
            port["Schedule"] = "40";
            part.Ports.Add(port);
        }
        catalog.AddPart(part);
    }

    private static void AddThickness(PipePartCatalog catalog, double size, double thickness)
    {
        WallThicknessMapEntry entry = catalog.WallThicknessMappingTable.NewMapEntry();
        entry["NominalDiameter"] = size;
        entry["NominalUnit"] = "in";
        entry["Schedule"] = "40";
        entry["LengthUnit"] = "mm";
        entry["WallThickness"] = thickness;
        catalog.WallThicknessMappingTable.Add(entry);
    }

    /// <summary>The catalog file and the given number of empty spec files, in a new folder.</summary>
    public static (string catalog, string[] specs) Files(int specCount = 1)
    {
        string folder = Path.Combine(Path.GetTempPath(), "sceditor-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string schema = Schema(folder);
        string catalogFile = Path.Combine(folder, "CS150 Catalog.pcat");
        using (PipePartCatalog catalog = PipePartCatalog.CreateCatalog("CS150 Catalog", Link(catalogFile), schema))
        {
            AddPart(catalog, "Pipe", PipeFamily, "PIPE", 2, "PE");
            AddPart(catalog, "Pipe", PipeFamily, "PIPE", 4, "PE");
            AddPart(catalog, "Flange", Guid.NewGuid(), "FLANGE WN", 2, "FL");
            AddPart(catalog, "Valve", Guid.NewGuid(), "GATE VALVE", 2, "FL");
            AddThickness(catalog, 2, 3.91);
            AddThickness(catalog, 3, 5.49);
        }
        string[] specs = new string[specCount];
        for (int i = 0; i < specCount; i++)
        {
            specs[i] = Path.Combine(folder, "CS150-" + i + ".pspx");
            PnPDatabase.CreateCopy(Link(specs[i]), Link(schema)).Close();
        }
        return (catalogFile, specs);
    }

    /// <summary>Copies of the catalog's parts of that type in the spec, saved.</summary>
    public static void CopyToSpec(PipePartCatalog catalog, PipePartSpecification spec, string type)
    {
        foreach (Part part in catalog.SelectParts(type, null))
            spec.AddPart(spec.NewPartFromCatalogPart(part));
        spec.AcceptChanges();
    }
}
