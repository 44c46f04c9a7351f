/*
 * Reads and writes project hints stored as single-text Xrecords under the drawing's named objects
 * dictionary, always through the transaction and database handed to the constructor. Version lives
 * directly in the Autodesk_PNP root dictionary, and every other hint lives in its PNP_PROJECTMGR
 * child dictionary. Getters open dictionaries for read without creating anything, and return an
 * empty string or false when a dictionary or entry is missing. Setters create missing dictionaries
 * and Xrecords on demand. GetRootDict, GetProjectDict, GetHintValue, SetHintValue and RemoveHint
 * do the storage work shared by all properties, and changes persist only if the caller commits the
 * transaction.
 */
using System.ComponentModel;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Iso
{
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PnPDrawingHintInfo
    {
        /// <summary>
        /// Private so that no instance can exist without the transaction and database that every
        /// member reads through.
        /// </summary>
        private PnPDrawingHintInfo() { }

        /// <summary>
        /// Both references are stored unchecked, and the caller keeps ownership of the transaction,
        /// which must stay open while this object is used.
        /// </summary>
        public PnPDrawingHintInfo(Transaction tr, Database db)
        {
            m_tr = tr; m_db = db;
        }

        public string Version
        {
            get
            {
                // Version is read from the root dictionary itself, not from the project child, and
                // a drawing without that root yields an empty string.
                DBDictionary db = GetRootDict(OpenMode.ForRead, false);
                string dbString = string.Empty;
                if (null != db)
                    dbString = GetHintValue(db, kVersion);

                return dbString;
            }

            set
            {
                // Passing true creates the root dictionary on first write, so SetHintValue never
                // receives null here.
                DBDictionary db = GetRootDict(OpenMode.ForWrite, true);
                SetHintValue(db, kVersion, value);
            }
        }

        public string FileGuid
        {
            get
            {
                // Read mode with no creation means that reading a hint never adds dictionaries to
                // the drawing.
                DBDictionary db = GetProjectDict(OpenMode.ForRead, false);
                return (null != db) ? GetHintValue(db, kFileGuid) :
                    string.Empty;
            }

            set
            {
                // Worked trace on a drawing with no hints: GetProjectDict creates Autodesk_PNP
                // under the named objects dictionary, then PNP_PROJECTMGR inside it, and
                // SetHintValue adds a FileGuid Xrecord holding value.
                DBDictionary db = GetProjectDict(OpenMode.ForWrite, true);
                SetHintValue(db, kFileGuid, value);
            }
        }

        public string FilePath
        {
            get
            {
                DBDictionary db = GetProjectDict(OpenMode.ForRead, false);
                return (null != db) ? GetHintValue(db, kFilePath) :
                    string.Empty;
            }

            set
            {
                DBDictionary db = GetProjectDict(OpenMode.ForWrite, true);
                SetHintValue(db, kFilePath, value);
            }
        }

        public string ProjectXML
        {
            get
            {
                DBDictionary db = GetProjectDict(OpenMode.ForRead, false);
                return (null != db) ? GetHintValue(db, kProjectXml) :
                    string.Empty;
            }

            set
            {
                DBDictionary db = GetProjectDict(OpenMode.ForWrite, true);
                SetHintValue(db, kProjectXml, value);
            }
        }

        public string PlantProjectXML
        {
            get
            {
                DBDictionary db = GetProjectDict(OpenMode.ForRead, false);
                return (null != db) ? GetHintValue(db, kPlantProjectXml) :
                    string.Empty;
            }

            set
            {
                DBDictionary db = GetProjectDict(OpenMode.ForWrite, true);
                SetHintValue(db, kPlantProjectXml, value);
            }
        }

        public string FileType
        {
            get
            {
                DBDictionary db = GetProjectDict(OpenMode.ForRead, false);
                return (null != db) ? GetHintValue(db, kFileType) :
                    string.Empty;
            }

            set
            {
                DBDictionary db = GetProjectDict(OpenMode.ForWrite, true);
                SetHintValue(db, kFileType, value);
            }
        }

        public string UnitType
        {
            get
            {
                DBDictionary db = GetProjectDict(OpenMode.ForRead, false);
                return (null != db) ? GetHintValue(db, kUnitType) :
                    string.Empty;
            }

            set
            {
                DBDictionary db = GetProjectDict(OpenMode.ForWrite, true);
                SetHintValue(db, kUnitType, value);
            }
        }

        /// <summary>
        /// Returns whether the last Project file to modify the drawing used 
        /// manual (Non-project) numbering.
        /// </summary>
        public bool LastWriteNonProject
        {
            get
            {
                DBDictionary db = GetProjectDict(OpenMode.ForRead, false);
                if (db == null)
                    return false;
                // Only presence matters: any non-empty stored text, not just "1", reads as true,
                // and a missing entry reads as false.
                string strHint = GetHintValue(db, kLastWriteNonProject);

                return strHint.Length > 0;
            }

            set
            {
                DBDictionary db = GetProjectDict(OpenMode.ForWrite, true);
                // False is stored by deleting the entry rather than writing a value, which matches
                // how the getter treats absence.
                if (value)
                    SetHintValue(db, kLastWriteNonProject, "1");
                else
                    RemoveHint(db, kLastWriteNonProject);
            }
        }

        /// <summary>
        /// Returns the time of the last update to this drawings' PNP project 
        /// information. The time reported corresponds to local, on-disk, file 
        /// modification time of the file that was last written to the drawing.
        /// </summary>
        public string LastWriteTime
        {
            get
            {
                DBDictionary db = GetProjectDict(OpenMode.ForRead, false);
                return null != db ? GetHintValue(db, kLastWriteTime) :
                    string.Empty;
            }

            set
            {
                DBDictionary db = GetProjectDict(OpenMode.ForWrite, true);
                SetHintValue(db, kLastWriteTime, value);
                // Writing a project write time also clears the non-project flag, so right after
                // this setter LastWriteNonProject reads false.
                LastWriteNonProject = false;
            }
        }

        public string TimeStamp
        {
            get
            {
                DBDictionary db = GetProjectDict(OpenMode.ForRead, false);
                return null != db ? GetHintValue(db, kTimeStamp) :
                    string.Empty;
            }

            set
            {
                DBDictionary db = GetProjectDict(OpenMode.ForWrite, true);
                SetHintValue(db, kTimeStamp, value);
            }
        }

        /// <summary>
        /// A drawing has been removed from a project.  The hints associated
        /// with a project are reset to remove the project association.
        /// </summary>
        public virtual bool UpdateHint_OnDrawingRemovedFromProject()
        {
            // The dictionary is opened for write without being created, so a drawing that never
            // had project hints is left untouched and the method returns false.
            DBDictionary db = GetProjectDict(OpenMode.ForWrite, false);

            if (null != db)
            {
                // FileType and UnitType survive this reset, as does Version, which lives in the
                // root dictionary.
                RemoveHint(db, kFileGuid);
                RemoveHint(db, kFilePath);
                RemoveHint(db, kProjectXml);
                RemoveHint(db, kPlantProjectXml);
                RemoveHint(db, kTimeStamp);
                RemoveHint(db, kLastWriteTime);
                RemoveHint(db, kLastWriteNonProject);
            }

            return null != db;
        }

        /// <summary>
        /// Same as the method above, except that FileType and UnitType are removed as well; Version
        /// is still left in place.
        /// </summary>
        public virtual bool RemoveProjectHints()
        {
            DBDictionary db = GetProjectDict(OpenMode.ForWrite, false);

            if (null != db)
            {
                RemoveHint(db, kFileGuid);
                RemoveHint(db, kFilePath);
                RemoveHint(db, kProjectXml);
                RemoveHint(db, kPlantProjectXml);
                RemoveHint(db, kFileType);
                RemoveHint(db, kTimeStamp);
                RemoveHint(db, kUnitType);
                RemoveHint(db, kLastWriteTime);
                RemoveHint(db, kLastWriteNonProject);
            }

            return null != db;
        }

        protected DBDictionary GetRootDict(OpenMode mode, bool createIfNotFound)
        {
            // The named objects dictionary is opened for read and is upgraded only when a child
            // must be added, so plain lookups never ask for write access.
            DBDictionary nod = (DBDictionary)m_tr.GetObject(
                m_db.NamedObjectsDictionaryId, OpenMode.ForRead);
            DBDictionary dict = null;

            // Check if it is there.
            if (!nod.Contains(kRootDictName))
            {
                // When the root is missing and createIfNotFound is false, dict stays null, and
                // callers must handle that.
                if (createIfNotFound)
                {
                    // It's not there create it.
                    nod.UpgradeOpen();
                    dict = new DBDictionary();

                    // Link it to the drawing extension dictionary.
                    nod.SetAt(kRootDictName, dict);
                    // The new dictionary is registered with the transaction after SetAt, so it is
                    // committed or rolled back together with the other changes.
                    m_tr.AddNewlyCreatedDBObject(dict, true);
                }
            }
            else
            {
                // It's there, read it.
                ObjectId id = nod.GetAt(kRootDictName);
                // An existing root opens in the caller's mode, while a newly created one is
                // already write-enabled whatever mode was asked for.
                dict = (DBDictionary)m_tr.GetObject(id, mode);
            }

            return dict;
        }

        protected DBDictionary GetProjectDict(OpenMode mode,
            bool createIfNotFound)
        {
            // The root is always requested for read here, and it is upgraded further down only if
            // the child has to be created.
            DBDictionary hintroot = GetRootDict(OpenMode.ForRead,
                createIfNotFound);

            // Note that if the root dictionary does not exist, we may not be
            // required to create it.
            if (hintroot == null && !createIfNotFound)
                return null;

            // Reaching this point with createIfNotFound true means GetRootDict found or created
            // the root, so hintroot is not null.
            DBDictionary dict = null;
            // Check if it is there.
            if (!hintroot.Contains(kPrjMgrDictName))
            {
                if (createIfNotFound)
                {
                    // Upgrade the dictionary if it's not write enabled.
                    if (hintroot.IsWriteEnabled == false)
                    {
                        // UpgradeOpen is skipped when the root is already write-enabled, for
                        // example when GetRootDict has just created it.
                        hintroot.UpgradeOpen();
                    }

                    // It's not there create it.
                    dict = new DBDictionary();

                    // Link it to the drawing extension dictionary.
                    hintroot.SetAt(kPrjMgrDictName, dict);
                    m_tr.AddNewlyCreatedDBObject(dict, true);
                }
            }
            else
            {
                // It's there, read it.
                ObjectId id = hintroot.GetAt(kPrjMgrDictName);
                dict = (DBDictionary)m_tr.GetObject(id, mode);
            }

            // A missing child with createIfNotFound false returns null, which every getter turns
            // into an empty string or false.
            return dict;
        }

        protected string GetHintValue(DBDictionary dict, string key)
        {
            string value = string.Empty;

            // Only the first value in the Xrecord's buffer is read and converted to text, and a
            // missing key yields an empty string.
            if (dict.Contains(key))
            {
                ObjectId id = dict.GetAt(key);
                Xrecord hintNode = (Xrecord)m_tr.GetObject(id, OpenMode.ForRead);
                ResultBuffer rb = hintNode.Data;
                TypedValue[] vals = rb.AsArray();
                value = vals[0].Value.ToString();
            }
            return value;
        }

        protected void SetHintValue(DBDictionary dict, string key, string value)
        {
            Xrecord hintNode = null;

            // A missing key gets a new Xrecord attached to the dictionary and registered with the
            // transaction, while an existing one is reopened for write.
            if (!dict.Contains(key))
            {
                // It's not there create it.
                hintNode = new Xrecord();

                // Link it to the drawing extension dictionary.
                dict.SetAt(key, hintNode);
                m_tr.AddNewlyCreatedDBObject(hintNode, true);
            }
            else
            {
                ObjectId id = dict.GetAt(key);
                hintNode = (Xrecord)m_tr.GetObject(id, OpenMode.ForWrite);
            }

            // The value is tagged with the DXF text group code, converted to the integer type code
            // that TypedValue takes.
            int dxfCode = System.Convert.ToInt32(DxfCode.Text);

            // Assigning a new buffer replaces whatever the Xrecord held before, so each hint holds
            // a single text value.
            hintNode.Data = new ResultBuffer(new TypedValue[] {
                new TypedValue(dxfCode, value)});
        }

        protected void RemoveHint(DBDictionary dict, string key)
        {
            // Removing an absent key does nothing, and the dictionary must already be open for
            // write, which every caller's GetProjectDict(OpenMode.ForWrite, ...) provides.
            if (dict.Contains(key))
                dict.Remove(key);
        }

        /// <summary>
        /// Names of the root dictionary, its project child, and each hint's Xrecord key; changing
        /// any of them hides hints already stored in drawings from this class.
        /// </summary>
        private static string kVersion = "PNP_VERSION";
        private static string kRootDictName = "Autodesk_PNP";
        private static string kPrjMgrDictName = "PNP_PROJECTMGR";

        private static string kFileGuid = "FileGuid";
        private static string kFilePath = "FilePath";
        private static string kFileType = "FileType";
        private static string kProjectXml = "ProjectXML";
        private static string kPlantProjectXml = "PlantProjectXML";
        private static string kTimeStamp = "TimeStamp";
        private static string kUnitType = "UnitType";
        private static string kLastWriteTime = "LastWriteTime";
        private static string kLastWriteNonProject = "LastWriteNonProject";

        /// <summary>
        /// Every dictionary and Xrecord access goes through m_tr, which subclasses can also reach.
        /// </summary>
        private Database m_db;
        protected Transaction m_tr;
    }
}
