using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// A drawing entity made for a component of a model, and the space it is appended to; Index
    /// orders the entities (a table's overflow sheet number).
    /// </summary>
    public abstract class DrawingEntity
    {
        protected DrawingEntity(Component component, Entity entity, int index)
        {
            Component = component;
            Entity = entity;
            Index = index;
            ObjectId = ObjectId.Null;
        }

        protected DrawingEntity(Component component, ObjectId objectId)
        {
            Component = component;
            ObjectId = objectId;
        }

        public Component Component { get; }

        public Entity Entity { get; }

        /// <summary>
        /// The entity's id once appended; null before.
        /// </summary>
        public ObjectId ObjectId { get; set; }

        public int Index { get; }

        public string LayerName { get; set; }

        /// <summary>
        /// The entity is drawn again after the others (annotations over what they annotate).
        /// </summary>
        public bool RequiresSpecialDrawOrder { get; set; }

        /// <summary>
        /// The name of the block table record the entity is appended to.
        /// </summary>
        public abstract string SpaceName { get; }
    }

    /// <summary>
    /// An entity of model space.
    /// </summary>
    public class ModelEntity : DrawingEntity
    {
        public ModelEntity(Component component, Entity entity)
            : base(component, entity, 0)
        {
        }

        public ModelEntity(Component component, Entity entity, int index)
            : base(component, entity, index)
        {
        }

        public ModelEntity(Component component, ObjectId objectId)
            : base(component, objectId)
        {
        }

        public override string SpaceName => BlockTableRecord.ModelSpace;
    }

    /// <summary>
    /// An entity of the paper space layout.
    /// </summary>
    public class LayoutEntity : DrawingEntity
    {
        public LayoutEntity(Component component, Entity entity, int index)
            : base(component, entity, index)
        {
        }

        public override string SpaceName => BlockTableRecord.PaperSpace;
    }
}
