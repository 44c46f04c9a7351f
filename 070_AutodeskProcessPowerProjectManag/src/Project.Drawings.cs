using Autodesk.ProcessPower.DataLinks;
using PnPDataObj = Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  public abstract partial class Project
  {
    /// <summary>The drawings table column that holds a drawing's title, where the part keeps one.</summary>
    public const string DWGTITLECOLUMN = "Title";

    /// <summary>Whether the part is open: its cache database is open.</summary>
    public bool Isloaded()
    {
      PnPDataObj.PnPDatabase db = this.CacheDatabase;
      return null != db && db.IsOpen;
    }

    /// <summary>The part's drawing standard by name; parts with a standard (P&amp;ID) override this.</summary>
    public virtual string ProjectStandardAsString
    {
      get { return string.Empty; }
    }

    /// <summary>
    /// Gives the drawing a new guid in the part (its guid is taken on the document service by
    /// another drawing) and returns the file as it now stands; null when the part does not hold it.
    /// </summary>
    public PnPProjectFile UpdateDrawing(PnPProjectFile file)
    {
      DataLinksManager dlm = this.DataLinksManager;
      int drawingId = null == dlm || string.IsNullOrEmpty(file.Guid) ? -1 : dlm.GetDrawingId(file.Guid);
      if (drawingId <= 0)
      {
        return null;
      }
      PnPDataObj.PnPDatabase db = this.CacheDatabase;
      PnPDataObj.PnPRow row = db.GetRow(drawingId);
      row[DWGGUIDPROP] = System.Guid.NewGuid().ToString();
      db.AcceptChanges(new PnPDataObj.PnPRowIdArray(new[] { drawingId }));
      return GetPnPDrawingFiles().FirstOrDefault(d => string.Equals(d.Guid, Convert.ToString(row[DWGGUIDPROP]), StringComparison.OrdinalIgnoreCase));
    }
  }
}
