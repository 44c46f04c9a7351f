/*
 * Code-behind for the About window; its constructor only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace IsoConfigEditor
{
    /// <summary>
    /// Interaktionslogik für About.xaml
    /// </summary>
    public partial class About : Window
    {
      public About()
      {
        InitializeComponent();
      }
    }
}
