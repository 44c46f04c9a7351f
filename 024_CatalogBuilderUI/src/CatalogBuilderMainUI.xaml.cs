/*
 * Main catalog builder window whose constructor only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace CatalogBuilderUI
{
    /// <summary>
    /// Interaction logic for CatalogBuilderMainUI.xaml
    /// </summary>
    public partial class CatalogBuilderMainUI : Window
    {
        public CatalogBuilderMainUI()
        {
            this.InitializeComponent();
        }
    }
}
