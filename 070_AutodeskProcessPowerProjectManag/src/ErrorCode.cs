namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>What went wrong with a document service call (DocumentServiceException.Error).</summary>
  public enum ErrorCode
  {
    /// <summary>A file made locally has the name of a file another user added on the service.</summary>
    ConflictInProject,
  }
}
