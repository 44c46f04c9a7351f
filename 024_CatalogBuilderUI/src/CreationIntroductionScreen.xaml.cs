/*
 * Informational window whose only behaviour is closing itself when button1 is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace CatalogBuilderUI
{
    /// <summary>
    /// Interaction logic for CreationIntroductionScreen.xaml
    /// </summary>
    public partial class CreationIntroductionScreen : Window
    {
        public CreationIntroductionScreen()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
