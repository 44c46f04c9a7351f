using System.Collections.Generic;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>What the project setup's iso pages (074) ask of a template and of sizes.</summary>
    public partial class ISOUIUtils
    {
        /// <summary>
        /// The table types an iso template's model space holds: tables tagged with their type and table areas tagged
        /// with the types they take (each type once, in the order met).
        /// </summary>
        public static List<TableType> GetExportableTableTypes(Database db)
        {
            List<TableType> types = new List<TableType>();
            using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                foreach (ObjectId id in btr)
                {
                    Entity entity = trans.GetObject(id, OpenMode.ForRead) as Entity;
                    if (entity == null)
                        continue;
                    try
                    {
                        TableType type;
                        List<TableType> areaTypes;
                        if (entity is Autodesk.AutoCAD.DatabaseServices.Table && GetTableDataFromXData(entity.XData, out type) && !types.Contains(type))
                            types.Add(type);
                        else if (entity is Hatch && GetTableAreaDataFromXData(entity.XData, out areaTypes) && areaTypes != null)
                            types.AddRange(areaTypes.FindAll(t => !types.Contains(t)));
                    }
                    catch (System.ArgumentException)
                    {
                        // a type name this version doesn't know
                    }
                }
            }
            return types;
        }

        /// <summary>A size as the project's units show it: imperial in feet and inches (1'-2 1/2"), else the number.</summary>
        public static string ConvertSizeFromDoubleToUserUnits(double value, ProjectUnitsType units)
        {
            if (double.IsNaN(value))
                return string.Empty;
            if (units == ProjectUnitsType.Imperial)
                return Converter.DistanceToString(value, DistanceUnitFormat.Architectural, -1);
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
