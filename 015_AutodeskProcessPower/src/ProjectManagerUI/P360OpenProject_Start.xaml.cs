/*
 * Code-behind for the start screen; it loads its XAML and exposes a logo image that is fetched
 * from Utils.GetAccIcon on first read and kept in a private field.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Interaction logic for P360OpenProject_Start.xaml
    /// </summary>
    public partial class P360OpenProject_Start : UserControl
    {
        public ImageSource AccLogo
        {
            get 
            { 
                if (_accLogo == null)
                    _accLogo = Utils.GetAccIcon();
                return _accLogo; 
            }
        }

        private ImageSource _accLogo;
        public P360OpenProject_Start()
        {
            InitializeComponent();
        }
    }
}
