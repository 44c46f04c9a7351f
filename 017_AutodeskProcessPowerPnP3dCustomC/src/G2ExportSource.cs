using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.ProjectManager; //For Log
using System;
using System.Collections.Generic; //For List<>
using System.Collections.Specialized; //For StringCollection
using System.Data;
using System.Linq;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Reads a data table one row at a time for export; the cursor starts at -1, so Next must be
    /// called before the indexers read anything.
    /// </summary>
    public class G2ExportSource : PnPExportSource, IDisposable
    {
       
        /// <summary>
        /// Property names are copied from the constructor's collection, so later changes to that
        /// collection are not seen here.
        /// </summary>
        protected List<string> m_propertyNames;
        /// <summary>
        /// Each inner list holds one table row as strings, in column order, taken once at
        /// construction.
        /// </summary>
        protected List<List<string>> m_rows;
        protected List<int> m_hiddenCols;
        protected string m_pnpid;
        
        //Counter that indexes datatable
        protected int m_counter;

        //Data table where source data is stored
        protected DataTable m_dataTable;

        //Source data sheet name
        protected string m_sheetName;

        //ExcelDataSource Target Name
        protected string m_targetName;

        #region Properties
        /// <summary>
        /// Return Column description for Connectors
        /// </summary>
        public Dictionary<string, ExportViewColumnDsc> ColumnDscs { get; set; }

        /// <summary>
        /// Counts the names passed to the constructor, which may differ from the table's column
        /// count.
        /// </summary>
        public int NumProperties
        {
            get { return m_propertyNames.Count; }//number of properties stored in Spreadsheet
        }

        public string SheetName
        {
            get
            {
                return m_sheetName;
            }
        }

        /// <summary>
        /// This auto property is separate from the table the indexers and Next read, so setting it
        /// does not change what is iterated.
        /// </summary>
        public System.Data.DataTable DataTable
        {
            get;
            set;
        }

        public bool IsFlag
        {
            get;
            set;
        }
        #endregion

        #region Indexors
        /// <summary>
        /// Indexor to access values from datatable in spreadsheed corresponding to exported spec data
        /// </summary>
        /// <param name="propname">'human readable' property name</param>
        /// <returns>val from spreadsheet corresponding to current counter and propname</returns>
        public string this[string propname]
        {
            get
            {
                // With the cursor still at -1, or past the last row, this throws before the try
                // block is reached.
                DataRow row = m_dataTable.Rows[m_counter];
                try
                {
                    // A missing column name throws inside the try and is turned into an empty
                    // string, the same as a null cell.
                    if (!row.IsNull(propname))
                        return row[propname].ToString();
                }
                catch
                { 
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Indexor to access values from datatable in spreadsheed corresponding to exported spec data
        /// </summary>
        /// <param name="index">column number</param>
        /// <returns>val from spreadsheet corresponding to current counter and propname</returns>
        public string this[int index]
        {
            get
            {
                // The same cursor rule applies here; an index out of column range returns an empty
                // string rather than throwing.
                DataRow row = m_dataTable.Rows[m_counter];
                try
                {
                    if (!row.IsNull(index))
                        return row[index].ToString();
                }
                catch
                {
                }
                return string.Empty;
            }
        }
        #endregion

        #region Interface Methods
        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Close datatable, release memory
        /// </summary>
        public void Close()
        {
            // After this, the indexers and Next throw because the table reference is gone; the
            // copied rows and names stay.
            m_dataTable = null;
        }

        /// <summary>
        /// Not supported by this source.
        /// </summary>
        /// <returns>Always null</returns>
        public StringCollection GetLine()
        {
            return null;
        }

        /// <summary>
        /// Fetch 'human readbale' property names used in spreadsheet
        /// </summary>
        /// <returns>property names</returns>
        public List<string> GetPropertyNames()
        {
            return m_propertyNames;
        }

        /// <summary>
        /// Fetch rows used in spreadsheet
        /// </summary>
        /// <returns>property names</returns>
        public List<List<string>> GetRows()
        {
            return m_rows;
        }

        public bool IsColumnLine(ref int emptyLines)
        {
            return false;
        }

        public bool IsReadOnly(string colname)
        {
            // Columns marked hidden count as read-only; a column with no description is never
            // read-only.
            return ColumnDscs.Keys.Contains(colname) && ColumnDscs[colname].IsHidden;
        }

        /// <summary>
        /// Move onto next part stored in spreadsheet
        /// </summary>
        /// <returns>True or False depending on success of operation</returns>
        public bool Next()
        {

            // The first call only moves the cursor from -1 to row 0; an empty table falls through
            // and returns false.
            if (m_counter == -1 && m_dataTable.Rows.Count > 0)
            {
                m_counter = 0;
                return true;
            }
            // Calls after the end keep incrementing the cursor and keep returning false.
            m_counter++;//iterate counter
            if (m_counter < m_dataTable.Rows.Count) //don't need to handle for partType since it data has already been sorted
            {
                //Parsing successdful
                return true;
            }
            return false;
        }

        /// <summary>
        /// Placeholder 
        /// </summary>
        /// <param name="map"></param>
        public void Prepare(PnPMap map)
        {
        }
        #endregion

        #region Public Methods
        //Constructor when sending in a datatable
        public G2ExportSource(string SheetName, StringCollection Propnames, System.Data.DataTable dt, bool bIsFlag = false)
        {
            m_sheetName = SheetName;
            m_propertyNames = new List<string>();
            m_rows = new List<List<string>>();

            // A null or empty name collection leaves the property name list empty.
            if (Propnames != null && Propnames.Count > 0)
            {
                foreach (string str in Propnames)
                {
                    m_propertyNames.Add(str);
                }
            }

            m_dataTable = dt;

            // A null table leaves the rows empty, but Next and the indexers will then throw.
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // create a new empty list in the list
                    List<string> l = new List<string>();
                    // create a new empty collection for the items in the row

                    foreach (DataColumn column in dt.Columns)
                    {
                        // DBNull cells become empty strings through ToString.
                        l.Add(row[column].ToString());
                    }
                    m_rows.Add(l);
                }
            }

            //Reset counter
            m_counter = -1;

            // Descriptions start empty and are filled in by the caller.
            ColumnDscs = new Dictionary<string, ExportViewColumnDsc>();

            IsFlag = bIsFlag;
        }
        #endregion
    }
}
