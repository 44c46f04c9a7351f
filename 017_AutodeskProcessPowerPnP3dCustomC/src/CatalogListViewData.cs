/*
 * Plain holder for what a catalog list view shows: the part rows, the part and port property names
 * used as columns, a grouping flag and a port count.
 */
using System.Collections;
using System.Collections.Specialized;
using Autodesk.ProcessPower.ModelSourceManagerPart;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dDataObjects;
using Autodesk.ProcessPower.P3dCatalogLibrary;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
	public class CatalogListViewData
	{
		#region private content
        private ArrayList m_CatalogPartRows = new ArrayList();
        private StringCollection m_PropertyNames = new StringCollection();
        private StringCollection m_PortPropertyNames = new StringCollection();
        /// <summary>
        /// The initializer value is always overwritten by the constructor's bGroup argument.
        /// </summary>
        private bool m_bGroup = true;
		#endregion

		#region constructors and methods
		/// <summary>
		/// Stores the passed collections by reference, replacing the empty ones made by the field
		/// initializers. A null argument therefore leaves its property null, and changes made
		/// through the caller's instances are visible here.
		/// </summary>
		public CatalogListViewData(ArrayList CatalogPartRows, StringCollection PropertyNames, StringCollection PortPropertyNames, PnPDataView dataView, PnPQuery qry, bool bGroup)
		{
			m_CatalogPartRows = CatalogPartRows;
			m_PropertyNames = PropertyNames;
            m_PortPropertyNames = PortPropertyNames;
			m_bGroup = bGroup;
		}
		#endregion

		#region Properties
        public bool bGroup
        {
            get { return m_bGroup; }
            set { m_bGroup = value; }
        }
        /// <summary>
        /// The constructor does not set this, so it stays 0 until assigned.
        /// </summary>
        private int m_PortCount;
        public int PortCount
        {
            get { return m_PortCount; }
            set { m_PortCount = value; }
        }

        public ArrayList CatalogPartRows
        {
            get
            {
                return m_CatalogPartRows;
            }
            set
            {
                m_CatalogPartRows = value;
            }
        }

        public StringCollection PropertyNames
        {
            get
            {
                return m_PropertyNames;
            }
            set
            {
                m_PropertyNames = value;
            }
        }

        public StringCollection PortPropertyNames
        {
            get
            {
                return m_PortPropertyNames;
            }
            set
            {
                m_PortPropertyNames = value;
            }
        }
		#endregion
	}
}
