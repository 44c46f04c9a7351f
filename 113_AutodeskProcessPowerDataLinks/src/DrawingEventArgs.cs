using System.Collections.Generic;

namespace Autodesk.ProcessPower.DataLinks
{
  /// <summary>What happened in a drawing enlisted in the data links manager (DrawingEventArgs.Type).</summary>
  public enum DrawingEventType
  {
    AfterSynchronized,
    PnPValueChanging,
    PnPValueChanged,
    PnPRelationshipCreating,
    PnPRelationshipCreated,
    /// <summary>A drawing's rows are being written to another database: handlers add the ids of further rows to carry (RowIdsSet).</summary>
    WriteBlobRowsToDatabase
  }

  public delegate void DrawingEventHandler(object sender, DrawingEventArgs e);

  /// <summary>
  /// A drawing event: its kind, the drawing's id and the rows it touched (row id to the table's count of changes),
  /// which handlers may edit in place.
  /// </summary>
  public class DrawingEventArgs : EventArgs
  {
    public DrawingEventArgs(DrawingEventType type, int dwgId)
    {
      Type = type;
      DwgId = dwgId;
      RowIdsSet = new Dictionary<int, int>();
    }

    public DrawingEventType Type { get; private set; }

    public int DwgId { get; private set; }

    public Dictionary<int, int> RowIdsSet { get; private set; }
  }

  public partial class DataLinksManager
  {
    public event DrawingEventHandler DrawingEventOccurred;

    /// <summary>Tells the project parts listening of an event in a drawing.</summary>
    public void FireDrawingEvent(DrawingEventArgs e)
    {
      DrawingEventOccurred?.Invoke(this, e);
    }
  }
}
