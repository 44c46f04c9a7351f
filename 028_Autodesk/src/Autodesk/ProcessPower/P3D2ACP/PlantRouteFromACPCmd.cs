/*
 * Stores a connector position, a connector direction and a string-to-string property map for a
 * command object. It builds a temporary continue cap in two steps, first the symbol and then the
 * part, passing results back through pointer out-parameters, and its disposal pattern releases
 * nothing of its own.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.P3dRouting;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PnP3dUtilities;
using Autodesk.ProcessPower.PnPRoutingServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnP3dComponentLoader;
using Autodesk.ProcessPower.PlantDataCore;
using Autodesk.ProcessPower.PnPRoute;


namespace Autodesk.ProcessPower.P3D2ACP
{
    internal partial class PlantRouteFromACPCmd : IDisposable
    {
        private Autodesk.AutoCAD.Geometry.Point3d m_connectorPosition;
        private Autodesk.AutoCAD.Geometry.Vector3d m_connectorDirection;
        private Dictionary<string, string> m_AcpProps;

        public PlantRouteFromACPCmd()
        {
        }

        private void InitializeState()
        {
        }

        /// <summary>
        /// The U1 marshalling makes the bool cross to native code as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool CreateTempContinueCap(AcDbObjectId* symbolId, AcDbObjectId* assetId, int* rowId)
        {
            // The symbol must be created first because the part step receives the same symbolId
            // pointer; if it fails, false is returned and the part step never runs.
            if (!CreateTempContinueCapSymbol(symbolId))
                return false;
            return CreateTempContinueCapPart(symbolId, assetId, rowId);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            // KeepAlive keeps this instance reachable until both calls above have returned.
            GC.KeepAlive(this);
        }

    }
}
