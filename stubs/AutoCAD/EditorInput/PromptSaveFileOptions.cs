// Stand-in for the CAD host's file name prompt (Autodesk.AutoCAD.EditorInput.PromptSaveFileOptions /
// PromptFileNameResult, Editor.GetFileNameForSave): asked on the command line as the host does with its file dialogs
// off; an empty answer takes the initial file in the initial folder.
namespace Autodesk.AutoCAD.EditorInput
{
    public class PromptSaveFileOptions : PromptOptions
    {
        public PromptSaveFileOptions(string message) : base(message) { }
        public string DialogCaption { get; set; }
        public string InitialDirectory { get; set; }
        public string InitialFileName { get; set; }
        public bool AllowUrls { get; set; }
        public string Filter { get; set; }
        public int FilterIndex { get; set; }
        public bool DisplaySaveOptionsMenuItem { get; set; }
    }

    public sealed class PromptFileNameResult : PromptResult
    {
        internal PromptFileNameResult(PromptStatus status, string fileName) : base(status, fileName) { }
        public bool ReadOnly => false;
    }
}
