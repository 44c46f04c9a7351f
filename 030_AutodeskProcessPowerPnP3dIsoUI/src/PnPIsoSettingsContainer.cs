using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// A container class which basically holds all items that are used throughout the execution of the ISOGEN UI.
    /// This is not a static or a singleton class as we need to differntiate between diferent Pspx'es.
    /// This is the container of all global static values that are required during the entire ISOGEN generation process.
    /// </summary>
    public class PnPIsoSettingsContainer
    {
        private PnPIsoTypeSettings m_CurrentIsoTypeSettings;


        /// <summary>
        /// Property to Fetch the current Project Units type from Project
        /// </summary>
        public ProjectUnitsType ProjectType { get; set; }

        /// <summary>
        /// Container object which contains all the iso setting and helpers
        /// </summary>
        public PnPIsoTypeSettings CurrentIsoTypeSettings
        {
            get
            {
                return m_CurrentIsoTypeSettings;
            }

            set
            {
                m_CurrentIsoTypeSettings = value;

                // Clearing the current settings only clears the client settings.
                // IsoSettingsInteractor.IsoTypeSettings and LastOpenedIsoStyle keep the previous
                // style's values.
                if (m_CurrentIsoTypeSettings == null)
                {
                    ClientIsoSettingsInteractor.IsoClientSettings = null;
                }
                else
                {
                    // Setting a style pushes it into the interactors the rest of the tool reads
                    // and records its name as the last opened style, so every assignment has these
                    // side effects.
                    IsoSettingsInteractor.IsoTypeSettings = m_CurrentIsoTypeSettings;
                    ClientIsoSettingsInteractor.IsoClientSettings = m_CurrentIsoTypeSettings.IsoClientSettings;
                    ClientIsoSettingsInteractor.CurrentIsoStyleName = m_CurrentIsoTypeSettings.IsoStyleName;
                    PnPIsoSettingsAccess.LastOpenedIsoStyle = m_CurrentIsoTypeSettings.IsoStyleName;
                }
            }
        }

        /// <summary>
        /// collection of iso style names
        /// </summary>
        public StringCollection NewIsoStyleNames { get; set; }

        /// <summary>
        /// Class to manage the ISO style and ISO settings files(row data)
        /// </summary>
        public PnPIsoSettingsManager IsoSettingsManager { get; set; }

        /// <summary>
        /// Constructor initializes the class
        /// </summary>
        public PnPIsoSettingsContainer()
        {
            IsoSettingsManager = new PnPIsoSettingsManager();
            NewIsoStyleNames = new StringCollection();
            // Goes through the property setter rather than the field, so the shared client
            // settings are cleared too.
            CurrentIsoTypeSettings = null;
            // Repeats the clear the setter has just done for null, so the shared client settings
            // are empty even if the setter's null branch changes.
            ClientIsoSettingsInteractor.IsoClientSettings = null;
            RefreshProjectType();
        }

        /// <summary>
        /// This function loads the ISO settings for a given Isogen file
        /// just by just passing the name of the isogen file. It will look for
        /// loaded specification files on the client and in case it find them it will load them in to the XMLSettings list.
        /// </summary>
        /// <param name="IsoStyleName">The Isogen file NAME WITHOUT DIR ATTRIBUTES</param>
        /// <returns>If load was successful returns the loaded settings, other wise returns null</returns>
        public PnPIsoTypeSettings LoadIsoStyleSettings(string IsoStyleName)
        {
            // Load the settings
            return IsoSettingsManager.LoadIsoSettings(IsoStyleName);
        }

        /// <summary>
        /// Delegates to the manager's FetchIsoTypeSettings, which is a separate call from
        /// LoadIsoSettings.
        /// </summary>
        public PnPIsoTypeSettings FetchIsoStyleSettings(string IsoStyleName)
        {
            return IsoSettingsManager.FetchIsoTypeSettings(IsoStyleName);
        }

        /// <summary>
        /// Refresh Project Type
        /// </summary>
        private void RefreshProjectType()
        {
            // Takes a one-time copy in the constructor. It does not follow later project changes
            // unless this is called again.
            ProjectType = ProjectUnit;
        }

        /// <summary>
        /// Static property to get the project unit
        /// </summary>
        public static ProjectUnitsType ProjectUnit
        {
            get
            {
                // The cast yields null when the "Piping" project part is missing or is not a
                // PipingProject.
                Autodesk.ProcessPower.P3dProjectParts.PipingProject pipingProject = PlantApplication.ProjectPart("Piping") as Autodesk.ProcessPower.P3dProjectParts.PipingProject;

                if (pipingProject != null)
                {
                    return pipingProject.ProjectUnitsType;
                }

                // With no piping project loaded, the units default to metric.
                return ProjectUnitsType.METRIC;
            }
        }
    }
}
