using System.Collections.Specialized;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// A sheet of data to import (a CSV file, an Excel sheet): Prepare reads it, after which the
    /// names of its properties (its columns) are known.
    /// </summary>
    public abstract class PnPImportSource : IDisposable
    {
        private string m_fileName;
        private string m_sheetName;

        protected PnPImportSource(string fileName, string sheetName)
        {
            m_fileName = fileName;
            m_sheetName = sheetName;
        }

        public string FileName
        {
            get { return m_fileName; }
        }

        public string SheetName
        {
            get { return m_sheetName; }
        }

        /// <summary>
        /// Reads the source. With a map, a column the sheet's class map pairs with a class
        /// property goes by the property's name.
        /// </summary>
        public abstract void Prepare(PnPMap map);

        public abstract StringCollection getPropertyNames();

        /// <summary>The rows Prepare read, each a value per property name.</summary>
        protected List<List<string>> Rows { get; } = new List<List<string>>();

        private int m_current = -1;

        /// <summary>Goes back before the first row.</summary>
        public void Reset()
        {
            m_current = -1;
        }

        /// <summary>Moves to the next row; false after the last.</summary>
        public bool Next()
        {
            if (m_current + 1 >= Rows.Count)
                return false;
            m_current++;
            return true;
        }

        /// <summary>The current row's value of a property; null when the sheet lacks it.</summary>
        public string this[string propertyName]
        {
            get
            {
                int index = getPropertyNames().IndexOf(propertyName);
                List<string> row = Rows[m_current];
                return index < 0 || index >= row.Count ? null : row[index];
            }
        }

        public virtual void Dispose()
        {
        }
    }
}
