using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Interop
{
    /// <summary>
    /// What the line list (063) shows of a P&amp;ID or 3D row: its kind, class, place on its line, size and spec, the
    /// drawing it lies in and, for a piece of a line, the stretch of the line segment (StartParam..EndParam).
    /// </summary>
    public partial class PnPInteropPIDDataItem
    {
        /// <summary>The kind of row. The mixed-case names are the same kinds under the names the palette uses.</summary>
        public enum Type
        {
            UNKNOWN,
            LINE_GROUP,
            LINE,
            EQUIPMENT,
            EQUIPMENT_NOZZLE,
            EQUIPMENT_COMPONENT,
            DRAWING,
            OPE,
            P3D_CONNECTOR,
            Line = LINE,
            Equipment = EQUIPMENT,
            Nozzle = EQUIPMENT_NOZZLE,
            Pipe = EQUIPMENT_COMPONENT,
            Drawing = DRAWING
        }

        /// <summary>Where an asset sits on its line: inline, at the line's start or end connection, or where a branch leaves or joins.</summary>
        public enum PositionOnLine
        {
            UNKNOWN,
            MAIN,
            INLINE,
            START_OPC,
            END_OPC,
            FROM_BRANCH,
            TO_BRANCH
        }

        public PnPInteropPIDDataItem()
        {
        }

        public PnPInteropPIDDataItem(int rowId, string tagValue, string equipTagValue, string className, string displayName)
        {
            RowId = rowId;
            TagValue = tagValue;
            EquipTagValue = equipTagValue;
            ClassName = className;
            DisplayName = displayName;
        }

        public Type PartType { get; set; }

        public string ClassName { get; set; }

        public string DisplayName { get; set; }

        public PositionOnLine Position { get; set; }

        public string Size { get; set; }

        public string Spec { get; set; }

        public double StartParam { get; set; }

        public double EndParam { get; set; }

        public ObjectId DbId { get; set; }

        public int DwgId { get; set; } = -1;

        public string DwgGuid { get; set; }

        public string DwgTitle { get; set; }

        /// <summary>The row this one belongs to (a nozzle's equipment, a connector's other drawing); -1 for none.</summary>
        public int RelatedRowId { get; set; } = -1;

        public int PortsCount { get; set; }

        public PnPInteropPIDDataItem Clone()
        {
            return (PnPInteropPIDDataItem)MemberwiseClone();
        }
    }
}
