/*
 * Holds the data behind one row of the dimension update grid: spec name and description, part long
 * description, the ids of the affected parts, and the enabled and checked state of the update
 * checkbox. DimensionUpdateForm reads it from each grid row's Tag when it updates parts or marks
 * rows read-only.
 */
using System.Collections;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    public class DimensionUpdateRow
    {
        /// <summary>
        /// When false, the form shows the row greyed and read-only, with SpecDescription as the
        /// checkbox tooltip.
        /// </summary>
        private bool m_bUpdatePartsEnable = true;
        private bool m_bUpdateParts = false;
        private string m_strLongDesc = string.Empty;
        /// <summary>
        /// DimensionUpdateForm casts each item to PnP3dSpecCheckValueItem when updating parts.
        /// </summary>
        private ArrayList m_IdArray = new ArrayList();
        private string m_strSpecName = string.Empty;
        
        public bool IsUpdatePartsEnabled
        {
            get { return m_bUpdatePartsEnable; }
            set { m_bUpdatePartsEnable = value; }
        }

        public bool UpdateParts
        {
            get { return m_bUpdateParts; }
            set { m_bUpdateParts = value; }
        }

        public string PartLongDescription
        {
            get { return m_strLongDesc; }
            set { m_strLongDesc = value; }
        }

        public ArrayList PartIdArray
        {
            get { return m_IdArray; }
            set { m_IdArray = value; }
        }

        /// <summary>
        /// Returns the number of part ids, or 0 when PartIdArray has been set to null.
        /// </summary>
        public int ShowPartCount
        {
            get
            {
                if (m_IdArray == null)
                    return 0;
                return m_IdArray.Count;
            }
        }

        public string SpecName
        {
            get { return m_strSpecName; }
            set { m_strSpecName = value; }
        }

        public string SpecDescription{get; set;}
    }
}
