/*
 * Holds named reference entries as a collection in which each name, compared case-insensitively,
 * appears at most once, and writes or reads the whole collection as XML. Add removes any entry
 * with the same name before appending, so adding again replaces the old entry. Both Remove
 * overloads and the lookup match names with ordinal case-insensitive comparison. ToStream and
 * FromStream route through the XML helpers, which share one lazily created static XmlSerializer.
 * FromStream deserializes into a new instance and then copies it into this one, so the existing
 * object is filled in place.
 */
namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    using System;
    using System.IO;
    using System.Xml.Serialization;
    using Autodesk.ProcessPower.Common;
    using Autodesk.ProcessPower.PartsRepository.Specification;

    /// <summary>
    /// Contains the list and references to a Catalog file for 
    /// saving in the excel document with a Catalog option
    /// </summary>
    [Serializable]
    [XmlType("EditorCatalogFileReferences", IncludeInSchema = false)]
    public class EditorCatalogFileReferences : PnPGenericNamedCollection<EditorCatalogFileReference>, SpecificationPackagePart
    {
        public EditorCatalogFileReferences()
        {
        }

        /// <summary>
        /// Clears this collection first, then adds a new item for each entry of other, so the
        /// result holds copies and shares no item objects with other.
        /// </summary>
        internal void CopyFrom(EditorCatalogFileReferences other)
        {
            Clear();
            foreach (EditorCatalogFileReference ecfr in other)
            {
                Add(new EditorCatalogFileReference(ecfr.Name, ecfr.Reference));
            }
        }

        public override void Add(EditorCatalogFileReference NewECFR)
        {
            // Remove first, so we don't get any duplicates
            Remove(NewECFR);
            base.Add(NewECFR);
        }

        /// <summary>
        /// Walks from the last index down so that removing item i only shifts items already
        /// checked; for example, with entries "Pipe", "x", "PIPE", both "PIPE" and "Pipe" are
        /// removed and "x" stays.
        /// </summary>
        public void Remove(EditorCatalogFileReference RemoveECFR)
        {
            int i = Count - 1;
            while (i >= 0)
            {
                EditorCatalogFileReference ecfr = this[i];
                if (string.Compare(ecfr.Name, RemoveECFR.Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    base.Remove(ecfr);
                }

                i--;
            }
        }

        /// <summary>
        /// Same backward walk as the overload above, but matches the given name directly instead of
        /// an item's Name.
        /// </summary>
        public void Remove(string Name)
        {
            int i = Count - 1;
            while (i >= 0)
            {
                EditorCatalogFileReference ecfr = this[i];
                if (string.Compare(ecfr.Name, Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    base.Remove(ecfr);
                }

                i--;
            }
        }

        /// <summary>
        /// Returns the Reference of the first entry whose name matches ignoring case, or
        /// string.Empty when none matches.
        /// </summary>
        public string GetCatalogFileReference(string Name)
        {
            foreach (EditorCatalogFileReference ecfr in this)
            {
                if (string.Compare(ecfr.Name, Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return ecfr.Reference;
                }
            }

            return string.Empty;
        }

        public void ToXmlStream(Stream stream)
        {
            // The writer wraps the caller's stream, and serialization goes through the shared
            // serializer.
            StreamWriter w = new StreamWriter(stream);
            ToXmlStreamWriter(w);
        }

        /// <summary>
        /// Created on first use by either the write or the read path and then reused for every
        /// later call.
        /// </summary>
        static XmlSerializer s_serializer;

        public void ToXmlStreamWriter(StreamWriter writer)
        {
            if (s_serializer == null)
            {
                s_serializer = new XmlSerializer(typeof(EditorCatalogFileReferences));
            }

            s_serializer.Serialize(writer, this);
        }

        public static EditorCatalogFileReferences FromXmlStream(Stream stream)
        {
            // Closing the reader in finally also closes the caller's stream, even when
            // deserialization throws.
            StreamReader reader = new StreamReader(stream);
            EditorCatalogFileReferences result = null;
            try
            {
                result = FromXmlStreamReader(reader);
            }
            finally
            {
                reader.Close();
            }

            return result;
        }

        public static EditorCatalogFileReferences FromXmlStreamReader(StreamReader reader)
        {
            if (s_serializer == null)
            {
                s_serializer = new XmlSerializer(typeof(EditorCatalogFileReferences));
            }

            return (EditorCatalogFileReferences)s_serializer.Deserialize(reader);
        }

        public void ToStream(Stream stream)
        {
            ToXmlStream(stream);
        }

        public void FromStream(Stream stream)
        {
            // XmlSerializer always returns a new object, so its entries are copied into this
            // instance, replacing whatever it held.
            this.CopyFrom(EditorCatalogFileReferences.FromXmlStream(stream));
        }
    }
}
