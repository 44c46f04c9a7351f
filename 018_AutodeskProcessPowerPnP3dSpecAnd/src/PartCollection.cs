/*
 * A list of Part objects for one PartFamily, implemented over an ArrayList. It is filled once at
 * construction by querying the owner's repository for the family's parts. Add and InsertToHead
 * reject null items and items whose PartGuid is already present. Lookups by GUID are
 * case-sensitive in Contains but case-insensitive in the string indexer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Autodesk.ProcessPower.PartsRepository;


namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class PartCollection : ICollection<Part>
    {
        internal PartCollection(PartFamily owner)
        {
            m_owner = owner;
            m_Parts = new ArrayList();
            // Parts are selected by the owner's PartType and PartFamilyGUID, so the collection
            // starts as a snapshot of the repository at construction time.
            PartQueryResults parts = owner.Repository.SelectPartsByFamilyGuid(owner.PartType, owner.PartFamilyGUID);
            using (parts)
            {
                Part part = null;
                // NextPart returns null after the last part; the using block then disposes the
                // query results.
                while ((part = parts.NextPart()) != null)
                {
                     m_Parts.Add(part);
                }
            }
        }
        #region implementation of ICollection<Part>

        public virtual int Count
        {
            get
            {
                return m_Parts.Count;
            }
        }

        public virtual void Add(Part item)
        {
            if (item == null)
                throw new NullReferenceException();
            // Duplicates are detected by PartGuid rather than by reference, so a different Part
            // object with an existing GUID is rejected with DuplicatePart.
            if (Contains(item))
                throw new PartRepositoryException(ErrorStatus.DuplicatePart);
            m_Parts.Add(item);
        }

        public void InsertToHead(Part item)
        {
            if (item == null)
                throw new NullReferenceException();
            if (Contains(item))
                throw new PartRepositoryException(ErrorStatus.DuplicatePart);
            // Same checks as Add, but the part goes to index 0, shifting every existing part up by
            // one.
            m_Parts.Insert(0, item);
        }


        public virtual bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public virtual bool Contains(Part item)
        {
            if (item == null)
                throw new NullReferenceException();
            foreach (Part p in m_Parts)
            {
                // Uses == on strings, an exact ordinal match. A GUID that differs only in letter
                // case counts as absent here, even though this[string] would find it.
                if (p.PartGuid == item.PartGuid)
                   return true;
            }
            return false;
        }


        //15.3.9
        // create BasePart should check if a part with the same PartSize has alredy exist
        public bool Contains(string partGuid)
        {
            foreach (Part p in m_Parts)
            {
                if (p.PartGuid == partGuid)
                    return true;
            }
            return false;
        }

        //15.3.9
        // create BasePart should check if a part with the same PartSize has alredy exist
        
        public bool Contains(List<string> partGuidlist)
        {
            // All GUIDs must be present, so an empty list returns true, and the loop stops at the
            // first missing GUID.
            foreach(string guid in partGuidlist)
            { 
                if (!Contains(guid))
                    return false;
            }
            return true;
        }

        internal List<Part> GetPartList(List<string> partGuidlist)
        {
            List<Part> parts = new List<Part>();
            foreach (string partguid in partGuidlist)
            {
                // The indexer returns null for an unknown GUID, so the result can contain null
                // entries; it keeps the order and any duplicates of the input list.
                parts.Add(this[partguid]);
            }
            return parts;
        }

        public virtual void Clear()
        {
            m_Parts.Clear();
        }

        public virtual bool Remove(Part item)
        {
            // Presence is checked by PartGuid, but the removal itself goes through
            // ArrayList.Remove, which removes the first element that Equals item.
            if (Contains(item))
            {
                m_Parts.Remove(item);
                return true;
            }
            return false;
        }

        public virtual bool Remove(string partGuid)
        {
            // The lookup ignores case, so "ABC" finds a part stored as "abc" and then passes that
            // stored object on to Remove(Part).
            Part part = this[partGuid];
            if (null == part)
                return false;
            return Remove(part);
        }

        #endregion

        #region implementation of IEnumerable<Part>

        public virtual IEnumerator<Part> GetEnumerator()
        {
            return new PartEnumerator(this);
        }

        #endregion

        #region implementation of System.Collections.IEnumerable
         System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Indexers
        /// <summary>
        /// Access to items in this collection by Index
        /// </summary>
        public virtual Part this[int index]
        {
            get 
            {
                // Valid indexes are 0 to Count-1; anything else throws IndexOutOfRangeException.
                if (index < 0 || index >= m_Parts.Count)
                    throw new IndexOutOfRangeException();
                return (Part)m_Parts[index];
            }
        }

        /// <summary>
        /// Access to item in this collection by part number synchronously
        /// </summary>
        public virtual Part this[string partGuid]
        {
            get 
            {
                foreach (Part part in m_Parts)
                {
                    // Returns the first part whose GUID matches ignoring case, or null when none
                    // does.
                    if (String.Compare(part.PartGuid, partGuid, StringComparison.OrdinalIgnoreCase) == 0)
                        return part;
                }
                return null;
            }
        }

        #endregion //Indexers

        #region CopyTo
        public virtual void CopyTo(Part[] arr, int startAt)
        {
            if (arr == null)
                throw new System.ArgumentNullException();
            if (startAt < 0)
                throw new ArgumentOutOfRangeException();
            // Example: with Count 3 and an array of length 5, startAt 2 fits (3+2=5), but startAt
            // 3 throws (6>5). Because startAt must be less than arr.Length, an empty collection
            // copied into an empty array also throws.
            if (arr.Rank != 1 || startAt >= arr.Length || (Count + startAt) > arr.Length)
                throw new ArgumentException();

            for (int i = 0; i < Count; i++)
                arr[startAt + i] = this[i];
        }
        #endregion //CopyTo

        #region Properties


        /// <summary>
        /// Gets the PartFamily that owns this PartCollection
        /// </summary>
        public PartFamily Owner 
        { 
            get 
            {
                return m_owner; 
            }
        }
        #endregion //Properties

        #region Private Variables

        private PartFamily m_owner;
        private ArrayList m_Parts;

        #endregion //Private Variables
    }   	
}
