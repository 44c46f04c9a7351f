using System.Linq;
using Autodesk.ProcessPower.PnP3dDataLinks;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.P3dUI
{
    /// <summary>The ortho drawing settings (current view, scale and display switches), kept with the other settings.</summary>
    public partial class UISettings
    {
        public string OrthoView
        {
            get { return Setting("OrthoView"); }
            set { SetSetting("OrthoView", value, SettingType.OrthoView); }
        }

        public string OrthoViewName
        {
            get { return Setting("OrthoViewName"); }
            set { SetSetting("OrthoViewName", value, SettingType.Ortho); }
        }

        public string OrthoScale
        {
            get { return Setting("OrthoScale"); }
            set { SetSetting("OrthoScale", value, SettingType.ORTHOSCALE); }
        }

        public bool DisplayInsulation
        {
            get { return Setting("DisplayInsulation") == "1"; }
            set { SetSetting("DisplayInsulation", value ? "1" : "0", SettingType.INSULATION_FLAG); }
        }

        public bool DisplayMarkers
        {
            get { return Setting("DisplayMarkers") == "1"; }
            set { SetSetting("DisplayMarkers", value ? "1" : "0", SettingType.DISCONNECT_MARKERS); }
        }

        public bool DisplayPlaceholder
        {
            get { return Setting("DisplayPlaceholder") == "1"; }
            set { SetSetting("DisplayPlaceholder", value ? "1" : "0", SettingType.PLACE_HOLDER_DISPLAY); }
        }

        /// <summary>Whether the drawing regenerates when a display switch changes (on unless set off).</summary>
        public bool RegenDwgOnVarChange
        {
            get { return Setting("RegenDwgOnVarChange") != "0"; }
            set { SetSetting("RegenDwgOnVarChange", value ? "1" : "0", SettingType.Ortho); }
        }

        /// <summary>The piping part's line groups (with bNumberedOnly, those that have a line number); none without a project.</summary>
        public PipeLineGroupData[] AllPipingLineNumbers(bool bNumberedOnly)
        {
            PipingProject piping = PlantApplication.CurrentProject == null ? null : PlantApplication.CurrentProject.ProjectParts["Piping"] as PipingProject;
            return piping == null ? new PipeLineGroupData[0] : piping.DataLinksManager3d.GetLineGroups(bNumberedOnly).ToArray();
        }
    }
}
