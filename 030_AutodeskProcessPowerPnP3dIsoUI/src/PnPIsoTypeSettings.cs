/*
 * Holds one iso style: its deserialized configuration definition, its client settings, and flags
 * that decide what gets written back. LoadIsoStyle reads the configuration XML and adds a
 * FittingToFitting theme with two supporting filters when no theme implements
 * IIsoFittingToFittingConfig. It then reads or creates the client settings. SaveIsoStyle writes
 * the configuration when it was modified or merely read, and writes the client settings when they
 * report changes. Reading IsoConfigSettings sets IsoStyleAccessed and assigning it sets
 * IsoStyleModified, so any access through the property leads to a rewrite.
 */
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnP3dIsoDbx;
using System;
using System.Linq;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class PnPIsoTypeSettings
    {
        private IsoConfigDefinition m_IsoConfig;

        public string IsoStyleName { get; set; }
        /// <summary>
        /// The getter sets IsoStyleAccessed, so even LoadIsoStyle's own reads set it. That is why
        /// loading clears the flag again at the end.
        /// </summary>
        public IsoConfigDefinition IsoConfigSettings
        {
            get
            {
                IsoStyleAccessed = true;
                return m_IsoConfig;
            }
            set
            {
                IsoStyleModified = true;
                m_IsoConfig = value;
            }
        }
        public PnPClientIsoSettings IsoClientSettings { get; set; }
        public bool IsoStyleModified { get; set; }
        public bool IsoStyleAccessed { get; set; }
        public bool IsNewCreated { get; set; }
        public IsoSettingsInteractor.NumberingTypeUI? SpoolAnnotationsNumberingState { get; set; }

        public PnPIsoTypeSettings(string isoStyleName)
        {
            IsoStyleName = isoStyleName;
        }

        /// <summary>
        /// A style file that fails to load throws, so the caller does not take the style as loaded.
        /// </summary>
        public void LoadIsoStyle()
        {
            try
            {
                string isoConfigXmlFilePath = PnPIsoFilePathsManager.GetIsoConfigFilePath(IsoStyleName);
                // With no configuration path, the method returns early and leaves both settings
                // objects and both flags as they were.
                if (string.IsNullOrEmpty(isoConfigXmlFilePath))
                    return;

                IsoConfigSettings = Iso.Util.Deserialize<Autodesk.ProcessPower.Iso.Config.IsoConfigDefinition>(isoConfigXmlFilePath);

                // Add "FittingToFitting" filters and "FittingToFitting" theme if missing

                bool modified = false;
                if (IsoConfigSettings.Themes.Where(t => t is IIsoFittingToFittingConfig).Count() == 0)
                {
                    // The new theme is a clone of the first existing theme. A style with no themes
                    // gets nothing added, and modified stays false.
                    var curTheme = IsoConfigSettings.Themes.FirstOrDefault();
                    if (curTheme != null)
                    {
                        modified = true;
                        IsoFittingToFittingConfig toFittingTheme = new IsoFittingToFittingConfig(curTheme.Clone());
                        toFittingTheme.Name = "FittingToFitting";
                        IsoConfigSettings.Themes.Add(toFittingTheme);
                        IsoFilter toFittingFilter = new IsoFilter();
                        toFittingFilter.Name = "FittingToFitting";
                        int iNumber = 1;
                        var existingFilters = IsoConfigSettings.Filters.Where(f => f.Name.StartsWith("FittingToFitting", StringComparison.Ordinal));
                        // existingFilters is a deferred query, so each test re-reads the filter
                        // list. For example, if FittingToFitting and FittingToFitting_1 already
                        // exist, the loop tries _1 and then settles on FittingToFitting_2.
                        while (existingFilters.Where(f => f.Name == toFittingFilter.Name).Count() > 0)
                        {
                            toFittingFilter.Name = string.Format($"FittingToFitting_{iNumber++}");
                        }
                        toFittingFilter.Filter = "Type LIKE 'Reducer*' OR Type='CAP' OR Type='PLUG' OR Type = 'Gasket' OR Type = 'Flange' OR Type = 'Olet' OR Type = 'Bolt' OR Type LIKE 'Valve*' OR Type = 'Olet' OR Type LIKE 'Instrument*' OR Type LIKE 'Tee*' OR Type LIKE 'Elbow*' OR Type LIKE 'Cross*' OR Type LIKE '*Weld' OR Type='COUPLING' OR Type LIKE 'END-POSITION-*'";
                        IsoConfigSettings.Filters.Add(toFittingFilter);

                        IsoFilter toFittingEndFilter = new IsoFilter();
                        toFittingEndFilter.Name = "FittingToFittingEndPoint";
                        // The end-point filter is named the same way, using its own counter reset
                        // to 1.
                        iNumber = 1;
                        existingFilters = IsoConfigSettings.Filters.Where(f => f.Name.StartsWith("FittingToFittingEndPoint", StringComparison.Ordinal));
                        while (existingFilters.Where(f => f.Name == toFittingEndFilter.Name).Count() > 0)
                        {
                            toFittingEndFilter.Name = string.Format($"FittingToFittingEndPoint_{iNumber++}");
                        }
                        toFittingEndFilter.Filter = "Type LIKE 'Tee*' OR Type LIKE 'Elbow*' OR Type LIKE 'Cross*' OR Type = 'Olet' OR Type LIKE 'END-POSITION-*'";
                        IsoConfigSettings.Filters.Add(toFittingEndFilter);

                        // The theme refers to both filters by their final names, including any
                        // numeric suffix added above.
                        toFittingTheme.StartsWith = new FilterAttribute() { Filter = toFittingEndFilter.Name };
                        toFittingTheme.EndsWith = new FilterAttribute() { Filter = toFittingEndFilter.Name };
                        toFittingTheme.ContainsOnly = new FilterAttribute() { Filter = toFittingFilter.Name };
                    }
                }

                // Only the added theme counts as a change. This overrides the flag the
                // IsoConfigSettings setter raised on assignment. IsoStyleAccessed is cleared
                // because the getter calls in this method set it.
                IsoStyleModified = modified;
                IsoStyleAccessed = false;
                bool newPCF;
                // When the out flag is true, the client XML at that path is read. Otherwise a
                // fresh PnPClientIsoSettings is created.
                string IsoClientSettingsXmlFilePath = PnPIsoFilePathsManager.GetClientConfigFilePath(IsoStyleName, out newPCF);
                if (newPCF)
                {
                    IsoClientSettings = PnPClientIsoSettings.FromXmlFile(IsoClientSettingsXmlFilePath);
                }

                else
                {
                    IsoClientSettings = new PnPClientIsoSettings();
                }
                // Set in both branches, so the client settings carry this style's name however
                // they were obtained.
                IsoClientSettings.IsoStyleName = IsoStyleName;
            }
            catch
            {
                throw;
            }
        }


        public void SaveIsoStyle()
        {
            try
            {
                // A style that was only read is still rewritten, because the getter set
                // IsoStyleAccessed. The Serialize call reads the property again, which sets the
                // flag once more, so it is cleared after serializing.
                if (IsoStyleModified || IsoStyleAccessed)
                {
                    Autodesk.ProcessPower.Iso.Util.Serialize(PnPIsoFilePathsManager.GetIsoConfigFilePath(IsoStyleName), IsoConfigSettings, true);
                    IsoStyleAccessed = false;

                }
                // Any failure in either write, including a null IsoClientSettings, is swallowed by
                // the empty catch, so callers see no error.
                if (IsoClientSettings.IsModified)
                {
                    string IsoClientSettingsXmlFilePath = PnPIsoFilePathsManager.GetClientConfigFilePath(IsoStyleName);
                    IsoClientSettings.ToXmlFile(IsoClientSettingsXmlFilePath);
                }
            }
            catch
            {

            }
        }
    }
}
