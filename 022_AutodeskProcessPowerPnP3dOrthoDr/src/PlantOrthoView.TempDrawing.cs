/*
 * Builds a new side database and copies into its model space the entities of each listed model
 * drawing's model space, block references excepted, each placed by the rotation and then the
 * offset. It then saves that database under tempFileName and opens the file as the active
 * document. It returns false on a null or empty list or a missing model file; in both cases
 * nothing is saved. It also returns false when the save throws, and then isViewCreationFailed is
 * set.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    public partial class PlantOrthoView
    {
        /// <summary>
        /// Makes the temp drawing the ortho cube is placed in: the model space entities of the selected model drawings,
        /// turned by the rotation about the origin and moved by the offset, saved as the temp file and opened as the
        /// active document. isViewCreationFailed: the temp file could not be written (another name is tried).
        /// </summary>
        bool CreateTempDrawing(StringCollection models, string tempFileName, Vector3d offset, double rotation, out bool isViewCreationFailed)
        {
            // Cleared first so each early false return leaves it false; only a failed save sets
            // it.
            isViewCreationFailed = false;
            if (models == null || models.Count == 0)
                return false;
            // The product applies the rotation first and the displacement second. For example,
            // with rotation π/2 and offset (10,0,0), the point (1,0,0) turns to (0,1,0) and then
            // moves to (10,1,0).
            Matrix3d place = Matrix3d.Displacement(offset) * Matrix3d.Rotation(rotation, Vector3d.ZAxis, Point3d.Origin);
            // A database with a default drawing and no document; it holds the copies until it is
            // saved and is disposed at the end of the using block.
            using (Database temp = new Database(true, true))
            {
                using (Transaction tr = temp.TransactionManager.StartTransaction())
                {
                    BlockTableRecord tempSpace = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(temp), OpenMode.ForWrite);
                    foreach (string model in models)
                    {
                        // A missing file ends the method before the commit, so the transaction is
                        // disposed uncommitted and no copies of earlier models are kept.
                        if (!File.Exists(model))
                            return false;
                        using (Database modelDb = new Database(false, true))
                        {
                            // The model is read from disk into an empty database with
                            // FileShare.Read, so a model that is already open elsewhere can still
                            // be read.
                            modelDb.ReadDwgFile(model, FileShare.Read, true, null);
                            using (OpenCloseTransaction modelTr = modelDb.TransactionManager.StartOpenCloseTransaction())
                            {
                                BlockTableRecord modelSpace = (BlockTableRecord)modelTr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(modelDb), OpenMode.ForRead);
                                foreach (ObjectId id in modelSpace)
                                {
                                    // Only entities are copied, and block references are left out.
                                    if (!(modelTr.GetObject(id, OpenMode.ForRead) is Entity entity) || entity is BlockReference)
                                        continue;
                                    // Clone gives a copy that belongs to no database, so it can be
                                    // transformed and appended to the temp drawing while the
                                    // source entity stays unchanged.
                                    Entity copy = (Entity)entity.Clone();
                                    copy.TransformBy(place);
                                    tempSpace.AppendEntity(copy);
                                    tr.AddNewlyCreatedDBObject(copy, true);
                                }
                            }
                        }
                    }
                    // Commits only after every model has been copied, so the temp drawing is saved
                    // with all of them or with none.
                    tr.Commit();
                }
                try
                {
                    // Only a SystemException from the save is turned into isViewCreationFailed;
                    // any other failure propagates to the caller.
                    temp.SaveAs(tempFileName, DwgVersion.Current);
                }
                catch (SystemException)
                {
                    isViewCreationFailed = true;
                    return false;
                }
            }
            // The file is opened only after the side database has been disposed at the end of its
            // using block.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open(tempFileName, false);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = doc;
            return true;
        }
    }
}
