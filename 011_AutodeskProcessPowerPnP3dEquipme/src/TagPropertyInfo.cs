/*
 * Binds one tag format field for editing: the setter normalizes and formats entered text, writes
 * it into the field and raises PropertyChanged. The error members always report no error.
 * ValidationException's ToString returns only its message.
 */
using System;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public class ValidationException : System.ApplicationException
    {
        public ValidationException(string message)
            : base(message)
        {
        }
        public override string ToString()
        {
            return Message;
        }
    }

    public class TagPropertyInfo : DataContext, System.ComponentModel.IDataErrorInfo
    {
        protected FormatField m_field;
        protected string m_displayName;
        public TagPropertyInfo(Autodesk.ProcessPower.PnPCommonDbx.FormatField f)
        {
            m_field = f;
        }

        public string Name
        {
            get { return m_field.msPropertyName; }
        }
        public string DisplayName
        {
            get
            {
                // Looked up once with the "Nozzle" prefix and cached; a null result is looked up
                // again on the next read.
                if (m_displayName == null)
                {

                    string prefix = "Nozzle";
                    m_displayName = DisplayNames.FindPropertyName(prefix, m_field.msPropertyName);
                }
                return m_displayName;
            }
        }
        public string Tooltip
        {
            get
            {
                return m_field.msPropertyName;
            }
        }
        public string Value
        {
            get { return m_field.msValue; }
            set
            {
                if (this.m_field.msValue != value)
                {
                    String propertyValue = value;

                    // Empty or null input is stored as "?".
                    if (String.IsNullOrEmpty(propertyValue))
                    {
                        propertyValue = "?";
                    }
                    else
                    {
                        // check characters
                        FormatToolsUtil util = new FormatToolsUtil();
                        
                        try
                        {
                            // Formats with the field's format characters; any exception leaves
                            // propertyValue as the raw input.
                            propertyValue = util.FormatString(m_field.msFormatCharacters, value);
                        }
                        catch
                        {
                        }
                        
                        // An empty formatted result also falls back to the raw input.
                        if (string.IsNullOrEmpty(propertyValue))
                        {
                            propertyValue = value;
                        }
                    }

                    // Checked again because formatting can turn different input into the current
                    // value, in which case nothing changes or notifies.
                    if (m_field.msValue != propertyValue)
                    {
                        m_field.msValue = propertyValue;
                        NotifyPropertyChanged("Value");
                    }
                }
            }
        }
        public string Error
        {
            // Always empty, so bindings never show a validation error.
            get { return string.Empty; }
        }
        public string this[string columnName]
        {
            get { return string.Empty; }
        }
    }
}
