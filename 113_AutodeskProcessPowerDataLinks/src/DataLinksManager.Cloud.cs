using System;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.DataLinks
{
  // Members the cloud document service (044) calls.
  public partial class DataLinksManager
  {
    private int m_suspendRowDeletingEvents;

    /// <summary>True while row-deleting events are suspended (calls nest).</summary>
    public bool RowDeletingEventsSuspended
    {
      get { return m_suspendRowDeletingEvents > 0; }
    }

    public void SuspendRowDeletingEvents()
    {
      m_suspendRowDeletingEvents++;
    }

    public void ResumeRowDeletingEvents()
    {
      if (m_suspendRowDeletingEvents > 0)
      {
        m_suspendRowDeletingEvents--;
      }
    }

    /// <summary>The link map is read from the links table on each call here, so nothing is kept to reload.</summary>
    public void ReloadLinkMap()
    {
    }

    /// <summary>
    /// The closed set of rows of the drawings: the drawing rows, the data rows linked to their objects (added to
    /// rows) and the link rows (added to relrows). Returns all three together.
    /// </summary>
    public PnPRowIdArray CollectDrawingsRowIds(PnPRowIdArray dwgIds, ref PnPRowIdArray rows, ref PnPRowIdArray relrows)
    {
      if (rows == null)
        rows = new PnPRowIdArray();
      if (relrows == null)
        relrows = new PnPRowIdArray();
      PnPRowIdArray all = new PnPRowIdArray();
      foreach (int dwgId in dwgIds)
      {
        if (!all.Contains(dwgId))
          all.AddLast(dwgId);
        foreach (PnPRow link in LinkRows().Where(l => LinkDrawing(l) == dwgId))
        {
          if (!relrows.Contains(link.RowId))
            relrows.AddLast(link.RowId);
          if (!all.Contains(link.RowId))
            all.AddLast(link.RowId);
        }
        foreach (int rowId in SelectAcPpRowIds(dwgId))
        {
          if (!rows.Contains(rowId))
            rows.AddLast(rowId);
          if (!all.Contains(rowId))
            all.AddLast(rowId);
        }
      }
      return all;
    }
  }
}
