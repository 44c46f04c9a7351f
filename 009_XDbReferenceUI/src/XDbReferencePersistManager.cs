using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Common;
using System.Linq;
using Autodesk.ProcessPower.ProjectManager;

namespace XDbReferenceUI
{
    /// <summary>
    /// This class defines the required methods to load and save the external database reference definitions and use status files of the project parts.
    /// </summary>
    public class XDbReferencePersistManager
    {
        // singleton instance
        private static XDbReferencePersistManager s_persistMgr;

        // the persisted objects
        private List<XDbRefUseStatusPersist> m_useStatusPersists;

        /// <summary>
        /// public access to the single instance of this class.
        /// </summary>
        public static XDbReferencePersistManager PersistManager
        {
            // Lazy creation is not locked, so this is only meant for a single thread.
            get
            {
                if (s_persistMgr == null)
                    s_persistMgr = new XDbReferencePersistManager();
                return s_persistMgr;
            }
        }

        // keep original xdbreference manager to restore if the user presses cancel
        public Dictionary<PnPDatabase, PnPXDbReferenceManager> XDBRefMgrs;

        private XDbReferencePersistManager()
        {
            m_useStatusPersists = new List<XDbRefUseStatusPersist>();
            XDBRefMgrs = new Dictionary<PnPDatabase, PnPXDbReferenceManager>();
        }

        public bool LoadXDbRefConfigFiles()
        {
            ProjectPartCollection projParts = XDbUtils.GetAllCurrentPrjParts();
            if (projParts == null || projParts.Count == 0)
                return false;

            // Backups from an earlier load are dropped, so a restore after this call only covers
            // databases backed up in this pass.
            XDBRefMgrs?.Clear();
            // load project references from each project part
            foreach (Project prjPart in projParts)
            {
                String filePath = XDbUtils.GetXDbRefDefFilePath(prjPart);

                // load if definition file exist
                if (File.Exists(filePath))
                {
                    // Any failure for one part is swallowed so the remaining parts still load; the
                    // method returns true even if every part failed.
                    try
                    {
                        PnPDatabase db = prjPart.DataLinksManager.GetPnPDatabase();
                        // save a copy of the original xdbreference manager to be able to properly restore it in case
                        // the user presses cancel
                        if (db.XDbReferenceManager != null && db.XDbReferenceManager.IsNewXDb)
                        {
                            // The copy must be taken before the runtime extensions are removed and
                            // the file is loaded, or it would hold the changed state instead of
                            // the original.
                            PnPXDbReferenceManager backup = new PnPXDbReferenceManager(db.XDbReferenceManager);
                            // Add throws if the same database appears for two parts; the catch
                            // below then skips loading that part's file.
                            XDBRefMgrs.Add(db, backup);

                            //remove all runtime extensions
                            db.XDbReferenceManager.ProjectReference?.References?.ToList()?.ForEach(r =>
                            {
                                // The list is copied with ToList before iterating so removing
                                // extensions cannot change the collection being walked.
                                string tableName = r.Referencing.TableName;
                                if (db.Tables != null && db.Tables.Contains(tableName))
                                {
                                    PnPTable t = db.Tables[tableName];
                                    if (t != null && t.RuntimeExtensions.Contains(r.Name))
                                        t.RemoveRuntimeExtension(r.Name);
                                }
                            });
                        }

                        // Loading happens whether or not a backup was taken above, so only
                        // managers flagged IsNewXDb get a backup; a manager that is null here
                        // throws and is swallowed by the catch below.
                        db.XDbReferenceManager.LoadXmlFile(filePath);
                        // Clearing IsNewXDb means a second call in the same session finds the flag
                        // false and takes no new backup, so the first backup stays the one
                        // restored on cancel.
                        db.XDbReferenceManager.IsNewXDb = false;

                        // Runs after LoadXmlFile, so any project references the file brought in
                        // are dropped and only the loaded references remain.
                        db.XDbReferenceManager.ProjectReferences?.Clear();
                    }
                    catch (Exception)
                    {
                    }
                }
                // there is no external reference collection defined for this project part
            }

            return true;
        }

