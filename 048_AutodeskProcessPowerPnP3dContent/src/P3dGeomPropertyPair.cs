/*
 * Pairs a property name, handed to the PnPCollectionItem base constructor, with an external value
 * string; the parameterless constructor starts the value as an empty string rather than null.
 * P3dGeomPropertyPairCollection gathers these pairs for a P3dScriptMatch.
 */
using System;
using Autodesk.ProcessPower.ObjectManager;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.PnP3dContentMigration
{
    [Serializable]
    public class P3dGeomPropertyPair : PnPCollectionItem
    {
        #region Member Variables (1)

        private string m_ExternalValue;

        #endregion Member Variables

        #region Constructors (2)

        public P3dGeomPropertyPair()
        {
            m_ExternalValue = string.Empty;
        }

        public P3dGeomPropertyPair(string propertyName, string externalPropertyValue)
            : base(propertyName)
        {
            m_ExternalValue = externalPropertyValue;
        }

        #endregion Constructors

        #region Properties (1)

        public string ExternalValue
        {
            get { return m_ExternalValue; }
            set { m_ExternalValue = value; }
        }

        #endregion Properties
    }
}
