using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.DataLinks
{
  public partial class DataLinksManager
  {
    /// <summary>The file of a project drawing by its row id (its part sets it); null when unknown.</summary>
    public Func<int, string> DrawingFileResolver { get; set; }

    /// <summary>
    /// True when the drawing is out of sync with the project database: the save stamp the drawing carries is not the
    /// one its row in the cache holds (the drawing was saved without the cache being updated, or the other way
    /// round), or its file is missing. The open drawing is read when it is open, else its file.
    /// </summary>
    public bool GetDrawingOutOfSyncStatus(int dwgId)
    {
      Guid? cached = GetDwgSaveTimestampGuidFromCache(dwgId);
      Database db = GetDrawing(dwgId);
      if (db != null)
        return GetDwgSaveTimestampGuidFromDrawing(db) != cached;
      string file = DrawingFileResolver == null ? null : DrawingFileResolver(dwgId);
      if (string.IsNullOrEmpty(file) || !System.IO.File.Exists(file))
        return true;
      using (Database fileDb = new Database(false, true))
      {
        fileDb.ReadDwgFile(file, System.IO.FileShare.Read, true, null);
        return GetDwgSaveTimestampGuidFromDrawing(fileDb) != cached;
      }
    }
  }
}
