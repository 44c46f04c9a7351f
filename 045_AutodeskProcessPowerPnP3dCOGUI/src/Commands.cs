/*
 * Defines two plant commands. PLANTCREATEREPORT opens the report dialog modally when a Piping
 * project with a project file is open, and a no-project task dialog otherwise. PLANTSNAPSHOTCOG
 * reuses the current selection when IsSelectionAdded is set or else prompts, then
 * CreateSnapshotCOG builds a center-of-gravity entity from the parts, validates them, and appends
 * it to model space unless its weight is zero or DoesSnapshotExist finds a snapshot in
 * SnapshotCoGIds with the same parts. After the snapshot command the pick-first selection is
 * cleared and IsSelectionAdded reset.
 */
#pragma warning disable IDE1006
#pragma warning disable IDE0051

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcPp       = Autodesk.ProcessPower;
using AcPpCommon = Autodesk.ProcessPower.Common;
using AcPnPCommonMgd = Autodesk.ProcessPower.PnPCommonUiUtils;

using System;
using System.Collections.Generic;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dCOGUI
{
    public class Commands
    {
        public const string PnP3dCOGUICMDGroupName = "PnP3dCOGUI";
        
        /// <summary>
        /// Read only by PlantSnapshotCOG, which resets it to false after a completed run, so a
        /// later run prompts unless the flag is set again.
        /// </summary>
        public static bool IsSelectionAdded = false;

        /// <summary>
        /// An ObjectIdCollection of the SnapshotCOG objects, used to detect duplicate snapshots.
        /// </summary>
        public static ObjectIdCollection SnapshotCoGIds = new ObjectIdCollection();
        /// <summary>
        /// Weights whose magnitude is below this count as zero, so no snapshot is added.
        /// </summary>
        private const double FuzzyZero = 1.0e-7;

        [CommandMethod(PnP3dCOGUICMDGroupName, "PLANTCREATEREPORT", "PLANTCREATEREPORT", CommandFlags.Modal)]
        public static void PlantCreateReport()
        {
            // A project counts as open only when the Piping part exists and names a non-empty
            // project XML file.
            AcPp.ProjectManager.Project Pipingproj = AcPp.PlantInstance.PlantApplication.ProjectPart("Piping");
            bool bHasOpenProject = false;
            if (Pipingproj != null)
            {
                bHasOpenProject = !string.IsNullOrEmpty(Pipingproj.ProjectXmlFile);
            }
            if ( !bHasOpenProject)
            {
                // this is a Windows Task dialog which occurs when no project is open
                try
                {


                    // The dialog is loaded from a XAML resource in this assembly, addressed by the
                    // assembly's full name plus the resource path; a failure to load or show it is
                    // ignored and the command ends silently.
                    Autodesk.Windows.TaskDialog alertDlg = Autodesk.Windows.TaskDialog.CreateFromFile(new Uri(System.Reflection.Assembly.GetExecutingAssembly().FullName + ";component/Resources/PnP3dCOGTaskDialog.xaml", UriKind.Relative),
                                                                    "PnP3dCOGUI.NoProjectOpenAlert", null);
                    alertDlg.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                }
                catch (System.Exception)
                {

                }
            }
            else
            {
                
                // Shown modally, so the command waits until the report dialog closes.
                AcAp.ShowModalDialog(new ReportGenerator());
                
            }
        }

        [CommandMethod(PnP3dCOGUICMDGroupName, "PLANTSNAPSHOTCOG", "PLANTSNAPSHOTCOG", CommandFlags.Modal)]
        public static void PlantSnapshotCOG()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == acDoc)
                return;

            Editor acDocEditor = acDoc.Editor;
            if (acDocEditor == null)
                return;

            //Get the current selection if already exists, in this case add the current selection to the Command Selection if already not exists
            ObjectIdCollection currentSelectionIds = null;
            // GetCurrentSelection is consulted only when the flag is set; otherwise the user is
            // prompted.
            if (IsSelectionAdded)
                currentSelectionIds = AcPnPCommonMgd.CommonUIUtils.GetCurrentSelection();

            //If the current selection is empty then ask user to make a selection
            if (null == currentSelectionIds || currentSelectionIds.Count <= 0)
            {
                // If the prompt is not OK, currentSelectionIds stays null or empty and
                // CreateSnapshotCOG returns at its first check, though the selection is still
                // cleared and the flag reset; an OK prompt with no objects returns at once and
                // skips that cleanup.
                PromptSelectionResult userSelRes = acDocEditor.GetSelection();
                if (userSelRes.Status == PromptStatus.OK)
                {
                    SelectionSet userSelectionSet = userSelRes.Value;
                    if (null == userSelectionSet)
                        return;

                    ObjectId[] userSelIds = userSelectionSet.GetObjectIds();
                    if (userSelIds.Length <= 0)
                        return;

                    //Initialize the selection to the current set if required
                    if (null == currentSelectionIds)
                        currentSelectionIds = new ObjectIdCollection();

                    //Select the objects the user selected
                    foreach (ObjectId objId in userSelIds)
                    {
                        // Null ids are dropped.
                        if (objId != ObjectId.Null)
                            currentSelectionIds.Add(objId);
                    }
                }
            }

            CreateSnapshotCOG(acDoc, currentSelectionIds);

            //Remove the selection after Snapshot
            acDocEditor.SetImpliedSelection(new ObjectId[] { });
            IsSelectionAdded = false;
        }

        /// <summary>
        /// Removes center-of-gravity objects from partIds in place, which also changes the caller's
        /// collection, then builds and validates the snapshot inside one locked transaction.
        /// Nothing is added when the total weight is zero or a snapshot with the same parts exists;
        /// exceptions abort the transaction.
        /// </summary>
        private static void CreateSnapshotCOG(Document doc, ObjectIdCollection partIds)
        {
            if (null == doc || null == partIds || partIds.Count <= 0)
                return;

            // Walks backwards so removing an id does not shift the ones still to visit.
            for (int i = partIds.Count - 1; i >= 0; i--)
            {
                ObjectId id = partIds[i];
                // Snapshot objects are excluded so a snapshot never counts another snapshot as a
                // part.
                if (id.ObjectClass == RXObject.GetClass(typeof(PnP3dObjects.CenterOfGravity)))
                {
                    partIds.Remove(id);
                }
            }
            
            //Initialize the document lock, as we are going to modify the document
            using (DocumentLock docLock = doc.LockDocument())
            {
                // Writing to the block table and model space needs the document lock and an open
                // transaction.
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    try
                    {
                        Database db = doc.Database;
                        if (null == db)
                        {
                            tr.Abort();
                            return;
                        }
                        BlockTable btr = tr.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                        if (null != btr)
                        {
                            BlockTableRecord ms = (BlockTableRecord)tr.GetObject(btr[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                            if (null != ms)
                            {
                                PnP3dObjects.CenterOfGravity cog = new PnP3dObjects.CenterOfGravity();

                                // A Null layer id leaves the entity on its default layer.
                                ObjectId layerId = Utils.GetLayerId(db);

                                if (layerId != ObjectId.Null)
                                {
                                    cog.LayerId = layerId;
                                }

                                cog.AddParts(partIds, true);

                                // Weight is read after AddParts; below FuzzyZero the transaction
                                // is aborted and the entity is never added.
                                if (Math.Abs(cog.Weight) < FuzzyZero)
                                {
                                    tr.Abort();
                                    return;
                                }

                                ObjectIdCollection invalidIdList        = new ObjectIdCollection();
                                ObjectIdCollection editedIdList         = new ObjectIdCollection();
                                ObjectIdCollection invalidLinearWeights = new ObjectIdCollection();
                                // ValidateCenterOfGravity fills the three lists; when it returns
                                // true the snapshot is marked as failed validation and keeps the
                                // lists, otherwise a PLACED status is promoted to UPTODATE.
                                if (AcPp3dObjectsUtils.CenterOfGravityUtils.ValidateCenterOfGravity(partIds, invalidIdList, editedIdList, invalidLinearWeights))
                                {
                                    cog.Status                   = PnP3dObjects.CenterOfGravityType.PRE_PR_VALIDATION_FAILED;
                                    cog.MissingWeightIds         = invalidIdList;
                                    cog.EditedIds                = editedIdList;
                                    cog.MissingLinearWeightIds   = invalidLinearWeights;
                                }
                                else if (cog.Status == PnP3dObjects.CenterOfGravityType.PLACED)
                                {
                                    cog.Status = PnP3dObjects.CenterOfGravityType.UPTODATE;
                                }

                                // Compared using cog.Parts rather than partIds. When a duplicate
                                // is found the entity is not appended, yet the transaction still
                                // commits.
                                if (!DoesSnapshotExist(cog.Parts, tr))
                                {
                                    //Add the Center of gravity entity to the Model Space
                                    ObjectId cogId = ms.AppendEntity(cog);
                                    tr.AddNewlyCreatedDBObject(cog, true);
                                    // Both helper calls need the id that only AppendEntity
                                    // provides, so they follow the append and the transaction
                                    // registration.
                                    Utils.BringObjectToFront(cogId, tr, ms);
                                    Utils.UpdateCOGId(cogId, true, db);
                                }
                            }
                        }
                        tr.Commit();
                    }
                    catch
                    {
                        tr.Abort();
                    }
                }
            }            
        }

        /// <summary>
        /// Opens each registered snapshot for read in the caller's transaction, skips ids that are
        /// not center-of-gravity objects or have no parts, and returns true at the first one whose
        /// parts match. An empty input or an empty registry returns false.
        /// </summary>
        private static bool DoesSnapshotExist(ObjectIdCollection sourcePartIds, Transaction tr)
        {
            if (null == sourcePartIds || sourcePartIds.Count <= 0)
                return false;

            ObjectIdCollection coGObjIds = Commands.SnapshotCoGIds;
            if (null == coGObjIds || coGObjIds.Count <= 0)
                return false;

            bool bIsDuplicate = false;
            foreach (ObjectId coGObjId in coGObjIds)
            {
                PnP3dObjects.CenterOfGravity coGObj = tr.GetObject(coGObjId, OpenMode.ForRead) as PnP3dObjects.CenterOfGravity;
                if (null == coGObj)
                    continue;

                ObjectIdCollection snapParts = coGObj.Parts;
                if (null == snapParts || snapParts.Count <= 0)
                    continue;

                if (IsSameSnapshotCOG(sourcePartIds, snapParts))
                {
                    bIsDuplicate = true;
                    break;
                }
            }

            return bIsDuplicate;
        }

        /// <summary>
        /// Matches when both lists are non-empty, have equal counts and every non-null source id
        /// appears in targetIds; order does not matter. Example: {A, B} and {B, A} match. Only
        /// containment is checked, so {A, A} against {A, B} also matches.
        /// </summary>
        private static bool IsSameSnapshotCOG(ObjectIdCollection sourceIds, ObjectIdCollection targetIds)
        {
            if (null == sourceIds || sourceIds.Count <= 0 ||
                null == targetIds || targetIds.Count <= 0 ||
                sourceIds.Count != targetIds.Count)
                return false;

            bool bIsDuplicate = true;
            foreach (ObjectId sourceId in sourceIds)
            {
                if (!sourceId.IsNull && !targetIds.Contains(sourceId))
                {
                    bIsDuplicate = false;
                    break;
                }
            }


            return bIsDuplicate;

        }
    }
}

#pragma warning restore IDE1006
#pragma warning restore IDE0051
