/*
 * Drags a polyline viewport outline so that its first vertex follows the cursor. Sampler acquires
 * a point with the options built in the constructor and stores it as the insert position. Update
 * then moves the whole polyline by the offset from its current first vertex to that position. The
 * insert position starts at the first vertex, so a first sample at that same point reports no
 * change.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnID3dDataAccess;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    public class ViewportJig : EntityJig
    {
        private Point3d m_ptInsert;
        private JigPromptPointOptions m_jigOptions;

        /// <summary>
        /// Returns the same options object that Sampler passes to AcquirePoint, so changes made
        /// through it, such as added keywords, affect the prompt.
        /// </summary>
        public JigPromptPointOptions JigOptions
        {
            get { return m_jigOptions; }
        }

        public ViewportJig(Polyline vp)
            : base(vp)
        {
            m_jigOptions = new JigPromptPointOptions("\n"+LocalResources.IDS_PlantOrthoView_ViewportInputOpts);
            m_jigOptions.UserInputControls = (UserInputControls.Accept3dCoordinates | UserInputControls.NoZeroResponseAccepted | UserInputControls.NoNegativeResponseAccepted);
            m_jigOptions.BasePoint = Point3d.Origin;
            // With UseBasePoint set, the rubber-band line is drawn from the origin.
            m_jigOptions.UseBasePoint = true;

            m_ptInsert = vp.GetPoint3dAt(0);
        }

        public Point3d Position
        {
            get { return m_ptInsert; }
            // A new value is applied to the outline on the next Update.
            set { m_ptInsert = value; }
        }

        protected override bool Update()
        {
            // The displacement is Position minus vertex 0. For example, vertex 0 at (10,10,0) and
            // Position at (15,12,0) shifts every vertex by (5,2,0). The cast requires the jigged
            // entity to be a Polyline.
            Point3d oldPt = ((Polyline)Entity).GetPoint3dAt(0);
            if (oldPt != Position)
            {
                Entity.TransformBy(Matrix3d.Displacement(Position - oldPt));
            }

            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            SamplerStatus status = SamplerStatus.Cancel;

            PromptPointResult res = prompts.AcquirePoint(m_jigOptions);

            // Keyword and empty input report OK without moving the point; any other non-OK status,
            // such as Cancel, keeps SamplerStatus.Cancel.
            if (res.Status == PromptStatus.Keyword || res.Status == PromptStatus.None)
            {
                status = SamplerStatus.OK;
            }

            if (res.Status == PromptStatus.OK)
            {
                // Returning NoChange for an unmoved cursor skips Update and the redraw.
                if (m_ptInsert == res.Value)
                {
                    return SamplerStatus.NoChange;
                }
                else
                {
                    m_ptInsert = res.Value;
                    status = SamplerStatus.OK;
                }
            }

            return status;
        }
    }
}
