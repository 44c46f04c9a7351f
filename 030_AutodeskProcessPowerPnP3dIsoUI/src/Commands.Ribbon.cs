using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>What the workspace ribbon sets and reads: where an iso command was started from, the hidden lines.</summary>
    public static partial class Commands
    {
        public enum InvokerSource { FromCommandLine, FromISOEDITOR }

        /// <summary>Where the running iso command was started from; the ribbon's iso editor buttons set FromISOEDITOR.</summary>
        public static InvokerSource invoker = InvokerSource.FromCommandLine;

        /// <summary>The hidden lines of the iso drawing, which a selection may not pick.</summary>
        public static ObjectIdCollection HiddenlineIds = new ObjectIdCollection();
    }
}
