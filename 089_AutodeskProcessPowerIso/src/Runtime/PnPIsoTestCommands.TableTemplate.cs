using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Generator;

namespace Autodesk.ProcessPower.Iso.Runtime
{
    public partial class PnPIsoTestCommands
    {
        /// <summary>
        /// Makes the table template of the type in the working drawing: the tables the iso
        /// configuration (imperial or metric, beside this assembly) holds for it, placed in the
        /// area. A picked hatch (tableFitArea) is already in the drawing; a picked rectangle's
        /// hatch is added to model space first.
        /// </summary>
        private static void GenerateTableTemplate(TableType tableType, Entity area, Point3d corner1, Point3d corner2, bool unitsIsImperial, bool tableFitArea)
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;

            var controller = new DefaultController();
            controller.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            controller.Config.ConfigFilePath = unitsIsImperial ? "IsoConfig.xml" : "IsoConfigMetric.xml";
            var generator = new TableGenerator(controller);
            controller.Filters.Add(generator);
            controller.Init();
            try
            {
                ObjectId areaId = tableFitArea ? area.ObjectId : Util.AppendToModelSpace(area, db);
                var tables = generator.GenerateTableTemplate(db, areaId, controller.Config.Settings, tableType)?.ToList();
                ed.WriteMessage("\n{0} table template: {1} table(s) in ({2:0.###},{3:0.###})-({4:0.###},{5:0.###})",
                    tableType, tables?.Count ?? 0, corner1.X, corner1.Y, corner2.X, corner2.Y);
            }
            finally
            {
                controller.Terminate();
            }
        }
    }
}
