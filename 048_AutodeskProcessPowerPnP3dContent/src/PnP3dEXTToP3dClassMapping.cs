using Autodesk.ProcessPower.ObjectManager;

namespace Autodesk.ProcessPower.PnP3dContentMigration
{
    /// <summary>
    /// The class map of a migration from another program's content (its classes to the plant classes): the map's base
    /// class (whose properties every class takes) and its port classes (Port0 ... Port9, one per port of a part).
    /// </summary>
    public class PnP3dEXTToP3dClassMapping : PnP3dClassMapping
    {
        public const string EXTBASECLASSNAME = "EXTBase";
        public const string PORTSUFFIX = "Port";
    }
}
