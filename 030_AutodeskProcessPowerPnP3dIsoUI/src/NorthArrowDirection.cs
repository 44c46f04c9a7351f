namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// Explicit values fix corner positions, so stored or serialised numbers keep their meaning if
    /// members are reordered.
    /// </summary>
    public enum NorthArrowDirection
    {
        UpperLeft = 0,
        UpperRight = 1,
        LowerLeft = 2,
        LowerRight = 3,
        // the name 074's iso configurator gives the default (upper left) corner
        Left = UpperLeft
    }
}
