/*
 * Reads and writes settings kept in the native style objects: text fields and a bit set for every
 * style, a line style's own colour, layer, linetype, scale, weight and plot style, and an
 * annotation style's placement settings. Each setter first checks that the object is open for
 * write, then changes the native field. Each accessor keeps the wrapper alive until the native
 * access ends, so finalization cannot free the native object in between. Enum values are stored as
 * plain numbers and cast back on reading.
 */
using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Styles
{
    // Members 047 (AutoPLANT import) sets on the styles it makes: description, block name, tag kind and which entity
    // properties the drawing gives; a line style's own entity properties; an annotation style's placement settings.
    public abstract partial class Style
    {
        /// <summary>
        /// Each flag is its own bit of UseDatabaseFlags, so they combine freely: 5 means colour and
        /// linetype are both set.
        /// </summary>
        private const int UseColor = 1, UseLayer = 2, UseLinetype = 4, UseLinetypeScale = 8, UseLineWeight = 16, UsePlotStyle = 32;

        public unsafe string Description
        {
            get { string result = new string(GetImpObj()->Description); GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); Module1.SetString(ref GetImpObj()->Description, value); GC.KeepAlive(this); }
        }

        /// <summary>The name of the style's block.</summary>
        public unsafe string SymbolName
        {
            // Setting it only stores the text; the style's block id is a separate field and stays
            // as it is.
            get { string result = new string(GetImpObj()->SymbolName); GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); Module1.SetString(ref GetImpObj()->SymbolName, value); GC.KeepAlive(this); }
        }

        public unsafe TagType TagType
        {
            // Stored as an int, so a number with no TagType member still reads back as that
            // number.
            get { TagType result = (TagType)GetImpObj()->TagType; GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); GetImpObj()->TagType = (int)value; GC.KeepAlive(this); }
        }

        public bool UseDatabaseColor { get => UsesDatabase(UseColor); set => SetUseDatabase(UseColor, value); }
        public bool UseDatabaseLayer { get => UsesDatabase(UseLayer); set => SetUseDatabase(UseLayer, value); }
        public bool UseDatabaseLinetype { get => UsesDatabase(UseLinetype); set => SetUseDatabase(UseLinetype, value); }
        public bool UseDatabaseLinetypeScale { get => UsesDatabase(UseLinetypeScale); set => SetUseDatabase(UseLinetypeScale, value); }
        public bool UseDatabaseLineWeight { get => UsesDatabase(UseLineWeight); set => SetUseDatabase(UseLineWeight, value); }
        public bool UseDatabasePlotStyle { get => UsesDatabase(UsePlotStyle); set => SetUseDatabase(UsePlotStyle, value); }

        private unsafe bool UsesDatabase(int flag)
        {
            // Example: with flags 5, UseLayer (2) gives 5 & 2 = 0, false; UseColor (1) gives 5 & 1
            // = 1, true.
            bool result = (GetImpObj()->UseDatabaseFlags & flag) != 0;
            GC.KeepAlive(this);
            return result;
        }

        private unsafe void SetUseDatabase(int flag, bool value)
        {
            AssertWriteEnabled();
            // Only the one bit changes: setting UseLayer on 5 gives 5 | 2 = 7, and clearing
            // UseColor on 5 gives 5 & ~1 = 4.
            GetImpObj()->UseDatabaseFlags = value ? GetImpObj()->UseDatabaseFlags | flag : GetImpObj()->UseDatabaseFlags & ~flag;
            GC.KeepAlive(this);
        }
    }

    public partial class AssetStyle
    {
        /// <summary>The native join a join type stands for (047's names onto the native joins).</summary>
        private static global::AcPpAssetStyle.JoinType NativeJoin(JoinType joinType)
        {
            // The pairs are fixed case by case, not by matching names (Normal gives EndLine, Round
            // gives SegmentBreaker).
            switch (joinType)
            {
                case JoinType.None: return global::AcPpAssetStyle.JoinType.NoJoin;
                case JoinType.Normal: return global::AcPpAssetStyle.JoinType.EndLine;
                case JoinType.Light: return global::AcPpAssetStyle.JoinType.InLine;
                case JoinType.Round: return global::AcPpAssetStyle.JoinType.SegmentBreaker;
                case JoinType.Destroy: return global::AcPpAssetStyle.JoinType.SegmentGroupBreaker;
                // A value outside the five named joins is cast across by its number.
                default: return (global::AcPpAssetStyle.JoinType)joinType;
            }
        }
    }

    public partial class LineStyle
    {
        public unsafe Color Color
        {
            get
            {
                global::AcPpLineStyle* style = GetImpObj();
                // A stored method of 0, which is no ColorMethod value, reads as ByLayer with index
                // 256. ByColor rebuilds the colour from the three RGB bytes. Any other method
                // pairs with the stored colour index.
                Color result = style->ColorMethod == 0 ? Color.FromColorIndex(ColorMethod.ByLayer, 256)
                    : (ColorMethod)style->ColorMethod == ColorMethod.ByColor ? Color.FromRgb(style->Red, style->Green, style->Blue)
                    : Color.FromColorIndex((ColorMethod)style->ColorMethod, style->ColorIndex);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                AssertWriteEnabled();
                global::AcPpLineStyle* style = GetImpObj();
                // All five fields are written whatever the method, so the getter can rebuild the
                // colour from whichever fields its method uses; the method is kept as its byte
                // value.
                style->ColorMethod = (byte)value.ColorMethod;
                style->ColorIndex = value.ColorIndex;
                style->Red = value.Red;
                style->Green = value.Green;
                style->Blue = value.Blue;
                GC.KeepAlive(this);
            }
        }

        public unsafe ObjectId LayerId
        {
            get { ObjectId result = Module1.ToObjectId(GetImpObj()->LayerId); GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); GetImpObj()->LayerId = Module1.ToNativeId(value); GC.KeepAlive(this); }
        }

        public unsafe ObjectId LinetypeId
        {
            get { ObjectId result = Module1.ToObjectId(GetImpObj()->LinetypeId); GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); GetImpObj()->LinetypeId = Module1.ToNativeId(value); GC.KeepAlive(this); }
        }

        /// <summary>
        /// Stored as given; no range check is made here, so a zero or negative scale is kept.
        /// </summary>
        public unsafe double LinetypeScale
        {
            get { double result = GetImpObj()->LinetypeScale; GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); GetImpObj()->LinetypeScale = value; GC.KeepAlive(this); }
        }

        public unsafe LineWeight LineWeight
        {
            // Kept as the LineWeight's int value, for example LineWeight030 as 30, and cast back
            // on reading.
            get { LineWeight result = (LineWeight)GetImpObj()->LineWeight; GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); GetImpObj()->LineWeight = (int)value; GC.KeepAlive(this); }
        }

        public unsafe string PlotStyleName
        {
            get { string result = new string(GetImpObj()->PlotStyleName); GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); Module1.SetString(ref GetImpObj()->PlotStyleName, value); GC.KeepAlive(this); }
        }
    }

    public partial class AnnotationStyle
    {
        /// <summary>A new annotation style, not yet in a drawing; bSimple makes it one for simple (text) annotations.</summary>
        public unsafe AnnotationStyle(bool bSimple)
            : this((IntPtr)Module1.New<global::AcPpAnnotationStyle>("AcPpAnnotationStyle"), true)
        {
            // The constructor chain made this wrapper the owner of the new native style
            // (autoDelete true); the kind is stored as a 1 or 0 byte.
            GetImpObj()->Simple = bSimple ? (byte)1 : (byte)0;
        }

        public unsafe AnnotationAutoInsertOptions AnnotationAutoInsertOptions
        {
            // These options enums name only the value 0; any other stored number still reads back,
            // as an unnamed value.
            get { var result = (AnnotationAutoInsertOptions)GetImpObj()->AutoInsert; GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); GetImpObj()->AutoInsert = (int)value; GC.KeepAlive(this); }
        }

        public unsafe AnnotationLeaderOptions AnnotationLeaderOptions
        {
            get { var result = (AnnotationLeaderOptions)GetImpObj()->Leader; GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); GetImpObj()->Leader = (int)value; GC.KeepAlive(this); }
        }

        public unsafe AnnotationOrientationOptions AnnotationOrientationOptions
        {
            get { var result = (AnnotationOrientationOptions)GetImpObj()->Orientation; GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); GetImpObj()->Orientation = (int)value; GC.KeepAlive(this); }
        }

        public unsafe bool Linked
        {
            // The bool settings are native bytes: any nonzero value reads true, and true writes 1.
            get { bool result = GetImpObj()->Linked != 0; GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); GetImpObj()->Linked = value ? (byte)1 : (byte)0; GC.KeepAlive(this); }
        }

        public unsafe bool UseTargetProps
        {
            get { bool result = GetImpObj()->UseTargetProps != 0; GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); GetImpObj()->UseTargetProps = value ? (byte)1 : (byte)0; GC.KeepAlive(this); }
        }

        public unsafe bool ScaleOnInsert
        {
            get { bool result = GetImpObj()->ScaleOnInsert != 0; GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); GetImpObj()->ScaleOnInsert = value ? (byte)1 : (byte)0; GC.KeepAlive(this); }
        }

        public unsafe Point2d PositionalOffset
        {
            get { Point2d result = GetImpObj()->PositionalOffset; GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); GetImpObj()->PositionalOffset = value; GC.KeepAlive(this); }
        }

        public unsafe double ScaleFactor
        {
            get { double result = GetImpObj()->ScaleFactor; GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); GetImpObj()->ScaleFactor = value; GC.KeepAlive(this); }
        }

        public unsafe ScaleMode ScaleMode
        {
            // Read and written through the embedded base-style record (Style.Scale) rather than a
            // field of the annotation style itself; the enum is cast by number both ways.
            get { ScaleMode result = (ScaleMode)GetImpObj()->Style.Scale; GC.KeepAlive(this); return result; }
            set { AssertWriteEnabled(); GetImpObj()->Style.Scale = (global::AcPpStyle.ScaleMode)value; GC.KeepAlive(this); }
        }
    }
}
