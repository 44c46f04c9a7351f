using Autodesk.ProcessPower.Iso.Core;

namespace Autodesk.ProcessPower.Iso.Factory
{
    /// <summary>
    /// This class creates entities from objects in an ISO configuration and adds
    /// them to a drawing.
    /// Most of the real work for generating entities has been delegated to
    /// more refined factories that handle specific kinds of objects. These
    /// are included in EntityFactories that is passed to the constructor of
    /// this class. For each kind of object this object can run different factories.
    /// For example, there might be different versions of PipeEntityFactory for
    /// generating 2D or 3D pipes.
    /// </summary>
    public class IsoEntityFactory : IsoEntityFactoryBase
    {
        private bool? _flattenEntities;

        public IsoEntityFactory(Controller controller) : base(controller) { }
        public IsoEntityFactory(Controller controller, bool flattenEntities) : base(controller) { _flattenEntities = flattenEntities; }

        public override void Init()
        {
            // The explicit constructor flag overrides the configured output setting.
            var flat = _flattenEntities.HasValue ? _flattenEntities.Value : Controller.Config.Settings.Output.Flatten;

            // Each flat or 3D variant is upcast to its base type, so both branches of the
            // conditional share one type.
            var dimFactory = flat ? new DimensionEntity2dFactory(Controller) : new DimensionEntityFactory(Controller) as DimensionEntityFactory;
            BaseEntityFactory skewFactory = flat ? new SkewEntity2dFactory(Controller) : new SkewEntityFactory(Controller) as BaseEntityFactory;
            var text = flat ? new AnnotationEntity2dFactory(Controller) : new AnnotationEntityFactory(Controller) as AnnotationEntityFactory;
            var pipeRuns = flat ? new PipeRunComponentEntity2dFactory(Controller) : new PipeRunComponentEntityFactory(Controller) as PipeRunComponentEntityFactory;
            var table = new TableEntityFactory(Controller);
            var symbols = new SymbolBlockEntityFactory(Controller);
            var insulation = new InsulationFactory(Controller);

            // This order is the order in which the creators and settings are merged in base.Init,
            // so a change alters which factory's creators come first.
            Factories = new BaseEntityFactory[] { dimFactory, skewFactory, table,  text, symbols, pipeRuns, insulation };

            // Factories must be assigned before base.Init, because it iterates them.
            base.Init();
        }
    }
}
