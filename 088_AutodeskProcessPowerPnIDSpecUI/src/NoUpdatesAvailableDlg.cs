namespace Autodesk.ProcessPower.PnIDSpecUI
{
    using System.Windows.Forms;
    using System.Collections.Specialized;
    using System.Linq;

    public partial class NoUpdatesAvailableDlg : Form
    {
        public NoUpdatesAvailableDlg()
        {
            InitializeComponent();
        }
        public void SetLableSpecs(StringCollection specs)
        {
            // Null and empty collections are treated the same; otherwise the spec names are written into
            // the label.
            if (specs == null || specs.Count == 0)
            {
                this.label_MainText.Text = LocalResources.IDS_SPECCHECK_NORESULTS;
            }
            else
            {
                this.label_MainText.Text = LocalResources.IDS_SPECCHECK_SPECLISTRESULTS + " " + string.Join(", ", specs.Cast<string>());
            }
        }
     
    }
}
