namespace Autodesk.ProcessPower.Interop
{
    /// <summary>
    /// The interop helpers under the name the line list (063) calls them by, fully qualified too: PnPInterop's
    /// members, and the P&amp;ID size with its end size (a reducer's size is written "large x small").
    /// </summary>
    public partial class PnP3dInterop : PnPInterop
    {
        /// <summary>The P&amp;ID row's size; endSize gets the second size of a reducer ("6\" x 4\""), else stays as it is.</summary>
        public static string GetPIDSize(int rowId, ref string endSize)
        {
            string nd;
            string size = GetPIDSize(rowId, out nd);
            int x = size == null ? -1 : size.IndexOf('x');
            if (x < 0)
                return size;
            endSize = size.Substring(x + 1).Trim();
            return size.Substring(0, x).Trim();
        }
    }
}
