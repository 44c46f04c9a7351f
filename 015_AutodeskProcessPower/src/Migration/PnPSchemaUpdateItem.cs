using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

using Autodesk.ProcessPower.DataObjects;


namespace Autodesk.ProcessPower.Migration
{
	/// <summary>
	/// Shadow class for PnPSchemaUpdateItemCollection that knows how to serialize and deserialize
	/// PnPSchemaUpdateItemCollections to and from a stream or a file.
	/// </summary>
	[Serializable]
	public class PnPSchemaUpdateItemCollection : ICollection<PnPDbChange>
	{
		/// <summary>
		/// Default constructor, initializes the internal "Items" arraylist only.
		/// </summary>
		public PnPSchemaUpdateItemCollection()
		{
			// Every change kind is stored in one untyped ArrayList, and the indexer casts items
			// back to PnPDbChange on read.
			Items = new ArrayList();
			Items.Clear();
		}

		/// <summary>
		/// Property that returns the current number of items in the collection.
		/// </summary>
		public virtual Int32 Count
		{
			get { return this.Items.Count; }
		}

		/// <summary>
		/// Function that adds an item to the specified collection.
		/// </summary>
		public virtual void Add(PnPDbChange item)
		{
			Items.Add(item);
		}

		/// <summary>
		/// Boolean property that returns true or false depending on whether the collection is read-only.
		/// </summary>
		public virtual Boolean IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Function that returns true or false depending on whether the item is contained in the collection.
		/// </summary>
		public virtual Boolean Contains(PnPDbChange item)
		{
			return Items.Contains(item);
		}

		/// <summary>
		/// Function that removes all the items in the collection.
		/// </summary>
		public virtual void Clear()
		{
			while (this.Count > 0)
			{
				// Removes the first item each pass until Count reaches zero, so an empty
				// collection returns at once.
				Remove(this[0]);
			}
		}

		/// <summary>
		/// Function to remove an item from the specified collection.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public virtual Boolean Remove(PnPDbChange item)
		{
			// Remove reports false for an absent item instead of throwing, which ICollection
			// callers expect.
			if (!Contains(item))
				return false;

			Items.Remove(item);
			return true;
		}

		/// <summary>
		/// Function that returns a type-safe enumerator that allows us to iterator through all the
		/// items in the collection.
		/// </summary>
		public virtual IEnumerator<PnPDbChange> GetEnumerator()
		{
			return new PnPSchemaUpdateItemEnumerator(this);
		}

		/// <summary>
		/// Hidden function to return the (non-type-safe) enumerator for for loops, etc.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// Use this property to get the item at the specified index.
		/// </summary>
		public virtual PnPDbChange this[Int32 index]
		{
			get { return (PnPDbChange)(Items[index]); }
		}

		/// <summary>
		/// Function that transfers (or Copies) the items in this collection to an array!
		/// </summary>
		public virtual void CopyTo(PnPDbChange[] arr, Int32 startAt)
		{
			if (arr == null) throw new ArgumentNullException();
			if (startAt < 0) throw new ArgumentOutOfRangeException();
			// startAt must fall inside the array and leave room for every item; for example 3
			// items at startAt 2 need an array of length 5 or more.
			if (arr.Rank != 1 || startAt >= arr.Length || this.Count + startAt > arr.Length)
				throw new ArgumentException();

			for (Int32 i = 0; i < this.Count; ++i)
				arr[startAt + i] = this[i];
		}

        /// <summary>
        /// The list of items in the collection.
        /// </summary>
        public ArrayList Items
        {
            get;
            set;
        }

        /// <summary>
        /// Function to dump the contents of this object to a file.
        /// </summary>
        /// <param name="filename"></param>
        public void ToXmlFile(string filename)
        {
            // The file is overwritten if it already exists and is closed only after serialization
            // succeeds.
            StreamWriter toFile = new StreamWriter(filename);
            ToXmlStreamWriter(toFile);
            toFile.Close();
        }

        /// <summary>
        /// Function to dump the contents of this object to a stream.
        /// </summary>
        /// <param name="stream"></param>
        public void ToXmlStream(Stream stream)
        {
            // The writer is neither flushed nor closed here, so the caller's stream stays open.
            StreamWriter toStream = new StreamWriter(stream);
            ToXmlStreamWriter(toStream);
        }

        /// <summary>
        /// Function to dump the contents of this object to a stream writer used by ToXmlFile and ToXmlStream functions.
        /// </summary>
        public void ToXmlStreamWriter(StreamWriter writer)
        {
            // The serializer is built from this type alone, so the XML must name the change
            // subclasses it can create.
            XmlSerializer serializer = new XmlSerializer(typeof(PnPSchemaUpdateItemCollection));
            serializer.Serialize(writer, this);
        }

