using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dCommonUIMgd
{
    public static partial class TaskDialogs
    {
        /// <summary>Asks whether to remove the shape (with the nozzles on it): 1001 to remove, 1002 to keep it.</summary>
        public static int ShowEquipmentRemoveShapeWarningDialog(IWin32Window owner)
        {
            DialogResult result = MessageBox.Show(owner, "Removing the shape also removes the nozzles on it. Remove it?", "Remove Shape", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            return result == DialogResult.Yes ? 1001 : 1002;
        }
    }
}
