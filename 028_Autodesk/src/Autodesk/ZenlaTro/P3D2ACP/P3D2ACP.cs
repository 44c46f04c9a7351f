    /*
     * Defines two internal command classes on ConnectorCmds that add only a disposal pattern: each
     * public Dispose override calls Dispose(true), which runs the class's private cleanup step,
     * and then suppresses finalization.
     */
    using System;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.AutoCAD.Internal.PlatformServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.Interop;
    using Autodesk.AutoCAD.Interop.Common;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.ZenlaTro.AcPp3dSystemInterface;
    using Autodesk.ZenlaTro.PartsRepositoryManager;
    using Autodesk.ZenlaTro.ProjectManager;
    using Autodesk.ZenlaTro.PnPGraph;
    using Autodesk.ZenlaTro.P3DPipePlantSync;
    using Autodesk.ZenlaTro.PnPIDDataClient;
    using acPDB = Autodesk.ZenlaTro.PlantDataAccess.NETInterface.PlantDbConstants;

namespace Autodesk.ZenlaTro.P3D2ACP
{
    internal class PlantEditACPCmd : ConnectorCmds, IDisposable
    {
        public PlantEditACPCmd()
        {
        }

        private void cleanup()
        {
        }

        /// <summary>
        /// Virtual so subclasses can extend disposal; cleanup runs only when the argument is true,
        /// which is what the public Dispose passes.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                cleanup();
        }

        /// <summary>
        /// Sealed, so derived classes change disposal through Dispose(bool) instead of replacing
        /// this entry point.
        /// </summary>
        public sealed override void Dispose()
        {
            Dispose(true);
            // Called after cleanup so the runtime skips finalizing an object that has already been
            // disposed.
            GC.SuppressFinalize(this);
        }
    }

    internal class PlantInsertACPCmd : ConnectorCmds, IDisposable
    {
        public PlantInsertACPCmd()
        {
        }

        private void cleanup()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                cleanup();
        }

        /// <summary>
        /// Same order as in the edit command: cleanup through Dispose(true) first, then
        /// finalization is suppressed.
        /// </summary>
        public sealed override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
