/*
 * Brings the annotation styles of an ortho drawing database in line with the project's style set,
 * then refreshes the annotations that use them. The constructor checks several things: the active
 * document, the current plant project, its "Piping" and "Ortho" parts, and that the active drawing
 * is a valid ortho drawing. Any failed check prints a warning and clears a success flag, which
 * ExecuteSyncStyles reads before doing anything. The sync runs in three transactions with layers
 * unlocked, and the layers are relocked in a finally block. RefreshAnnotations only refreshes the
 * annotations, inside a cache view scope.
 */
using System;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PnIDObjects.Annos;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.PnPCommonMgd;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.P3dProjectParts;
using PnPIsoCore;
using PnPIsoFilters;

/// <summary>
/// Summary description for PlantOrthoSyncStyles.
/// </summary>
namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    public class PlantOrthoSyncStyles : SyncStyles
    {
        Project pipingProjectPart;
        Project orthoProjectpart;
        /// <summary>
        /// The field initializer reads the current project before the constructor body runs, so the
        /// value is fixed when the object is built.
        /// </summary>
        PlantProject plantProject =
            PlantInstance.PlantApplication.CurrentProject;
        /// <summary>
        /// Filled by IsValidOrthoDrawing through its ref argument when the drawing checks pass.
        /// </summary>
        string strCurrentDwgName = string.Empty;
        Autodesk.AutoCAD.EditorInput.Editor m_orthoDocEditor;
        /// <summary>
        /// Starts true, and any failed check in InitializeProjectData clears it; ExecuteSyncStyles
        /// then returns false without touching the database.
        /// </summary>
        bool m_bSuccess = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public PlantOrthoSyncStyles(Autodesk.AutoCAD.DatabaseServices.Database oDatabase)
            : base(oDatabase)
        {
            InitializeProjectData();
        }

        /// <summary>
        /// Initialize components
        /// </summary>
        /// <returns>void</returns>
        void InitializeProjectData()
        {
            m_orthoDocEditor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // No warning is printed here, because the warning itself is written through this
            // editor.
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
            // Both parts must exist, since the piping part feeds the base class and the ortho part
            // is needed to validate the drawing.
            if ((pipingProjectPart == null) || (orthoProjectpart == null))
            {
                DisplayAnnotateProjectWarningMsg();
                m_bSuccess = false;
                return;
            }

            // Passes the piping part to the base class through m_oPrj, before the drawing itself
            // is validated.
            m_oPrj = pipingProjectPart;

			//validate if it is a -Ortho (ORTHO) dwg
            Autodesk.AutoCAD.ApplicationServices.Document docMgr = acadApp.DocumentManager.MdiActiveDocument;
            if (docMgr == null)
            {
                DisplayAnnotateProjectWarningMsg();
                m_bSuccess = false;
                return;
            }

            // Rejects drawings that IsValidOrthoDrawing does not accept for the ortho part,
            // leaving the flag false.
            if (!P3dProjectParts.OrthoDocUtils.IsValidOrthoDrawing(docMgr.Name, orthoProjectpart, ref strCurrentDwgName))
            {
                DisplayAnnotateProjectWarningMsg();
                m_bSuccess = false;
                return;
            }
        }

        /// <summary>
        /// Warning message display..   
        /// </summary>
        /// <returns>void</returns>
        void DisplayAnnotateProjectWarningMsg()
        {
            if (m_orthoDocEditor != null)
            {
                // Print the warning message
                m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_CmdNotAvailableMsg);
            }
        }

        public override bool ExecuteSyncStyles()
        {
            if (!m_bSuccess)
            {
                return false;
            }

            // Nothing to do counts as success: without ForceSyncStyles, a database that is not out
            // of date returns true unchanged.
            if (!ForceSyncStyles && !IsDatabaseOutOfDate())
            {
                return true;
            }

            // Layer unlock
            ObjectIdCollection lockedLayers = new ObjectIdCollection();
            // The same lockedLayers collection is handed to setLayerLock in finally, so layers
            // come back locked even when a later step throws.
            try
            {
                Autodesk.ProcessPower.PnIDObjects.Utils.setLayerUnLock(m_oDatabase, lockedLayers);

                ObjectIdCollection styleIds = new ObjectIdCollection();
             
                ObjectId mainsetid = ObjectId.Null;

                using (Autodesk.AutoCAD.DatabaseServices.Transaction foreignTrans = m_oDatabase.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // Fills mainsetid and styleIds for the "PNP_3DANNOTATIONSTYLES" set; if it
                        // throws, the error is swallowed and mainsetid stays null with styleIds
                        // possibly still empty.
                        GetStyles(foreignTrans, "PNP_3DANNOTATIONSTYLES", ref mainsetid, ref styleIds);
                    }
                    catch (System.Exception) { }  // END TRY

                    // This sits in its own try, so a failure reading styles does not stop the
                    // recording of existing block table records.
                    try
                    {
                        BlockTable blocks;

                        blocks = foreignTrans.GetObject(m_oDatabase.BlockTableId, OpenMode.ForRead)
                                as BlockTable;

                        // Each block table record present before the copy is added to m_oldBtrIds,
                        // keyed by its own id.
                        foreach (ObjectId btrId in blocks)
                        {
                            // Add it all to the list
                            m_oldBtrIds.Add(btrId, btrId);
                        }
                    }
                    catch (System.Exception) { }  // END TRY

                    // The transaction commits even when both inner steps failed, since their
                    // exceptions were swallowed.
                    foreignTrans.Commit();
                }
                // Ortho annotations

                ObjectIdCollection orthoAnnos = new ObjectIdCollection();
                // This list runs parallel to orthoAnnos: index i of styles is the style id of the
                // annotation at index i.
                ObjectIdCollection styles = new ObjectIdCollection();

                // Parse the database and adjust things
                using (Transaction trans = m_oDatabase.TransactionManager.StartTransaction())
                {
                    // Copies the gathered styles under mainsetid as ortho annotation styles;
                    // errors are swallowed, and the scan below still runs.
                    try
                    {
                        // First copy over the styles
                        CopyStyles(trans, styleIds, mainsetid, SyncStyles.StyleType.OrthoAnnotation);
                    }
                    catch (System.Exception) { }  // END TRY

                    try
                    {
                        BlockTable blocks;

                        blocks = trans.GetObject(m_oDatabase.BlockTableId, OpenMode.ForRead)
                                as BlockTable;

                        foreach (ObjectId btrId in blocks)
                        {
                            BlockTableRecord btrRecord;

                            btrRecord = trans.GetObject(btrId, OpenMode.ForRead)
                                            as BlockTableRecord;

                            // Only layout records are scanned, so annotations inside plain block
                            // definitions are not collected.
                            if (btrRecord.IsLayout)
                            {
                                // Cycle through each contained object
                                using (BlockTableRecordEnumerator iter = btrRecord.GetEnumerator())
                                {
                                    while (iter.MoveNext())
                                    {
                                        Entity entity = trans.GetObject(iter.Current, OpenMode.ForRead)
                                                        as Autodesk.AutoCAD.DatabaseServices.Entity;

                                        // Identify the ortho/iso anno
                                        if (Autodesk.ProcessPower.PnPCommonDbx.AnnotationUtils.IsAnnotation(iter.Current))
                                        { 
                                            // The style id is read through an OrthoAnnotation
                                            // wrapper built on the entity id.
                                            ObjectId annoStyleId = new OrthoAnnotation(iter.Current).StyleId;

                                            // An annotation is collected only when it has a style
                                            // and that style id is not a key in m_mapBtrIds.
                                            if ((!annoStyleId.IsNull) &&
                                                (!m_mapBtrIds.Contains(annoStyleId)))
                                            {
                                                orthoAnnos.Add(iter.Current);
                                                styles.Add(annoStyleId);
                                            }
                                        }  // END IF
                                    }  // END WHILE
                                }
                            }  // END IF
                        }
                    }
                    catch (System.Exception) { }  // END TRY

                    trans.Commit();
                }

                // Update Internal Annotations - call service to switch it out
                for (int cnt = 0; cnt < orthoAnnos.Count; cnt++)
                {
                    try
                    {
                        // Each replacement has its own try, so one failing annotation does not
                        // stop the rest; it runs after the scanning transaction has committed.
                        InternalOrthoAnnoUtils.ReplaceAnnotationStyle(orthoAnnos[cnt], styles[cnt], false);
                    }
                    catch (System.Exception) { }  // END TRY
                }

                try
                {
                    // After the per-annotation replacements, every annotation in the database is
                    // refreshed.
                    OrthoAnnotationUtils.RefreshAnnos(m_oDatabase);
                } 
                catch (System.Exception){ }  // END TRY

                // Update the version
                using (Transaction trans = m_oDatabase.TransactionManager.StartTransaction())
                {
                    // The timestamp is written last, in its own transaction; because earlier
                    // failures were swallowed, it is written even when copying or replacement
                    // failed.
                    try
                    {
                        // Update the version
                        UpdateTimeStamp(m_oDatabase, trans);
                    }
                    catch (System.Exception) { }  // END TRY

                    trans.Commit();
                }
            }
            catch (System.Exception)
            {
                // Only exceptions outside the inner catches land here, such as ones from
                // setLayerUnLock or from starting a transaction.
                return false;
            }
            finally
            {
                // Make all layers locked
                Autodesk.ProcessPower.PnIDObjects.Utils.setLayerLock(m_oDatabase, lockedLayers);
            }
            return true;
        }

        public override bool RefreshAnnotations()
        {
            // The refresh runs inside a Dwg2dCacheView scope, and the method returns true whether
            // or not any annotation changed.
            using (Dwg2dCacheView cacheView = new Dwg2dCacheView())
            {
                OrthoAnnotationUtils.RefreshAnnos(m_oDatabase);
            }
            return true;
        }
    }
}
