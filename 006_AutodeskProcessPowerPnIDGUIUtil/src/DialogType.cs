/*
 * Names the dialog kinds, with None as zero, the default value.
 */
namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public enum DialogType
    {
        None = 0,
        ControlValveConvert = 1,
        ConvertToPIDObject = 2,
    }
}
