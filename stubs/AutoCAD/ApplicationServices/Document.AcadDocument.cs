// Stands in for the host's COM object of an open document (Autodesk.AutoCAD.ApplicationServices.Document.GetAcadDocument):
// the document's own database, saved to the document's file.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed partial class Document
    {
        public object GetAcadDocument() => new AcadDocumentObject(this);

        private sealed class AcadDocumentObject : Interop.AcadDocument
        {
            private readonly Document m_doc;

            public AcadDocumentObject(Document doc) { m_doc = doc; }

            public bool Saved => !m_doc.Database.IsModified;

            public void Save() => m_doc.Database.SaveAs(m_doc.Name, DwgVersion.Current);

            public void SaveAs(string fullFileName, object saveAsType) => SaveAs(fullFileName, saveAsType, null);

            /// <summary>
            /// This stub ignores saveAsType and securityParams and always writes the current DWG
            /// format; the host writes the format that saveAsType names.
            /// </summary>
            public void SaveAs(string fullFileName, object saveAsType, object securityParams)
            {
                m_doc.Database.SaveAs(fullFileName, DwgVersion.Current);
                m_doc.Name = fullFileName;
            }

            public void Close(object saveChanges, object fileName)
            {
                if (saveChanges is bool save && save)
                    m_doc.CloseAndSave(fileName as string ?? m_doc.Name);
                else
                    m_doc.CloseAndDiscard();
            }
        }
    }
}
