/*
 * Holds one material's name, code, weight and weight unit as read-only values: the internal
 * constructor stores the four arguments exactly as given, with no check for null or range, and
 * each getter returns its field unchanged, so only code in this assembly can create instances.
 */
using System;

namespace Autodesk.ProcessPower.PnP3dStructureObjects
{
    /// <summary>
    /// Material describes a profile or plate material in several standards
    /// </summary>
    public class Material
    {
        protected String m_Name;
        protected String m_Code;
        /// <summary>
        /// Weight is a bare number; its unit lives only in m_WeightUnit and is never applied to it.
        /// </summary>
        protected double m_Weight;
        protected String m_WeightUnit;

        internal Material(String name, String code, double weight, String weightUnit)
        {
            m_Name       = name;
            m_Code       = code;
            m_Weight     = weight;
            m_WeightUnit = weightUnit;
        }

        public String Name
        {
            get { return m_Name; }
        }

        public String Code
        {
            get { return m_Code; }
        } 

        public double Weight
        {
            get { return m_Weight; }
        }

        public String WeightUnit
        {
            get { return m_WeightUnit; }
        }
    }
}
