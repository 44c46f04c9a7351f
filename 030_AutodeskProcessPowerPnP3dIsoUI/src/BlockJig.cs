/*
 * Drags a block reference so that its insertion point follows the cursor at a fixed uniform scale.
 * Sampler stores each picked point, and Update moves and rescales the entity to that point. After
 * the drag, InsertionPoint and GetEntity give the final point and the reference.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using Autodesk.ProcessPower.PnP3dIsoUI.Properties;


namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class BlockJig : EntityJig
    {
        private Point3d m_ptInsert;
        public Point3d InsertionPoint
        {
            get { return m_ptInsert; }
        }
        private JigPromptPointOptions m_jigOptions;
        private double m_scale = 1.0;

        public BlockJig(BlockReference br, double scale) : base(br)
        {
            m_jigOptions = new JigPromptPointOptions("\n" + Resources.IDS_ISO_NORTH_ARROW_JIG_PROMPT);
            // 3D coordinates are accepted, and zero or negative responses are refused. This single
            // prompt is reused on every sample.
            m_jigOptions.UserInputControls =
                UserInputControls.Accept3dCoordinates |
                UserInputControls.NoZeroResponseAccepted |
                UserInputControls.NoNegativeResponseAccepted;
            m_scale = scale;
        }

        public BlockReference GetEntity()
        {
            return Entity as BlockReference;
        }

        protected override bool Update()
        {
            try
            {
                var br = this.Entity as BlockReference;
                if (br == null)
                {
                    return false;
                }

                br.Position = m_ptInsert;

                // The same scale goes on all three axes and is reapplied on every update. Any
                // exception while setting position or scale reports the update as failed.
                br.ScaleFactors = new Scale3d(m_scale);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            // Any result other than OK ends the drag with Cancel. An unchanged point still reports
            // OK, so Update runs again.
            var status = SamplerStatus.Cancel;

            var res = prompts.AcquirePoint(m_jigOptions);

            // If a point has been entered we update our position
            if (res.Status == PromptStatus.OK)
            {
                m_ptInsert = res.Value;
                status = SamplerStatus.OK;
            }

            return status;
        }
    }
}
