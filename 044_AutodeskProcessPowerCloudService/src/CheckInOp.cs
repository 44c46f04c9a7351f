using System.Collections.Generic;

namespace Autodesk.ProcessPower.CloudService
{
    /// <summary>
    /// One operation on a checked-in item; its parameters (OP_PAR_NEWNAME, OP_PAR_NEWNPARENT) carry a rename or a move.
    /// </summary>
    public class CheckInOp
    {
        public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>();
    }
}
