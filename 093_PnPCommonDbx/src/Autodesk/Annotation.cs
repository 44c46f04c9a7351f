using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnPCommonDbx
{
    /// <summary>
    /// Base of the plant annotations (the P&amp;ID annotation derives from it): an entity over its native annotation.
    /// </summary>
    [Wrapper("AcPpAnnotation")]
    public partial class Annotation : Entity
    {
        protected internal Annotation(IntPtr unmanagedPointer, bool autoDelete)
            : base(unmanagedPointer, autoDelete)
        {
        }

        /// <summary>The number of format strings (lines) of the annotation; the kinds of annotation keep them.</summary>
        public virtual int NumFormatStrings => 0;

        /// <summary>A format string as stored, before its fields are evaluated.</summary>
        public virtual string GetPreProcFormatString(int index) => throw new ArgumentOutOfRangeException(nameof(index));
    }
}
