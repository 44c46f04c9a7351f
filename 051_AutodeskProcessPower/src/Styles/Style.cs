using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.Styles
{
    /// <summary>
    /// Base of the P&amp;ID styles: a database object over its native style.
    /// </summary>
    [Wrapper("AcPpStyle")]
    public abstract partial class Style : DBObject
    {
        internal unsafe global::AcPpStyle* GetImpObj()
        {
            global::AcPpStyle* result = (global::AcPpStyle*)UnmanagedObject.ToPointer();
            GC.KeepAlive(this);
            return result;
        }

        internal Style(IntPtr unmanagedPointer, bool autoDelete)
            : base(unmanagedPointer, autoDelete)
        {
        }

        /// <summary>
        /// The style's name; a style in a dictionary is filed under its name, so renaming it renames its entry.
        /// </summary>
        public unsafe string Name
        {
            get
            {
                string result = new string(GetImpObj()->Name);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                AssertWriteEnabled();
                string oldName = Name;
                if (!OwnerId.IsNull)
                {
                    using (Transaction tr = Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        if (tr.GetObject(OwnerId, OpenMode.ForRead) is DBDictionary dictionary && dictionary.Contains(oldName) && dictionary.GetAt(oldName) == ObjectId)
                        {
                            dictionary.UpgradeOpen();
                            dictionary.SetName(oldName, value);
                        }
                        tr.Commit();
                    }
                }
                Module1.SetString(ref GetImpObj()->Name, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>The class of the objects the style draws.</summary>
        public unsafe string ClassName
        {
            get
            {
                string result = new string(GetImpObj()->ClassName);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                AssertWriteEnabled();
                Module1.SetString(ref GetImpObj()->ClassName, value);
                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>How a style scales its symbols; values as the native style's.</summary>
    [Wrapper("AcPpStyle::ScaleMode")]
    public enum ScaleMode
    {
        none = 0,
        Absolute = 1
    }
}
