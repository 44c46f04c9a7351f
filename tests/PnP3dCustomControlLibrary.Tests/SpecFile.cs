/*
 * Builds a SQLite spec database through PnPDatabase in a new temp folder and returns its path. The
 * database is disposed before the path is returned, so callers can open the file as a
 * PipePartSpecification.
 */
using System;
using System.IO;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

/// <summary>
/// Makes a spec file for the tests: engineering items with the columns the spec sheet reads, the part types
/// Pipe (category Pipe), Elbow and Tee (category Fittings), and parts given as (type, family id, long description,
/// size in inches).
/// </summary>
internal static class SpecFile
{
    /// <summary>
    /// The parts are read in groups of four, so their count must be a multiple of four. For
    /// example, "Pipe", "A", "Pipe, Seamless", 2 becomes a Pipe row with family A, category Pipe,
    /// short description PIPE, diameter 2.0 and unit "in".
    /// </summary>
    public static string Make(params object[] parts)
    {
        string folder = Path.Combine(Path.GetTempPath(), "spec-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // Every spec made here is called CS150.pspc, and the spec sheet tests expect the name
        // CS150 from it.
        string fileName = Path.Combine(folder, "CS150.pspc");
        PnPDatabaseLink link = new PnPDatabaseLink();
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", fileName);
        using (PnPDatabase db = PnPDatabase.Create(link))
        {
            PnPTable descriptor = new PnPTable("RepositoryDescriptor");
            descriptor.Columns.Add(new PnPColumn("Name", typeof(string), 255));
            descriptor.Columns.Add(new PnPColumn("Description", typeof(string), 255));
            db.Tables.Add(descriptor);
            PnPTable items = new PnPTable("EngineeringItems");
            foreach (string name in new[] { "PartFamilyId", "PartCategory", "PartFamilyLongDesc", "ShortDescription", "NominalUnit" })
                items.Columns.Add(new PnPColumn(name, typeof(string), 255));
            items.Columns.Add(new PnPColumn("NominalDiameter", typeof(double), 0));
            // SpecAdditionalColumns can repeat columns that were already added, and the Contains
            // check skips those so no column is added twice.
            foreach (string name in Helper_Column.SpecAdditionalColumns)
            {
                if (!items.Columns.Contains(name))
                    items.Columns.Add(new PnPColumn(name, typeof(string), 255));
            }
            db.Tables.Add(items);
            // Pipe, Elbow and Tee are created from the items table, so they get its columns.
            db.Tables.Add(new PnPTable("Pipe", items, false));
            db.Tables.Add(new PnPTable("Elbow", items, false));
            db.Tables.Add(new PnPTable("Tee", items, false));
            for (int i = 0; i < parts.Length; i += 4)
            {
                string type = (string)parts[i];
                // The type must be one of the three tables created above, or the table lookup has
                // nothing to return.
                PnPRow row = db.Tables[type].NewRow();
                row["PartFamilyId"] = parts[i + 1];
                // Any type other than Pipe goes into the Fittings category.
                row["PartCategory"] = type == "Pipe" ? "Pipe" : "Fittings";
                row["PartFamilyLongDesc"] = parts[i + 2];
                row["ShortDescription"] = type.ToUpperInvariant();
                row["NominalDiameter"] = Convert.ToDouble(parts[i + 3]);
                row["NominalUnit"] = "in";
                db.Tables[type].Rows.Add(row);
            }
            // AcceptChanges writes the rows before the database is disposed.
            db.AcceptChanges();
        }
        return fileName;
    }
}
