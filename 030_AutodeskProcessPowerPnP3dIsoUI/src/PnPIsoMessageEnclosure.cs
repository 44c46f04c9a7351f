/*
 * Lists the shapes that can enclose a message, with NoEnclosure as 0 and ten values in total.
 */
namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public enum PnPIsoMessageEnclosure
    {
        NoEnclosure = 0,
        DiamondEndedBox = 1,
        RoundEndedBox = 2,
        RectangularBox = 3,
        Circular = 4,
        Triangular = 5,
        DiamondShaped = 6,
        DoubleCircle = 7,
        Ellipse = 8,
        BIPIdentifier = 9
    }
}
