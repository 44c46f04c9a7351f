/*
 * Mutable holder for one port connection point, keeping its 3D position, its flow direction and a
 * PpObjectId, each readable and writable through a property.
 */
using System.Security;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using System.Data.Common;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    /// <summary>
    /// This class holds a port connection point, including the 
    /// geometric coordinates and the part's direction of flow.
    /// </summary>
    class PointData
    {
        public enum FlowDirection
        {
            /// <summary>
            /// Zero value, so a default FlowDirection or a cast from 0 means unknown.
            /// </summary>
            kUnknown = 0, // UNKNOWN
            /// <summary>
            /// Implicitly 1, with kOut following as 2.
            /// </summary>
            kIn, // IN
            kOut, // OUT
        }; // end enum FlowDirection

        private Point3d m_oPoint;
        private FlowDirection m_nFlowDir;
        private PpObjectId m_oPpObjId;

        /// <summary>
        /// Point stays the default Point3d (origin) and ObjectId its default value; kUnknown is
        /// already the enum default, so setting it only makes the intent explicit.
        /// </summary>
        public PointData()
        {
            m_nFlowDir = FlowDirection.kUnknown;
        }

        public PointData(Point3d oPoint, FlowDirection nFlowDir, PpObjectId oObjId)
        {
            m_oPoint = oPoint;
            m_nFlowDir = nFlowDir;
            m_oPpObjId = oObjId;
        }

        public PpObjectId ObjectId
        {
            get { return m_oPpObjId; }
            set { m_oPpObjId = value; }
        }

        public Point3d Point
        {
            get { return m_oPoint; }
            set { m_oPoint = value; }
        }
        public FlowDirection Direction
        {
            get { return m_nFlowDir; }
            set { m_nFlowDir = value; }
        }
    }
}
