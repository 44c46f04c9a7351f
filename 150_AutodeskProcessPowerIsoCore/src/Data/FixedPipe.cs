namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>A pipe of fixed length (cut to size, not to be stretched), as PCF import tells it from other pipe.</summary>
    public class FixedPipe : Pipe
    {
    }
}
