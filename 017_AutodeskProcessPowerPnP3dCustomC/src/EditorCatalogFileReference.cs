/*
 * Serializable collection item that pairs an inherited Name with a Reference string; the
 * two-argument constructor sets both, and the empty one lets XmlSerializer build an instance
 * before filling properties.
 */
namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    using System;
    using System.Xml.Serialization;
    using Autodesk.ProcessPower.Common;

    [Serializable]
    [XmlType("EditorCatalogFileReference", IncludeInSchema = false)]
    public class EditorCatalogFileReference : PnPCollectionItem
    {
        private string m_reference;
        public EditorCatalogFileReference()
        {
        }

        public EditorCatalogFileReference(string catname, string reference)
        {
            Name = catname;
            m_reference = reference;
        }

        public string Reference
        {
            get { return m_reference; }
            set { m_reference = value; }
        }
    }
}
