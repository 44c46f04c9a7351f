using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnPCommonDbx
{
    /// <summary>
    /// Base of the plant annotations (the P&amp;ID annotation derives from it): an entity over its native annotation.
    /// </summary>
    [Wrapper("AcPpAnnotation")]
    public class Annotation : Entity
    {
        protected internal Annotation(IntPtr unmanagedPointer, bool autoDelete)
            : base(unmanagedPointer, autoDelete)
        {
        }
    }
}
