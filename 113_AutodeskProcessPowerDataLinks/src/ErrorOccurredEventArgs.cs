using System;

namespace Autodesk.ProcessPower.DataLinks
{
  /// <summary>An error the data links manager met: its code (a DLStatus) and the exception behind it.</summary>
  public class ErrorOccurredEventArgs : EventArgs
  {
    public ErrorOccurredEventArgs(DLStatus errorCode, Exception innerException)
    {
      ErrorCode = (int)errorCode;
      InnerException = innerException;
    }

    public int ErrorCode { get; private set; }

    public Exception InnerException { get; private set; }
  }
}
