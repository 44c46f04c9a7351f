/*
 * Opens the catalog settings dialog modally, owned by the window held in
 * CurrentCatalogTemplate.mainWin.
 */
using System.Windows;

namespace CatalogBuilderUI
{
    public class SettingsCmd : CatalogBuilderCommand
    {
        public override void Execute(object parameter)
        {
            CatalogSettingDlg dlg = new CatalogSettingDlg();
            dlg.Owner = (Window)CurrentCatalogTemplate.mainWin;
            dlg.ShowDialog();
        }
    }
}
