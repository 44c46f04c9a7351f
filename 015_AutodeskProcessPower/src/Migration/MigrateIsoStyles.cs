using System;
using System.IO;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.Migration
{
    /// <summary>
    /// Brings the iso styles of a piping part's project (each IsoConfig.xml of the project's Isometric style folders)
    /// to a release: each is merged into the installed template of that style by the release's migration step.
    /// </summary>
    internal class MigrateIsoStyles
    {
        private readonly PipingProject m_project;

        public MigrateIsoStyles(PipingProject project)
        {
            m_project = project;
        }

        /// <summary>Migrates the styles to the release ("2012", "2013", later: the current one); returns how many were migrated.</summary>
        public int ProcessIsoStyles(string release)
        {
            PlantProject plant = m_project == null ? null : m_project.OwnerPlantProject;
            if (plant == null)
                return 0;
            MigrationAdapter step = release == "2012" ? new Migrate2011to2012()
                : release == "2013" ? (MigrationAdapter)new Migrate2012to2013() : new Migrate2013to2014();
            int migrated = 0;
            foreach (string isoConfigFile in MigrateIsoConfigXML.GetAffectedIsoFiles(plant))
            {
                try
                {
                    if (MigrateIsoConfigXML.Execute(isoConfigFile, plant, step))
                        migrated++;
                }
                catch (UnsupportedIsoConfigXMLVersionException)
                {
                    // A style in a format this release does not read is left as it is.
                }
                catch (IOException)
                {
                    // A style without an installed template is left as it is.
                }
            }
            return migrated;
        }
    }
}
