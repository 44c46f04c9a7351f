/*
 * Binds a script name, passed to the PnPCollectionItem base, to an ordered list of external
 * property values and a collection of geometry property pairs. IsMatch reports whether a candidate
 * list of values equals the stored list position by position, ignoring case.
 */
using System;
using System.Collections.Specialized;
using System.Xml.Serialization;

using Autodesk.ProcessPower.ObjectManager;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.PnP3dContentMigration
{
    [Serializable]
    public class P3dScriptMatch : PnPCollectionItem
    {
        #region Member Variables (2)

        private StringCollection m_externalPropertyValues;
        private P3dGeomPropertyPairCollection m_geomPropertyPairCollection;

        #endregion Member Variables

        #region Constructors (2)

        public P3dScriptMatch()
        {
            // Starts with an empty value list; the pair collection is assigned only through
            // GeomPropertyPairCollection.
            m_externalPropertyValues = new StringCollection();
            m_externalPropertyValues.Clear();
        }

        public P3dScriptMatch(string scriptName, StringCollection externalPropertyValues, P3dGeomPropertyPairCollection geomPropertyPairCollection)
            : base(scriptName)
        {
            // Stores the caller's collections themselves, so later changes the caller makes to
            // them show up here.
            m_externalPropertyValues = externalPropertyValues;
            m_geomPropertyPairCollection = geomPropertyPairCollection;
        }

        #endregion Constructors

        #region Properties (2)

        public StringCollection PropertyValues
        {
            get
            {
                return m_externalPropertyValues;
            }
            set
            {
                m_externalPropertyValues = value;
            }
        }

        public P3dGeomPropertyPairCollection GeomPropertyPairCollection
        {
            get
            {
                return m_geomPropertyPairCollection;
            }
            set
            {
                m_geomPropertyPairCollection = value;
            }
        }

        #endregion Properties

        #region Methods (1)

        // Public Methods (1) 

        public bool IsMatch(StringCollection PropertyValues)
        {
            // Lists of different length never match, which also keeps the indexed loop within both
            // lists.
            if (m_externalPropertyValues.Count != PropertyValues.Count)
            {
                return false;
            }
            bool equal = true;
            for (int index = 0; index < PropertyValues.Count; index++)
            {
                // Order matters and the comparison is ordinal, ignoring case: stored {"DN50",
                // "Flanged"} matches {"dn50", "FLANGED"} but not {"Flanged", "DN50"}.
                if (String.Compare(PropertyValues[index], m_externalPropertyValues[index], StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return false;
                }
            }
            // Reached only when every position matched, including when both lists are empty.
            return equal;
        }

        #endregion Methods
    }
}
