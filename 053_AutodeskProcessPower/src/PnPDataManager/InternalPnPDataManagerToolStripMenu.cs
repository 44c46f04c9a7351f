/*
 * Pairs an export tool strip with an import tool strip, each wrapped by InternalPnPDMToolStrip,
 * and keeps the import strip placed right after the export strip. Initialize builds both wrappers
 * and subscribes to ButtonNumberChanged on the export items. When buttons or separators are added
 * to or removed from the export strip, the import strip's X is set to the export strip's width
 * while its Y is kept.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower;
using Autodesk.ProcessPower.PnPDataManager;

namespace Autodesk.ProcessPower.PnPDataManager
{    
    public class InternalPnPDataManagerToolStripMenu : PnPDataManagerToolStripMenu
    {        
        InternalPnPDMToolStrip m_exportToolStrip;
        InternalPnPDMToolStrip m_importToolStrip;
        
        internal InternalPnPDataManagerToolStripMenu(PnPDataManager dm) : base(dm)
        {
        }

        public override PnPDMToolStrip ExportToolStrip
        {
            get { return m_exportToolStrip; }
        }

        public override PnPDMToolStrip ImportToolStrip
        {
            get { return m_importToolStrip ; }
        }
        
        protected internal void Initialize(System.Windows.Forms.ToolStrip exportToolStrip, System.Windows.Forms.ToolStrip importToolStrip)
        {
            InternalPnPDMToolStrip PnPexportToolStrip = new InternalPnPDMToolStrip(DataManager);
            PnPexportToolStrip.Initialize(exportToolStrip);
            m_exportToolStrip = PnPexportToolStrip;

            InternalPnPDMToolStrip PnPIimportToolStrip = new InternalPnPDMToolStrip(DataManager);
            PnPIimportToolStrip.Initialize(importToolStrip);
            m_importToolStrip = PnPIimportToolStrip;

            m_exportToolStrip.Items.ButtonNumberChanged += new ButtonNumberChangedEventHandler(OnExportButtonNumberChanged);
        }

        /// <summary>
        /// Uses the export strip's width as the new X of the import strip and keeps the import
        /// strip's Y. For an export strip 120 pixels wide, an import strip at (80, 5) moves to
        /// (120, 5).
        /// </summary>
        protected void OnExportButtonNumberChanged(object sender, System.EventArgs args)
        {
            int toolStripWidth = m_exportToolStrip.Size.Width;
            int toolStripLocationY =  m_importToolStrip.Location.Y;
            
            m_importToolStrip.Location =new System.Drawing.Point(toolStripWidth,toolStripLocationY);

        }

      

    }    
}
