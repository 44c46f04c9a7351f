using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Generator;
using Autodesk.ProcessPower.Iso.IO;
using Autodesk.ProcessPower.Iso.Solver;

namespace Autodesk.ProcessPower.Iso
{
    /// <summary>
    ///  Utility to find the draw extents of the model.
    /// </summary>
    public class DrawAreaUtils : IDrawAreaUtils
    {
        /// <summary>
        /// Returns all Table Extents from the Iso Model. 
        /// </summary>
        /// <param name="model"> Iso Model</param>
        /// <returns> All Table extents from the iso model.</returns>
        public List<Extents3d> GetAllTablesExtents(IsoModel model)
        {
            // A null model throws before anything is cloned or any solver setting is changed.
            if (model == null)
                throw new ArgumentNullException();

            // Don't screw with the actual model.
            IsoModel clone = model.Clone();

            // Grab the DataSolver.
            DataSolver solver = (DataSolver)model.Controller.Filters.Find(
                (f) => { return (f is DataSolver); });

            // The solver is taken from the live model's controller, so the flag and indexing
            // changes below affect the shared instance, not a copy.
            if (solver == null)
                throw new InvalidOperationException();

            // Disable spool numbering.
            solver.AssignSpoolNumbers = false;

            //Handle Indexing
            var indexMap =
                 TurnOffContinuousIndexing(solver.Controller.Config.Settings);

            // Solve DataList for model
            clone = solver.ProcessIsoModel(clone);

            // Enable spool numbering.
            solver.AssignSpoolNumbers = true;

            // Call TableGenerator to get Tables.
            TableGenerator tableGenerator = new TableGenerator(clone.Controller);

            // Init, process and Terminate must run in this order for the generator to produce
            // tables on the clone.
            tableGenerator.Init();
            clone = tableGenerator.ProcessIsoModel(clone);
            tableGenerator.Terminate();

            // Indexing is restored only after table generation, and only when aggregated lists
            // existed; an exception before here leaves spool numbering off and indexing changed.
            if (indexMap != null)
                ResetContinuousIndexing(solver.Controller.Config.Settings,
                    indexMap);

            // The list starts empty and is filled by VerifyTableHeights; it stays empty if no
            // table is produced.
            var myTables = new List<Extents3d>();
            ReportWriter rw = new ReportWriter(clone.Controller);

            rw.VerifyTableHeights(clone, myTables);
            return myTables;
        }

        /// <summary>
        /// Finds the iso title block table extents that best contains the iso model draw extents.
        /// </summary>
        /// <param name="model"> Iso model.</param>
        /// <param name="minNDa">ND CAD minimum point</param>
        /// <param name="maxNDa">ND CAD maximal point</param>
        /// <param name="tabextents">The list of possible table extents.</param>
        /// <returns>Iso Table Extents that best fits the ND CAD draw area, if possible. Null, otherwise</returns>
        public Extents3d? FindExtents(IsoModel model, Point2d minNDa, Point2d maxNDa, List<Extents3d> tabextents)
        {
            // Only title block areas of type Table are candidates; other area kinds are ignored.
            var tableAreas = model.View.TitleBlockArea.TableAreas.Where((a) => { return a.AreaType == AreaType.Table; });
            Extents3d? e = null;
            // The first table that fits an area touching the draw area wins; order of tabextents
            // decides ties.
            foreach (var table in tabextents)
            {
                IsoTitleBlockArea resultarea = null;
                foreach (var area in tableAreas)
                {
                    // A table belongs to an area only when both its corners lie inside that area,
                    // edges included.
                    if (table.MinPoint.X >= area.Origin[0] && table.MinPoint.X <= (area.Origin[0] + area.Width) &&
                        table.MinPoint.Y >= area.Origin[1] && table.MinPoint.Y <= (area.Origin[1] + area.Height) &&
                        table.MaxPoint.X >= area.Origin[0] && table.MaxPoint.X <= (area.Origin[0] + area.Width) &&
                        table.MaxPoint.Y >= area.Origin[1] && table.MaxPoint.Y <= (area.Origin[1] + area.Height))
                    {
                        resultarea = area;
                        break;
                    }

                }
                if (resultarea != null)
                {
                    // The area qualifies if its lower-left, lower-right or upper-right corner lies
                    // in the draw area, or the whole area does; the upper-left corner alone is not
                    // tested.
                    if ((resultarea.Origin[0] >= minNDa.X && resultarea.Origin[0] <= maxNDa.X &&
                        resultarea.Origin[1] >= minNDa.Y && resultarea.Origin[1] <= maxNDa.Y)
                        ||
                        (resultarea.Origin[0] + resultarea.Width >= minNDa.X && resultarea.Origin[0] + resultarea.Width <= maxNDa.X &&
                        resultarea.Origin[1] >= minNDa.Y && resultarea.Origin[1] <= maxNDa.Y)
                        ||
                        (resultarea.Origin[0] + resultarea.Width >= minNDa.X && resultarea.Origin[0] + resultarea.Width <= maxNDa.X &&
                        resultarea.Origin[1] + resultarea.Height >= minNDa.Y && resultarea.Origin[1] + resultarea.Height <= maxNDa.Y)
                        ||
                        (resultarea.Origin[0] >= minNDa.X && resultarea.Origin[0] + resultarea.Width <= maxNDa.X &&
                        resultarea.Origin[1] >= minNDa.Y && resultarea.Origin[1] + resultarea.Height <= maxNDa.Y))
                    {

                        e = table;
                        break;
                    }
                }
            }

            // Returns null when the list is empty or no table fits an area that overlaps the draw
            // area.
            return e;
        }

        /// <summary>
        /// Method to turn off continuous indexing for aggregated lists
        /// </summary>
        public static Dictionary<string, bool> TurnOffContinuousIndexing(IsoConfigDefinition config)
        {
            // Maps list name to its prior ContinuousIndexing value so ResetContinuousIndexing can
            // restore it; duplicate list names make Add throw.
            var retVal = new Dictionary<string, bool>();

            var dataConfig = config.Data;
            // Returns null, not an empty map, when there are no aggregated lists; callers must
            // check before resetting.
            if (dataConfig.AggregatedLists == null)
                return null;

            foreach (IsoDataListConfig dlc in dataConfig.AggregatedLists)
            {
                retVal.Add(dlc.Name, dlc.Index.ContinuousIndexing);
                dlc.Index.ContinuousIndexing = false;
            }

            return retVal;
        }

        /// <summary>
        /// Method to reset continuous indexing property to previous value
        /// </summary>
        public static void ResetContinuousIndexing(IsoConfigDefinition config, Dictionary<string, bool> indexMap)
        {
            var dataConfig = config.Data;
            if (dataConfig.AggregatedLists == null)
                return;

            if (indexMap == null)
                return;

            // Lists not named in the map keep their current setting.
            if (indexMap.Count > 0)
            {
                foreach (var key in dataConfig.AggregatedLists)
                {
                    if (indexMap.ContainsKey(key.Name))
                        key.Index.ContinuousIndexing = indexMap[key.Name];
                }
            }
        }
    }
}
