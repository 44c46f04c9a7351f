using System;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Windows;
using Autodesk.Internal.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnPDataManager;
namespace Autodesk.ProcessPower.DataGrid
{
    /// <summary>
    /// Represents a data set that can be exported.
    /// </summary>
    public abstract class ExportDataSet
    {
        private string m_objName;
        private string m_sheetName;    //Excel Sheet or CSV File Name
        private string m_filter;

        public abstract PnPDataView DataView { get; }

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="sheetName">Sheet or file name</param>
        /// <param name="objName">PnP object to export</param>
        /// <param name="filter">Filter to apply to the data</param>
        internal ExportDataSet( string sheetName, string objName, string filter )
        {
            m_sheetName = sheetName;
            m_objName = objName;
            m_filter  = filter;
        }

        /// <summary>
        /// Excel sheet or CSV file name to export this data set to.
        /// </summary>
        public string SheetName
        {
            get { return m_sheetName; }
            set { m_sheetName = value; }
        }

        /// <summary>
        /// Object or model name exported in this data set.
        /// </summary>
        public string ObjectName
        {
            get { return m_objName; }
            set { m_objName = value; }
        }

        /// <summary>
        /// Filter applied to the exported data.
        /// </summary>
        public string Filter
        {
            get { return m_filter; }
        }
    }


    /// <summary>
    /// Represents an export data set of an object inside a DLM.
    /// </summary>
    public class ExportObjectDataSet:ExportDataSet
    {
        private DataLinksManager m_dlm;
        private bool m_projectView; // false drawing view, true project view
          

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="sheetName">Sheet, file name to export this data set to</param>
        /// <param name="objectName">The object name being exported (e.g. /EQUIPMENT)</param>
        /// <param name="dlm">The DLM that the object belongs to</param>
        /// <param name="bProjectView">Project view flag</param>
        /// <param name="filter">Filter used</param>
        public ExportObjectDataSet( string sheetName, 
                                    string objectName,
                                    DataLinksManager dlm, 
                                    bool bProjectView,
                                    string filter):base(sheetName, objectName, filter)
        {
            m_dlm = dlm;
            m_projectView = bProjectView;
        }

        /// <summary>
        /// Indicates wether the class was exported in project view
        /// </summary>
        public bool IsProjectView
        {
            get { return m_projectView; }
            set { m_projectView = value; }
        }

        /// <summary>
        /// The DLM that the object belongs to.
        /// </summary>
        public DataLinksManager DLManager
        {
            get { return m_dlm; }
        }

        /// <summary>
        /// Data view that represents the object being exported.
        /// </summary>
        public override PnPDataView DataView
        {
            get
            {
                // The view is rebuilt on every read, so each access queries the database again and
                // reflects the current drawing.
                PnPDatabase db = DLManager.GetPnPDatabase();
                PnPTable table = db.Tables[ObjectName];
                // Drawing view limits the table to rows selected in the working drawing, while
                // project view queries every row in the project.
                if (!IsProjectView)
                {
                    PnPRowIdArray arr = null;
                    // Line groups are matched by exact, case-sensitive name and collected through
                    // their own helper instead of the plain row selection.
                    if ((ObjectName == "PipeLineGroup") || (ObjectName == "SignalLineGroup"))
                    {
                        arr = Utils.CollectLineGroupsInDrawing(HostApplicationServices.WorkingDatabase, DLManager, ObjectName);
                    }
                    else
                    {
                        arr = Utils.SelectTableRows(HostApplicationServices.WorkingDatabase, DLManager, table.Name);
                    }
                    // The row id array restricts the view to the rows found in the drawing; the
                    // filter is applied on top of that subset.
                    return new PnPDataView(table, Filter, arr);
                }
                else
                {
                    // Project view builds its query from the table definition, so no row id array
                    // is passed.
                    PnPQueryDefinition qd = AcPpDataGrid.MakeProjectViewQueryDefinition(table);
                    return new PnPDataView(new PnPQuery(db, qd), Filter);
                }
            }
        }       
    }


    /// <summary>
    /// Represents an export data set of a report.
    /// </summary>
    public class ReportDataSet:ExportDataSet
    {
        private Project m_project;
        private string m_filename;
         
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="sheetName">Excel Sheet or CSV name to export the report to</param>
        /// <param name="objectName">The report name</param>
        /// <param name="prj">The project that the report belongs to</param>
        /// <param name="fname">The report file name</param>
        /// <param name="filter">Filter used</param>
        public ReportDataSet( string sheetName, 
                              string objectName,  
                              Project prj,
                              string fname,
                              string filter):base(sheetName, objectName, filter)
        {
            m_project = prj;
            m_filename = fname;
        }

        /// <summary>
        /// Report file name
        /// </summary>
        public string Filename 
        {
            get { return m_filename; }
            set { m_filename = value; }
        }

        /// <summary>
        /// The project object that the report belongs to.
        /// </summary>
        public Project Project
        {
            get { return m_project; }
        }

        /// <summary>
        /// Data view that represents the report being exported.
        /// </summary>
        public override PnPDataView DataView
        {
            get
            {
                // The report view is rebuilt from the project and report file on every read.
                return AcPpDataGrid.MakeReportDataView(Project, Filename, Filter);
            }
        }
    }


    /// <summary>
    /// Represents an export data set that is build using a DataGridView object.
    /// </summary>
    public class CustomDataSet : ExportDataSet
    {
        private PnPDataManager.PnPDataManager m_dm;
        private PnPTagInfo                         m_tag;

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="sheetName">Sheet or file name to export the data set to</param>
        /// <param name="objectName">The internal object name</param>
        /// <param name="dm">The DataGrid data manager</param>
        /// <param name="tag">The node being exported</param>
        /// <param name="filter">Filter used</param>
        
        public CustomDataSet(string sheetName, 
                             string objectName, 
                             PnPDataManager.PnPDataManager dm, 
                             PnPTagInfo tag,
                             string filter)
            :base(sheetName, objectName, filter)
        {
            m_dm = dm;
            m_tag = tag;
        }

        /// <summary>
        /// The DataGrid data manager
        /// </summary>
        public PnPDataManager.PnPDataManager DataManager
        {
            get { return m_dm; }
        }

        /// <summary>
        /// The node tag associated with this data set
        /// </summary>
        PnPTagInfo TagInfo
        {
            get { return m_tag; }
        }

        /// <summary>
        /// Data view that represents the grid being exported.
        /// </summary>
        public override PnPDataView DataView
        {
            get
            {
                // The grid view for this node is requested through an event, so whichever handler
                // answers supplies the view.
                PnPDataManager.PnPDataManagerDataViewForTreeNodeNeededEventArgs e =
                        new PnPDataManager.PnPDataManagerDataViewForTreeNodeNeededEventArgs(
                                                                        DataManager,
                                                                        TagInfo);
                // When no handler sets a view, DataView stays null and null is returned to the
                // caller.
                DataManager.DMTreeView.FireDataViewForTreeNodeNeeded(e);
                // The filter is only applied when a view was supplied, because a null view has
                // nothing to filter.
                if (e.DataView != null)
                {
                    e.DataView.Filter = Filter;
                }
                return e.DataView;
            }
        }
    }


}
