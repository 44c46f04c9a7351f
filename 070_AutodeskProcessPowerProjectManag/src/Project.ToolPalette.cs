namespace Autodesk.ProcessPower.ProjectManager
{
  public partial class Project
  {
    /// <summary>The tool palette group the part's 3D piping drawings use (its variable of that name); empty when none.</summary>
    public string ToolPaletteGroupNameForPiping
    {
      get
      {
        string value = string.Empty;
        GetProjectVariable("ToolPaletteGroupNameForPiping", ref value);
        return value;
      }
    }

    /// <summary>The tool palette group the part's P&amp;ID drawings use (its variable of that name); empty when none.</summary>
    public string ToolPaletteGroupNameForPnid
    {
      get
      {
        string value = string.Empty;
        GetProjectVariable("ToolPaletteGroupNameForPnid", ref value);
        return value;
      }
    }
  }
}
