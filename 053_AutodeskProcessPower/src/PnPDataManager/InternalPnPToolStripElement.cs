/*
 * Wraps Windows Forms tool strip items for the data manager in three forms: a generic item
 * exposing Text and Name, a button that also exposes enabled state, check state and tooltip, and a
 * separator. Each wrapper is constructed with the data manager and bound to its form item by a
 * later Initialize call. The button forwards the form Click as its own Clicked event only after
 * IntializeEventHandler has been called.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower;
using Autodesk.ProcessPower.PnPDataManager;

namespace Autodesk.ProcessPower.PnPDataManager
{   
    public class InternalPnPDMToolStripItem : PnPDMToolStripItem
    {       
        System.Windows.Forms.ToolStripItem m_item;

        protected internal InternalPnPDMToolStripItem(PnPDataManager dm) : base(dm)
        {
        }         

        /// <summary>
        /// Must run before Text or Name is used, because both read the stored item.
        /// </summary>
        protected internal virtual void Initialize(System.Windows.Forms.ToolStripItem  item)
        {
            m_item = item;
        }      

        public  override string Text
        {
            get { return m_item.Text; }
            set { m_item.Text = value;}
        }

        public override string Name
        {
            get { return m_item.Name; }
            set { m_item.Name = value; }
        }
    }

    public class InternalPnPDMToolStripButton : PnPDMToolStripButton
    {
        System.Windows.Forms.ToolStripButton m_button;

        internal InternalPnPDMToolStripButton(PnPDataManager dm) : base(dm)
        {
        }      

        /// <summary>
        /// Accepts the base ToolStripItem type but casts it, so passing an item that is not a
        /// button throws InvalidCastException here.
        /// </summary>
        protected internal void Initialize(System.Windows.Forms.ToolStripItem item )
        {
            m_button = (System.Windows.Forms.ToolStripButton)item;
        }

        /// <summary>
        /// Adds a new Click handler on each call, so calling it twice raises Clicked twice for a
        /// single click.
        /// </summary>
        internal void IntializeEventHandler()
        {
            m_button.Click += new System.EventHandler(button_Click);
        }

        public override bool Enable
        {
            get { return m_button.Enabled; }
            set { m_button.Enabled = value; }
        }

        public override bool Checked
        {
            get { return m_button.Checked; }
            set { m_button.Checked = value; }
        }

        public override bool CheckOnClick
        {
            get { return m_button.CheckOnClick; }
            set { m_button.CheckOnClick = value; }
        }

        public override string Text
        {
            get { return m_button.Text; }
             set { m_button.Text = value;}
        }

        public override string Name
        {
            get { return m_button.Name; }
            set { m_button.Name = value; }
        }

        public override string ToolTipText
        { 
            get { return m_button.ToolTipText; }
            set { m_button.ToolTipText = value; }
        }

        /// <summary>
        /// Turns the form click into the API's Clicked event and passes the data manager in the
        /// event arguments.
        /// </summary>
        private void button_Click(object sender, System.EventArgs e)
        {
           FireClicked(new PnPDMToolStripEventArgs(DataManager));
        }
    }

    internal class InternalPnPDMToolStripSeparator : PnPDMToolStripSeparator
    {
        System.Windows.Forms.ToolStripSeparator m_separator;

        internal InternalPnPDMToolStripSeparator(PnPDataManager dm) : base(dm)
        {
        }

        protected internal void Initialize(System.Windows.Forms.ToolStripSeparator separator)
        {
            m_separator = separator;
        }

        /// <summary>
        /// Always reads as empty and ignores writes, whatever text the underlying separator holds.
        /// Name below behaves the same way, whatever name the separator was given.
        /// </summary>
        public override string Text
        {
            get { return string.Empty; }
            set { ; }
        }

        public override string Name
        {
            get { return string.Empty; }
            set { ; }
        }
    }

}
