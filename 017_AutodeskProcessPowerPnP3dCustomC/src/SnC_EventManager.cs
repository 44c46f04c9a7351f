/*
 * Holds the spec-and-catalog event hub and a small value record. SnCManager keeps the main window
 * and declares no-op virtual RaiseEvent, AddHandler and RemoveHandler, so a subclass that does not
 * override them ignores these calls. SpecAndCatalogManager backs them with one multicast event, so
 * handlers added through AddHandler all run, in the order added, on each RaiseEvent.
 */
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnP3dPlantProject.PartDataManager;
using System.ComponentModel.Design;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class AdditionalData
    {
        public string PropValue { get; set; }
        public bool IsCustomer { get; set; }
    }


    public abstract class SnCManager
    {
        protected System.Windows.Window m_MainWindow;
        /// <summary>
        /// Read-only view of the window; only subclasses can set it, as SpecAndCatalogManager's
        /// constructor does.
        /// </summary>
        public System.Windows.Window MainWindow { get { return m_MainWindow; } }
        public virtual void RaiseEvent(
            object sender,
            SpecAndCatalog_EventArgs e)
        {
        }

        public virtual void AddHandler(SpecAndCatalog_EventHandler eh)
        {

        }
        public virtual void RemoveHandler(SpecAndCatalog_EventHandler eh)
        {

        }
        protected SnCManager()
        {
        }
    }

    public class SpecAndCatalogManager : SnCManager
    {
        public SpecAndCatalogManager(System.Windows.Window MainWindow)
        {
            m_MainWindow = MainWindow;
        }
        public event SpecAndCatalog_EventHandler SpecAndCatalog_Event;

        public override void RaiseEvent(
            object sender,
            SpecAndCatalog_EventArgs e)
        {

            // With no subscribers the event is null, so raising it then does nothing instead of
            // throwing.
            if (SpecAndCatalog_Event != null)
            {

                SpecAndCatalog_Event(sender, e);
            }
        }

        public override void AddHandler(SpecAndCatalog_EventHandler eh)
        {
            SpecAndCatalog_Event += eh;
        }
        public override void RemoveHandler(SpecAndCatalog_EventHandler eh)
        {
            // Removing a handler that was never added leaves the event unchanged.
            SpecAndCatalog_Event -= eh;
        }

    }
}
