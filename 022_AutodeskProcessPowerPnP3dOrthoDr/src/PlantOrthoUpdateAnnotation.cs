/*
 * Refreshes ortho annotations in the active ortho drawing, either for one view or for the whole
 * drawing. The constructor checks the project, its parts and the drawing, and also requires the
 * ortho sheet definitions from UIUtils. If any check fails, both public methods return without
 * doing anything. When Commands.Invoker is the project manager, the drawing and view names come
 * from Commands.Settings instead of the active drawing and a picked viewport. The view is then
 * matched by name against the sheet definition, and its entity ids are passed to the refresh.
 */
using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPCommonMgd;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.Drawings2d;

using PnPIsoCore;
using PnPIsoFilters;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    public  class PlantOrthoUpdateAnnotation
    {
        Project pipingProjectPart;
        Project orthoProjectpart;
        PlantProject plantProject =
            PlantInstance.PlantApplication.CurrentProject;
        PnPDatabase projectDatabase;
        /// <summary>
        /// Searched in UpdateOrthoAnnotation for the sheet whose DwgPath matches the current
        /// drawing name.
        /// </summary>
        IDwgSheetDefs dwgSheetDefs;
        /// <summary>
        /// Set by IsValidOrthoDrawing, and overwritten from Commands.Settings when the project
        /// manager invokes the command.
        /// </summary>
        string strCurrentDwgName = string.Empty;
        bool m_bSuccess = true;
        Autodesk.AutoCAD.EditorInput.Editor m_orthoDocEditor;

        public PlantOrthoUpdateAnnotation()
        {
            InitializeProjectData();
        }

        void InitializeProjectData()
        {
            m_orthoDocEditor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            if (m_orthoDocEditor == null)
            {
                m_bSuccess = false;
                return;
            }

            if (plantProject == null)
            {
                DisplayAnnotateProjectWarningMsg();
                m_bSuccess = false;
                return;
            }

            //initialize the ortho part of the PIDRepository
            pipingProjectPart = this.plantProject.ProjectParts["Piping"];
            orthoProjectpart = this.plantProject.ProjectParts["Ortho"];
            if ((pipingProjectPart == null) || (orthoProjectpart == null))
            {
                DisplayAnnotateProjectWarningMsg();
                m_bSuccess = false;
                return;
            }

            //validate if it is a -Ortho (ORTHO) dwg
            Autodesk.AutoCAD.ApplicationServices.Document docMgr = acadApp.DocumentManager.MdiActiveDocument;
            if (docMgr == null)
            {
                DisplayAnnotateProjectWarningMsg();
                m_bSuccess = false;
                return;
            }

            if (!P3dProjectParts.OrthoDocUtils.IsValidOrthoDrawing(docMgr.Name, orthoProjectpart, ref strCurrentDwgName))
            {
                DisplayAnnotateProjectWarningMsg();
                m_bSuccess = false;
                return;
            }

            // This is the last check, so it clears the flag without a return; a null value means a
            // warning and no later work.
            dwgSheetDefs = UIUtils.OrthoDwgSheetDefs;

            if (dwgSheetDefs != null)
            {
                projectDatabase = dwgSheetDefs.ProjectDatabase;
            }
            else
            {
                DisplayAnnotateProjectWarningMsg();
                m_bSuccess = false;
            }
        }

        /// <summary>
        /// Warning message display..   
        /// </summary>
        void DisplayAnnotateProjectWarningMsg()
        {
            if (m_orthoDocEditor != null)
            {
                // Print the warning message
                m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_CmdNotAvailableMsg);
            }
        }

        /// <summary>
        /// Updates the view in the drawing
        /// </summary>
        public void UpdateOrthoAnnotation()
        {
            if (!m_bSuccess)
            {
                return;
            }

            IDwgSheetDef dwgSheetDef = null;

            // A project manager call replaces the drawing name found during construction.
            if (Commands.Invoker == Commands.InvokerSource.PM)
            {
                strCurrentDwgName = Commands.Settings.dwgSheetName;
            }

            // Paths are compared without regard to case, and the first matching sheet wins.
            foreach (IDwgSheetDef currDwgSheetDef in dwgSheetDefs)
            {
                if (String.Compare(currDwgSheetDef.DwgPath, strCurrentDwgName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    dwgSheetDef = currDwgSheetDef;
                    break;
                }
            }

            // Without a matching sheet the method returns silently, with no message.
            if (dwgSheetDef == null)
            {
                return;
            }

            double BoundaryAngle;
            Point3d BoundaryOrigin;
            double BoundaryScale;
            ObjectId existing_IsoView_ID = ObjectId.Null;
            string viewName = string.Empty;
            double parentVpScale = 1;

            Autodesk.AutoCAD.ApplicationServices.Document docMgr = acadApp.DocumentManager.MdiActiveDocument;
            if (docMgr == null)
            {
                return;
            }

            // From the project manager the view name is taken as given; otherwise
            // GetExistingViewport finds a viewport in update mode and only its id is used.
            if (Commands.Invoker == Commands.InvokerSource.PM)
            {
                viewName = Commands.Settings.dwgViewName;
            }
            else if (UIUtils.GetExistingViewport(out existing_IsoView_ID, out BoundaryAngle, out BoundaryScale, out parentVpScale, out BoundaryOrigin, UIUtils.EditType.Update))
            {
                if (existing_IsoView_ID != ObjectId.Null)
                {
                    // The view name is looked up on the drawing's sheet by viewport id; if no
                    // viewport is found, viewName stays empty.
                    viewName = Dwg2dDbx.GetSheet(docMgr.Database).GetViewName(existing_IsoView_ID);

                    if (!String.IsNullOrEmpty(viewName))
                    {
                        foreach (IDwgViewDef currDwgViewDef in dwgSheetDef.DwgViewDefs)
                        {
                            if ((currDwgViewDef != null) && (String.Compare(viewName, currDwgViewDef.ViewName, StringComparison.OrdinalIgnoreCase) == 0))
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // The refresh runs only when the sheet definition has a view with this name.
            if (UIUtils.DoesViewNameExistInDwgSheet(dwgSheetDef, viewName))
            {
                List<ObjectId> entityList;
                // The ids are copied into an ObjectIdCollection because RefreshAnnos is called
                // with that type.
                UIUtils.GetOrthoEntityListInView(strCurrentDwgName, viewName, out entityList);
                ObjectIdCollection entityCollection = new ObjectIdCollection();
                foreach (ObjectId id in entityList)
                {
                    entityCollection.Add(id);
                }

                // Refresh the view now.
                using (Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = docMgr.LockDocument())
                {

                    // The document lock is taken first and the cache view opened inside it, so
                    // they are released in reverse order after the refresh.
                    using (Dwg2dCacheView cacheView = new Dwg2dCacheView())
                    {
                        OrthoAnnotationUtils.RefreshAnnos(entityCollection);
                    }
                }  // END using
                m_orthoDocEditor.WriteMessage(LocalResources.IDS_PlantOrthoView_ProcessMsg_Update + "\n");
            }
            else
            {
                m_orthoDocEditor.WriteMessage("There is no such view in this drawing");
            }
        }

        /// <summary>
        /// Updates the Ortho Annotations In whole Dwg
        /// </summary>
        public void UpdateOrthoAnnotationsInDwg()
        {
            if (!m_bSuccess)
            {
                return;
            }

            if (Commands.Invoker == Commands.InvokerSource.PM)
            {
                strCurrentDwgName = Commands.Settings.dwgSheetName;
            }

            // An empty name can come from a failed lookup or from empty project manager settings;
            // in that case only the message is printed.
            if (!String.IsNullOrEmpty(strCurrentDwgName))
            {
                using (Dwg2dCacheView cacheView = new Dwg2dCacheView())
                {
                    // The whole drawing is refreshed by its name rather than by a list of entity
                    // ids.
                    UIUtils.RefreshAnnosIntheDwg(strCurrentDwgName);
                }

                m_orthoDocEditor.WriteMessage(LocalResources.IDS_PlantOrthoView_ProcessMsg_Update + "\n");
            }
            else
            {
                m_orthoDocEditor.WriteMessage("There is no such view in this drawing");
            }
        }
    }
}
