using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    /// <summary>
    /// The base class for the position and angle jigs used to place annotations.
    /// </summary>
    public abstract partial class CommonAnnotationJig : DrawJig
    {
        /// <summary>
        /// The ObjectIds of the annotation block references.
        /// </summary>
        protected List<ObjectId> m_AnnoIds;

        /// <summary>
        /// A list of annotation entity clones, without attributes.
        /// </summary>
        protected List<Entity> m_Ents;

        /// <summary>
        /// The current position of the annotation
        /// </summary>
        protected Point3d m_Position;

        /// <summary>
        /// The current rotation of the annotation, in radians.
        /// </summary>
        protected double m_Rotation;

        /// <summary>
        /// The annotation leader
        /// </summary>
        protected Leader m_Leader;

        /// <summary>
        /// Should this annotation be skipped?
        /// </summary>
        public bool Skip { get; set; }

        /// <summary>
        /// The starting point of the leader, or top of the annotation.
        /// </summary>
        public Point3d LeaderStartPoint { get; set; }

        /// <summary>
        /// The end point of the leader line.
        /// </summary>
        public Point3d LeaderEndPoint { get; set; }

        /// <summary>
        /// Draw the annotations using the WorldDraw method.
        /// </summary>
        /// <param name="wd">The WorldDraw object</param>
        /// <returns>true if we were able to draw, false otherwise</returns>
        protected override bool WorldDraw(WorldDraw wd)
        {
            // Any single entity that fails to draw makes the whole call return false, but drawing
            // carries on for the rest.
            bool bRetVal = true;

            // The first clone in m_Ents is never drawn itself; it only supplies the sub-entity
            // traits (color, layer, linetype, weight, material) applied to everything drawn after
            // it.
            bool first = true;
            foreach (Entity ent in m_Ents)
            {
                if (first)
                {
                    wd.SubEntityTraits.Color = (short)ent.ColorIndex;
                    wd.SubEntityTraits.Layer = ent.LayerId;
                    wd.SubEntityTraits.LineType = ent.LinetypeId;
                    wd.SubEntityTraits.LineTypeScale = ent.LinetypeScale;
                    wd.SubEntityTraits.LineWeight = ent.LineWeight;
                    wd.SubEntityTraits.Material = ent.MaterialId;
                    wd.SubEntityTraits.TrueColor = ent.EntityColor;

                    first = false;
                }
                else
                {
                    // Only clones after the first reach here, so the list must hold the trait
                    // source first and then the drawable parts.
                    if (!ent.WorldDraw(wd))
                    {
                        bRetVal = false;
                    }
                }
            }
            ///
            /// Draw the leader if there is one
            ///
            if (m_Leader != null)
            {
                // The leader is drawn with whatever traits the first clone set.
                if (!m_Leader.WorldDraw(wd))
                {
                    bRetVal = false;
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Draw the annotations using the ViewportDraw method.
        /// </summary>
        /// <param name="vd"></param>
        protected override void ViewportDraw(ViewportDraw vd)
        {
            // ViewportDraw skips the first clone too, keeping it in step with WorldDraw.
            bool first = true;
            foreach (Entity ent in m_Ents)
            {
                if (first)
                {
                    first = false;
                    continue;
                }
                ent.ViewportDraw(vd);
            }
            if (m_Leader != null)
            {
                m_Leader.ViewportDraw(vd);
            }

        }

        /// <summary>
        /// Performs the specified transformation on the annotation blocks and leader.
        /// </summary>
        /// <param name="mat">The transformation matrix to apply</param>
        protected void TransformBy(Matrix3d mat)
        {
            // This moves only the preview clones; the database annotations stay put until Finish
            // applies the net matrix once.
            foreach (Entity ent in m_Ents)
            {
                ent.TransformBy(mat);
            }
            if (m_Leader != null)
            {
                // Only the leader's end point follows the transform, so the start stays fixed at
                // the base point while the label moves or turns.
                LeaderEndPoint = LeaderEndPoint.TransformBy(mat);

                try
                {
                    // Vertex 1 is the end; a leader with a single vertex gets the end appended
                    // rather than set.
                    if (m_Leader.NumVertices > 1)
                    {
                        m_Leader.SetVertexAt(1, LeaderEndPoint);
                    }
                    else
                    {
                        // Any exception from editing the vertex is swallowed, so a failed leader
                        // update never stops the preview.
                        m_Leader.AppendVertex(LeaderEndPoint);
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Finish the jig, erasing or positioning the annotations as necessary.  Also disposes the cloned entities.
        /// </summary>
        /// <param name="mat">The final transformation matrix, if any.</param>
        protected void Finish(Matrix3d mat)
        {
            // The transaction is opened on the active document's database, so the annotation ids
            // must belong to that drawing.
            using (OpenCloseTransaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartOpenCloseTransaction())
            {
                foreach (ObjectId annoId in m_AnnoIds)
                {
                    Entity ent = tr.GetObject(annoId, OpenMode.ForWrite) as Entity;
                    // Ids that don't open as an Entity are passed over.
                    if (ent != null)
                    {
                        if (Skip)
                        {
                            // A skipped annotation is erased and the matrix is ignored.
                            ent.Erase();
                        }
                        else
                        {
                            // The original blocks are shown again and moved in a single step by
                            // the accumulated matrix.
                            ent.Visible = true;
                            ent.TransformBy(mat);
                        }
                    }
                }
                tr.Commit();
            }
            // The clones and leader are disposed only after the commit, and never added to the
            // database.
            foreach (Entity ent in m_Ents)
            {
                ent.Dispose();
            }
            if (m_Leader != null)
            {
                m_Leader.Dispose();
            }
        }
    }
}
