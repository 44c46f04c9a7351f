#region Namespaces

using System;
using System.ComponentModel;
using System.Xml;
using System.Collections.Specialized;
using System.IO;
using System.Management;
using System.Data;
using System.Collections.Generic;

using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using PnPDataObj = Autodesk.ProcessPower.DataObjects;
using SysData = System.Data;
using DataLinkManager = Autodesk.ProcessPower.DataLinks;

using Autodesk.ProcessPower.DataObjects.Synchronization;
#endregion

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>
    /// PnPProject's abstract class extends the System.Xml.XmlDocument class
    /// </summary>
    public abstract partial class Project : System.Xml.XmlDocument
    {
      /// <remarks>
      //  <format type="text/markdown"><![CDATA[
      //  ## Remarks
      //The Audit function performs a complete audit of the project, including:
      //1.	The central database
      //   * The object database is audited
      //   * The project’s cache database is audited
      //   * .Xml duplicate tags are audited
      //2. Drawings
      //    * The project drawings are audited
      //    * “Cloud” Plant Project’s drawing files are checked in, when necessary
      // ]]></format>
      /// </remarks>
      public virtual CompressAuditError Audit(bool bAutoCheckin, bool bShowProgress)
      {
        // With no data-links manager there is nothing to audit, so the audit reports success
        // without touching the mode, the event hookup or any drawing.
        if (null == this.DataLinksManager)
        {
          return CompressAuditError.eOk;
        }
        PnPDataObj.PnPDatabase cache = this.DataLinksManager.GetPnPDatabase();
        CompressAuditError ret = CompressAuditError.eOk;
        PnPDataObj.PnPDatabaseMode mode = this.Mode;
        DocumentServer ds = this.OwnerPlantProject.DocumentService;
        // The document service counts as cloud only when its name is "Cloud" (compared
        // case-insensitively) and the user is signed in. Every later checkout or checkin is gated
        // on this flag, so a signed-out session audits locally and never talks to the server.
        bool bIsCloud = null != ds && string.Compare(ds.Name, "Cloud", StringComparison.OrdinalIgnoreCase) == 0 && ds.SignedIn;
        try
        {
          // The handler is attached before any early return. The finally block detaches it on
          // every path, so the subscription never outlives this call.
          this.DataLinksManager.AuditionEventOccurred += new DataLinkManager.AuditionEventHandler(dlmAuditionEventOccurred);
          // If there are pending changes terminate with error
          if (cache.HasChanges())
          {
            // This returns before the mode changes. The finally block still restores the saved
            // mode, which is the same value here.
            return CompressAuditError.eOutstandingChanges;
          }

          // ... ensure Exclusive mode because property changes
          ret = CompressAuditError.eCannotOpenInExclusiveMode;
          // The return value is moved through stages around this assignment. If setting exclusive
          // mode throws, the catch reports the error and the method returns
          // eCannotOpenInExclusiveMode. Once the mode is set, any later throw returns
          // eAuditFailed.
          this.Mode = PnPDataObj.PnPDatabaseMode.ReadWriteExclusive;
          ret = CompressAuditError.eAuditFailed;

          // ... first fold the project cache database to the central object database
          cache.BackupDatabase();
          List<KeyValuePair<PnPDataObj.PnPCompletionStatus, object>> reportList = new List<KeyValuePair<PnPDataObj.PnPCompletionStatus, object>>();
          // The cache audit fills reportList with one status/value pair per finding. Each pair is
          // forwarded to listeners as a fixed custom entry.
          cache.Audit(true, ref reportList);
          bool cancelled = false;

          // The cancelled flag is overwritten by each event, not accumulated. A cancel from one
          // listener call is therefore lost if a later entry's event returns false. Only the last
          // entry's answer decides the check that follows the loop.
          foreach (KeyValuePair<PnPDataObj.PnPCompletionStatus, object> kv in reportList)
          {
            if (kv.Key == PnPDataObj.PnPCompletionStatus.eCustomMessage)
            {
              PnPProjectAuditionEventArgs args = new PnPProjectAuditionEventArgs();
              string customMessage = string.Empty;
              // The value may be null or DBNull. Both give an empty message rather than the text
              // "" from Convert.
              if ((null != kv.Value) && (kv.Value != DBNull.Value))
              {
                customMessage = Convert.ToString(kv.Value);
              }
              args.ObjectType = PnPAuditObjectType.eCustom;
              args.Name = customMessage;
              args.CustomObjectValue = customMessage;
              args.State = PnPAuditState.FixedErrors;
              cancelled = this.FireAuditEvent(args);
            }
            else
            {
              PnPProjectAuditionEventArgs args = new PnPProjectAuditionEventArgs();
              args.ObjectType = PnPAuditObjectType.eCustom;
              args.CustomObjectValue = kv.Value;
              args.State = PnPAuditState.FixedErrors;
              cancelled = this.FireAuditEvent(args);
            }
          } // End of cache.Audit

          // Cancelling here happens after the database backup and cache audit but before any
          // drawing is opened.
          if (cancelled)
          {
            return CompressAuditError.eCancelled;
          }

          // ... for each file in the drawing list
          // ...   open each file in AutoCAD utility objects,
          // ...   add the drawing to the project,
          // ...   audit the drawing, and remove the drawing from the project
          List<PnPProjectDrawing> dwgFiles = this.GetPnPDrawingFiles();
          // These fields decide how dlmAuditionEventOccurred labels forwarded events. They are
          // reset so that names from an earlier audit do not leak into this one.
          this.m_auditTagRegistry = string.Empty;
          this.m_auditDrawingName = string.Empty;
          this.m_auditRowCount = 0;
          // This collects ids of drawings opened only temporarily for the audit. The tag pass
          // later treats those ids as not in the cache, so their rows are neither collected nor
          // released there.
          PnPDataObj.PnPRowIdArray droppedDrawings = new PnPDataObj.PnPRowIdArray();
          foreach (PnPProjectDrawing dwg in dwgFiles)
          {
            if (cancelled)
            {
              break;
            }
            bool bTempOpened = false;
            string localfile = this.GetLocalResolvedFilePath(dwg);
            // bTempOpened reports whether the database was opened just for this call. When it is
            // true, this code never disposes db.
            Database db = PnPProjectUtils.GetDatabase(localfile, out bTempOpened);
            // ... 3dp does not keep a file for drawing created from template and not saved
            if (null == db)
            {
              PnPProjectAuditionEventArgs args = new PnPProjectAuditionEventArgs();
              args.ObjectType = PnPAuditObjectType.eProjectDrawing;
              args.Name = localfile;
              args.DrawingStatus = DrawingAuditStatus.eDrawingNotFound;
              cancelled = this.FireAuditEvent(args);
              continue;
            }
            bool bEnlist = false;
            int nDwgId = this.DataLinksManager.GetDrawingId(db);
            // A drawing that has no id yet is enlisted temporarily so it can be audited. bEnlist
            // records this so the enlistment is undone below. If enlisting fails, the id stays
            // non-positive and the drawing is reported as not consistent.
            if (nDwgId <= 0)
            {
              try
              {
                this.DataLinksManager.EnlistDrawing(db);
                nDwgId = this.DataLinksManager.GetDrawingId(db);
                bEnlist = true;
              }
              catch (Exception)
              {
                // Catch any exception but no need to do anything
              }
            }
            int ret1 = 0;
            if (nDwgId > 0)
            {
              string Id = this.DataLinksManager.GetDrawingGuid(nDwgId);
              PnPDataObj.PnPRowIdArray rowIdArray = this.DataLinksManager.SelectAcPpRowIds(nDwgId);
              // These are set before AuditDrawing so that events raised during it are labeled with
              // this drawing and its link-row count.
              this.m_auditDrawingName = localfile;
              this.m_auditRowCount = rowIdArray.Count;
              ret1 = this.DataLinksManager.AuditDrawing(db);
              if (bTempOpened)
              {
                droppedDrawings.AddLast(nDwgId);
              }
            }
            else
            {
              PnPProjectAuditionEventArgs args = new PnPProjectAuditionEventArgs();
              args.ObjectType = PnPAuditObjectType.eProjectDrawing;
              args.Name = localfile;
              args.DrawingStatus = DrawingAuditStatus.eDrawingNotConsistent;
              cancelled = this.FireAuditEvent(args);
            }

            // If audited check out and checkin if the attached drawing of the project on cloud
            bool bCheckOut = false;
            bool bModified = false;
            List<ProjectFileAssociation> assoc = null;
            // Checkout is attempted only when the drawing audit returned a positive result and the
            // drawing is under cloud document control.
            if (ret1 > 0)
            {
              // This drawing has been audited, lets check out the drawing
              if ( bIsCloud && ds.IsUnderDocumentControl(dwg))
              {
                var outResult = this.CheckoutDrawing(dwg, localfile, false, bShowProgress);
                bModified = outResult.Item1;
                bCheckOut = outResult.Item2;
                // Associations must be read while db is still open. db is disposed below, before
                // the checkin that needs them.
                if (bTempOpened == false && bModified && bAutoCheckin)
                {
                  // Get the associations of the drawing...
                  assoc = this.GetAssociations(dwg, db);
                }                
              }
            }

            // The temporary enlistment is undone even when the audit fails. Exceptions are
            // swallowed so one drawing cannot stop the rest.
            if (bEnlist)
            {
              // Release the drawing properly
              try
              {
                this.DataLinksManager.UnenlistDrawing(db);
              }
              catch
              {
              }
            }

            // Only a database this code opened itself is disposed here. A temporarily opened one
            // belongs to PnPProjectUtils. Disposing before ModifyDrawing releases the file so its
            // write time can be changed.
            if (bTempOpened == false)
            {
              // Release the drawing
              db.Dispose();

              // Now write back to the drawing
              if (bCheckOut | bModified)
              {
                this.ModifyDrawing(localfile);
                // ... Checkin drawing!
                if (bModified && bAutoCheckin)
                {
                  this.CheckinDrawing(dwg, localfile, bShowProgress, assoc);
                }
              }
            }
          } // End foreach (in dwgFiles)

          // ... The Plant Project base XML contains its own Drawing Registry
          // ...  lets compare both registries
          if (cancelled)
          {
            return CompressAuditError.eCancelled;
          }

          // Ordinal comparison keeps guid matching exact. It maps each drawing guid to its row id
          // in the drawings table.
          Dictionary<string, int> registry = new Dictionary<string, int>(StringComparer.Ordinal);
          // This maps each parent guid to the rows that name it. After every row is read, a parent
          // guid missing from the registry marks its children as orphans.
          Dictionary<string, PnPDataObj.PnPRowIdArray> orphanage = new Dictionary<string, PnPDataObj.PnPRowIdArray>(StringComparer.Ordinal);
          PnPDataObj.PnPRowIdArray rows = new PnPDataObj.PnPRowIdArray();
          PnPDataObj.PnPTable table = this.CacheDatabase.Tables[Project.DRAWINGSTABLE];
          foreach (var row in table.Select())
          {
            if (cancelled)
            {
              break;
            }
            bool bRemove = false;
            string guid = string.Empty;
            string parentGuid = string.Empty;
            // A row without a guid cannot be matched to the project XML. It is removed from the
            // data links and reported.
            if (row.IsNull(Project.DWGGUIDPROP))
            {
              bRemove = true;
            }
            else
            {
              if (row.IsNull(Project.DWGPARENTGUIDPROP))
              {
                parentGuid = string.Empty;
              }
              else
              {
                parentGuid = Convert.ToString(row[Project.DWGPARENTGUIDPROP]);
              }
              guid = Convert.ToString(row[Project.DWGGUIDPROP]);
              // When guids repeat, the later row wins. The registry is only used to test whether a
              // parent exists.
              registry[guid] = row.RowId;
              if (!string.IsNullOrEmpty(parentGuid))
              {
                PnPDataObj.PnPRowIdArray children = null;
                if (false == orphanage.TryGetValue(parentGuid, out children))
                {
                  children = new PnPDataObj.PnPRowIdArray();
                  orphanage[parentGuid] = children;
                }
                children.AddLast(row.RowId);
              }
            }
            if (bRemove)
            {
              this.DataLinksManager.RemoveDrawing(row.RowId);
              string name = string.Empty;
              if (!row.IsNull(Project.DWGNAMECOLUMN))
              {
                name = (string)row[Project.DWGNAMECOLUMN];
              }
              PnPProjectAuditionEventArgs args = new PnPProjectAuditionEventArgs();
              args.ObjectType = PnPAuditObjectType.eProjectDrawing;
              // guid is still empty here because only guid-less rows are removed. The text reads
              // like "name ()".
              args.Name = string.Format("{0} ({1})", name, guid);
              args.DrawingStatus = DrawingAuditStatus.eDrawingNotFoundInProjectXml;
              cancelled = this.FireAuditEvent(args);
            }
          } // End foreach (in DRAWINGSTABLE)

          // Now remove from children property invalid parent guids
          foreach (var pair in orphanage)
          {
            if (cancelled)
            {
              break;
            }
            if (!registry.ContainsKey(pair.Key))
            {
              foreach (var row in table.Select(null, pair.Value))
              {
                // The invalid parent link is cleared rather than deleting the child drawing. The
                // row is collected so the change can be committed with AcceptChanges.
                row[Project.DWGPARENTGUIDPROP] = String.Empty;
                rows.AddLast(row.RowId);
                string guid = Convert.ToString(row[Project.DWGGUIDPROP]);
                string name = string.Empty;
                if (!row.IsNull(Project.DWGNAMECOLUMN))
                {
                  name = (string)row[Project.DWGNAMECOLUMN];
                }
                string entry = string.Empty;
                // DWGENTRYTYPE may not exist in this table. If reading it throws, the entry stays
                // empty.
                try
                {
                  if (!row.IsNull(Project.DWGENTRYTYPE))
                  {
                    entry = (string)row[Project.DWGENTRYTYPE];
                  }
                }
                catch
                {
                  // DWGENTRYTYPE property is not compulsory in the table...
                }
                PnPProjectAuditionEventArgs args = new PnPProjectAuditionEventArgs();
                args.ObjectType = PnPAuditObjectType.eProjectDrawing;
                args.Name = string.Format("{0} {1} ({2})", entry, name, guid);
                args.DrawingStatus = DrawingAuditStatus.eDrawingInvalidParent;
                cancelled = this.FireAuditEvent(args);
              }
            }
          }
          // Cleared parent links are committed only after the whole orphan loop. A cancel partway
          // through still commits the rows fixed so far.
          if (rows.Count > 0)
          {
            cache.AcceptChanges(rows);
          }

          if (cancelled)
          {
            return CompressAuditError.eCancelled;
          }

          // ... IMPORTANT: Now synchronize the tags...
          this.DataLinksManager.AuditLinks();

          // ... We should use tag registry especific audit because the GraphicsResynch requires row ids
          this.m_auditDrawingName = String.Empty;
          StringCollection tagRegistriesNames = this.DataLinksManager.TagRegistryNames;
          string tagRegistry = string.Empty;
          foreach (string registryName in tagRegistriesNames)
          {
            this.m_auditTagRegistry = registryName;
            tagRegistry = registryName;
            this.DataLinksManager.AuditTagRegistry(registryName);
          }

          // This uses only the last registry name from the loop. With no registries, tagRegistry
          // stays empty and the enlisted columns are requested for an empty name.
          var regColumns = this.DataLinksManager.GetTagEnlistedColumns(tagRegistry);

          // Suspend processing operation occured event handling
          try
          {
            // Operation events are suspended while tag values are rewritten. The finally block
            // resumes them even if a drawing throws.
            this.DataLinksManager.SuspendOperationOccuredEventHandling();
            foreach (PnPProjectDrawing dwg in dwgFiles)
            {
              if (cancelled)
              {
                break;
              }
              int nDwgId = this.DataLinksManager.GetDrawingId(dwg.Guid);
              if (nDwgId > 0)
              {
                // Lets fix those rows that are not linked to any acPp object but have a valid
                // We must use a cache to remember those rows that where introduced after enlisting the
                // drawing and therefore, they do not have acpp links...
                // ... Add those rows as the other ones and call DataLinksManager.AcceptChanges(rows)
                bool bInCache = !droppedDrawings.Contains(nDwgId);
                PnPDataObj.PnPRowIdArray fixedRows = new PnPDataObj.PnPRowIdArray();
                PnPDataObj.PnPRowIdArray cachedRows = new PnPDataObj.PnPRowIdArray();
                foreach (var pair in regColumns)
                {
                  // Get the table
                  string tableName = pair.Key;
                  string tagColName = pair.Value;
                  if (this.CacheDatabase.Tables.Contains(tableName))
                  {
                    PnPDataObj.PnPTable regTable = this.CacheDatabase.Tables[tableName];
                    if (null != regTable && regTable.AllColumns.Contains(tagColName))
                    {
                      PnPDataObj.PnPRowIdArray acppIdRows = null;
                      // First we should do traslation of idRows to find those assocaited tables
                      // unfolded to caller objects... These are PipeLineGroup is col type Piping and company
                      // SignalLineGroup in col type of ProceOps and Company and P3dDrawingLineGroupRelationship

                      if (String.Compare(tableName, "PipeLineGroup", StringComparison.OrdinalIgnoreCase) == 0
                        && String.Compare(this.PartName, "PnID", StringComparison.OrdinalIgnoreCase) == 0)
                      {
                        // Lengras case, PipeLinesGroups are unfold to 3dp
                        PnPDataObj.PnPRowIdArray pl = this.DataLinksManager.SelectAcPpRowIds(nDwgId, "PipeLines");
                        int[] tmp = cache.RelationshipTypes["PipeLineGroupRelationship"]
                          .FindRelatedRows("PipeLine", pl, "PipeLineGroup");
                        if (null != tmp)
                        {
                          acppIdRows = new PnPDataObj.PnPRowIdArray(tmp);
                        }
                      }
                      else if (String.Compare(tableName, "SignalLineGroup", StringComparison.OrdinalIgnoreCase) == 0
                        && String.Compare(this.PartName, "PnID", StringComparison.OrdinalIgnoreCase) == 0)
                      {
                        // Lengras case a ProcessTag row associated to SignalLines need to look case for comuting
                        // the corresponding Eq, and for each found SignalLine find the related SignalLineGroup
                        PnPDataObj.PnPRowIdArray pl = this.DataLinksManager.SelectAcPpRowIds(nDwgId, "SignalLines");
                        int[] tmp = cache.RelationshipTypes["SignalLineGroupRelationship"]
                          .FindRelatedRows("SignalLine", pl, "SignalLineGroup");
                        if (null != tmp)
                        {
                          acppIdRows = new PnPDataObj.PnPRowIdArray(tmp);
                        }
                      }
                      else if (String.Compare(tableName, "P3dLineGroup", StringComparison.OrdinalIgnoreCase) == 0
                        && String.Compare(this.PartName, "Piping", StringComparison.OrdinalIgnoreCase) == 0)
                      {
                        // Piping case, a Consumption Table row for a 3d model
                        int[] tmp = cache.RelationshipTypes["P3dDrawingLineGroupRelationship"]
                          .FindRelatedRows(new KeyValuePair<string, int>("Drawing", nDwgId), "LineGroup");
                        if (null != tmp)
                        {
                          acppIdRows = new PnPDataObj.PnPRowIdArray(tmp);
                        }
                      }
                      else
                      {
                        acppIdRows = this.DataLinksManager.SelectAcPpRowIds(nDwgId, tableName);
                      }
                      if (null != acppIdRows)
                      {
                        // Only rows that have a tag and belong to this drawing's linked rows are
                        // checked.
                        foreach (var row in regTable.Select(String.Format("{0} is not null", tagColName), acppIdRows))
                        {
                          int rowId = row.RowId;
                          if (bInCache)
                          {
                            cachedRows.AddLast(rowId);
                          }
                          // Audit this row!
                          string tagValue = row[tagColName].ToString();
                          bool renamed = false;
                          string candidate = this.DataLinksManager.GetCandidateTag(tagRegistry, regTable.Name, tagColName, row.RowId, tagValue, ref renamed);
                          int rowIdInRegistry = this.DataLinksManager.FindRowByTag(tagRegistry, candidate);
                          // A duplicate exists when the registry maps the candidate tag to a
                          // different row. A row that finds itself, or finds nothing, is left
                          // alone.
                          if (rowIdInRegistry > 0 && rowIdInRegistry != rowId)
                          {
                            // The duplicate is flagged by appending "?". For example, a second
                            // "P-101" becomes "P-101?" and is committed with the other fixed rows.
                            row[tagColName] = String.Concat(tagValue, "?");
                            fixedRows.AddLast(row.RowId);
                            // Fire event...
                            PnPProjectAuditionEventArgs args = new PnPProjectAuditionEventArgs();
                            args.ObjectType = PnPAuditObjectType.eTag;
                            args.State = PnPAuditState.FixedErrors;
                            args.Name = tagValue;
                            // This data is only required by the PnPSample.inx but this trick should improve
                            // the non UI task of PnPAudit for example as the row id can be found directly...
                            args.CustomObjectValue = rowId;
                            cancelled = this.FireAuditEvent(args);
                          }
                        }
                      }
                    }
                  }
                }
                // Renamed rows are committed per drawing, before its cached rows are released.
                if (fixedRows.Count > 0)
                {
                  this.CacheDatabase.AcceptChanges(fixedRows);
                }
                if (bInCache)
                {
                  this.CacheDatabase.ReleaseRows(cachedRows);
                }

                // if is cloud... Only update the associated drawings!
                if (fixedRows.Count > 0)
                {
                  // Only drawings whose tags changed are checked out again. This time the call
                  // passes true for download.
                  if ( bIsCloud && ds.IsUnderDocumentControl(dwg))
                  {
                    var localfile = this.GetLocalResolvedFilePath(dwg);
                    var outResult = this.CheckoutDrawing(dwg, localfile, true, bShowProgress);
                    bool modified = outResult.Item1;
                    bool checkedout = outResult.Item2;
                    if (bInCache && (modified || checkedout))
                    {
                      // This drawing has been audited, lets write changes and checkin the drawing
                      this.ModifyDrawing(localfile);
                      // ... Checkin drawing!
                      if (modified && bAutoCheckin)
                      {
                        // We must check out and check in all those attached drawings
                        bool bTempOpened1 = false;
                        Database db = PnPProjectUtils.GetDatabase(localfile, out bTempOpened1);
                        // Associations can be read only when the file opens as a fresh database
                        // that this code owns. Otherwise the checkin is skipped.
                        if (db != null && bTempOpened1 == false)
                        {
                          // Get the associations of the drawing...
                          List<ProjectFileAssociation> assoc = this.GetAssociations(dwg, db);
                          db.Dispose();
                          this.CheckinDrawing(dwg, localfile, bShowProgress, assoc);
                        }
                      }
                    }
                  }
                }
              }
            }
          }
          finally
          {
            this.DataLinksManager.ResumeOperationOccuredEventHandling();
          }
          if (cancelled)
          {
            return CompressAuditError.eCancelled;
          }

          // As last step, audit the project acquisition mode.
          ret = this.AuditAcquisition();
        }
        catch (Exception e)
        {
          ProjectErrorOccurredEventArgs err = new ProjectErrorOccurredEventArgs(this, e.Message, e);
          this.FireErrorOccurred(err);
        }
        finally
        {
          // The mode is restored on every path, including early returns and errors.
          this.Mode = mode;
          this.DataLinksManager.AuditionEventOccurred -= new DataLinkManager.AuditionEventHandler(dlmAuditionEventOccurred);
        }
        return ret;
      }

      /// <summary>
      /// Item1 tells whether this call performed a checkout. Item2 tells whether the file was
      /// already checked out by the current user. A failed or refused checkout leaves both false.
      /// </summary>
      private Tuple<bool, bool> CheckoutDrawing(PnPProjectDrawing dwg, string localfile, bool bDownload, bool bShowProgress)
      {
        bool bModified = false;
        bool bCheckout = false;
        // ... check drawing out from SharePoint document service
        // ... if it fails -if due outdate or other reasons- continue!
        DocumentServer ds = this.OwnerPlantProject.DocumentService;
        DocFile df = ds.GetDocFile(dwg);
        if (df != null && df.CheckedOut)
        {
          // check out by someone else, return false to avoid checkin issues
          bCheckout = ds.CheckedOutByMe(dwg);
          if (!bCheckout)
          {
            PnPProjectAuditionEventArgs args = new PnPProjectAuditionEventArgs();
            args.ObjectType = PnPAuditObjectType.eProjectDrawing;
            args.Name = localfile;
            args.DrawingStatus = DrawingAuditStatus.eDrawingCheckedOutByOther;
            FireAuditEvent(args);
          }
        }
        else
        {
          DownloadProgressEventArgs e = new CheckoutProgressEventArgs();
          try
          {
            if (bShowProgress)
            {
              this.OwnerPlantProject.FireShowDownloadProgress(e);
            }
            // ... check the drawing out and report to the taskpane!
            PnPProjectAuditionEventArgs args = new PnPProjectAuditionEventArgs();
            args.ObjectType = PnPAuditObjectType.eProjectDrawing;
            args.Name = localfile;
            args.DrawingStatus = DrawingAuditStatus.eDrawingCheckingOut;
            this.FireAuditEvent(args);
            PnPSyncConflicts unresolvedConflicts;
            ds.CheckOut(dwg, string.Empty, bDownload, null, out unresolvedConflicts);
            // This is set only if CheckOut did not throw. Any failure is reported as checkout
            // failed, and the audit goes on with the next drawing.
            bModified = true;
          }
          catch
          {
            // CheckOut raises
            // ArgumentNullException and InvalidOperationException
            PnPProjectAuditionEventArgs args = new PnPProjectAuditionEventArgs();
            args.ObjectType = PnPAuditObjectType.eProjectDrawing;
            args.Name = localfile;
            args.DrawingStatus = DrawingAuditStatus.eDrawingCheckOutFailed;
            FireAuditEvent(args);
          }
          finally
          {
            // The progress display is hidden on every path, matching the show above.
            if (bShowProgress)
            {
              this.OwnerPlantProject.FireHideDownloadProgress(e);
            }
          }
        }
        return new Tuple<bool, bool>(bModified, bCheckout);
      }

      /// <summary>
      /// Setting the last write time to now marks the local file as changed, so the following
      /// checkin uploads it.
      /// </summary>
      private void ModifyDrawing(string localfile)
      {
        // ... force the drawing to be modified, by changing the write-time
        FileAttributes attribs = FileAttributes.Normal;
        bool roAttribute = false;
        try
        {
          // check if the file has the readonly attribute set
          // and remove it temporarily for modifying the LastWriteTime
          attribs = File.GetAttributes(localfile);
          if ((attribs & FileAttributes.ReadOnly) != 0)
          {
            // The read-only flag is cleared only for as long as the write time is being set. The
            // original attributes are put back in finally.
            File.SetAttributes(localfile, attribs & ~FileAttributes.ReadOnly);
            roAttribute = true;
          }

          // change the last write time
          // we use UtcNow here because the checkin function on the
          // PnPServer compares it against LastWriteTimeUtc
          DateTime lastWriteTimeUtc = DateTime.UtcNow;
          // UtcNow is passed to SetLastWriteTime, which takes local time. The stored time
          // therefore shifts by the UTC offset.
          File.SetLastWriteTime(localfile, lastWriteTimeUtc);
        }
        catch
        {
        }
        finally
        {
          // reset the readonly attribute on the file that was cached
          // from the server if it was set when we checked out the drawing
          if (roAttribute)
          {
            File.SetAttributes(localfile, attribs);
          }
        }
      }

      /// <summary>
      /// This returns true only if CheckIn did not throw. A failure is reported as an audit event,
      /// not thrown.
      /// </summary>
      private bool CheckinDrawing(PnPProjectDrawing dwg, string localfile, bool bShowProgress, List<ProjectFileAssociation> associations)
      {
        bool bUpdated = false;
        DocumentServer ds = this.OwnerPlantProject.DocumentService;
        DownloadProgressEventArgs e = new CheckinProgressEventArgs();
        try
        {
          if (bShowProgress)
          {
            this.OwnerPlantProject.FireShowDownloadProgress(e);
          }
          // ... checkin the drawing and report to the taskpane!
          PnPProjectAuditionEventArgs args = new PnPProjectAuditionEventArgs();
          args.ObjectType = PnPAuditObjectType.eProjectDrawing;
          args.Name = localfile;
          args.DrawingStatus = DrawingAuditStatus.eDrawingCheckingIn;
          this.FireAuditEvent(args);
          PnPSyncConflicts conflicts;
          ds.CheckIn(dwg, string.Empty, false, null, associations, out conflicts);
          bUpdated = true;
        }
        catch
        {
          // CheckIn raises
          // ArgumentNullException and InvalidOperationException
          PnPProjectAuditionEventArgs args = new PnPProjectAuditionEventArgs();
          args.ObjectType = PnPAuditObjectType.eProjectDrawing;
          args.Name = localfile;
          args.DrawingStatus = DrawingAuditStatus.eDrawingCheckInFailed;
          FireAuditEvent(args);
        }
        finally
        {
          if (bShowProgress)
          {
            this.OwnerPlantProject.FireHideDownloadProgress(e);
          }
        }
        return bUpdated;
      }

      /// <summary>
      /// The base audit only checks for a data-links manager. Derived classes can override it to
      /// check their acquisition columns.
      /// </summary>
      protected virtual CompressAuditError AuditAcquisition()
      {
        if (null == this.DataLinksManager)
        {
          return CompressAuditError.eAuditFailed;
        }
        return CompressAuditError.eOk;
      }

      /// <summary>
      /// Returns false, without changing anything, when the input is invalid, the length is not
      /// positive, or the column already exists. So repeated audits do not add duplicate columns.
      /// </summary>
      private static bool AddColumnToTable(PnPDataObj.PnPTable table, string colName, Type colType, int colLen, KeyValuePair<string, string>[] attributes)
      {
        if (null == table || String.IsNullOrEmpty(colName) || 0 >= colLen)
        {
          return false;
        }
        if (table.AllColumns.Contains(colName))
        {
          return false;
        }
        PnPDataObj.PnPColumn newcol = new PnPDataObj.PnPColumn(colName, colType, colLen);
        table.Columns.Add(newcol);
        if (null != attributes)
        {
          foreach (var pair in attributes)
          {
            table.SetColumnAttribute(colName, pair.Key, pair.Value);
          }
        }
        return true;
      }

      /// <summary>
      /// Adds the hidden, read-only acquisition column to each listed table that exists. Tables
      /// missing from the database are skipped silently.
      /// </summary>
      protected CompressAuditError AuditAcquisitionModeColumn(string[] baseTables)
      {
        if (null == baseTables)
        {
          return CompressAuditError.eOk;
        }
        if (null == this.DataLinksManager)
        {
          return CompressAuditError.eAuditFailed;
        }
        var props = new KeyValuePair<string, string>[] {
          new KeyValuePair<string,string>("VALUE", ""),
          new KeyValuePair<string,string>("TYPE", "PnPStringType"),
          new KeyValuePair<string,string>(PnPDataObj.PnPDatabase.DisplayNameAttribute, "ACQUISITIONCOLUMN"),
          new KeyValuePair<string,string>("ISREADONLY", "true"),
          new KeyValuePair<string,string>("ISHIDDEN", "true"),
          new KeyValuePair<string,string>("ISREMOVABLE", "false"),
          new KeyValuePair<string,string>("ISNEWCREATION", "true"),
          new KeyValuePair<string,string>("DESCRIPTION", "System property which can not be removed")
        };
        // State
        CompressAuditError ret = CompressAuditError.eOk;
        // Lets ask the central DB
        PnPDataObj.PnPDatabase cacheDb = this.DataLinksManager.GetPnPDatabase();
        foreach (var tName in baseTables)
        {
          if (cacheDb.Tables.Contains(tName))
          {
            // Update taskpane state as "Processing" for tName table...
            PnPProjectAuditionEventArgs args = new PnPProjectAuditionEventArgs();
            args.ObjectType = PnPAuditObjectType.eAcquisition;
            args.Name = tName;
            args.State = PnPAuditState.Processing;
            this.FireAuditEvent(args);

            PnPDataObj.PnPTable table = cacheDb.Tables[tName];
            bool success = false;
            try
            {
              // A false result means the column already existed. That is reported as NotFixed, not
              // as a failure.
              success = AddColumnToTable(table, ACQUISITIONCOLUMN, typeof(string), 256, props);
            }
            catch
            {
              success = false;
              ret = CompressAuditError.eAuditFailed;
              args.State = PnPAuditState.Failed;
              this.FireAuditEvent(args);
              continue;
            }
            // Update taskpane state with information.
            args.State = success ? PnPAuditState.Processed : PnPAuditState.NotFixed;
            this.FireAuditEvent(args);
          }
        }
        try
        {
          // Schema changes are committed once for all tables. This runs even if a table failed
          // earlier.
          cacheDb.AcceptSchemaChanges();
        }
        catch
        {
          ret = CompressAuditError.eAuditFailed;
        }
        return ret;
      }

      /// <summary>
      /// Forwards data-links audit events. The drawing label takes priority over the tag registry
      /// label; when neither is set, the object type is left at its default.
      /// </summary>
      private void dlmAuditionEventOccurred(object sender, DataLinkManager.AuditionEventArgs e)
      {
        // Creare custom event and forward to all registered listener of plant project
        PnPProjectAuditionEventArgs args = new PnPProjectAuditionEventArgs();
        args.DataLinkManagerArgs = e;
        if (!string.IsNullOrEmpty(this.m_auditDrawingName))
        {
          args.ObjectType = PnPAuditObjectType.eDrawing;
          args.Name = this.m_auditDrawingName;
        }
        else if (!string.IsNullOrEmpty(this.m_auditTagRegistry))
        {
          args.ObjectType = PnPAuditObjectType.eTagRegistry;
          args.Name = this.m_auditTagRegistry;
        }
        args.RowsCount = this.m_auditRowCount;
        this.FireAuditEvent(args);
      }
      #region ... Audition Event related
      /// <remarks>
      //  <format type="text/markdown"><![CDATA[
      //  ## Remarks
      // A subscriber can add an audition event handler to receive callbacks as the audition is being done.
      // 
      // ]]></format>
      /// </remarks>
      public event PnPProjectAuditionEventHandler AuditEvents
      {
        add
        {
          // The handler is stored in a static field, so subscribers receive audit events from
          // every Project instance. They stay referenced until removed.
          s_auditEventHandler += value;
        }
        remove
        {
          s_auditEventHandler -= value;
        }
      }

      /// <summary>
      /// Returns the Cancel flag that subscribers set on args. With no subscribers, it never
      /// cancels.
      /// </summary>
      protected bool FireAuditEvent(PnPProjectAuditionEventArgs args)
      {
        if (null != s_auditEventHandler)
        {
          s_auditEventHandler(this, args);
          return args.Cancel;
        }
        return false;
      }
      #endregion
      #region ... Helper functions - Autogen properties
      [Browsable(false)]
      [EditorBrowsable(EditorBrowsableState.Never)]
      public bool CreateAutoGenPropertiesTable()
      {
        PnPDataObj.PnPDatabase cacheDb = this.DataLinksManager.GetPnPDatabase();
        var builtInschema = cacheDb.Tables[PnPDataObj.PnPDatabase.PnPBase];
        // The table is created only once. Returns false if it already exists, and then the
        // properties are not conveyed again.
        if (!cacheDb.Tables.Contains(Project.DWGAUTOGENTABLENAME))
        {
          // General fact is that have a column in 'PnPAutoGenProperties' acting as random Guid row identifier
          PnPDataObj.PnPTable newTable = new PnPDataObj.PnPTable(Project.DWGAUTOGENTABLENAME, builtInschema, false);
          PnPDataObj.PnPColumn col1 = new PnPDataObj.PnPColumn("PnPDrawingGuid", typeof(String), 255);
          newTable.Columns.Add(col1);
          PnPDataObj.PnPColumn col2 = new PnPDataObj.PnPColumn("Name", typeof(String), 255);
          newTable.Columns.Add(col2);
          PnPDataObj.PnPColumn col3 = new PnPDataObj.PnPColumn("Description", typeof(String), 255);
          newTable.Columns.Add(col3);
          PnPDataObj.PnPColumn col4 = new PnPDataObj.PnPColumn(DWGAUTOGENPROPDISPCOLUMN, typeof(String), 255);
          newTable.Columns.Add(col4);
          PnPDataObj.PnPColumn col5 = new PnPDataObj.PnPColumn(DWGAUTOGENPROPLASTUSEDCOLUMN, typeof(Int32), -1);
          newTable.Columns.Add(col5);
          PnPDataObj.PnPColumn col6 = new PnPDataObj.PnPColumn(DWGAUTOGENPROPINCCOLUMN, typeof(Int32), -1);
          newTable.Columns.Add(col6);

          // Add the table to the DB
          cacheDb.Tables.Add(newTable);

          // Create the index at DB
          StringCollection pnpAutoGenProIndexColumns = new StringCollection();
          // The index on PnPDrawingGuid supports per-drawing lookups such as SelectAutogenRows.
          pnpAutoGenProIndexColumns.Add("PnPDrawingGuid");
          PnPDataObj.PnPTableIndex pnpAutoGenProIndex = new PnPDataObj.PnPTableIndex(
            Project.DWGAUTOGENPROPIDXNAME,
            Project.DWGAUTOGENTABLENAME,
            pnpAutoGenProIndexColumns
            );
          cacheDb.CreateIndex(pnpAutoGenProIndex);
          ConveyAutogenPropertiesToDb();
          return true;
        }
        return false;
      }

      /// <summary>
      /// Removes autogen properties from database.
      /// </summary>
      /// <param name="sGuid">Drawing unique identifier.</param>
      public void RemoveDrawingAutogenProperties(string sGuid)
      {
        if (string.IsNullOrEmpty(sGuid))
        {
          return;
        }
        PnPDataObj.PnPDatabase cacheDb = this.DataLinksManager.GetPnPDatabase();
        PnPDataObj.PnPRowIdArray rows = new PnPDataObj.PnPRowIdArray();
        try
        {
          PnPDataObj.PnPRow[] toRemove = this.SelectAutogenRows(sGuid);
          if (null != toRemove && toRemove.Length > 0)
          {
            foreach (var r in toRemove)
            {
              rows.AddLast(r.RowId);
              r.Delete();
            }
            // Deleted rows are committed together. On failure, the collected rows are rejected so
            // a partial delete does not remain pending.
            cacheDb.AcceptChanges(rows, true);
          }
        }
        catch (Exception e)
        {
          cacheDb.RejectChanges(rows);
          ProjectErrorOccurredEventArgs err = new ProjectErrorOccurredEventArgs(this, e.Message, e);
          this.FireErrorOccurred(err);
        }
      }

      #endregion
    }
}
