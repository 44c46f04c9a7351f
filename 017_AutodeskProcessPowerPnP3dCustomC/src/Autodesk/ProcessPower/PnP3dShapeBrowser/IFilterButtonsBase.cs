namespace Autodesk.ProcessPower.PnP3dShapeBrowser
{
    /// <summary>
    /// Filter buttons a shape browser shows above its shapes: the browser hands them its data context, and a
    /// button sets the context's port filter through SetCode (-1: no filter).
    /// </summary>
    public interface IFilterButtonsBase
    {
        ShapeBrowserDataContext ShapeBrowserDataContext { get; set; }

        void SetCode(int code);
    }
}
