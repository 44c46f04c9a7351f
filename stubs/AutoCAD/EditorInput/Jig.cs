// Stand-in for the CAD host's drag sequences (Autodesk.AutoCAD.EditorInput.Jig / EntityJig / JigPrompts): here the
// "drag" reads one answer from the command line, hands it to Sampler and lets Update apply it.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum SamplerStatus
    {
        OK = 0,
        NoChange = 1,
        Cancel = 2,
    }

    [Flags]
    public enum UserInputControls
    {
        Accept3dCoordinates = 128,
        AcceptMouseUpAsPoint = 256,
        AnyBlankTerminatesInput = 512,
        InitialBlankTerminatesInput = 1024,
        AcceptOtherInputString = 2048,
        GovernedByUCSDetect = 4096,
        GovernedByOrthoMode = 8192,
        NoZDirectionOrtho = 16384,
        UseBasePointElevation = 32768,
        NullResponseAccepted = 1,
        NoZeroResponseAccepted = 2,
        NoNegativeResponseAccepted = 4,
        DoNotEchoCancelForCtrlC = 8,
        DoNotUpdateLastPoint = 16,
        NoDwgLimitsChecking = 32,
        NoPaperSpacePoint = 64,
    }

    public abstract class JigPromptOptions
    {
        public string Message { get; set; } = string.Empty;
        public UserInputControls UserInputControls { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }

    public class JigPromptPointOptions : JigPromptOptions
    {
        public JigPromptPointOptions() { }
        public JigPromptPointOptions(string message) { Message = message; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public CursorType Cursor { get; set; }
    }

    public enum CursorType
    {
        NotSpecified = 0,
        Crosshair = 1,
        RectangularCursor = 2,
        RubberBand = 3,
    }

    public sealed class JigPrompts
    {
        private readonly Editor m_editor;

        internal JigPrompts(Editor editor) { m_editor = editor; }

        internal PromptStatus LastStatus { get; private set; } = PromptStatus.OK;

        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            // Only the message and NullResponseAccepted reach the prompt; the jig's keywords, base
            // point and cursor are dropped. So a keyword answer is refused as a point, while
            // AutoCAD returns it with status Keyword.
            var prompt = new PromptPointOptions(options.Message) { AllowNone = (options.UserInputControls & UserInputControls.NullResponseAccepted) != 0 };
            PromptPointResult result = m_editor.GetPoint(prompt);
            LastStatus = result.Status;
            return result;
        }
    }

    public abstract class Jig
    {
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        protected abstract bool Update();

        internal SamplerStatus RunSampler(JigPrompts prompts) => Sampler(prompts);
        internal bool RunUpdate() => Update();
    }

    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }

        protected Entity Entity { get; }

        public Entity GetEntity() => Entity;
    }
}
