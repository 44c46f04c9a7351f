/*
 * Holds one catalog part row whose data lives in a property-name-to-value dictionary, set through
 * PropertyNameValues. Every typed property reads from, or writes back to, that dictionary by name.
 * Wall thickness and default operator are stored as CatalogComboItem entries, and their selected
 * item and item list are exposed separately. Writes go through ChangePropertyValue, which only
 * replaces existing keys, so a key must already be in the dictionary before any setter can change
 * it.
 */
using Autodesk.ProcessPower.DataObjects;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class CatalogPartRowPorts : CatalogPartRow
    {
        #region Properties
        public override CatalogPartRow RowData => this;
        public override StringCollection WallThicknesses => (PropertyValue(HelperUtils.WallThickness) as CatalogComboItem).ItemsCollection;
        public override string SelectedWallThickness
        {
            get => (this.PropertyValue(HelperUtils.WallThickness) as CatalogComboItem).SelectedItem;
            set
            {
                // The combo item is edited in place and then stored again under the same key
                // through ChangePropertyValue.
                var v = (PropertyValue(HelperUtils.WallThickness) as CatalogComboItem);
                v.SelectedItem = value;
                ChangePropertyValue(HelperUtils.WallThickness, v);
            }
        }
        public override string SpecialRow => HelperUtils.GetSpecialRowString(m_RowType);
        public override SpecialRowType SpecialRowType { get => m_RowType; set => m_RowType = value; }
        /// <summary>
        /// A stored quantity of 12 yields "12 Parts". With no dictionary, the null concatenates as
        /// empty text, giving " Parts".
        /// </summary>
        public override string Quantity => m_propnamevalues?[HelperUtils.Quantity]?.ToString() + " Parts";
    
        public override CatalogComboItem DefaultOperator
        {
            get
            {
                var v = (CatalogComboItem)m_propnamevalues?[HelperUtils.DefaultOperator];
                return v == null ? null : v;
            }
            set
            {
                ChangePropertyValue(HelperUtils.DefaultOperator, value);
            }
        }
        public override StringCollection DefaultOperators => ((CatalogComboItem)m_propnamevalues[HelperUtils.DefaultOperator]).ItemsCollection;

        public override Dictionary<string, object> PropertyNameValues
        {
            get => m_propnamevalues;
            set => m_propnamevalues = value;
        }

        #endregion

        #region Methods

        public override object PropertyValue(string PropertyName)
        {
            // A null dictionary yields null. A name missing from a dictionary that exists reaches
            // the Dictionary indexer, which throws KeyNotFoundException.
            return m_propnamevalues?[PropertyName];
        }

        public override Type PropertyType(string PropertyName)
        {
            // The default operator is reported as a combo item even before the dictionary holds
            // it. Other names report the runtime type of their stored value, or null when absent.
            if (string.Compare(PropertyName, HelperUtils.DefaultOperator, StringComparison.Ordinal) == 0)
                return typeof(CatalogComboItem);
            return m_propnamevalues == null || !m_propnamevalues.Keys.Contains(PropertyName) ? null : m_propnamevalues[PropertyName].GetType();

        }

        public override string PropertyValueAsString(string PropertyName)
        {
            // For the default operator, the selected item text is returned instead of the combo
            // item's ToString.
            if (string.Compare(PropertyName, HelperUtils.DefaultOperator, StringComparison.Ordinal) == 0)
                return DefaultOperator.SelectedItem;
            return m_propnamevalues?[PropertyName]?.ToString() ?? string.Empty;
        }


        public override void ChangePropertyValue(string PropertyName, object NewPropertyValue)
        {
            // Unknown names are ignored, so this never adds a key.
            if (m_propnamevalues != null && m_propnamevalues.Keys.Contains(PropertyName))
            {
                m_propnamevalues[PropertyName] = NewPropertyValue;
            }
        }

        public override bool Contains(string PropertyName)
        {
            return m_propnamevalues?.Keys.Contains(PropertyName) ?? false;
        }

        public override string ClassName()
        {
            return PropertyValueAsString(HelperUtils.PnPClassName);
        }

        public override int RowId()
        {
            int id = -1;
            // int.TryParse writes 0 to id on failure, so an unparseable ID returns 0, not the
            // initial -1.
            int.TryParse(PropertyValue(PnPDatabase.PnPID).ToString(), out id);
            return id;
        }

        #endregion

        #region Fields

        Dictionary<string, object> m_propnamevalues;

        #endregion
    }
}
