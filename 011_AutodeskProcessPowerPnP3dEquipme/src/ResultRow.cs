/*
 * Wraps a PnPRow for display, exposing its PartSizeLongDesc text as the description and no image.
 */
using Autodesk.ProcessPower.DataObjects;


namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public class ResultRow
    {
        protected PnPRow m_row;

        public ResultRow(PnPRow row)
        {
            m_row = row;
        }
        public System.Windows.Media.ImageSource PartImage
        {
            get { return null; }
        }
        public string PartDescription
        {
            get
            {
                // Returns null, not an empty string, when the column value is null.
                if (!m_row.IsNull("PartSizeLongDesc"))
                {
                    return m_row["PartSizeLongDesc"].ToString();
                }
                return null;
            }
        }
        public PnPRow Row
        {
            get { return m_row; }
        }
    }
}
