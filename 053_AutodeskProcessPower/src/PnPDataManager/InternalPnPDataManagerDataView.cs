/*
 * Exposes a PnPDataGridViewControl, supplied once through Initialize, as the data manager's data
 * view. Rows and Columns build new wrapper collections on each access, and those collections read
 * the control's inner grid live. Most other members forward straight to the control. Setting a
 * data source goes through the data manager's main frame instead of the control, and any exception
 * raised there is replaced by a DMDataSoureError exception.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataGrid;

namespace  Autodesk.ProcessPower.PnPDataManager
{    
    internal class InternalPnPDataManagerDataView : PnPDataManagerDataView
    {
        PnPDataGridViewControl m_GridView;

        internal  InternalPnPDataManagerDataView (PnPDataManager dm ) : base(dm)
        {
        }

        /// <summary>
        /// Returns a new collection object on every call. It holds no copy of the rows, so its
        /// count reflects the grid at the moment it is read.
        /// </summary>
        public  override PnPDataGridViewRowCollection Rows
        {
            get
            {
                AssertGridViewAvailable();
                return new InternalPnPDataGridViewRowCollection(DataManager,this);
            }
        }

        public override PnPDataGridViewColumnCollection Columns
        {
            get
            {
                AssertGridViewAvailable();
                return new InternalPnPDataGridViewColumnCollection(DataManager,this);
            }
        }

        public override  bool Filtered
        {
             get {  return m_GridView.Filtered; }
        }

        public override string ViewName
        {
            get { return m_GridView.ViewName; }
        }

        public override bool IsDefaultColumnOrder
        {
            get { return m_GridView.IsCurrentDefaultColumnOrder(m_GridView.ViewName); }
        }        

        /// <summary>
        /// DataManager must be an InternalPnPDataManager. If it is not, the as-cast yields null,
        /// and the resulting exception is also reported as DMDataSoureError.
        /// </summary>
        public override void SetDataGridViewDataSource(string viewName, PnPTable table, PnPDataView view)
        {
            try
            {
                (DataManager as InternalPnPDataManager).MainFrame.SetDataSource(viewName, table, view);
            }
            catch(System.Exception)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMDataSoureError);
            }
        }

        public override void SetDataGridViewDataSource(string viewName, PnPQuery  qry, Autodesk.ProcessPower.DataObjects.PnPRowIdArray rowids)
        {
            try
            {
                (DataManager as InternalPnPDataManager).MainFrame.SetDataSource(viewName, qry, rowids);
            }
            catch (System.Exception)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMDataSoureError);
            }
        }

        /// <summary>
        /// Releases the control's current data source and then resets the grid through Clear.
        /// </summary>
        public override void ResetDataSource()
        {
            m_GridView.DisposeDataSource();
            Clear();
        }

        public override void SelectRows(Autodesk.ProcessPower.DataObjects.PnPRowIdArray rowids)
        {
            m_GridView.SelectRows(rowids);
        }

        public override object GetDataGridDataSource()
        {
            return  m_GridView.GridView.DataSource;
        }

        public override void StartModelessOperation()
        {
            m_GridView.StartModelessOperation();
        }

        public override void EndModelessOperation()
        {
            m_GridView.EndModelessOperation();
        }

        public override void Clear()
        {
            m_GridView.Reset();
        }

        public override void SetIsEditInProgress(bool bEditInProgress)
        {
           m_GridView.SetIsEditInProgress(bEditInProgress);
        }
        
        internal PnPDataGridViewControl GridView
        {
            get { return m_GridView; }
        }       

        /// <summary>
        /// Must run before any member other than the constructor, because until then the forwarding
        /// members dereference a null control.
        /// </summary>
        protected internal void Initialize(PnPDataGridViewControl gridView)
        {
            m_GridView = gridView;
            AssertGridViewAvailable();
        }

        protected void AssertGridViewAvailable()
        {
        }       
    }
}
