using System.Security.Permissions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using msclr.interop;
using Autodesk.ProcessPower.Exceptions;

namespace Autodesk.ProcessPower.PnIDObjects
{
    /// <summary>
    /// Holds no members yet.
    /// </summary>
    public partial class PnIDStyleUtils
    {
    }
}
