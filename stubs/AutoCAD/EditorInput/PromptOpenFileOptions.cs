// Stand-in for the CAD host's open-file and corner prompts (Autodesk.AutoCAD.EditorInput.PromptOpenFileOptions /
// PromptCornerOptions, Editor.GetFileNameForOpen / GetCorner / UseCommandLineInterface): asked on the command line,
// which is the only interface here; a file to open must exist.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public class PromptOpenFileOptions : PromptOptions
    {
        public PromptOpenFileOptions(string message) : base(message) { }
        public string DialogCaption { get; set; }
        public string InitialDirectory { get; set; }
        public string InitialFileName { get; set; }
        public string Filter { get; set; }
        public int FilterIndex { get; set; }
        public bool AllowUrls { get; set; }
        public bool SearchPath { get; set; }
    }

    public class PromptCornerOptions : PromptPointOptions
    {
        public PromptCornerOptions(string message, Point3d basePoint) : base(message)
        {
            BasePoint = basePoint;
            UseBasePoint = true;
        }
    }

    public sealed partial class Editor
    {
        /// <summary>Prompts take their answers from the command line.</summary>
        public bool UseCommandLineInterface => true;

        public PromptFileNameResult GetFileNameForOpen(PromptOpenFileOptions options)
        {
            while (true)
            {
                string answer = Ask(options.Text);
                if (answer == null)
                    return new PromptFileNameResult(PromptStatus.Cancel, null);
                if (answer.Length == 0)
                    answer = options.InitialFileName ?? string.Empty;
                if (answer.Length == 0)
                    return new PromptFileNameResult(PromptStatus.None, null);
                string path = Path.IsPathRooted(answer) ? answer : Path.Combine(options.InitialDirectory ?? Directory.GetCurrentDirectory(), answer);
                if (File.Exists(path))
                    return new PromptFileNameResult(PromptStatus.OK, Path.GetFullPath(path));
                WriteMessage("\nFile not found: " + answer);
            }
        }

        /// <summary>The other corner of a box from the base point.</summary>
        public PromptPointResult GetCorner(PromptCornerOptions options) => GetPoint(options);
    }
}
