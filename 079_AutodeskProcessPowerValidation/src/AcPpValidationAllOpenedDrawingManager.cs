using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.Validation
{
    public sealed class AcPpValidationAllOpenedDrawingManager : IAcPpValidationDrawingManager
    {
        private IList<Database> m_drawings;

        public AcPpValidationAllOpenedDrawingManager()
        {
            m_drawings = new List<Database>();
        }

        /// <summary>
        /// The index is a position in the list from 0 to Count - 1; anything outside throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private Database AcquireDrawing(Int32 dwgInx)
        {
            return m_drawings[dwgInx];
        }

        /// <summary>
        /// Nothing to release: the drawings were already open when added, so closing or disposing
        /// them here would close them under the user.
        /// </summary>
        private void ReleaseDrawing(Int32 dwgInx)
        {
            return;
        }

        public Converter<Int32, Database> AcquireDrawingAction
        {
            get { return AcquireDrawing; }
        }

        public Int32 Count
        {
            get { return m_drawings.Count; }
        }

        public Action<Int32> ReleaseDrawingAction
        {
            get { return ReleaseDrawing; }
        }

        /// <summary>
        /// The drawings are open already, so loading one hands the same database as acquiring it.
        /// </summary>
        public Converter<Int32, Database> LoadDatabaseAction
        {
            get { return AcquireDrawing; }
        }

        /// <summary>
        /// The project drawing of each drawing, by index: the drawing of the current plant project's
        /// parts that lies at the drawing's file; null for a drawing outside the project.
        /// </summary>
        public List<PnPProjectDrawing> ProjectDrawings
        {
            get
            {
                PlantProject plant = PlantProject.OpenProjects.LastOrDefault();
                List<PnPProjectDrawing> projectDrawings = new List<PnPProjectDrawing>();
                if (plant != null)
                {
                    foreach (Project part in plant.ProjectParts)
                    {
                        projectDrawings.AddRange(part.GetPnPDrawingFiles());
                    }
                }
                return m_drawings.Select(db => projectDrawings.FirstOrDefault(pd => !String.IsNullOrEmpty(db.Filename)
                    && String.Equals(Path.GetFullPath(pd.AbsoluteFileName), db.Filename, StringComparison.OrdinalIgnoreCase))).ToList();
            }
        }

        /// <summary>
        /// Drawings are kept in the order added, which fixes each one's index; duplicates are not
        /// rejected.
        /// </summary>
        public void Add(Database drawing)
        {
            m_drawings.Add(drawing);
        }
    }
}
