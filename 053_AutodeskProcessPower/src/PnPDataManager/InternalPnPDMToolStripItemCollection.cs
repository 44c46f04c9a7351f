/*
 * Keeps the items of a Windows Forms tool strip in step with a parallel list of PnP wrapper
 * objects, so callers can add, find and remove buttons and separators through the PnP API.
 * Initialize wraps every existing item in order. Each add or remove changes the form collection
 * first and then the wrapper list, and raises ButtonNumberChanged when it succeeds. Name lookups
 * and indexers read the wrapper list, while Count reads the form collection, so both lists must
 * stay the same length. Invalid input is reported by throwing PnPDMException with a status code
 * rather than by returning a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower;
using Autodesk.ProcessPower.PnPDataManager;
using System.Windows.Forms;
using System.Drawing;

namespace Autodesk.ProcessPower.PnPDataManager
{    
    internal class InternalPnPDMToolStripItemCollection : PnPDMToolStripItemCollection
    {
        /// <summary>
        /// The live form collection that the strip draws. Count reads it, and every add or remove
        /// changes it before touching the wrapper list.
        /// </summary>
        System.Windows.Forms.ToolStripItemCollection m_itemCollection;
        /// <summary>
        /// Wrappers appended in the same order as the form items. Indexers, Contains and
        /// enumeration read this list, so every change to the form collection is mirrored here.
        /// </summary>
        System.Collections.ArrayList m_toolStripItems;

        internal InternalPnPDMToolStripItemCollection(PnPDataManager dm) : base(dm)
        {
            m_toolStripItems = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Wraps each item already on the strip in order, so index i in the wrapper list matches
        /// index i in the form collection. Items added later come through AddButton or
        /// AddSeparator.
        /// </summary>
        internal void Initialize(System.Windows.Forms.ToolStripItemCollection itemCollection)
        {
            m_itemCollection = itemCollection;

            foreach( System.Windows.Forms.ToolStripItem item in m_itemCollection)
            {
                m_toolStripItems.Add(CreateItem(DataManager, item));   
            }
        }

        public override PnPDMToolStripItem this[int i]
        {
            get
            {
                // An index outside 0 to Count-1 makes ArrayList throw ArgumentOutOfRangeException.
                return (PnPDMToolStripItem)(m_toolStripItems[i]);
            }
        }

        public override PnPDMToolStripItem this[string name]
        {
            get
            {
                // Scans linearly and compares names case-insensitively by ordinal, returning the
                // first match, so with duplicate names the earliest item wins. When nothing
                // matches it throws instead of returning null.
                foreach (PnPDMToolStripItem item in m_toolStripItems)
                {
                     if (string.Compare(item.Name, name, System.StringComparison.OrdinalIgnoreCase) == 0) 
                         return item ;                  
                }
                throw new PnPDMException(PnPDMStatus.DMToolStripButtonNotExisted);
            }
        }

        /// <summary>
        /// Yields wrappers by index up to Count, which reads the form collection while this[i]
        /// reads the wrapper list, so the two must have equal length.
        /// </summary>
        public override System.Collections.IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        public override bool Contains(string name)
        {
            foreach (object item in m_toolStripItems)
            {
                 // Uses the same case-insensitive match as the name indexer, but returns false
                 // instead of throwing.
                 if (string.Compare(((PnPDMToolStripItem)item).Name, name, StringComparison.OrdinalIgnoreCase) == 0) 
                     return  true;                  
            }
                return false ;
        }

        /// <summary>
        /// Chooses the wrapper class from the runtime type of the form item: buttons and separators
        /// get their own wrappers, and any other item type gets the generic wrapper. It does not
        /// hook Click; only AddButton calls IntializeEventHandler, so buttons wrapped during
        /// Initialize do not raise Clicked.
        /// </summary>
        internal PnPDMToolStripItem CreateItem(PnPDataManager dm, System.Windows.Forms.ToolStripItem tsitem)
        {

            PnPDMToolStripItem item = null;
            if (tsitem is System.Windows.Forms.ToolStripButton)
            {
                InternalPnPDMToolStripButton PnPItem = new InternalPnPDMToolStripButton(dm);
                PnPItem.Initialize((System.Windows.Forms.ToolStripButton)tsitem);
                item = PnPItem;
            }
            else if (tsitem is System.Windows.Forms.ToolStripSeparator)
            {
                InternalPnPDMToolStripSeparator PnPItem = new InternalPnPDMToolStripSeparator(dm);
                PnPItem.Initialize((System.Windows.Forms.ToolStripSeparator)tsitem);
                item = PnPItem;
            }
            else
            {
                InternalPnPDMToolStripItem PnPItem = new InternalPnPDMToolStripItem(dm);
                PnPItem.Initialize(tsitem);
                item = PnPItem;
            }

            return item;
        }
        /// <summary>
        /// Creates an image-only button, appends it to the strip, wraps it, hooks its Click, stores
        /// the wrapper and then raises ButtonNumberChanged.
        /// </summary>
        public override PnPDMToolStripButton AddButton(string name, string text, System.Drawing.Image image)
        {
            TrimText(text);
            // Empty text is rejected, and a null text throws NullReferenceException inside
            // TrimText before this check is reached.
            if (text.Length == 0)
            {
                throw new PnPDMException(PnPDMStatus.DMEmptyStringInput);
            }
            
            // Passes text to Contains, which compares it against the names of existing items.
            if (Contains(text))
            {
                throw new PnPDMException(PnPDMStatus.DMToolStripButtonHasExisted);
            }

            System.Windows.Forms.ToolStripButton button = new System.Windows.Forms.ToolStripButton(text, image);
            button.Name = name;
            // With the Image display style only the picture is drawn; the text is not shown on the
            // button face.
            button.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            m_itemCollection.Add(button);

            // The cast holds because CreateItem returns the button wrapper whenever it is given a
            // ToolStripButton.
            InternalPnPDMToolStripButton newButton = (InternalPnPDMToolStripButton)CreateItem(DataManager, button);
            newButton.IntializeEventHandler();
            m_toolStripItems.Add(newButton);
            // Raised only after both lists hold the new item, so handlers such as the menu's
            // layout handler see the updated strip width.
            FireButtonNumberChanged(new System.EventArgs());
            return newButton;
        }

        /// <summary>
        /// Removes the first ToolStripButton whose Name equals name with a case-sensitive match,
        /// then the first wrapper with that name. If no form button matched, it throws
        /// DMToolStripButtonNotExisted and raises no event.
        /// </summary>
        public override void RemoveButton( string name)
        {
            TrimText(name);
            if (name.Length == 0)
            {
                throw new PnPDMException(PnPDMStatus.DMEmptyStringInput);
            }
            
            bool removed = false;
            for (int i = 0; i < m_itemCollection.Count; i++)
            {
                if (m_itemCollection[i].Name == name && m_itemCollection[i] is System.Windows.Forms.ToolStripButton)
                {
                    m_itemCollection.RemoveAt(i);
                    removed = true;
                    break;
                }
            }

            if (removed)
            {
                // Runs only after a form item has been removed, and the flag stays true whether or
                // not a wrapper with that name is found.
                for (int i = 0; i < m_toolStripItems.Count; i++)
                {
                    if (((PnPDMToolStripItem)(m_toolStripItems[i])).Name == name)
                    {
                        m_toolStripItems.RemoveAt(i);
                        removed = true;
                        break;
                    }
                }
            }

            if (removed)
            {
                FireButtonNumberChanged(new System.EventArgs());
            }
            else
            {
                throw new PnPDMException(PnPDMStatus.DMToolStripButtonNotExisted);
            }
        }

        /// <summary>
        /// Looks the name up through the indexer, which throws when it is absent. An item that is
        /// found but is not a button also throws DMToolStripButtonNotExisted.
        /// </summary>
        public override PnPDMToolStripButton GetButton(string name)
        {
            TrimText(name);
            if (name.Length == 0)
            {
                throw new PnPDMException(PnPDMStatus.DMEmptyStringInput);
            }
            
            PnPDMToolStripItem item = this[name];
            if (item is PnPDMToolStripButton)
            {
                return item as PnPDMToolStripButton;
            }
            else
            {
                throw new PnPDMException(PnPDMStatus.DMToolStripButtonNotExisted);
            }
        }

        /// <summary>
        /// Returns the separator's index in the form collection, which Add reports as the last
        /// position. For example, adding to a strip that holds 3 items returns 3.
        /// </summary>
        public override int AddSeparator(string name)
        {
            TrimText(name);
            if (name.Length == 0)
            {
                throw new PnPDMException(PnPDMStatus.DMEmptyStringInput);
            }
            
            if (Contains(name))
            {
                throw new PnPDMException(PnPDMStatus.DMToolStripSeparatorHasExisted);
            }

            int index = m_itemCollection.Add(new System.Windows.Forms.ToolStripSeparator());
            m_itemCollection[index].Name = name;
            // Turns off the automatic tooltip, so hovering over the separator shows no tooltip.
            m_itemCollection[index].AutoToolTip = false;
            PnPDMToolStripItem newSeparator = CreateItem(DataManager, m_itemCollection[index]);
            m_toolStripItems.Add(newSeparator);
            FireButtonNumberChanged(new System.EventArgs());
            return index;
        }

        /// <summary>
        /// Uses the same two-pass removal as RemoveButton, but both passes compare names
        /// case-insensitively, and only a ToolStripSeparator qualifies in the form pass.
        /// </summary>
        public override void RemoveSeperator(string name)
        {
            TrimText(name);
            if (name.Length == 0)
            {
                throw new PnPDMException(PnPDMStatus.DMEmptyStringInput);
            }
            
            bool removed = false;
            for (int i = 0; i < m_itemCollection.Count; i++)
            {
                
                if (string.Compare(m_itemCollection[i].Name, name, StringComparison.OrdinalIgnoreCase) == 0 && m_itemCollection[i] is System.Windows.Forms.ToolStripSeparator)
                {
                    m_itemCollection.RemoveAt(i);
                    removed = true;
                    break;
                }
            }

            if (removed)
            {
                for (int i = 0; i < m_toolStripItems.Count; i++)
                {
                    if (string.Compare(((PnPDMToolStripItem)(m_toolStripItems[i])).Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_toolStripItems.RemoveAt(i);
                        removed = true;
                        break;
                    }
                }
            }

            if (removed)
            {
                FireButtonNumberChanged(new System.EventArgs());
            }
            else
            {
                throw new PnPDMException(PnPDMStatus.DMToolStripSeparatorNotExisted);
            }
        }

        public override PnPDMToolStripSeparator GetSeperator(string name)
        {
            TrimText(name);
            if (name.Length == 0)
            {
                throw new PnPDMException(PnPDMStatus.DMEmptyStringInput);
            }
            
            // Throws from the indexer when the name is unknown, and throws
            // DMToolStripSeparatorNotExisted when the item found is not a separator.
            PnPDMToolStripItem item = this[name];
            if (item is PnPDMToolStripSeparator)
            {
                return item as PnPDMToolStripSeparator;
            }
            else
            {
                throw new PnPDMException(PnPDMStatus.DMToolStripSeparatorNotExisted);
            }
        }

        public override int Count
        {
            get
            {
                // Counts the form collection rather than the wrapper list.
                return m_itemCollection.Count;
            }
        }

        protected static void TrimText(string text)
        {
            text = text.TrimEnd().TrimStart();
        }
    }
}
