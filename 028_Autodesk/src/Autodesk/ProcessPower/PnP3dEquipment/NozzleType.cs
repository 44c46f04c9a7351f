/*
 * Holds a nozzle's connection settings (end type, part type, subtype and insert method) plus a
 * display name, as a cloneable type that XmlSerializer can write. The template pair handles the
 * four connection settings apart from the name. MakeTemplate copies them into a new instance whose
 * display name is left null. MergeTemplate writes them back into an existing instance and leaves
 * that instance's display name unchanged.
 */
using System;
using System.Xml.Serialization;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnP3dEquipment
{

    /// <summary>
    /// IncludeInSchema = false keeps this type out of generated XML schemas.
    /// </summary>
    [Serializable, XmlType("NozzleType", IncludeInSchema = false)]
    public class NozzleType : ICloneable
    {
        protected string m_EndType;
        protected string m_PartType;
        protected string m_PartSubType;
        protected string m_DisplayName;
        protected int m_InsertMethod;

        /// <summary>
        /// All five fields are copied; passing a null other throws NullReferenceException.
        /// </summary>
        public NozzleType(NozzleType other)
        {
            m_DisplayName = other.m_DisplayName;
            m_EndType = other.m_EndType;
            m_InsertMethod = other.m_InsertMethod;
            m_PartSubType = other.m_PartSubType;
            m_PartType = other.m_PartType;
        }

        public NozzleType()
        {
        }

        /// <summary>
        /// Clone goes through the copy constructor, so unlike MakeTemplate it keeps DisplayName;
        /// ICloneable requires the object return type.
        /// </summary>
        public virtual object Clone()
        {
            return new NozzleType(this);
        }

        [XmlAttribute]
        public string EndType
        {
            get
            {
                return m_EndType;
            }
            set
            {
                m_EndType = value;
            }
        }

        [XmlAttribute]
        public string PartType
        {
            get {
                return m_PartType;
            }
            set {
                m_PartType = value;
            }
        }

        [XmlAttribute]
        public string PartSubType
        {
            get {
                return m_PartSubType;
            }
            set {
                m_PartSubType = value;
            }
        }

        [XmlAttribute]
        public int InsertMethod
        {
            get {
                return m_InsertMethod;
            }
            set {
                m_InsertMethod = value;
            }
        }

        /// <summary>
        /// With no XmlAttribute here, XmlSerializer writes DisplayName as a child element, while
        /// the other four properties are written as attributes.
        /// </summary>
        public string DisplayName
        {
            get {
                return m_DisplayName;
            }
            set {
                m_DisplayName = value;
            }
        }

        public NozzleType MakeTemplate()
        {
            NozzleType tmplt = new NozzleType();
            tmplt.m_EndType = m_EndType;
            tmplt.m_InsertMethod = m_InsertMethod;
            tmplt.m_PartSubType = m_PartSubType;
            tmplt.m_PartType = m_PartType;
            return tmplt;
        }

        /// <summary>
        /// Example: merging a template with EndType "A" into an instance with EndType "B" and
        /// DisplayName "N" yields EndType "A" with DisplayName still "N". A null tmplt throws
        /// NullReferenceException.
        /// </summary>
        public void MergeTemplate(NozzleType tmplt)
        {
            m_EndType = tmplt.m_EndType;
            m_InsertMethod = tmplt.m_InsertMethod;
            m_PartSubType = tmplt.m_PartSubType;
            m_PartType = tmplt.m_PartType;
        }

    }

}
