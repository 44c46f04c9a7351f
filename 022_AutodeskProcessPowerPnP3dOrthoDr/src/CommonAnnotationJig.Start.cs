using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    public abstract partial class CommonAnnotationJig
    {
        /// <summary>
        /// Starts a jig over the annotations: the preview clones (the first one carries the drawing traits), the first
        /// annotation's position and rotation, and with bLeader a leader from the base point to the annotation.
        /// </summary>
        protected CommonAnnotationJig(List<ObjectId> annoIds, Point3d basePt, bool bLeader)
        {
            m_AnnoIds = annoIds;
            m_Ents = new List<Entity>();
            using (OpenCloseTransaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartOpenCloseTransaction())
            {
                foreach (ObjectId annoId in annoIds)
                {
                    if (!(tr.GetObject(annoId, OpenMode.ForRead) is Entity ent))
                        continue;
                    if (m_Ents.Count == 0)
                    {
                        m_Ents.Add((Entity)ent.Clone());
                        BlockReference reference = ent as BlockReference;
                        m_Position = reference != null ? reference.Position : basePt;
                        m_Rotation = reference != null ? reference.Rotation : 0.0;
                    }
                    m_Ents.Add((Entity)ent.Clone());
                }
            }
            LeaderStartPoint = basePt;
            LeaderEndPoint = m_Position;
            if (bLeader)
            {
                m_Leader = new Leader();
                m_Leader.AppendVertex(LeaderStartPoint);
                m_Leader.AppendVertex(LeaderEndPoint);
            }
        }
    }
}
