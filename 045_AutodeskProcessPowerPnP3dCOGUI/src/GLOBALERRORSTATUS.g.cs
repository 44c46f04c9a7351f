namespace Autodesk.ProcessPower.PnP3dCOGUI
{
    public enum ErrorStatus
    {
        ES_OK = 0,
        ES_FAILED = 1,
    }
}
