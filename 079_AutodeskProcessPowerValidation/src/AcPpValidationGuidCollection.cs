/*
 * Keeps items unique by Guid in two stores: a list for insertion order, index access and
 * enumeration, and a dictionary for lookup by Guid. Add, Clear and Remove(Int32) change both
 * stores together and call the protected Before and After hooks around the change, then raise
 * events. Remove(T_ITEM) and RemoveGuid only find a position and then go through Remove(Int32).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Autodesk.ProcessPower.Validation
{
	public class AcPpValidationGuidCollection<T_ITEM> : ICollection<T_ITEM>
		where T_ITEM : class, IAcPpValidationGuidItem
	{
		/// <summary>
		/// Uses the dictionary's default comparer, so ContainsGuid, TryGetGuid and the string
		/// indexer match case exactly; it must hold the same items as indexed.
		/// </summary>
		Dictionary<String, T_ITEM> named;
		List<T_ITEM> indexed;

		public AcPpValidationGuidCollection()
		{
			indexed = new List<T_ITEM>();
			named = new Dictionary<String, T_ITEM>();

		}

		public Int32 Count
		{
			get { return indexed.Count; }

		}

		public Boolean IsReadOnly
		{
			get { return false; }

		}

		public T_ITEM this[Int32 index]
		{
			get { return indexed[index]; }

		}

		public T_ITEM this[String guid]
		{
			get { return named[guid]; }

		}

		public event EventHandler<AcPpValidationGuidCollectionEventArgs<T_ITEM>> OnAdded;

		public event EventHandler<EventArgs> OnClear;

		public event EventHandler<EventArgs> OnCleared;

		public event EventHandler<AcPpValidationGuidCollectionEventArgs<T_ITEM>> OnRemoved;

		/// <summary>
		/// Runs in this order: reject a Guid already present, BeforeAdd, store in both, AfterAdd,
		/// then OnAdded. A BeforeAdd that throws leaves the collection unchanged.
		/// </summary>
		public void Add(T_ITEM item)
		{
			AssertInvariants();

			if (named.ContainsKey(item.Guid))
			{
				throw new ArgumentException(String.Format("{0}.Add.ContainsKey.Item.Guid", GetType().Name));

			}

			BeforeAdd(item);

			named[item.Guid] = item;

			indexed.Add(item);

			AfterAdd(item);

			if (OnAdded != null)
			{
				OnAdded(this, new AcPpValidationGuidCollectionEventArgs<T_ITEM>(item));

			}

		}

		public void Clear()
		{
			AssertInvariants();

			// OnClear fires while the items are still present, so its handlers can still walk
			// them.
			if (OnClear != null)
			{
				OnClear(this, EventArgs.Empty);

			}

			BeforeClear();

			indexed.Clear();
			named.Clear();

			AfterClear();

			if (OnCleared != null)
			{
				OnCleared(this, EventArgs.Empty);

			}

		}

		public Boolean Contains(T_ITEM item)
		{
			return indexed.Contains(item);

		}

		public Boolean ContainsGuid(String guid)
		{
			return named.ContainsKey(guid);

		}

		public void CopyTo(T_ITEM[] array, Int32 index)
		{
			indexed.CopyTo(array, index);

		}

		public IEnumerator<T_ITEM> GetEnumerator()
		{
			return indexed.GetEnumerator();

		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();

		}

		/// <summary>
		/// Returns true or throws; BeforeRemoveIndex gets the index before it is checked, and an
		/// out-of-range index throws from the list read below.
		/// </summary>
		public Boolean Remove(Int32 index)
		{
			AssertInvariants();

			BeforeRemoveIndex(index);

			Debug.Assert(index >= 0 && index < indexed.Count);

			T_ITEM item = indexed[index];

			indexed.RemoveAt(index);
			named.Remove(item.Guid);

			AfterRemoveIndex(index, item);

			if (OnRemoved != null)
			{
				OnRemoved(this, new AcPpValidationGuidCollectionEventArgs<T_ITEM>(item));

			}

			return true;

		}

		public Boolean Remove(T_ITEM item)
		{
			// IndexOf uses the item type's default equality, so another object with the same Guid
			// is not found unless that type overrides Equals.
			Int32 index = indexed.IndexOf(item);

			if (index < 0)
			{
				return false;

			}

			return Remove(index);

		}

		public Boolean RemoveGuid(String guid)
		{
			AssertInvariants();

			// Unlike ContainsGuid and the string indexer, this matches case-insensitively and
			// removes the first such item.
			for (Int32 i = 0; i < indexed.Count; i++)
			{
				if (AcPpValidationGuid.EqualStrings(indexed[i].Guid, guid))
				{
					return Remove(i);

				}

			}

			return false;

		}

		public Boolean TryGetGuid(String guid, out T_ITEM item)
		{
			if (named.ContainsKey(guid))
			{
				item = named[guid];

				return true;

			}
			else
			{
				item = default(T_ITEM);

				return false;

			}

		}

		protected virtual void AfterAdd(T_ITEM item)
		{

		}

		protected virtual void AfterClear()
		{

		}

		protected virtual void AfterRemoveIndex(Int32 index, T_ITEM item)
		{

		}

		protected virtual void BeforeAdd(T_ITEM item)
		{

		}

		protected virtual void BeforeClear()
		{

		}

		protected virtual void BeforeRemoveIndex(Int32 index)
		{

		}

		/// <summary>
		/// Debug.Assert runs only in debug builds; the two stores must hold the same number of
		/// items.
		/// </summary>
		private void AssertInvariants()
		{
			Debug.Assert(indexed.Count == named.Count);

		}

	}

}
