using System;
using System.Collections;
using System.Drawing;

namespace Autodesk.ProcessPower.PnPDataManager
{
    /// <summary>
    ///     Abstract class for DataManager's tool strip item 
    ///     collection. It provides methods for user to add, 
    ///     remove and access buttons and separators on a 
    ///     tool strip.
    /// </summary>
    public abstract class PnPDMToolStripItemCollection : IEnumerable
    {
        #region Class Author

        // the manager this tool strip object belongs to
        private PnPDataManager m_dm;

        #endregion Class Author

        /// <summary>
        ///     Constructor of the class object
        /// </summary>
        /// <param name="dm"> the manager that this tool strip object belongs to </param>
        internal PnPDMToolStripItemCollection(PnPDataManager dm)
        {
            // Fixed owner, used as the sender of ButtonNumberChanged.
            m_dm = dm;
        }

        /// <summary>
        ///     Get the DataManager object
        /// </summary>
        /// <returns> the DataManager object </returns>
        public PnPDataManager DataManager
        {
            // Returns the manager given to the constructor.
            get { return m_dm; }
        }

        #region ButtonNumberChanged

        /// <summary>
        ///     This event occurs when the  count of all buttons changes
        /// </summary>
        private ButtonNumberChangedEventHandler m_buttonNumberChangedEventHdl;
        /// <summary>
        /// The sender is the manager, not this collection; handlers have to read Count to learn the
        /// new total.
        /// </summary>
        public event ButtonNumberChangedEventHandler ButtonNumberChanged
        {
            add
            {
                // Adding the same handler twice makes it run twice on every change.
                m_buttonNumberChangedEventHdl += value;
            }
            remove
            {
                m_buttonNumberChangedEventHdl -= value;
            }
        }

        /// <summary>
        ///     Send the notification to user after the count of buttons has changed
        /// </summary>
        protected void FireButtonNumberChanged(EventArgs args)
        {
            // Protected so that only subclasses raise it, after their add or remove has changed
            // the count.
            if (m_buttonNumberChangedEventHdl != null)
            {
                // The sender is the manager, in line with the tree view events.
                m_buttonNumberChangedEventHdl(DataManager, args);
            }
        }

        #endregion ButtonNumberChanged

        #region Public Methods

        /// <summary>
        ///     Override of the [] operator.  It returns a ToolStripItem where 
        ///     the corresponding button/separator is located
        /// </summary>
        /// <param name="i"> index of the tool strip item in the collection </param>
        /// <returns> the tool strip item at the specified index </returns>
        public abstract PnPDMToolStripItem this[int i] { get; }

        /// <summary>
        ///     Another Override of the [] operator.  It returns a ToolStripItem where 
        ///     the corresponding button/separator is located
        /// </summary>
        /// <param name="name"> the name of the button name --- as specified in the class PnPDataManagerToolStripMenu </param>
        /// <returns> the tool strip iem whose name is the same as the specified one </returns>
        public abstract PnPDMToolStripItem this[string name] { get; }

        /// <summary>
        ///     Create a enumerator so that this object is accessible
        /// </summary>
        /// <returns></returns>
        public abstract IEnumerator GetEnumerator();

        /// <summary>
        ///     Tell if a button with the specified name is in the tool strip
        /// </summary>
        /// <param name="name"> the name of the button name --- as specified in the class PnPDataManagerToolStripMenu </param>
        /// <returns></returns>
        public abstract bool Contains(string name);

        /// <summary>
        ///     Add a button to the tool strip
        /// </summary>
        /// <param name="name"> the name of the button name --- as specified in the class PnPDataManagerToolStripMenu </param>
        /// <param name="text"> the name tool tip text </param>
        /// <param name="image"> the image on the button </param>
        /// <returns> the object side representation of the added tool strip item object </returns>
        public abstract PnPDMToolStripButton AddButton(string name, string text, Image image);

        /// <summary>
        ///     Remove the specified button from the tool strip item collection
        /// </summary>
        /// <param name="name"> the name of the button name --- as specified in the class PnPDataManagerToolStripMenu </param>
        public abstract void RemoveButton(string name);

        /// <summary>
        ///     Find out the specfied button and return it as a PnPDMToolStripButton object
        /// </summary>
        /// <param name="name"> the name of the button name --- as specified in the class PnPDataManagerToolStripMenu </param>
        /// <returns> the object side representation of the added tool strip item object </returns>
        public abstract PnPDMToolStripButton GetButton(string name);

        /// <summary>
        ///     Add a separator into the tool strip on the object side
        /// </summary>
        /// <param name="name"> name of the separator </param>
        /// <returns> a integer indicating the index of the separator being added </returns>
        public abstract int AddSeparator(string name);

        /// <summary>
        ///     Remove the specified separator from the tool strip item collection
        /// </summary>
        /// <param name="name"> the name of the separator to be removed </param>
        public abstract void RemoveSeperator(string name);

        /// <summary>
        ///     Get the seperator object with the specified name
        /// </summary>
        /// <param name="name"> the name of the seperator</param>
        /// <returns></returns>
        public abstract PnPDMToolStripSeparator GetSeperator(string name);

        /// <summary>
        /// The total number of items, with buttons and separators counted alike.
        /// </summary>
        public abstract int Count
        {
            get;
        }

        #endregion Public Methods
    }

}
