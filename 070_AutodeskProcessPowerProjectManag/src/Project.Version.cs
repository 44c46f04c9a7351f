namespace Autodesk.ProcessPower.ProjectManager
{
  public partial class Project
  {
    /// <summary>The part's format version (its settings' Version attribute; this release's when it names none).</summary>
    public string Version
    {
      get
      {
        string version = GetRootAttribute("Version");
        return string.IsNullOrEmpty(version) ? PnPProjectUtils.PRJ_VERSION_CURRENT : version;
      }
    }

    /// <summary>The part's minor format version (its settings' VersionMinor attribute), empty before the first minor migration.</summary>
    public string VersionMinor
    {
      get { return GetRootAttribute("VersionMinor"); }
    }

    public void SetVersionMinor(string versionMinor)
    {
      SetRootAttribute("VersionMinor", versionMinor);
    }
  }

  public static partial class PnPProjectUtils
  {
    /// <summary>The 2015 format, the one this release writes (PRJ_VERSION_CURRENT).</summary>
    public const string PRJ_VERSION_10 = "10";

    /// <summary>The first minor format of version 10 (the piping part's specs listed as project items).</summary>
    public const string PRJ_MINOR_VERSION_10_1 = "1";

    /// <summary>The minor format this release writes.</summary>
    public const string PRJ_MINOR_VERSION_CURRENT = PRJ_MINOR_VERSION_10_1;
  }
}
