using System;
using System.Windows;
using System.Windows.Media;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// The editor's application: its tracked settings (the main window tracks App.Settings) and the brushes the branch
    /// table reads from the application's resources (selected cell, its row and column, unselected and disabled cells).
    /// </summary>
    public class App : Application
    {
        public static AppSettings Settings { get; } = new AppSettings();

        public App()
        {
            Resources["Background.Select"] = new SolidColorBrush(Color.FromRgb(0xDD, 0xEE, 0xFF));
            Resources["Border.Select"] = new SolidColorBrush(Color.FromRgb(0x33, 0x99, 0xFF));
            Resources["RowCol.Background.Select"] = new SolidColorBrush(Color.FromRgb(0xEE, 0xF6, 0xFF));
            Resources["Background.UnSelect"] = new SolidColorBrush(Colors.White);
            Resources["Background.Disabled"] = new SolidColorBrush(Color.FromRgb(0xE0, 0xE0, 0xE0));
        }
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
