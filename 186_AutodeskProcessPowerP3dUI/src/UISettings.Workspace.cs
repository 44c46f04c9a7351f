/*
 * Maps the workspace routing settings onto name/value strings that Setting and SetSetting keep in
 * the drawing's "P3dUISettings" Xrecord. Each getter reads the drawing anew and each setter writes
 * it, then raises the change event with its SettingType. Flags are stored as "1"/"0", numbers as
 * invariant round-trip text, colours as their index and justification as its enum name, and a
 * missing or unreadable value falls back to a default. Two further methods read project data
 * instead: the Piping part's unit system and the P&ID line numbers.
 */
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.P3dUI
{
    /// <summary>The routing settings the workspace ribbon shows (compass, elevation, slope, offsets, line numbers).</summary>
    public partial class UISettings
    {
        /// <summary>
        /// Justification stores these member names and parses them back, so renaming a member makes
        /// values already saved under the old name read as CC.
        /// </summary>
        public enum JustType { BC, BL, BR, CC, CL, CR, TC, TL, TR }

        public enum ProjectUnit { IMPERIAL, METRIC }

        /// <summary>
        /// Every flag reads true only for the stored text "1"; a missing entry or a drawing without
        /// settings reads false.
        /// </summary>
        public bool CompassEnabled { get { return Flag("CompassEnabled"); } set { SetFlag("CompassEnabled", value, SettingType.CompassEnabled); } }
        public bool CompassSnapEnabled { get { return Flag("CompassSnapEnabled"); } set { SetFlag("CompassSnapEnabled", value, SettingType.CompassSnapEnabled); } }
        public bool CompassTickmarkEnabled { get { return Flag("CompassTickmarkEnabled"); } set { SetFlag("CompassTickmarkEnabled", value, SettingType.CompassTickmarkEnabled); } }
        public bool CompassToleranceRoutingEnabled { get { return Flag("CompassToleranceRoutingEnabled"); } set { SetFlag("CompassToleranceRoutingEnabled", value, SettingType.CompassToleranceRoutingEnabled); } }
        public bool CutbackFlag { get { return Flag("CutbackFlag"); } set { SetFlag("CutbackFlag", value, SettingType.CUT_BACK_ROUTING_ENABLED); } }
        public bool LockElevationFlag { get { return Flag("LockElevationFlag"); } set { SetFlag("LockElevationFlag", value, SettingType.ELEVATION_LOCK); } }
        public bool SlopeFlag { get { return Flag("SlopeFlag"); } set { SetFlag("SlopeFlag", value, SettingType.SLOPE_LOCK_FLAG); } }
        public bool StubinFlag { get { return Flag("StubinFlag"); } set { SetFlag("StubinFlag", value, SettingType.STUBIN_FLAG); } }
        public bool OffsetConnectFlag { get { return Flag("OffsetConnectFlag"); } set { SetFlag("OffsetConnectFlag", value, SettingType.OFF_SET_CONNECT); } }
        public bool LockPointOfSupport { get { return Flag("LockPointOfSupport"); } set { SetFlag("LockPointOfSupport", value, SettingType.LOCK_POINT_OF_SUPPORT); } }
        public bool PipeBendFlag { get { return Flag("PipeBendFlag"); } set { SetFlag("PipeBendFlag", value, SettingType.ROUTE_BEND_RADIUS); } }

        /// <summary>Angles in radians; distances in drawing units.</summary>
        public double CompassSnapIncrement { get { return Number("CompassSnapIncrement"); } set { SetNumber("CompassSnapIncrement", value, SettingType.CompassSnapIncrement); } }
        /// <summary>
        /// A missing or unparsable number reads 0.0, so an unset increment is zero rather than a
        /// default step.
        /// </summary>
        public double CompassTickmarkIncrement { get { return Number("CompassTickmarkIncrement"); } set { SetNumber("CompassTickmarkIncrement", value, SettingType.CompassTickmarkIncrement); } }
        public double CompassToleranceSnapIncrement { get { return Number("CompassToleranceSnapIncrement"); } set { SetNumber("CompassToleranceSnapIncrement", value, SettingType.CompassToleranceSnapIncrement); } }
        /// <summary>The compass diameter in screen pixels.</summary>
        public uint CompassDiameter { get { return (uint)Number("CompassDiameter"); } set { SetNumber("CompassDiameter", value, SettingType.CompassDiameter); } }
        public double Elevation { get { return Number("Elevation"); } set { SetNumber("Elevation", value, SettingType.Elevation); } }
        /// <summary>
        /// SlopeRise and SlopeRun raise the same Slope type, so a listener cannot tell which one
        /// changed, and setting both commits two transactions and raises two events.
        /// </summary>
        public double SlopeRise { get { return Number("SlopeRise"); } set { SetNumber("SlopeRise", value, SettingType.Slope); } }
        public double SlopeRun { get { return Number("SlopeRun"); } set { SetNumber("SlopeRun", value, SettingType.Slope); } }
        /// <summary>
        /// OffsetU and OffsetV likewise share HorizontalOffset.
        /// </summary>
        public double OffsetU { get { return Number("OffsetU"); } set { SetNumber("OffsetU", value, SettingType.HorizontalOffset); } }
        public double OffsetV { get { return Number("OffsetV"); } set { SetNumber("OffsetV", value, SettingType.HorizontalOffset); } }
        /// <summary>
        /// SetSetting stores a null value as an empty string, so the getter never returns null.
        /// </summary>
        public string CurrentLineNumber { get { return Setting("CurrentLineNumber"); } set { SetSetting("CurrentLineNumber", value, SettingType.LineNumChanged); } }

        /// <summary>The compass colour (kept as its colour index); by layer when none is set.</summary>
        public Color CompassColor
        {
            get
            {
                short index;
                // With no stored or readable index the colour is ACI 256, which is ByLayer.
                return Color.FromColorIndex(ColorMethod.ByAci, short.TryParse(Setting("CompassColor"), out index) ? index : (short)256);
            }
            // The index is written in invariant culture so short.TryParse reads it back in any
            // locale.
            set { SetSetting("CompassColor", value.ColorIndex.ToString(CultureInfo.InvariantCulture), SettingType.CompassColorSetting); }
        }

        /// <summary>Where routed pipes are placed about the picked point; centred when none is set.</summary>
        public JustType Justification
        {
            get
            {
                JustType type;
                // An empty or unknown stored name falls back to CC, the centred justification.
                return System.Enum.TryParse(Setting("Justification"), out type) ? type : JustType.CC;
            }
            set { SetSetting("Justification", value.ToString(), SettingType.Justification); }
        }

        /// <summary>
        /// Raises the shared change event without storing anything, for callers that changed state
        /// themselves.
        /// </summary>
        public void RaiseSettingChanged(SettingType type)
        {
            if (s_settingChanged != null)
                s_settingChanged(this, type);
        }

        /// <summary>The units of the current project's piping part; imperial without one.</summary>
        public ProjectUnit GetProjectUnit()
        {
            // The "as" cast gives null when there is no Piping part or it is not a PipingProject,
            // and the method then answers IMPERIAL.
            PipingProject piping = PlantApplication.ProjectPart("Piping") as PipingProject;
            return piping != null && piping.ProjectUnitsType == ProjectUnitsType.Metric ? ProjectUnit.METRIC : ProjectUnit.IMPERIAL;
        }

        /// <summary>The line numbers (Tag) of the P&amp;ID part's line groups, as listed; empty without the part.</summary>
        public StringCollection AllPIDLineNumbers()
        {
            // The collection is returned empty, never null, whenever the P&ID part, its data links
            // or the table are absent.
            StringCollection numbers = new StringCollection();
            Project pnid = PlantApplication.ProjectPart("PnId");
            if (pnid == null || pnid.DataLinksManager == null)
                return numbers;
            var db = pnid.DataLinksManager.GetPnPDatabase();
            // Checking table and column first keeps a project without line groups from failing on
            // the indexer.
            if (!db.Tables.Contains("PipeLineGroup") || !db.Tables["PipeLineGroup"].AllColumns.Contains("Tag"))
                return numbers;
            // Rows with a null Tag are skipped, so the list can be shorter than the table;
            // duplicates are kept.
            foreach (var row in db.Tables["PipeLineGroup"].Select().Where(r => !r.IsNull("Tag")))
                numbers.Add(System.Convert.ToString(row["Tag"], CultureInfo.InvariantCulture));
            return numbers;
        }

        private static bool Flag(string name)
        {
            // The comparison is exact, so "true" or "01" read false.
            return Setting(name) == "1";
        }

        private void SetFlag(string name, bool value, SettingType type)
        {
            SetSetting(name, value ? "1" : "0", type);
        }

        private static double Number(string name)
        {
            double value;
            // Parsing uses invariant culture, so "1.5" reads 1.5 in any locale, and a failure
            // gives 0.0.
            return double.TryParse(Setting(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0.0;
        }

        private void SetNumber(string name, double value, SettingType type)
        {
            // The "R" format writes enough digits that Number reads back exactly the double
            // written; 0.1 is stored as "0.1".
            SetSetting(name, value.ToString("R", CultureInfo.InvariantCulture), type);
        }
    }
}
