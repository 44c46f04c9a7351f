namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class ISOUIUtils
    {
        /// <summary>The kinds of area the iso title block drawing holds (each on its own layer).</summary>
        public enum AreaType
        {
            DrawArea,
            NoDrawArea,
            TableArea
        }
    }
}
