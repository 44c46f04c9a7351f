using System;
using Autodesk.ProcessPower.DataObjects;

namespace XDbReferenceUI
{
    /// <summary>
    /// current value type
    /// </summary>
    public enum ValueType
    { Datasource, SourceTable, KeyMapping }

    /// <summary>
    /// current value changed event args
    /// </summary>
    public class CurrentValueChangedEventArgs
    {
        /// <summary>
        /// constructor
        /// </summary>
        public CurrentValueChangedEventArgs(string ds, ValueType type)
        {
            // Both values are fixed here and exposed read-only, so every handler sees what the
            // sender reported.
            m_ds = ds;
            m_vtype = type;
        }

        /// <summary>
        /// name of datasource
        /// </summary>
        public string Name
        { get { return m_ds; } }

        /// <summary>
        /// type of datasource
        /// </summary>
        public ValueType Type
        { get { return m_vtype; } }

        /// <summary>
        /// data member
        /// </summary>
        private string m_ds;
        /// <summary>
        /// Type says which kind of value (datasource, source table or key mapping) the Name belongs
        /// to.
        /// </summary>
        private ValueType m_vtype;
    }

    /// <summary>
    /// datasource changed event handler delegate
    /// </summary>
    public delegate void ValueChangedHandler(object sender, CurrentValueChangedEventArgs e);

}
