using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.TagFormats {
  public partial class TagFormat {
    /// <summary>
    /// A new tag format, not yet in a database (see PostTagFormatToDb).
    /// </summary>
    public unsafe TagFormat() : this((System.IntPtr)Module1.New<AcPpTagFormat>("AcPpTagFormat"), true) {
    }

    /// <summary>
    /// Files this new tag format in the working database's tag format dictionary (Autodesk_PNP, PNP_TAGFORMAT, each
    /// made when missing) under the name, in place of a format already filed under it.
    /// </summary>
    public void PostTagFormatToDb(string name)
    {
      Database db = HostApplicationServices.WorkingDatabase;
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
        DBDictionary pnpDict = GetOrAddDictionary(tr, nod, "Autodesk_PNP");
        DBDictionary tagFormatDict = GetOrAddDictionary(tr, pnpDict, "PNP_TAGFORMAT");
        if (tagFormatDict.Contains(name))
          tr.GetObject(tagFormatDict.Remove(name), OpenMode.ForWrite).Erase();
        tagFormatDict.SetAt(name, this);
        tr.AddNewlyCreatedDBObject(this, true);
        tr.Commit();
      }
    }

    private static DBDictionary GetOrAddDictionary(Transaction tr, DBDictionary owner, string key)
    {
      if (owner.Contains(key))
        return (DBDictionary)tr.GetObject(owner.GetAt(key), OpenMode.ForWrite);
      var dictionary = new DBDictionary();
      owner.SetAt(key, dictionary);
      tr.AddNewlyCreatedDBObject(dictionary, true);
      return dictionary;
    }
  }
}
