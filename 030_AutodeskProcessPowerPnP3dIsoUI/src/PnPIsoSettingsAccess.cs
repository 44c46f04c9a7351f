/*
 * Holds process-wide iso settings state: the settings most recently loaded or set, plus a cache of
 * interactor pairs keyed by iso style name. Load, Reload or Set must run for a style before the
 * interactor properties are read, because those look up LastOpenedIsoStyle in the cache. Clean
 * drops the current settings, the cache and the manager's loaded settings.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.P3dProjectParts;


namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public static class PnPIsoSettingsAccess
    {
        
        public static void Load(string isoStyleName)
        {
            if (string.IsNullOrEmpty(isoStyleName))
                return;

            LastOpenedIsoStyle = isoStyleName;

            m_currentSettings = IsoSettingsManager.LoadIsoSettings(isoStyleName);

            // An existing pair is kept, so after a repeated Load it still wraps the settings from
            // the first load while CurrentIsoTypeSettings holds the newly loaded ones.
            if (!m_interactors.ContainsKey(isoStyleName))
            {
                m_interactors[isoStyleName] = (
                    IsoSettings: new IsoSettingsInteractor(m_currentSettings),
                    ClientSettings: new ClientIsoSettingsInteractor(m_currentSettings?.IsoClientSettings)
                    );
            }

            ISOUIUtils.ResetATRSettingsMananger();
        }

        public static void Reload(string isoStyleName)
        {
            // Reload always rebuilds the pair but leaves LastOpenedIsoStyle unchanged.
            m_currentSettings = IsoSettingsManager.RefreshIsoSettings(isoStyleName);
            
            m_interactors[isoStyleName] = (
                IsoSettings: new IsoSettingsInteractor(m_currentSettings),
                ClientSettings: new ClientIsoSettingsInteractor(m_currentSettings?.IsoClientSettings)
                );

            ISOUIUtils.ResetATRSettingsMananger();
        }

        public static void Set(string isoStyleName, PnPIsoTypeSettings settings)
        {
            LastOpenedIsoStyle = isoStyleName;
            // settings must not be null, since its IsoClientSettings is read below.
            m_currentSettings = settings;

            m_interactors[isoStyleName] = (
                IsoSettings: new IsoSettingsInteractor(m_currentSettings),
                ClientSettings: new ClientIsoSettingsInteractor(m_currentSettings.IsoClientSettings));
        }

        public static void Clean()
        {
            m_currentSettings = null;
            m_interactors.Clear();
            IsoSettingsManager.ClearIsoSettings();
        }

        /// <summary>
        /// Throws if LastOpenedIsoStyle is null or has no cache entry, for example after Clean.
        /// </summary>
        public static IsoSettingsInteractor IsoSettingsInteractor => m_interactors[LastOpenedIsoStyle].IsoSettings;
        public static ClientIsoSettingsInteractor ClientIsoSettingsInteractor => m_interactors[LastOpenedIsoStyle].ClientSettings;
        
        public static PnPIsoSettingsManager IsoSettingsManager { get; } = new PnPIsoSettingsManager();
        public static PnPIsoTypeSettings CurrentIsoTypeSettings => m_currentSettings;
        public static ProjectUnitsType ProjectUnit 
        { 
            get 
            {
                // Falls back to metric units when no piping project part is available.
                var project = PlantApplication.ProjectPart("Piping") as PipingProject;
                if(project != null)
                    return project.ProjectUnitsType;
                return ProjectUnitsType.MetricUnits;
            }
        }
        public static Iso.Config.IsoConfig CurrentTheme
        {
            get
            {
                // Picks the theme named LastOpenedDimensionTheme, otherwise the first theme,
                // otherwise null; current settings must already be loaded.
                var theme = m_currentSettings.IsoConfigSettings.Themes.FirstOrDefault(c => c.Name == LastOpenedDimensionTheme) ??
                 m_currentSettings.IsoConfigSettings.Themes.FirstOrDefault();
                return theme;
            }
        }

        public static string LastOpenedIsoStyle { get; private set; }
        public static string LastOpenedDimensionTheme { get; set; }
        private static PnPIsoTypeSettings m_currentSettings;
        private static readonly Dictionary<string, (IsoSettingsInteractor IsoSettings, ClientIsoSettingsInteractor ClientSettings)> m_interactors = new();
    }
}