        /// <summary>
        /// Function to convert the XML string to a PnPSchemaUpdateItemCollection object by using
        /// Serialization.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static PnPSchemaUpdateItemCollection FromXmlFile(string filename)
        {
            // Opening the file throws before the try block when the file is missing, so that error
            // reaches the caller unchanged.
            StreamReader fromFile = new StreamReader(filename);
            PnPSchemaUpdateItemCollection pnpUpdateItemCollection = null;

            try
            {
                pnpUpdateItemCollection = FromXmlStreamReader(fromFile);
            }

            catch (Exception)
            {
                // The reader is closed before the exception is rethrown so a bad file is not left
                // locked.
                fromFile.Close();
                throw;
            }

            fromFile.Close();

            return (pnpUpdateItemCollection);
        }

        /// <summary>
        /// Function to convert the XML string to a PnPSchemaUpdateItemCollection object from a Stream.
        /// </summary>
        public static PnPSchemaUpdateItemCollection FromXmlStream(Stream stream)
        {
            StreamReader fromStream = new StreamReader(stream);
            PnPSchemaUpdateItemCollection pnpUpdateItemCollection = null;

            try
            {
                pnpUpdateItemCollection = FromXmlStreamReader(fromStream);
            }

            catch (Exception)
            {
                // Closing the reader also closes the caller's stream, whether the read works or
                // fails.
                fromStream.Close();
                throw;
            }

            fromStream.Close();
            return (pnpUpdateItemCollection);
        }

        /// <summary>
        /// Function that converts from the XML string to PnPSchemaUpdateItemCollection using StreamReader that is used
        /// by FromXmlFile and FromXmlStream functions.
        /// </summary>
        public static PnPSchemaUpdateItemCollection FromXmlStreamReader(StreamReader reader)
        {
            // The root element must match this collection type or Deserialize throws.
            XmlSerializer deserializer = new XmlSerializer(typeof(PnPSchemaUpdateItemCollection));
            return (PnPSchemaUpdateItemCollection)deserializer.Deserialize(reader);
        }
	}

	/// <summary>
	/// A custom type-safe enumerator for PnPSchemaUpdateItems.
	/// </summary>
	public class PnPSchemaUpdateItemEnumerator : IEnumerator<PnPDbChange>
	{
		/// <summary>
		/// Following two properties are just for accessing the private members we pass on
		/// to the default constructor in the collection class.
		/// </summary>
		public PnPSchemaUpdateItemCollection Collection { get; set; }
		public Int32 Position { get; set; }

		internal PnPSchemaUpdateItemEnumerator(PnPSchemaUpdateItemCollection coll)
		{
			this.Collection = coll;
			// Starts one place before the first item, so the first MoveNext moves onto index 0.
			this.Position = -1;
		}

		/// <summary>
		/// Standard do-nothing Dispose function.
		/// </summary>
		public virtual void Dispose()
		{
		}

		/// <summary>
		/// This property must be implemented by all enumerators, so we can tell what
		/// item the enumerator is sitting on in the collection.
		/// </summary>
		public virtual PnPDbChange Current
		{
			get
			{
				// Reading Current before MoveNext, or after it has returned false, throws as
				// IEnumerator requires.
				if (this.Position < 0 || this.Position >= this.Collection.Count)
					throw new InvalidOperationException();

				return this.Collection[this.Position];
			}
		}

		/// <summary>
		/// This Function must be supported by all enumerators so we can tell whether the enumerator
		/// has reached the end of the collection.
		/// </summary>
		public virtual bool MoveNext()
		{
			++this.Position;
			// Position keeps growing on later calls, so Current stays invalid until Reset is
			// called.
			return (this.Position < this.Collection.Count);
		}

		/// <summary>
		/// Resets the enumerator back to the start index->position -1.
		/// </summary>
		public virtual void Reset()
		{
			Position = -1;
		}

		Object IEnumerator.Current
		{
			get { return this.Current; }
		}
	}

	/// <summary>
	/// Shadow class for PnPPropertyNameValuePairCollection that knows how to serialize and deserialize
	/// PnPPropertyNameValuePairCollection to and from a stream or a file.
	/// </summary>
	[Serializable]
	public class PnPPropertyNameValuePairCollection : ICollection<PnPPropertyNameValuePair>
	{
		/// <summary>
		/// Default constructor, initializes the internal "Items" arraylist only.
		/// </summary>
		public PnPPropertyNameValuePairCollection()
		{
			// Starts with an empty list so Add works on a new instance and the serializer has a
			// list to fill.
			Items = new ArrayList();
			Items.Clear();
		}

		/// <summary>
		/// The list of items in the collection.
		/// </summary>
		public ArrayList Items
		{
			get;
			set;
		}

		/// <summary>
		/// Property that returns the current number of items in the collection.
		/// </summary>
		public virtual Int32 Count
		{
			get { return this.Items.Count; }
		}

