/*
 * Takes an entity picked in an ortho drawing and finds the 3D model component it came from, then
 * zooms to it or highlights it. The constructor collects the editor, the project parts and the
 * sheet definitions. If any of them is missing, it prints a warning and clears m_bSuccess, which
 * turns LocateCorrsponding3DEntity into a no-op. The locate method uses a single preselected
 * entity or keeps prompting until one is picked, then maps that entity to a model object id.
 * DoesComponentExist opens or activates the owning drawing and confirms the component is still
 * there before zooming.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.P3dOrthoUtil;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dProjectParts;



namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
  public class PlantLocatein3DModel
  {
    //-------------------------------------------------------------------------
    #region Public methods

    ProjectManager.Project pipingProjectPart;
    ProjectManager.Project orthoProjectpart;
    PnPDatabase projectDatabase;
    IDwgSheetDefs dwgSheetDefs;
    /// <summary>
    /// The field initializer reads the current project before InitializeProjectData runs.
    /// </summary>
    PlantProject plantProject = PlantApplication.CurrentProject;
    Editor m_orthoDocEditor;
    string strCurrentDwgName = string.Empty;
    /// <summary>
    /// When false, LocateCorrsponding3DEntity returns immediately.
    /// </summary>
    bool m_bSuccess = true;

    public PlantLocatein3DModel()
    {
      this.InitializeProjectData();
    }

    private void InitializeProjectData()
    {

      // The editor is fetched first so that later failures have somewhere to write their warning.
      // If it is null, the failure is silent.
      this.m_orthoDocEditor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
      if (this.m_orthoDocEditor == null)
      {
        m_bSuccess = false;
        return;
      }

      if (this.plantProject == null)
      {
        this.DisplayLocated3DModelWarningMsg();
        m_bSuccess = false;
        return;
      }
      this.pipingProjectPart = this.plantProject.ProjectParts["Piping"];
      this.orthoProjectpart = this.plantProject.ProjectParts["Ortho"];
      if (this.pipingProjectPart == null || this.orthoProjectpart == null)
      {
        this.DisplayLocated3DModelWarningMsg();
        m_bSuccess = false;
        return;
      }
      Autodesk.AutoCAD.ApplicationServices.Document activeAcDbDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

      if (activeAcDbDocument == null)
      {
        this.DisplayLocated3DModelWarningMsg();
        m_bSuccess = false;
        return;
      }
      // As well as validating the drawing, this fills strCurrentDwgName through the ref argument.
      if (!OrthoDocUtils.IsValidOrthoDrawing(activeAcDbDocument.Name, this.orthoProjectpart, ref this.strCurrentDwgName))
      {
        this.DisplayLocated3DModelWarningMsg();
        m_bSuccess = false;
        return;
      }

      // This switches to model space if it is not active, before the sheet definitions are read
      // and anything is selected.
      if (!UIUtils.IsMSpaceActive()) CommonUIUtils.acedMspace();
      this.dwgSheetDefs = UIUtils.OrthoDwgSheetDefs;
      if (this.dwgSheetDefs == null)
      {
        this.DisplayLocated3DModelWarningMsg();
        m_bSuccess = false;
        return;

      }

      this.projectDatabase = this.dwgSheetDefs.ProjectDatabase;
    }

    private void DisplayLocated3DModelWarningMsg()
    {
      if (this.m_orthoDocEditor == null)
        return;
      // The leading newline starts the warning on a fresh command line.
      this.m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_CmdNotAvailableMsg);
    }

    /// <summary>
    /// This function is used to Locate the corresponding 3D model entity 
    /// </summary>
    public void LocateCorrsponding3DEntity()
    {
      if (this.m_bSuccess == false)
        return;

      PipingProject pp = (PipingProject)this.plantProject.ProjectParts["Piping"];
      DataLinksManager dm = null;
      if (pp != null)
      {
        dm = pp.DataLinksManager;
        // Without a data links manager the method returns silently.
        if (dm == null)
          return;
      }

      ObjectId objectId = ObjectId.Null;

      PromptSelectionOptions prso = new PromptSelectionOptions();
      // SingleOnly ends the prompt after a single pick.
      prso.SingleOnly = true;
      prso.MessageForAdding = "\n" + LocalResources.IDS_PlantLocateIn3dModel_EntitySelection + ":";

      // SelectImplied returns the entities that were selected before the command started.
      PromptSelectionResult entResult = this.m_orthoDocEditor.SelectImplied();
      SelectionSet? ss = entResult.Value;

      bool bValid = false;
      if (ss != null && ss.Count == 1)
      {
        objectId = entResult.Value.GetObjectIds()[0];

        if (objectId != ObjectId.Null)
        {
          bValid = true;
        }
      }

      // When more than one entity is preselected, the user is warned and the loop below prompts
      // again.
      if ((ss != null) && (ss.Count > 1))
      {
        this.m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_MoreComponents_Selected);
      }

      // This repeats until exactly one non-null entity is picked. Only Cancel leaves early; any
      // other status prompts again.
      while (!bValid)
      {
        entResult = this.m_orthoDocEditor.GetSelection(prso);

        if (entResult.Status == PromptStatus.OK)
        {
          if (entResult.Value.Count == 1)
          {
            objectId = entResult.Value.GetObjectIds()[0];

            if (objectId != ObjectId.Null)
              bValid = true;
          }
          else
          {
            this.m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_MoreComponents_Selected);
          }
        }
        else if (entResult.Status == PromptStatus.Cancel)
        {
          return;
        }
      }

      try
      {
        // The sheet comes from the entity's own database, and GetModelObjectId links the ortho
        // entity back to its model object.
        IDwgSheet sheet = Dwg2dDbx.GetSheet(objectId.Database);
        if (sheet == null) return;
        MdObjectId mdid = sheet.GetModelObjectId(objectId);
        // A null id means the entity has no linked model object, so it is reported as an invalid
        // ortho entity.
        if (mdid.IsNull)
        {
          this.m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_InvalidOrthoEntity);
          return;
        }

        PpObjectIdArray objids = new PpObjectIdArray();
        objids.AddLast(mdid.PrjObjectId);

        bool docExists = true;

        // A missing component is checked first. When DoesComponentExist returns false, docExists
        // is still true.
        if (!DoesComponentExist(objids, pp, dm, out docExists))
        {
          TaskDialogs.ShowMissing3DComponentDialog(null);
          return;
        }

        if (!docExists)
        {
          TaskDialogs.ShowLocate3dModelWarningDialog(null);
          return;
        }

        // The highlight runs only when the zoom call returns 0.
        if (CommonUIUtils.acppZoomToEntities(objids, pp) == 0)
        {
          CommonUIUtils.acppHighlightEntities(objids, pp);
        }
      }
      catch (Exception) { }
    }

    private bool DoesComponentExist(PpObjectIdArray objIds, ProjectManager.Project oProject, DataLinksManager dm, out bool IsDocExist)
    {
      // The default stays true unless the drawing guid lookup fails or the drawing cannot be
      // opened.
      IsDocExist = true;

      if (objIds.Count == 0)
        return true;

      // Only the first id's drawing is looked up, so every id is treated as belonging to that
      // drawing.
      int drawingIndex = objIds.First.Value.DwgId;
      String drawingFguid = string.Empty;

      try
      {
        drawingFguid = dm.GetDrawingGuid(drawingIndex);
      }
      catch (Exception)
      {
        // When the guid lookup fails, drawingFguid stays empty and the next check returns true.
        // The caller then sees docExists false and shows the locate warning.
        IsDocExist = false;
      }

      if (string.IsNullOrEmpty(drawingFguid))
        return true;

      Autodesk.AutoCAD.ApplicationServices.Document? doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

      bool needToOpen = false;

      if (doc != null)
      {
        // The drawing needs to be opened when the active document's fingerprint differs, compared
        // without case, or when the data links manager does not know the active database (an id of
        // 0 or less).
        if (string.Compare(doc.Database.FingerprintGuid, drawingFguid, StringComparison.OrdinalIgnoreCase) != 0
            || dm.GetDrawingId(doc.Database) <= 0)
        {
          needToOpen = true;
        }

        // Document activation is turned back on so that another drawing can be brought forward.
        if (!Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivationEnabled)
        {
          Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivationEnabled = true;
        }
      }
      else
      {
        needToOpen = true;
      }

      if (needToOpen)
      {
        // Outside application context nothing is opened. The method returns true with IsDocExist
        // still true, so the caller goes on to zoom.
        if (!Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.IsApplicationContext)
        {
          return true;
        }

        doc = CommonUIUtils.acppOpenOrActivateDrawing(drawingFguid, oProject);
      }

      // When no drawing could be opened, the caller shows the locate warning rather than the
      // missing-component dialog.
      if (doc == null)
      {
        IsDocExist = false;
        return true;
      }

      foreach (PpObjectId pproj in objIds)
      {
        ObjectId acdbObjectId = dm.MakeAcDbObjectId(pproj);
        // A null or erased database id means the component no longer exists in the model.
        if (acdbObjectId.IsNull || acdbObjectId.IsErased)
        {
          // The corresponding 3d components doesn't exist in the project.
          return false;
        }
      }

      return true;
    }

    #endregion

  }
}
