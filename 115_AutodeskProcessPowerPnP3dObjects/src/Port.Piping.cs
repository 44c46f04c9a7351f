using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    /// <summary>
    /// What a piping port carries besides its place: its end type (BV, FL ...), its size, and whether it was added to
    /// the part after it was made (a dynamic port, named D1, D2 ...) rather than coming from its spec part.
    /// </summary>
    public partial class Port : IDisposable
    {
        public Port()
        {
        }

        public string EndType { get; set; }

        public bool IsDynamic { get; set; }

        public NominalDiameter NominalDiameter { get; set; }

        public void Dispose()
        {
        }
    }
}
