using System;
using System.IO;

namespace Autodesk.ProcessPower.Common
{
  /// <summary>The full-path check of the spec editor's export dialog (018).</summary>
  public static partial class PnPCommonMgdHelper
  {
    public enum CheckFileResult
    {
      Ok,
      BadFilename,
      BadDrive
    }

    /// <summary>
    /// Turns the name into its full path (in place), then checks it: a drive (root) that does not exist gives
    /// BadDrive, a name that is not a valid full file name BadFilename; a missing folder on an existing drive is
    /// created.
    /// </summary>
    public static CheckFileResult CheckFullFileName(ref string fullName)
    {
      fullName = Path.GetFullPath(fullName.Trim());
      if (!Directory.Exists(Path.GetPathRoot(fullName)))
      {
        return CheckFileResult.BadDrive;
      }
      if (!IsFullNameValid(fullName))
      {
        return CheckFileResult.BadFilename;
      }
      Directory.CreateDirectory(Path.GetDirectoryName(fullName));
      return CheckFileResult.Ok;
    }
  }
}
