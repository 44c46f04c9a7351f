/*
 * Code-behind for the welcome page, which only loads its markup.
 */
using System.Windows.Controls;

namespace Autodesk.ProcessPower.NewTabPage
{
    public partial class AcPpNtpGsWelcome : UserControl
    {
// Constructors

        public AcPpNtpGsWelcome()
        {
            InitializeComponent();
        }
    }
}
