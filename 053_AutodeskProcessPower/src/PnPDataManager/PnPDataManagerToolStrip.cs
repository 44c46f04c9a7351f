using System;
using System.Drawing;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.ProcessPower.PnPDataManager
{
    /// <summary>
    ///     Abstract class for data manager's tool strip menu.  Actually it is only a button.  Data manager
    ///     does not yet pop-up any other ui controls.
    /// </summary>
    public abstract class PnPDataManagerToolStripMenu
    {

        #region Class Author

        // the manager this tool trip object belongs to
        private PnPDataManager m_dm;

        #endregion Class Author

        /// <summary>
        ///     Constructor of the class object
        /// </summary>
        /// <param name="dm"> the manager this tool trip object belongs to </param>
        internal PnPDataManagerToolStripMenu(PnPDataManager dm)
        {
            // Fixed owner, exposed to subclasses and callers through DataManager.
            m_dm = dm;
        }

        /// <summary>
        ///     Get the DataManager object
        /// </summary>
        /// <returns> the DataManager object </returns>
        public PnPDataManager DataManager
        {
            // Returns the manager passed to the constructor.
            get { return m_dm; }
        }

        #region Tool Strip Buttons

        /// <summary>
        ///     Accessor for Excel tool strip
        /// </summary>
        public abstract PnPDMToolStrip ExportToolStrip
        {
            // Subclasses supply the strip; its items are found with the Export button names below.
            get;
        }

        /// <summary>
        ///     All the button name constants of the export button strip item collection
        /// </summary>
        public static string ExportButtonRefresh = "m_toolBtnRefresh";
        /// <summary>
        /// These names are keys for Items[name], GetButton and Contains. They are static and
        /// writable, so assigning a new value changes which button every later lookup finds.
        /// </summary>
        public static string ExportButtonSyncSymbols = "m_toolBtnSyncSymbols";
        public static string ExportButtonHideColumns = "m_toolBtnHideBlank";
        public static string ExportButtonRemoveFilter = "m_toolBtnClearFilter";
        public static string ExportButtonFilterTree = "m_toolBtnFilter";
        public static string ExportButtonZoom = "m_toolBtnZoom";
        public static string ExportButtonShowSelected = "m_toolBtnShowSelected";

        /// <summary>
        ///     Accessor for AutoCAD tool strip
        /// </summary>
        public abstract PnPDMToolStrip ImportToolStrip
        {
            // Subclasses supply the strip; its items are found with the Import button names below.
            get;
        }

        /// <summary>
        ///     All the button name constants of the import button strip item collection
        /// </summary>
        public static String ImportButtonPrint = "m_toolBtnPrint";
        /// <summary>
        /// The text of each name is the key matched against button names, so it must match the Name
        /// of the button it refers to.
        /// </summary>
        public static String ImportButtonExport = "m_toolBtnExport";
        public static String ImportButtonImport = "m_toolBtnImport";
        public static String ImportButtonAccept = "m_toolBtnAccept";
        public static String ImportButtonReject = "m_toolBtnReject";
        public static String ImportButtonAcceptAll = "m_toolBtnAcceptAll";
        public static String ImportButtonRejectAll = "m_toolBtnRejectAll";
        /// <summary>
        /// The name is the lookup key; the field name and the text do not have to match.
        /// </summary>
        public static String ImportButtonHideRevisionClouds = "m_toolBtnRevCloud";

        #endregion Tool Strip Buttons
    }

    /// <summary>
    ///     Abstract class for tool strip.
    /// </summary>
    public abstract class PnPDMToolStrip
    {
        #region Class Author

        // the manager this tool strip object belongs to
        private PnPDataManager m_dm;

        #endregion Class Author

        /// <summary>
        ///     Constructor of the class object
        /// </summary>
        /// <param name="dm"> the manager that this tool strip object belongs to </param>
        internal PnPDMToolStrip(PnPDataManager dm)
        {
            // Fixed owner, shared by every item on this strip.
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
        ///     Accessor of the Items of the DataManager
        /// </summary>
        /// <returns>
        ///     The items private member
        /// </returns>
        public abstract PnPDMToolStripItemCollection Items
        {
            // Buttons and separators are added and removed through this collection.
            get;
        }

        /// <summary>
        /// Position of the strip, in the Point coordinates its implementation uses.
        /// </summary>
        public abstract Point Location
        {
            get;
            set;
        }

        /// <summary>
        /// Size of the strip, paired with Location.
        /// </summary>
        public abstract Size Size
        {
            get;
            set;
        }

    }

}
