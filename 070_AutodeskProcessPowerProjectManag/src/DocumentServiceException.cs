using System.Collections.Generic;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>
  /// A document service call failed: the error code, and the named values (e.g. DRAWING_NAME) that
  /// tell which items it concerns.
  /// </summary>
  public class DocumentServiceException : Exception
  {
    public DocumentServiceException(ErrorCode error, List<Tuple<string, string>> arguments, Exception innerException)
      : base(error + (null == arguments || arguments.Count == 0 ? string.Empty : ": " + string.Join(", ", arguments.Select(a => a.Item1 + "=" + a.Item2))), innerException)
    {
      Error = error;
      Arguments = arguments ?? new List<Tuple<string, string>>();
    }

    public DocumentServiceException(ErrorCode error)
      : this(error, null, null)
    {
    }

    public DocumentServiceException(ErrorCode error, Exception innerException)
      : this(error, null, innerException)
    {
    }

    public ErrorCode Error { get; private set; }

    public List<Tuple<string, string>> Arguments { get; private set; }
  }
}
