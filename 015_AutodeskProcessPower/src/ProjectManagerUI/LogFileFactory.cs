/*
 * Writes synchronization conflict reports and project migration messages to time-stamped log files
 * in the user's Documents folder, and keeps the report text in memory for display. Conflict
 * dictionaries keyed by file, project, folder or string are first flattened into ConflictInfo
 * entries. ProcessDrawingMergeConflicts then renders each entry into one shared StreamWriter as
 * per-conflict lines, grouped counts and a footer. The factory instance keeps the last log path
 * and message, so AppendToLogFile does nothing until a create method has set a path. Two helper
 * methods inspect the same dictionaries to tell whether every conflict is a duplicated tag, or to
 * pull out the details of a single one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.DataLinks;

using PnPFile = Autodesk.ProcessPower.ProjectManager.PnPProjectFile;
using PnPFolder = Autodesk.ProcessPower.ProjectManager.PnPProjectFolder;
using PnPDLM = Autodesk.ProcessPower.DataLinks.DataLinksManager;
using PnPSyncConflict = Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict;
using PnPDrawingMergeHelper = Autodesk.ProcessPower.PnIdProjectParts.PnIdDrawingMergeConflictResolver;
using DocServerUtils = Autodesk.ProcessPower.ProjectManagerUI.DocumentServerUtils;
using DocServerException = Autodesk.ProcessPower.ProjectManager.DocumentServiceException;
using SyncConflictsResolution = Autodesk.ProcessPower.ProjectManager.SyncConflictsResolution;
using System.Windows.Forms;
using System.Collections;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    using PnPProject = Autodesk.ProcessPower.ProjectManager.Project; // inside the namespace: a namespace of this name would hide it at the top
    /// <summary>
    /// Carries the drawing document to synchronize; the parameterless constructor leaves
    /// DocumentToSync null.
    /// </summary>
    public class SyncDwgsEventArgs
    {
        Autodesk.AutoCAD.ApplicationServices.Document m_DocToSync;
        public Autodesk.AutoCAD.ApplicationServices.Document DocumentToSync { get { return m_DocToSync; } }
        public SyncDwgsEventArgs(Autodesk.AutoCAD.ApplicationServices.Document bDocToSync)
        {
            m_DocToSync = bDocToSync;
        }
        public SyncDwgsEventArgs()
        {
        }
    }

    /// <summary>
    /// Sorts tree nodes by their "orderKey" extended property, falling back to the node text when
    /// that property is null. Ordinal comparison is case-sensitive and independent of culture, so
    /// "Zeta" sorts before "alpha".
    /// </summary>
    class TreeViewSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            TreeNode tx = x as TreeNode;
            TreeNode ty = y as TreeNode;

            // A node with an order key and one without are compared key against text, so mixed
            // nodes interleave by those strings.
            string order = PrjMgrBaseUsrCtrl.GetTreeNodeExtendedProperty(tx, "orderKey");
            string oty = PrjMgrBaseUsrCtrl.GetTreeNodeExtendedProperty(ty, "orderKey");

            if (order == null)
                order = tx.Text;

            if (oty == null)
                oty = ty.Text;

            return (String.Compare(order, oty, StringComparison.Ordinal));
        }
    }

    public class LogFileFactory
    {
        /// <summary>
        /// Each format receives a timestamp in place of {0} when SetLogFilePath builds the full
        /// path.
        /// </summary>
        private const string DEDAULT_LOG_FILE_FORMAT = "Plant_Logfile_{0}.log";
        private const string SERVER_LOGFILE_FORMAT = "Server_DrawingMerge_{0}.log";
        // log file created for a process of migrate project operation initiated from client to web.
        private const string MIRGATE_PROJECT_LOGFILE_FORMAT = "Project_to_Vault_{0}.log";
        /// <summary>
        /// Empty until a create method runs. It keeps the path even after CreateLogFile deletes a
        /// file that recorded no issues.
        /// </summary>
        private string m_logFileName = string.Empty;
        /// <summary>
        /// Holds the displayable text of the last log: report sections plus a trailing timestamp
        /// for conflict logs, or the raw message for migration logs.
        /// </summary>
        private string m_msg = string.Empty;       

        public LogFileFactory()
        {
        }

        // Public acess methods
        public string LogFileName
        {
            get { return m_logFileName; }
        }

        public string Message
        {
            get { return m_msg; }
        }

        public string[] MessageByLine
        {
            get 
            { 
                // At each position the separators are tried in order, so "\r\n" splits on "\r" and
                // then on "\n", leaving an empty piece that RemoveEmptyEntries drops. For example
                // "a\r\nb\n\nc" gives ["a", "b", "c"], so blank lines are lost.
                return m_msg.Split(new string[] {"\r", "\n", "\r\n"}, StringSplitOptions.RemoveEmptyEntries); 
            }
        }
        /// <summary>
        /// Same as the two-argument overload with P360UI false, which selects the generic
        /// duplicated-tag wording.
        /// </summary>
        public int CreateLogFile(Dictionary<Object, PnPSyncConflicts> pfileConflictsDict)
        {
            return CreateLogFile(pfileConflictsDict, false);
        }

        /// <summary>
        /// Returns the total number of non-NOERROR conflicts written. It returns 0 both when there
        /// was nothing to report and when writing failed early, because CreateLogFile swallows
        /// exceptions.
        /// </summary>
        public int CreateLogFile(Dictionary<Object, PnPSyncConflicts> pfileConflictsDict, bool P360UI)
        {
            List<ConflictInfo> conflictsList = FlattenConflictsList(pfileConflictsDict);
            return CreateLogFile(conflictsList, P360UI);
        }

        /// <summary>
        /// Turns the dictionary into a list of name, owning project and conflicts per key. A null
        /// dictionary yields an empty list, and entries come out in the dictionary's enumeration
        /// order. The key's runtime type decides how the name and project are found. Project-part
        /// and string keys have no owner project, which later switches the report header to its
        /// phantom-content wording.
        /// </summary>
        public List<ConflictInfo> FlattenConflictsList(Dictionary<Object, PnPSyncConflicts> pfileConflictsDict)
        {
            List<ConflictInfo> conflictsList = new List<ConflictInfo>();

            ConflictInfo info;
            PnPFile pFile = null;
            PnPFolder pFolder = null;
            PnPProject prj = null;
            string ssFile = null;

            foreach (KeyValuePair<Object, PnPSyncConflicts> kvp in pfileConflictsDict == null ? new Dictionary<Object, PnPSyncConflicts>() : pfileConflictsDict) 
            {
                info = new ConflictInfo();
                if ((pFile = kvp.Key as PnPFile) != null)            
                {
                    // drawing merge
                    info.OwnerProject = pFile.OwnerProject;
                    info.Name = pFile.Name;
                }
                else if ((prj = kvp.Key as PnPProject) != null)
                {
                    // project includes
                    info.OwnerProject = prj;
                    info.Name = prj.PartName;
                }
                else if ((pFolder = kvp.Key as PnPFolder) != null)
                {
                    info.OwnerProject = pFolder.OwnerProject;
                    info.Name = pFolder.Name;
                }
                else if ((ssFile = kvp.Key as string) != null)
                {
                    // source phantom file lookup 
                    info.OwnerProject = null;
                    info.Name = ssFile; 
                }
                else
                {
                    // this is some type we don't know about so this 
                    // is bound to be an error 
                    info.OwnerProject = null;
                    // Unrecognized key types still keep their conflicts, so they are reported
                    // under the name "Error" and not dropped.
                    info.Name = "Error";
                }

                // Stored as given and may be null; ProcessDrawingMergeConflicts checks for null,
                // but the tag helpers below read Count directly.
                info.Conflict = kvp.Value;
           
                conflictsList.Add(info);
            }

            return conflictsList;
        }

        private void SetLogFilePath()
        {
            SetLogFilePath(DEDAULT_LOG_FILE_FORMAT);
        }

        /// <summary>
        /// Builds "&lt;Documents&gt;\&lt;format with timestamp&gt;". The timestamp uses hyphens in
        /// place of colons, so it is valid in a Windows file name, and it has one-second
        /// resolution. When the name already exists, the loop keeps rebuilding it from the current
        /// time until the second changes and the name is free.
        /// </summary>
        private void SetLogFilePath(string sLogFilePathFormat)
        {
            string sDir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string fileName = String.Format(sLogFilePathFormat, System.DateTime.Now.ToString("yyyy'-'MM'-'dd'T'HH'-'mm'-'ss"));
            m_logFileName = Path.Combine(sDir, fileName);

            while (File.Exists(m_logFileName))
                m_logFileName = Path.Combine(sDir, String.Format(sLogFilePathFormat, System.DateTime.Now.ToString("yyyy'-'MM'-'dd'T'HH'-'mm'-'ss")));
        }

        /// <summary>
        /// Writes a timestamp header and then one section per conflict entry. It sums each
        /// section's issue count and stores the combined section text, followed by the same
        /// timestamp, in m_msg. Any exception is swallowed, so the return value is the count
        /// reached before the failure. In that case m_msg keeps its previous value and a partial
        /// file may remain.
        /// </summary>
        private int CreateLogFile(List<ConflictInfo> conflictsList, bool P360UI)
        {
            int nIssues = 0;
            try
            {
                // Conflict logs use the server drawing-merge file name format.
                SetLogFilePath(SERVER_LOGFILE_FORMAT);
                string logMessages = string.Empty;

                System.DateTime now;
                using (StreamWriter streamWriter = new StreamWriter(m_logFileName, false, Encoding.UTF8))
                {
                    streamWriter.WriteLine("{0}", (now = DateTime.Now));
                    foreach (var info in conflictsList == null ? new List<ConflictInfo>() : conflictsList)
                    {
                        int nLocalIssues = 0;
                        // The same text goes both to the file and into logMessages. Entries are
                        // separated by a blank line in the message but not in the file.
                        logMessages += ProcessDrawingMergeConflicts(info.OwnerProject, info.Name, info.Conflict, streamWriter, out nLocalIssues, P360UI);
                        nIssues += nLocalIssues;
                        logMessages += Environment.NewLine;
                    }

                    m_msg = logMessages + (string.Format("{0}", now));
                    // The writer is closed before the delete because the open handle would make
                    // File.Delete fail. The using block's later Dispose on an already closed
                    // writer is harmless.
                    streamWriter.Close();
                    if (nIssues == 0)
                    {
                        //log file is empty remove it to avoid clutter.
                        File.Delete(m_logFileName);
                    }
                }
            }
            catch (Exception)
            {
                // do nothing for now. we may want to log an error here
            }
            return nIssues;
        }
       
        /// <summary>
        /// Appends one line to the most recent log path. If that file was deleted for having no
        /// issues, File.AppendText creates it again with just this line.
        /// </summary>
        public void AppendToLogFile(string msg)
        {
            if (string.IsNullOrEmpty(m_logFileName)) return;
            using (StreamWriter w = File.AppendText(m_logFileName))
            {
                w.WriteLine(msg);
            }
        }

        /// <summary>
        /// Writes a migration log as a timestamp followed by the message's non-empty lines. It uses
        /// UTF-16 (Encoding.Unicode), unlike the UTF-8 conflict logs. The message is stored in
        /// m_msg first because MessageByLine splits that field. Failures are swallowed.
        /// </summary>
        public void CreateLogFileDuringMigrateProject(string message)
        {
            try
            {
                SetLogFilePath(MIRGATE_PROJECT_LOGFILE_FORMAT);
                DateTime now;
                using (StreamWriter streamWriter = new StreamWriter(m_logFileName, false, Encoding.Unicode))
                {
                    streamWriter.WriteLine("{0}", (now = DateTime.Now));
                    m_msg = message;
                    foreach (string line in this.MessageByLine)
                    {
                        streamWriter.WriteLine(line);
                    }
                    streamWriter.Close();
                }
            }
            catch (Exception)
            {
                // do nothing for now. we may want to log an error here
            }
        }

        /// <summary>
        /// Returns false as soon as any conflict has a status other than a duplicated tag. A null
        /// or empty dictionary, or entries with no conflicts, yield true. The loop does not stop
        /// early, so a null Conflict list in a later entry is still read.
        /// </summary>
        public bool ContainsTagConflictsExclusively(Dictionary<object, PnPSyncConflicts> pfileConflictsDict)
        {
            List<ConflictInfo> conflictsList = FlattenConflictsList(pfileConflictsDict);

            bool bExclusive = true;

            if (conflictsList != null)
            {
                foreach (var info in conflictsList)
                {                    
                    for (int i = 0; i < info.Conflict.Count; i++)
                    {
                        if (info.Conflict[i].Status != PnPDLM.DLM_DUPLICATED_TAG)
                            bExclusive = false;
                    }
                }
            }

            return bExclusive;
        }

        /// <summary>
        /// Fills the ref arguments only when exactly one conflict exists across all entries and it
        /// is a duplicated tag. Reaching a second conflict returns false immediately, as does a
        /// first conflict with any other status. The ref values may already have been written by
        /// then.
        /// </summary>
        public bool GetSingleConflictDetails(Dictionary<object, PnPSyncConflicts> pfileConflictsDict, ref string drawingName, ref string oldTag, ref string newTag)
        {
            bool bFound = false;

            List<ConflictInfo> conflictsList = FlattenConflictsList(pfileConflictsDict);

            if (conflictsList != null)
            {
                foreach (var info in conflictsList)
                {

                    for (int i = 0; i < info.Conflict.Count; i++)
                    {
                        // bFound counts conflicts, not matches: the second conflict seen triggers
                        // the false return, whatever its status.
                        if (!bFound)
                        {
                            bFound = true;
                        }
                        else
                        {
                            return false;
                        }

                        PnPSyncConflict syncerr = info.Conflict[i];
                        if (syncerr.Status != PnPDLM.DLM_DUPLICATED_TAG)
                        {
                            return false;
                        }

                        drawingName = info.Name;
                        TagConflictData tagInfo = syncerr.Data as TagConflictData;
                        if (tagInfo != null)
                        {
                            newTag = tagInfo.TagValue;
                            // The old tag is the new tag with any trailing '?' characters removed;
                            // for example "P-101??" gives "P-101".
                            oldTag = newTag.TrimEnd('?');
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes one drawing's section: a header, one line per reportable conflict, then grouped
        /// summaries and a footer with the issue count. It returns the same lines joined with
        /// newlines. nIssues counts every status other than SYNC_NOERROR, including statuses that
        /// produce no line here. The footer total can therefore be higher than the number of lines
        /// shown.
        /// </summary>
        private string ProcessDrawingMergeConflicts(PnPProject prj, string dwgname, PnPSyncConflicts conflicts, StreamWriter logfile, out int nIssues, bool P360UI)
        {
            PnPDLM lookupsMgr = null;
            PnPDatabase pnpDb = null;
            if (prj != null)
            {
                lookupsMgr = prj.DataLinksManager;
            }

            if (lookupsMgr != null)
            {
                // pnpDb stays null when there is no project or no DataLinksManager.
                // MakeOPCIdForLogFile then falls back to raw GUIDs.
                pnpDb = lookupsMgr.GetPnPDatabase();
            }

            // these are the things we are going to have counts on
            Dictionary<string, int> noTableIssues = new Dictionary<string, int>();  // issues where we don't have the table
            Dictionary<string, int> noColIssues = new Dictionary<string, int>();    // issues where we don't have the table column
            int nRelationIssues = 0;                                                // issues where we don't have a row
            nIssues = 0;

            string logMsg = null;
            string logMsgAll = string.Empty;
            if (prj != null)
            {
                logMsg = string.Format(LocalResources.IDS_SYNC_LOG_HEADER, dwgname);
            }
            else
            {
                // A null project means the entry came from a string or unknown key, so a header
                // that does not depend on project context is used.
                logMsg = string.Format(LocalResources.IDS_SYNC_LOG_HEADER2, dwgname); // to handle phantom content
            }
            // A newline is added to the in-memory text only after a non-empty message, while the
            // file always gets a full line from WriteLine.
            logMsgAll += logMsg + string.Format("{0}", (string.IsNullOrEmpty(logMsg) ? string.Empty : Environment.NewLine));

            logfile.WriteLine(logMsg);

            if (conflicts != null)
            {
                for (int errIdx = 0; errIdx < conflicts.Count; ++errIdx)
                {
                    PnPSyncConflict conflict = conflicts[errIdx];
                    // Reset so that statuses without a dedicated branch, or grouped ones, write
                    // nothing here.
                    logMsg = null;
                    if (conflict.Status != PnPSyncConflict.SYNC_NOERROR)
                    {
                        nIssues++;

                        // these conflicts need to be counted
                        if (conflict.Status == PnPSyncConflict.SYNC_ERROR)
                        {
                            // The exception chain is flattened into one newline-separated text,
                            // outermost message first. For example, an outer exception wrapping
                            // one inner exception gives two lines.
                            Exception ex = conflict.Error;
                            if (ex != null)
                            {
                                StringBuilder errStr = new StringBuilder(256);
                                while (ex != null)
                                {
                                    if (errStr.Length > 0)
                                    {
                                        errStr.Append(Environment.NewLine);
                                    }

                                    string message = null;
                                    // A DocServerException ends the walk. Its text comes from
                                    // DocumentExceptionMessage, and its inner exceptions are not
                                    // visited separately.
                                    if (ex is DocServerException)
                                    {
                                        message = DocServerUtils.DocumentExceptionMessage(ex, false);
                                        ex = null;
                                    }
                                    else
                                    {
                                        message = ex.Message;
                                        ex = ex.InnerException;
                                    }

                                    if (message != null)
                                    {
                                        errStr.Append(message);
                                    }
                                }

                                // An SYNC_ERROR conflict with a null Error still counts as an
                                // issue but writes no line.
                                logMsg = string.Format(LocalResources.IDS_SYNC_LOG_EXCEPTION, errStr.ToString());
                            }
                        }
                        else if (conflict.Status == PnPSyncConflict.SYNC_ERROR_NOCOLUMN)
                        {
                            // this key identifies Column that the client has but the server
                            // has deleted
                            string colName = conflict.Data as string;
                            // Missing or empty column names are grouped under "?". For example,
                            // two conflicts naming column "Size" and one without data end up as
                            // {"Size": 2, "?": 1}.
                            string sKey = (!string.IsNullOrEmpty(colName)) ? colName : "?";
                            int nCount = 0;
                            // On a miss TryGetValue sets nCount to 0, so the first occurrence
                            // stores 1.
                            noColIssues.TryGetValue(sKey, out nCount);
                            nCount++;
                            noColIssues[sKey] = nCount;
                        }
                        else if (conflict.Status == PnPSyncConflict.SYNC_ERROR_NOTABLE)
                        {
                            // this key identifies table that the client has but the server
                            // has deleted
                            string tableName = conflict.Data as string;
                            string sKey = (!string.IsNullOrEmpty(tableName)) ? tableName : "?";
                            int nCount = 0;
                            noTableIssues.TryGetValue(sKey, out nCount);
                            nCount++;
                            noTableIssues[sKey] = nCount;
                        }
                        else if (conflict.Status == PnPSyncConflict.SYNC_ERROR_NOROWFORRELATIONSHIP)
                        {
                            // this key identifies row that the client has but the server
                            // has deleted
                            nRelationIssues++;
                        }
                        else if (conflict.Status == PnPDLM.DLM_DUPLICATED_TAG)
                        {
                            TagConflictData data = conflict.Data as TagConflictData;
                            //rename instrument and tag number match another instrument. tag number
                            if (P360UI && data != null && !string.IsNullOrEmpty(data.TagValue))
                                logMsg = string.Format(LocalResources.IDS_SYNC_DUPLICATED_TAG_SERVERPROJECT, data.TagValue);
                            else
                            {
                                logMsg = string.Format(LocalResources.IDS_SYNC_DUPLICATED_TAG, (data != null ? data.ToString() : string.Empty));
                                // A tag data Status of exactly 1 adds the overridden-tag text on a
                                // new line inside the same message.
                                if (data != null && data.Status == 1)
                                    logMsg = logMsg + "\n" + LocalResources.IDS_SYNC_OVERRIDDEN_TAG;
                            }
                        }
                        else if(conflict.Status == PnPDrawingMergeHelper.PNID_SYNC_NO_MATCHING_OPC)
                        {                            
                            // The three off-page-connector statuses and the placeholder status
                            // share the same identifier text and differ only in the resource
                            // string.
                            string sMsg = MakeOPCIdForLogFile(pnpDb, conflict);
                            logMsg = string.Format(LocalResources.IDS_SYNC_NOMATCHING_OPC,sMsg);
                        }
                        else if(conflict.Status == PnPDrawingMergeHelper.PNID_SYNC_OFFPAGE_BROKEN1)
                        {
                            string sMsg = MakeOPCIdForLogFile(pnpDb, conflict);
                            logMsg = string.Format(LocalResources.IDS_SYNC_BROKEN_OPC_1, sMsg);
                        }
                        else  if(conflict.Status == PnPDrawingMergeHelper.PNID_SYNC_OFFPAGE_BROKEN2)
                        {
                            string sMsg = MakeOPCIdForLogFile(pnpDb, conflict);
                            logMsg = string.Format(LocalResources.IDS_SYNC_BROKEN_OPC_2, sMsg);
                        }
                        else if (conflict.Status == PnPDrawingMergeHelper.PNID_SYNC_PLACEHOLDER_OPC)
                        {
                            string sMsg = MakeOPCIdForLogFile(pnpDb, conflict);
                            logMsg = string.Format(LocalResources.IDS_SYNC_PLACEHOLDER_OPC, sMsg);
                        }
                        else if (conflict.Status == SyncConflictsResolution.DOCUMENT_SYNC_SERVER_FILE_EXITS)
                        {
                            // The four document-sync statuses put the conflict's Data object
                            // straight into the message.
                            logMsg = string.Format(LocalResources.IDS_SYNC_DOC_SERVER_FILE_EXISTS, conflict.Data);
                        }
                        else if (conflict.Status == SyncConflictsResolution.DOCUMENT_SYNC_LOCAL_FILE_EXITS)
                        {
                            logMsg = string.Format(LocalResources.IDS_SYNC_DOC_LOCAL_FILE_EXISTS, conflict.Data);
                        }
                        else if (conflict.Status == SyncConflictsResolution.DOCUMENT_SYNC_LOCAL_FILE_RENAMED)
                        {
                            logMsg = string.Format(LocalResources.IDS_SYNC_DOC_LOCAL_FILE_RENAMED, conflict.Data);
                        }
                        else if (conflict.Status == SyncConflictsResolution.DOCUMENT_SYNC_LOCAL_FILE_RENAME_FAILED)
                        {
                            logMsg = string.Format(LocalResources.IDS_SYNC_DOC_LOCAL_FILE_RENAME_FAILED, conflict.Data);
                        }
                        
                        if (logMsg != null)
                        {
                            logMsgAll += logMsg + string.Format("{0}", (string.IsNullOrEmpty(logMsg) ? string.Empty : Environment.NewLine));
                            logfile.WriteLine(logMsg);
                        }
                    }
                } // for end
            }

            // Grouped table and column summaries come after all individual lines, one line per
            // distinct name with its count.
            foreach (KeyValuePair<string, int> kvp in noTableIssues)
            {
                logMsg = string.Format(LocalResources.IDS_SYNC_LOG_NOTABLE, kvp.Key, kvp.Value);
                logMsgAll += logMsg + string.Format("{0}", (string.IsNullOrEmpty(logMsg) ? string.Empty : Environment.NewLine));
                logfile.WriteLine(logMsg);
            }
            foreach (KeyValuePair<string, int> kvp in noColIssues)
            {
                logMsg = string.Format(LocalResources.IDS_SYNC_LOG_NOCOLUMN, kvp.Key, kvp.Value);
                logMsgAll += logMsg + string.Format("{0}", (string.IsNullOrEmpty(logMsg) ? string.Empty : Environment.NewLine));
                logfile.WriteLine(logMsg);
            }
            if (nRelationIssues > 0)
            {
                logMsg = string.Format(LocalResources.IDS_SYNC_RELATIONSHIPNOTCREATED, nRelationIssues);
                logMsgAll += logMsg + string.Format("{0}", (string.IsNullOrEmpty(logMsg) ? string.Empty : Environment.NewLine));
                logfile.WriteLine(logMsg);
            }

            // The footer is written even when there are no conflicts, so every section ends with
            // an issue count, which may be zero.
            logMsg = string.Format(LocalResources.IDS_SYNC_LOG_FOOTER, nIssues);
            logMsgAll += logMsg + string.Format("{0}", (string.IsNullOrEmpty(logMsg) ? string.Empty : Environment.NewLine));
            logfile.WriteLine(logMsg);

            return logMsgAll;
        }

        /// <summary>
        /// Builds a readable identifier for an off-page connector conflict, preferring the
        /// server-side id. A server row found in the database gives "RowGuid: description; comment;
        /// connector number". A server id without a row gives its raw GUID, and a client id gives
        /// the client raw GUID. With neither, a fixed text is used.
        /// </summary>
        private string MakeOPCIdForLogFile(PnPDatabase db, PnPSyncConflict c)
        {
            PnPSyncDbId dbServerId = c.ServerSyncId as PnPSyncDbId;
            PnPSyncDbId dbClientId = c.ClientSyncId as PnPSyncDbId;
            string sMsg = string.Empty;

            if (dbServerId != null)
            {
                // extract some context info form the database
                PnPRow row = null;
                if (db != null)
                {
                    row = db.GetRow(dbServerId.RowId);
                }
                if (row != null)
                {
                    string description = string.Empty;
                    string comment = string.Empty;
                    string connectorNo = string.Empty;
                    // Each column read is guarded on its own, so a missing column or a value that
                    // is not a string leaves only that field empty, and the other fields still
                    // print.
                    try
                    {
                        description = (string)row["Description"];
                    } catch { 
                    }
                    try
                    {
                        comment = (string)row["Comment"];
                    }
                    catch
                    {
                    }
                    try
                    {
                        connectorNo = (string)row["ConnectorNumber"];
                    }
                    catch
                    {
                    }

                    sMsg = string.Format("{0}: {1}; {2}; {3}", row.RowGuid, description, comment, connectorNo);
                }
                else 
                {
                    sMsg = string.Format("{0}", dbServerId.RawGuid);
                }
            }
            else if (dbClientId != null)
            {
                // do the best we can here
                sMsg = string.Format("{0}", dbClientId.RawGuid);
            }
            else
            {
                sMsg = "Unidentified Off Page Connector";
            }

            return sMsg;
        }
        /// <summary>
        /// A value type pairing one conflict list with a display name and owning project.
        /// OwnerProject is null for string and unknown keys.
        /// </summary>
        public struct ConflictInfo
        {
            public PnPProject OwnerProject;
            public string Name;
            public PnPSyncConflicts Conflict;
        }
    }
}
