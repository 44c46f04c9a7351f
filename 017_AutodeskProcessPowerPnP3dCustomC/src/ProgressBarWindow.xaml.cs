/*
 * A window with a single progress bar, exposed so callers can set its value directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Interaction logic for ProgressBar.xaml
    /// </summary>
    public partial class ProgressBarWindow : Window
    {
        public ProgressBar ProgressBar
        {
            get { return m_progressBar; }
        }

        public ProgressBarWindow()
        {
            InitializeComponent();
        }
    }
}
