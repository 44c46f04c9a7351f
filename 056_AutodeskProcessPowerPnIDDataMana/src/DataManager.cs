using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.ProcessPower.PnIdDataManager
{
    using Resources = global::PnIDDataGrid.Properties.Resources;
    using DataObjects;
    using DataLinks;
    using ProjectManager;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.ApplicationServices;
    using ErrorStatus = Autodesk.AutoCAD.Runtime.ErrorStatus;
    using ErrorStatusException = Autodesk.AutoCAD.Runtime.Exception;

    using Autodesk.ProcessPower.PnPDataManager;
    using DataGrid;
    using Autodesk.ProcessPower.PnIDGUIUtil;
    using Autodesk.ProcessPower.PnPCommonDbx;
    using Autodesk.ProcessPower.PnIDObjects;
    using Autodesk.ProcessPower.PnPRevisionCloud;

    /// <summary>
    /// The is the Piping & Instrumentation data manager extension. It is responsible for
    /// the user interface as well as performing operations.
    /// </summary>
    public partial class DataManager : IDataManagerExtension
    {
        private const string TAGPROPERTYNAME = "Tag";
        private const string CONTROLVALVECLASS = "ControlValve";
        private const string ACTUATORSCLASS = "Actuators";
        private const string CONNECTORNUMBERCOLUMN = "ConnectorNumber";
        private const string CONNECTORSCLASS = "Connectors";
        private const string LINENUMBERCOLUMN = "LineNumber";
        private const string SERVICECOLUMN = "Service";
        private const string LINESTABLE = "Lines";

        internal static DragDropData s_dragDropData = null;
        static int s_tagRowId = -1;
        static PnPDataManagerDataView s_dmDataView = null;
        internal static bool s_bDataGridViewCellFirstClick = true; // Flag that the cell hasn't had a click yet
        internal static bool s_bShowAnnotationInfoDlg = true;	   // Flag that the user has selected to show the Annotation Info dialog
        PnPDataManager m_dm = null;
        RevisionCloudManager m_revcloud = null;
        private static object s_cellValueBeforeEdit = null;		   // Stores the cell value before editing started
        private static bool s_bValidLineNumberCheckBegin = false;
        private static bool s_bValidConnectorNumberCheckBegin = false;
        private static object s_oConnectorNumberValue = null;
        private enum ClassTypeEnum
        {
            PIPELINEGROUP = 0x01,
			SIGNALLINEGROUP = 0x02,
            CONNECTOR = 0x04,
            GENERALINSTRUMENT = 0x08,
            DRAIN = 0x10,
            PIPELINES = 0x20,
            NOZZLES = 0x40,
            ANNOTATION = 0x80
        };

		/// <summary>
		///	Constructor
		/// </summary>
		/// <remarks>
		/// </remarks>
        public DataManager()
        {
            s_dragDropData = null;
            m_dm = null;
        }

        /// <summary>
        /// Initializes the DataManager using the PnPDataManager.
        /// </summary>
        /// <param name="dm">The PnPDataManager.</param>
        /// <remarks>Hooks the events we help for in the Initialize meathod.</remarks>
        public void Initialize(PnPDataManager dm)
        {
            // The static application event is hooked before the null check, so settings
            // persistence works without a data manager.
            PnPDataManager.DMEventHandler += new DataManagerApplicationEventHandler(PnPDataManager_DMEventHandler);
            m_dm = dm;
            if (dm != null)
                InitializeEventHandlers(dm);

            // A new revision cloud manager is made on every call, even when dm is null.
            m_revcloud = RevisionCloudManager.CreateManager();
            m_revcloud.Initialize(m_dm);
        }

        /// <summary>
        /// Terminates the DataManager, by releasing the event handling,
        /// </summary>
        public void Terminate()
        {
            if (m_dm != null)
                ReleaseEventHandlers(m_dm);

            if (m_revcloud != null)
                m_revcloud.Terminate();

            m_dm = null;
        }

        /// <summary>
        /// This method of the interface returns true if this data manager extension assembly will 
        /// handle the supplied part of a project.
        /// </summary>
        /// <param name="prj">The project part.</param>
        /// <returns>True if this DM assembly will handle this project part, otherwise false.</returns>
        public bool HandlesProjectPart(Autodesk.ProcessPower.ProjectManager.Project prj)
        {
            if (prj is PnIdProject)
                return true;

            return false;
        }

        /// <summary>
        /// Initializes required events for this DM to handle the DataGrid event.
        /// </summary>
        /// <param name="dm">The PnPDataManager.</param>
        private void InitializeEventHandlers(PnPDataManager dm)
        {
            dm.DMModes.ModeBecomeCurrent += new ModeBecomeCurrentEventHandler(DMModes_ModeBecomeCurrent);
            dm.ProjectPartChanging += new DataManagerProjectPartChanging(PnPDataManager_ProjectPartChanging);
            dm.ZoomToSelection += new ZoomToSelectionEventHandler(PnPDataManager_ZoomToSelection);
            dm.HighlightRowIdsNeeded += new HighlightRowIdsNeededEventHandler(PnPDataManager_HighlightRowIdsNeeded);
            dm.ExtendShowSelectedEntities += new ExtendShowSelectedEntitiesEventHandler(PnPDataManager_ExtendShowSelectedEntities);
            dm.ShowImpliedSelectionEntities += new ShowImpliedSelectionEventHandler(PnPDataManager_ShowImpliedSelectionEntities);
            dm.HighlightRow += new HighlightRowIdEventHandler(PnPDataManager_HighlightRow);
            dm.ExtentsNeeded += new DataManagerGeometricExtentsEventHandler(DataManager_ExtentsNeeded);
            dm.ValidateImportTagValue += new PnPDMImportTagValueValidateEventHandler(DataManager_ValidateImportTagValue);
            dm.ImportChangesEvent += new PnPDataGridViewImportChangesEventHandler(dm_ImportChangesEvent);
            dm.ImportChangesResetEvent += new PnPDataGridViewImportChangesResetEventHandler(dm_ImportChangesResetEvent);

            // -----------------------------------------------------------
            // Subscribing to events of the DataGrid itself. Independently
            // of any annotation stuff. This is e.g. for the deletion of
            // connector numbers.
            // -----------------------------------------------------------

            dm.DMDataView.BeginCellValueDragging += new CellValueDragEventHandler(PnPDataManager_BeginAnnotationDragging);
            dm.DMDataView.BeginCellEdit += new BeginCellEditEventHandler(PnPDataManager_BeginCellEdit);
            dm.DMDataView.EndCellEdit += new EndCellEditEventHandler(DMDataView_EndCellEdit);
            dm.DMDataView.CellValidating += new CellValidatingEventHandler(DMDataView_CellValidating);
            dm.DMDataView.CellValidated += new CellValidatedEventHandler(DMDataView_CellValidated);
            dm.DMDataView.CellFormatting += new CellFormattingEventHandler(PnPDataManager_CellFormatting);
            dm.DMDataView.CellMouseDown += new CellMouseDownEventHandler(DMDataView_CellMouseDown);

            // ------------------
            // Subscribing to add neccesary event to sync annotation styles
            // ------------------
            try
            {
                // The sync button may not exist in the export strip, so lookup failures are
                // ignored.
                PnPDMToolStripButton btn = dm.DMToolStripMenu.ExportToolStrip.Items[PnPDataManagerToolStripMenu.ExportButtonSyncSymbols] as PnPDMToolStripButton;
                if (btn != null)
                    btn.Click += new PnPDMToolStripEventHandler(btn_SyncSymbolsClick);
            }
            catch { }
        }

        /// <summary>
        /// Releases all the events that the DM was hooked to.
        /// </summary>
        /// <param name="dm">The PnPDataManager</param>
        private void ReleaseEventHandlers(PnPDataManager dm)
        {
            dm.DMModes.ModeBecomeCurrent -= new ModeBecomeCurrentEventHandler(DMModes_ModeBecomeCurrent);
            dm.ProjectPartChanging -= new DataManagerProjectPartChanging(PnPDataManager_ProjectPartChanging);
            dm.ZoomToSelection -= new ZoomToSelectionEventHandler(PnPDataManager_ZoomToSelection);
            dm.HighlightRowIdsNeeded -= new HighlightRowIdsNeededEventHandler(PnPDataManager_HighlightRowIdsNeeded);
            dm.ExtendShowSelectedEntities -= new ExtendShowSelectedEntitiesEventHandler(PnPDataManager_ExtendShowSelectedEntities);
            dm.ShowImpliedSelectionEntities -= new ShowImpliedSelectionEventHandler(PnPDataManager_ShowImpliedSelectionEntities);
            dm.HighlightRow -= new HighlightRowIdEventHandler(PnPDataManager_HighlightRow);
            // ExtentsNeeded and the two import change events are not unhooked here, so they stay
            // attached after Terminate.
            dm.ValidateImportTagValue -= new PnPDMImportTagValueValidateEventHandler(DataManager_ValidateImportTagValue);
            dm.DMDataView.BeginCellValueDragging -= new CellValueDragEventHandler(PnPDataManager_BeginAnnotationDragging);
            dm.DMDataView.BeginCellEdit -= new BeginCellEditEventHandler(PnPDataManager_BeginCellEdit);
            dm.DMDataView.EndCellEdit -= new EndCellEditEventHandler(DMDataView_EndCellEdit);
            dm.DMDataView.CellValidating -= new CellValidatingEventHandler(DMDataView_CellValidating);
            dm.DMDataView.CellValidated -= new CellValidatedEventHandler(DMDataView_CellValidated);
            dm.DMDataView.CellFormatting -= new CellFormattingEventHandler(PnPDataManager_CellFormatting);
            dm.DMDataView.CellMouseDown -= new CellMouseDownEventHandler(DMDataView_CellMouseDown);

            // ------------------
            // UnSubscribing to syncing the styles and annotations after export
            // ------------------
            try
            {
                PnPDMToolStripButton btn = dm.DMToolStripMenu.ExportToolStrip.Items[PnPDataManagerToolStripMenu.ExportButtonSyncSymbols] as PnPDMToolStripButton;
                if (btn != null)
                    btn.Click -= new PnPDMToolStripEventHandler(btn_SyncSymbolsClick);
            }
            catch { }
        }

        // -------------
        // Persistence EventHandlers
        // -------------
        private void PnPDataManager_DMEventHandler(object sender, PnPDataManagerApplicationEventArgs args)
        {
            if (args.OperationType == PnPDMOperationType.DMLoad)
            {
                // Reads Data Manager setting for Show Annotation Info
                s_bShowAnnotationInfoDlg = ((int)args.ConfigurationSection.ReadProperty("ShowAnnotationInfo", 0) == 0);
            }
            else if (args.OperationType == PnPDMOperationType.DMSave)
            {
                // Writes Data Manager setting for Show Annotation Info
                args.ConfigurationSection.WriteProperty("ShowAnnotationInfo", (!s_bShowAnnotationInfoDlg ? 1 : 0));
            }
            else if (args.OperationType == PnPDMOperationType.DMInitializing)
            {
            }
            else if (args.OperationType == PnPDMOperationType.DMClosing)
            {
                if (m_revcloud != null)
                    m_revcloud.ImportChangesReset(m_dm);
            }
        }

        /// <summary>
        /// Retrieves the current PnIDProject.
        /// </summary>
        /// <param name="dm">The PnPDataManager.</param>
        /// <returns>The current PnIDProject.</returns>
        private Project GetCurrentDMProjectPart(PnPDataManager dm)
        {
            Project project = dm.CurrentProjectPart;
            if ((project == null) || (!project.Isloaded()))
                return null;

            if (!(project is PnIdProject))
                return null;

            return project;
        }

        /// <summary>
        /// Retrieves the DataLinksManager of the currect project.
        /// </summary>
        /// <param name="dm">The PnPDataManager.</param>
        /// <returns>The currect project's DataLinksManager.</returns>
        private DataLinksManager GetCurrentDMLinksMananger(PnPDataManager dm)
        {
            Project project = GetCurrentDMProjectPart(dm);
            if (project == null)
                return null;

            return project.DataLinksManager;
        }

        /// <summary>
        /// Determines if an object's class is kind of a choosen type.
        /// </summary>
        /// <param name="dlm">The project part's DataLinksManager.</param>
        /// <param name="rid">The row identifier.</param>
        /// <param name="classType">The ClassTypeEnum of the class to check for (e.g. ClassTypeEnum.CONNECTOR).</param>
        /// <returns>Returns true if the object is a kind of the supplied class type.</returns>
        private bool IsKindOf(DataLinksManager dlm, int rid, ClassTypeEnum classType)
        {
            try
            {
                String strClassname = dlm.GetObjectClassname(rid);
                return IsKindOf(dlm, strClassname, classType);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool IsKindOf(DataLinksManager dlm, String strclassname, ClassTypeEnum classType)
        {
            bool bRetVal = false;
            try
            {
                PnPTable table = dlm.GetPnPDatabase().Tables[strclassname];
                // Walks up the table inheritance chain until PnPBase or the root is reached. The
                // result is true as soon as any ancestor matches one of the flagged classes, and
                // several flags can be combined in classType.
                while (table != null)
                {
                    if (table.Name == PnPDatabase.PnPBase)
                        break;
                    // && binds tighter than ||, so each line is a flag test paired with its table
                    // name.
                    if (((classType & ClassTypeEnum.GENERALINSTRUMENT) != 0) && (table.Name == "GeneralInstrumentSymbols") ||
                        ((classType & ClassTypeEnum.CONNECTOR) != 0) && (table.Name == CONNECTORSCLASS) ||
                        ((classType & ClassTypeEnum.PIPELINEGROUP) != 0) && (table.Name == "PipeLineGroup") ||
						((classType & ClassTypeEnum.SIGNALLINEGROUP) != 0) && (table.Name == "SignalLineGroup") ||
						((classType & ClassTypeEnum.DRAIN) != 0) && ((table.Name == "OpenDrainNoPID") || (table.Name == "ClosedDrainNoPID")) ||
                        ((classType & ClassTypeEnum.PIPELINES) != 0) && (table.Name == "PipeLines") ||
                        ((classType & ClassTypeEnum.NOZZLES) != 0) && (table.Name == "Nozzles") ||
                        ((classType & ClassTypeEnum.ANNOTATION) != 0) && (table.Name == "Annotation"))
                    {
                        bRetVal = true;
                        break;
                    }
                    table = table.BaseTable;
                }
                return bRetVal;
            }
            catch (Exception)
            {
                return bRetVal;
            }
        }

        /// <summary>
        /// Checks if the class name is of a certain kind.
        /// </summary>
        /// <param name="dlm">The DataLinksManager.</param>
        /// <param name="classname">The class name to check for.</param>
        /// <param name="type">The class name of the inheritance hierarchy.</param>
        /// <returns>True if the given classname is at least derived from the give type name, otherwise false.</returns>
        private bool IsKindOf(DataLinksManager dlm, string classname, string type)
        {
            PnPDatabase db = dlm.GetPnPDatabase();
            return ((db != null) && (db.Tables.Contains(classname)) && (db.Tables[classname].IsKindOf(type)));
        }

        /// <summary>
        /// Checks to see if the Id is a controlvalve body or a control valve actuator
        /// </summary>
        /// <param name="dlm">The DataLinksManager.</param>
        /// <param name="id">The AutoCad database ObjectId of the object.</param>
        /// <returns>True if the ObjectId is kind of a ControlValve body or ControlValve ControlValveActuator.</returns>
        private bool IsClass(DataLinksManager dlm, ObjectId id, string bodyOrActuator)
        {
            string classname = null;
            try
            {
                classname = dlm.GetObjectClassname(id);
            }
            catch { }
            if (classname != null)
            {
                PnPDatabase database = dlm.GetPnPDatabase();
                if (database.Tables.Contains(classname))
                    return database.Tables[classname].IsKindOf(bodyOrActuator);
            }
            return false;
        }

        /// <summary>
        /// This mehtod checks to see if the idFirst and idLast ObjectIds are kind of ControlValve body or an actuator.
        /// </summary>
        /// <param name="dlm">The DataLinksManager.</param>
        /// <param name="idFirst">The AutoCad database ObjectId of the first object.</param>
        /// <param name="idLast">The AutoCad database ObjectId of the second object.</param>
        /// <returns>True if one ObjectId is a kind of a ControlValve body and the other is a kind of a ControlValve ControlValveActuator.</returns>
        private bool IsControlValveBodyActuator(DataLinksManager dlm, ObjectId idFirst, ObjectId idLast)
        {
            if (IsClass(dlm, idFirst, CONTROLVALVECLASS) && IsClass(dlm, idLast, ACTUATORSCLASS))
                return true;

            if (IsClass(dlm, idFirst, ACTUATORSCLASS) && IsClass(dlm, idLast, CONTROLVALVECLASS))
                return true;

            return false;
        }

        private PnPRowIdArray GetLineSegmentRowIds(DataLinksManager oDataLinksManager)
        {
            try
            {
                if (oDataLinksManager == null)
                    return null;

                Document dwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (dwg == null)
                    return null;

                PnPRowIdArray arrLineRowIds = oDataLinksManager.SelectAcPpRowIds(dwg.Database, "PipeLines");
                PnPRowIdArray arrSignalRowIds = oDataLinksManager.SelectAcPpRowIds(dwg.Database, "SignalLines");
                PnPRowIdArray arrAllRowIds = new PnPRowIdArray();

                foreach (int nPipeLineRowId in arrLineRowIds)
                    arrAllRowIds.AddLast(nPipeLineRowId);

                foreach (int nSignalRowId in arrSignalRowIds)
                    arrAllRowIds.AddLast(nSignalRowId);

                return arrAllRowIds;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private PnPRowIdArray GetRelatedAssetsForLine(DataLinksManager oDataLinksManager, int nLineRowId)
        {
            try
            {
                PnPRowIdArray arrRelateAssetsRowIds = oDataLinksManager.GetRelatedRowIds("LineInlineAsset", "Line", nLineRowId, "Asset");
                PnPRowIdArray arrRelatedArrowsRowIds = oDataLinksManager.GetRelatedRowIds("LineFlowArrow", "Line", nLineRowId, "Arrow");
                PnPRowIdArray arrAllRelatedAssetsOrArrowsRowIds = new PnPRowIdArray();

                foreach (int nRelatedAssetsRowId in arrRelateAssetsRowIds)
                    arrAllRelatedAssetsOrArrowsRowIds.AddLast(nRelatedAssetsRowId);

                foreach (int nRelatedArrowsRowId in arrRelatedArrowsRowIds)
                {
                    // An arrow row that is also an inline asset is added only once.
                    if (!arrAllRelatedAssetsOrArrowsRowIds.Contains(nRelatedArrowsRowId))
                        arrAllRelatedAssetsOrArrowsRowIds.AddLast(nRelatedArrowsRowId);
                }

                return arrAllRelatedAssetsOrArrowsRowIds;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static ObjectId GetObjectIdByRowIdInDatabase(DataLinksManager oDataLinksManager, int pnpId, Database oDatabase)
        {
            var Id = new ObjectId();

            try
            {
                foreach (PpObjectId ppoid in oDataLinksManager.FindAcPpObjectIds(pnpId))
                {
                    ObjectId oid = oDataLinksManager.MakeAcDbObjectId(ppoid);
                    // Row ids can link to objects in several drawings, so only the first object in
                    // the given database is returned. If there is none, ObjectId.Null comes back.
                    if ((oid.IsNull == false) && (oid.Database == oDatabase))
                    {
                        Id = oid;
                        break;
                    }
                }
            }
            catch { }

            return Id;
        }

        private bool ObjectAllowsDragDrop(DataLinksManager oDataLinksManager, int pnpId, Database db)
        {
            if (db == null)
                return false;

            Transaction trans = null;

            try
            {
                if (oDataLinksManager.HasLinks(pnpId) == false)
                    return false;

                var strClassname = oDataLinksManager.GetObjectClassname(pnpId);

                if (ClassAllowsDragDrop(oDataLinksManager, strClassname) == false)
                    return false;

                if (oDataLinksManager.HasLinks(pnpId) == false)
                    return false;

                var oid = GetObjectIdByRowIdInDatabase(oDataLinksManager, pnpId, db);

                if (oid.IsNull == true)
                    return false;

                if (oid.Database != db)
                    return false;

                trans = db.TransactionManager.StartTransaction();
                var btbl = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                var ms = (BlockTableRecord)trans.GetObject(btbl[BlockTableRecord.ModelSpace], OpenMode.ForRead, false);
                // The object is opened with erased objects allowed, so the following check can
                // reject an erased entity rather than throw.
                var dbObject = (Entity)trans.GetObject(oid, OpenMode.ForRead, true);

                if (dbObject == null)
                    return false;

                if (dbObject.IsErased == true)
                {
                    dbObject.Dispose();
                    return false;
                }

                dbObject.Dispose();

                trans.Commit();

                return true; // allowed to do drag drop
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (trans != null)
                    trans.Dispose();
            }
        }

        private bool ClassAllowsDragDrop(DataLinksManager dlm, String strClassName)
        {
            // Line groups and annotations cannot be dragged out as annotations. Only other linked
            // classes pass.
            return !IsKindOf(dlm, strClassName, ClassTypeEnum.PIPELINEGROUP | ClassTypeEnum.SIGNALLINEGROUP | ClassTypeEnum.ANNOTATION);
        }

        /// <summary>
        /// Checks if the connector number value is valid.
        /// </summary>
        /// <param name="strConnectorNumber">The connector number.</param>
        /// <param name="rowidx">The row index.</param>
        /// <param name="colidx">The column index.</param>
        /// <returns>Returns true if that connector number isn't already assigned to another
        /// connecting number.</returns>
        private bool IsValidConnectorNumber(String strConnectorNumber, int rowidx, int colidx, PnPDataManager dm)
        {
            try
            {
                // Header cells carry negative indexes and have no value to check.
                if ((rowidx < 0) || (colidx < 0))
                    return true;

                s_oConnectorNumberValue = null;

                // This check runs only once per edit. BeginCellEdit sets the flag when default
                // editing goes ahead, and it is cleared here so repeated validation of the same
                // edit does not prompt twice.
                if (!s_bValidConnectorNumberCheckBegin)
                    return true;

                // Clears the flag before any early return, so an empty value or a failed lookup
                // also ends the check for this edit.
                s_bValidConnectorNumberCheckBegin = false;
                if (String.IsNullOrEmpty(strConnectorNumber))
                    return true;

                object oOldConnectorNumber = dm.DMDataView.Rows[rowidx][colidx];
                // A value that was only confirmed without change is not a duplicate of itself, so
                // no lookup is made.
                if ((oOldConnectorNumber != null) && (oOldConnectorNumber.ToString() == strConnectorNumber))
                    return true; // it wasn't deleted, only confirmed without change.

                object oPnPID = dm.DMDataView.Rows[rowidx][PnPDatabase.PnPID];
                if ((oPnPID == System.DBNull.Value) || (oPnPID == null))
                    return true;

                int nPnPID = int.Parse(oPnPID.ToString());

                DataLinksManager dlm = dm.CurrentProjectPart.DataLinksManager;
                PnPDatabase pnpDB = dlm.GetPnPDatabase();
                String strClassname = dlm.GetObjectClassname(nPnPID);

                // Check for the Connectors class...
                if (IsKindOf(dlm, strClassname, CONNECTORSCLASS) == false)
                    return true;

                // Is it really for the ConnectorNumber column?
                if (PnPDatabase.CompareIdentifiers(dm.DMDataView.Columns[colidx].DataPropertyName, CONNECTORNUMBERCOLUMN) != 0)
                    return true;

                if (!pnpDB.Tables.Contains(CONNECTORSCLASS))
                    return true;

                // Selects every existing connector row with the same number. The value goes
                // through ToSQLLiteral so quotes in user input cannot break the filter expression.
                PnPRow[] pnpDelRows = pnpDB.Tables[CONNECTORSCLASS].Select(String.Format("{0}={1}",
                    CONNECTORNUMBERCOLUMN, PnPDatabase.ToSQLLiteral(strConnectorNumber)));
                if (pnpDelRows.Length > 0)
                {
                    DialogResult resp = MessageBox.Show(null, Resources.IDS_IDConflict_Text,
                        Resources.IDS_IDConflict_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (resp == DialogResult.No)
                    {
                        // Re-arms the one-shot check because the cell stays in edit mode after a
                        // cancelled validation and will be validated again.
                        s_bValidConnectorNumberCheckBegin = true;
                        return false;
                    }

                    // Don't clear connector number because we want to delete the *new* value
                    // before it is validated again which will clear the connector number
                    s_oConnectorNumberValue = strConnectorNumber;
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Checks if line group value is valid 
        /// </summary>
        /// <param name="NewPropertyValue">The line group tag number.</param>
        /// <param name="rowindex">The row index.</param>
        /// <param name="colindex">The column index.</param>
        /// <returns>Returns true if that line group tag number isn't already assigned.</returns>
        private bool IsValidLineGroupTag(String NewPropertyValue, int rowindex, int colindex, PnPDataManager dm)
        {
            try
            {
                DataLinksManager oDataLinksManager = dm.CurrentProjectPart.DataLinksManager;

                // Same one-shot scheme as the connector check: it is armed in BeginCellEdit and
                // consumed here on the first EndCellEdit.
                if (!s_bValidLineNumberCheckBegin)
                    return true;

                s_bValidLineNumberCheckBegin = false;
                if (String.IsNullOrEmpty(NewPropertyValue))
                    return true;

                object oPnPID = dm.DMDataView.Rows[rowindex][PnPDatabase.PnPID];

                PnPDataGridViewColumn col = dm.DMDataView.Columns[colindex];

                if ((oPnPID == System.DBNull.Value) || (oPnPID == null))
                    return true;

                int nPnPID = int.Parse(oPnPID.ToString());


                // Check if this property is relevent to a line group tag.
                if (!TagUtil.isPropertyPartOfLineGroupTag(nPnPID, col.DataPropertyName, String.Empty, oDataLinksManager))
                    return true;

                // check if the lineGroup is unique
                int matchingPpId = -1;
                bool tagsMatched = false;

                StringCollection pPropertyNames = new StringCollection();
                StringCollection pPropertyValues = new StringCollection();

                pPropertyNames.Add(col.DataPropertyName);
                pPropertyValues.Add(NewPropertyValue);

                // Checks the group tag as it would be with only this one property replaced by the
                // new value.
                return TagUtil.checkLineGroupTagUniqueness(nPnPID, pPropertyNames, pPropertyValues, oDataLinksManager, out matchingPpId, out tagsMatched, false);
            }
            catch (Exception)
            {
            }
            // Any failure lets the edit through. A value is rejected only when the uniqueness
            // check actually returns false.
            return true; // it was not identical checked.
        }

        private void PnPDataManager_ProjectPartChanging(object sender, PnPDataManagerProjectPartChangingEventArgs args)
        {
            // In stand-alone P&ID, switching to a non-P&ID part of the plant project is redirected
            // to the "PnID" part, if the project has one.
            if (IsStandAlonePnID)
            {
                Project ProjPart = args.After;

                if (ProjPart == null)
                    return;

                if (ProjPart is PnIdProject)
                    return;

                PlantProject PPro = ProjPart.OwnerPlantProject;
                if (PPro.ProjectParts.Contains("PnID"))
                {
                    args.After = PPro.ProjectParts["PnID"];
                }
            }
        }

        /// <summary>
        /// This event handler is called whenever the application mode changes and affects the
        /// DataManager, like starting the DM or switching tabs in the DM.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">PnPModeChangedArgs</param>
        private void DMModes_ModeBecomeCurrent(System.Object sender, PnPModeChangedArgs args)
        {
            PnPDataManager dm = args.DataManager;

            GetCurrentDMProjectPart(dm);

            return;
        }

        // ------------------
        // Syncs the styles for Annotation symbols
        // ------------------
        private void btn_SyncSymbolsClick(object sender, PnPDMToolStripEventArgs args)
        {
            try
            {
                PnPDataManager dm = args.DataManager;
                if (GetCurrentDMProjectPart(dm) == null)
                    return;

                // Runs only in the drawing view mode, and only when no other handler has already
                // taken the click.
                if (string.Compare(dm.DMModes.CurrentMode.ModeId, "DrawingView", StringComparison.Ordinal) != 0)
                    return;

                if (args.CancelSystemHandling)
                    return;

                Document dwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // Styles are changed only when the editor is idle, and under a document lock
                // because the call comes from a grid event and not a command.
                if ((dwg != null) && dwg.Editor.IsQuiescent)
                {
                    using (dwg.LockDocument())
                    {
                        using (SyncStyles syncStyle = new SyncStyles(dwg.Database))
                        {
                            syncStyle.RefreshAnnotations();
                            syncStyle.RefreshDynamicAssets();
                            // ---------------------------------------------------------
                            // IMPORTANT: SendStringToExecute()
                            // ---------------------------------------------------------
                            // Needed to refresh TableBlocks e.g. in AnnotationInformation
                            // ---------------------------------------------------------
                            dwg.SendStringToExecute("_.-pnpregen\r", true, false, false);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Stops the default handling for this button, even when the sync above was skipped or
            // failed.
            args.CancelSystemHandling = true;
        }

        // ------------------
        // Code for controlling the annotation dragdrop
        // ------------------
        private void PnPDataManager_BeginAnnotationDragging(object sender, PnPDataManagerCellValueDragEventArgs args)
        {
            try
            {
                PnPDataManager dm = args.DataManager;
                DataLinksManager dlm = GetCurrentDMLinksMananger(dm);
                if (dlm == null)
                {
                    args.Cancel = true;
                    return;
                }

                int nPnPID = -1;
                object oPnPID = dm.DMDataView.Rows[args.RowIndex][PnPDatabase.PnPID];
                if ((oPnPID == null) || (!int.TryParse(oPnPID.ToString(), out nPnPID)))
                {
                    args.Cancel = true;
                    return;
                }

                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if ((doc == null) || (doc.Database == null))
                {
                    args.Cancel = true;
                    return;
                }

                Database db = doc.Database;
                ObjectId assetId = GetObjectIdByRowIdInDatabase(dlm, nPnPID, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
                if (assetId.IsNull == true)
                {
                    args.Cancel = true;
                    return;
                }

                if (ObjectAllowsDragDrop(dlm, nPnPID, db) == false)
                {
                    args.Cancel = true;
                    return;
                }

                String strTable = dlm.GetObjectClassname(nPnPID);
                String strProperty = dm.DMDataView.Columns[args.ColumnIndex].DataPropertyName;
                PnPDatabase pnpDB = dlm.GetPnPDatabase();

                if ((pnpDB.Tables.Contains(strTable) == false) ||
                    (pnpDB.Tables[strTable].AllColumns.Contains(strProperty) == false))
                {
                    args.Cancel = true;
                    return;
                }

                object value = dm.DMDataView.Rows[args.RowIndex][args.ColumnIndex];

                string strValue = string.Empty;
                if (value != null)
                    strValue = value.ToString();

                // The dropped annotation shows a live reference to this property of the target
                // object, not the text copied from the cell.
                string strFormattedString = "#(TargetObject." + strProperty + ")";
                args.Data = new DragDropData(assetId, strFormattedString, strValue);

                // Returning with Cancel false starts the drag. Every other path cancels it.
                args.Target = new DataGridDropTarget();

                args.Cancel = false;
            }
            catch (Exception)
            {
                args.Cancel = true;
            }
        }

        // -----------------------
        // Beginning an event on the datagridview occurs.
        // -----------------------
        private void PnPDataManager_BeginCellEdit(object sender, PnPDataManagerBeginCellEditEventArgs args)
        {
            try
            {
                PnPDataManager dm = args.DataManager;
                DataLinksManager dlm = GetCurrentDMLinksMananger(dm);
                if (dlm == null)
                {
                    args.Cancel = false;
                    return; // can't proceed do default processing
                }

                // Captures the value before the edit so EndCellEdit can restore it if the line
                // group tag is rejected.
                if ((args.RowIndex >= 0) && (args.ColumnIndex >= 0))
                    s_cellValueBeforeEdit = dm.DMDataView.Rows[args.RowIndex][args.ColumnIndex];

                // If a document is opened, there is nothing to do -> Default Processing.
                if (args.BeforeDocumentOpen)
                {
                    args.Cancel = false;
                    return;
                }

                if (dm.DMDataView.Columns.Contains(PnPDatabase.PnPID) == false)
                {
                    args.Cancel = false;
                    return; // err?
                }

                PnPDataGridViewColumn col = dm.DMDataView.Columns[args.ColumnIndex];
                if (IsTagPropertyColumn(col) == false)
                {
                    args.Cancel = false;
                    return; // let default editing go along
                }

                object oPnPId = dm.DMDataView.Rows[args.RowIndex][PnPDatabase.PnPID];
                if ((oPnPId == null) || (oPnPId == System.DBNull.Value))
                {
                    args.Cancel = false; // we'll let the default editing occur, but will do more postprocess
                    return;
                }

                int leItemsiD = int.Parse(oPnPId.ToString());
                String entityclass = dlm.GetObjectClassname(leItemsiD);

                ObjectId idAsset = ObjectId.Null;

                // Line groups have no drawing entity, so they go straight to the tag dialog. Every
                // other class must have an entity in the active drawing first.
                if ((String.Compare(entityclass, "PipeLineGroup", StringComparison.OrdinalIgnoreCase) != 0) &&
					(String.Compare(entityclass, "SignalLineGroup", StringComparison.OrdinalIgnoreCase) != 0))
                {
                    if (args.Document == null)
                    {
                        args.Cancel = true;
                        return;
                    }

                    idAsset = GetObjectIdByRowIdInDatabase(dlm, leItemsiD, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
                    if (idAsset.IsNull == true)
                    {
                        args.Cancel = false;
                        return;
                    }

                    // Added a check since we do not support editing the tag properties for annoations explicitly.
                    // This is to control the tag editing from Options in Propety grid.
                    if (!isNoTagComponent(idAsset))
                    {
                        args.Cancel = true;
                        return;
                    }
                }

                // launch tag assign dialog...
                s_tagRowId = leItemsiD;
                s_dmDataView = dm.DMDataView;
                // Keeps the grid marked as editing until LaunchAssignTag clears it after the
                // dialog closes.
                dm.DMDataView.SetIsEditInProgress(true);
                // The tag dialog is started as a queued command rather than called directly, so it
                // runs once the grid event has finished.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_.LaunchAssignTag\n", false, true, false);
                args.Cancel = true; // don't do default editing
            }
            catch (Exception)
            {
                args.Cancel = false;
            }
            finally
            {
                // Arms the one-shot validations only when default in-cell editing will really take
                // place, not when the tag dialog takes over.
                if (args.Cancel == false)
                {
                    s_bValidLineNumberCheckBegin = true;
                    s_bValidConnectorNumberCheckBegin = true;
                }
            }
        }

        private bool IsTagPropertyColumn(PnPDataGridViewColumn column)
        {
            string columnName = column.DataPropertyName;

            // Keeps only the part after the last dot, so a qualified name such as "X.Tag" also
            // counts as a tag column. The index > 0 test leaves names that start with a dot
            // unchanged.
            int index = columnName.LastIndexOf(".", StringComparison.Ordinal);
            if (index > 0)
                columnName = columnName.Substring(index + 1);

            return (PnPDatabase.CompareIdentifiers(columnName, TAGPROPERTYNAME) == 0);
        }

        private void DMDataView_EndCellEdit(object sender, PnPDataManagerEndCellEditEventArgs args)
        {
            PnPDataManager dm = args.DataManager;
            if (GetCurrentDMLinksMananger(dm) == null)
            {
                args.Cancel = false;
                return; // do default processing
            }

            if ((args.RowIndex < 0) || (args.ColumnIndex < 0))
            {
                args.Cancel = false;
                return;
            }

            PnPDataGridViewRow row = dm.DMDataView.Rows[args.RowIndex];
            object xval = row[args.ColumnIndex];
            // Line group number feature - Validation
            if ((xval != null) && (xval != DBNull.Value))
            {
                String val = xval.ToString();

                // Line group number feature - Validation
                if (!IsValidLineGroupTag(val, args.RowIndex, args.ColumnIndex, dm))
                {
                    // Restores the value captured in BeginCellEdit. If that capture was skipped,
                    // this writes null.
                    row[args.ColumnIndex] = s_cellValueBeforeEdit;
                    s_cellValueBeforeEdit = null;
                    args.Cancel = true;
                    return;
                }
            }
            args.Cancel = false;
        }

        /// <summary>
        /// Checks for and warns the user about duplicate connector numbers.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">The PnPDataManagerCellBasedEventArgs which holds data about the event.</param>
        private void DMDataView_CellValidating(object sender, PnPDMCellValidatingEventArgs args)
        {
            if ((args.RowIndex < 0) || (args.ColumnIndex < 0))
                return;

            if (args.Cancel == true)
                return;

            PnPDataManager dm = args.DataManager;
            if (GetCurrentDMLinksMananger(dm) == null)
                return; // not our responsibility

            String strNewValue = String.Empty;
            if ((args.Value != null) && (args.Value != System.DBNull.Value))
                strNewValue = args.Value.ToString();

            if (IsValidConnectorNumber(strNewValue, args.RowIndex, args.ColumnIndex, dm) == false)
            {
                args.Cancel = true;
                return;
            }
        }

        private void DMDataView_CellValidated(object sender, PnPDMCellValidatedEventArgs args)
        {
            if ((args.RowIndex < 0) || (args.ColumnIndex < 0))
                return;

            PnPDataManager dm = args.DataManager;
            if (GetCurrentDMLinksMananger(dm) == null)
                return; // not our responsibility

            if (s_oConnectorNumberValue != null)
                s_oConnectorNumberValue = null;
        }

        private void PnPDataManager_CellFormatting(object sender, PnPDataManagerCellFormattingEventArgs args)
        {
        }

        private void DMDataView_CellMouseDown(object sender, PnPDMCellMouseEventArgs args)
        {
            PnPDataManager dm = args.DataManager;
            if (GetCurrentDMLinksMananger(dm) == null)
                return; // not our responsibility

            if ((args.RowIndex < 0) || (args.ColumnIndex < 0))
                return;

            // The info dialog appears only on the first left click per session. Its checkbox turns
            // it off for good through the saved setting.
            if ((args.Button == MouseButton.Left) && s_bDataGridViewCellFirstClick && s_bShowAnnotationInfoDlg)
            {
                DataGridInfoDialog AnnoInfoDlg = new DataGridInfoDialog(InfoDialogs.AnnotationInfoDialog);
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, AnnoInfoDlg, false);
                s_bShowAnnotationInfoDlg = !AnnoInfoDlg.Checked;
                AnnoInfoDlg.Dispose();
                s_bDataGridViewCellFirstClick = false;
            }
        }

        void dm_ImportChangesResetEvent(object sender, DataManagerEventArgs args)
        {
            PnPDataManager dm = args.DataManager;
            if (GetCurrentDMLinksMananger(dm) == null)
                return;

            m_revcloud.ImportChangesReset(args.DataManager);
            return;
        }

        void dm_ImportChangesEvent(object sender, PnPDataGridViewImportEventArgs args)
        {
            // Check for revision cloud changes -- file import handling
            try
            {
                PnPDataManager dm = args.DataManager;
                if (GetCurrentDMLinksMananger(dm) == null)
                    return;

                m_revcloud.ProcessImportChange(args.DataManager.CurrentProjectPart, args.PnPId, args.DwgId, args.ObjId, args.PpObjId, args.EventType);
            }
            catch { }
        }

        /// <summary>
        /// In import mode, checks if param tag values are valid with respect to the tag format
        /// associated with the objects they are applied to.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">The PnPDataManagerImportTagValueValidateEventArgs which holds data about the event./></param>
        private void DataManager_ValidateImportTagValue(object sender, PnPDMImportTagValueValidateEvetArgs args)
        {
            // An earlier handler's Invalid verdict stands and is never overridden.
            if (args.Validated == ImportTagValidationStatus.ValidatedWrong)
                return;

            PnPDataManager dm = args.DataManager;

            DataLinksManager db = GetCurrentDMLinksMananger(dm);
            if (db == null)
                return;

            Project project = dm.CurrentProjectPart;
            int rid = args.Key.id;
            String strclassname = db.GetObjectClassname(rid);
            // Only classes derived from Lines are checked here. All others are marked Ignored.
            if (!IsKindOf(db, strclassname, LINESTABLE))
            {
                args.Validated = ImportTagValidationStatus.Skipped;
                return;
            }

            PnPDatabase pnpDB = db.GetPnPDatabase();
            PnPTable pnpTable = pnpDB.Tables[strclassname];

            if (pnpTable == null)
            {
                args.Validated = ImportTagValidationStatus.ValidatedGood;
                return;
            }

            String tagformatname = pnpTable.GetTableAttributeValue("TagFormatName");
            String mask = null;
            String userTagFormat = null;

            // An unknown tag format falls back to an empty mask.
            if (!project.GetTagFormat(tagformatname, out mask, out userTagFormat))
                mask = string.Empty;

            FormatToolsUtil formatToolsUtil = new FormatToolsUtil();
            FormatField[] tokenizedValues = formatToolsUtil.TokenizeValueAgainstFormatString(mask, args.Value.cellNewValue, true, rid, db);

            // An empty token list means the value does not fit the mask.
            if (tokenizedValues.Length == 0) // a tag value is missing
            {
                args.ErrorMessage = PnIDDataGrid.Properties.Resources.IDS_TagValueNotAcceptForFormat_Text;
                args.Validated = ImportTagValidationStatus.ValidatedWrong;
                return;
            }

            // For pipe & G.I. lines, their LineNumber must agree with the LineNumber
            // of the associated PipeLineGroup if it exists.
            PnPRowIdArray arrLinesRowIds = db.GetRelatedRowIds("PipeLineGroupRelationship", "PipeLine", rid, "PipeLineGroup");

            PnPTable pipelinegrouptable = pnpDB.Tables["PipeLineGroup"];
            // Only the first group found is compared. A tokenized LineNumber or Service that
            // differs from the group's value, ignoring case, makes the import value invalid.
            foreach (int groupRid in arrLinesRowIds)
            {
                PnPRow row = pipelinegrouptable.Rows.Find(groupRid);
                if (row != null)
                {
                    string strLineNumber = row[LINENUMBERCOLUMN].ToString();
                    string strService = row[SERVICECOLUMN].ToString();

                    // The message is set in advance but takes effect only when Validated becomes
                    // Invalid.
                    args.ErrorMessage = PnIDDataGrid.Properties.Resources.IDS_TagValueNotAcceptForProperty_Text;

                    foreach (FormatField tvalue in tokenizedValues)
                    {
                        if (tvalue.msPropertyName == LINENUMBERCOLUMN &&
                            String.Compare(tvalue.msValue, strLineNumber, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            args.Validated = ImportTagValidationStatus.ValidatedWrong;
                            return;
                        }
                        if (tvalue.msPropertyName == SERVICECOLUMN && String.Compare(tvalue.msValue, strService, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            args.Validated = ImportTagValidationStatus.ValidatedWrong;
                            return;
                        }
                    }

                    // It shouldn't be necessary to go through the all groups.
                    break;
                }
            }

            args.Validated = ImportTagValidationStatus.ValidatedGood;
        }

        /// <summary>
        /// This event is called whenever a query requests zoom-to-selection for selected rowids.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">The PnPDataManagerZoomToSelectionEventArgs which holds data about the event.</param>
        private void PnPDataManager_ZoomToSelection(object sender, PnPDataManagerZoomToSelectionEventArgs args)
        {
            try
            {
                PnPDataManager dm = args.DataManager;
                DataLinksManager dlm = GetCurrentDMLinksMananger(dm);
                if (dlm == null)
                    return;

                // Clearing first lets this handler replace the default result, mapping each group
                // row to its member line rows.
                args.ResultRowIds.Clear();

                foreach (int nRowId in args.SelectedRowIds)
                {
                    String strClassname = dlm.GetObjectClassname(nRowId);
                    if (PnPDatabase.CompareIdentifiers(strClassname, "PipeLineGroup") == 0)
                    {
                        PnPRowIdArray groupLineRowIds = dlm.GetRelatedRowIds("PipeLineGroupRelationship", "PipeLineGroup", nRowId, "PipeLine");
                        foreach (int lineRowId in groupLineRowIds)
                            args.ResultRowIds.AddLast(lineRowId);
                    }
                    else if (PnPDatabase.CompareIdentifiers(strClassname, "SignalLineGroup") == 0)
                    {
                        PnPRowIdArray groupLineRowIds = dlm.GetRelatedRowIds("SignalLineGroupRelationship", "SignalLineGroup", nRowId, "SignalLine");
                        foreach (int lineRowId in groupLineRowIds)
                            args.ResultRowIds.AddLast(lineRowId);
                    }
                    else
                        args.ResultRowIds.AddLast(nRowId);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This event is called whenever a query requests highlighting for selected rowids.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">The PnPDataManagerHighlightRowIdsNeededEventArgs which holds data about the event.</param>
        private void PnPDataManager_HighlightRowIdsNeeded(object sender, PnPDataManagerHighlightRowIdsNeededEventArgs args)
        {
            try
            {
                DataLinksManager dlm = GetCurrentDMLinksMananger(args.DataManager);
                if (dlm == null)
                    return;

                // Each group's lookup has its own try block, so one failing group does not drop
                // the rows collected for the others.
                args.ResultRowIds.Clear();
                foreach (int nRowId in args.SelectedRowIds)
                {
                    String strClassname = dlm.GetObjectClassname(nRowId);
                    if (PnPDatabase.CompareIdentifiers(strClassname, "PipeLineGroup") == 0)
                    {
                        try
                        {
                            PnPRowIdArray groupLineRowIds = dlm.GetRelatedRowIds("PipeLineGroupRelationship", "PipeLineGroup", nRowId, "PipeLine");
                            foreach (int lineRowId in groupLineRowIds)
                                args.ResultRowIds.AddLast(lineRowId);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else if (PnPDatabase.CompareIdentifiers(strClassname, "SignalLineGroup") == 0)
                    {
                        try
                        {
                            PnPRowIdArray groupLineRowIds = dlm.GetRelatedRowIds("SignalLineGroupRelationship", "SignalLineGroup", nRowId, "SignalLine");
                            foreach (int lineRowId in groupLineRowIds)
                                args.ResultRowIds.AddLast(lineRowId);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                        args.ResultRowIds.AddLast(nRowId);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This event is called whenever a query requests Highlight of a given row.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">The PnPDataManagerHighlightRowIdEventArgs which holds data about the event.</param>
        private void PnPDataManager_HighlightRow(object sender, PnPDataManagerHighlightRowIdEventArgs args)
        {
            if (args.Handled == true)
                return;

            DataLinksManager dlm = GetCurrentDMLinksMananger(args.DataManager);
            if (dlm == null)
                return;

            if (!dlm.HasLinks(args.RowId))
                return;

            Transaction trans = null;

            Database db = HostApplicationServices.WorkingDatabase;
            if (db == null)
                return;

            try
            {
                trans = db.TransactionManager.StartTransaction();
                if (trans == null)
                    return;

                foreach (PpObjectId poid in dlm.FindAcPpObjectIds(args.RowId))
                {
                    ObjectId oid = dlm.MakeAcDbObjectId(poid);

                    if ((oid.IsNull == false) && (oid.Database == db))
                    {
                        DBObject dbObject = trans.GetObject(oid, OpenMode.ForRead, false);
                        try
                        {
                            // Only line segments get the special highlight, and Handled is set
                            // only then, so other objects fall through to default highlighting.
                            if (dbObject is LineSegment)
                            {
                                LineSegment lineSegment = dbObject as LineSegment;
                                if (lineSegment != null)
                                {
                                    if (args.Highlight)
                                        lineSegment.HighlightOnlySline();
                                    else
                                        lineSegment.UnhighlightOnlySline();
                                    args.Handled = true;
                                }

                            }
                        }
                        finally
                        {
                            dbObject.Dispose();
                        }
                    }
                }

                trans.Commit();
            }
            catch (Exception)
            {
            }
            finally
            {
                if (trans != null)
                    trans.Dispose();
            }
        }

        /// <summary>
        /// This event is called whenever a graphics operation wants to modify the given entity set.
        /// The entity set is a two dimensional array containing AutoCAD database ObjectIds.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">The PnPDataManagerExtendShowSelectedEntitiesEventArgs which holds data about the event.</param>
        private void PnPDataManager_ExtendShowSelectedEntities(object sender, PnPDataManagerExtendShowSelectedEntitiesEventArgs args)
        {
            // Make sure we have a current project
            DataLinksManager dlm = GetCurrentDMLinksMananger(args.DataManager);
            if (dlm == null)
                return;

            // Create some ObjectId list
            List<ObjectId> xlist = new List<ObjectId>();

            try
            {
                // For all LineSegments, check if we find and annotation
                // connected to them and add them to the ids showing.
                PnPRowIdArray arrLineSegmentRowIds = GetLineSegmentRowIds(dlm);
                // Returns without setting ResultSet when the drawing has no pipe or signal lines,
                // which leaves the source set unchanged.
                if ((arrLineSegmentRowIds == null) || (arrLineSegmentRowIds.Count == 0))
                    return;

                foreach (ObjectId ResultsLine in args.SourceSet)
                {
                    // Don't run on items having no links to the database
                    if (dlm.HasLinks(ResultsLine) == false)
                        continue;

                    int nRowId = dlm.FindAcPpRowId(ResultsLine);
                    // Only pipe and signal line segments bring in their inline assets and flow
                    // arrows. Other selected entities add nothing.
                    if (arrLineSegmentRowIds.Contains(nRowId) == false)
                        continue;

                    PnPRowIdArray arrAssetRowIds = this.GetRelatedAssetsForLine(dlm, nRowId);
                    if ((arrAssetRowIds == null) || (arrAssetRowIds.Count <= 0))
                        continue;

                    foreach (int nAssetRowId in arrAssetRowIds)
                    {
                        ObjectId assetId = GetObjectIdByRowIdInDatabase(dlm, nAssetRowId, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
                        if ((assetId != ObjectId.Null) && (xlist.Contains(assetId) == false))
                            xlist.Add(assetId);
                    }
                }

                // ResultSet holds only the related assets found, not the source entities
                // themselves.
                args.ResultSet = xlist.ToArray();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This event is called when a graphics operation wants to modify the given entity set.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">The PnPDataManagerShowImpliedSelectionEventArgs which holds data about the event.</param>
        private void PnPDataManager_ShowImpliedSelectionEntities(object sender, PnPDataManagerShowImpliedSelectionEventArgs args)
        {
            // ControlValves are never displayed w/o their corresponding actuator

            DataLinksManager dlm = GetCurrentDMLinksMananger(args.DataManager);
            if (dlm == null)
                return;

            // Retrieving the ObjectIds of the entities the DM wants to make visible
            ObjectId[] idEntities = args.SourceSet;

            // Creating an array list
            List<ObjectId> xlist = new List<ObjectId>();
            for (int i = 0; i < idEntities.Length; i++)
            {
                // Treats a control valve body and its actuator as a pair only when they sit next
                // to each other in the source set, in either order. Both are added and the index
                // skips the partner, so a body is never shown without its actuator.
                if ((i < idEntities.Length - 1) && IsControlValveBodyActuator(dlm, idEntities[i], idEntities[i + 1]))
                {
                    if (!xlist.Contains(idEntities[i + 1]))
                        xlist.Add(idEntities[i + 1]);

                    if (!xlist.Contains(idEntities[i]))
                        xlist.Add(idEntities[i]);

                    // Skips the actuator or body that was just paired, so it is not tested again
                    // against the entry that follows it.
                    i++;
                }
                else
                {
                    if (!xlist.Contains(idEntities[i]))
                        xlist.Add(idEntities[i]);
                }
            }

            args.ResultSet = xlist.ToArray();
        }

        /// <summary>
        /// This function is used to locate a connector annotation.
        /// </summary>
        public static void LocateAnnotationCommand()
        {
            PnPDataManager dm = PnPDataManager.DataManager;
            if (dm == null)
                return;

            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument == null)
                return;

            try
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n");

                // Lets the drawing take focus during the jig. Focus is given back on success and
                // after an exception. A cancelled prompt returns before this happens, so focus is
                // not given back on that path.
                dm.SetKeepFocus(false);

                // The assignment to jigBlock makes sure that the JigBlock
                // remains intact until we are done.
                AnnotationJig jigBlock = new AnnotationJig();
                Autodesk.AutoCAD.EditorInput.PromptResult result = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(jigBlock);

                if (result.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                    return;

                // Added check for the DragDropData to be null.
                // There are scenarios were this value is null
                // and user executes the 'LocateAnnotation' tool
                // We need to do a null check here to avoid the crash
                // On null exception 'exception' for DragDropData
                if (s_dragDropData != null)
                {
                    PnIDAnnotation annotation = new PnIDAnnotation();
                    annotation.CreateSimple(s_dragDropData.Point, 0.0, s_dragDropData.FormattedString, s_dragDropData.AssetObjectId);
                }

                dm.SetKeepFocus(true);
            }
            catch (Exception)
            {
                try
                {
                    if (dm != null)
                        dm.SetKeepFocus(true);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// This function is used to launch the Assign Tag dialog from the Pid Data Manager 
        /// when the user selects the Tag column editing which is a specification in the tag format in use
        /// </summary>
        public static void LaunchAssignTag(object userData)
        {
            // A value of -1 means no tag edit is pending. The field is reset to -1 at the end so a
            // repeated command does nothing.
            if (s_tagRowId == -1)
                return;

            PnPUtilClass.acppTaggingEditDlg(true, s_tagRowId, false);

            if (s_dmDataView != null)
            {
                s_dmDataView.SetIsEditInProgress(false);
                s_dmDataView = null;
            }

            s_tagRowId = -1;
        }

        /// <summary>
        /// Helper to determine if this is a stand-alone P&ID session.
        /// </summary>
        /// <returns>True if the product is not Plant 3D.</returns>
        private bool IsStandAlonePnID
        {
            get
            {
                return (!ProductInfo.isProductPlant3D());
            }
        }

    }
}
