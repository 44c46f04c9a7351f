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
  }

  public delegate void AuditionEventHandler(object sender, AuditionEventArgs e);
}
