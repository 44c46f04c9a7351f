using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.ProjectManager;
using OrthoUtil = Autodesk.ProcessPower.Ortho.Util;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// The project setup pages' helpers (015 and 074 call them as PnPProjectSetup.Util, or Util inside this namespace).
    /// It takes 006's PnIDGUIUtil.Util members (previews, substitution palettes, images) through its base class, and
    /// hands the config file and size helpers on to 072's Ortho.Util.
    /// </summary>
    public partial class Util : Autodesk.ProcessPower.PnIDGUIUtil.Util
    {
        public const string DefaultTitleBlockSymbol = "Title Block";

        /// <summary>
        /// Puts the current project's P&amp;ID part (b2d) or piping part in exclusive (schema editing) mode, or back to
        /// shared read/write. False, after telling the owner why, when there is no such part or its database is closed.
        /// </summary>
        public static bool SetCurrentProjectExclusiveMode(bool exclusive, bool b2d, IWin32Window owner)
        {
            Project part = PlantApplication.ProjectPart(b2d ? "PnId" : "Piping");
            if (part == null)
                return false;
            try
            {
                part.Mode = exclusive ? PnPDatabaseMode.ReadWriteExclusive : PnPDatabaseMode.ReadWrite;
                return true;
            }
            catch (InvalidOperationException e)
            {
                MessageBox.Show(owner, e.Message, part.ProjectName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        public static bool IsCurrentPrjHasPipingPart() => PlantApplication.ProjectPart("Piping") != null;

        /// <summary>
        /// The title block's block name for iso drawings ("Iso": the current iso style's title block symbol) or any
        /// other drawing type (the default symbol).
        /// </summary>
        public static string GetTitleBlockSymbolName(string drawingType)
        {
            if (string.Equals(drawingType, "Iso", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    string symbol = PnPIsoSettingsAccess.IsoSettingsInteractor.TitleBlockSymbol;
                    if (!string.IsNullOrEmpty(symbol))
                        return symbol;
                }
                catch (System.Collections.Generic.KeyNotFoundException)
                {
                    // no iso style loaded yet
                }
            }
            return DefaultTitleBlockSymbol;
        }

        /// <summary>
        /// Whether the path can name a file or folder (no invalid characters, not empty), with one of the extensions
        /// when they are given, and existing when asked.
        /// </summary>
        public static bool ValidateFileNameOrFolder(string path, StringCollection extensions = null, bool mustExist = false)
        {
            if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                return false;
            if (Path.GetFileName(path).IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return false;
            if (extensions != null && extensions.Count > 0 && !HasExtension(path, extensions))
                return false;
            return !mustExist || File.Exists(path) || Directory.Exists(path);
        }

        /// <summary>A file name with one of the extensions, existing when asked.</summary>
        public static bool ValidFileName(string path, StringCollection extensions, bool mustExist)
        {
            return ValidateFileNameOrFolder(path, extensions, false) && (!mustExist || File.Exists(path));
        }

        /// <summary>Asks for a file with one of the extensions (defaultExtension first).</summary>
        public static bool SelectFile(out string path, string title, string defaultExtension, StringCollection extensions, bool mustExist)
        {
            string filter = string.Join("|", extensions.Cast<string>().Select(e => "*." + e + "|*." + e));
            return SelectPathFile(out path, title, filter, extensions, mustExist, null, defaultExtension);
        }

        /// <summary>Asks for a file through the filter given, starting in the folder given.</summary>
        public static bool SelectPathFile(out string path, string title, string filter, StringCollection extensions, bool mustExist, string initialDirectory)
        {
            return SelectPathFile(out path, title, filter, extensions, mustExist, initialDirectory, extensions != null && extensions.Count > 0 ? extensions[0] : null);
        }

        private static bool SelectPathFile(out string path, string title, string filter, StringCollection extensions, bool mustExist, string initialDirectory, string defaultExtension)
        {
            path = null;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = title;
                dialog.Filter = filter;
                dialog.DefaultExt = defaultExtension;
                dialog.CheckFileExists = mustExist;
                if (!string.IsNullOrEmpty(initialDirectory) && Directory.Exists(initialDirectory))
                    dialog.InitialDirectory = initialDirectory;
                if (dialog.ShowDialog() != DialogResult.OK || !ValidFileName(dialog.FileName, extensions, mustExist))
                    return false;
                path = dialog.FileName;
                return true;
            }
        }

        public static bool SelectDirectory(out string path, string title)
        {
            path = null;
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = title;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                path = dialog.SelectedPath;
                return true;
            }
        }

        public static T Deserialize<T>(string path) => OrthoUtil.Deserialize<T>(path);

        public static void Serialize(string path, object obj, bool preserveComments) => OrthoUtil.Serialize(path, obj, preserveComments);

        public static string ConvertSizeFromDoubleToUserUnits(double value, ProjectUnitsType projectType) => OrthoUtil.ConvertSizeFromDoubleToUserUnits(value, projectType);

        private static bool HasExtension(string path, StringCollection extensions)
        {
            string extension = Path.GetExtension(path).TrimStart('.');
            return extensions.Cast<string>().Any(e => string.Equals(e.TrimStart('*', '.'), extension, StringComparison.OrdinalIgnoreCase));
        }
    }
}
