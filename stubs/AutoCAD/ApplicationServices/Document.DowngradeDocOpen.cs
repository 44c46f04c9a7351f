// Stand-in for the host's reopening of a document read-only (Autodesk.AutoCAD.ApplicationServices.Document.DowngradeDocOpen):
// the stand-in's documents are always writable (IsReadOnly is false), as with UpgradeDocOpen.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed partial class Document
    {
        public void DowngradeDocOpen(bool promptForSave) { }
    }
}
