namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>The project manager's texts the document services read (their plain English values).</summary>
  public static class Res
  {
    /// <summary>{0}: the project part.</summary>
    public static string IDS_ERROR_SUBMITTING_PROJECTITEMS
    {
      get { return "Submitting the project items of {0}"; }
    }

    public static string IDS_ERROR_CHECKINFILES
    {
      get { return "Checking in files"; }
    }
  }
}
