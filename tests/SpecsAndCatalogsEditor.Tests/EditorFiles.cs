using System;
using System.IO;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PartsRepository.Specification;

/// <summary>
/// A catalog made with 104 from the project's catalog schema (024's Pn3DCatalogSchema.dcfx, beside the tests): a pipe
/// family in two sizes, 2" and 4", a flange, a valve and a 4" x 2" reducing tee, ports with end type and schedule 40,
/// a wall thickness map for 2" and 3" schedule 40; and empty specs made from the same schema.
/// </summary>
internal static class EditorFiles
{
    public static readonly Guid PipeFamily = Guid.NewGuid();

    /// <summary>The catalog schema 024 ships beside its exe.</summary>
    public static readonly string Schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pn3DCatalogSchema.dcfx");

    public static PnPDatabaseLink Link(string fileName)
    {
        PnPDatabaseLink link = new PnPDatabaseLink();
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", fileName);
        return link;
    }

    public static string Folder()
    {
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sceditor-" + Guid.NewGuid().ToString("N"))).FullName;
    }

    private static void AddPart(PartsRepository catalog, string type, Guid family, string description, string familyDescription, string sizeRecord, string endType, params double[] sizes)
    {
        Part part = catalog.NewPart(type);
        part["PartFamilyId"] = family;
        part["PartCategory"] = type == "Pipe" ? "Pipe" : type == "Valve" ? "Valves" : "Fittings";
        part["ShortDescription"] = description;
        part["PartFamilyLongDesc"] = familyDescription;
        part["SizeRecordId"] = sizeRecord;
        part["NominalDiameter"] = sizes[0];
        part["NominalUnit"] = "in";
        part["Material"] = "CS";
        part["CatalogId"] = "CS150 Catalog";
        for (int i = 0; i < sizes.Length; i++)
        {
            Port port = part.NewPort("S" + (i + 1));
            port["EndType"] = endType;
            port["NominalDiameter"] = sizes[i];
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
        string folder = Folder();
        string catalogFile = Path.Combine(folder, "CS150 Catalog.pcat");
        using (PipePartCatalog catalog = PipePartCatalog.CreateCatalog("CS150 Catalog", Link(catalogFile), Schema))
        {
            AddPart(catalog, "Pipe", PipeFamily, "PIPE", "Pipe, Seamless", "2p", "PE", 2, 2);
            AddPart(catalog, "Pipe", PipeFamily, "PIPE", "Pipe, Seamless", "4p", "PE", 4, 4);
            AddPart(catalog, "Flange", Guid.NewGuid(), "FLANGE WN", "Flange, Weld Neck", "2f", "FL", 2, 2);
            AddPart(catalog, "Valve", Guid.NewGuid(), "GATE VALVE", "Gate Valve", "2v", "FL", 2, 2);
            AddPart(catalog, "Tee", Guid.NewGuid(), "TEE", "Tee, Reducing", "42t", "BV", 4, 4, 2);
            AddThickness(catalog, 2, 3.91);
            AddThickness(catalog, 3, 5.49);
        }
        string[] specs = new string[specCount];
        for (int i = 0; i < specCount; i++)
        {
            specs[i] = Path.Combine(folder, "CS150-" + i + ".pspx");
            PipePartSpecification.CreateSpecificationPackage("CS150-" + i, specs[i], Schema).Close();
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
