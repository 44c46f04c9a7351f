/*
 * Records which build choice the user picks by clicking one of the named text blocks, or cancel
 * via the button, and then closes the window. Code that opens the dialog reads the public Option
 * field after it closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CatalogBuilderUI
{
    /// <summary>
    /// Interaction logic for CatalogBuildOptionDlg.xaml
    /// </summary>
    public partial class CatalogBuildOptionDlg : Window
    {
        public BuildOption Option;
        public CatalogBuildOptionDlg()
        {
            this.InitializeComponent();

        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock tbk = sender as TextBlock;
            if(tbk != null)
            {
                // The sender's Name is compared with each named element's Name, so any other
                // TextBlock wired to this handler falls through to eCancel.
                if(tbk.Name.Equals(AddNew.Name))
                {
                    Option = BuildOption.eAddNew;                    
                }
                else if(tbk.Name.Equals(Duplicate.Name))
                {
                    Option = BuildOption.eDuplicate;
                }
                else if(tbk.Name.Equals(Replace.Name))
                {
                    // The "Replace" text block maps to eUpdate, not to a replace value.
                    Option = BuildOption.eUpdate;
                }
                else
                {
                    Option = BuildOption.eCancel;
                }
                this.Close();
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Option = BuildOption.eCancel;
            this.Close();
        }
    }
}
