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

        public virtual void Dispose()
        {
        }
    }
}
