/*
 * Holds one profile size of a shape standard: a name, a part family id, a length unit, height,
 * width, a linear weight and its unit. The internal constructor copies the seven arguments into
 * protected fields without checks, and the getters return them unchanged, so an instance cannot
 * change after construction except through a subclass.
 */
using System;

namespace Autodesk.ProcessPower.PnP3dStructureObjects
{
    /// <summary>
    /// ShapeSize performs dimensions of a structural profile of a standard
    /// including the five basic parameters: Name, part family ID, 
    /// length unit, height and width
    /// </summary>
    public class ShapeSize
    {
        protected String m_Name;
        protected String m_PartFamilyId;
        /// <summary>
        /// The unit strings are only stored beside the numbers; no conversion uses them.
        /// </summary>
        protected String m_LengthUnit;
        protected String m_LinearWeightUnit;
        protected double m_Height;
        protected double m_Width;
        protected double m_LinearWeight;

        /// <summary>
        /// Argument order is name, partFamilyId, lengthUnit, height, width, linearWeight,
        /// linearWeightUnit; height and width are both doubles, so passing them swapped compiles
        /// and goes undetected.
        /// </summary>
        internal ShapeSize(String name, String partFamilyId, String lengthUnit, double height, double width, double linearWeight, String linearWeightUnit)
        {
            m_Name = name;
            m_PartFamilyId = partFamilyId;
            m_LengthUnit = lengthUnit;
            m_Height = height;
            m_Width = width;
            m_LinearWeight = linearWeight;
            m_LinearWeightUnit = linearWeightUnit;
        }

        public String Name
        {
            get { return m_Name; }
        }

        public String PartFamilyId
        {
            get { return m_PartFamilyId; }
        }

        public String LengthUnit
        {
            get { return m_LengthUnit; }
        }

        public double Height
        {
            get { return m_Height; }
        }

        public double Width
        {
            get { return m_Width; }
        }

        public double LinearWeight
        {
            get { return m_LinearWeight; }
        }

        public String LinearWeightUnit
        {
            get { return m_LinearWeightUnit; }
        }
    }
}
