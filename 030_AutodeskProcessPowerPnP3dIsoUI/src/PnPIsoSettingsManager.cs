/*
 * Caches one PnPIsoTypeSettings per iso style name, loading a style from its files the first time
 * it is requested and reusing it afterwards. RefreshIsoSettings discards the cached entry and
 * reloads it, and LoadIsoSettings() preloads every style that GetIsoTypes reports.
 * SaveIsoSettings() copies the current style's sample PCF path to every cached style, then saves
 * each one and clears its modified flag. IsoStylesModified reports whether any cached style is
 * still flagged.
 */
using Autodesk.ProcessPower.PnP3dIsoDbx;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{

    public class PnPIsoSettingsManager
    {
        /// <summary>
        /// Keys use the default case-sensitive comparer, so "Iso" and "ISO" would be separate
        /// entries, although SaveIsoSettings matches the current style ignoring case.
        /// </summary>
        private Dictionary<string, PnPIsoTypeSettings> m_IsoSettings = new Dictionary<string, PnPIsoTypeSettings>();
        /// <summary>
        /// A duplicate name returns false and keeps the first entry. A null style name makes the
        /// dictionary lookup throw.
        /// </summary>
        public bool AddIsoSettings(PnPIsoTypeSettings IsoTypeSettings)
        {
            if (m_IsoSettings.ContainsKey(IsoTypeSettings.IsoStyleName))
            {
                return false;
            }
            m_IsoSettings.Add(IsoTypeSettings.IsoStyleName, IsoTypeSettings);
            return true;
        }

        /// <summary>
        /// Any exception from loading is swallowed and returned as null. The failed style is never
        /// added to the cache, so a later call tries to load it again.
        /// </summary>
        public PnPIsoTypeSettings LoadIsoSettings(string IsoStyleName)
        {
            try
            {
                if (string.IsNullOrEmpty(IsoStyleName))
                    return null;

                if (m_IsoSettings.ContainsKey(IsoStyleName))
                {
                    m_IsoSettings.TryGetValue(IsoStyleName, out PnPIsoTypeSettings isoSettings);
                    return isoSettings;
                }
                else
                {
                    PnPIsoTypeSettings isoSettings = new PnPIsoTypeSettings(IsoStyleName);
                    isoSettings.LoadIsoStyle();
                    AddIsoSettings(isoSettings);
                    return isoSettings;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// LoadIsoSettings after removing existing settings kept in memory from previous loads.
        /// </summary>
        public PnPIsoTypeSettings RefreshIsoSettings(string IsoStyleName)
        {
            try
            {
                if (string.IsNullOrEmpty(IsoStyleName))
                    return null;

                if (m_IsoSettings.ContainsKey(IsoStyleName))
                {
                    m_IsoSettings.Remove(IsoStyleName);
                }

                PnPIsoTypeSettings isoSettings = new PnPIsoTypeSettings(IsoStyleName);
                isoSettings.LoadIsoStyle();
                AddIsoSettings(isoSettings);
                return isoSettings;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Return values are ignored, so styles that fail to load simply stay out of the cache.
        /// </summary>
        public void LoadIsoSettings()
        {
            var settingsList = Autodesk.ProcessPower.ProjectManager.PnPIsoPathHelper.GetIsoTypes();
            foreach (string IsoStyleName in settingsList)
            {
                LoadIsoSettings(IsoStyleName);
            }
        }

        public string[] IsoStyleNames => m_IsoSettings.Select(c => c.Key).ToArray();

        /// <summary>
        /// Example: if the current style is "A" and its client settings hold a sample path, styles
        /// "B" and "C" receive the same path before each one is saved. With no match or an empty
        /// path, nothing is copied.
        /// </summary>
        public void SaveIsoSettings()
        {
            string czSamplePcfPath = string.Empty;
            var currentisoStyle = ISOUIUtils.GetCurrentIsoStyle();
            foreach (var isoConfigSetting in m_IsoSettings)
            {
                if (string.Compare(isoConfigSetting.Key, currentisoStyle, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    czSamplePcfPath = isoConfigSetting.Value.IsoClientSettings?.IsoSamplePcfPath;
                    break;
                }
            }

            foreach (var isoConfigSetting in m_IsoSettings)
            {
                if (!string.IsNullOrEmpty(czSamplePcfPath) && isoConfigSetting.Value.IsoClientSettings != null)
                {
                    isoConfigSetting.Value.IsoClientSettings.IsoSamplePcfPath = czSamplePcfPath;
                }
                SaveIsoSettings(isoConfigSetting.Key);
            }
        }

        /// <summary>
        /// An unknown name leaves isoSettings null, and the next line then throws a
        /// NullReferenceException. The flag is reset after SaveIsoStyle returns, even if that
        /// method swallowed an error.
        /// </summary>
        public void SaveIsoSettings(string IsoStyleName)
        {
            m_IsoSettings.TryGetValue(IsoStyleName, out PnPIsoTypeSettings isoSettings);
            isoSettings.SaveIsoStyle();
            isoSettings.IsoStyleModified = false;
        }

        public void ClearIsoSettings()
        {
            if (m_IsoSettings != null && m_IsoSettings.Count > 0)
            {
                m_IsoSettings.Clear();
            }
        }

        public bool IsoStylesModified
        {
            get
            {
                bool bIsModified = false;
                foreach (KeyValuePair<string, PnPIsoTypeSettings> kvp in m_IsoSettings)
                {
                    if (kvp.Value.IsoStyleModified)
                    {
                        bIsModified = true;
                        break;
                    }
                }
                return bIsModified;
            }
        }
    }
}
