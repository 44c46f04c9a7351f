/*
 * Outline shape kinds with explicit integer codes; None is zero, so it is the default value.
 */
namespace Autodesk.ProcessPower.Iso.Factory
{
    public enum AnnotationRound
    {
        None = 0,
        Circle = 1,
        Rectangle = 2,
        Diamond = 3,
        Triangle = 4,
        DoubleCircle = 5,
        RoundEndedBox = 6,
        DiamondEndedBox = 7,
        Ellipse = 8,
        Flat = 9
    }
}
