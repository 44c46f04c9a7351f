/*
 * Dialog showing a caption label above a read-only rich text box, whose text ErrorText reads and
 * writes, closed by a single OK button.
 */
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public partial class frmMultilineMsgBox : Form
    {
        public frmMultilineMsgBox()
        {
            InitializeComponent();
        }

        public string ErrorText
        {
            get
            {
                return m_txtBox.Text;
            }

            set
            {
                m_txtBox.Text = value;
            }
        }
    }
}
