using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Factory
{
    /// <summary>
    /// Draws the components shown by one symbol at a point (a pipeline's end connections): the
    /// symbol library's block of its symbol name (else of its class), placed at its start point
    /// and turned along its direction. A component with no such block draws nothing.
    /// </summary>
    public class SymbolBlockEntityFactory : BaseEntityFactory
    {
        public SymbolBlockEntityFactory(Controller controller)
            : base(controller)
        {
        }

        [ComponentType(typeof(EndConnection))]
        public override void ApplyEntitySettings(Component component, IEnumerable<DrawingEntity> entities)
        {
            ApplyComponentSettings(component, entities);
        }

        [ComponentType(typeof(EndConnection))]
        public override IEnumerable<DrawingEntity> AsEntities(Component component)
        {
            var entities = new List<DrawingEntity>();
            string name = (component as Fitting)?.SymbolName;
            if (string.IsNullOrEmpty(name))
                name = component?.ClassName;
            if (string.IsNullOrEmpty(name))
                return entities;

            var symbols = Controller.Symbol;
            ObjectId id = Database != null ? symbols.CloneBlock(name, Database) : symbols.FindBlock(name);
            if (id.IsNull)
                return entities;

            var reference = new BlockReference(component.Start.Point, id);
            Vector3d direction = component.End.Point - component.Start.Point;
            if (!direction.IsZeroLength())
                reference.Rotation = Vector3d.XAxis.GetAngleTo(direction.GetNormal(), Vector3d.ZAxis);
            entities.Add(new ModelEntity(component, reference));
            return entities;
        }
    }
}
