/*
 * Adds an insulation symbol to pipes picked in the active orthographic view. CreatePipeInsulation
 * first makes sure the PlantPipeInsulation symbol block exists in the drawing, copying it from the
 * project's PSS folder or the install folder when it is missing. It then switches to model space
 * and loops on a nested-entity prompt. Each pick is mapped through the sheet to a model object,
 * and the pipe is read from its source database. Insulation thickness and type come from the
 * pipe's linked properties, or from prompts when no positive thickness is found. These values go
 * to the view's AddPipeInsulation, and a successful add raises a view-validate notification. The
 * loop keeps prompting until the user cancels.
 */
using System;
using System.Collections.Specialized;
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
using Autodesk.ProcessPower.PlantProjectDataAccess;
using Autodesk.ProcessPower.PnP3dObjects;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    class PlantPipeInsulation
    {
        /// <summary>
        /// Holds the id returned by the latest AddPipeInsulation call; it is reset to null at the
        /// start of each call.
        /// </summary>
        private ObjectId insulationId;
        public PlantPipeInsulation()
        {
        }

        public void CreatePipeInsulation()
        {
            insulationId = ObjectId.Null;

            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                // With no active document the command ends; the finally block still switches to
                // paper space.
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

                // Find the insulation symbol block copied in the current drawing.
                // If not exists then try to copy from install (latest) or PSS (lagecy) folder.
                string instSymbolName = "PlantPipeInsulation";
                // The block is first looked up by name in the current drawing; the copies below
                // run only when it is absent.
                ObjectId insSymBlkId = OrthoProject.FindSymbolBlock(db, instSymbolName);

                // The fallback order is the Ortho project part's PSS folder, then the install
                // folder.
                if (insSymBlkId.IsNull)
                {
                    // Try to find from PSS folder
                    if (PlantApplication.CurrentProject != null)
                    {
                        // The Ortho part is read from the current project; with no project or no
                        // Ortho part, the PSS copy is skipped.
                        OrthoProject orthoPrj = PlantApplication.CurrentProject.ProjectParts["Ortho"] as OrthoProject;

                        if (orthoPrj != null)
                        {
                            // Try to copy from PSS folder including related text style
                            insSymBlkId = orthoPrj.CopySymbolBlockFromPss(db, instSymbolName);
                        }
                    }

                    if (insSymBlkId.IsNull)
                    {
                        // lastly try to copy from install folder including related text style
                        insSymBlkId = OrthoProject.CopySymbolBlockFromInstall(db, instSymbolName);
                        // Without the symbol block the command ends silently, before model space
                        // is entered.
                        if (insSymBlkId.IsNull)
                        {
                            return;
                        }
                    }
                }

                // Picking happens in model space; the finally block switches to paper space on
                // every exit, even if this switch was not made.
                if (!UIUtils.IsMSpaceActive())
                {
                    CommonUIUtils.acedMspace();
                }

                ObjectId containerId = ObjectId.Null;
                MdObjectId mdId;
                Point3d pt1 = Point3d.Origin;
                Point3d pt2 = Point3d.Origin;
                double pipeOuterDiameter = 0.0;
                Point3d bakPickedPoint = Point3d.Origin;

                PromptNestedEntityOptions options = new PromptNestedEntityOptions("\n" + LocalResources.IDS_PlantOrthoPipeInsulation_SelectPipePrompt);
                // An empty Enter response is refused by the prompt.
                options.AllowNone = false;

                // Only Cancel ends this loop. After each AddPipeInsulation attempt, successful or
                // not, there is no break, so the user is prompted for the next pipe. Other non-OK
                // statuses also prompt again.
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
                            // The first container and the pick point are both passed on to
                            // AddPipeInsulation.
                            containerId = containers[0];
                            bakPickedPoint = res.PickedPoint;

                            // now find the correlated pipe
                            mdId = topSheet.GetModelObjectId(containerId);
                            // A null id means the sheet has no model object for this container, so
                            // the pick is rejected.
                            if (mdId.IsNull)
                            {
                                // invalid
                                doc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_NotAnOrthoEntity);
                            }
                            else
                            {
                                Project project = mdId.GetProject();

                                // The project supplies the DataLinksManager needed to read the
                                // insulation properties, so a null project rejects the pick.
                                if (project == null)
                                {
                                    // invalid
                                    doc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_NotAnOrthoEntity);
                                }
                                else
                                {
                                    Autodesk.ProcessPower.DataLinks.DataLinksManager linkMgr = project.DataLinksManager;
                                    // GetDatabase sets dbClose, and the finally block uses it to
                                    // decide whether pipeDb is disposed here.
                                    bool dbClose = false;
                                    Database pipeDb = null;

                                    try
                                    {
                                        // When the id carries a drawing GUID, the project's
                                        // drawing record is looked up and its workspace file path
                                        // is resolved before the database is requested.
                                        if (!(String.IsNullOrEmpty(mdId.DwgGUID)))
                                        {
                                            PnPProjectDrawing pipeDwg = project.GetDwgFile(mdId.DwgGUID);
                                            if (pipeDwg != null)
                                            {
                                                project.GetResolvedWorkspaceFilePath(pipeDwg, true);
                                            }
                                        }

                                        // GetDatabase() method is smart enough to identify whether the database is from DWG side or Project side
                                        pipeDb = mdId.GetDatabase(true, ref dbClose);
                                        if (pipeDb == null)
                                        {
                                            doc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_NotAnOrthoEntity);
                                            continue;
                                        }

                                        // The pipe is found by the handle stored in the project
                                        // object id; passing false means no id is created when the
                                        // handle is missing.
                                        ObjectId pipeId = pipeDb.GetObjectId(false, new Handle(mdId.PrjObjectId.dbHandle), 0);
                                        using (OpenCloseTransaction oct = pipeDb.TransactionManager.StartOpenCloseTransaction())
                                        {
                                            Autodesk.ProcessPower.PnP3dObjects.Pipe pipe = oct.GetObject(pipeId, OpenMode.ForRead) as Autodesk.ProcessPower.PnP3dObjects.Pipe;

                                            if (pipe == null)
                                            {
                                                doc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_NotAPipe);
                                                // A continue inside the try still runs the finally
                                                // block, so pipeDb is handled before the next
                                                // prompt.
                                                continue;
                                            }

                                            double dInsulationTheeckness = 0.0;
                                            string sInsulationType = String.Empty;

                                            try
                                            {
                                                //get thickness/type info from the properties on the link
                                                StringCollection strColl = new StringCollection();
                                                strColl.Add("InsulationThickness");
                                                strColl.Add("InsulationType");
                                                // The code reads index 0 as the thickness and index
                                                // 1 as the type, matching the order the names were
                                                // added. A shorter result leaves the defaults of 0
                                                // and an empty string.
                                                StringCollection sColl = linkMgr.GetProperties(pipeId, strColl, true);
                                                if (sColl.Count > 1)
                                                {
                                                    sInsulationType = sColl[1];
                                                }

                                                if (sColl.Count > 0)
                                                {
                                                    // A failed parse, such as an empty or non-numeric
                                                    // value, leaves the thickness at 0, which triggers
                                                    // the prompts below.
                                                    double.TryParse(sColl[0], out dInsulationTheeckness);
                                                }
                                            }
                                            catch
                                            {
                                                //do nothing here
                                            }

                                            // A thickness of zero or less, whether from a missing,
                                            // unparsable or non-positive property or a failed
                                            // property read, makes the user enter it. For example,
                                            // a linked value of "2.5" skips both prompts and keeps
                                            // the linked type.
                                            if (dInsulationTheeckness <= 0.0)
                                            {
                                                PromptDoubleResult dRes = doc.Editor.GetDistance("\n" + LocalResources.IDS_PlantOrthoPipeInsulation_EnterInsulationPrompt);
                                                // Cancelling or failing the distance prompt abandons
                                                // this pipe and goes back to picking.
                                                if (dRes.Status != PromptStatus.OK)
                                                {
                                                    continue;
                                                }

                                                dInsulationTheeckness = dRes.Value;

                                                // The type prompt is optional; any non-OK result
                                                // keeps the type read from the link, or an empty
                                                // string.
                                                PromptResult strRes = doc.Editor.GetString("\n" + LocalResources.IDS_PlantOrthoPipeInsulation_EnterInsulationTypePrompt);
                                                if (strRes.Status == PromptStatus.OK)
                                                {
                                                    sInsulationType = strRes.StringResult;
                                                }
                                            }

                                            pt1 = pipe.StartPoint;
                                            pt2 = pipe.EndPoint;
                                            pipeOuterDiameter = pipe.OuterDiameter;

                                            // insulation is created on current active viewport
                                            ObjectId vpId = doc.Editor.ActiveViewportId;
                                            // The insulation goes into the view tied to the active
                                            // viewport; a viewport the sheet does not know yields
                                            // null.
                                            Autodesk.ProcessPower.Drawings2d.IDwgView view = topSheet.GetView(vpId);
                                            if (view == null)
                                            {
                                                doc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_NotAnOrthoEntity);
                                                continue;
                                            }

                                            // The pipe geometry, the pick point, the linked or
                                            // entered thickness and the type string all go to the
                                            // view in one call.
                                            insulationId = view.AddPipeInsulation(containerId, mdId, pt1, pt2, pipeOuterDiameter, bakPickedPoint, dInsulationTheeckness, sInsulationType);

                                            //success
                                            if (!insulationId.IsNull)
                                            {
                                                doc.Editor.WriteMessage("\n" + LocalResources.IDS_PlantOrthoPipeInsulation_Success_Msg);

                                                // send notification
                                                IDwgSheetDef sheetDef = null;

                                                //get the corresponding sheetdef
                                                UIUtils.GetDwgSheetFromOrthoDwg(db, out sheetDef);

                                                // Tells listeners that the view changed but the
                                                // model did not. It is raised only when the sheet
                                                // definition, the view definition found by this
                                                // view's name and the static handler all exist.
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
                                        }
                                    }
                                    catch
                                    {
                                        //do nothing...
                                    }
                                    finally
                                    {
                                        // The database is disposed only when GetDatabase left
                                        // dbClose false.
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
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // Runs on every exit, including the symbol-block return and cancel, and restores
                // paper space. Unlike CreatePipeGap, no Idle selection is queued.
                CommonUIUtils.acedPspace();
            }
        }
    }
}
