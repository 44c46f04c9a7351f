// Stand-in for the host's rollover notice (Editor.Rollover, RolloverEventArgs): raised when the cursor rests on an
// entity; the stand-in has no cursor, so nothing raises it.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public delegate void RolloverEventHandler(object sender, RolloverEventArgs e);

    public class RolloverEventArgs : EventArgs
    {
        public RolloverEventArgs(FullSubentityPath picked) { Picked = picked; }

        public FullSubentityPath Picked { get; }
    }

    public sealed partial class Editor
    {
        public event RolloverEventHandler Rollover;
    }
}
