using System;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>The editor's application: its tracked settings (the main window tracks App.Settings).</summary>
    public class App : Application
    {
        public static AppSettings Settings { get; } = new AppSettings();
    }

    /// <summary>
    /// The editor's start: behind the trial check, the application runs the main window (which shows the welcome
    /// screen until a spec or catalog is opened).
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            if (!TimeBomb.CHECK_TIME_BOMB())
                return;
            App app = new App();
            app.Run(new Window_SpecAndCatalogV2());
        }
    }
}
