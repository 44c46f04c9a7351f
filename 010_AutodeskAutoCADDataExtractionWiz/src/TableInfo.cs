/*
 * Gathers what the width estimate needs for a table built from a DataTable: the title, the
 * DataTable, and metrics taken from a table style. Assigning TableStyle opens the style in the
 * working database and fills in the title and header flags, the text height and text style for
 * each row type, the margins and the row heights all at once. The constructor assigns the style
 * first, so those values exist before the DataTable and title are stored.
 * TableBuilder.ComputeColumnWidths(TableInfo) reads this object.
 */
using System;
using System.Data;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.EditorInput;

using DataTable = System.Data.DataTable;
using DataColumn = System.Data.DataColumn;


namespace Autodesk.AutoCAD.DataExtractionWizard
{
    #region TableInfo
    public class TableInfo
    {
        private String      m_strTitle = "";
        private bool        m_bHasTitleRow = false;
        private bool        m_bHasHeaderRow = false;
        /// <summary>
        /// Id of the table style that the metrics below were read from; the TableStyle property
        /// setter is what keeps them in step with it.
        /// </summary>
        ObjectId            m_tableStyleId;
        private DataTable   m_dataTable;
        private double      m_dRowHeightTitle = 0.0;
        private double      m_dRowHeightHeader = 0.0;
        private double      m_dRowHeightData = 0.0;
        private double      m_dTextHeightTitle = 0.0;
        private double      m_dTextHeightHeader = 0.0;
        private double      m_dTextHeightData = 0.0;
        private double      m_dVerticalMargin = 0.0;
        private double      m_dHorizontalMargin = 0.0;
        private ObjectId    m_textStyleTitleId = new ObjectId();
        private ObjectId    m_textStyleHeaderId = new ObjectId();
        private ObjectId    m_textStyleDataId = new ObjectId();

        //--------- public access ----------------

        public bool HasTitleRow
        {
            get { return m_bHasTitleRow; }
            set { m_bHasTitleRow = value; }
        }
        public bool HasHeaderRow
        {
            get { return m_bHasHeaderRow; }
            set { m_bHasHeaderRow = value; }
        }
        public String Title
        {
            get { return m_strTitle; }
            set { m_strTitle = value; }
        }
        public ObjectId TableStyle
        {
            get { return m_tableStyleId; }
            set 
            {
                // Setting a style overwrites HasTitleRow, HasHeaderRow and the three text heights,
                // so any custom values must be set after this assignment.
                m_tableStyleId = value;
                Database db = HostApplicationServices.WorkingDatabase;

                TransactionManager tm = db.TransactionManager;

                // The style is opened for read through the working database's transaction manager
                // and disposed when the block ends, once every value has been copied out.
                using (TableStyle tableStyle = (TableStyle)tm.GetObject(m_tableStyleId, OpenMode.ForRead))
                {
                    HasTitleRow = !tableStyle.IsTitleSuppressed;
                    HasHeaderRow = !tableStyle.IsHeaderSuppressed;

                    TitleTextHeight = tableStyle.TextHeight(RowType.TitleRow);
                    HeaderTextHeight = tableStyle.TextHeight(RowType.HeaderRow);
                    DataTextHeight = tableStyle.TextHeight(RowType.DataRow);

                    // The margins must be stored before the row heights are computed, because
                    // VerticalPadding is read from m_dVerticalMargin.
                    m_dVerticalMargin = tableStyle.VerticalCellMargin;
                    m_dHorizontalMargin = tableStyle.HorizontalCellMargin;

                    // A row height is the vertical padding plus four thirds of the text height.
                    // For example, a margin of 0.06 and a text height of 0.18 give 0.12 + 0.24 =
                    // 0.36. These heights are computed only here, so later changes to a text
                    // height do not update them.
                    m_dRowHeightTitle = VerticalPadding + (4.0 / 3.0 * TitleTextHeight);
                    m_dRowHeightHeader = VerticalPadding + (4.0 / 3.0 * HeaderTextHeight);
                    m_dRowHeightData = VerticalPadding + (4.0 / 3.0 * DataTextHeight);

                    m_textStyleTitleId = tableStyle.TextStyle(RowType.TitleRow);
                    m_textStyleHeaderId = tableStyle.TextStyle(RowType.HeaderRow);
                    m_textStyleDataId = tableStyle.TextStyle(RowType.DataRow);
                }
            }
        }
        public DataTable DataTable
        {
            get { return m_dataTable; }
            set { m_dataTable = value; }
        }

        public double VerticalMargin
        {
            get { return m_dVerticalMargin; }
        }
        public double HorizontalMargin
        {
            get { return m_dHorizontalMargin; }
        }
        public double VerticalPadding
        {
            // Twice the vertical margin, one above and one below the text.
            get { return 2.0 * VerticalMargin; }
        }
        public double HorizontalPadding
        {
            // Five horizontal margins, the same allowance the other ComputeColumnWidths overloads
            // add to each measured text width.
            get { return 5 * HorizontalMargin; }
        }
        public double TitleTextHeight
        {
            get { return m_dTextHeightTitle; }
            set { m_dTextHeightTitle = value; }
        }
        public double HeaderTextHeight
        {
            get { return m_dTextHeightHeader; }
            set { m_dTextHeightHeader = value; }
        }
        public double DataTextHeight
        {
            get { return m_dTextHeightData; }
            set { m_dTextHeightData = value; }
        }
        public double TitleRowHeight
        {
            get { return m_dRowHeightTitle; }
        }
        public double HeaderRowHeight
        {
            get { return m_dRowHeightHeader; }
        }
        public double DataRowHeight
        {
            get { return m_dRowHeightData; }
        }
        public ObjectId TitleTextStyle
        {
            get { return m_textStyleTitleId; }
        }
        public ObjectId HeaderTextStyle
        {
            get { return m_textStyleHeaderId; }
        }
        public ObjectId DataTextStyle
        {
            get { return m_textStyleDataId; }
        }

        //--------- public intialization ----------------

        public TableInfo(ObjectId tableStyleId, DataTable dt, String strTitle)
        {
            // TableStyle must be assigned first. Its setter reads the style and sets the flags,
            // heights and styles that depend on it; DataTable and Title are plain stores.
            TableStyle = tableStyleId;
            DataTable = dt;
            Title = strTitle;
        }
    }
    #endregion
}
