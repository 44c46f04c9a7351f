// Stand-in for the CAD host's file dialogs (Autodesk.AutoCAD.Windows.OpenFileDialog / SaveFileDialog): the WinForms
// dialogs with the host's constructor (title, default name, extensions, dialog name, flags).
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Windows
{
    public class OpenFileDialog
    {
        [Flags]
        public enum OpenFileDialogFlags
        {
            None = 0,
            DefaultIsFolder = 8,
            ForceDefaultFolder = 16,
            NoOpenDir = 64,
            AllowFoldersOnly = 128,
            NoPluginsInitDlg = 256,
            AllowMultiple = 4096,
            NoUrls = 2,
            NoMyPlacesShortCuts = 32,
            AllowFoldersSelection = 512,
            AllowFoldersInFileView = 1024,
            DoNotTransferRemoteFiles = 2048,
            NoFtpSites = 4,
            ShowPreview = 8192,
        }

        private readonly System.Windows.Forms.OpenFileDialog m_dialog = new System.Windows.Forms.OpenFileDialog();

        public OpenFileDialog(string title, string defaultName, string extension, string dialogName, OpenFileDialogFlags flags)
        {
            m_dialog.Title = title;
            m_dialog.FileName = defaultName;
            m_dialog.Filter = string.Join("|", extension.Split(';').Select(e => "*." + e + "|*." + e));
            // The host's dialog also uses dialogName and the other flags; this stub reads only
            // AllowMultiple. Each extension in the semicolon-separated list becomes its own filter
            // pair, so "dwg;dxf" gives "*.dwg|*.dwg|*.dxf|*.dxf".
            m_dialog.Multiselect = (flags & OpenFileDialogFlags.AllowMultiple) != 0;
        }

        public string Filename => m_dialog.FileName;
        public string[] GetFilenames() => m_dialog.FileNames;
        public DialogResult ShowDialog() => FileDialogPrompt.Show(m_dialog);
    }

    public class SaveFileDialog
    {
        [Flags]
        public enum SaveFileDialogFlags
        {
            None = 0,
            DefaultIsFolder = 8,
            ForceDefaultFolder = 16,
            NoOpenDir = 64,
            NoPluginsInitDlg = 256,
            NoUrls = 512,
            AllowAnyExtension = 1024,
            NoFtpSites = 2048,
        }

        private readonly System.Windows.Forms.SaveFileDialog m_dialog = new System.Windows.Forms.SaveFileDialog();

        public SaveFileDialog(string title, string defaultName, string extension, string dialogName, SaveFileDialogFlags flags)
        {
            m_dialog.Title = title;
            m_dialog.InitialDirectory = defaultName;
            m_dialog.DefaultExt = extension;
            m_dialog.Filter = "*." + extension + "|*." + extension;
        }

        public string Filename => m_dialog.FileName;
        public DialogResult ShowDialog() => FileDialogPrompt.Show(m_dialog);
    }

    /// <summary>
    /// As the host does while FILEDIA is 0 (the stand-in's default): the dialog becomes a command-line prompt, its
    /// title written and the file name read from the host console (end of input or an empty line cancels).
    /// </summary>
    internal static class FileDialogPrompt
    {
        public static DialogResult Show(FileDialog dialog)
        {
            // With FILEDIA non-zero the plain WinForms dialog is shown. With FILEDIA at 0 the
            // prompt's answer is echoed back to the console and trimmed; the file name is not
            // checked for existence or extension.
            if (Convert.ToInt16(ApplicationServices.Core.Application.GetSystemVariable("FILEDIA")) != 0)
                return dialog.ShowDialog();
            ApplicationServices.HostConsole.Out.Write("\n" + dialog.Title + ": ");
            string answer = ApplicationServices.HostConsole.In.ReadLine();
            ApplicationServices.HostConsole.Out.WriteLine(answer);
            if (string.IsNullOrWhiteSpace(answer))
                return DialogResult.Cancel;
            dialog.FileName = answer.Trim();
            return DialogResult.OK;
        }
    }
}
