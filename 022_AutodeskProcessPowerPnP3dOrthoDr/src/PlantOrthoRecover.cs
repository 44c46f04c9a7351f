/*
 * Rebuilds the ortho view definitions that are missing for views still present on the active
 * drawing's sheet. Each sheet view with no definition of the same name is recovered. Its viewport
 * supplies the camera parameters, and its direction sets the view type and up vector. The view's
 * drawing representations give the box extents and the model files they came from. Those files are
 * resolved through the "Piping" project part by GUID, or used as standalone paths, and their
 * drawing extents are read from side databases to fill in thin or depth axes. A new view
 * definition and a box query are then added to the sheet definition, and any registered project
 * manager handler is notified.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Commands = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.Commands;
using System.Windows;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.AutoCAD.EditorInput;
using System.IO;
using System.Collections;
using System.Linq;
using Autodesk.ProcessPower.Drawings2d;
using IDwgView = Autodesk.ProcessPower.Drawings2d.IDwgView;
using IDwgViewDef = Autodesk.ProcessPower.Drawings2d.IDwgViewDef;
using Dwg2dDef = Autodesk.ProcessPower.Drawings2d.Dwg2dDef;
using Dwg2dDbx = Autodesk.ProcessPower.Drawings2d.Dwg2dDbx;
using MdObjectId = Autodesk.ProcessPower.Drawings2d.MdObjectId;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    public class PlantOrthoRecover
    {
        /// <summary>
        /// Lets the HashSet of collected model files drop duplicates, so each source drawing is
        /// queried and read only once per view.
        /// </summary>
        class ModelFileComparer : IEqualityComparer<ModelFile>
        {
            #region IEqualityComparer<ModelFile> Members

            /// <summary>
            /// Equality is whatever ModelFile.CompareTo reports; both arguments are assumed
            /// non-null.
            /// </summary>
            public bool Equals(ModelFile x, ModelFile y)
            {
                return (x.CompareTo(y) == 0);
            }

            /// <summary>
            /// Hashes on the GUID when one is set and on the file name otherwise, matching the two
            /// ways model files are built while collecting them below.
            /// </summary>
            public int GetHashCode(ModelFile f)
            {
                if (!string.IsNullOrEmpty(f.ModelFileGuid))
                {
                    return f.ModelFileGuid.GetHashCode();
                }

                return f.ModelFileName.GetHashCode();
            }

            #endregion
        }

        /// <summary>
        /// recover the deleted ortho view and ortho drawing
        /// </summary>
        public void RecoverDrawing()
        {
            // With no active document the command does nothing and prints nothing.
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }

            Editor ed = doc.Editor;
            Database db = doc.Database;

            // A null sheet means the current database has no drawing sheet to recover from, so the
            // user is warned and nothing changes.
            Drawings2d.IDwgSheet sheet = Dwg2dDbx.GetSheet(db);
            if (sheet == null)
            {
                doc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_CmdNotAvailableMsg);
                return;
            }

            IDwgSheetDefs sheetDefs = UIUtils.OrthoDwgSheetDefs;

            // get corresponding UI dwg definitions
            IDwgSheetDef sheetDef;
            // Recovered definitions are added to this sheet definition; without it there is
            // nowhere to put them, so the command returns silently.
            UIUtils.GetDwgSheetFromOrthoDwg(db, out sheetDef);

            if (sheetDef == null)
            {
                return;
            }

            foreach (IDwgView view in sheet)
            {
                // get the dwg view name
                string viewName = view.Name;

                // Each view is recovered inside its own try, so an exception is reported for that
                // view only and the loop goes on with the next.
                try
                {
                    // retrieve the ortho view from UI dwg view definition
                    IDwgViewDef dwgViewDef = null;
                    // Names are matched ordinally and case-sensitively, so "Front" and "front" are
                    // different views.
                    foreach (IDwgViewDef def in sheetDef.DwgViewDefs)
                    {
                        if (String.Compare(def.ViewName, viewName, StringComparison.Ordinal) == 0)
                        {
                            dwgViewDef = def;
                            break;
                        }
                    }

                    // A view that already has a definition is left alone; only views whose
                    // definitions were lost are rebuilt.
                    if (dwgViewDef != null)
                    {
                        continue;
                    }

                    ed.WriteMessage("\n" + string.Format (LocalResources.IDS_RECOVER_VIEW_START, viewName));

                    // get the view offset distance and matrix
                    Vector3d viewOffset = view.Offset;
                    // The negated offset moves representations from their shifted sheet position
                    // back to model coordinates before their extents are measured.
                    Matrix3d viewOffsetMatrix = Matrix3d.Displacement(-viewOffset);

                    // compute the extent of entities in the view
                    Extents3d viewExtent = new Extents3d();
                    // The custom comparer makes duplicate model references collapse to one entry.
                    HashSet<ModelFile> files = new HashSet<ModelFile>(new ModelFileComparer());

                    double viewScale = 1.0;

                    // get view parameters of the view
                    IDwgViewDef.ViewParams viewParams = new IDwgViewDef.ViewParams();
                    Commands.ViewType viewType;
                    using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
                    {
                        #region get view properties and extent of entities in view
                        // get the viewport associated with the view
                        Viewport viewPort = tr.GetObject(view.ViewportId, OpenMode.ForRead, false)
                            as Viewport;

                        // This scale is later copied to the definition, falling back to 1.0 when
                        // it is not positive.
                        viewScale = viewPort.CustomScale;

                        // The eye point is the target minus the direction vector, so its distance
                        // from the target equals that vector's length.
                        viewParams.m_eyePoint = viewPort.ViewTarget - viewPort.ViewDirection;
                        viewParams.m_viewDirection = viewPort.ViewDirection;
                        // Front and back clip distances are fixed at 1 and -1 rather than read
                        // from the viewport.
                        viewParams.m_frontClip = 1.0;
                        viewParams.m_backClip = -1.0;
                        viewParams.m_width = viewPort.Width;
                        viewParams.m_height = viewPort.Height;
                        viewParams.m_centerPoint = viewPort.CenterPoint;

                        // need to determine orthoview type and upvector
                        // att: this could fail as this is generally used for orthoviews
                        // It can't recognize nonorthoview & detailview.
                        if (viewParams.m_viewDirection.IsCodirectionalTo(Vector3d.ZAxis))
                        {
                            // IsCodirectionalTo ignores length, so any positive multiple of +Z
                            // counts as Top. Each axis direction gets a fixed up vector.
                            viewType = Commands.ViewType.Top;
                            viewParams.m_upVector = -Vector3d.YAxis;
                        }
                        else if (viewParams.m_viewDirection.IsCodirectionalTo(-Vector3d.ZAxis))
                        {
                            viewType = Commands.ViewType.Bottom;
                            viewParams.m_upVector = Vector3d.YAxis;
                        }
                        else if (viewParams.m_viewDirection.IsCodirectionalTo(-Vector3d.YAxis))
                        {
                            viewType = Commands.ViewType.Front;
                            viewParams.m_upVector = -Vector3d.ZAxis;
                        }
                        else if (viewParams.m_viewDirection.IsCodirectionalTo(Vector3d.YAxis))
                        {
                            viewType = Commands.ViewType.Back;
                            viewParams.m_upVector = -Vector3d.ZAxis;
                        }
                        else if (viewParams.m_viewDirection.IsCodirectionalTo(-Vector3d.XAxis))
                        {
                            viewType = Commands.ViewType.Left;
                            viewParams.m_upVector = -Vector3d.ZAxis;
                        }
                        else if (viewParams.m_viewDirection.IsCodirectionalTo(Vector3d.XAxis))
                        {
                            viewType = Commands.ViewType.Right;
                            viewParams.m_upVector = -Vector3d.ZAxis;
                        }
                        else if (viewParams.m_viewDirection.IsCodirectionalTo(
                            new Vector3d(-1.0, 1.0, 1.0)))
                        {
                            // The four diagonal directions count as isometric views; like any
                            // positive multiple, (-2,2,2) also matches NW.
                            viewType = Commands.ViewType.NW;
                            viewParams.m_upVector = -Vector3d.ZAxis;
                        }
                        else if (viewParams.m_viewDirection.IsCodirectionalTo(
                            new Vector3d(1.0, 1.0, 1.0)))
                        {
                            viewType = Commands.ViewType.NE;
                            viewParams.m_upVector = -Vector3d.ZAxis;
                        }
                        else if (viewParams.m_viewDirection.IsCodirectionalTo(
                            new Vector3d(1.0, -1.0, 1.0)))
                        {
                            viewType = Commands.ViewType.SE;
                            viewParams.m_upVector = -Vector3d.ZAxis;
                        }
                        else if (viewParams.m_viewDirection.IsCodirectionalTo(
                            new Vector3d(-1.0, -1.0, 1.0)))
                        {
                            viewType = Commands.ViewType.SW;
                            viewParams.m_upVector = -Vector3d.ZAxis;
                        }
                        else
                        {
                            viewType = Commands.ViewType.Unknown;
                            // A direction that matches none of the known ones gets an arbitrary
                            // perpendicular up vector.
                            viewParams.m_upVector = viewParams.m_viewDirection.GetPerpendicularVector();
                        }

                        // adjust upvector so that it is perpendicular to view direction
                        viewParams.m_upVector = viewParams.m_viewDirection.CrossProduct(
                            viewParams.m_upVector.CrossProduct(viewParams.m_viewDirection));
                        // The double cross product d × (u × d) equals u|d|² − d(u·d), which
                        // removes the part of u along d. For NE, d=(1,1,1) and u=(0,0,-1) give
                        // (1,1,-2), normalized to (1,1,-2)/√6.
                        viewParams.m_upVector = viewParams.m_upVector.GetNormal();

                        // compute the view extent
                        foreach (ObjectId id in view.DwgRepresentations)
                        {
                            // only consider ortho views
                            if (viewType == Commands.ViewType.Top ||
                                viewType == Commands.ViewType.Bottom ||
                                viewType == Commands.ViewType.Left ||
                                viewType == Commands.ViewType.Right ||
                                viewType == Commands.ViewType.Front ||
                                viewType == Commands.ViewType.Back)
                            {
                                // Only the six axis-aligned types add to the view extent;
                                // isometric and unknown views rely on the model file extents and
                                // fallbacks below. Representations that cannot be opened or have
                                // no extents are skipped by the empty catch.
                                try
                                {
                                    Entity dbView
                                        = tr.GetObject(id, OpenMode.ForRead, false) as Entity;
                                    // transform the viewrepresentation back
                                    if ((viewOffset.X != 0.0) ||
                                        (viewOffset.Y != 0.0) ||
                                        (viewOffset.Z != 0.0))
                                    {
                                        // The entity is opened for write and moved in place, but
                                        // only when the view has a nonzero offset.
                                        dbView.UpgradeOpen();
                                        dbView.TransformBy(viewOffsetMatrix);
                                    }
                                    Extents3d entExtent = dbView.GeometricExtents;
                                    viewExtent.AddExtents(entExtent);
                                }
                                catch { }
                            }

                            // collect target models
                            MdObjectId modelObjectId = view.GetModelEntity(id);
                            ModelFile modelFile = null;
                            // A project GUID takes priority, with the placeholder name "unknown"
                            // resolved later from the project. Otherwise a non-project drawing
                            // path is used; a representation with neither adds no model file.
                            if (!string.IsNullOrEmpty(modelObjectId.DwgGUID))
                            {
                                modelFile = new ModelFile("unknown", modelObjectId.Xform,
                                    false, modelObjectId.DwgGUID);
                            }
                            else if (!string.IsNullOrEmpty(modelObjectId.NonPrjDrawing))
                            {
                                modelFile = new ModelFile(modelObjectId.NonPrjDrawing, modelObjectId.Xform);
                            }

                            if (modelFile != null && !files.Contains(modelFile))
                            {
                                files.Add(modelFile);
                            }
                        }
                        #endregion
                    };

                    // This list holds the model files given to the recovered query; entries with a
                    // GUID get their resolved local path.
                    List<ModelFile> modelFiles = new List<ModelFile>();
                    Extents3d modelFileExtent = new Extents3d();
                    // Set only when at least one model drawing was read, so that its extents can
                    // replace thin or depth axes below.
                    bool modelFileExtentAvailable = false;

                    // obtain the file path for the model files that we need to manage
                    // just add non-empty file path to the query later
                    if (files.Count > 0)
                    {
                        //
                        // reacquire the model files used in the ortho view
                        //
                        Project prj = PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"];
                        foreach (ModelFile file in files)
                        {
                            // in RI project
                            if (!string.IsNullOrEmpty(file.ModelFileGuid))
                            {
                                // When the "Piping" project part is null, GUID-based model files
                                // are dropped without a message.
                                if (prj != null)
                                {
                                    // search the drawing in RI project
                                    PnPProjectDrawing dwg = prj.GetDwgFile(file.ModelFileGuid);
                                    // A GUID not found in the project is reported, and that file
                                    // is not added to the query.
                                    if (dwg == null)
                                    {
                                        ed.WriteMessage("\n" + string.Format(LocalResources.IDS_RECOVER_GUID_MISSING, file.ModelFileGuid));
                                    }
                                    else
                                    {
                                        // find the local workspace place
                                        string fileName = prj.GetLocalResolvedFilePath(dwg);

                                        // retrieve the model file from local workspace
                                        if (prj.ResolvedWorkspaceFiles(new PnPProjectFile[] { dwg }) &&
                                            File.Exists(fileName))
                                        {
                                            // The extents are read from a side database. A read
                                            // failure is swallowed and leaves the extent flag as
                                            // it was, but the file is still added below with its
                                            // resolved path.
                                            try
                                            {
                                                // The database is built without a default drawing
                                                // and without a document, so it is used only to read
                                                // the file and is disposed right after.
                                                using (var db1 = new Database(false, true))
                                                {
                                                    // Read the DWG into a side database
                                                    db1.ReadDwgFile(fileName,
                                                        System.IO.FileShare.Read, true, null);
                                                    modelFileExtent.AddPoint(db1.Extmin);
                                                    modelFileExtent.AddPoint(db1.Extmax);
                                                    modelFileExtentAvailable = true;
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }

                                        // create the model files
                                        modelFiles.Add(new ModelFile(fileName, file.Xform,
                                            false, file.ModelFileGuid));
                                    }
                                }
                            }
                            else
                            {
                                // file stand alone
                                if (File.Exists(file.ModelFileName))
                                {
                                    try
                                    {
                                        using (var db1 = new Database(false, true))
                                        {
                                            // Read the DWG into a side database
                                            db1.ReadDwgFile(file.ModelFileName,
                                                System.IO.FileShare.Read, true, null);
                                            modelFileExtent.AddPoint(db1.Extmin);
                                            modelFileExtent.AddPoint(db1.Extmax);
                                            modelFileExtentAvailable = true;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }

                                // A standalone file is kept for the query even when it does not
                                // exist on disk; only its extents are missing then.
                                modelFiles.Add(file);
                            }
                        }
                    }

                    //
                    // If the view extent is undefined or 0.0 in some direction(s), use that of
                    // reacquired model files
                    //
                    double xMin = viewExtent.MinPoint.X;
                    double yMin = viewExtent.MinPoint.Y;
                    double zMin = viewExtent.MinPoint.Z;
                    double xMax = viewExtent.MaxPoint.X;
                    double yMax = viewExtent.MaxPoint.Y;
                    double zMax = viewExtent.MaxPoint.Z;
                    // Left and Right view
                    if (((xMax - xMin) < 0.1) || (viewType == Commands.ViewType.Left)
                        || (viewType == Commands.ViewType.Right))
                    {
                        // X is replaced when the view's X span is under 0.1, or when the view
                        // looks along X (Left or Right) and the representations carry no depth.
                        // Model extents are used when any were read, otherwise the range becomes
                        // -1 to 1.
                        if (modelFileExtentAvailable)
                        {
                            xMin = modelFileExtent.MinPoint.X;
                            xMax = modelFileExtent.MaxPoint.X;
                        }
                        else
                        {
                            xMin = -1.0;
                            xMax = 1.0;
                        }
                    }
                    // Front and Back view
                    if (((yMax - yMin) < 0.1) || (viewType == Commands.ViewType.Front)
                        || (viewType == Commands.ViewType.Back))
                    {
                        // For example, in a Front view whose representations span Y 10 to 10.05, Y
                        // is replaced for two reasons: the span is under 0.1 and the view is
                        // Front.
                        if (modelFileExtentAvailable)
                        {
                            yMin = modelFileExtent.MinPoint.Y;
                            yMax = modelFileExtent.MaxPoint.Y;
                        }
                        else
                        {
                            yMin = -1.0;
                            yMax = 1.0;
                        }
                    }
                    // Top and Bottom view
                    if (((zMax - zMin) < 0.1) || (viewType == Commands.ViewType.Top)
                        || (viewType == Commands.ViewType.Bottom))
                    {
                        // Top and Bottom views take their Z range the same way, as do other views
                        // whose Z span is flat.
                        if (modelFileExtentAvailable)
                        {
                            zMin = modelFileExtent.MinPoint.Z;
                            zMax = modelFileExtent.MaxPoint.Z;
                        }
                        else
                        {
                            zMin = -1.0;
                            zMax = 1.0;
                        }
                    }

                    // These corners bound the query box and set the definition's size and center.
                    Point3d minPt = new Point3d(xMin, yMin, zMin);
                    Point3d maxPt = new Point3d(xMax, yMax, zMax);

                    // generate the dwgview definition
                    dwgViewDef = Dwg2dDef.NewViewDef(sheetDefs, viewName,
                        ref viewParams);
                    // Once it is added, a rerun of the command finds this name in the loop above
                    // and skips the view.
                    sheetDef.DwgViewDefs.Add(dwgViewDef);

                    // With minPt (0,0,-1) and maxPt (10,4,1), the center is (5,2,0), the length
                    // (X) is 10, the width (Y) is 4 and the height (Z) is 2.
                    dwgViewDef.OCCenterPoint = ((minPt + maxPt.GetAsVector()) / 2.0);
                    dwgViewDef.OCHeight = Math.Abs(maxPt.Z - minPt.Z);
                    dwgViewDef.OCLength = Math.Abs(maxPt.X - minPt.X);
                    dwgViewDef.OCWidth = Math.Abs(maxPt.Y - minPt.Y);
                    dwgViewDef.ViewScale = viewScale > 0.0 ? viewScale : 1.0;
                    // The stored view type is a global name mapped from the type found from the
                    // direction, Unknown included.
                    dwgViewDef.ViewType = UIUtils.GetGlobalViewName(viewType);

                    // The creation time is stored as UTC, written as text with the default culture
                    // format.
                    dwgViewDef.ViewCreationTime = DateTime.Now.ToUniversalTime().ToString();

                    //
                    // Create the query
                    //
                    IDwgQueryByBox ivQuery;
                    // The box query is created for the new definition from the same corners, so it
                    // covers the recovered extent.
                    UIUtils.CreateDwgQueryByBox(dwgViewDef, sheetDefs, minPt, maxPt,
                        out ivQuery);

                    // update the model files
                    if (modelFiles.Count > 0)
                    {
                        // Model files are assigned only when some were collected; otherwise the
                        // query keeps the files it was created with.
                        ivQuery.ModelFiles = modelFiles.ToArray();
                    }

                    ed.WriteMessage("\n" + string.Format(LocalResources.IDS_RECOVER_VIEW_END, viewName));
                    
                    // The project manager is told about the new view as a view creation, and only
                    // when a handler is registered.
                    if (UIUtils.s_NotifyPMHandler != null)
                    {                        
                        NotifyPMEventArgs e = new NotifyPMEventArgs(dwgViewDef, NotifyReason.ViewCreation);                                                
                        UIUtils.s_NotifyPMHandler(this, e);
                    }
                }
                catch (System.Exception ex)
                {
                    // The failure message carries the view name and exception text; the view may
                    // be left without a definition or half-built, depending on where it failed.
                    ed.WriteMessage("\n" + string.Format(LocalResources.IDS_RECOVER_VIEW_FAILED, viewName, ex.Message));
                }
            }
        }
    }
}
