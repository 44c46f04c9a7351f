/*
 * Dialog that collects the file name, folder and unit choice for a new catalog template. The
 * constructor focuses the name box and fills the folder from the template folder. Browse can
 * replace that folder. OK creates the folder if it is missing, writes the choices into
 * TemplateInfo and closes with a true DialogResult. Help opens from the button or F1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Input;
using Autodesk.ProcessPower.PnPAcExeBrandRes;

namespace CatalogBuilderUI
{
    /// <summary>
    /// Interaction logic for CreateTemplateDlg.xaml
    /// </summary>
    public partial class CreateTemplateDlg : Window
    {
        public CreateTemplateDlg()
        {
            InitializeComponent();

            // The user can type the template name straight away without clicking the box.
            FocusManager.SetFocusedElement(NewTemplateWindow, FileNameTB);

            this.Icon = HelperUtils.loadIcon(Resourses.CTBAppIcon) as ImageSource;

            //set folder dir with default template folder
                // if that fails, then set default dir to the current directory
            try
            {
                FilePathDirLabel_Text.Text = HelperUtils.GetTemplateFolder();
            }
            catch
            {
                FilePathDirLabel_Text.Text = System.IO.Directory.GetCurrentDirectory();
            }
        }

        private void SelectFilePathBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog browseDlg = new System.Windows.Forms.FolderBrowserDialog();
            browseDlg.Description = Properties.Resources.IDS_DLG_PATH_BROWNSE_TITLE;
            browseDlg.RootFolder = Environment.SpecialFolder.Desktop;

            string result = string.Empty;
            // Cancelling leaves the folder shown unchanged.
            if (browseDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                result = browseDlg.SelectedPath;
                FilePathDirLabel_Text.Text = result;
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            string filePath = FilePathDirLabel_Text.Text;
            if (!System.IO.Directory.Exists(filePath))
            {
                // Creates any missing parent folders too, so CollectData always gets a folder that
                // exists.
                System.IO.Directory.CreateDirectory(filePath);
            }

            CollectData();
            DialogResult = true;
            this.Close();
        }

        private void CollectData()
        {
            // Earlier template state is cleared so nothing from a previous template carries over.
            TemplateInfo.CleanTemplateInfo();

            TemplateInfo.IsNew = true;
            TemplateInfo.TemplatePathDir = FilePathDirLabel_Text.Text;
            string fileName = FileNameTB.Text.Trim();
            
            // The check is case-sensitive and needs more than five characters: "pipes" becomes
            // "pipes.CTPL", "a.CTPL" stays, "x.ctpl" becomes "x.ctpl.CTPL", and a bare ".CTPL"
            // becomes ".CTPL.CTPL".
            if (fileName.Length <= 5 || fileName.Substring(fileName.Length - 5, 5) != ".CTPL")
                fileName = fileName + ".CTPL";

            TemplateInfo.TemplateFullName = fileName;
            TemplateInfo.IsImperial = this.ImperialRadio.IsChecked;
        }

        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {
            HelpHookup.InvokeHelp("createcatalogtemplatedialog");
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                HelpHookup.InvokeHelp("createcatalogtemplatedialog");
            }
        }
    }
}
