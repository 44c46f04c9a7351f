using System;
using System.Collections.Generic;
using System.Xml;
using Autodesk.ProcessPower.ProjectManager.Acquisition;

namespace Autodesk.ProcessPower.ProjectManager
{
  // Members 047 (AutoPLANT import) calls: all the part's acquisition definitions (an entry's InitializeOnly="true" makes
  // it one that only initializes), and a drawing's property values read by drawing and written by drawing guid.
  public abstract partial class Project
  {
    public List<PnPAcquisitionDefinition> GetAcquisitionDefinitions()
    {
      var definitions = new List<PnPAcquisitionDefinition>();
      XmlElement section = DocumentElement == null ? null : DocumentElement.SelectSingleNode(AcquisitionsSection) as XmlElement;
      if (null == section)
      {
        return definitions;
      }
      foreach (XmlElement def in section.SelectNodes("Acquisition"))
      {
        PnPAcquisitionDefinition definition = GetAcquisitionDefinition(new PnPObjectProperty(def.GetAttribute("TargetClass"), def.GetAttribute("TargetProperty")));
        definition.InitializeOnly = string.Equals(def.GetAttribute("InitializeOnly"), "true", StringComparison.OrdinalIgnoreCase);
        definitions.Add(definition);
      }
      return definitions;
    }

    public bool GetDrawingPropertyValue(PnPProjectDrawing drawing, string category, string propertyName, out string value)
    {
      value = null;
      return null != drawing && GetDrawingPropertyValue(drawing.Guid, category, propertyName, ref value);
    }

    /// <summary>Writes a property of the drawing with the guid (a column of its row in the drawings table).</summary>
    public bool SetDrawingPropertyValue(string drawingGuid, string category, string propertyName, string value)
    {
      DataLinks.DataLinksManager dlm = DataLinksManager;
      int drawingId = dlm == null ? -1 : dlm.GetDrawingId(drawingGuid);
      DataObjects.PnPRow row = drawingId < 0 ? null : dlm.GetPnPDatabase().GetRow(drawingId);
      if (null == row || !row.Table.AllColumns.Contains(propertyName))
      {
        return false;
      }
      row[propertyName] = value;
      return true;
    }
  }
}
