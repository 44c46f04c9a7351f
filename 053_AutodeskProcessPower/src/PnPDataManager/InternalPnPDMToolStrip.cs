/*
 * Wraps a Windows Forms ToolStrip so the data manager can expose it through the PnPDMToolStrip
 * API. Initialize stores the strip and builds an item collection wrapper from the items already on
 * it. After that, Location and Size read and write the strip directly, and Items returns that
 * wrapper.
 */
using System.Drawing ;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower;
using Autodesk.ProcessPower.PnPDataManager;


namespace Autodesk.ProcessPower.PnPDataManager
{    
     internal class InternalPnPDMToolStrip : PnPDMToolStrip
    {        
        System.Windows.Forms.ToolStrip m_toolStrip;
        PnPDMToolStripItemCollection m_items;
                
        internal InternalPnPDMToolStrip (PnPDataManager dm) : base(dm)
        {
        }

        /// <summary>
        /// Must run before any other member is used, because until then Items returns null and
        /// Location or Size dereference a null strip.
        /// </summary>
        protected internal void Initialize(System.Windows.Forms.ToolStrip toolStrip)
        {
            m_toolStrip = toolStrip;
            InternalPnPDMToolStripItemCollection PnPItemCollection = 
                                    new InternalPnPDMToolStripItemCollection(DataManager);
            PnPItemCollection.Initialize(toolStrip.Items);
            m_items =  PnPItemCollection;
        }

        public override PnPDMToolStripItemCollection Items
        {
            get { return m_items; }
        }

        public override System.Drawing.Point Location
        {
            get { return m_toolStrip.Location; }

            set { m_toolStrip.Location = value;}
        }

        public override System.Drawing.Size  Size
        {
            get {return m_toolStrip.Size; }
            set {m_toolStrip.Size = value; }
        }
    }
}
