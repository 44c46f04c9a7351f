using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDObjects;

namespace PnID_AutoPLANT
{
    /// <summary>
    /// The log depths PnIDImport.Instruments passes to WriteLog: Info starts a step (depth 1, as the other steps' headers),
    /// Error takes the default depth (one below the step), as the other steps' item errors.
    /// </summary>
    public static class LogLevel
    {
        public const int Info = 1;
        public const int Error = -1;
    }

    // Members the PnIDImport partial files call that none of them holds.
    public partial class PnIDImport
    {
        /// <summary>Writes the mapped properties of a new row (one no existing part was merged into).</summary>
        public int SetProperties(int rowId, AutoPlantEntity ent, Section.PropertiesMapping secMapping, Section.PropertiesMapping dscMapping)
        {
            return SetProperties(rowId, ent, secMapping, dscMapping, false);
        }

        /// <summary>Assigns the annotation style to the classes that name it, in the section (every section when null).</summary>
        private void UpdateStyleInClasses(Section sec, string annoName)
        {
            if (sec == null)
            {
                UpdateStyleInClasses((string)null, annoName);
                return;
            }
            PnPDatabase dbpp = PlantPnIDProject.DataLinksManager.GetPnPDatabase();
            foreach (Section.ClassDsc dsc in sec.Classes)
            {
                if (!string.IsNullOrEmpty(dsc.Name) && !string.IsNullOrEmpty(annoName) && dbpp.Tables.Contains(dsc.Name)
                    && string.Compare(dsc.AnnotationStyle, annoName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    dbpp.Tables[dsc.Name].SetTableAttribute("AnnotationStyleName", annoName, "PnPAnnotation");
                }
            }
        }

        public string MakeUniqueBlockName(string name, BlockTable bt)
        {
            return MakeUniqueBlockName(name, bt, null);
        }

        /// <summary>
        /// The extents of the block's entities (merged into blockExt) and the block's origin; false when the block has
        /// no entity with extents.
        /// </summary>
        public bool CalculateBlockExtents(ObjectId blockId, ref Extents3d blockExt, out Point3d origin)
        {
            origin = Point3d.Origin;
            bool found = false;
            using (Transaction tr = blockId.Database.TransactionManager.StartOpenCloseTransaction())
            {
                BlockTableRecord block = (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead);
                origin = block.Origin;
                foreach (ObjectId id in block)
                {
                    Entity ent = tr.GetObject(id, OpenMode.ForRead) as Entity;
                    if (ent == null || ent is AttributeDefinition)
                        continue;
                    try
                    {
                        Extents3d ext = ent.GeometricExtents;
                        if (found)
                            blockExt.AddExtents(ext);
                        else
                            blockExt = ext;
                        found = true;
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                    }
                }
                tr.Commit();
            }
            return found;
        }

        /// <summary>
        /// Takes the entity's extents into ext (an ext still at its default is replaced); false when the entity has none, or
        /// when they are a point and bAllowZeroExt is false.
        /// </summary>
        private bool CalculateExtents(Entity ent, ref Extents3d ext, bool bAllowZeroExt = false)
        {
            Extents3d entExt;
            try
            {
                entExt = ent.GeometricExtents;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                return false;
            }
            if (!bAllowZeroExt && entExt.MinPoint.IsEqualTo(entExt.MaxPoint))
                return false;
            if (ext.Equals(new Extents3d()))
                ext = entExt;
            else
                ext.AddExtents(entExt);
            return true;
        }

        /// <summary>Puts the actuator on the control valve body; false when either is no asset.</summary>
        public bool ConnectActuator(ObjectId valveId, ObjectId actuatorId, string valveClassName)
        {
            try
            {
                using (Transaction tr = valveId.Database.TransactionManager.StartTransaction())
                {
                    Asset body = tr.GetObject(valveId, OpenMode.ForRead) as Asset;
                    Asset actuator = tr.GetObject(actuatorId, OpenMode.ForWrite) as Asset;
                    if (body == null || actuator == null)
                        return false;
                    AssetUtil.AlignControlValveBodyAndActuator(body, actuator);
                    tr.Commit();
                }
                return true;
            }
            catch (Exception e)
            {
                WriteLog(string.Format("Error: can't connect actuator to {0}: {1}", valveClassName, e.Message), -1);
                return false;
            }
        }
    }
}
