/*
 * Holds one property's internal name, display name and two flags in a plain mutable row, so a list
 * of rows can describe which properties exist and how each is flagged. The constructor sets all
 * four values through the public setters, and PropertyNotCumpolsary gives the inverse of the
 * cumpolsary flag.
 */
using System;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class PropertyMatchRow
    {
        /// <summary>
        /// The strings start as String.Empty and the flags as false, but the only constructor
        /// overwrites all four, so these defaults only show before construction finishes.
        /// </summary>
        private string m_sPropertyName = String.Empty;
        private string m_sPropertyDisplayName = String.Empty;
        private bool m_bPropertyRequired = false;
        private bool m_bPropertyCumpolsary = false;
        public PropertyMatchRow(string sPropertyName, string sPropertyDisplayName, bool bPropertyRequired,
            bool bPropertyCumpolsary)
        {
            PropertyName = sPropertyName;
            PropertyDisplayName = sPropertyDisplayName;
            PropertyRequired = bPropertyRequired;
            PropertyCumpolsary = bPropertyCumpolsary;
        }

        /// <summary>
        /// Refers to internal property name.
        /// </summary>
        public string PropertyName
        {
            get
            {
                return m_sPropertyName;
            }
            set
            {
                m_sPropertyName = value;
            }
        }
        /// <summary>
        /// Display name of the property on UI.
        /// </summary>
        public string PropertyDisplayName
        {
            get 
            {
                return m_sPropertyDisplayName;
            }
            set
            {
                m_sPropertyDisplayName = value;
            }
        }

        /// <summary>
        /// Refers to required flag.
        /// </summary>
        public bool PropertyRequired
        {
            get
            {
                return m_bPropertyRequired;
            }
            set
            {
                m_bPropertyRequired = value;
            }
        }

        /// <summary>
        /// Refers to cumpolsary flag.
        /// </summary>
        public bool PropertyCumpolsary
        {
            get
            {
                return m_bPropertyCumpolsary;
            }
            set
            {
                m_bPropertyCumpolsary = value;
            }
        }

        /// <summary>
        /// Read-only and computed from the backing field on each read, so it always follows the
        /// current PropertyCumpolsary value; nothing signals when it changes, because the class
        /// raises no change events.
        /// </summary>
        public bool PropertyNotCumpolsary 
        {
            get 
            {
                return !m_bPropertyCumpolsary;
            }
        }
        
    }

    }
