// Stand-in for the CAD host's annotation scale (Autodesk.AutoCAD.DatabaseServices.AnnotationScale): a named ratio
// of paper units to drawing units.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class AnnotationScale
    {
        public string Name { get; set; } = string.Empty;
        public double PaperUnits { get; set; } = 1.0;
        public double DrawingUnits { get; set; } = 1.0;
        public double Scale => DrawingUnits == 0 ? 0 : PaperUnits / DrawingUnits;
    }
}
