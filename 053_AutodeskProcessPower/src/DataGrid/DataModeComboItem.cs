/*
 * Holds the display text, icon, mode id and mode type of one entry in the data-mode drop-down.
 * ToString returns Text, so the entry still shows its text wherever it is not owner-drawn.
 */
using System.Drawing;
using Autodesk.ProcessPower.PnPDataManager;

namespace Autodesk.ProcessPower.DataGrid
{
    /// <summary>
    /// DataModeComboItem get all the data information from the Combo box and store it into DataModeComboItem
    /// </summary>
    public class DataModeComboItem
    {
        #region Constructors

        public DataModeComboItem(string text, Image image, string modeid, PnPModeType modetype)
        {
            this.m_text = text;
            this.m_image = image;
            // A null or empty id leaves ModeId as string.Empty, so it is not null after
            // construction.
            if (!string.IsNullOrEmpty(modeid))
                m_modeId = modeid;
            this.m_modetype = modetype;
        }
        #endregion

        #region Fields
        private string m_text;
        private Image m_image;
        private PnPModeType m_modetype;
        private string m_modeId = string.Empty;
        #endregion

        #region Properties
        public string Text
        {
            get { return m_text; }
            set { m_text = value; }
        }
        public Image Image
        {
            get { return m_image; }
            set { m_image = value; }
        }
        public override string ToString()
        {
            return (Text);
        }
        public string ModeId
        {
            get { return m_modeId; }
            set { m_modeId = value; }
        }
        /// <summary>
        /// Read-only, so the mode type is fixed at construction.
        /// </summary>
        public PnPModeType ModeType
        {
            get { return m_modetype; }
        }
        #endregion

    }
}
