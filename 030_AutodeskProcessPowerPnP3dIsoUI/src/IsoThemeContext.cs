/*
 * Holds an editable copy of one isometric theme's settings. ReadTheme copies them out of an
 * IsoConfig and WriteTheme copies them back into the same objects. ReadTheme fills the flags, the
 * scales and a map of symbol layer schemes, and keeps the special "All" and "Default" schemes in
 * their own fields. Both methods walk dimensions, then annotations, then symbols, and stop at the
 * first missing section, so later sections are neither read nor written. A non-default theme shows
 * a disabled scheme as placeholder text instead of its layer name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnP3dIsoUI.Properties;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class IsoThemeContext
    {
        /// <summary>
        /// The config this context reads from and writes to; ReadTheme and WriteTheme both do
        /// nothing when it is null.
        /// </summary>
        IsoConfig m_Theme;
        public bool IsDefaultTheme = false;
        public string Name = string.Empty;

        /// <summary>
        /// Placeholder stored in LayerTypeAndName for a scheme that a non-default theme leaves
        /// disabled. WriteTheme matches this exact text to disable the scheme again, so a real
        /// layer with the same name would be treated as the placeholder.
        /// </summary>
        public static string SAMEASDEFAULTTHEME { get { return Resources.IDS_ISOTHEME_SAMEASDEFAULTTHEME; } }

        public bool IsThemeOn { get; set; }
        public bool IsReportingOn { get; set; }

        public double SymbolScale { get; set; }
        public double AnnotationTextScale { get; set; }

        public bool IsAnnotationOn { get; set; }

        public bool IsDimensionOn { get; set; }

        /// <summary>
        /// Maps each scheme name other than "All" and "Default" to its layer name or to
        /// SAMEASDEFAULTTHEME. ReadTheme rebuilds it with Add, so two schemes with the same name
        /// throw ArgumentException.
        /// </summary>
        public Dictionary<string, string> LayerTypeAndName = new Dictionary<string, string>();

        public string DefaultLayer = "0";
        public bool LayerSchemesSpecified { get; set; }
        /// <summary>
        /// Reports false whenever LayerSchemesSpecified is false, whatever the "All" scheme holds.
        /// The setter writes Enabled on that scheme and creates one if none exists.
        /// </summary>
        public bool IsAllLayerSame
        {
            get
            {
                if (LayerSchemesSpecified)
                {
                    return m_LayerAll.Enabled;
                }
                return false;
            }
            set
            {
                if (m_LayerAll == null)
                {
                    m_LayerAll = new IsoSymbolLayerScheme();
                    m_LayerAll.Name = STRING_ALL;
                }
                m_LayerAll.Enabled = value;
            }
        }
        /// <summary>
        /// After ReadTheme finds an "All" scheme with a layer, this refers to that scheme inside
        /// the config. Setting IsAllLayerSame or LayerNameForAll then changes the config at once,
        /// before WriteTheme runs.
        /// </summary>
        IsoSymbolLayerScheme m_LayerAll = null;
        string m_layerNameForAll = string.Empty;

        public string LayerNameForAll
        {
            get
            {
                return m_layerNameForAll;
            }
            set
            {
                // Null or empty input is ignored, so the stored name can't be cleared through this
                // setter.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                if (m_LayerAll == null)
                {
                    m_LayerAll = new IsoSymbolLayerScheme();
                    m_LayerAll.Name = STRING_ALL;
                }

                m_layerNameForAll = value;
                m_LayerAll.LayerName = value;
            }
        }

        string STRING_DEFAULT = "Default";
        string STRING_ALL = "All";

        public IsoThemeContext(IsoConfig theme, bool isDefault)
        {
            m_Theme = theme;
            IsDefaultTheme = isDefault;

            // Created up front so IsAllLayerSame and LayerNameForAll have a scheme to update even
            // when the config has no "All" scheme.
            m_LayerAll = new IsoSymbolLayerScheme();
            m_LayerAll.Name = STRING_ALL;
        }

        public void ReadTheme()
        {
            if (m_Theme == null)
            {
                return;
            }

            Name = m_Theme.Name;
            IsThemeOn = m_Theme.Enabled;
            IsReportingOn = m_Theme.Reporting;

            IsoDimensionConfig dimConfig = m_Theme.Dimensions;
            if (dimConfig == null)
            {
                return;
            }
            IsDimensionOn = dimConfig.Enabled;

            IsoAnnotationConfig annoConfig = m_Theme.Annotations;
            if (annoConfig == null)
            {
                return;
            }
            IsAnnotationOn = annoConfig.Enabled;
            AnnotationTextScale = annoConfig.ScaleFactor;

            IsoSymbolConfig symbolConfig = m_Theme.Symbols;
            if (symbolConfig == null)
            {
                return;
            }
            SymbolScale = symbolConfig.Scale;
            Collection<IsoSymbolLayerScheme> schemes = symbolConfig.LayerSchemes;
            
            // Cleared before the scheme loop so a repeated ReadTheme doesn't keep old entries;
            // this line isn't reached when an earlier section is missing.
            LayerTypeAndName.Clear();

            LayerSchemesSpecified = symbolConfig.LayerSchemesSpecified;
            if (schemes == null)
            {
                return;
            }

            foreach (IsoSymbolLayerScheme scheme in schemes)
            {
                // Schemes without a layer name are skipped, so they never enter LayerTypeAndName
                // and WriteTheme leaves them unchanged.
                if (!string.IsNullOrEmpty(scheme.LayerName))
                {
                    if (scheme.Name == STRING_ALL)
                    {
                        m_LayerAll = scheme;
                        m_layerNameForAll = scheme.LayerName;
                    }
                    else if (scheme.Name == STRING_DEFAULT)
                    {
                        DefaultLayer = scheme.LayerName;
                    }
                    else if (!IsDefaultTheme && !scheme.Enabled)
                    {
                        LayerTypeAndName.Add(scheme.Name, SAMEASDEFAULTTHEME);
                    }
                    else
                    {
                        LayerTypeAndName.Add(scheme.Name, scheme.LayerName);
                    }
                }
            }
        }

        public void WriteTheme()
        {
            if (m_Theme == null)
            {
                return;
            }

            m_Theme.Enabled = IsThemeOn;
            m_Theme.Reporting = IsReportingOn;

            IsoDimensionConfig dimConfig = m_Theme.Dimensions;
            if (dimConfig == null)
            {
                return;
            }
            dimConfig.Enabled = IsDimensionOn;

            IsoAnnotationConfig annoConfig = m_Theme.Annotations;
            if (annoConfig == null)
            {
                return;
            }
            annoConfig.Enabled = IsAnnotationOn;
            // Only the default theme writes its text scale, so an override's edited
            // AnnotationTextScale is not saved.
            if (IsDefaultTheme)
            {
                annoConfig.ScaleFactor = AnnotationTextScale;
            }

            IsoSymbolConfig symbolConfig = m_Theme.Symbols;
            if (symbolConfig == null)
            {
                return;
            }

            symbolConfig.Scale = SymbolScale;

            Collection<IsoSymbolLayerScheme> schemes = symbolConfig.LayerSchemes;
            if (schemes == null)
            {
                return;
            }

            foreach (IsoSymbolLayerScheme scheme in schemes)
            {
                string schemeName = scheme.Name;

                // The "All" scheme gets m_layerNameForAll, which stays empty unless ReadTheme
                // found a name or LayerNameForAll was set.
                if (schemeName == STRING_ALL)
                {
                    scheme.LayerName = m_layerNameForAll;
                }
                else
                { 
                    string schemeLayer = string.Empty;
                    // Names missing from the map, such as "Default", and empty values leave the
                    // scheme as it is, so DefaultLayer is never written back.
                    if (LayerTypeAndName.TryGetValue(schemeName, out schemeLayer))
                    {
                        if (!string.IsNullOrEmpty(schemeLayer))
                        {
                            // Reverses ReadTheme. The placeholder disables the scheme and keeps
                            // its old layer name; any other value sets the layer and enables the
                            // scheme, so a disabled scheme in the default theme comes back
                            // enabled.
                            if (!IsDefaultTheme && schemeLayer == SAMEASDEFAULTTHEME)
                            {
                                scheme.Enabled = false;
                            }
                            else
                            {
                                scheme.LayerName = schemeLayer;
                                scheme.Enabled = true;
                            }
                        }
                    }
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
