// Stand-in for the CAD host's application object (Autodesk.AutoCAD.ApplicationServices.Application and
// ...ApplicationServices.Core.Application): the document manager, system variables (TPSTATE 0: the stand-in shows no tool palettes; CMDACTIVE 1 while a
// command runs) and dialogs.
using System.Windows.Forms;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        private static readonly Dictionary<string, object> s_systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["BLOCKEDITOR"] = (short)0,
            ["CMDECHO"] = (short)1,
            ["FILEDIA"] = (short)0,
            ["DBMOD"] = (short)0,
            ["TILEMODE"] = (short)1,
            ["CTAB"] = "Model",
            ["DWGNAME"] = "Drawing1.dwg",
            ["DWGPREFIX"] = string.Empty,
            ["LOCALE"] = "enu",
            ["PROJECTNAME"] = string.Empty,
            ["CMDDIA"] = (short)1,
            ["TPSTATE"] = (short)0,
            ["CVPORT"] = (short)2,
            ["COLORTHEME"] = (short)1,
            // The plant modules' title block and project style editors (1 while one is open).
            ["ISOTBEDITOR"] = (short)0,
            ["ORTHOTBEDITOR"] = (short)0,
            ["PLANTPSSEDITOR"] = (short)0,
        };

        /// <summary>
        /// An exception a window's handler leaves is reported (on standard error) and the windows go on, as in the host;
        /// without a handler Mono closes every window, which ends an open modal dialog at once.
        /// </summary>
        static Application()
        {
            System.Windows.Forms.Application.ThreadException += (sender, e) => Console.Error.WriteLine("Unhandled exception in a window: " + e.Exception);
        }

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static object GetSystemVariable(string name)
        {
            Document document = DocumentManager.MdiActiveDocument;
            if (document != null)
            {
                if (string.Equals(name, "DWGNAME", StringComparison.OrdinalIgnoreCase))
                    return Path.GetFileName(document.Name);
                if (string.Equals(name, "DWGPREFIX", StringComparison.OrdinalIgnoreCase))
                    return Path.GetDirectoryName(Path.GetFullPath(document.Name)) + Path.DirectorySeparatorChar;
                if (string.Equals(name, "DBMOD", StringComparison.OrdinalIgnoreCase))
                    return (short)(document.Database.IsModified ? 1 : 0);
                if (string.Equals(name, "CMDACTIVE", StringComparison.OrdinalIgnoreCase))
                    return (short)(string.IsNullOrEmpty(document.CommandInProgress) ? 0 : 1);
                if (string.Equals(name, "CMDNAMES", StringComparison.OrdinalIgnoreCase))
                    return document.CommandInProgress ?? string.Empty;
            }
            if (!s_systemVariables.TryGetValue(name, out object value))
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Unknown system variable " + name);
            return value;
        }

        /// <summary>Sets the variable (a new name is registered); a number keeps the variable's number type, as the host's do.</summary>
        public static void SetSystemVariable(string name, object value)
        {
            if (s_systemVariables.TryGetValue(name, out object current) && IsNumber(current) && IsNumber(value))
                value = Convert.ChangeType(value, current.GetType(), System.Globalization.CultureInfo.InvariantCulture);
            // A name not yet known is added here, whereas AutoCAD throws for an unknown system
            // variable.
            s_systemVariables[name] = value;
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name, true));
        }

        private static bool IsNumber(object value) => value is short || value is int || value is double;

        private static readonly Dictionary<string, object> s_startValues = new Dictionary<string, object>(s_systemVariables, StringComparer.OrdinalIgnoreCase);

        /// <summary>Gives the variable back its start value; one the host did not start with is dropped.</summary>
        internal static void ResetSystemVariable(string name)
        {
            if (s_startValues.TryGetValue(name, out object value))
                s_systemVariables[name] = value;
            else
                s_systemVariables.Remove(name);
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name, true));
        }

        public static event SystemVariableChangedEventHandler SystemVariableChanged;

        public static Windows.StatusBar StatusBar { get; } = new Windows.StatusBar();

        /// <summary>
        /// The message is written to the host console here. AutoCAD shows it in a modal alert box.
        /// </summary>
        public static void ShowAlertDialog(string message) => HostConsole.Out.WriteLine(message);

        public static DialogResult ShowModalDialog(Form formToShow) => ShowModal(null, formToShow);

        public static DialogResult ShowModalDialog(IWin32Window owner, Form formToShow) => ShowModal(owner, formToShow);

        /// <summary>
        /// The IntPtr owner is ignored here, so the dialog has no owner. AutoCAD parents the dialog
        /// to that window.
        /// </summary>
        public static DialogResult ShowModalDialog(IntPtr owner, Form formToShow) => ShowModal(null, formToShow);

        /// <summary>
        /// persistSizeAndPosition is ignored here. When it is true, AutoCAD keeps the dialog's size
        /// and position between showings.
        /// </summary>
        public static DialogResult ShowModalDialog(IWin32Window owner, Form formToShow, bool persistSizeAndPosition) => ShowModal(owner, formToShow);

        /// <summary>
        /// Handles the messages waiting first: under Mono a window a plug-in filled before (a combo box's list) can
        /// leave one that would end the dialog's modal loop at once.
        /// </summary>
        private static DialogResult ShowModal(IWin32Window owner, Form formToShow)
        {
            System.Windows.Forms.Application.DoEvents();
            return owner == null ? formToShow.ShowDialog() : formToShow.ShowDialog(owner);
        }

        public static void ShowModelessDialog(Form formToShow) => formToShow.Show();

        public static void ShowModelessDialog(IWin32Window owner, Form formToShow, bool persistSizeAndPosition) => formToShow.Show(owner);

        public static void ShowModelessDialog(IWin32Window owner, Form formToShow) => formToShow.Show(owner);

        public static void ShowModelessDialog(IntPtr owner, Form formToShow, bool persistSizeAndPosition) => formToShow.Show();
        public static void ShowModelessDialog(IntPtr owner, Form formToShow) => formToShow.Show();

        public static bool? ShowModalWindow(global::System.Windows.Window window) => window.ShowDialog();

        public static UserConfigurationManager UserConfigurationManager { get; } = new UserConfigurationManager();

        /// <summary>Shows a WPF window modeless (the host would own it by its main window).</summary>
        public static void ShowModelessWindow(IntPtr owner, global::System.Windows.Window window, bool persistSizeAndPosition) => window.Show();

        /// <summary>Shows a WPF window modal (owned by the host's main window, or by the given window).</summary>
        public static bool? ShowModalWindow(IntPtr owner, global::System.Windows.Window window, bool persistSizeAndPosition) => window.ShowDialog();

        public static bool? ShowModalWindow(IntPtr owner, global::System.Windows.Window window) => window.ShowDialog();

        public static bool? ShowModalWindow(global::System.Windows.Window owner, global::System.Windows.Window window, bool persistSizeAndPosition)
        {
            window.Owner = owner;
            return window.ShowDialog();
        }

        public static Windows.Window MainWindow { get; } = new Windows.Window();

        public static string Version => "24.3";
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    using System.Windows.Forms;
    using CoreApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

    public static partial class Application
    {
        public static DocumentCollection DocumentManager => CoreApplication.DocumentManager;
        public static object GetSystemVariable(string name) => CoreApplication.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => CoreApplication.SetSystemVariable(name, value);
        public static void ShowAlertDialog(string message) => CoreApplication.ShowAlertDialog(message);
        public static DialogResult ShowModalDialog(Form formToShow) => CoreApplication.ShowModalDialog(formToShow);
        public static DialogResult ShowModalDialog(IWin32Window owner, Form formToShow) => CoreApplication.ShowModalDialog(owner, formToShow);
        public static DialogResult ShowModalDialog(IWin32Window owner, Form formToShow, bool persistSizeAndPosition) => CoreApplication.ShowModalDialog(owner, formToShow, persistSizeAndPosition);
        public static DialogResult ShowModalDialog(IntPtr owner, Form formToShow, bool persistSizeAndPosition) => CoreApplication.ShowModalDialog(owner, formToShow);
        public static void ShowModelessDialog(Form formToShow) => CoreApplication.ShowModelessDialog(formToShow);
        public static void ShowModelessDialog(IWin32Window owner, Form formToShow, bool persistSizeAndPosition) => CoreApplication.ShowModelessDialog(owner, formToShow, persistSizeAndPosition);
        public static void ShowModelessDialog(IWin32Window owner, Form formToShow) => CoreApplication.ShowModelessDialog(owner, formToShow);
        public static void ShowModelessDialog(IntPtr owner, Form formToShow, bool persistSizeAndPosition) => CoreApplication.ShowModelessDialog(owner, formToShow, persistSizeAndPosition);
        public static void ShowModelessDialog(IntPtr owner, Form formToShow) => CoreApplication.ShowModelessDialog(owner, formToShow);
        public static bool? ShowModalWindow(global::System.Windows.Window window) => CoreApplication.ShowModalWindow(window);
        public static UserConfigurationManager UserConfigurationManager => CoreApplication.UserConfigurationManager;
        public static Windows.Window MainWindow => CoreApplication.MainWindow;
        public static string Version => CoreApplication.Version;
        public static Windows.StatusBar StatusBar => CoreApplication.StatusBar;

        public static event SystemVariableChangedEventHandler SystemVariableChanged
        {
            add { CoreApplication.SystemVariableChanged += value; }
            remove { CoreApplication.SystemVariableChanged -= value; }
        }

        public static event EventHandler Idle
        {
            add { CoreApplication.Idle += value; }
            remove { CoreApplication.Idle -= value; }
        }
    }

    public class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name, bool changed) { Name = name; Changed = changed; }
        public string Name { get; }
        public bool Changed { get; }
    }

    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);
}

namespace Autodesk.AutoCAD.Windows
{
    using System.Windows.Forms;

    /// <summary>The host's main window; here no window, so dialogs have no owner.</summary>
    public class Window : IWin32Window
    {
        /// <summary>
        /// A zero handle here, whereas AutoCAD's main window has a real window handle.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public string Text { get; set; } = "Host";

        /// <summary>The host's application icon.</summary>
        public System.Drawing.Icon GetIcon() => Visuals.ApplicationIcon;

        public enum State { Normal, Minimized, Maximized }

        /// <summary>Whether the window is shown normal, minimized or maximized.</summary>
        public State WindowState { get; set; }
    }
}
