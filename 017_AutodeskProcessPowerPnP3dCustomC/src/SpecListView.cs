namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// The spec sheet's list view; ParentTypeConverter shows its context menu items by the view's parent.
    /// </summary>
    public partial class SpecListView : System.Windows.Controls.UserControl
    {
        public enum ParentType
        {
            Spec, Catalog, Window
        }
    }
}
