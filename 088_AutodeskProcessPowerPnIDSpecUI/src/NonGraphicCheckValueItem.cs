/*
 * Carries one pending value for a part's column, with the new value kept as an untyped object and,
 * optionally, the index of a port it applies to.
 */
using System;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.PnIDSpecUI
{
    public class NonGraphicCheckValueItem
    {
        public Part PartObject;
        public string ColumnName;
        public Object NewValue;
        /// <summary>
        /// -1 means no port index was given; it is set only through the four-argument constructor.
        /// </summary>
        public int PortIndex
        {
            get
            {
                return _portIndex;
            }
        }
        private int _portIndex;

        public NonGraphicCheckValueItem(Part partObject, string columnName, Object newValue)
        {
            PartObject = partObject;            
            ColumnName = columnName;
            NewValue = newValue;
            _portIndex = -1;
        }

        public NonGraphicCheckValueItem(Part partObject, string columnName, Object newValue, int portIndex)
            : this(partObject, columnName, newValue)
        {
            _portIndex = portIndex;
        }
    }
}
