using System;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.Styles
{
    /// <summary>
    /// The style of an annotation (the tag or label an asset or line shows).
    /// </summary>
    [Wrapper("AcPpAnnotationStyle")]
    public partial class AnnotationStyle : Style
    {
        internal unsafe global::AcPpAnnotationStyle* GetImpObj()
        {
            global::AcPpAnnotationStyle* result = (global::AcPpAnnotationStyle*)UnmanagedObject.ToPointer();
            GC.KeepAlive(this);
            return result;
        }

        internal AnnotationStyle(IntPtr unmanagedPointer, bool autoDelete)
            : base(unmanagedPointer, autoDelete)
        {
        }
    }
}
