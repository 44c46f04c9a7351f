using System.Data;
using System.Drawing;

namespace Autodesk.ProcessPower.PnP3dContentMgd
{
    /// <summary>
    /// What the script list (ScriptGroups.xml) says of a script's parameters and ports, in its optional columns:
    /// Params ("D:Outside diameter,L:Length", name and tip pairs, each optionally followed by ":type:default", e.g.
    /// "L:Length:LENGTH:100") and ConnPortNum (the number of ports).
    /// </summary>
    public partial class PnP3dACPScript
    {
        public List<PnP3dACPParam> Params { get; private set; } = new List<PnP3dACPParam>();

        public int ConnPortNum { get; private set; }

        internal void ReadParams(string parameters, string portCount)
        {
            foreach (string item in (parameters ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = item.Split(new[] { ':' }, 4);
                PnP3dACPParam param = new PnP3dACPParam(pair[0].Trim(), pair.Length > 1 ? pair[1].Trim() : string.Empty);
                param.ParamType = pair.Length > 2 ? pair[2].Trim() : string.Empty;
                param.DefaultValue = pair.Length > 3 ? pair[3].Trim() : string.Empty;
                Params.Add(param);
            }
            int count;
            ConnPortNum = int.TryParse(portCount, out count) ? count : 0;
        }
    }

    /// <summary>A parameter of a script: its name and the tip that tells what it is.</summary>
    public class PnP3dACPParam
    {
        public PnP3dACPParam(string name, string longTip)
        {
            ParamName = name;
            LongTip = longTip;
        }

        public string ParamName { get; private set; }
        public string LongTip { get; private set; }
        /// <summary>The kind of value (LENGTH, ANGLE ...); empty when the list gives none.</summary>
        public string ParamType { get; internal set; }
        public string DefaultValue { get; internal set; }
    }

    public partial class PnP3dACPAdapter
    {
        /// <summary>The names of the scripts of a group (a part type), in list order.</summary>
        public List<string> getScripts(string group)
        {
            return ScriptRows().Where(r => string.Equals(Read(r, "Group"), group, StringComparison.OrdinalIgnoreCase))
                .Select(r => Read(r, "ScriptName")).ToList();
        }

        /// <summary>The scripts of a part type whose EndType column is empty or names the end type.</summary>
        public List<string> getScripts(string partType, string endType)
        {
            return ScriptRows().Where(r => string.Equals(Read(r, "Group"), partType, StringComparison.OrdinalIgnoreCase)
                    && (Read(r, "EndType").Length == 0 || Read(r, "EndType").Split(',').Any(e => string.Equals(e.Trim(), endType, StringComparison.OrdinalIgnoreCase))))
                .Select(r => Read(r, "ScriptName")).ToList();
        }

        /// <summary>The parameters' names joined by commas ("D,L"), as a part's ContentGeometryParamDefinition holds them.</summary>
        public string getCompoundMetaData(List<PnP3dACPParam> parameters)
        {
            return string.Join(",", parameters.Select(p => p.ParamName));
        }

        public Bitmap getPreviewImage(string scriptName)
        {
            return string.IsNullOrEmpty(scriptName) ? null : LoadImage(scriptName + ".png");
        }

        public Bitmap getSizingImage(string scriptName)
        {
            return string.IsNullOrEmpty(scriptName) ? null : LoadImage(scriptName + "_sizing.png");
        }

        private static IEnumerable<DataRow> ScriptRows()
        {
            DataTable table = ScriptGroupDataSet.Tables[0];
            return table.Columns.Contains("ScriptName") ? table.Rows.Cast<DataRow>() : Enumerable.Empty<DataRow>();
        }
    }
}
