using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Iso.Data;
using Table = Autodesk.AutoCAD.DatabaseServices.Table;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class ISOUIUtils
    {
        /// <summary>
        /// Takes the drawing's tables that stand in the table area into it as tables of the type (the title block
        /// configurator's reset): direction becomes the flow direction of the first of them; left as it was when the
        /// area holds none.
        /// </summary>
        public static void GenerateTables(Database db, TableType type, TableArea area, ref TableDirection direction)
        {
            if (db == null || area == null)
                return;
            var rect = area.TableAreaData.m_AreaRec;
            double minX = System.Math.Min(rect.LowerLeft.X, rect.UpperRight.X), maxX = System.Math.Max(rect.LowerLeft.X, rect.UpperRight.X);
            double minY = System.Math.Min(rect.LowerLeft.Y, rect.UpperRight.Y), maxY = System.Math.Max(rect.LowerLeft.Y, rect.UpperRight.Y);
            var tableIds = new List<ObjectId>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
                foreach (ObjectId id in ms)
                {
                    if (tr.GetObject(id, OpenMode.ForRead) is Table table && table.Position.X >= minX && table.Position.X <= maxX
                        && table.Position.Y >= minY && table.Position.Y <= maxY)
                        tableIds.Add(id);
                }
                tr.Commit();
            }
            if (tableIds.Count == 0)
                return;
            UpdateTables(db, tableIds, type, area, out TableDirection found);
            direction = found;
        }
    }
}
