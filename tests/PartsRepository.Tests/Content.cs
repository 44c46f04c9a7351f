using System;
using System.IO;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;

/// <summary>
/// Makes old content for the tests: a schema database as a 2010 catalog had it (Crossover still a
/// single branch fitting, no Version in the descriptor), and repositories made from it.
/// </summary>
internal static class Content
{
    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static PnPDatabaseLink Link(string fileName)
    {
        PnPDatabaseLink link = new PnPDatabaseLink();
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", fileName);
        return link;
    }

    /// <summary>
    /// The 2010 schema; with a version, the descriptor has a Version column too.
    /// </summary>
    public static string Schema(string folder, string version)
    {
        string fileName = Path.Combine(folder, "Pn3DCatalogSchema" + version + ".dcfx");
        using (PnPDatabase db = PnPDatabase.Create(Link(fileName)))
        {
            PnPTable descriptor = new PnPTable("RepositoryDescriptor");
            descriptor.Columns.Add(new PnPColumn("Name", typeof(string), 255));
            descriptor.Columns.Add(new PnPColumn("Description", typeof(string), 255));
            if (version != null)
                descriptor.Columns.Add(new PnPColumn("Version", typeof(string), 32));
            db.Tables.Add(descriptor);
            PnPTable items = new PnPTable("EngineeringItems");
            items.Columns.Add(new PnPColumn("ShortDescription", typeof(string), 255));
            items.Columns.Add(new PnPColumn("CatalogId", typeof(string), 255));
            db.Tables.Add(items);
            db.Tables.Add(new PnPTable("Port"));
            Derive(db, "PipeRunComponent", "EngineeringItems");
            Derive(db, "Pipe", "PipeRunComponent");
            Derive(db, "SingleBranchFitting", "PipeRunComponent");
            Derive(db, "Crossover", "SingleBranchFitting");
            Derive(db, "Tee", "PipeRunComponent");
            Derive(db, "Swage", "PipeRunComponent");
            Derive(db, "Fasteners", "EngineeringItems");
            Derive(db, "BoltSet", "Fasteners");
            db.AcceptChanges();
        }
        return fileName;
    }

    private static void Derive(PnPDatabase db, string name, string baseName)
    {
        db.Tables.Add(new PnPTable(name, db.Tables[baseName], false));
    }

    /// <summary>
    /// A repository made from the schema, holding one part per (type, description, catalog).
    /// </summary>
    public static void Make(string fileName, string schema, string version, params string[] parts)
    {
        using (PartsRepository repository = PipePartCatalog.CreateCatalog(Path.GetFileNameWithoutExtension(fileName), Link(fileName), schema))
        {
            if (version != null)
                repository.Version = version;
            for (int i = 0; i < parts.Length; i += 3)
            {
                Part part = repository.NewPart(parts[i]);
                part["ShortDescription"] = parts[i + 1];
                part["CatalogId"] = parts[i + 2];
                repository.AddPart(part);
            }
        }
    }
}
