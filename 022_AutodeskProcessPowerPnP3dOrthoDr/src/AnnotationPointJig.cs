using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    /// <summary>
    /// The jig used to get the position of an annotation.
    /// </summary>
    public class AnnotationPointJig : CommonAnnotationJig, IDisposable
    {
        /// <summary>
        /// The current position of the annotation.
        /// </summary>
        private Point3d m_currentPt = Point3d.Origin;

        /// <summary>
        /// The jig options
        /// </summary>
        private JigPromptPointOptions m_jigOptions;

        /// <summary>
        /// Construct a jig used to get the position of a position annotation.
        /// </summary>
        /// <param name="annoIds">The ObjectId's of the annotation blocks to jig</param>
        /// <param name="basePt">The base point from which the leader line will start</param>
        /// <param name="bLeader">If true, allow the user to enable/disable the leader.</param>
        /// <param name="bBOM">If true, allow the user to skip this annotation, use alternate view.</param>
        public AnnotationPointJig(List<ObjectId> annoIds, Point3d basePt, bool bLeader, bool bBOM) : base(annoIds, basePt, bLeader)
        {
            // m_currentPt starts at the annotation position, so Dispose applies an identity
            // displacement if the user never moves the cursor.
            m_currentPt = m_Position;

            m_jigOptions = new JigPromptPointOptions("\n" + LocalResources.IDS_PlantOrthoAnnotate_AnnotationPosition);
            m_jigOptions.Keywords.Add(GlobalKeyWords.Rotate, LocalResources.IDS_PlantOrthoAnnotate_RotateOpts, LocalResources.IDS_PlantOrthoAnnotate_RotateDisplayOpts);
            // Negative and zero responses are rejected, and points may be 3D.
            m_jigOptions.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.NoNegativeResponseAccepted | UserInputControls.NoZeroResponseAccepted;
            m_jigOptions.Cursor |= CursorType.RubberBand;
            // The rubber band is drawn from the leader base point, not from the annotation
            // position.
            m_jigOptions.BasePoint = basePt;
            m_jigOptions.UseBasePoint = true;

            // Only the leader keyword that matches the current state is offered, so it works as a
            // toggle.
            if (bLeader)
            {
                m_jigOptions.Keywords.Add(GlobalKeyWords.DisableLeader, LocalResources.IDS_PlantOrthoAnnotate_DisableLeaderOpts, LocalResources.IDS_PlantOrthoAnnotate_DisableLeaderDisplayOpts);
            }
            else
            {
                m_jigOptions.Keywords.Add(GlobalKeyWords.EnableLeader, LocalResources.IDS_PlantOrthoAnnotate_EnableLeaderOpts, LocalResources.IDS_PlantOrthoAnnotate_EnableLeaderDisplayOpts);
            }

            // Skip and ChangeView appear only for BOM annotations.
            if (bBOM)
            {
                m_jigOptions.Keywords.Add(GlobalKeyWords.Skip, LocalResources.IDS_PlantOrthoAnnotate_SkipOpts, LocalResources.IDS_PlantOrthoAnnotate_SkipDisplayOpts);
                m_jigOptions.Keywords.Add(GlobalKeyWords.ChangeView, LocalResources.IDS_PlantOrthoAnnotate_ChangeViewOpts, LocalResources.IDS_PlantOrthoAnnotate_ChangeViewDisplayOpts);
            }
        }

        /// <summary>
        /// Performs a jigging user prompt for an annotation point.
        /// </summary>
        /// <param name="prompts">The JigPrompts object provided by AutoCAD</param>
        /// <returns>The SamplerStatus</returns>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            SamplerStatus sRetVal = SamplerStatus.Cancel;

            PromptPointResult ppr = prompts.AcquirePoint(m_jigOptions);
            // A keyword or empty input returns OK without moving anything; the caller reads the
            // result and decides what to do.
            if (ppr.Status == PromptStatus.Keyword || ppr.Status == PromptStatus.None)
            {
                sRetVal = SamplerStatus.OK;
            }
            else if (ppr.Status == PromptStatus.OK)
            {
                // An unchanged point gives NoChange so the preview isn't redrawn.
                if (m_currentPt == ppr.Value)
                {
                    sRetVal = SamplerStatus.NoChange;
                }
                else
                {
                    sRetVal = SamplerStatus.OK;
                    // Each move applies only the change since the last sample; going from (10,0)
                    // to (12,3) displaces by (2,3).
                    TransformBy(Matrix3d.Displacement(ppr.Value - m_currentPt));
                    m_currentPt = ppr.Value;
                }
            }

            return sRetVal;
        }

        /// <summary>
        /// Dispose the references
        /// </summary>
        public void Dispose()
        {
            // Finish gets the total displacement from the start position, undoing the incremental
            // moves of the preview: from (0,0) to (12,3) it applies (12,3).
            Finish(Matrix3d.Displacement(m_currentPt - m_Position));
        }
    }
}
