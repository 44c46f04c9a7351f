using System;
using System.Threading;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// Starts this application.
    /// </summary>
    internal static class Program
    {
        #region Private methods

        /// <summary>Starts this application.</summary>
        /// <param name="args">Provides access to command line arguments.</param>
        /// <returns>Returns the exit code that indicates whether this application was executed successfully.</returns>
        // STAThread required for Windows Forms.
        [STAThread]
        static int Main(string[] args)
        {
            // Any exception during startup is caught below, shown to the user, and turned into
            // exit code 1.
            try
            {
                // Add the assembly resolve event handler to access methods of the ACAX/ACMX assemblies in the Plant bin folder.
                Common.PnPAssemblyLoader.AddAssemblyResolveHandler();

                // Append the path to the Plant assemblies to the PATH environment variable.
                Common.PnPAssemblyLoader.UpdateEnvironmentVariable();

                // To give application a Windows look and feel.
                System.Windows.Forms.Application.EnableVisualStyles();

                // To render text by using GDI, which is the same text rendering engine used by many Windows Forms controls.
                // In connection with how users set fonts and other display cues, your UI will adhere to their personal settings.
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

                // The exit code comes from StartApplication; exit code 1 is returned only after an
                // exception has been shown.
                return Manager.Instance.StartApplication(args);
            }
            catch (Exception ex)
            {
                // Catch any unhandled exception and show error.
                MessageHelper.ShowError(ex);
            }

            return 1;
        }

        #endregion

        #region Private fields

        /// <summary>
        /// The named mutex requests initial ownership. The static field keeps it referenced for the
        /// whole life of the process.
        /// </summary>
        static Mutex m_appMutex = new Mutex(true, "ReportCreator_4ECA4896-98D8-4410-AAF0-031D922CF084");

        #endregion
    }
}
