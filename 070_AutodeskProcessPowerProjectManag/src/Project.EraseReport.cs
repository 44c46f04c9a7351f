using System.Xml;

namespace Autodesk.ProcessPower.ProjectManager
{
  public abstract partial class Project
  {
    /// <summary>Takes a report out of the settings' Reports section (AddReport's entry); its file stays. False when it is not listed.</summary>
    public bool EraseReport(string name)
    {
      XmlElement report = FindReportElement(name);
      if (null == report)
      {
        return false;
      }
      report.ParentNode.RemoveChild(report);
      return true;
    }
  }
}
