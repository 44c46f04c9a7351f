using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Core
{
    /// <summary>
    /// Makes the drawing entities of a component in the output database.
    /// </summary>
    public interface IEntityFactory
    {
        Database Database { get; set; }

        IEnumerable<DrawingEntity> AsEntities(Component component);
    }

    /// <summary>
    /// An entity factory run as a controller's service, which also sets a component's layer and
    /// other settings on the entities made for it.
    /// </summary>
    public interface IEntityFactoryService : IEntityFactory, IService
    {
        void ApplyEntitySettings(Component component, IEnumerable<DrawingEntity> entities);
    }

    /// <summary>
    /// The parts of a sheet where nothing may be drawn: the tables' extents, and the free area
    /// left inside a no-draw area.
    /// </summary>
    public interface IDrawAreaUtils
    {
        List<Extents3d> GetAllTablesExtents(IsoModel model);

        Extents3d? FindExtents(IsoModel model, Point2d minNDa, Point2d maxNDa, List<Extents3d> tabextents);
    }

    /// <summary>
    /// What a change of the model's geometry came to.
    /// </summary>
    public enum GeomStatus
    {
        Unchanged,
        Success,
        CanvasOverlap
    }
}
