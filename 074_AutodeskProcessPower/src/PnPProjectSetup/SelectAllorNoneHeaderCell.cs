/*
 * Lays out a header control with a caption row above a select / all / separator / none row, and
 * passes left clicks on the all and none labels to an ICheckAllorNoneCellsInCheckBoxColumn. The
 * constructor computes a fixed size from the label sizes and positions the labels.
 * SetSizeForHeaderCell applies that size, and ICheckAllorNone must be set before either label is
 * clicked.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class SelectAllorNoneHeaderCell : UserControl
    {
        private ICheckAllorNoneCellsInCheckBoxColumn m_ICheckAllorNone;

        private int m_iHeaderCellWidth;
        private int m_iHeaderCellHeight;

        private IContainer components = null;
        private Label m_labelValidate;
        private Label m_labelSelect;
        private Label m_labelAll;
        private Label m_labelSeparator;
        private Label m_labelNone;

        public SelectAllorNoneHeaderCell()
        {
            InitializeComponent();

            // Width is the combined width of the second row, and height adds 8 pixels of padding.
            // Example: widths 40, 20, 10 and 30 give 100, so a 50-wide caption is centered at x =
            // (100 - 50) / 2 = 25.
            m_iHeaderCellWidth  = m_labelSelect.Size.Width + m_labelAll.Size.Width + m_labelSeparator.Size.Width + m_labelNone.Size.Width;
            m_iHeaderCellHeight = m_labelValidate.Size.Height + m_labelSelect.Size.Height + 8;

            Point pointValidate = new Point((m_iHeaderCellWidth - m_labelValidate.Size.Width) / 2, 0);
            m_labelValidate.Location = pointValidate;
            // The second row starts at x 0 below the caption, and each label is placed at the
            // right edge of the one before it.
            Point pointSelect = new Point(0, m_labelValidate.Size.Height);
            m_labelSelect.Location = pointSelect;
            Point pointAll = new Point(m_labelSelect.Location.X + m_labelSelect.Size.Width, m_labelSelect.Location.Y);
            m_labelAll.Location = pointAll;
            Point pointSeparator = new Point(m_labelAll.Location.X + m_labelAll.Size.Width, m_labelAll.Location.Y);
            m_labelSeparator.Location = pointSeparator;
            Point pointNone = new Point(m_labelSeparator.Location.X + m_labelSeparator.Size.Width, m_labelSeparator.Location.Y);
            m_labelNone.Location = pointNone;
        }

        /// <summary>
        /// The size is computed in the constructor but applied only here, so a caller must call
        /// this to give the control that size.
        /// </summary>
        public void SetSizeForHeaderCell()
        {
            this.Size = new System.Drawing.Size(m_iHeaderCellWidth, m_iHeaderCellHeight);
        }
        #region Properties
        public ICheckAllorNoneCellsInCheckBoxColumn ICheckAllorNone
        {
            set { m_ICheckAllorNone = value; }
        }

        /// <summary>
        /// A disabled label raises no MouseClick, so these setters switch each action off or on.
        /// </summary>
        public bool ClickAllEnabled
        {
            set { m_labelAll.Enabled = value; }
        }
        public bool ClickNoneEnabled
        {
            set { m_labelNone.Enabled = value; }
        }
        #endregion
        #region EventHandlers
        /// <summary>
        /// Only the left button acts, and the call goes through m_ICheckAllorNone, which therefore
        /// must be assigned first.
        /// </summary>
        private void m_labelAll_MouseClick(object sender, MouseEventArgs e)
        {
            if (MouseButtons.Left == e.Button)
                m_ICheckAllorNone.CheckAllCellsInCheckBoxColumn();
        }

        private void m_labelNone_MouseClick(object sender, MouseEventArgs e)
        {
            if (MouseButtons.Left == e.Button)
                m_ICheckAllorNone.UncheckAllCellsInCheckBoxColumn();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectAllorNoneHeaderCell));
            this.m_labelValidate = new Label();
            this.m_labelSelect = new Label();
            this.m_labelAll = new Label();
            this.m_labelSeparator = new Label();
            this.m_labelNone = new Label();
            this.SuspendLayout();
            // 
            // m_labelValidate
            // 
            resources.ApplyResources(this.m_labelValidate, "m_labelValidate");
            this.m_labelValidate.Name = "m_labelValidate";
            // 
            // m_labelSelect
            // 
            resources.ApplyResources(this.m_labelSelect, "m_labelSelect");
            this.m_labelSelect.Name = "m_labelSelect";
            // 
            // m_labelAll
            // 
            resources.ApplyResources(this.m_labelAll, "m_labelAll");
            this.m_labelAll.Cursor = Cursors.Hand;
            this.m_labelAll.ForeColor = Color.Blue;
            this.m_labelAll.Name = "m_labelAll";
            this.m_labelAll.MouseClick += new MouseEventHandler(this.m_labelAll_MouseClick);
            // 
            // m_labelSeparator
            // 
            resources.ApplyResources(this.m_labelSeparator, "m_labelSeparator");
            this.m_labelSeparator.Name = "m_labelSeparator";
            // 
            // m_labelNone
            // 
            resources.ApplyResources(this.m_labelNone, "m_labelNone");
            this.m_labelNone.Cursor = Cursors.Hand;
            this.m_labelNone.ForeColor = Color.Blue;
            this.m_labelNone.Name = "m_labelNone";
            this.m_labelNone.MouseClick += new MouseEventHandler(this.m_labelNone_MouseClick);
            // 
            // SelectAllorNoneHeaderCell
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.m_labelNone);
            this.Controls.Add(this.m_labelSeparator);
            this.Controls.Add(this.m_labelAll);
            this.Controls.Add(this.m_labelSelect);
            this.Controls.Add(this.m_labelValidate);
            this.Name = "SelectAllorNoneHeaderCell";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
