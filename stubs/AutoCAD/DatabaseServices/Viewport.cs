// Stands in for the host's layout viewport entity (Autodesk.AutoCAD.DatabaseServices.Viewport): its number in the
// layout (1 is the paper space viewport itself) and whether its view is locked.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Viewport : Entity
    {
        public int Number { get; set; } = 1;

        public bool Locked { get; set; }
    }
}
