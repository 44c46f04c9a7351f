using System;

namespace Autodesk.ProcessPower.ProjectManager
{
  public abstract partial class Project
  {
    /// <summary>The part's units: the Units attribute of its settings; imperial when it has none.</summary>
    public ProjectUnitsType ProjectUnitsType
    {
      get
      {
        ProjectUnitsType units;
        string value = DocumentElement == null ? null : DocumentElement.GetAttribute("Units");
        return Enum.TryParse(value, true, out units) ? units : ProjectUnitsType.Imperial;
      }
      set
      {
        if (DocumentElement != null)
          DocumentElement.SetAttribute("Units", value.ToString());
      }
    }
  }
}
