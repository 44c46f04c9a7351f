using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.TagFormats {
  public partial class TagFormat {
    /// <summary>The name the tag format is filed under in its dictionary; empty when it is in none.</summary>
    public string Name
    {
      get
      {
        if (OwnerId.IsNull)
          return string.Empty;
        using (Transaction tr = Database.TransactionManager.StartOpenCloseTransaction())
          return tr.GetObject(OwnerId, OpenMode.ForRead) is DBDictionary dictionary ? dictionary.NameAt(ObjectId) ?? string.Empty : string.Empty;
      }
    }
  }
}
