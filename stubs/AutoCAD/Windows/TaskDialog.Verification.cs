// Stand-in for the host UI layer's task dialog extras (Autodesk.Windows.TaskDialog.Load, EnableHyperlinks,
// VerificationText, the shared VerificationHandler; Autodesk.Internal.Windows.ITaskDialogVerificationHandler):
// Load fills the %Name% fields of the dialog's texts from named values.
using Autodesk.Internal.Windows;

namespace Autodesk.Windows
{
    public partial class TaskDialog
    {
        public bool EnableHyperlinks { get; set; }
        public string VerificationText { get; set; }

        /// <summary>Where the host keeps the answers of dialogs shown with a "do not show again" check.</summary>
        public static ITaskDialogVerificationHandler VerificationHandler { get; set; }

        public void Load(IDictionary<string, string> attributes)
        {
            foreach (var pair in attributes)
            {
                WindowTitle = WindowTitle.Replace("%" + pair.Key + "%", pair.Value);
                MainInstruction = MainInstruction.Replace("%" + pair.Key + "%", pair.Value);
                ContentText = ContentText.Replace("%" + pair.Key + "%", pair.Value);
            }
        }
    }
}

namespace Autodesk.Internal.Windows
{
    public interface ITaskDialogVerificationHandler
    {
        void SetData(string sDlgId, string sVerificationHandlerData, string sDlgContent);
    }
}
