// Stand-in for the CAD host's drawn drag sequences (Autodesk.AutoCAD.EditorInput.DrawJig, JigPromptAngleOptions,
// JigPrompts.AcquireAngle): the angle is one answer read from the command line, like the point of a point jig.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.EditorInput
{
    public abstract class DrawJig : Jig
    {
        protected abstract bool WorldDraw(WorldDraw draw);
        protected virtual void ViewportDraw(ViewportDraw draw) { }
        protected override bool Update() => true;
    }

    public class JigPromptAngleOptions : JigPromptOptions
    {
        public JigPromptAngleOptions() { }
        public JigPromptAngleOptions(string message) { Message = message; }
        public Geometry.Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public double DefaultValue { get; set; }
        public CursorType Cursor { get; set; }
    }

    public static class JigPromptsAngle
    {
        public static PromptDoubleResult AcquireAngle(this JigPrompts prompts, JigPromptAngleOptions options)
        {
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // The jig's keywords and its NoZeroResponseAccepted and NoNegativeResponseAccepted
            // controls are not passed on. So zero and negative angles are accepted and a keyword
            // answer is refused, where AutoCAD honours them.
            var prompt = new PromptDoubleOptions(options.Message) { AllowNone = (options.UserInputControls & UserInputControls.NullResponseAccepted) != 0, DefaultValue = options.DefaultValue, UseDefaultValue = true };
            return editor.GetDouble(prompt);
        }
    }

    public class PromptForEntityEndingEventArgs : EventArgs
    {
        internal PromptForEntityEndingEventArgs(PromptEntityResult result) { Result = result; }
        public PromptEntityResult Result { get; }
        public bool Removed { get; private set; }
        public void RemoveSelectedObject() { Removed = true; }
    }

    public class PromptForSelectionEndingEventArgs : EventArgs
    {
        private readonly List<ObjectId> m_ids;
        internal PromptForSelectionEndingEventArgs(SelectionSet selection) { m_ids = selection.GetObjectIds().ToList(); }
        public SelectionSet Selection => new SelectionSet(m_ids);
        public void Remove(int index) { m_ids.RemoveAt(index); }
    }

    public sealed partial class Editor
    {
        public event EventHandler<PromptForEntityEndingEventArgs> PromptForEntityEnding;
        public event EventHandler<PromptForSelectionEndingEventArgs> PromptForSelectionEnding;
    }
}
