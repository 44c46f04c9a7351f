namespace Autodesk.ProcessPower.PnP3dIsoUI
{
}
