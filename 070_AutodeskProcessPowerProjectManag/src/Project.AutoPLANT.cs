using System;
using System.Collections.Generic;
using System.Xml;
using Autodesk.ProcessPower.ProjectManager.Acquisition;

namespace Autodesk.ProcessPower.ProjectManager
{
  // Members 047 (AutoPLANT import) calls: all the part's acquisition definitions (an entry's InitializeOnly="true" makes
  // it one that only initializes), a drawing's property values read by drawing and written by drawing guid, and adding a
  // drawing file to the part.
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

    /// <summary>
    /// Adds the drawing file to the part under the title (its row in the drawings table; folder, a sub-folder of the
    /// part's drawings, is not kept by a local part). bIsExisting: the part held the drawing already; bIsPIDDrawing:
    /// the drawing is now one of the part's drawings.
    /// </summary>
    public void AddPnPDrawingFile(string dwgPath, string folder, string title, out bool bIsExisting, out bool bIsPIDDrawing)
    {
      DataLinks.DataLinksManager dlm = DataLinksManager;
      var db = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
      db.ReadDwgFile(dwgPath, System.IO.FileShare.Read, true, null);
      db.CloseInput(true);
      bIsExisting = dlm.GetDrawingId(db) > 0;
      if (!bIsExisting)
      {
        dlm.EnlistDrawing(db);
      }
      int drawingId = dlm.GetDrawingId(db);
      bIsPIDDrawing = drawingId > 0;
      DataObjects.PnPRow row = bIsPIDDrawing ? dlm.GetPnPDatabase().GetRow(drawingId) : null;
      if (null != row && !string.IsNullOrEmpty(title) && row.Table.AllColumns.Contains(DWGTITLECOLUMN))
      {
        row[DWGTITLECOLUMN] = title;
        dlm.GetPnPDatabase().AcceptChanges();
      }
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
