using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Styles
{
    // Members 015's project setup (BaseStyleControl) calls: a style's colour, its symbol's library path, and setting
    // the symbol again.
    public abstract partial class Style
    {
        /// <summary>The style's colour (by layer when none was set); a line style keeps its own.</summary>
        public unsafe Color Color
        {
            get
            {
                if (this is LineStyle lineStyle)
                    return lineStyle.Color;
                global::AcPpStyle* style = GetImpObj();
                Color result = style->ColorMethod == 0 ? Color.FromColorIndex(ColorMethod.ByLayer, 256)
                    : (ColorMethod)style->ColorMethod == ColorMethod.ByColor
                        ? Color.FromRgb((byte)(style->ColorRgb >> 16), (byte)(style->ColorRgb >> 8), (byte)style->ColorRgb)
                        : Color.FromColorIndex((ColorMethod)style->ColorMethod, style->ColorIndex);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                if (this is LineStyle lineStyle)
                {
                    lineStyle.Color = value;
                    return;
                }
                AssertWriteEnabled();
                global::AcPpStyle* style = GetImpObj();
                style->ColorMethod = (int)value.ColorMethod;
                style->ColorIndex = value.ColorIndex;
                style->ColorRgb = (value.Red << 16) | (value.Green << 8) | value.Blue;
                GC.KeepAlive(this);
            }
        }

        /// <summary>The drawing (symbol library) the style's symbol block comes from.</summary>
        public unsafe string SymbolPath
        {
            get { string result = new string(GetImpObj()->SymbolPath); GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); Module1.SetString(ref GetImpObj()->SymbolPath, value); GC.KeepAlive(this); }
        }

        /// <summary>
        /// Sets the style's symbol: its name and library path; the style then draws the block named blockName when the
        /// style's drawing holds one.
        /// </summary>
        public void SetSymbolNamePath(string symbolName, string symbolPath, string blockName)
        {
            SymbolName = symbolName;
            SymbolPath = symbolPath;
            if (string.IsNullOrEmpty(blockName) || Database == null)
                return;
            using (Transaction tr = Database.TransactionManager.StartOpenCloseTransaction())
            {
                BlockTable blocks = (BlockTable)tr.GetObject(Database.BlockTableId, OpenMode.ForRead);
                if (blocks.Has(blockName))
                    BlockTableRecord = blocks[blockName];
                tr.Commit();
            }
        }
    }
}
