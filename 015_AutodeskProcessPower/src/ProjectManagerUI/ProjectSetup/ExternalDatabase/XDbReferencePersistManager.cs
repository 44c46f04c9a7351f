using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase
{
    /// <summary>
    /// The current project's external database definitions (data sources and mappings), kept in one file
    /// (XDBUtils.GetXDBDefFilePath); the older layout kept them per part (&lt;part&gt;.edf in the part's folder),
    /// which MigrateOldProperties takes in.
    /// </summary>
    public class XDbReferencePersistManager
    {
        private static XDbReferencePersistManager s_persistMgr;

        private PnPXDbReferenceManager m_current;

        /// <summary>Raised when the older per-part definitions have been taken into the project's.</summary>
        public event EventHandler MigrationHappened;

        public static XDbReferencePersistManager PersistManager
        {
            get { return s_persistMgr ?? (s_persistMgr = new XDbReferencePersistManager()); }
        }

        /// <summary>Whether the older per-part definitions have been taken in.</summary>
        public bool Migrated { get; private set; }

        /// <summary>
        /// The definitions of a part (its database's manager), or with prj null the project's own, read from its file
        /// the first time (and again with bReload).
        /// </summary>
        public PnPXDbReferenceManager GetXDBManager(Project prj, bool bReload)
        {
            if (prj != null)
            {
                PnPDatabase db = prj.DataLinksManager == null ? null : prj.DataLinksManager.GetPnPDatabase();
                return db == null ? null : db.XDbReferenceManager;
            }
            if (m_current == null || bReload)
            {
                string file = XDBUtils.GetXDBDefFilePath();
                m_current = !string.IsNullOrEmpty(file) && File.Exists(file) ? PnPXDbReferenceManager.FromXmlFile(file) : new PnPXDbReferenceManager();
            }
            return m_current;
        }

        /// <summary>
        /// Takes the parts' older definition files (data sources and mappings the project's definitions lack) into the
        /// project's and saves them; true when there was nothing to take or it was taken.
        /// </summary>
        public bool MigrateOldProperties(IWin32Window owner)
        {
            PlantProject plant = PlantApplication.CurrentProject;
            if (Migrated || plant == null)
                return true;
            PnPXDbReferenceManager current = GetXDBManager(null, false);
            bool taken = false;
            foreach (Project part in plant.ProjectParts)
            {
                string oldFile = Path.Combine(part.ProjectDirectory ?? string.Empty, Path.ChangeExtension(plant.ProjectParts.ProjectPartName(part), ".edf"));
                if (!File.Exists(oldFile))
                    continue;
                PnPXDbReferenceManager old = PnPXDbReferenceManager.FromXmlFile(oldFile);
                foreach (PnPXDbDatasource ds in old.Datasources.Where(d => !current.Datasources.Contains(d.Name)).ToList())
                    current.Datasources.Add(ds);
                foreach (PnPXDbReference reference in old.References.Where(r => !current.References.Contains(r.Name)).ToList())
                    current.References.Add(reference);
                taken = true;
            }
            if (!taken)
                return true;
            string file = XDBUtils.GetXDBDefFilePath();
            if (!string.IsNullOrEmpty(file))
                current.ToXmlFile(file);
            Migrated = true;
            MigrationHappened?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}
