/*
 * Lets the user drag a new text entity to a picked point, so an attribute label can be placed
 * interactively. The three constructors fill in the text's content and look from one of three
 * sources: an existing text, a plain string using the working database's current text style, or
 * ATRData. Sampler stores each point the cursor reports. Update then writes that point to either
 * Position or AlignmentPoint, depending on the justification, and records which one it used. After
 * the drag, callers read DBText, Position and InsertPtType.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.ProjectManagerUI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class AttributeJig : EntityJig
    {

        #region Members
        private DBText m_dbText = null;
        private Point3d m_ptBase = new Point3d(0, 0, 0);
        private Point3d m_ptCurrent = new Point3d(0, 0, 0);
        private JigPromptPointOptions m_jigOpts = null;
        /// <summary>
        /// Set only in Update, so it keeps its default value until the first sample has been
        /// applied.
        /// </summary>
        private InsertionPointType m_insertPtType;
        #endregion

        #region Constructor
        /// <summary>
        /// Copies the content, style, height, oblique angle, width factor and position from the
        /// reference text. The justification is always forced to left/bottom and is not copied.
        /// </summary>
        public AttributeJig(DBText referenceText) : base(new DBText())
        {
            m_jigOpts = new JigPromptPointOptions();
            // All three constructors use the same prompt options: 3D points are accepted, and zero
            // or negative responses are rejected.
            m_jigOpts.UserInputControls = UserInputControls.Accept3dCoordinates |
                                        UserInputControls.NoZeroResponseAccepted |
                                        UserInputControls.NoNegativeResponseAccepted;

            m_dbText = Entity as DBText;
            m_dbText.TextString = referenceText.TextString;
            m_dbText.HorizontalMode = TextHorizontalMode.TextLeft;
            m_dbText.VerticalMode = TextVerticalMode.TextBottom;
            m_dbText.TextStyleId = referenceText.TextStyleId;
            m_dbText.Height = referenceText.Height;
            m_dbText.Oblique = referenceText.Oblique;
            m_dbText.WidthFactor = referenceText.WidthFactor;
            m_dbText.Position = referenceText.Position;
        }

        public AttributeJig(string strAttributeValue) : base(new DBText())
        {
            m_jigOpts = new JigPromptPointOptions();
            m_jigOpts.UserInputControls = UserInputControls.Accept3dCoordinates |
                                        UserInputControls.NoZeroResponseAccepted |
                                        UserInputControls.NoNegativeResponseAccepted;

            m_dbText = Entity as DBText;
            m_dbText.TextString = strAttributeValue;
            m_dbText.HorizontalMode = TextHorizontalMode.TextLeft;
            m_dbText.VerticalMode = TextVerticalMode.TextBottom;
            // Textstyle is the database's current text style, so the label looks like newly typed
            // text.
            m_dbText.TextStyleId = HostApplicationServices.WorkingDatabase.Textstyle;

            Database db = HostApplicationServices.WorkingDatabase;
            Transaction tr = db.TransactionManager.StartTransaction();
            try
            {
                //Open text style record and get the required properties
                TextStyleTableRecord txtStyleTblRcd = tr.GetObject(m_dbText.TextStyleId, OpenMode.ForRead) as TextStyleTableRecord;
                if (txtStyleTblRcd != null)
                {
                    // A style TextSize of 0 means the style has no fixed height, so Dimtxt is used
                    // instead. For example, with TextSize 0 and Dimtxt 2.5, the height becomes
                    // 2.5.
                    m_dbText.Height = txtStyleTblRcd.TextSize == 0 ? db.Dimtxt : txtStyleTblRcd.TextSize;
                    m_dbText.Oblique = txtStyleTblRcd.ObliquingAngle;
                    m_dbText.WidthFactor = txtStyleTblRcd.XScale;
                    txtStyleTblRcd.Dispose();
                }
                else
                {
                    m_dbText.Height = db.Dimtxt;//Default height
                }
                tr.Commit();
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // Runs on every path, so the transaction is disposed even if reading the style
                // throws.
                tr.Dispose();
                tr = null;
            }
        }

        public AttributeJig(ATRData data) : base(new DBText())
        {
            m_jigOpts = new JigPromptPointOptions();
            m_jigOpts.UserInputControls = UserInputControls.Accept3dCoordinates |
                                        UserInputControls.NoZeroResponseAccepted |
                                        UserInputControls.NoNegativeResponseAccepted;

            m_dbText = Entity as DBText;
            m_dbText.TextString = data.DisplayName;
            m_dbText.Height = data.Height;
            m_dbText.TextStyleId = data.TextStyleId;
            m_dbText.HorizontalMode = TextHorizontalMode.TextLeft;
            m_dbText.VerticalMode = TextVerticalMode.TextBottom;
            // Justify is assigned after the two mode lines and sets both alignment modes itself,
            // so the justification from data replaces left/bottom.
            m_dbText.Justify = data.Justify;
        }

        #endregion

        #region Properties
        /// <summary>
        /// The same entity the jig drags. This class never adds it to a database.
        /// </summary>
        public DBText DBText
        {
            get { return m_dbText; }
        }

        /// <summary>
        /// The last point accepted by Sampler. It is the origin until the first sample.
        /// </summary>
        public Point3d Position
        {
            get { return m_ptCurrent; }
        }

        public InsertionPointType InsertPtType
        {
            get { return m_insertPtType; }
        }
        #endregion

        #region Overrides
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            m_jigOpts.Message = "\n" + Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_ISO_ATTRIBUTESETUP_ANNOTMSG;
            PromptPointResult ppr = prompts.AcquirePoint(m_jigOpts);            
            if (ppr.Status == PromptStatus.Cancel)
                return SamplerStatus.Cancel;

            // When the point is unchanged, NoChange tells the jig to skip Update and redraw.
            if (m_ptCurrent == ppr.Value)
            {
                return SamplerStatus.NoChange;
            }
            else
            {
                m_ptCurrent = ppr.Value;                
                return SamplerStatus.OK;
            }                                    
        }

        protected override bool Update()
        {
            // Only base-left text is placed by Position. TextBottom differs from TextBase, so the
            // left/bottom default set by the first two constructors takes the AlignmentPoint
            // branch.
            if (m_dbText.VerticalMode == TextVerticalMode.TextBase && m_dbText.HorizontalMode == TextHorizontalMode.TextLeft)
            {
                m_insertPtType = InsertionPointType.Point;                
                m_dbText.Position = m_ptCurrent;
            }
            //Consider all other alignments as alignmentpoint
            else
            {
                m_insertPtType = InsertionPointType.AlignmentPoint;
                m_dbText.AlignmentPoint = m_ptCurrent;
            }

            // Recomputes the text's geometry from the point just set, so the preview appears where
            // the final text will.
            m_dbText.AdjustAlignment(HostApplicationServices.WorkingDatabase);

            // Returning true makes the jig redraw the entity with the new placement.
            return true;
        }
        #endregion
        
    }
}
