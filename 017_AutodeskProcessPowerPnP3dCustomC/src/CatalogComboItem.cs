/*
 * Holds the list of strings for a combo box together with the chosen entry, and sorts that list on
 * request using a comparer set up for the target value type and an optional all-filter entry.
 */
using System;

using System.Collections.Specialized;



namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class CatalogComboItem
    {
        // members
        private string m_SelectedItem;
        private StringCollection m_ItemsCollection;

        // properties
        public string SelectedItem
        {
            get { return m_SelectedItem; }
            set { m_SelectedItem = value; }
        }

        public StringCollection ItemsCollection
        {
           get {return m_ItemsCollection;}
           set {m_ItemsCollection = value;}
        }

        // Constructors
        public CatalogComboItem (StringCollection Items)
        {
            m_ItemsCollection = Items;
        }

        public CatalogComboItem(StringCollection Items, string SelectedItem)
        {
            this.m_ItemsCollection = Items;
            this.m_SelectedItem = SelectedItem;
        }

        /// <summary>
        /// Builds a sorter around a fresh comparer carrying targetType and hasAllFilter, then
        /// passes ItemsCollection to it; nothing is reassigned here, so any reordering has to
        /// happen inside the collection itself.
        /// </summary>
        public void Sort(bool hasAllFilter, Type targetType)
        {
            ListItemsSorting sortClass = new ListItemsSorting
                                    (
                                     new ComboBoxItemCustomCompare
                                        { 
                                            TargetValueType = targetType,
                                            HasAllFilter = hasAllFilter 
                                        }
                                    );
            sortClass.Sort(this.ItemsCollection);
            
        }
    }
}