        public bool UpdateXDbRefConfigFiles()
        {
            ProjectPartCollection projParts = XDbUtils.GetAllCurrentPrjParts();
            if (projParts == null || projParts.Count == 0)
                return false;

            // save project references of each project part
            bool saved = true;
            foreach (Project prjPart in projParts)
            {
                // Get the file path
                String filePath = XDbUtils.GetXDbRefDefFilePath(prjPart);

                // A failure for one part still lets the remaining parts save, and false is
                // returned when any part's file was not written.
                try
                {
                    PnPDatabase db = prjPart.DataLinksManager.GetPnPDatabase();
                    db.XDbReferenceManager.ToXmlFile(filePath);
                }
                catch (Exception)
                {
                    saved = false;
                }
            }

            return saved;
        }

        public bool LoadXDbUseStatusFiles()
        {
            ProjectPartCollection projParts = XDbUtils.GetAllCurrentPrjParts();
            if (projParts == null || projParts.Count == 0)
                return false;

            // clear the runtime list
            m_useStatusPersists.Clear();

            // load project references from each project part
            foreach (Project prjPart in projParts)
            {
                String file = XDbUtils.GetXDbUseStatusFilePath(prjPart);

                // load if definition file exist
                if (File.Exists(file))
                {
                    XDbRefUseStatusPersist persist = null;
                    try
                    {
                        // A file that cannot be parsed is skipped, so that part ends up with no
                        // use-status entry instead of stopping the whole load.
                        persist = XDbRefUseStatusPersist.FromXmlFile(file);
                    }
                    catch (Exception)
                    {
                        // continue loading the other persisted objects
                        continue;
                    }
                    // add to runtime
                    m_useStatusPersists.Add(persist);
                }
                // there is no external reference collection defined for this project part
            }

            return true;
        }

        /// <summary>
        /// Writes only parts that have an entry in the runtime list; a part with no entry keeps
        /// whatever file it already has.
        /// </summary>
        public bool UpdateXDbUseStatusFiles()
        {
            bool saved = true;
            foreach (XDbRefUseStatusPersist persist in m_useStatusPersists)
            {
                // get the corresponding part
                Project prjPart = XDbUtils.GetProjectPartByName(persist.PartName);
                if (prjPart != null)
                {
                    // get the file path
                    String filePath = XDbUtils.GetXDbUseStatusFilePath(prjPart);

                    // only save persist objects where used
                    if (!String.IsNullOrEmpty(filePath))
                    {
                        // An entry whose last reference was removed has RefCount 0, so its file is
                        // deleted instead of saved as an empty list.
                        try
                        {
                            // if the object is empty remove the file (cleanup) otherwise save
                            if (persist.RefCount > 0)
                                persist.ToXmlFile(filePath);
                            else if (File.Exists(filePath))
                                File.Delete(filePath);
                        }
                        catch (Exception)
                        {
                            saved = false;
                        }
                    }
                }
            }

            return saved;
        }

        public void AddUsedRef(Project prj, string refName)
        {
            if (prj == null || string.IsNullOrEmpty(refName))
                return;

            // search for an existing object for the specified part
            XDbRefUseStatusPersist prst = m_useStatusPersists.Find(u => string.Compare(u.PartName, prj.PartName, StringComparison.OrdinalIgnoreCase) == 0);
            if (prst == null)
            {
                prst = new XDbRefUseStatusPersist(prj.PartName);
                m_useStatusPersists.Add(prst);
            }
            prst.AddRefName(refName);
        }

