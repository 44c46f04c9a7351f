/*
 * Registers the plug-in's commands with AutoCAD, while Initialize and Terminate do nothing.
 * LocateAnnotation, queued by the drop target, delegates to DataManager, and LaunchAssignTag runs
 * DataManager.LaunchAssignTag in the application context.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PnIdDataManager;


namespace Autodesk.ProcessPower.PnIDDataManager
{
    #region LifeCycle

    public class PnIDDataManagerApplication : IExtensionApplication
    {
        #region Constructors
        public PnIDDataManagerApplication()
        {
        }
        #endregion

        #region IExtensionApplication Members

        void Autodesk.AutoCAD.Runtime.IExtensionApplication.Initialize()
        {
        }

        void Autodesk.AutoCAD.Runtime.IExtensionApplication.Terminate()
        {
        }


        /// <summary>
        /// Group PnIDDataGrid, with the same global and local name; NoBlockEditor makes the command
        /// unavailable in the block editor.
        /// </summary>
        [CommandMethod("PnIDDataGrid", "LocateAnnotation", "LocateAnnotation", CommandFlags.NoBlockEditor)]

        public static void LocateAnnotationCommand()
        {
            Autodesk.ProcessPower.PnIdDataManager.DataManager.LocateAnnotationCommand();
        }

        /// <summary>
        /// UsePickSet lets the command see objects selected before it starts, and NoHistory keeps
        /// it out of the repeat-last-command history.
        /// </summary>
        [CommandMethod("PnIDDataGrid", "LaunchAssignTag", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.NoHistory | CommandFlags.NoBlockEditor)]

        public static void LaunchAssignTag()
        {
            DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            // The callback runs in the application context rather than inside this document
            // command, and it is skipped if there is no document manager.
            if (docs != null)
                docs.ExecuteInApplicationContext(Autodesk.ProcessPower.PnIdDataManager.DataManager.LaunchAssignTag, null);
        }


        #endregion
    }
    #endregion
}
