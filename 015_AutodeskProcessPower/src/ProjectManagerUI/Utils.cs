using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>The project manager UI's small helpers: reporting a caught exception, waits, folder checks.</summary>
    public static partial class Utils
    {
        /// <summary>
        /// Reports a caught exception: always to the debug trace; with bShowMessage in a message box, with
        /// bEchoToCommandLine on the command line; bDocumentServiceError adds the document service's inner errors.
        /// </summary>
        public static void AssertOnException(Exception ex, bool bShowMessage = false, bool bEchoToCommandLine = false, bool bDocumentServiceError = false)
        {
            if (ex == null)
                return;
            System.Diagnostics.Trace.WriteLine(ex.ToString());
            string message = bDocumentServiceError ? DocumentServerUtils.DocumentExceptionMessage(ex, true) : ex.Message;
            if (bEchoToCommandLine)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (doc != null && doc.Editor != null)
                    doc.Editor.WriteMessage(Environment.NewLine + message + Environment.NewLine);
            }
            if (bShowMessage)
                MessageBox.Show(message, LocalResources.IDS_ERR_DIALOG_TITLE);
        }

        /// <summary>Waits until the clock's second turns over, so files written next get a later time stamp.</summary>
        public static void WaitTillZeroSecs()
        {
            int ms = 1000 - DateTime.Now.Millisecond;
            if (ms > 0)
                Thread.Sleep(ms);
        }

        /// <summary>True when the folder is on a drive of this machine (not a network share).</summary>
        public static bool IsLocalDirectory(DirectoryInfo directory)
        {
            if (directory == null)
                return false;
            if (directory.FullName.StartsWith(@"\\", StringComparison.Ordinal))
                return false;
            try
            {
                return new DriveInfo(directory.Root.FullName).DriveType != DriveType.Network;
            }
            catch (ArgumentException)
            {
                return true;
            }
        }
    }
}
