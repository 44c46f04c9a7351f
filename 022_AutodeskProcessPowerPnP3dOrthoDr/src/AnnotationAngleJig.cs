using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    /// <summary>
    /// An angle jig for annotations.
    /// </summary>
    public class AnnotationAngleJig : CommonAnnotationJig, IDisposable
    {
        /// <summary>
        /// The current rotation angle.
        /// </summary>
        private double m_currentAngle;

        /// <summary>
        /// The jig options
        /// </summary>
        private JigPromptAngleOptions m_jigOptions;

        /// <summary>
        /// Construct a new instance of AnnotationAngleJig.
        /// </summary>
        /// <param name="annoIds">The annotation blocks ObjectIds</param>
        /// <param name="basePt">The base point to which the leader lines start</param>
        /// <param name="bLeader">if true, allow the user to enable or disable the leader.</param>
        public AnnotationAngleJig(List<ObjectId> annoIds, Point3d basePt, bool bLeader) : base(annoIds, basePt, bLeader)
        {
            m_currentAngle = m_Rotation;
            m_jigOptions = new JigPromptAngleOptions("\n" + LocalResources.IDS_PlantOrthoAnnotate_RotatePrompt);
            // An empty reply is accepted, which returns OK and leaves the angle as it is.
            m_jigOptions.UserInputControls = UserInputControls.NullResponseAccepted;
            m_jigOptions.Cursor |= CursorType.RubberBand;
            // The rubber band and the rotation both pivot on the annotation position.
            m_jigOptions.BasePoint = m_Position;
            m_jigOptions.UseBasePoint = true;
            // The default is the current rotation in radians, so pressing Enter keeps the angle.
            m_jigOptions.DefaultValue = m_Rotation;
        }

        /// <summary>
        /// Performs a jigging prompt for the angle of an annotation.
        /// </summary>
        /// <param name="prompts">The JigPrompts object provided by AutoCAD</param>
        /// <returns>A SamplerStatus</returns>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            SamplerStatus sRetVal = SamplerStatus.Cancel;

            PromptDoubleResult pdr = prompts.AcquireAngle(m_jigOptions);
            if (pdr.Status == PromptStatus.None)
            {
                sRetVal = SamplerStatus.OK;
            }
            else if (pdr.Status == PromptStatus.OK)
            {
                if (m_currentAngle == pdr.Value)
                {
                    sRetVal = SamplerStatus.NoChange;
                }
                else
                {
                    sRetVal = SamplerStatus.OK;
                    // The rotation is the change since the last sample about the Z axis; going
                    // from 0.5 to 0.8 rad rotates by 0.3 rad.
                    TransformBy(Matrix3d.Rotation(pdr.Value - m_currentAngle, Vector3d.ZAxis, m_Position));
                    m_currentAngle = pdr.Value;
                }
            }

            return sRetVal;
        }

        /// <summary>
        /// Dispose the references
        /// </summary>
        public void Dispose()
        {
            // The net rotation is measured from the original angle: turning from 0.5 to 1.2 rad
            // gives 0.7 rad, and the blocks are rotated once by that amount.
            Finish(Matrix3d.Rotation(m_currentAngle - m_Rotation, Vector3d.ZAxis, m_Position));
        }
    }
}
