// Stand-in for the CAD host's document extension classes (Autodesk.AutoCAD.ApplicationServices.DocumentCollectionExtension /
// DocumentExtension): the same as the collection's and the document's own Open and CloseAndSave.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class DocumentCollectionExtension
    {
        public static Document Open(this DocumentCollection documents, string fileName, bool forReadOnly) => documents.Open(fileName, forReadOnly);
        public static Document Add(this DocumentCollection documents, string templateFileName) => documents.Add(templateFileName);
    }

    public static class DocumentExtension
    {
        public static void CloseAndSave(this Document document, string fileName) => document.CloseAndSave(fileName);
        public static void CloseAndDiscard(this Document document) => document.CloseAndDiscard();
    }
}
