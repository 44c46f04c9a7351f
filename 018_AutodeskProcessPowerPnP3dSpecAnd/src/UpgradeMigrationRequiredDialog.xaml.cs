/*
 * Dialog telling the user that a migration is needed, with the affected file names listed in a
 * scroll viewer behind an expander. The constructor fills the tip text with the product's spec
 * catalog name and joins the names. The expander handlers show or hide the list and swap the
 * header text to match.
 */
using System.Collections.Specialized;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using Autodesk.ProcessPower.PnPAcExeBrandRes;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for UpgradeMigrationRequiredDialog.xaml
    /// </summary>
    public partial class UpgradeMigrationRequiredDialog : Window
    {
        public UpgradeMigrationRequiredDialog(StringCollection text)
        {
            InitializeComponent();

            // Insert code required on object creation below this point.
            this.Icon = HelperUtils.loadIcon(PnPAcExeBrandRes.Resourses.SEAppIco);

            // replace text placeholders       
            string specCatalogName = Autodesk.ProcessPower.PnPAcExeBrandRes.Helper.GetSpecCatalogName();
            this.textBlock3.Text = string.Format(Properties.Resources.IDS_MIGRATION_TIP, specCatalogName);
         
            // file list grid stays hidden until the expander is opened
            gridText.Visibility = Visibility.Collapsed;
            // loop filenames and log in scrollviewer
            StringBuilder sb = new StringBuilder(1024);
            // Joins the entries with newlines and no trailing newline, so {"a","b"} becomes
            // "a\nb". An empty collection leaves the viewer with empty content.
            bool bFirst = true;
            foreach (string s in text)
            {
                if (!bFirst)
                {
                    sb.Append("\n");
                }
                sb.Append(s);

                // not first anymore!
                bFirst = false;
            }

            // fill content
            this.scrollViewer1.Content = sb.ToString();
        }

        /// <summary>
        /// Collapsing hides the list and switches the header to the show text; the expand handler
        /// below does the opposite.
        /// </summary>
        private void expanderFiles_Collapsed(object sender, RoutedEventArgs e)
        {
            gridText.Visibility = Visibility.Collapsed;
            expanderFiles.Header = Properties.Resources.IDS_SPECLISTVIEWEXPANDER_HEADER_SHOW;
        }

        private void expanderFiles_Expanded(object sender, RoutedEventArgs e)
        {
            gridText.Visibility = Visibility.Visible;
            expanderFiles.Header = Properties.Resources.IDS_SPECLISTVIEWEXPANDER_HEADER_HIDE;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }
}
