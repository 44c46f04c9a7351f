/*
 * Keeps the drawing file name format as rows of the FileNameFormat table in the part's cache
 * database, and also looks up a block in a drawing's block table. GetFileNameFormatTable finds
 * that table and creates it only when asked: reading and clearing pass false, so they never create
 * it, while adding passes true. Each added row stores its position in AddedIndex, which reading
 * sorts by to return the fields in the order they were added. Adding and clearing accept their
 * changes on the database straight away.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  public partial class Project
  {
    /// <summary>The table of the part's database that holds the drawing file name format, one row per field.</summary>
    public const string FileNameFormatTable = "FileNameFormat";

    /// <summary>The fields of the drawing file name format, in the order they were added.</summary>
    public List<FileNameFormat> GetFileFormatNames()
    {
      List<FileNameFormat> formats = new List<FileNameFormat>();
      PnPTable table = GetFileNameFormatTable(false);
      if (table == null)
        return formats;
      foreach (PnPRow row in table.Select())
      {
        // Missing or mistyped cells fall back to defaults: empty strings, Length -1, NameType
        // GeneralText and AddedIndex 0.
        formats.Add(new FileNameFormat()
        {
          Name = row["Name"] as string ?? string.Empty,
          Type = row["Type"] as string ?? string.Empty,
          Length = row["Length"] is int length ? length : -1,
          Delimiter = row["Delimiter"] as string ?? string.Empty,
          NameType = row["NameType"] is int nameType ? (FileNameFormatNameType)nameType : FileNameFormatNameType.GeneralText,
          AddedIndex = row["AddedIndex"] is int index ? index : 0
        });
      }
      // Sorting by AddedIndex gives the insertion order whatever order Select returns rows in;
      // fields with equal indexes keep their read order, because OrderBy is stable.
      return formats.OrderBy(x => x.AddedIndex).ToList();
    }

    public void RemoveAllFileFormatNames()
    {
      PnPTable table = GetFileNameFormatTable(false);
      if (table == null)
        return;
      foreach (PnPRow row in table.Select())
        row.Delete();
      table.Database.AcceptChanges();
    }

    /// <summary>Adds a field at the end of the drawing file name format.</summary>
    public void AddFileFormatEntry(FileNameFormat format)
    {
      PnPTable table = GetFileNameFormatTable(true);
      PnPRow row = table.NewRow();
      row["Name"] = format.Name;
      row["Type"] = format.Type;
      row["Length"] = format.Length;
      row["Delimiter"] = format.Delimiter;
      row["NameType"] = (int)format.NameType;
      // The new field's index is the number of rows already there. For example, with three fields
      // present the new one gets 3 and sorts last.
      row["AddedIndex"] = table.Select().Length;
      table.Rows.Add(row);
      table.Database.AcceptChanges();
    }

    private PnPTable GetFileNameFormatTable(bool create)
    {
      PnPDatabase db = CacheDatabase;
      if (db == null)
        return null;
      if (db.Tables.Contains(FileNameFormatTable))
        return db.Tables[FileNameFormatTable];
      if (!create)
        return null;
      // The new table gets the six columns GetFileFormatNames reads, and it is added to the
      // database so later calls find it.
      PnPTable table = new PnPTable(FileNameFormatTable);
      table.Columns.Add(new PnPColumn("Name", typeof(string), PnPDatabase.DefaultStringValueLength));
      table.Columns.Add(new PnPColumn("Type", typeof(string), PnPDatabase.DefaultStringValueLength));
      table.Columns.Add(new PnPColumn("Length", typeof(int), 0));
      table.Columns.Add(new PnPColumn("Delimiter", typeof(string), PnPDatabase.DefaultStringValueLength));
      table.Columns.Add(new PnPColumn("NameType", typeof(int), 0));
      table.Columns.Add(new PnPColumn("AddedIndex", typeof(int), 0));
      db.Tables.Add(table);
      return table;
    }

    /// <summary>The block table record named blockName in db, or a null id.</summary>
    public static ObjectId GetBlock(Database db, string blockName)
    {
      if (db == null || string.IsNullOrEmpty(blockName))
        return ObjectId.Null;
      // The block table is only read, so ending the using block without a commit is enough.
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
        return bt.Has(blockName) ? bt[blockName] : ObjectId.Null;
      }
    }
  }
}
