/*
 * Holds hardcode items as an observable collection that can be saved to and loaded from XML, and
 * defines the item record and an index-based enumerator. P3dHardcodeItemCollection gets its
 * storage, change notification and enumeration from ObservableCollection, and its XML helpers run
 * XmlSerializer over the whole collection the same way AecbEnumsTypeCollection does. Each
 * P3dHardcodeItem is a set of strings with a property name passed to its base, and P3dMiscMap
 * carries one such collection inside its own XML. P3dHardcodeItemEnumerator steps through a
 * collection by position using Count and the indexer.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.IO;
using Autodesk.ProcessPower.ObjectManager;
using Autodesk.ProcessPower.Common;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnP3dContentMigration {
    [SerializableAttribute()] 
    public class P3dHardcodeItemCollection : ObservableCollection<P3dHardcodeItem>, ICollection<P3dHardcodeItem> {

	    private System.Collections.ArrayList m_items;

        public P3dHardcodeItemCollection() {
            m_items = new System.Collections.ArrayList ();
            m_items.Clear();
        }

	    public virtual bool IsReadOnly {
		    get { return false; }
	    }


	    /// <summary>
	    /// this.GetEnumerator() binds to the public enumerator inherited from Collection&lt;T&gt;,
	    /// not to this explicit member, so there is no recursion.
	    /// </summary>
	    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()	{
            return this.GetEnumerator();
        }   
        
        /// <summary>
        /// Overwrites the file; closing the writer flushes the XML.
        /// </summary>
        public void ToXmlFile(string filename) {
            System.IO.StreamWriter file = new System.IO.StreamWriter(filename);
            ToXmlStreamWriter(file);
            file.Close();
        }

        public void ToXmlStream(Stream stream) {
            // The writer is left open, so the caller keeps control of the stream.
            System.IO.StreamWriter file = new System.IO.StreamWriter(stream);
            ToXmlStreamWriter(file);
        }

        public void ToXmlStreamWriter(StreamWriter writer) {
            // A new serializer is built on every call; items read back are added through the base
            // collection's Add.
            XmlSerializer szer = new XmlSerializer(typeof(P3dHardcodeItemCollection));
            szer.Serialize(writer, this);
        }


        /// <summary>
        /// Closes the reader on both success and failure, and throw; keeps the original exception
        /// and stack trace.
        /// </summary>
        static public P3dHardcodeItemCollection FromXmlFile(string filename) {
            System.IO.StreamReader file = new System.IO.StreamReader(filename);
            P3dHardcodeItemCollection ret = null;

            try {
                ret = FromXmlStreamReader(file);
            }
            catch (Exception) {
                file.Close();
                throw;
            }
            file.Close();
            return ret;
        }

        static public P3dHardcodeItemCollection FromXmlStream(Stream stream) {
            // Closing this StreamReader also closes the caller's stream.
            System.IO.StreamReader file = new System.IO.StreamReader(stream);
            P3dHardcodeItemCollection ret = null;

            try {
                ret = FromXmlStreamReader(file);

            }
            catch (Exception) {
                file.Close();
                throw;
            }
            file.Close();
            return ret;
        }

        static public P3dHardcodeItemCollection FromXmlStreamReader(StreamReader reader) {
            XmlSerializer szer = new XmlSerializer(typeof(P3dHardcodeItemCollection));
            return (P3dHardcodeItemCollection)szer.Deserialize(reader);
        }
    }

    /// <summary>
    /// Strings with no validation: the parameterless constructor sets all five held here to empty,
    /// so an item read from XML that lacks one of them keeps an empty string rather than null.
    /// </summary>
    [Serializable()]
    public class P3dHardcodeItem : PnPCollectionItem {

        #region Member Variables (5)

        private string m_PartType;
        private string m_PropertyValue;
        private string m_PropertyComparer;
        private string m_HardcodePropertyName;
        private string m_HardcodePropertyValue;

        #endregion Member Variables

        #region Constructors (2)

        public P3dHardcodeItem()
        {
            m_PartType = string.Empty;
            m_PropertyValue = string.Empty;
            m_PropertyComparer = string.Empty;
            m_HardcodePropertyName = string.Empty;
            m_HardcodePropertyValue = string.Empty;
        }

        /// <summary>
        /// propertyName goes to the PnPCollectionItem base; the other five arguments are stored as
        /// given, nulls included.
        /// </summary>
        public P3dHardcodeItem(string partType, string propertyName, string propertyValue, string propertyComparer, string hardcodePropertyName, string hardcodePropertyValue)
            : base(propertyName)
        {
            m_PartType = partType;
            m_PropertyValue = propertyValue;
            m_PropertyComparer = propertyComparer;
            m_HardcodePropertyName = hardcodePropertyName;
            m_HardcodePropertyValue = hardcodePropertyValue;
        }

        #endregion Constructors

        #region Properties (5)

        public string PartType
        {
            get { return m_PartType; }
            set { m_PartType = value; }
        }

        public string PropertyValue
        {
            get { return m_PropertyValue; }
            set { m_PropertyValue = value; }
        }

        public string PropertyComparer
        {
            get { return m_PropertyComparer; }
            set { m_PropertyComparer = value; }
        }

        public string HardcodePropertyName
        {
            get { return m_HardcodePropertyName; }
            set { m_HardcodePropertyName = value; }
        }

        public string HardcodePropertyValue
        {
            get { return m_HardcodePropertyValue; }
            set { m_HardcodePropertyValue = value; }
        }

        #endregion Properties
    }

    /// <summary>
    /// Same contract as AecbEnumsTypeEnumerator: it starts before the first item, reads Count
    /// afresh on every step, and Current throws outside 0 to Count - 1.
    /// </summary>
    public class P3dHardcodeItemEnumerator : IEnumerator<P3dHardcodeItem>
    {
        public virtual void Dispose(){}

        private P3dHardcodeItemCollection m_collection;
        private int m_pos;

        internal P3dHardcodeItemEnumerator(P3dHardcodeItemCollection coll)
        {
            m_collection =  coll;
            m_pos = -1;
        }

        public virtual P3dHardcodeItem Current
        {
            get
            {
                if (m_pos < 0 || m_pos >= m_collection.Count)
                    throw new System.InvalidOperationException();
                return  m_collection[m_pos];
            }
        }

        public virtual bool MoveNext()
        {
            m_pos++;
            if (m_pos >= m_collection.Count)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public virtual void Reset()
        {
            m_pos = -1;
        }
         object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }
    }
}
