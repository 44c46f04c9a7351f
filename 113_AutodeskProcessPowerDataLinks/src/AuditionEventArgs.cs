namespace Autodesk.ProcessPower.DataLinks
{
  /// <summary>What an audit of the data links found and fixed: the table and row it concerns and a message.</summary>
  public class AuditionEventArgs : EventArgs
  {
    public AuditionEventArgs(string tableName, int rowId, string message)
    {
      TableName = tableName;
      RowId = rowId;
      Message = message;
    }

    public string TableName { get; private set; }

    public int RowId { get; private set; }

    public string Message { get; private set; }

    /// <summary>A finding of a service's audit of the tag registry (044): the tag and whether it was added or removed.</summary>
    public AuditionEventArgs()
    {
    }

    public AuditionEventType Type { get; set; }

    public string Tag { get; set; }
  }

  /// <summary>What a service's audit did to a tag: added it to the registry or removed it from it.</summary>
  public enum AuditionEventType
  {
    AddedToP3d,
    RemovedFromP3d,
    ShowDBRecord,
    RowDontExist,
    TagDeleted,
    TagAdded
  }

  public delegate void AuditionEventHandler(object sender, AuditionEventArgs e);
}
