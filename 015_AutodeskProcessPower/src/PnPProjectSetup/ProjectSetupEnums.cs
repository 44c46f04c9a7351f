/*
 * Enumerations for project setup: panel kinds numbered from 1, drawing path kinds, and wizard page
 * styles numbered from 0.
 */
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public enum PanelType
    {
        eProject = 1,
        eDrawing = 2,
        ePickList = 3
    }

    public enum PathType
    {
        RunDwg,
        EquipmentDwg,
        SpecSheetDwg
    }

    public enum WizardPageStyle
    {
        Standard,
        Welcome,
        Finish,
        Custom
    }
}
