/*
 * Direction codes; NotAligned is zero, so a default VectorDir reads as not aligned.
 */
namespace Autodesk.ProcessPower.Iso.Factory
{
    public enum VectorDir
    {
        NotAligned = 0,
        X = 1,
        Y = 2,
        Z = 3,
        NX = 4,
        NY = 5,
        NZ = 6
    }
}
