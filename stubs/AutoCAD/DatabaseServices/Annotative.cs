// Stand-in for the CAD host's text attachment points (Autodesk.AutoCAD.DatabaseServices.AttachmentPoint): where a
// multiline text sits on its insertion point.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum AttachmentPoint
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9,
        BaseLeft = 10,
        BaseCenter = 11,
        BaseRight = 12
    }
}
