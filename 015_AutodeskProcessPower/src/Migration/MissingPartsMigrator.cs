/*
 * Runs when a plant project is opened to recreate any absent Piping, Iso or Ortho part and to
 * raise the Piping part's minor version. Run does nothing unless MinorMigrationRequired finds
 * work. For vault-based projects it also needs the server-reported version to call for migration.
 * It then makes its changes inside a server minor-migration session while holding a project file
 * lock. The local, server and perform paths all share one version rule, the tuple overload of
 * MinorDataMigrationRequired.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using System.Collections.Generic;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.ProjectManagerUI;
using System.Windows.Forms;

using System;

using Autodesk.ProcessPower.PnPCommonUIMgdCs;

namespace Autodesk.ProcessPower.Migration
{
    static class MissingPartsMigrator
    {
        struct MissingPartInfo
        {
            public string PartName { get; set; }
            public ProjectPartType PartType { get; set; }
        }
        /// <summary>
        /// Parts are checked and recreated in this order; PartName is the key looked up in
        /// ProjectParts and PartType is passed to creation.
        /// </summary>
        static List<MissingPartInfo> s_mpi = new List<MissingPartInfo>
        {
            new MissingPartInfo() { PartName = "Piping", PartType = ProjectPartType.ePiping },
            new MissingPartInfo() { PartName = "Iso",    PartType = ProjectPartType.eIso },
            new MissingPartInfo() { PartName = "Ortho",  PartType = ProjectPartType.eOrtho }
        };

        /// <param name="created">
        /// A set that will be cleared initially, and will be populated by
        /// any project parts that were added
        /// </param>
        public static bool Run(HashSet<ProjectPartType> created, IntPtr owner, PlantProject plantPrj)
        {
            // Cleared first so the caller's set holds only the parts created by this call.
            created.Clear();
            ProjectPartCollection projectParts = plantPrj.ProjectParts;
            bool foundMissingParts = false;

            if(!MinorMigrationRequired(plantPrj))
            {
                return false;
            }

            bool bServerProject = false;
            bool bServerMigrationRequired = ServerMinorMigationRequired(plantPrj, out bServerProject);

            // A vault project that needs no server migration, including when nobody is signed in,
            // stops here even if parts are missing locally; non-vault projects continue.
            if (bServerProject && !bServerMigrationRequired)
            {
                return false;
            }

			try
			{
				// Starts with Success false, so Complete receives a failed result when the lock
				// cannot be taken.
				MinorMigrationResults rst = new MinorMigrationResults();
				using (ServerProjectMigrationMinor serverMigration = new ServerProjectMigrationMinor(plantPrj))
				{
					if(!serverMigration.Prepare())
					{
						// When Prepare fails, Complete is never called and nothing is changed.
						return false;
					}
					using (FileLock fileUptodateLock = PnPCommonUIMgdCs.PnPCommonUtilClass.TryGetProjectLockWithRetry(owner, plantPrj))
					{
						if(fileUptodateLock != null)
						{
							//  Create project parts that are missing, e.g. had been externally deleted
							foreach (MissingPartInfo mpi in s_mpi)
							{
								Project project = projectParts[mpi.PartName];
								// A null lookup marks a missing part, and the part is added to
								// created only when creation reports success.
								if (project == null && PrjMgrBaseUsrCtrl.CreateProjectPartEx(out project, plantPrj, mpi.PartType, true))
								{
									created.Add(mpi.PartType);
								}
							}
							rst = PerformMinorProjectMigration(plantPrj);
							if(rst.Success)
							{
								foundMissingParts = true;
							}

							if (created.Count > 0)
							{
								// New parts are saved with the project, while the Piping
								// minor-version change is saved by PerformMinorProjectMigration
								// itself.
								plantPrj.Save();
							}
						}
					}

					// Called whether or not the lock was obtained, handing the migration result
					// back to the server session.
					serverMigration.Complete(rst);
				}
			}
            catch (Exception)
            {
            }


			//  We return true here only if at least one project part has been created
			//  or the minor data migration succeeded.
			return created.Count > 0 || foundMissingParts ? true : false;
        }
        #region Private methods
        static bool PartAddRequired(PlantProject plantProject)
        {
            foreach (MissingPartInfo mpi in s_mpi)
            {
                if (plantProject.ProjectParts[mpi.PartName] == null)
                {
                    return true;
                }
            }
            return false;
        }

        static bool MinorDataMigrationRequired(PlantProject plantProj)
        {
            // Without a Piping part this returns false, so a project missing that part is caught
            // by PartAddRequired instead.
            Project piping = plantProj.ProjectParts["Piping"];
            if(piping == null)
            {
                return false;
            }

            return MinorDataMigrationRequired(new Tuple<string, string>(piping.Version, piping.VersionMinor));
        }

        static bool MinorDataMigrationRequired(Tuple<string, string> version)
        {
            // A minor migration is considered only when the major version equals
            // PRJ_VERSION_CURRENT; any other major is left alone.
            if (String.Compare(version.Item1, PnPProjectUtils.PRJ_VERSION_CURRENT, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            // Returns true only when the major also equals PRJ_VERSION_10 and the minor is neither
            // current, nor newer than current, nor PRJ_MINOR_VERSION_10_1.
            if (String.Compare(version.Item1, PnPProjectUtils.PRJ_VERSION_10, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (String.Compare(version.Item2, PnPProjectUtils.PRJ_MINOR_VERSION_CURRENT, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return false;
                }
                int iVer = 0;
                // A minor string that fails to parse yields 0, so it never counts as newer and
                // falls through to the 10_1 check.
                Int32.TryParse(version.Item2, out iVer);
                int piCur = 0;
                Int32.TryParse(PnPProjectUtils.PRJ_MINOR_VERSION_CURRENT, out piCur);
                if(iVer > piCur)
                {
                    return false;
                }

                if (String.Compare(version.Item2, PnPProjectUtils.PRJ_MINOR_VERSION_10_1, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Check whether any migration has to be performed when opening the project
        /// </summary>
        static bool MinorMigrationRequired(PlantProject plantProj)
        {
            if (PartAddRequired(plantProj))
            {
                return true;
            }
            if (MinorDataMigrationRequired(plantProj))
            {
                return true;
            }
            return false;
        }

        static bool ServerMinorMigationRequired(PlantProject plantProj, out bool bServerProject)
        {
            bServerProject = false;
            if (!DocumentServerUtils.IsVaultBasedProject(plantProj))
            {
                return false;
            }
            bServerProject = true;

            DocumentServer ds = plantProj.DocumentService;
            // Not being signed in counts as no migration needed, which makes Run return false for
            // a vault project.
            if (!ds.SignedIn)
            {
                return false;
            }

            // Applies the same version rule as the local check, but to the version the server
            // reports.
            return MinorDataMigrationRequired(ds.GetProjectVersion(plantProj));
        }

        static MinorMigrationResults PerformMinorProjectMigration(PlantProject plantProj)
        {
			MinorMigrationResults migResult = new MinorMigrationResults() { Success = false};
            // Checked again here, so a project that needs no data migration returns Success false
            // without changes.
            if (!MinorDataMigrationRequired(plantProj))
            {
                return migResult;
            }

            PipingProject pipingPart = plantProj.ProjectParts["Piping"] as PipingProject;
            // Success becomes true whenever the Piping part is a PipingProject; otherwise the
            // result stays failed.
            if(pipingPart != null)
            {
                //  PRJ_MINOR_VERSION_10_1
                if (String.Compare(pipingPart.Version, PnPProjectUtils.PRJ_VERSION_10, StringComparison.OrdinalIgnoreCase) == 0 &&
                    String.Compare(pipingPart.VersionMinor, PnPProjectUtils.PRJ_MINOR_VERSION_10_1, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // Builds spec items from the spec folder, then lists every SPEC item as an
                    // affected file.
                    pipingPart.CreateSpecItemsFromSpecFolder();
					foreach(PnPProjectItem prjItem in pipingPart.GetProjectItemsByType("SPEC"))
					{
                        migResult.ProjectFilesAffected.Add(prjItem as PnPProjectFile);
					}
                    // Stamping PRJ_MINOR_VERSION_10_1 and saving makes later checks return false,
                    // so the upgrade runs only once.
                    pipingPart.SetVersionMinor(PnPProjectUtils.PRJ_MINOR_VERSION_10_1);
                    pipingPart.Save();
                }

                migResult.Success = true;
            }

			return migResult;
        }
        #endregion
    }
}
