/*
 * Holds an IsoModel and an EndConnection together as two settable properties.
 */
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.PCFWriter
{
    public class EndConnectionInfo
    {
        public IsoModel Model { get; set; }

        public EndConnection Connection { get; set; }
    }
}
