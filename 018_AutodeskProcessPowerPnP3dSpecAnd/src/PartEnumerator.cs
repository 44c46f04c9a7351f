/*
 * Steps through a PartCollection by index, reading its Count and indexer on each call, so it sees
 * the collection as it is at that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Enumerator over the parts of a PartCollection
    /// </summary>
    internal class PartEnumerator : IEnumerator<Part>
    {
        PartCollection m_coll;
        int m_pos;

        internal PartEnumerator(PartCollection coll)
        {
            m_coll = coll;
            // Starts before the first part, as IEnumerator requires, so Current throws until
            // MoveNext has been called once.
            m_pos = -1;
        }

        public virtual void Dispose()
        {
        }

        public virtual Part Current
        {
            get
            {
                if (m_pos < 0 || m_pos >= m_coll.Count)
                {
                    throw new InvalidOperationException();
                }
                return m_coll[m_pos];
            }
        }

        public virtual bool MoveNext()
        {
            // The position keeps growing past the end on further calls while MoveNext still
            // returns false; Reset brings it back to -1.
            m_pos++;
            if (m_pos >= m_coll.Count)
            {
                return false;
            }
            return true;
        }

        public virtual void Reset()
        {
            m_pos = -1;
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }
    }
}
