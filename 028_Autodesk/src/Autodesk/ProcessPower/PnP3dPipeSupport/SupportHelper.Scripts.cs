using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.ProcessPower.PnP3dContentMgd;

namespace Autodesk.ProcessPower.PnP3dPipeSupport
{
    public enum SupportType
    {
        eSupport,
        eDummyLeg,
        eTrapezeBar,
        eVerticalSupport,
        eBaseSupport,
        eCustom
    }

    /// <summary>
    /// A support script of the content's script list (ScriptGroups.xml): its name, group and short tip, its type (by
    /// the P3D support names, as GetSupportType reads them) and whether the support may be flipped (the list's optional
    /// CanFlip column; flippable unless it says 0 or false).
    /// </summary>
    public class SupportInfo
    {
        public string ScriptName { get; set; }
        public string GroupDescription { get; set; }
        public string ScriptDescription { get; set; }
        public SupportType Type { get; set; }
        public bool CanFlip { get; set; } = true;
    }

    public partial class SupportHelper
    {
        private static readonly string[] s_verticalSupports = { "CSGE002", "CSGB010", "CSGB011" };

        /// <summary>The support scripts of the content (those named CSG*), read from its script list each time.</summary>
        public static List<SupportInfo> Scripts
        {
            get
            {
                return PnP3dACPAdapter.ScriptGroupDataSet.Tables[0].Rows.Cast<DataRow>()
                    .Where(row => Text(row, "ScriptName").StartsWith("CSG", StringComparison.OrdinalIgnoreCase)).Select(Info).ToList();
            }
        }

        /// <summary>The support script of that name (case ignored); null when the content lists none.</summary>
        public static SupportInfo FindSupportInfo(string scriptName)
        {
            return Scripts.FirstOrDefault(info => string.Equals(info.ScriptName, scriptName, StringComparison.OrdinalIgnoreCase));
        }

        private static SupportInfo Info(DataRow row)
        {
            string name = Text(row, "ScriptName");
            string canFlip = Text(row, "CanFlip");
            return new SupportInfo
            {
                ScriptName = name,
                GroupDescription = Text(row, "Group"),
                ScriptDescription = Text(row, "ShortTip"),
                Type = name.StartsWith("CSGD", StringComparison.OrdinalIgnoreCase) ? SupportType.eDummyLeg
                    : name.StartsWith("CSGT", StringComparison.OrdinalIgnoreCase) ? SupportType.eTrapezeBar
                    : name.StartsWith("CSGF", StringComparison.OrdinalIgnoreCase) ? SupportType.eBaseSupport
                    : s_verticalSupports.Contains(name, StringComparer.OrdinalIgnoreCase) ? SupportType.eVerticalSupport
                    : SupportType.eSupport,
                CanFlip = canFlip != "0" && !string.Equals(canFlip, "false", StringComparison.OrdinalIgnoreCase)
            };
        }

        private static string Text(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? row[column].ToString() : string.Empty;
        }
    }
}
