// Stand-in for the host database's drawing extents and standard linetypes (Database.Extmin/Extmax,
// ByBlockLinetype/ByLayerLinetype/ContinuousLinetype) and DXF input (DxfIn: the stand-in's own text format).
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class Database
    {
        /// <summary>The corners of model space's entities; an empty drawing has the host's inverted extents.</summary>
        public Point3d Extmin => ModelSpaceExtents()?.MinPoint ?? new Point3d(1e20, 1e20, 1e20);

        public Point3d Extmax => ModelSpaceExtents()?.MaxPoint ?? new Point3d(-1e20, -1e20, -1e20);

        public ObjectId ByBlockLinetype => StandardLinetype("ByBlock");
        public ObjectId ByLayerLinetype => StandardLinetype("ByLayer");
        public ObjectId ContinuousLinetype => StandardLinetype("Continuous");

        /// <summary>Reads a drawing written in the stand-in's text format.</summary>
        public void DxfIn(string fileName, string logFilename) => ReadDwgFile(fileName, System.IO.FileShare.Read, true, null);

        private ObjectId StandardLinetype(string name)
        {
            var table = (LinetypeTable)LinetypeTableId.Object;
            return table.Has(name) ? table[name] : ObjectId.Null;
        }

        private Extents3d? ModelSpaceExtents()
        {
            var blockTable = (BlockTable)BlockTableId.Object;
            var space = (BlockTableRecord)blockTable[BlockTableRecord.ModelSpace].Object;
            var corners = new List<Point3d>();
            foreach (ObjectId id in space)
            {
                if (id.Object is Entity entity)
                {
                    try
                    {
                        Extents3d box = entity.GeometricExtents;
                        corners.Add(box.MinPoint);
                        corners.Add(box.MaxPoint);
                    }
                    catch (Runtime.Exception) { }
                }
            }
            return corners.Count == 0 ? (Extents3d?)null : Extents3d.Of(corners);
        }
    }
}