        public void RemoveUsedRef(Project prj, string refName)
        {
            if (prj == null || string.IsNullOrEmpty(refName))
                return;

            // search for an existing object for the specified part
            XDbRefUseStatusPersist prst = m_useStatusPersists.Find(u => string.Compare(u.PartName, prj.PartName, StringComparison.OrdinalIgnoreCase) == 0);
            // Nothing to remove when the part has no entry; no empty entry is created here.
            if (prst == null)
                return;

            // remove the ref 
            if (prst.UsedReferenceNames.Contains(refName))
                prst.UsedReferenceNames.Remove(refName);
        }


        /// <summary>
        /// Reference names are compared by the collection's own Contains, not case-insensitively
        /// like part names.
        /// </summary>
        public bool HasUsedRef(Project prj, string refName)
        {
            if (prj == null || string.IsNullOrEmpty(refName))
                return false;

            // search for an existing object for the specified part
            XDbRefUseStatusPersist prst = m_useStatusPersists.Find(u => string.Compare(u.PartName, prj.PartName, StringComparison.OrdinalIgnoreCase) == 0);
            if (prst == null)
                return false;

            // search for the requested ref
            if (prst.UsedReferenceNames.Contains(refName))
                return true;

            // the refname was requested of part but no use was found
            return false;
        }

        public void InitPnPTablesExtension()
        {
            if (m_useStatusPersists == null || m_useStatusPersists.Count == 0)
                return;

            // go over all part use status instances
            foreach (XDbRefUseStatusPersist prst in m_useStatusPersists)
            {
                // get the corresponding part
                Project prjPart = XDbUtils.GetProjectPartByName(prst.PartName);
                if (prjPart == null)
                    continue;
                PnPDatabase db = prjPart.DataLinksManager.GetPnPDatabase();
                PnPXDbReferenceCollection refs = db.XDbReferenceManager.References;
                if (refs == null || refs.Count == 0)
                    continue;

                // go over every used reference
                foreach (string r in prst.UsedReferenceNames)
                {
                    // has the ref and is an extension
                    if (refs.Contains(r) && refs[r].IsExtension)
                    {
                        // get the table
                        string tableName = refs[r].Referencing.TableName;
                        // Removing first and then adding keeps the table with exactly one runtime
                        // extension of this name even if it was already present.
                        if (db.Tables.Contains(tableName))
                        {
                            // to deal with the case where the runtime extensions already contain this ref
                            db.Tables[tableName].RemoveRuntimeExtension(r);
                            // refresh the runtime extension
                            db.Tables[tableName].AddRuntimeExtension(r);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calling this reloads the use-status files and replaces the runtime list, discarding any
        /// unsaved AddUsedRef or RemoveUsedRef changes.
        /// </summary>
        public bool HasOldExensions()
        { 
            // is there any old format files?
            if (LoadXDbUseStatusFiles() && m_useStatusPersists != null && m_useStatusPersists.Count > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Works from the runtime list, so LoadXDbUseStatusFiles or HasOldExensions must run first
        /// or nothing is cleared.
        /// </summary>
        public void ClearExtensions()
        {
            // go over all part use status instances
            foreach (XDbRefUseStatusPersist prst in m_useStatusPersists)
            {
                // get the corresponding part
                Project prjPart = XDbUtils.GetProjectPartByName(prst.PartName);
                if (prjPart == null)
                    continue;
                PnPDatabase db = prjPart.DataLinksManager.GetPnPDatabase();
                PnPXDbReferenceCollection refs = db.XDbReferenceManager.References;
                if (refs == null || refs.Count == 0)
                    continue;

                // go over every used reference
                foreach (string r in prst.UsedReferenceNames)
                {
                    // has the ref and is an extension
                    if (refs.Contains(r) && refs[r].IsExtension)
                    {
                        // get the table
                        string tableName = refs[r].Referencing.TableName;
                        if (db.Tables.Contains(tableName))
                        {
                            // remove the runtime extension if the table contains it
                            PnPTable table = db.Tables[tableName];
                            // Removes only when present, so calling this twice is harmless.
                            if (table != null && table.RuntimeExtensions.Contains(r))
                                table.RemoveRuntimeExtension(r);
                        }
                    }
                }
            }
        }
    }
}
