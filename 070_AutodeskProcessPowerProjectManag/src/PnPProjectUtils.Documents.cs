using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.ProcessPower.ProjectManager
{
  public static partial class PnPProjectUtils
  {
    /// <summary>The name of the part ("PnId", "Piping", ...) that holds the active drawing, or null.</summary>
    public static string GetActiveDocumentType()
    {
      Document doc = Application.DocumentManager.MdiActiveDocument;
      return null == doc ? null : GetDocumentProjectPartType(doc);
    }

    /// <summary>The part of an open plant project that holds the active drawing, or null.</summary>
    public static Project GetProjectPartForCurrentDocument()
    {
      Document doc = Application.DocumentManager.MdiActiveDocument;
      if (null == doc)
      {
        return null;
      }
      foreach (PlantProject plant in PlantProject.OpenProjects)
      {
        foreach (Project part in plant.ProjectParts)
        {
          if (null != part.DataLinksManager && part.DataLinksManager.GetDrawingId(doc.Database) > 0)
          {
            return part;
          }
        }
      }
      return null;
    }
  }

  public partial class PlantProject
  {
    /// <summary>The name the project lists the part under.</summary>
    public string ProjectPartName(Project part)
    {
      return ProjectParts.ProjectPartName(part);
    }
  }
}

namespace Autodesk.ProcessPower.ProjectManager
{
  public partial class Project
  {
    /// <summary>The part's application id: the name its plant project lists it under ("PnId", "Piping", ...); null outside a plant project.</summary>
    public string AppID
    {
      get { return null == OwnerPlantProject ? null : OwnerPlantProject.ProjectPartName(this); }
    }
  }
}
