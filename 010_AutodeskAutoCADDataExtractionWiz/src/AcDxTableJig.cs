/*
 * Lets the user drag a table entity to an insertion point and then adds it to the drawing.
 * PlaceTable hands the jig to the active editor's Drag. Drag repeatedly calls Sampler, which reads
 * the cursor point into m_ptInsert, and Update, which copies that point onto the table's Position.
 * Once the drag returns, the caller uses Append to add the table to the current space of the
 * working database inside a transaction of its own.
 */
using System;
using System.Data;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.EditorInput;

using DataTable = System.Data.DataTable;
using DataColumn = System.Data.DataColumn;


namespace Autodesk.AutoCAD.DataExtractionWizard
{
    #region AcDx Jig
    /// <summary>
    /// AcDxTableJig class - handles placement of AcDxTable.
    /// </summary>
    public class AcDxTableJig : EntityJig
    {
        /// <summary>
        /// Last sampled point: Sampler writes it and Update copies it to the table through
        /// Position, so the table follows the cursor.
        /// </summary>
        private Point3d                      m_ptInsert;
        private JigPromptPointOptions        m_jigOptions; 

        //---------- Public Interfaces
 
        public AcDxTableJig(Table table) : base(table)
        {
            m_jigOptions                        = new JigPromptPointOptions();
            m_jigOptions.Message                = LocalResources.GetString("Prompt.InsertionPoint"); 
            // A null response is allowed, so the prompt can end without a picked point. Negative
            // and zero replies are refused, 3D coordinates are taken, and ortho mode constrains
            // the point.
            m_jigOptions.UserInputControls      = ((UserInputControls.Accept3dCoordinates | 
                                                    UserInputControls.NoNegativeResponseAccepted |
                                                    UserInputControls.NoZeroResponseAccepted) | 
                                                    UserInputControls.NullResponseAccepted |
                                                    UserInputControls.GovernedByOrthoMode);
        }
        public Point3d Position 
        {
            get { return m_ptInsert;  }
            set { m_ptInsert = value; }
        }

        // Called for each sampling that changes.
        //
        protected override bool Update()
        {
            ((Table)Entity).Position = Position;
            
            return true;
        }

        // Dragger implementation
        //
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            PromptPointResult getPtResult   = prompts.AcquirePoint(m_jigOptions); 
            if (getPtResult.Status          == PromptStatus.OK)
            {
                // Returning NoChange when the cursor has not moved lets the drag loop skip a
                // redundant Update and redraw.
                if (m_ptInsert              == getPtResult.Value)
                {
                    return SamplerStatus.NoChange;
                }
                else
                {
                    m_ptInsert              = getPtResult.Value;
                }
            }
            // A status other than OK leaves m_ptInsert unchanged and still reports OK to the drag
            // loop.
            return SamplerStatus.OK;
        }
 
        // Runs the Jig, called by placement function
        //
        public PromptResult PlaceTable()
        {
            // Drag runs the Sampler/Update loop until the prompt ends; the returned status tells
            // the caller whether a point was accepted before it calls Append.
            return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(this);
        }
 
        // Appends the jigged entity to the database.
        //
        public ObjectId Append()
        {
            return Append(Entity);
        }
 
        // Appends an entity to the current space of the working database.
        //
        public ObjectId Append(Entity ent)
        {
            // Starts as an id built from a zero pointer. It is returned as is when the entity
            // already has an ObjectId, so an entity that is already in a database is not appended
            // a second time.
            ObjectId objId = new ObjectId(System.IntPtr.Zero);
            
            if (ent.ObjectId.IsNull)
            {
                Database        database        = HostApplicationServices.WorkingDatabase;  
                TransactionManager tm = HostApplicationServices.WorkingDatabase.TransactionManager;

                using (Transaction transaction  = tm.StartTransaction())
                {
                    // The current space is opened for write. AddNewlyCreatedDBObject must follow
                    // AppendEntity so that the transaction takes charge of the new entity, and
                    // Commit keeps both changes; without the commit the append is rolled back when
                    // the transaction is disposed.
                    BlockTableRecord curSpace   = (BlockTableRecord)tm.GetObject(database.CurrentSpaceId, OpenMode.ForWrite, false);
                    objId                       = curSpace.AppendEntity(ent);       
                    tm.AddNewlyCreatedDBObject(ent, true); 
                    transaction.Commit();
                }
            }
            
            return objId;
        }
    }
    #endregion
}
