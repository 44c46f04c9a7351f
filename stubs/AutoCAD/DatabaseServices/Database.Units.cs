// Stand-in for the host database's unit system variables (Database.Lunits, Angbase, Angdir): the defaults of a new
// drawing (decimal lengths, angles from the X axis, counter-clockwise), settable.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class Database
    {
        /// <summary>LUNITS: the linear unit format (2 decimal, 4 architectural ...).</summary>
        public int Lunits { get; set; } = 2;

        /// <summary>ANGBASE: the direction of angle 0, in radians.</summary>
        public double Angbase { get; set; }

        /// <summary>ANGDIR: true when angles run clockwise.</summary>
        public bool Angdir { get; set; }
    }
}
