/*
 * Keeps AecbEnumsType records in insertion order while also indexing them by their Context string,
 * case-insensitively, so callers can fetch an entry either by position or by context. Both stores
 * change together on every add and remove, and Add refuses a second entry whose context differs
 * from an existing one only in case. The collection saves itself to XML and reads itself back with
 * XmlSerializer, which rebuilds it through the same Add method, so a document with repeated
 * contexts fails to load. AecbEnumsTypeEnumerator walks the list by index through Count and the
 * integer indexer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System.IO; 

namespace Autodesk.ProcessPower.PnP3dContentMigration
{

	/// <summary>
	/// Index-based cursor over the live collection: it holds no copy and no change counter, so
	/// items added or removed while enumerating shift what MoveNext and Current see.
	/// </summary>
	public class AecbEnumsTypeEnumerator : IEnumerator<AecbEnumsType>
	{
		public virtual void Dispose(){}

		private AecbEnumsTypeCollection m_collection;
		private int m_pos;

		internal AecbEnumsTypeEnumerator(AecbEnumsTypeCollection coll)
		{
            m_collection = coll;
            // -1 means before the first item, so Current throws until MoveNext has run once.
            m_pos = -1;
		}

		public virtual AecbEnumsType Current
		{
			get
			{
                if (m_pos < 0 || m_pos >= m_collection.Count)
                    throw new System.InvalidOperationException();
                 return m_collection[m_pos];
			}
		}

		public virtual bool MoveNext()
		{
            // Advances first, then tests the new position against the current Count; with three
            // items the calls return true, true, true, then false, leaving m_pos at 3.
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
			get{ return Current; }
		}
	}

	[SerializableAttribute()] 
	public class AecbEnumsTypeCollection : System.Collections.Generic.ICollection<AecbEnumsType>
	{
		/// <summary>
		/// Insertion-ordered store behind the integer indexer, Count and enumeration.
		/// </summary>
		private System.Collections.ArrayList m_items;
		/// <summary>
		/// Holds exactly the items in m_items, keyed by each item's Context at the time it was
		/// added; the comparer makes "Pipe" and "PIPE" the same key.
		/// </summary>
		private Dictionary<string, AecbEnumsType> m_itemMap; 

		public AecbEnumsTypeCollection()
		{
            m_items = new System.Collections.ArrayList();
            m_itemMap = new Dictionary<string, AecbEnumsType>(StringComparer.InvariantCultureIgnoreCase); 
            m_items.Clear();
            m_itemMap.Clear(); 
		}

		public virtual int Count
		{
			get { return m_items.Count; }
		}

		public virtual void Add(AecbEnumsType item)
		{

            // Checked before either store changes, so a rejected duplicate leaves both untouched;
            // Context must not be null because Dictionary rejects null keys.
            if (m_itemMap.ContainsKey(item.Context))
            {
                throw new Exception("Context already exists");
            }

            m_items.Add(item);
            m_itemMap.Add(item.Context, item); 
		}

		public virtual bool IsReadOnly
		{
			get { return false; }
		}

		public virtual bool Contains(AecbEnumsType item)
		{
            // ArrayList.Contains uses Equals, which AecbEnumsType does not override, so this
            // matches only the same instance and not an equal copy.
            return m_items.Contains(item);
		}

        public bool Contains(string Context)
        {
            // Case-insensitive key check; call this before the string indexer, which throws
            // KeyNotFoundException for an unknown context.
            return m_itemMap.ContainsKey(Context); 
        }

		public virtual void Clear()
		{
            // Removes from the front one item at a time through Remove, so the dictionary is
            // emptied along with the list.
            while (Count > 0)
			{
				Remove(this[0]);
			}
		}

		public virtual bool Remove(AecbEnumsType item)
		{
			if (!Contains(item))
			{
				return false; 
			}

            m_items.Remove(item);
            // The map entry is removed by the item's current Context, which equals its key only
            // while Context is unchanged since Add.
            m_itemMap.Remove(item.Context); 
			return true; 
		}

        public virtual bool Remove(string Context)
        {
            if (!Contains(Context))
            {
                return false;
            }

            // Fetches the stored object by key first, because the list removal compares instances.
            AecbEnumsType Item = this[Context]; 
            m_items.Remove(Item);
            m_itemMap.Remove(Item.Context);
            return true;
        }

		public virtual IEnumerator<AecbEnumsType> GetEnumerator()
		{
            return new AecbEnumsTypeEnumerator(this);
		}
		 System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public virtual AecbEnumsType this[int index]
		{
			get { return (AecbEnumsType) m_items[index]; }
		}

        public virtual AecbEnumsType this[string Context]
        { 
            get
            {
                return m_itemMap[Context]; 
            }
        }

		public virtual void CopyTo(AecbEnumsType[] arr, int startAt)
		{
			if (arr == null)
			{
				throw new ArgumentNullException();
			}

			if (startAt < 0)
			{
				throw new System.ArgumentOutOfRangeException();
			}

			// Needs room for every item: with Count 3 and an array of length 5, startAt 2 fits (3
			// + 2 = 5) while startAt 3 throws ArgumentException.
			if (arr.Rank != 1 || startAt >= arr.Length || Count + startAt > arr.Length)
			{
				throw new ArgumentException();
			}

			for (int i = 0; i < Count; i++)
			{
				arr[startAt + i] = this[i];
			}
		}

		public void ToXmlFile(string filename)
		{
			// Creates or overwrites the file; closing the writer flushes the XML to disk.
			System.IO.StreamWriter file = new System.IO.StreamWriter(filename);
			ToXmlStreamWriter(file);
			file.Close();
		}
		
		public void ToXmlStream(Stream stream)
		{
			// The writer is left open, so the caller's stream also stays open.
			System.IO.StreamWriter file = new System.IO.StreamWriter(stream);
			ToXmlStreamWriter(file);
		}
		
		public void ToXmlStreamWriter(StreamWriter writer)
		{
            // Written as a sequence of AecbEnumsType elements; on reading, each element is passed
            // to Add.
            XmlSerializer szer = new XmlSerializer(typeof(AecbEnumsTypeCollection));
			szer.Serialize(writer, this);
		}

		
		/// <summary>
		/// Closes the reader whether or not parsing succeeds, and throw; passes the original
		/// exception on with its stack trace.
		/// </summary>
		static public AecbEnumsTypeCollection FromXmlFile(string filename)
		{
			System.IO.StreamReader file = new System.IO.StreamReader(filename);
			AecbEnumsTypeCollection ret = null;

			try
			{
				ret = FromXmlStreamReader(file);
			}
			catch (Exception)
			{
                file.Close();
				throw;
			}
			file.Close();
			return ret;
		}
		
		static public AecbEnumsTypeCollection FromXmlStream(Stream stream)
		{
			// Closing this StreamReader also closes the stream the caller passed in.
			System.IO.StreamReader file = new System.IO.StreamReader(stream);
			AecbEnumsTypeCollection ret = null;
			
			try
			{
                ret = FromXmlStreamReader(file);
				
			}
			catch (Exception)
			{
				file.Close();
				throw;
			}
			file.Close();
			return ret; 
		}

        static public AecbEnumsTypeCollection FromXmlStreamReader(StreamReader reader)
        { 
            XmlSerializer szer = new XmlSerializer(typeof(AecbEnumsTypeCollection));
            return (AecbEnumsTypeCollection)szer.Deserialize(reader); 
        }
	}





    /// <summary>
    /// Plain record of one enumeration entry: Context is the key the collection indexes on, and
    /// Value is the integer the mapping code returns for a matched property. The public
    /// parameterless constructor and read-write properties are what XmlSerializer needs to rebuild
    /// it.
    /// </summary>
    [Serializable]
    public class AecbEnumsType
    {
        #region Member Variables (7)

        private string m_strContext;
        private int m_iValue;
        private string m_strXmlString;
        private string m_strDisplayString;
        private string m_strDataType;
        private bool m_bSingleton;
        private string m_strComments;
        #endregion Member Variables

        #region Constructors (2)

        public AecbEnumsType()
        {
        }
        public AecbEnumsType(string Context, int value, string xmlString, string displayString, string dataType,
            bool singleton, string comments)
        {
            m_strContext = Context;
            m_iValue = value;
            m_strXmlString = xmlString;
            m_strDisplayString = displayString;
            m_strDataType = dataType;
            m_bSingleton = singleton;
            m_strComments = comments;
        }

        #endregion Constructors

        #region Properties (7)

        public string Context
        {
            get { return 
                    m_strContext; }
            set { m_strContext = value; }
        }

        public int Value
        {
            get { return m_iValue; }
            set { m_iValue = value; }
        }

        public string XmlString
        {
            get { return m_strXmlString; }
            set { m_strXmlString = value; }
        }

        public string DisplayString
        {
            get { return m_strDisplayString; }
            set { m_strDisplayString = value; }
        }

        public string DataType
        {
            get { return m_strDataType; }
            set { m_strDataType = value; }
        }

        public bool Singleton
        {
            get { return m_bSingleton; }
            set { m_bSingleton = value; }
        }
        public string Comments
        {
            get { return m_strComments; }
            set { m_strComments = value; }
        }
        #endregion Properties

     
    }
}
