using System;
using System.IO;
using Autodesk.ProcessPower.DataObjects;

/// <summary>
/// What the tests build on: the catalog schema 024 ships (part types Pipe, Flange, Valve ... under
/// EngineeringItems, a Port table related to parts by PartPort).
/// </summary>
internal static class CatalogFiles
{
    public static string Folder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "catbuilder-" + Guid.NewGuid().ToString("N"));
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
    /// A copy of the schema 024 ships beside its exe.
    /// </summary>
    public static string Schema(string folder)
    {
        string fileName = Path.Combine(folder, "Pn3DCatalogSchema.dcfx");
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pn3DCatalogSchema.dcfx"), fileName);
        return fileName;
    }
}
