using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnIDObjects;

namespace Autodesk.ProcessPower.Styles
{
    // Members 006 (PnIDGUIUtil) calls: the block a style draws, and copying a style's settings onto another.
    public abstract partial class Style
    {
        /// <summary>The block the style draws.</summary>
        public unsafe ObjectId BlockTableRecord
        {
            get
            {
                ObjectId result = Module1.ToObjectId(GetImpObj()->BlockTableRecord);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                AssertWriteEnabled();
                GetImpObj()->BlockTableRecord = Module1.ToNativeId(value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>Takes the other style's settings (class, description, scale mode, block); the name stays.</summary>
        public unsafe void Assign(Style style)
        {
            AssertWriteEnabled();
            Module1.AssignBaseStyle(GetImpObj(), style.GetImpObj());
            GC.KeepAlive(style);
            GC.KeepAlive(this);
        }
    }

    public partial class AnnotationStyle
    {
        public void Assign(AnnotationStyle style) => base.Assign(style);
    }

    public partial class AssetStyle
    {
        /// <summary>Whether assets of the style need a dynamic asset: the style's block is a dynamic block.</summary>
        public static bool StyleRequiresDynamicAsset(ObjectId styleId)
        {
            if (styleId.IsNull)
                return false;
            using (Transaction tr = styleId.Database.TransactionManager.StartOpenCloseTransaction())
                return tr.GetObject(styleId, OpenMode.ForRead) is Style style && DynamicAsset.BlockRequiresDynamicAsset(style.BlockTableRecord);
        }
    }
}
