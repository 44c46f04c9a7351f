/*
 * Keeps a typed list of wizard pages and updates the owning wizard's selected index after each
 * change. Adding or inserting a page selects it; removing the selected page selects the page that
 * moved into its slot, or the new last page.
 */
#region Namespaces
using System.Collections;

#endregion
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class WizardPagesCollection : CollectionBase
    {
        #region Private data members
        /// <summary>
        /// Set once by the constructor; only its SelectedIndex is touched, after inserts and
        /// removals.
        /// </summary>
        private GenericWizard m_owner;
        #endregion
        #region Constructor
        internal WizardPagesCollection(GenericWizard owner)
        {
            m_owner = owner;
        }
        #endregion
        #region Public indexer
        public GenericWizardPage this[int index]
        {
            get { return (GenericWizardPage)this.List[index]; }
            set { this.List[index] = value; }
        }
        #endregion
        #region Public interface
        public int Add(GenericWizardPage value)
        {
            return this.List.Add(value);
        }

        public void AddRange(GenericWizardPage[] pages)
        {
            // Each page goes through Add, so the last page in the array ends up selected.
            foreach (GenericWizardPage page in pages)
            {
                Add(page);
            }
        }

        public int IndexOf(GenericWizardPage value)
        {
            return this.List.IndexOf(value);
        }

        public void Insert(int index, GenericWizardPage value)
        {
            this.List.Insert(index, value);
        }

        public void Remove(GenericWizardPage value)
        {
            this.List.Remove(value);
        }

        public bool Contains(GenericWizardPage value)
        {
            return this.List.Contains(value);
        }

        #endregion
        #region Protected overrides
        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            // Add also lands here, so a newly appended page becomes selected.
            m_owner.SelectedIndex = index;
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            // Removing any other page leaves the selected index number as it was.
            if (m_owner.SelectedIndex == index)
            {
                if (index < this.InnerList.Count)
                {
                    m_owner.SelectedIndex = index;
                }
                else
                {
                    // Example: three pages with index 2 selected and removed leaves a count of 2,
                    // so index 1 is selected; an emptied list gives -1.
                    m_owner.SelectedIndex = this.InnerList.Count - 1;
                }
            }
        }
        #endregion
    }
}
