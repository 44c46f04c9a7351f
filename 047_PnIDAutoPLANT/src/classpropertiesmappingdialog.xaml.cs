/*
 * Code-behind for a WPF window that only loads its XAML layout and then calls
 * ExtraInitializeComponent, which is empty.
 */
using System.Windows;
using System.Windows.Controls;

namespace PnID_AutoPLANT
{
    /// <summary>
    /// Interaction logic for ClassPropertiesMappingDialog.xaml
    /// </summary>
    public partial class ClassPropertiesMappingDialog : Window
    {
        public ClassPropertiesMappingDialog()
        {   
            InitializeComponent();

            ExtraInitializeComponent();
        }
        private void ExtraInitializeComponent()
        {
        }
    }
}
