/*
 * Lets the user pick one or more .xlsx workbooks and then opens the catalog build dialog on them.
 * Only one build window is held, in the shared BuildCatalog.buildWin field, and it is replaced
 * each time the command runs.
 */
using CatalogBuilderUI.Properties;
using System.Windows;

namespace CatalogBuilderUI
{
    public class BuildCatalogCmd : CatalogBuilderCommand
    {
        public override void Execute(object parameter)
        {
           //Open dialog for file open
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.CheckPathExists=true;
            dlg.Title = Resources.IDS_OPEN_EXCEL_TITLE;
            dlg.Filter="*.xlsx|*.xlsx";
            dlg.DefaultExt = "xlsx";
            dlg.ValidateNames = true;
            dlg.Multiselect = true;

            var result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, and false means the user cancelled, so the
            // command stops here.
            if (!(bool)result)
            {
                return;
            }

            string[] filenames = dlg.FileNames;
            if (filenames.Length < 1)
                return;
            // An earlier build window is closed and cleared before the new one is made.
            if (BuildCatalog.buildWin != null)
            {
                BuildCatalog.buildWin.Close();
                BuildCatalog.buildWin = null;
                    
            }
            // Any exception from creating or showing the dialog is swallowed, so the command just
            // ends.
            try
            {
                BuildCatalog.buildWin = new BuildCatalogDlg(filenames);
               
                BuildCatalog.buildWin.ShowDialog();
                  
            }
            catch { }
        }
    }
}
