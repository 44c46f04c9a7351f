// Stand-in for the CAD host's internal message dialogs and checks (Autodesk.AutoCAD.Internal.AcadTaskDialogs /
// DebugUtil): the name errors are shown as plain message boxes.
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Internal
{
    public static class AcadTaskDialogs
    {
        public static void ShowInvalidNameEmptyNameTD(string title, string message, IntPtr owner) =>
            MessageBox.Show(message + "\nThe name cannot be empty.", title, MessageBoxButtons.OK, MessageBoxIcon.Warning);

        public static void ShowInvalidNameUnsupportedCharactersTD(string title, string message, IntPtr owner) =>
            MessageBox.Show(message + "\nThe name holds characters that are not allowed.", title, MessageBoxButtons.OK, MessageBoxIcon.Warning);

        public static void ShowDuplicateNameErrorTD(string title, string name, IntPtr owner) =>
            MessageBox.Show("The name \"" + name + "\" is already in use.", title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    public static class DebugUtil
    {
        /// <summary>Returns the condition; a false one is a program error worth a trace line.</summary>
        public static bool Verify(bool condition)
        {
            if (!condition)
                System.Diagnostics.Trace.WriteLine("DebugUtil.Verify failed");
            return condition;
        }
    }
}
