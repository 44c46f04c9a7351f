/*
 * Lets the user pick a pipe shown in the active orthographic view and adds a pipe gap for it in
 * that view. CreatePipeGap checks that the active drawing has an ortho sheet and switches to model
 * space. It then loops on a nested-entity prompt: the first container of the pick is mapped
 * through the sheet to a model object id, and the pipe is read from its source database. The
 * pipe's start point, end point and outer diameter go to the view's AddPipeGap. A created gap
 * raises a view-validate notification, and its id, kept in gapId, is pre-selected by a one-shot
 * Idle handler after paper space is restored.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dObjects;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    public class PlantPipeGap
    {
        /// <summary>
        /// Id returned by the latest AddPipeGap call, read by the finally block and by
        /// AcadApp_Idle; it stays ObjectId.Null unless a gap was created.
        /// </summary>
        private ObjectId gapId;

        public PlantPipeGap()
        {
        }

        public void CreatePipeGap()
        {
            // Reset first so that neither the finally block nor the Idle handler acts on a gap
            // from an earlier call.
            gapId = ObjectId.Null;

            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                // With no active document nothing is done, though the finally block still switches
                // to paper space.
                if (doc == null)
                {
                    return;
                }

                Database db = doc.Database;

                Autodesk.ProcessPower.Drawings2d.IDwgSheet topSheet = Autodesk.ProcessPower.Drawings2d.Dwg2dDbx.GetSheet(db);

                // A drawing without an ortho sheet gets a warning and the command ends.
                if (topSheet == null)
                {
                    doc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_CmdNotAvailableMsg);
                    return;
                }

                // Picking happens in model space; the finally block switches to paper space on
                // every exit, whether or not this switch was made.
                if (!UIUtils.IsMSpaceActive())
                {
                    CommonUIUtils.acedMspace();
                }

                ObjectId containerId = ObjectId.Null;
                MdObjectId mdId;
                Point3d pt1 = Point3d.Origin;
                Point3d pt2 = Point3d.Origin;
                double pipeOuterDiameter = 0.0;
                // Keeps the pick location so AddPipeGap receives where the user clicked, not just
                // the pipe's end points.
                Point3d bakPickedPoint = Point3d.Origin;

                PromptNestedEntityOptions options = new PromptNestedEntityOptions("\n" + LocalResources.IDS_PlantOrthoPipeGap_SelectPipePrompt);
                // An empty Enter response is refused by the prompt.
                options.AllowNone = false;

                // Repeats until one pipe has been processed or the user cancels; statuses other
                // than OK and Cancel fall through and prompt again.
                while (true)
                {
                    PromptNestedEntityResult res = doc.Editor.GetNestedEntity(options);
                    if (res.Status == PromptStatus.Cancel)
                    {
                        return;
                    }

                    if (res.Status == PromptStatus.OK)
                    {
                        // get the outter most container which contains the picked entity
                        ObjectId[] containers = res.GetContainers();
                        // A pick with no containing block cannot be mapped to a model object, so a
                        // warning is shown and the prompt repeats.
                        if (containers.Length == 0)
                        {
                            // invalid
                            doc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_NotAnOrthoEntity);
                        }
                        else
                        {
                            containerId = containers[0];
                            bakPickedPoint = res.PickedPoint;

                            // now find the correlated pipe
                            mdId = topSheet.GetModelObjectId(containerId);
                            // A null id means the sheet has no model object for this container, so
                            // the pick is rejected and the prompt repeats.
                            if (mdId.IsNull)
                            {
                                // invalid
                                doc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_NotAnOrthoEntity);
                            }
                            else
                            {
                                // GetDatabase sets dbClose, and the finally block uses it to
                                // decide whether pipeDb is disposed here.
                                bool dbClose = false;
                                Database pipeDb = null;

                                try
                                {
                                    // When the id carries a drawing GUID, the project's drawing
                                    // record is looked up and its workspace file path is resolved
                                    // before the database is requested.
                                    if (!(String.IsNullOrEmpty(mdId.DwgGUID)))
                                    {
                                        Project project = mdId.GetProject();
                                        if (project != null)
                                        {
                                            PnPProjectDrawing pipeDwg = project.GetDwgFile(mdId.DwgGUID);
                                            if (pipeDwg != null)
                                            {
                                                project.GetResolvedWorkspaceFilePath(pipeDwg, true);
                                            }
                                        }
                                    }

                                    // GetDatabase() method is smart enough to identify whether the database is from DWG side or Project side
                                    pipeDb = mdId.GetDatabase(true, ref dbClose);
                                    if (pipeDb == null)
                                    {
                                        doc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_NotAnOrthoEntity);
                                        continue;
                                    }

                                    // The pipe is found by the handle stored in the project object
                                    // id; passing false means no id is created when the handle is
                                    // missing.
                                    ObjectId pipeId = pipeDb.GetObjectId(false, new Handle(mdId.PrjObjectId.dbHandle), 0);
                                    // An open-close transaction reads the pipe, and the object is
                                    // closed when the using block ends.
                                    using (OpenCloseTransaction oct = pipeDb.TransactionManager.StartOpenCloseTransaction())
                                    {
                                        // The as cast yields null for any object that is not a
                                        // Pipe.
                                        Autodesk.ProcessPower.PnP3dObjects.Pipe pipe = oct.GetObject(pipeId, OpenMode.ForRead) as Autodesk.ProcessPower.PnP3dObjects.Pipe;

                                        if (pipe == null)
                                        {
                                            doc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_NotAPipe);
                                            // A continue inside the try still runs the finally
                                            // block, so pipeDb is handled before the next prompt.
                                            continue;
                                        }

                                        pt1 = pipe.StartPoint;
                                        pt2 = pipe.EndPoint;
                                        pipeOuterDiameter = pipe.OuterDiameter;

                                        // gap is created on current active viewport
                                        ObjectId vpId = doc.Editor.ActiveViewportId;
                                        // The gap goes into the view tied to the active viewport;
                                        // a viewport the sheet does not know yields null.
                                        Autodesk.ProcessPower.Drawings2d.IDwgView view = topSheet.GetView(vpId);
                                        if (view == null)
                                        {
                                            doc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_NotAnOrthoEntity);
                                            continue;
                                        }

                                        // The last argument is 1.5 times the outer diameter; for
                                        // example, an outer diameter of 0.2 passes 0.3.
                                        gapId = view.AddPipeGap(containerId, mdId, pt1, pt2, pipeOuterDiameter, bakPickedPoint, 1.5 * pipeOuterDiameter);

                                        //success
                                        if (!gapId.IsNull)
                                        {
                                            doc.Editor.WriteMessage("\n" + LocalResources.IDS_PlantOrthoPipeGap_Success_Msg);

                                            // send notification
                                            IDwgSheetDef sheetDef = null;

                                            //get the corresponding sheetdef
                                            UIUtils.GetDwgSheetFromOrthoDwg(db, out sheetDef);

                                            // Tells listeners that the view changed but the model
                                            // did not. It is raised only when the sheet
                                            // definition, the view definition found by this view's
                                            // name and the static handler all exist.
                                            if (sheetDef != null)
                                            {
                                                //get the related viewdef
                                                IDwgViewDef viewDef = null;
                                                UIUtils.GetViewDefByViewName(view.Name, sheetDef, out viewDef);
                                                if (viewDef != null)
                                                {
                                                    //invoke notification process
                                                    NotifyPMEventArgs NotifyPMArgObj = new NotifyPMEventArgs(viewDef, NotifyReason.ViewValidate);
                                                    NotifyPMArgObj.NeedUpdate = true;
                                                    NotifyPMArgObj.ModelExist = true;
                                                    NotifyPMArgObj.ModelChanged = false;
                                                    NotifyPMArgObj.ViewChanged = true;
                                                    if (UIUtils.s_NotifyPMHandler != null)
                                                    {
                                                        UIUtils.s_NotifyPMHandler(this, NotifyPMArgObj);
                                                    }
                                                }
                                            }
                                        }

                                        // Leaves the loop after one AddPipeGap attempt, whether or
                                        // not a gap was created.
                                        break;
                                    }
                                }
                                catch
                                {
                                    //do nothing...
                                }
                                finally
                                {
                                    // The database is disposed only when GetDatabase left dbClose
                                    // false.
                                    if (pipeDb != null && !dbClose)
                                    {
                                        pipeDb.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // Runs on every exit path, including the early returns and cancel, and returns the
                // editor to paper space.
                CommonUIUtils.acedPspace();

                if (!gapId.IsNull)
                {
                    // Selecting the gap is deferred to the next Idle event, after this method has
                    // returned.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += new EventHandler(AcadApp_Idle);
                }
            }
        }

        private void AcadApp_Idle(object sender, EventArgs e)
        {
            // Unsubscribing first makes the handler run once per subscription.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= AcadApp_Idle;
            if (!gapId.IsNull)
            {
                // Makes the new gap the implied selection of the active document, so it is
                // pre-selected for the next command.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.SetImpliedSelection(new ObjectId[] { gapId });
            }
        }
    }
}
