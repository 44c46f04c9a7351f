namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    /// <summary>The window messages the error action list handles.</summary>
    internal enum Msg
    {
        WM_KEYDOWN = 0x0100,
        WM_SYSKEYDOWN = 0x0104
    }
}
