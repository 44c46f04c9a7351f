/*
 * Carries one sheet's data from gathering to the Excel export: its name, part and graphic
 * settings, per-column descriptions keyed by column name, an optional picture with a link path, a
 * row count and a list of block names. ExportViewColumnDsc describes one column; DecorateSheet
 * uses its index, hidden flag, type name and comments to hide columns, add validation and write
 * header comments.
 */
namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    public class SheetDescriptionData : Autodesk.ProcessPower.Common.ISheetDescription
    {
        public string SheetName { get; set; }

        #region Client Data Items: for special purpose

        public string PartType = string.Empty;
        public string GraphicMode = string.Empty;
        public string GeoScript = string.Empty;
        public string GeoParms = string.Empty;

        #endregion Client Data items.

        #region virtual columns

        /// <summary>
        /// Keys are looked up by column name during decoration, including keys containing
        /// "PortName" and the block and weight unit names.
        /// </summary>
        public Dictionary<string, ExportViewColumnDsc> ColumnDescriptions = new Dictionary<string, ExportViewColumnDsc>();

        #endregion virtual columns

        #region Data Items between get data and excel cells

        public bool bAllPortSame;
        public Image Image;
        public Image DimensionImage;
        public string DimensionImagePath = string.Empty;
        public int RowCnt;
        /// <summary>
        /// Joined with commas to form the drop-down list for the block column.
        /// </summary>
        public List<string> Blocks = new List<string>();

        #endregion
    }

    public class ExportViewColumnDsc
    {
        public ExportViewColumnDsc(string Name, string ValueType, bool bReadOnly, bool bhidden, string Comments)
        {
            this.Name = Name;
            this.Type = ValueType;
            this.ReadOnly = bReadOnly;
            this.IsHidden = bhidden;
            this.Comments = Comments;
        }

        public ExportViewColumnDsc()
        {
        }

        public string DisplayName;
        public string Name { get; set; }

        /// <summary>
        /// Zero-based; the worksheet column number is index + 1.
        /// </summary>
        public int index;

        public bool ReadOnly { get; set; }

        public bool IsHidden { get; set; }

        /// <summary>
        /// Compared by name against "System.Double", "System.Int32" and "System.Int16", ignoring
        /// case, to decide on numeric validation.
        /// </summary>
        public string Type { get; set; }

        public string Comments { get; set; }
    }
}
