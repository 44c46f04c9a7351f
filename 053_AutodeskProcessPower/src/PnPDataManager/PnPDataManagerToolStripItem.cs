using System;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.ProcessPower.PnPDataManager
{
    /// <summary>
    /// Base for buttons and separators; each item belongs to one manager and is found by Name.
    /// </summary>
    public abstract class PnPDMToolStripItem
    {
        /// <summary>
        /// Fixed owner passed in by the derived constructors.
        /// </summary>
        private PnPDataManager m_dm;

        /// <summary>
        /// Protected internal, so only derived classes and this assembly can create items.
        /// </summary>
        protected internal PnPDMToolStripItem(PnPDataManager dm)
        {
            // Stored once and never replaced.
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

        /// <summary>
        /// Display text of the item; Name, not Text, is the lookup key.
        /// </summary>
        public abstract string Text
        {
            get;
            set;
        }

        /// <summary>
        /// Key used by the collection lookups; renaming an item changes which name finds it.
        /// </summary>
        public abstract string Name
        {
            get;
            set;
        }

    }

    /// <summary>
    ///     Abstract class for tool strip buttons.
    /// </summary>
    public abstract class PnPDMToolStripButton : PnPDMToolStripItem
    {
        /// <summary>
        /// Internal, so buttons can only be created inside this assembly, for example through
        /// AddButton.
        /// </summary>
        internal PnPDMToolStripButton(PnPDataManager dm) : base(dm)
        {
        }

        #region Click Event Definition
        /// <summary>
        ///     The event occurs when a user clicks the button
        /// </summary>
        private PnPDMToolStripEventHandler m_clickHandler;
        /// <summary>
        /// Unlike the other toolbar events, the sender here is the button itself, not the manager.
        /// </summary>
        public event PnPDMToolStripEventHandler Click
        {
            add
            {
                // Delegate combine; duplicate subscriptions run more than once.
                m_clickHandler += value;
            }
            remove
            {
                m_clickHandler -= value;
            }
        }

        /// <summary>
        ///     Send the notification to user after a button has been clicked
        /// </summary>
        /// <param name="args"> the information message of the clicked button </param>
        internal void FireClicked(PnPDMToolStripEventArgs args)
        {
            // With no subscriber a click does nothing here.
            if (m_clickHandler != null)
            {
                // Passing this lets one handler serve several buttons, telling them apart by Name.
                m_clickHandler(this, args);
            }
        }

        #endregion Click Event Definitions

        #region Public Methods

        /// <summary>
        ///     Set and get enable status of a button
        /// </summary>
        /// <returns> a bool value indicating whether the specified button is enabled </returns>
        public abstract bool Enable
        {
            // Enabled state of the button.
            get;
            set;
        }

        /// <summary>
        /// Hover text, kept apart from Text.
        /// </summary>
        public abstract String ToolTipText
        {
            get;
            set;
        }

        /// <summary>
        /// Checked state, which can be changed by code or by a click when CheckOnClick is set.
        /// </summary>
        public abstract bool Checked
        {
            get;
            set;
        }

        /// <summary>
        /// When true, a click toggles Checked.
        /// </summary>
        public abstract bool CheckOnClick
        {
            get;
            set;
        }

        #endregion Public Methods

    }

    /// <summary>
    ///     Abstract class for tool strip separators.
    /// </summary>
    public abstract class PnPDMToolStripSeparator : PnPDMToolStripItem
    {
        /// <summary>
        ///     Constructor of the class object
        /// </summary>
        /// <param name="dm"> the manager that this tool strip separator object belongs to </param>
        internal PnPDMToolStripSeparator(PnPDataManager dm) : base(dm)
        {
        }
    }

}
