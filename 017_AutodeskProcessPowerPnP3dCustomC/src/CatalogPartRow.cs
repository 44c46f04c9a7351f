/*
 * Wraps catalog part rows for list views and sorting. CatalogPartRow is the abstract surface a
 * view reads: property values by name, wall thickness and default operator choices, quantity text
 * and row identity. CatalogPartRowGeneral implements it over a database row view, plus optional
 * port rows found through the part-port relationship. It lazily caches the row's property
 * descriptors, their names and a name-to-value map that also holds "Port.Column" entries.
 * CatalogPartRowCmpObject lazily caches a compare string and a size string read through
 * PropertyValue. Port views should be added before the value map is first read, because the map is
 * built only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Autodesk.ProcessPower.PnP3dPartsMap;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.P3dCatalogLibrary;
using System.Linq;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    using PartsRepository = Autodesk.ProcessPower.PartsRepository.PartsRepository;
	public abstract class CatalogPartRow
	{
        #region private content
		/// <summary>
		/// Shared with subclasses; CatalogPartRowGeneral exposes it through SpecialRowType and
		/// turns it into display text in SpecialRow.
		/// </summary>
		protected SpecialRowType m_RowType;
        #endregion        

        #region Overrides
        public abstract StringCollection WallThicknesses
        {get;}
        public abstract string SelectedWallThickness
        { get; set; }
        #endregion

        #region Properties
        public abstract CatalogPartRow RowData
        {
            get;
        }

        public abstract string SpecialRow
        {
            get;
        }

        public abstract SpecialRowType SpecialRowType
        {
            get;
            set;
        }

        public abstract string Quantity
        {
            get;
        }

        public abstract CatalogComboItem DefaultOperator
        {
            get;
            set;
        }

        public abstract StringCollection DefaultOperators
        {
            get;
        }

        public abstract Dictionary<string, object> PropertyNameValues
        {
            get;
            set;
        }

        #endregion

        #region Methods
        public abstract object PropertyValue(string PropertyName);

        public abstract string PropertyValueAsString(string PropertyName);

        public abstract void ChangePropertyValue(string PropertyName, object NewPropertyValue);		

        public abstract Type PropertyType(string PropertyName);

        public abstract bool Contains(string PropertyName);

        public abstract string ClassName();

        public abstract int RowId();
        #endregion
    }

    public class CatalogPartRowGeneral : CatalogPartRow
    {
        #region private content
        private PnPRowView m_PnPRowView;
        /// <summary>
        /// One CatalogComboItem backs both DefaultOperator and DefaultOperators, and it must be
        /// assigned before DefaultOperators or the default operator name in PropertyValue is read.
        /// </summary>
        private CatalogComboItem m_DefaultOperators;
        private CatalogComboItem m_WallThicknesses;
        /// <summary>
        /// Keyed by port name; stays null until AddPortViews finds a port table.
        /// </summary>
        private Dictionary<string, PnPRow> m_portviews;
        private ArrayList m_propNames;
		private Dictionary<string, object> m_propnamevalues;
		private PropertyDescriptorCollection m_properties;
		#endregion

        #region overrides
        public string CompareKey { get; set; }
        public override CatalogPartRow RowData
        {
			get { return this; }
        }

        public override StringCollection WallThicknesses
        {
            get
            {
                return m_WallThicknesses.ItemsCollection;
            }
        }

        public override string SelectedWallThickness
        {
            get
            {
                return m_WallThicknesses.SelectedItem;
            }
            set { m_WallThicknesses.SelectedItem = value; }
        }

        #endregion

        #region properties
        /// <summary>
        /// Database PnPRowView for the object
        /// </summary>
        public PnPRowView Row
        {
            get
            {
                return m_PnPRowView;
            }
            set
            {
                m_PnPRowView = value;
            }
        }

        public Autodesk.ProcessPower.DataObjects.PnPRowIdArray MatchedRowIds { get; set; }

        public Dictionary<string, PnPRow> PortViews { get { return m_portviews; } }

        /// <summary>
        /// Rebuilds the port map from scratch. Each relationship whose Part end is this row's id
        /// gives a Port id, which is looked up in the port table and stored under its port name;
        /// ids with no row are skipped. A repeated port name makes Dictionary.Add throw. When the
        /// repository has no port table, the method returns without touching the map.
        /// </summary>
        public void AddPortViews(PartsRepository PR, PnPRowView view)
        {
            PnPTable tempTable = PR.GetPortTable();
            if (tempTable == null) return;

            m_portviews = new Dictionary<string, PnPRow>();
            PnPRelationshipType r2e = PR.GetPortPortRelationshipType();
            foreach (PnPRelationship prs in r2e.GetRelationships(new KeyValuePair<string, int>("Part", view.RowId)))
            {
                PnPRow part = tempTable.Rows.Find(prs["Port"]);
                if (part == null) continue;
                m_portviews.Add(part[HelperUtils.PortName].ToString(), part);
            }
        }

		private Dictionary<string, AdditionalData> m_data = new Dictionary<string, AdditionalData>();
		public Dictionary<string, AdditionalData> RowAdditionalData { get { return m_data; } }

        /// <summary>
        /// Stores each column's value as text, with the given customer flag. A column that cannot
        /// be read is stored as an empty string with IsCustomer false. A column name already
        /// present makes the Add in the catch throw as well, so names must be unique across calls.
        /// </summary>
        public void AddAdditionalData(string[] additionalColumns, PnPRowView view, bool isCustomer = false)
        {
            foreach(string column in additionalColumns)
            {
				try
				{
					m_data.Add(column, new AdditionalData() { PropValue = view[column].ToString(), IsCustomer = isCustomer});
				}
				catch (Exception)
				{
					m_data.Add(column, new AdditionalData() { PropValue = string.Empty, IsCustomer = false });
				}
			}
        }

        public override string SpecialRow
        {
            get { return HelperUtils.GetSpecialRowString(m_RowType); }
        }

        public override SpecialRowType SpecialRowType
        {
            get { return m_RowType; }
            set { m_RowType = value; }
        }

        public override string Quantity
        {
            // Example: a stored quantity of 12 gives "12 Parts".
            get { return m_PnPRowView[HelperUtils.Quantity].ToString() + " Parts"; }
        }

        public override CatalogComboItem DefaultOperator
        {
            get
            {
                return m_DefaultOperators;
            }
            set
            {
                m_DefaultOperators = value;
            }
        }

        public override StringCollection DefaultOperators
        {
            get
            {
                return m_DefaultOperators.ItemsCollection;
            }
        }

        public ArrayList PropertyNames
        {
            get
            {
                // Built once from the descriptor collection and fixed afterwards;
                // PropertyValueAsString checks it case-sensitively.
                if (m_propNames == null)
                {
                    m_propNames = new ArrayList();
                    foreach (PropertyDescriptor prop in Properties)
                        m_propNames.Add(prop.Name);
                }
                return m_propNames;
            }
        }

        public override Dictionary<string, object> PropertyNameValues
        {
            get
            {
				// Built on first read only. Part values come from the row view under each
				// descriptor name; then each column of each port row is added as "PortName.Column"
				// unless that key is already taken, and a column that fails to read is skipped.
				// Ports added or values changed after the first read are not reflected until the
				// setter replaces the map.
				if (m_propnamevalues == null)
				{
					m_propnamevalues = new Dictionary<string, object>();
					if (null != Properties)
					{
						foreach (PropertyDescriptor prop in Properties)
							this.PropertyNameValues.Add(prop.Name, m_PnPRowView[prop.Name]);
					}

					if (m_portviews != null)
					{
						foreach (KeyValuePair<string, PnPRow> pair in m_portviews)
						{
							foreach (PnPColumn col in pair.Value.Table.Columns)
							{
								try
								{
									if (!this.PropertyNameValues.ContainsKey(pair.Key + "." + col.Name))
										this.PropertyNameValues.Add(pair.Key + "." + col.Name, pair.Value[col.Name]);
								}
								catch (Exception)
								{
								}
							}
						}
					}
				}

                return m_propnamevalues;
            }
            set
            {
                m_propnamevalues = value;
            }
        }
        #endregion

        #region methods
        public override object PropertyValue(string PropertyName)
        {
            // Three names are answered without the map: the default operator gives the selected
            // item, the database id name gives RowId, and the class name property gives ClassName.
            if (String.Compare(PropertyName, HelperUtils.DefaultOperator, StringComparison.Ordinal) == 0)
                return DefaultOperator.SelectedItem;
            else if (String.Compare(PropertyName, PnPDatabase.PnPID, StringComparison.Ordinal) == 0)
                return RowId();
            else if (String.Compare(PropertyName, HelperUtils.PnPClassName, StringComparison.Ordinal) == 0)
                return ClassName();
            try
            {
                // Names missing from the map are read from whichever port view enumerates first.
                // When there are no port views or the column is absent, the exception is swallowed
                // and an empty string is returned.
                if (this.PropertyNameValues.Keys.Contains(PropertyName))
                    return this.PropertyNameValues[PropertyName];
                else
                    return m_portviews.Values.First()[PropertyName];
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        public override string PropertyValueAsString(string PropertyName)
        {
            if (String.Compare(PropertyName, HelperUtils.DefaultOperator, StringComparison.Ordinal) == 0)
                return DefaultOperator.SelectedItem;

            string strPortId = string.Empty;
            string strPropName = PropertyName;
            bool isPartProperty = true;
            // Example: "S2.Size", which is not a part property and matches the port pattern, is
            // split into port "S2" and property "Size" and read from that port row. "S1.Size"
            // keeps isPartProperty true and reads the part's own Size column.
            if (!PropertyNames.Contains(strPropName) && CatalogHelper.PortPropertyNameRegex.IsMatch(PropertyName))
            {
                string[] propParts = PropertyName.Split('.');
                strPortId = propParts[0];
                strPropName = propParts[1];
                if (propParts.Length > 1 &&
                    string.Compare(strPortId, "S1", StringComparison.OrdinalIgnoreCase) != 0)
                    isPartProperty = false;
            }
            try
            {
                if (isPartProperty && PropertyNames.Contains(strPropName))
                {
                    object objVal = m_PnPRowView[strPropName];
                    if (objVal == null) return string.Empty;
                    string strVal;
                    // Nominal diameters use their display form rather than ToString.
                    if (objVal is NominalDiameter)
                    {
                        NominalDiameter nomVal = (NominalDiameter)objVal;
                        strVal = nomVal.ToDisplayString(null);
                    }
                    else
                        strVal = objVal.ToString();
                    if (strVal == null) strVal = string.Empty;

                    // Quantity is shown as a size range: SizeMin, SizeMax and SizeUnit are passed
                    // as strings to QuantityConvertor.
                    if (strPropName == HelperUtils.Quantity)
                    {
                        string strMin = m_PnPRowView["SizeMin"].ToString();
                        string strMax = m_PnPRowView["SizeMax"].ToString();
                        string strUnits = m_PnPRowView["SizeUnit"].ToString();
                        QuantityConvertor sizeConvertor = new QuantityConvertor();
                        object[] values = new string[] { strMin, strMax, strUnits };
                        return (string)sizeConvertor.Convert(values, typeof(string), null, null);
                    }
                    else if (strPropName == "CatalogPartFamilyId" && string.IsNullOrEmpty(strVal))
                    {
                        return m_PnPRowView[HelperUtils.PartFamilyId].ToString();
                    }
                    else return strVal;
                }
                else
                {
                    // Port values are read directly from the port row rather than from the cached
                    // map.
                    if (m_portviews != null && m_portviews.ContainsKey(strPortId)) return m_portviews[strPortId][strPropName].ToString();
                    else return string.Empty;
                }
            }
            catch { return string.Empty; }
        }

        public override Type PropertyType(string PropertyName)
        {
            if (String.Compare(PropertyName, HelperUtils.DefaultOperator, StringComparison.Ordinal) == 0)
                return typeof(CatalogComboItem);
            else
            {
                // A null value throws on GetType and falls back to string, as does any failing
                // lookup.
                try { return m_PnPRowView[PropertyName].GetType(); }
                catch { }
                return typeof(string);
            }
        }

        /// <summary>
        /// Writes straight to the row view and ignores failures; PropertyNameValues keeps whatever
        /// value it cached earlier.
        /// </summary>
        public override void ChangePropertyValue(string PropertyName, object NewPropertyValue)
        {
            try
            {
                m_PnPRowView[PropertyName] = NewPropertyValue;
            }
            catch { }
        }

        public override bool Contains(string PropertyName)
        {
            // Matches descriptor names ignoring case, unlike the case-sensitive
            // PropertyNames.Contains used in PropertyValueAsString.
            foreach (PropertyDescriptor prop in Properties)
            {
                if (String.Compare(prop.Name, PropertyName, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        public override string ClassName()
        {
            return m_PnPRowView.ClassName;
        }

        public override int RowId()
        {
            return m_PnPRowView.RowId;
        }

        private PropertyDescriptorCollection Properties 
        { 
            get 
            {
                // With no row view this returns null and tries again on the next read. Once a
                // collection is cached, setting a different row later does not refresh it.
                if (m_properties == null)
                    m_properties = m_PnPRowView?.GetProperties();
                return m_properties;
            } 
        }

        #endregion
    }

    public class CatalogPartRowCmpObject
    {
        CatalogPartRow m_row;
        string m_comparePropName;
        string m_compareKey;
        string m_size;

        public CatalogPartRowCmpObject(CatalogPartRow row, string comparePropname)
        {
            m_row = row;
            m_comparePropName = comparePropname;
        }

        public string CompareKey
        {
            get
            {
                // An empty result is not cached and is fetched again on each read; any other value
                // is read once, so later row changes do not alter the key.
                if (string.IsNullOrEmpty(m_compareKey))
                    m_compareKey = m_row.PropertyValue(m_comparePropName).ToString();
                return m_compareKey;
            }
        }

        public string Size
        {
            get
            {
                // Cached the same way as CompareKey, from the size property.
                if (string.IsNullOrEmpty(m_size))
                    m_size = m_row.PropertyValue(HelperUtils.Size).ToString();
                return m_size;
            }
        }
    }
}
