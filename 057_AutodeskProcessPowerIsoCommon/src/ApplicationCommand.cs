using System;

namespace Autodesk.ProcessPower.Iso.Common
{
    /// <summary>
    /// This enum checks for the type of the application for execution
    /// </summary>
    [Flags]
    public enum ApplicationCommand
    {
        /// <summary>
        /// Flags: IsoServiceIsoEngine equals IsoService | IsoEngine (1 | 2 = 3).
        /// </summary>
        None            = 0,
        IsoService      = 1,
        IsoEngine       = 2,
        IsoServiceIsoEngine = 3,
    }
}
