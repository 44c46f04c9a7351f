/*
 * Prepares the process before any window runs. The constructor installs an assembly resolver that
 * loads missing dependencies from resources embedded in this assembly. Startup stores the
 * command-line arguments in the static Args field. OnStartup installs a handler that shows any
 * unhandled exception in a message box, then picks a culture and applies it to the thread and the
 * resource class before base startup continues.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Globalization;
using System.Windows.Markup;
using System.Diagnostics;
using System.Windows.Resources;
using System.Threading;

// https://stackoverflow.com/questions/725156/how-can-i-localize-resources-in-wpf

namespace IsoConfigEditor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Stays null when the application is started without arguments.
        /// </summary>
        public static string[] Args;

        /// <summary>
        /// Hooking AssemblyResolve here, before startup code runs, lets later loads of embedded
        /// dependencies succeed.
        /// </summary>
        public App()
        {
            // fallback assembly resolver: https://stackoverflow.com/questions/1640051/setting-the-application-base-directory-for-a-net-application-plugin?noredirect=1&lq=1
            AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
        }
        private void AppStartup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length > 0)
                Args = e.Args;
        }

        private static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
        {
            try
            {
                var executingAssembly = Assembly.GetExecutingAssembly();
                var assemblyName = args.Name.Substring(0, args.Name.IndexOf(',')) + ".dll";
                var resources = executingAssembly.GetManifestResourceNames();
                var resourceName = resources.FirstOrDefault(rn => rn.EndsWith(assemblyName, StringComparison.Ordinal));
                if (!string.IsNullOrWhiteSpace(resourceName))
                {
                    using (var stream = executingAssembly.GetManifestResourceStream(resourceName))
                    {
                        var assemblyData = new Byte[stream.Length];
                        stream.ReadExactly(assemblyData, 0, assemblyData.Length);
                        return Assembly.Load(assemblyData);
                    }
                }
                // Returning null tells the runtime this handler cannot supply the assembly, so the
                // normal load failure follows.
                return null;
            }
            catch
            {
                return null;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // The culture is set before base.OnStartup raises the Startup event, so code that runs
            // afterward reads resources in that culture.
            UpdateLanguage();
            base.OnStartup(e);
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.ExceptionObject.ToString());
        }

        private void UpdateLanguage()
        {
            String culture_Str = GetCurrentCulture();
            if (!String.IsNullOrEmpty(culture_Str))
            {
                CultureInfo new_culture = new CultureInfo(culture_Str);

                Thread.CurrentThread.CurrentUICulture = new_culture;
                Thread.CurrentThread.CurrentCulture = new_culture;

                // Setting the resource class culture makes its string lookups follow the chosen
                // language.
                IsoConfigEditor.Properties.Resources.Culture = new_culture;
            }
        }

        /// <summary>
        /// Tries a registry value first, then the operating system's installed UI culture, and
        /// falls back to en-US; each failure is traced, not thrown.
        /// </summary>
        private String GetCurrentCulture()
        {
            String currentCulture = null;


            try
            {
                // The culture set by the user is inside of registry!
                // Try to identify the culture set by the user in the registry
                currentCulture = Autodesk.ProcessPower.Common.RegUtils.GetHKLMAcadRegKeyValueString("InstalledUILanguages", "");
            }
            catch (System.Exception ex)
            {
                Trace.TraceError(String.Format("Failed retrieving InstalledUILanguages: {0}", ex.ToString()));
            }


            if (currentCulture == null)
            {
                try
                {
                    currentCulture = System.Globalization.CultureInfo.InstalledUICulture.Name;
                }
                catch (System.Exception ex)
                {
                    Trace.TraceError(String.Format("Failed InstalledUICulture.Name: {0}", ex.ToString()));
                }
            }

            if (currentCulture == null)
            {
                currentCulture = "en-US";
                Trace.TraceWarning(String.Format("Silently switching to language: {0}", currentCulture));
            }
            return currentCulture;
        }
    }
} 
