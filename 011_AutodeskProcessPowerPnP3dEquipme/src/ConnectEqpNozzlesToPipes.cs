/*
 * Defines a two-value mode enum and a delegate signature for setting a UIElement's Visibility.
 */
namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public enum NozzleAlignToBentNozzleMode
    {
        eNearPiping = 0,
        eNearEquipment = 1,
    }

    internal delegate void SetVisibility(System.Windows.UIElement e, System.Windows.Visibility v);
}
