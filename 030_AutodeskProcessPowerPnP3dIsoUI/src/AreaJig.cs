/*
 * Drags a flat, filled four-point Solid as a rectangle from a fixed start point to the cursor, for
 * one of three area kinds that pick its color and prompt. Sampler reads the cursor into the corner
 * field, and Update rebuilds the Solid's vertices from start and corner. Degenerate rectangles are
 * skipped, so the Solid keeps its last drawn shape. After the drag, CornerPoint gives the last
 * accepted corner.
 */
#pragma warning disable CA1031 // Do not catch general exception types
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnP3dIsoUI.Properties;
using Autodesk.ProcessPower.PnPIsoFilters;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class AreaJig : EntityJig
    {
        private JigPromptPointOptions m_jigOptions;
        private ISOUIUtils.AreaType m_areaType = ISOUIUtils.AreaType.DrawArea;
        private Point3d m_startPt;

        private Point3d m_cornerPt;
        public Point3d CornerPoint 
        {
            get { return m_cornerPt; }
        }

        public AreaJig(Solid area, ISOUIUtils.AreaType type, Point3d startPt) : base(area)
        {
            // A +Z normal and zero thickness keep the Solid flat in the drawing's XY plane.
            area.Normal = new Vector3d(0.0, 0.0, 1.0);
            area.Thickness = 0.0;
            // An area type other than these three keeps the Solid's existing color.
            if (type == ISOUIUtils.AreaType.DrawArea)
                area.Color = Color.FromRgb(100, 255, 100);
            else if (type == ISOUIUtils.AreaType.NoDrawArea)
                area.Color = Color.FromRgb(255, 0, 0);
            else if (type == ISOUIUtils.AreaType.TableArea)
                area.Color = Color.FromRgb(0, 0, 255);
            m_areaType = type;
            m_startPt = startPt;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            var status = SamplerStatus.Cancel;

            // Both branches return NoChange when the cursor sits exactly on the start point. Any
            // other status, such as a cancel or a keyword, leaves the corner unchanged but still
            // reports OK. An area type outside both branches yields Cancel.
            if (m_areaType == ISOUIUtils.AreaType.DrawArea)
            {
                m_jigOptions = new JigPromptPointOptions("\n" + Resources.IDS_ISO_DRAWAREAD_SELECT_OTHER_CORNER);

                var res = prompts.AcquirePoint(m_jigOptions);
                if (res.Status == PromptStatus.OK)
                {
                    if (res.Value == m_startPt)
                        return SamplerStatus.NoChange;
                    m_cornerPt = res.Value;
                }
                status = SamplerStatus.OK;
            }
            else if (m_areaType == ISOUIUtils.AreaType.NoDrawArea ||
                     m_areaType == ISOUIUtils.AreaType.TableArea)
            {
                m_jigOptions = new JigPromptPointOptions("\n" + Resources.IDS_SELECT_OTHER_CORNER_WITH_KEYWORDS);
                // Global names Undo and eXit, with U and X capitalized as shortcut letters, let
                // the caller tell the choices apart whatever the localized display text is.
                m_jigOptions.Keywords.Add("Undo", Resources.IDS_ISO_COMMAND_UNDO, Resources.IDS_ISO_COMMAND_UNDO);
                m_jigOptions.Keywords.Add("eXit", Resources.IDS_ISO_COMMAND_EXIT, Resources.IDS_ISO_COMMAND_EXIT);

                var res = prompts.AcquirePoint(m_jigOptions);
                if (res.Status == PromptStatus.OK)
                {
                    if (res.Value == m_startPt)
                        return SamplerStatus.NoChange;
                    m_cornerPt = res.Value;
                }
                status = SamplerStatus.OK;
            }

            return status;
        }

        protected override bool Update()
        {
            Solid area = this.Entity as Solid;
            if (area == null)
            {
                return false;
            }

            // Skips the rebuild while no corner has been sampled, since the field starts at the
            // origin. It also skips when start and corner share an X or a Y, which would give zero
            // width or height. For example, start (2,3) and corner (5,3) leave the Solid as it
            // was.
            if (m_cornerPt == Point3d.Origin || m_startPt == m_cornerPt || m_startPt.X == m_cornerPt.X || m_startPt.Y == m_cornerPt.Y)
                return true;

            Point3dCollection vertexCorners = ISOUIUtils.SetVetextPts(m_startPt, m_cornerPt);

            // The last two collected corners are swapped when stored, to fit the zig-zag order in
            // which a Solid's four points are filled.
            area.SetPointAt(0, vertexCorners[0]);
            area.SetPointAt(1, vertexCorners[1]);
            area.SetPointAt(2, vertexCorners[3]);
            area.SetPointAt(3, vertexCorners[2]);

            return true;
        }
    }
}
