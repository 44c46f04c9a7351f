// Stands in for DevExpress.XtraPrinting.Native.DialogRunner (DevExpress is not served).
using System.Windows.Forms;

namespace DevExpress.XtraPrinting.Native
{
    public static class DialogRunner
    {
        public static DialogResult ShowDialog(Form form)
        {
            using (form)
                return form.ShowDialog();
        }
    }
}
