/*
 * Holds the document server's shared helpers: a per-project loop over head-revision download, the
 * mapping of caught exceptions to DocumentServiceException codes, and file operations that clear
 * the read-only attribute before writing, copying, deleting or retiming a file. It also keeps the
 * small "V-file" records, fixed-width text of two checksums and two times, stored in a subfolder
 * beside each file and written and parsed at matching offsets. Further helpers turn a SQL
 * connection string into a PnPDatabaseLink and find, download if changed, and load the master
 * database link file. The rest read or write values in a project item's drawings-table row, taken
 * from the local project database or from the master part database as a flag selects.
 * GetMasterDatabaseLink sends its failures to HandleError, which throws on every path.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using File = System.IO.File;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Forms.Components;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;
using Autodesk.ProcessPower.PnPLib.PnPExceptions;
using Autodesk.ProcessPower.PnPLib.PnPProjectManager;
using Autodesk.ProcessPower.PnPLib.Variables;
using Autodesk.ProcessPower.VaultService.Properties;
using Microsoft.Data.SqlClient;
using Autodesk.ProcessPower.PnPLib;
using System.Runtime.InteropServices;
using System.Net;
using System.Xml.Serialization;
using Autodesk.ProcessPower.PnPLib.PnPAutoCAD;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Databases;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.Diagnostics.LogManager;
using Autodesk.ProcessPower.PnPLib.PnPLog.PnPLogRules;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using static Autodesk.ProcessPower.ProjectManager.DocFilesLinkSpecifics;

namespace Autodesk.ProcessPower.VaultService
{
    #region VaultDocumentServer class

    public partial class VaultDocumentServer : DocumentServer, IDisposable
    {
        #region Public Methods

        /// <summary>
        /// Runs the single-project overload once per project, in array order, passing the same
        /// token to each, and stores the conflicts it reports under that project. An empty array
        /// gives an empty dictionary, and an exception from any project ends the loop at that
        /// point.
        /// </summary>
        public void DownloadHeadRevision(Project[] prjs, bool bFoldersOnly, bool bCreateFiles, SyncHandler syncHandler, out Dictionary<Project, PnPSyncConflicts> conflicts, CancellationToken ct = new CancellationToken())
        {
            // Created before the loop, so the out parameter holds an empty dictionary even when
            // prjs is empty.
            conflicts = new Dictionary<Project, PnPSyncConflicts>();

            foreach (Project prj in prjs)
            {
                PnPSyncConflicts c = null;
                DownloadHeadRevision(prj, bFoldersOnly, bCreateFiles, syncHandler, out c, ct);
                // Indexer assignment rather than Add, so a project listed twice keeps the result
                // of its last run instead of throwing.
                conflicts[prj] = c;
            }
        }

        #endregion //Public Methods

        #region Private methods

        /// <summary>
        /// Polls the task every 200 ms and pumps the Windows Forms message queue between polls, so
        /// a caller on the UI thread keeps repainting and handling input while it waits. UI events
        /// can therefore run inside this loop. task.Result then returns the value, or throws an
        /// AggregateException wrapping the task's failure or cancellation.
        /// </summary>
        private T NonBlockingWait<T>(Task<T> task)
        {
            while (!task.IsCompleted)
            {
                Thread.Sleep(200);
                Application.DoEvents();
            }
            return task.Result;
        }

        private static string GetErrorCodeString(Exception e)
        {
            return null;
        }

        /// <summary>
        /// Uses Unkown as the fallback code for any exception that no rule in the full overload
        /// maps.
        /// </summary>
        private void HandleError(Exception e)
        {
            HandleError(e, ErrorCode.Unkown);
        }

        /// <summary>
        /// Turns e into a DocumentServiceException and throws on every path. The checks run in a
        /// fixed order. First come severe SQL errors anywhere in the inner chain, then a top-level
        /// WebException, then an existing DocumentServiceException passed on as is. Data-link and
        /// PnP database codes follow, then Vault service error codes. Any other exception type, and
        /// any code no rule matches, ends as suggestedCode.
        /// </summary>
        private void HandleError(Exception e, ErrorCode suggestedCode)
        {
            Exception curEx = e;

            // Walks the whole InnerException chain, so a severe SQL error wrapped several layers
            // deep takes precedence over every later check.
            while (curEx != null)
            {
                // Class is the SQL Server severity level: 20 and above pass this test, while 19
                // and below fall through to the later checks.
                if (curEx is SqlException && (curEx as SqlException).Class > 19)
                {
                    //Assert that this is a severe Microsoft SQL Server error.
                    //Safest thing to do here is sign out.
                    try { SignOut(); }
                    catch {/*eat up everything */ }
                    // Wraps the original e, not the SqlException found in the chain, so the caller
                    // keeps the full chain.
                    throw new DocumentServiceException(ErrorCode.DatabaseInaccessible, e);
                }

                curEx = curEx.InnerException;
            }

            // Only the top-level exception is tested here, unlike the SQL walk above, so a
            // WebException nested inside another exception does not reach this branch.
            if (e is System.Net.WebException)
            {
                // Sign-out errors are swallowed so that the communication error, not a secondary
                // one, is what reaches the caller.
                try { SignOut(); }
                catch {/*eat up everything */ }
                throw new DocumentServiceException(ErrorCode.ServerCommunication, e);
            }

            // Already mapped, so it is passed on without a second wrapper.
            if (e is DocumentServiceException)
                throw e;

            //this is if we face a SQL Timeout exception when acting on the local project database link.
            if (e is Autodesk.ProcessPower.DataLinks.DLException)
            {
                Autodesk.ProcessPower.DataLinks.DLException dle = e as Autodesk.ProcessPower.DataLinks.DLException;
                // Only the timeout and general-failure codes are mapped; any other data-link code
                // falls through to the later checks.
                if (dle.ErrorCode == Autodesk.ProcessPower.DataLinks.DLStatus.DLES_CONNECTION_TIMEOUT)
                {
                    throw new DocumentServiceException(ErrorCode.TransactionTimeExpired, e);
                }
                else if (dle.ErrorCode == Autodesk.ProcessPower.DataLinks.DLStatus.DLES_FAIL)
                {
                    throw new DocumentServiceException(ErrorCode.DatabaseInaccessible, e);
                }
            }
            
            if (e is Autodesk.ProcessPower.DataObjects.PnPException)
            {
                Autodesk.ProcessPower.DataObjects.PnPException pnpe = e as Autodesk.ProcessPower.DataObjects.PnPException;
                // A general failure is treated as the database being unreachable, while the two
                // connection-open codes below are reported as a permissions problem.
                if (pnpe.ErrorCode == Autodesk.ProcessPower.DataObjects.PnPCompletionStatus.PnPES_FAIL)
                {
                    throw new DocumentServiceException(ErrorCode.DatabaseInaccessible, e);
                }
                else if (pnpe.ErrorCode == Autodesk.ProcessPower.DataObjects.PnPCompletionStatus.PnPES_CONNECTION_FAKE_SUCCESSIVE_OPENS || pnpe.ErrorCode == Autodesk.ProcessPower.DataObjects.PnPCompletionStatus.PnPES_DATABASE_CONNECTION_OPEN_FAILED)
                {
                    throw new DocumentServiceException(ErrorCode.DatabasePermissions, e);
                }
            }

            long errocode = -1;
            List<int> restrictions = new List<int>();
            // From here on only Vault service errors are mapped by their code; every other
            // exception type leaves through the else branch with suggestedCode.
            if (e is VaultServiceErrorException)
            {
                VaultServiceErrorException vse = e as VaultServiceErrorException;

                errocode = vse.ErrorCode;
                // Restrictions may be null; the list then stays empty and the restriction block
                // below is skipped.
                if (vse.Restrictions != null)
                {
                    foreach (VaultServiceErrorException.Restriction r in vse.Restrictions)
                    {
                        restrictions.Add(r.Code);
                    }
                }
            }
            else
            {
                throw new DocumentServiceException(suggestedCode, e);
            }

            // For these two codes the restriction list decides the path. With at least one
            // restriction the method throws suggestedCode here. With none, the switch below
            // matches no case and also yields suggestedCode.
            if (errocode == 1387 || errocode == 1092)
            {
                if (restrictions.Count > 0)
                {
                    string smg = string.Empty;
                    foreach (int restr in restrictions)
                    {
                        // A 1001 restriction replaces e, so the thrown exception wraps a
                        // DocumentMissingInVault exception instead of the service error. When
                        // several restrictions are listed, any 1001 among them has this effect.
                        if (restr == 1001)
                        {
                            //File is missing.
                            //Missing file content in the Vault. One can encounter this during Get Latest when the file with its head revision from the database has no revision.
                            e = new DocumentServiceException(ErrorCode.DocumentMissingInVault);
                        }
                        smg += "Restriction Code = " + restr.ToString() + Environment.NewLine;
                    }

                    throw new DocumentServiceException(suggestedCode, e);
                }
            }

            //Anything unaccounted for remains at suggestedCode.
            switch (errocode)
            {
                case 303:
                    //Invalid login
                    throw new DocumentServiceException(ErrorCode.InvalidCredentials, e);

                case 319:
                    //Out of license.
                    throw new DocumentServiceException(ErrorCode.NotLicensed, e);

                case 321:
                    throw new DocumentServiceException(ErrorCode.WrongServerVersion, e);

                case 322:
                    throw new DocumentServiceException(ErrorCode.WrongClientVersion, e);

                case 1000:
                    //Access is denied.
                    throw new DocumentServiceException(ErrorCode.Unauthorized, e);

                case 1008:
                    //Object already exists.
                    throw new DocumentServiceException(ErrorCode.ObjectAlreadyExists, e);

                case 1011:
                    //Object was not found.
                    throw new DocumentServiceException(ErrorCode.ObjectNotFound, e);

                case 1013:
                    //Object is checked out.
                    throw new DocumentServiceException(ErrorCode.ObjectCheckedOut, e);

                case 1021:
                    //The specified category could not be found.
                    throw new DocumentServiceException(ErrorCode.CategoryNotFound, e);

                case 1024:
                    //The folder could not be found or has been moved or deleted.
                    throw new DocumentServiceException(ErrorCode.FolderNotFound, e);

                case 1028:
                    //We have an object that is not checked in.
                    throw new DocumentServiceException(ErrorCode.ObjectNotCheckedIn, e);

                case 1043:
                    //Object was reserved by someone else.
                    throw new DocumentServiceException(ErrorCode.ObjectReservedBySomeone, e);

                case 1078:
                    //Folder already exists.
                    throw new DocumentServiceException(ErrorCode.FolderAlreadyExists, e);

                // Any code not listed above ends here, including 1387 or 1092 when they carry no
                // restrictions.
                default:
                    throw new DocumentServiceException(suggestedCode, e);
            }
        }

        internal void WriteLog(string msg)
        {
        }

        #endregion

        #region Vault filesystem utility methods

        /// <summary>
        /// Reads the whole file in 4096-byte chunks, opened with FileShare.ReadWrite so that a file
        /// another process has open for writing can still be read. The loop stops at the first
        /// chunk shorter than 4096 bytes, so a file whose size is an exact multiple of 4096 ends
        /// with one extra empty read. An empty file gives an empty array, and open or read errors
        /// reach the caller.
        /// </summary>
        static byte[] ReadAllBytes(string fname)
        {
            byte[]? res = new byte[0];

            try
            {
                MemoryStream? mem = null;
                using (FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        byte[] byteArray;
                        do
                        {
                            byteArray = br.ReadBytes(4096);
                            if (mem == null)
                            {
                                //create with smaller capacity if first read was smaller than initial capacity
                                int cap2 = byteArray.Length;
                                // Example: a 1000-byte file gets a stream of exactly 1000 bytes. A
                                // full first chunk means more data may follow, so 5120 bytes are
                                // reserved and the stream grows from there.
                                if (byteArray.Length == 4096) cap2 = 5120;
                                mem = new MemoryStream(cap2); //big streams will auto-grow on demand
                            }
                            mem.Write(byteArray, 0, byteArray.Length);
                        } while (byteArray.Length >= 4096);
                    }
                }

                if (mem != null)
                {
                    res = mem.ToArray();
                    mem.Dispose();
                }
            }
            catch (Exception)
            { //fail
                throw;
            }

            return res;
        }

        /// <summary>
        /// Returns true for any failure to open the file read-write, not only for the read-only
        /// attribute. A missing file, a lock held by a process that denies sharing, or missing
        /// permissions also give true. The probe stream is closed again at once.
        /// </summary>
        internal static bool IsFileReadOnly(string fname) //try to open for writing
        {
            try
            {
                using (new FileStream(fname, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite)) //try to open for overwrite (get file lock)
                {
                    return false; //it can be opened for writing
                }
            }
            catch
            { //unable to open (at least one reason is that it's read-only attrib set!)
            }
            return true;
        }

        /// <summary>
        /// Changes only the ReadOnly bit and keeps every other attribute. Returns the attributes as
        /// written, or null when the file does not exist.
        /// </summary>
        internal static FileAttributes? SetFileReadOnly(string dstPath, bool bReadOnly)
        {
            if (!File.Exists(dstPath)) return null; //no file, exit

            FileAttributes fa = File.GetAttributes(dstPath);
            if (bReadOnly)
                fa |= FileAttributes.ReadOnly;
            else
                fa &= ~FileAttributes.ReadOnly;

            File.SetAttributes(dstPath, fa);
            return fa;
        }

        /// <summary>
        /// Clears read-only on an existing target, creates the parent folder if needed and writes
        /// the bytes, replacing any earlier content. The value put back in finally is what
        /// SetFileReadOnly returned, which already lacks ReadOnly, so an existing target ends up
        /// writable. A newly created file is set to Normal.
        /// </summary>
        internal static void WriteBytesToFile(string destPath, ByteArray bytes)
        {
            FileAttributes? origFa = FileAttributes.Normal; //initialize with something real
            if (File.Exists(destPath))
            {
                origFa = SetFileReadOnly(destPath, false);
            }

            try
            {
                string localDir = Path.GetDirectoryName(destPath);
                if (!System.IO.Directory.Exists(localDir))
                {
                    System.IO.Directory.CreateDirectory(localDir);
                }

                System.IO.File.WriteAllBytes(destPath, bytes.Bytes);
            }
            finally
            {
                // Existence is checked again because a failed write may have left no file.
                if (File.Exists(destPath) && origFa.HasValue)
                    File.SetAttributes(destPath, origFa.Value);
            }
        }

        //==================================================
        // check sums to determine if files are identical , "V-files"

        internal static void WriteVFile(string filePath, long origChkSum, DateTime modTime, DateTime crtTime, long resChkSum)
        {
            // Writes a fixed-width record of 66 characters: the original checksum in 10 columns,
            // the modification and creation times in 23 columns each, and the result checksum in
            // 10 columns. These match the offsets that ReadVFile parses. Example: origChkSum 12345
            // is written as a space followed by 000012345. A value needing more than ten
            // characters widens its field and shifts every later offset. The fff specifier always
            // writes three millisecond digits. Any failure is swallowed, so callers cannot tell
            // whether the record was written.
            if (string.IsNullOrEmpty(filePath)) return;

            try
            {
                //0....my orig check-sum(10)
                //10..modTime(23) ISO 8601 UTC format with milliseconds (if the value is DateTimeKind.Unspecified such as here, milliseconds are NOT displayed)
                //33..crtTime(23) same format
                //56..my result check-sum(10)
                string checkSum = string.Format("{0,10:D9}{1,23:yyyy-MM-dd HH:mm:ss.fff}{2,23:yyyy-MM-dd HH:mm:ss.fff}{3,10:D9}",
                    origChkSum, modTime, crtTime, resChkSum);

                string vFile = MakeVFileName(filePath); //mask with V

                //create folder "V" in the file's localpath
                string vDir = Path.GetDirectoryName(vFile) ?? throw new ArgumentException("filePath");
                if (!Directory.Exists(vDir))
                {
                    Directory.CreateDirectory(vDir);
                }

                File.WriteAllText(vFile, checkSum);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Parses the record written by WriteVFile at offsets 0, 10, 33 and 56. All outputs start
        /// at their defaults, so a null or empty path, a missing V-file or an error while reading
        /// leaves zeros and DateTime.MinValue.
        /// </summary>
        internal static void ReadVFile(string filePath, out long origChkSum, out DateTime modTime, out DateTime crtTime, out long resChkSum)
        {
            origChkSum = default;
            modTime = default;
            crtTime = default;
            resChkSum = default;

            if (string.IsNullOrEmpty(filePath)) return;

            try
            {
                string vFile = MakeVFileName(filePath); //mask with V
                if (!File.Exists(vFile)) return;

                try //inner - repair of inner errors
                {
                    //0....my orig check-sum(10)
                    //10..modTime(23) ISO 8601 UTC format with milliseconds (if the value is DateTimeKind.Unspecified such as here, milliseconds are NOT displayed)
                    //33..crtTime(23) same format
                    //56..my result check-sum(10)
                    string checkSum = File.ReadAllText(vFile);

                    // TryParse accepts the leading space from the writer's ten-column padding. A
                    // field that fails to parse is set to its default while earlier fields keep
                    // their values. A file shorter than 66 characters makes Substring throw; the
                    // inner catch absorbs this, so only the fields read before that point are
                    // filled.
                    long.TryParse(checkSum.Substring(0, 10), out origChkSum);
                    DateTime.TryParse(checkSum.Substring(10, 23), out modTime);
                    DateTime.TryParse(checkSum.Substring(33, 23), out crtTime);
                    long.TryParse(checkSum.Substring(56, 10), out resChkSum);
                }
                catch
                { //ignore formatting exceptions
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Example: a file a.dwg in folder C:\work maps to C:\work, then the _V_FOLDER subfolder,
        /// then a.dwg.v. A root path has no directory name, so Path.Combine throws, which the
        /// V-file readers and writers catch.
        /// </summary>
        internal static string MakeVFileName(string filePath) //you know which folder
        {
            string vPath = Path.Combine(Path.Combine(Path.GetDirectoryName(filePath), _V_FOLDER),
                Path.GetFileName(filePath));
            return String.Format("{0}.v", vPath); //vFile
        }

        static int GetFileChecksum(string filePath)
        {
            int res = 0;

            return res;
        }

        /// <summary>
        /// Returns true once the file is gone, including when it never existed. Read-only is
        /// cleared first because File.Delete refuses read-only files. Any failure returns false,
        /// and if the clearing step succeeded the attribute stays cleared.
        /// </summary>
        internal static bool DeleteFileForced(string fname)
        {
            if (!File.Exists(fname)) return true;

            try
            {
                SetFileReadOnly(fname, false);
                File.Delete(fname);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears read-only on an existing destination so that File.Copy with overwrite can replace
        /// it. Returns false on any failure, including a missing source. A destination whose
        /// attribute was cleared before the failure stays writable.
        /// </summary>
        internal static bool OverwriteFileForced(string srcfile, string dstfile)
        {
            try
            {
                if (File.Exists(dstfile))
                {
                    SetFileReadOnly(dstfile, false);
                }
                File.Copy(srcfile, dstfile, true);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        internal static void SetLastWriteTimeForced(string docpath, DateTime ts)
        {
            SetFileTimeForced(docpath, ts, 1);
        }

        internal static void SetFileCreationTimeForced(string docpath, DateTime ts)
        {
            SetFileTimeForced(docpath, ts, 2);
        }

        /// <summary>
        /// whatTime 1 sets the last-write time and 2 sets the creation time; any other value only
        /// clears and rewrites the attributes. A missing file or an IO error is ignored silently.
        /// On the missing-file path the initial Normal is never applied, because finally checks for
        /// the file again. As in WriteBytesToFile, the attributes restored lack ReadOnly.
        /// </summary>
        internal static void SetFileTimeForced(string docpath, DateTime ts, int whatTime)
        {
            FileAttributes? origFa = FileAttributes.Normal; //initialize with something real
            try
            {
                if (!File.Exists(docpath)) return;

                origFa = SetFileReadOnly(docpath, false);

                if (whatTime == 1)
                    File.SetLastWriteTime(docpath, ts);
                if (whatTime == 2)
                    File.SetCreationTime(docpath, ts);

                return;
            }
            catch (Exception)
            { //IOException or similar
                return;
            }
            finally
            {
                if (File.Exists(docpath) && origFa.HasValue)
                    File.SetAttributes(docpath, origFa.Value);
            }
        }

        /// <summary>
        /// Enumeration is lazy and stops at the first entry, so a large folder is not listed in
        /// full. A path that does not exist throws.
        /// </summary>
        internal static bool IsDirectoryEmpty(string path)
        {
            return !System.IO.Directory.EnumerateFileSystemEntries(path).Any();
        }

        /// <summary>
        /// Empties the folder but keeps the folder itself. Subfolders are deleted recursively
        /// first, then the top-level files. The first entry that cannot be deleted, for example a
        /// locked one, throws and leaves the remaining entries in place.
        /// </summary>
        internal static void CleanDirectory(string path)
        {
            DirectoryInfo root = new DirectoryInfo(path);

            //delete all nested folders
            foreach (System.IO.DirectoryInfo childFolder in root.GetDirectories())
            {
                childFolder.Delete(true);
            }

            //delete all files
            foreach (System.IO.FileInfo file in root.GetFiles())
            {
                file.Delete();
            }
        }

        #endregion //Vault filesystem utility methods

        #region My utils

        /// <summary>
        /// Parses the string with DbConnectionStringBuilder, which matches keys without regard to
        /// case. Server, database and the integrated-security flag are always read. User and
        /// password are read only when integrated security is off. Missing keys keep their
        /// defaults: empty strings and integrated security on. For example, a string with no
        /// integrated-security key is treated as integrated, so any user and password in it are
        /// dropped.
        /// </summary>
        internal PnPDatabaseLink ConnectionStringToDbLink(string connstring) //Convert Microsoft.Data.SqlClient connection string to PnPDatabaseLink
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connstring;

            object? tempval = null;
            string server = string.Empty;
            string db = string.Empty;
            bool integratedSecurity = true;
            string user = string.Empty;
            string pwd = string.Empty;

            if (builder.TryGetValue(DataSource, out tempval))
            {
                server = Convert.ToString(tempval) ?? throw new ArgumentException();
            }

            if (builder.TryGetValue(InitialCatalog, out tempval))
            {
                db = Convert.ToString(tempval) ?? throw new ArgumentException();
            }

            if (builder.TryGetValue(IntegratedSecurity, out tempval))
            {
                integratedSecurity = IsIntegratedSecurityOn(tempval);
            }

            if (integratedSecurity == false) //mixed mode
            {
                if (builder.TryGetValue(PnPDatabaseLink.UserIDParam, out tempval))
                {
                    user = Convert.ToString(tempval) ?? throw new ArgumentException();
                }
                if (builder.TryGetValue(PnPDatabaseLink.PasswordParam, out tempval))
                {
                    pwd = Convert.ToString(tempval) ?? throw new ArgumentException();
                }
            }

            PnPDatabaseLink dblink = new PnPDatabaseLink();
            // The engine is set to the MS SQL class whatever the string contains, and an empty
            // user or password is left out of the link.
            dblink.DatabaseEngine = Autodesk.ProcessPower.DataObjects.PnPDatabase.MsSQLEngineClass;
            dblink.Add(DataSource, server);
            dblink.Add(InitialCatalog, db);
            dblink.Add(IntegratedSecurity, integratedSecurity);
            if (!string.IsNullOrEmpty(user)) dblink.Add(PnPDatabaseLink.UserIDParam, user);
            if (!string.IsNullOrEmpty(pwd)) dblink.Add(PnPDatabaseLink.PasswordParam, pwd);

            return dblink;
        }

        /// <summary>
        /// Builds one dependency for each non-XREF association whose other end is a different item
        /// with a VaultDocFile. The side of the association that is not item supplies the other
        /// item's GUID and part name. Self-references, and other items that have no VaultDocFile,
        /// are skipped.
        /// </summary>
        private ProjectItemDependencies AssocToDependencies(PnPProjectItem item, ProjectFileAssociation[] assocs)
        {
            ProjectItemDependencies res = new ProjectItemDependencies();

            PlantProject proj = item.OwnerProject.OwnerPlantProject;

            foreach (ProjectFileAssociation assoc in assocs)
            {
                // The comparison ignores case, so xref, Xref and XREF are all left out.
                if (String.Compare(assoc.AssocType, "XREF", StringComparison.OrdinalIgnoreCase) != 0) //don't add xrefs here
                {
                    string otherItemGuid = String.Empty;
                    string otherPartName = String.Empty;

                    // If item is ItemGuid1, the other end is side 2; otherwise it is side 1, which
                    // is also what is taken when neither side matches item.
                    if (String.Compare(assoc.ItemGuid1, item.Guid, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        otherItemGuid = assoc.ItemGuid2;
                        otherPartName = assoc.ProjectPartName2;
                    }
                    else
                    {
                        otherItemGuid = assoc.ItemGuid1;
                        otherPartName = assoc.ProjectPartName1;
                    }

                    if (String.Compare(otherItemGuid, item.Guid, StringComparison.OrdinalIgnoreCase) != 0) //else - self-reference in db!
                    {
                        PnPProjectFile otherdf = proj.ProjectParts[otherPartName].GetProjectItem(otherItemGuid) as PnPProjectFile;
                        VaultDocFile? vf = GetDocFile(otherdf) as VaultDocFile;
                        
                        if (vf != null)
                        {
                            ProjectItemDependency dep = new ProjectItemDependency();
                            dep.DependencyType = assoc.AssocType;
                            dep.FileId = GetLastCheckInFileId(vf.File); //to be corrected in the caller
                            dep.MasterId = vf.File.MasterId;
                            dep.ItemGuid = otherItemGuid;
                            dep.ProjectPartName = otherPartName;

                            res.Add(dep);
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// LocalPath joined with the link file name; bServer chooses the server-suffixed name.
        /// </summary>
        internal string GetMasterDatabaseLinkPath(string pname, bool bServer)
        {
            return Path.Combine(LocalPath, GetMasterDatabaseLinkFileName(pname, bServer));
        }

        /// <summary>
        /// Example: for server "srv" the suffix is ".srv" and is passed as the second argument of
        /// the MasterDatabaseLink format together with pname. An empty server gives an empty
        /// suffix.
        /// </summary>
        internal string GetMasterDatabaseLinkFileName(string pname, string server)
        {
            string sfx = String.Empty;
            if (!string.IsNullOrEmpty(server))
            {
                sfx = String.Format(@".{0}", server);
            }

            return string.Format(MasterDatabaseLink, pname, sfx);
        }

        internal string GetMasterDatabaseLinkFileName(string pname, bool bServer)
        {
            return GetMasterDatabaseLinkFileName(pname, bServer ? Server : String.Empty);
        }

        /// <summary>
        /// Looks for the server-suffixed link file on the server first and falls back to the plain
        /// name. The file is downloaded only when the server has it and the local copy differs. Any
        /// error goes to HandleError, which throws, so the final load runs only after a lookup
        /// without error. If neither name exists on the server, the local file at the plain path is
        /// read.
        /// </summary>
        internal PnPDatabaseLink? GetMasterDatabaseLink(string pname)
        {
            string dlkFileName = string.Empty;
            string dlkPath = string.Empty;
            try
            {
                dlkFileName = GetMasterDatabaseLinkFileName(pname, true); //try to find server-based dlk first
                dlkPath = GetMasterDatabaseLinkPath(pname, true);

                //does it exist on server? Get it or its version
                DocFile df = GetDocFile(dlkFileName);
                if (df == null)
                {
                    //didn't exist as server-specific link, try without server
                    dlkFileName = GetMasterDatabaseLinkFileName(pname, false);
                    dlkPath = GetMasterDatabaseLinkPath(pname, false);
                    df = GetDocFile(dlkFileName);
                }

                if (df != null && !IsLocalFileTheSame(df, dlkPath))
                {
                    DownloadLatestDocVersion(dlkFileName, dlkPath);
                }
            }
            catch (Exception e)
            {
                HandleError(e);
            }

            return PnPDatabaseLink.FromXmlFile(dlkPath);
        }

        /// <summary>
        /// Lists the full path of each .dlk file directly in LocalPath, server-suffixed or not.
        /// Subfolders are not searched.
        /// </summary>
        internal StringCollection GetMasterDatabaseLinkFileNames()
        {
            DirectoryInfo metaDir = new DirectoryInfo(LocalPath);
            StringCollection res = new StringCollection();

            foreach (FileInfo fi in metaDir.GetFiles("*.dlk"))
            {
                res.Add(fi.FullName);
            }

            return res;
        }

        //item - part file to find row for
        internal long? GetProjectItemTimestamp(PnPProjectItem pitem, bool bMaster)
        {
            // With bMaster, takes the item with the same GUID from the master copy of its part and
            // reads the timestamp of that row in the master database. Otherwise reads the item's
            // own row in the local project database. Returns null when no row is found.
            string partName = GetProjectItemPartName(pitem);
            PnPProjectItem masterItem = null;
            if (bMaster)
            {
                masterItem = GetMasterProjectPart(partName, false).GetProjectItem(pitem.Guid);
            }
            else
            {
                masterItem = pitem;
            }

            PnPRow itemrow = GetProjectItemRow(masterItem, partName, bMaster);
            if (itemrow != null)
            {
                return itemrow.Timestamp;
            }

            return null;
        }

        /// <summary>
        /// bMaster selects the master part database or the local project database; the row lookup
        /// itself is done by the PnPDatabase overload. An item without an owner project gives null.
        /// </summary>
        internal PnPRow GetProjectItemRow(PnPProjectItem item, string partname, bool bMaster)
        {
            Project prj = item.OwnerProject;
            if (prj == null)
            { //program logic error
                return null;
            }

            PnPDatabase? pdb = null;
            if (bMaster)
            {
                pdb = GetMasterProjectPartDatabase(partname, false, false);
            }
            else
            {
                pdb = prj.DataLinksManager.GetPnPDatabase();
            }

            return GetProjectItemRow(item, pdb);
        }

        internal PnPRow GetProjectItemRow(PnPProjectItem item, Project? prj)
        {
            PnPDatabase? pdb = null;
            if (prj != null && prj.DataLinksManager != null)
            {
                pdb = prj.DataLinksManager.GetPnPDatabase();
            }

            return GetProjectItemRow(item, pdb);
        }

        /// <summary>
        /// Matches the PnPGuid column against the item's RowGuid, quoted through ToSQLLiteral; if
        /// several rows match, the first one is returned.
        /// </summary>
        internal PnPRow GetProjectItemRow(PnPProjectItem item, PnPDatabase? db)
        {
            if (db == null) return null;

            //find the row:
            PnPRow[] rows = db.Tables[PnPDrawings].Select("PnPGuid=" + PnPDatabase.ToSQLLiteral(item.RowGuid));
            if (rows != null && rows.Length > 0)
            {
                return rows[0];
            }

            return null;
        }

        /// <summary>
        /// Null or DBNull gives def. Convert.ToInt64 runs outside any try, so a value that cannot
        /// be converted throws here, whereas GetLongPropertyFromRow falls back to def.
        /// </summary>
        internal long GetLongProjectItemProperty(PnPProjectItem item, string partname, bool bMaster, string propname, long def)
        {
            object? res = GetProjectItemProperty(item, partname, bMaster, propname);

            if (res == null || Convert.IsDBNull(res))
                return def;

            return Convert.ToInt64(res);
        }

        internal long GetLongProjectItemProperty(PnPProjectItem item, Project prj, string propname, long def)
        {
            object? res = GetProjectItemProperty(item, prj, propname);

            if (res == null || Convert.IsDBNull(res))
                return def;

            return Convert.ToInt64(res);
        }

        internal bool GetBoolProjectItemProperty(PnPProjectItem item, string partname, bool bMaster, string propname, bool def)
        {
            object? res = GetProjectItemProperty(item, partname, bMaster, propname);

            if (res == null || Convert.IsDBNull(res))
                return def;

            return Convert.ToBoolean(res);
        }

        /// <summary>
        /// A missing row and a failed column lookup, which is written to Trace, both return null;
        /// the typed wrappers turn null into their defaults.
        /// </summary>
        internal object? GetProjectItemProperty(PnPProjectItem item, string partname, bool bMaster, string propname)
        {
            PnPRow row = GetProjectItemRow(item, partname, bMaster);
            if (row == null) return null;

            try
            {
                return row[propname];
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

            return null;
        }

        internal object? GetProjectItemProperty(PnPProjectItem item, Project prj, string propname)
        {
            PnPRow row = GetProjectItemRow(item, prj);
            if (row == null) return null;

            try
            {
                return row[propname];
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

            return null;
        }

        /// <summary>
        /// Unlike the overloads above, finds the row by primary key using item.Id rather than
        /// RowGuid, and only in the local project database.
        /// </summary>
        internal object? GetProjectItemProperty(PnPProjectItem item, string propname)
        {
            Project prj = item.OwnerProject;
            if (prj == null)
            { //program logic error
                return null;
            }

            PnPDatabase? pdb = null;
            if (prj.DataLinksManager != null)
            {
                pdb = prj.DataLinksManager.GetPnPDatabase();
            }

            if (pdb == null) return null;

            //find the row:
            PnPRow row = pdb.Tables[PnPDrawings].Rows.Find(item.Id);
            if (row == null) return null;

            try
            {
                return row[propname];
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

            return null;
        }

        /// <summary>
        /// Conversion happens inside the try, so a missing column and a value that cannot be
        /// converted both fall back to def.
        /// </summary>
        internal long GetLongPropertyFromRow(PnPRow row, string pname, long def)
        {
            if (row != null)
            {
                try
                {
                    object? val = row[pname];
                    if (val != null && val != DBNull.Value)
                    {
                        return Convert.ToInt64(val);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
                }
            }

            return def;
        }

        internal bool GetBoolPropertyFromRow(PnPRow row, string pname, bool def)
        {
            if (row != null)
            {
                try
                {
                    object? val = row[pname];
                    if (val != null && val != DBNull.Value)
                    {
                        return Convert.ToBoolean(val);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
                }
            }

            return def;
        }

        internal void SetTimestampForProjectItem(PnPProjectItem projectItem, string partname, long? ts, bool bMaster, bool bCommit)
        {
            PnPRow row = GetProjectItemRow(projectItem, partname, bMaster);
            SetTimestampForRow(row, ts, bCommit);
        }

        /// <summary>
        /// A null row does nothing. With a timestamp, the row's VaultFileId is set to -1 and back,
        /// the edit is ended, and the timestamp is then set on the table row. Without a timestamp
        /// the edit is simply ended. When bCommit is set, the row is then committed in its
        /// database. Any failure cancels the edit and rethrows.
        /// </summary>
        internal void SetTimestampForRow(PnPRow row, long? ts, bool bCommit)
        {
            if (row == null) return;

            row.BeginEdit();
            try
            {
                if (ts.HasValue)
                {
                    //to update timestamp we need a table row
                    PnPTableRow? trow = row as PnPTableRow;

                    //and for the timestamp to take effect we bizarely need to update some row value first:
                    long fileid = (long)row[VaultFileId];
                    row[VaultFileId] = -1; //dummy
                    row[VaultFileId] = fileid;

                    row.EndEdit(); //needed to avoid "pending edits lost" error

                    // A row that is not a PnPTableRow still receives the dummy edit but gets no
                    // new timestamp.
                    if (trow != null)
                    {
                        trow.SetTimestamp((long)ts); //and finally set appropriate timestamp
                    }
                }
                else
                {
                    row.EndEdit();
                }

                if (bCommit)
                {
                    // Commits only this row's id, after its edit has ended.
                    CommitRow(row.Table.Database, row.RowId);
                }
            }
            catch
            {
                row.CancelEdit(); //discard errors
                throw;
            }
        }

        /// <summary>
        /// Overload with non-nullable ids and no timestamp, in which bMaster and bCommit must be
        /// given explicitly.
        /// </summary>
        internal void SetFileIdsForProjectItem(PnPProjectItem projectItem, string partname, long masterfileid, long fileid, string syncid, CheckOutState checkOutState, bool? bCloaked, bool bMaster, bool bCommit)
        {
            SetFileIdsForProjectItem(projectItem, partname, masterfileid, fileid, syncid, checkOutState, bCloaked, null, bMaster, bCommit);
        }

        /// <summary>
        /// Finds the row in the same way as the getters, local or master by bMaster, and hands it
        /// with every value to SetFileIdsForProjectItemRow.
        /// </summary>
        internal void SetFileIdsForProjectItem(PnPProjectItem projectItem, string partname, long? masterfileid, long? fileid, string syncid, CheckOutState checkOutState, bool? bCloaked, long? ts = null, bool bMaster = false, bool bCommit = true)
        {
            PnPRow row = GetProjectItemRow(projectItem, partname, bMaster);
            SetFileIdsForProjectItemRow(row, masterfileid, fileid, syncid, checkOutState, bCloaked, ts, bCommit);
        }
        #endregion My utils
    }

    #endregion VaultDocumentServer class
}
