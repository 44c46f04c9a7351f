/*
 * Gathers the editing state for a whole isometric configuration definition: one context for the
 * default theme, one for each other theme, the project's unit system, and the dimension, table,
 * text and leader style names tied to the default theme. The constructor reads the piping
 * project's units first, because loading the default theme picks the metric or imperial dimension
 * style from them. It then loads the styles and the themes. WriteThemes pushes the edited values
 * back into the same definition objects, the default theme first and then each override.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class IsoThemesContext
    {
        /// <summary>
        /// Created empty in Initialize before the style-name step runs.
        /// </summary>
        public StringCollection DimensionStyles { get; set; }
        public StringCollection MLeaderStyles { get; set; }
        public StringCollection TableStyles { get; set; }
        public StringCollection TextStyles { get; set; }
        public StringCollection LayerNames { get; set; }

        public IsoThemeContext DefaultThemeContext = null;
        /// <summary>
        /// Holds one context for each theme in the definition except the one named "Default", in
        /// the definition's order.
        /// </summary>
        public List<IsoThemeContext> OverrideThemesConext = new List<IsoThemeContext>();
        private IsoConfigDefinition m_configDef = null;

        public string DimensionStyle { get; set; }
        public string TableStyle { get; set; }
        public string TextStyle { get; set; }
        public string LeaderStyle { get; set; }

        /// <summary>
        /// True for any project units type other than Imperial. It stays false when there is no
        /// current project or no piping part, which selects the imperial style.
        /// </summary>
        bool IsMetric = false;
        public IsoThemesContext(IsoConfigDefinition def)
        {
            InitializeProjectUnit();
            Initialize(def);
        }

        private void InitializeProjectUnit()
        {
            Autodesk.ProcessPower.ProjectManager.PlantProject activeProject = PlantApplication.CurrentProject;
            if (activeProject == null)
            {
                return;
            }

            // The part is looked up by the name "Piping"; a part of another type gives null
            // through the as cast.
            PipingProject pipeProject = activeProject.ProjectParts["Piping"] as PipingProject;
            if (pipeProject == null)
            {
                return;
            }

            IsMetric = (pipeProject.ProjectUnitsType != Autodesk.ProcessPower.ProjectManager.ProjectUnitsType.Imperial);
        }

        private void Initialize(IsoConfigDefinition def)
        {
            m_configDef = def;

            DimensionStyles = new StringCollection();
            MLeaderStyles = new StringCollection();
            TableStyles = new StringCollection();
            TextStyles = new StringCollection();
            LayerNames = new StringCollection();

            // Runs after the five collections exist and before any theme is read.
            GetStylesNames();

            InitializeDefaultTheme();

            GetOverrideThemes();
        }

        public void WriteThemes()
        {
            WriteDefaultTheme();

            WriteOverrideThemes();
        }

        private void InitializeDefaultTheme()
        { 
            if(m_configDef == null)
            {
                return;
            }

            IsoConfig config = m_configDef.DefaultTheme;
            if (config == null)
            {
                return;
            }

            // The default context is built and read before the early returns below, so it exists
            // even when the units, table or annotation settings are missing.
            DefaultThemeContext = new IsoThemeContext(config, true);
            DefaultThemeContext.ReadTheme();

            IsoUnitsConfig isoUnitConfig = m_configDef.Units;
            if (isoUnitConfig == null)
            {
                return;
            }

            IsoUnitsConfigInfo dimStyle = isoUnitConfig.DimensionsStyle;
            // Only the slot matching the project units is read; the other slot is left untouched
            // in the definition.
            if (IsMetric)
            {
                DimensionStyle = dimStyle.Metric;
            }
            else
            {
                DimensionStyle = dimStyle.Imperial;
            }

            IsoTableConfig tableConfig = m_configDef.Table;
            if (tableConfig == null)
            {
                return;
            }

            IsoTableLayout tableLayout = null;
            // Only the first table layout supplies TableStyle. With no layouts the method stops,
            // and the text and leader styles stay unset.
            if (tableConfig.TableLayouts.Count > 0)
            {
                tableLayout = tableConfig.TableLayouts[0];
            }

            if (tableLayout == null)
            {
                return;
            }
            TableStyle = tableLayout.StyleName;

            IsoAnnotationConfig annoConfig = config.Annotations;
            if (annoConfig == null)
            {
                return;
            }

            // The text and leader styles come from the default theme's "Standard" annotation style
            // and "AsNeeded" leader style. Whichever lookup fails first leaves the later property
            // unset.
            IsoAnnoStyle annoStyle = annoConfig.GetAnnotationStyle("Standard");
            if (annoStyle == null)
            {
                return;
            }
            TextStyle = annoStyle.TextStyle;

            IsoAnnoLeaderStyle leaderStyle = annoConfig.GetAnnotationLeaderStyle("AsNeeded");
            if (leaderStyle == null)
            {
                return;
            }

            LeaderStyle = leaderStyle.MLeaderStyle;
        }

        private void GetOverrideThemes()
        {
            if (m_configDef == null)
            {
                return;
            }

            Collection<IsoConfig> themes = m_configDef.Themes;

            OverrideThemesConext.Clear();

            foreach (IsoConfig theme in themes)
            {
                // The theme named "Default" is skipped because DefaultThemeContext already covers
                // it. Overrides are read with isDefault false, so their disabled schemes show the
                // placeholder.
                if (theme.Name == "Default")
                {
                    continue;
                }
                IsoThemeContext themeContext = new IsoThemeContext(theme, false);
                themeContext.ReadTheme();
                OverrideThemesConext.Add(themeContext);
            }
        }

        private void WriteDefaultTheme()
        {
            if(m_configDef == null)
            {
                return;
            }

            IsoConfig config = m_configDef.DefaultTheme;
            if (config == null)
            {
                return;
            }

            // With no default context nothing in the definition is written, not even the units or
            // the table styles.
            if (DefaultThemeContext == null)
            {
                return;
            }

            DefaultThemeContext.WriteTheme();

            IsoUnitsConfig isoUnitConfig = m_configDef.Units;
            if (isoUnitConfig == null)
            {
                return;
            }

            IsoUnitsConfigInfo dimStyle = isoUnitConfig.DimensionsStyle;
            if (IsMetric)
            {
                // Writes only the slot for the current unit system, matching
                // InitializeDefaultTheme; the info object is then assigned back to the units
                // config.
                dimStyle.Metric = DimensionStyle;
            }
            else
            {
                dimStyle.Imperial = DimensionStyle;
            }
            isoUnitConfig.DimensionsStyle = dimStyle;

            // Uses the same lookups as InitializeDefaultTheme, so each value goes back to the
            // object it was read from.
            IsoTableConfig tableConfig = m_configDef.Table;
            if (tableConfig == null)
            {
                return;
            }

            IsoTableLayout tableLayout = null;
            if (tableConfig.TableLayouts.Count > 0)
            {
                tableLayout = tableConfig.TableLayouts[0];
            }

            if (tableLayout == null)
            {
                return;
            }
            tableLayout.StyleName = TableStyle;

            IsoAnnotationConfig annoConfig = config.Annotations;
            if (annoConfig == null)
            {
                return;
            }

            IsoAnnoStyle annoStyle = annoConfig.GetAnnotationStyle("Standard");
            if (annoStyle == null)
            {
                return;
            }
            annoStyle.TextStyle = TextStyle;

            IsoAnnoLeaderStyle leaderStyle = annoConfig.GetAnnotationLeaderStyle("AsNeeded");
            if (leaderStyle == null)
            {
                return;
            }

            leaderStyle.MLeaderStyle = LeaderStyle;
        }

        private void WriteOverrideThemes()
        {
            if(OverrideThemesConext == null)
            {
                return;
            }

            // Each override writes into its own IsoConfig. This loop still runs when the default
            // theme could not be written, because WriteThemes calls both steps.
            foreach (IsoThemeContext themeContext in OverrideThemesConext)
            {
                themeContext.WriteTheme();
            }
        }
    }
}
