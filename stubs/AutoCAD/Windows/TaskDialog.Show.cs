// Stand-in for the host UI layer's task dialog (Autodesk.Windows.TaskDialog): showing it without an owner (the
// number of the button pressed).
namespace Autodesk.Windows
{
    public partial class TaskDialog
    {
        public int Show() => (int)ShowDialog(null, CommonButtons);
    }
}
