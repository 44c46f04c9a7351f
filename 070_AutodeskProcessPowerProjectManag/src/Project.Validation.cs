using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>What the drawing validation (034) asks of a part: rule states kept in its settings, drawings by file and guid.</summary>
  public abstract partial class Project
  {
    /// <summary>The share of the view a zoom to an object leaves to the object itself.</summary>
    public static double InteractiveZoomFactor
    {
      get { return 0.9; }
    }

    /// <summary>Whether the report of a validation rule (by its guid) is on in this part; off when never set.</summary>
    public bool GetReportErrorStateString(string ruleGuid)
    {
      XmlElement state = ReportErrorStateElement(ruleGuid, false);
      return null != state && string.Equals(state.InnerText, bool.TrueString, StringComparison.OrdinalIgnoreCase);
    }

    public void SetReportErrorStateString(string ruleGuid, bool value)
    {
      ReportErrorStateElement(ruleGuid, true).InnerText = value.ToString();
    }

    private XmlElement ReportErrorStateElement(string ruleGuid, bool create)
    {
      XmlElement section = null == this.DocumentElement ? null : this.DocumentElement["ReportErrorState"];
      foreach (XmlElement state in null == section ? new XmlElement[0] : section.GetElementsByTagName("State").OfType<XmlElement>())
      {
        if (state.GetAttribute("Name") == ruleGuid)
        {
          return state;
        }
      }
      if (!create)
      {
        return null;
      }
      XmlElement added = (XmlElement)GetSectionElement("ReportErrorState").AppendChild(this.CreateElement("State"));
      added.SetAttribute("Name", ruleGuid);
      return added;
    }

    /// <summary>Where the part's drawing lies in the workspace on this machine.</summary>
    public string GetResolvedWorkspaceFilePath(PnPProjectFile file, bool bResolve)
    {
      return GetLocalResolvedFilePath(file);
    }

    /// <summary>The item of the part with the guid, or null.</summary>
    public PnPProjectItem FindProjectItem(string guid)
    {
      return GetProjectItem(guid);
    }

    /// <summary>
    /// True when the drawing read from the file is not the part's drawing there: the part holds no
    /// drawing with the drawing's guid, or holds it at another file.
    /// </summary>
    public bool IsDrawingOutOfSync(string fileName, Database db)
    {
      PnPProjectDrawing dwg = null == db ? null : GetDwgFile(db.FingerprintGuid);
      return null == dwg || !string.Equals(System.IO.Path.GetFullPath(dwg.AbsoluteFileName), System.IO.Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase);
    }
  }
}
