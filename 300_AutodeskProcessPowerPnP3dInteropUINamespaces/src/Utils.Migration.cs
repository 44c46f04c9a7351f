using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.PnPInternalUtils
{
    // The 3D drawing steps of 015's old-release migrations (2011->2012, 2013->2014). What they change in a drawing of
    // those releases is told by no caller or part, so no drawing is converted: each reports it was not migrated.
    public static partial class Utils
    {
        /// <summary>Converts a 2011 3D drawing to the 2012 format; false: not migrated.</summary>
        public static bool Migrate3DDwg(Database db)
        {
            return false;
        }

        /// <summary>Converts a 2013 3D drawing (and its data links) to the 2014 format; false: not migrated.</summary>
        public static bool Migrate3DDwg2013to2014(Database db, DataLinksManager dlm)
        {
            return false;
        }
    }
}
