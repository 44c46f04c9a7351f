/*
 * Holds fixed strings for piping and isometric project setup, including a template folder name
 * wrapped in backslashes.
 */
namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public static class ConstantStrings
    {
        public const string PRJPART_PIPING = "Piping";
        public const string ISOMETRIC = "Isometric";
        public const string IMPERIAL = "Imperial";
        public const string METRIC = "Metric";
        public const string ISOPROJECTTEMPLATESDIR = "\\ISOProjectTemplates\\";
        /// <summary>
        /// Taken from the PnP3dIsoDbx constants, so both layers share one value, which is compiled
        /// into callers as a const.
        /// </summary>
        public const string LDSFILE = PnP3dIsoDbx.ConstantStrings.LDSFILE;
        public const string LDTFILE = PnP3dIsoDbx.ConstantStrings.LDTFILE;
    }
}
