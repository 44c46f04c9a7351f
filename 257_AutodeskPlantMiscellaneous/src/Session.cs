// The plant session type (Autodesk.Plant.Miscellaneous.Session), which 044's CloudDocumentServiceInternal names in an
// alias only; its members come with their callers.
namespace Autodesk.Plant.Miscellaneous
{
    public class Session
    {
    }
}
