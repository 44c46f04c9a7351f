using System;
using System.Windows;

namespace CatalogBuilderUI
{
    /// <summary>
    /// The catalog builder's start: behind the trial check, the main window (which the template and family
    /// commands work in) is made, the welcome screen picks or makes a template in it, then the main window runs.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            if (HelperUtils.CheckTimeBombExpired())
                return;
            Application app = new Application();
            CurrentCatalogTemplate.mainWin = new MainWindow();
            new StartupWindow().ShowDialog();
            app.Run(CurrentCatalogTemplate.mainWin);
        }
    }
}
