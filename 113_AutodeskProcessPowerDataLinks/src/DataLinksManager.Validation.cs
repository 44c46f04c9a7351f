using System.Collections.Specialized;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.DataLinks
{
  /// <summary>What a data links operation failed on (DLException.ErrorCode).</summary>
  public enum DLStatus
  {
    DLES_FAIL,
    DLES_CONNECTION_TIMEOUT,
    ObjectIdNotFound,
    EOF
  }

  /// <summary>A data links operation that failed.</summary>
  public class DLException : Exception
  {
    public DLException(DLStatus errorCode, string message) : base(message)
    {
      ErrorCode = errorCode;
    }

    public DLStatus ErrorCode { get; private set; }
  }

  /// <summary>Objects by link in a given drawing database, and the properties of a linked object (034's validation).</summary>
  public partial class DataLinksManager
  {
    /// <summary>The object a link names, looked up in the given drawing database (open in a document or read apart); null when it is not there.</summary>
    public ObjectId MakeAcDbObjectId(PpObjectId ppId, Database db)
    {
      ObjectId id;
      if (ppId == null || ppId.IsNull || db == null || !db.TryGetObjectId(new Handle(ppId.DwgHandle), out id))
      {
        return ObjectId.Null;
      }
      return id;
    }

    /// <summary>
    /// Enlists a drawing database, side-loaded when read apart from any document (the validation reads drawings so);
    /// the save of a side-loaded one leaves its rows to its caller (see DrawingSaved).
    /// </summary>
    public void EnlistDrawing(Database db, bool bSideLoaded)
    {
      EnlistDrawing(db);
      m_sideLoaded[db] = bSideLoaded;
      HookSave(db);
    }

    /// <summary>The values (as text) of the named properties of the row linked to the object, in order.</summary>
    public StringCollection GetProperties(PpObjectId id, StringCollection properties, bool bDisplay)
    {
      return GetProperties(FindAcPpRowId(id), properties, bDisplay);
    }

    /// <summary>Sets the named properties of the row linked to the object.</summary>
    public void SetProperties(PpObjectId id, StringCollection names, StringCollection values)
    {
      SetProperties(FindAcPpRowId(id), names, values);
    }
  }
}