		/// <summary>
		/// Function that adds an item to the specified collection.
		/// </summary>
		public virtual void Add(PnPPropertyNameValuePair item)
		{
			Items.Add(item);
		}

		/// <summary>
		/// Boolean property that returns true or false depending on whether the collection is read-only.
		/// </summary>
		public virtual Boolean IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Function that returns true or false depending on whether the item is contained in the collection.
		/// </summary>
		public virtual Boolean Contains(PnPPropertyNameValuePair item)
		{
			// ArrayList.Contains compares by reference here, because this pair type does not
			// override Equals.
			return Items.Contains(item);
		}

		/// <summary>
		/// Function that removes all the items in the collection.
		/// </summary>
		public virtual void Clear()
		{
			while (this.Count > 0)
			{
				Remove(this[0]);
			}
		}

		/// <summary>
		/// Function to remove an item from the specified collection.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public virtual Boolean Remove(PnPPropertyNameValuePair item)
		{
			if (!Contains(item))
				return false;

			Items.Remove(item);
			return true;
		}

		/// <summary>
		/// Function that returns a type-safe enumerator that allows us to iterator through all the
		/// items in the collection.
		/// </summary>
		public virtual IEnumerator<PnPPropertyNameValuePair> GetEnumerator()
		{
			return new PnPPropertyNameValuePairEnumerator(this);
		}

		/// <summary>
		/// Hidden function to return the (non-type-safe) enumerator for for loops, etc.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// Use this property to get the item at the specified index.
		/// </summary>
		public virtual PnPPropertyNameValuePair this[Int32 index]
		{
			get { return (PnPPropertyNameValuePair)(Items[index]); }
		}

		/// <summary>
		/// Function that transfers (or Copies) the items in this collection to an array!
		/// </summary>
		public virtual void CopyTo(PnPPropertyNameValuePair[] arr, Int32 startAt)
		{
			if (arr == null) throw new ArgumentNullException();
			if (startAt < 0) throw new ArgumentOutOfRangeException();
			// Same bounds rule as the change collection: the items must fit from startAt to the
			// end of the array.
			if (arr.Rank != 1 || startAt >= arr.Length || this.Count + startAt > arr.Length)
				throw new ArgumentException();

			for (Int32 i = 0; i < this.Count; ++i)
				arr[startAt + i] = this[i];
		}
	}

	/// <summary>
	/// A custom type-safe enumerator for PnPPropertyNameValuePairs.
	/// </summary>
	public class PnPPropertyNameValuePairEnumerator : IEnumerator<PnPPropertyNameValuePair>
	{
		/// <summary>
		/// Following two properties are just for accessing the private members we pass on
		/// to the default constructor in the collection class.
		/// </summary>
		public PnPPropertyNameValuePairCollection Collection { get; set; }
		public Int32 Position { get; set; }

		internal PnPPropertyNameValuePairEnumerator(PnPPropertyNameValuePairCollection coll)
		{
			this.Collection = coll;
			// Starts before the first item, so MoveNext has to be called once before Current can
			// be read.
			this.Position = -1;
		}

		/// <summary>
		/// Standard do-nothing Dispose function.
		/// </summary>
		public virtual void Dispose()
		{
		}

		/// <summary>
		/// This property must be implemented by all enumerators, so we can tell what
		/// item the enumerator is sitting on in the collection.
		/// </summary>
		public virtual PnPPropertyNameValuePair Current
		{
			get
			{
				if (this.Position < 0 || this.Position >= this.Collection.Count)
					throw new InvalidOperationException();

				return this.Collection[this.Position];
			}
		}

		/// <summary>
		/// This Function must be supported by all enumerators so we can tell whether the enumerator
		/// has reached the end of the collection.
		/// </summary>
		public virtual bool MoveNext()
		{
			++this.Position;
			return (this.Position < this.Collection.Count);
		}

		/// <summary>
		/// Resets the enumerator back to the start index->position -1.
		/// </summary>
		public virtual void Reset()
		{
			Position = -1;
		}

		Object IEnumerator.Current
		{
			get { return this.Current; }
		}
	}

	/// <summary>
	/// Custom serializable class that maintains the name, value pairs within a given table row.
	/// </summary>
	[Serializable]
	public class PnPPropertyNameValuePair
	{
		[XmlAttribute]
		public string PropertyName { get; set; }

		[XmlAttribute]
		public string PropertyValue { get; set; }

		public PnPPropertyNameValuePair()
		{
			// Both values start empty rather than null, so a pair missing an XML attribute reads
			// back as empty.
			this.PropertyName = String.Empty;
			this.PropertyValue = String.Empty;
		}

        public PnPPropertyNameValuePair(string propertyName, string propertyValue)
        {
            this.PropertyName = propertyName;
            this.PropertyValue = propertyValue;
        }
	}
}
