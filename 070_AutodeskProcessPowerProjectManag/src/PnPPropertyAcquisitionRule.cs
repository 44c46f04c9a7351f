namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>A class rule that acquires the value of one property (a column of the class's table).</summary>
  public class PnPPropertyAcquisitionRule : PnPClassRule
  {
    public string ColumnName { get; set; }
  }
}
