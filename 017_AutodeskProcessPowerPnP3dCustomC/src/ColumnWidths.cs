/*
 * Stores column widths by column name. Add replaces an existing entry instead of throwing on a
 * duplicate key.
 */
using System.Collections.Generic;
using System.Windows.Automation.Peers;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class ColumnWidths : Dictionary<string, double>
    {
        public void Add(string ColumnName, double Width)
        {
            Remove(ColumnName);

            base.Add(ColumnName, Width);
        }

        public new double this[string PropertyName]
        {
            
            get
            {
                double width = 0;
                TryGetValue(PropertyName, out width);

                // A missing column, or any stored width below 1, reads as 150. For example, a
                // stored 0.5 returns 150.
                if (width < 1)
                {
                    width = 150;
                }

                return width;
            }

            set {
                Add(PropertyName, value);
            }
        }
    }
}
