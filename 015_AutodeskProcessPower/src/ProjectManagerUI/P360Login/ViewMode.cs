/*
 * Two display modes, basic and detail, for the login view.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI.P360Login
{
    public enum ViewMode
    {
        BasicView,
        DetailView
    }
}
