/*
 * Composite factory that merges child factories into its own creator and settings lists. Factories
 * must be assigned, by a subclass before it calls base.Init, before Init or the Database setter
 * runs, because both iterate it without a null check. Init initializes the children in order and
 * appends their creators and settings, so the order of Factories is the order of the merged lists.
 * Terminate shuts the children down before the base.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.Iso.Factory
{
    /// <summary>
    /// This class serves as a base the other entity factory sets.  It provides
    /// both methods for generating different types of entities and setting them
    /// up properly.
    /// </summary>
    public abstract class IsoEntityFactoryBase : DynamicEntityFactory
    {
        protected IEnumerable<BaseEntityFactory> Factories { get; set; }

        public override Database Database
        {
            get
            {
                return base.Database;
            }
            set
            {
                base.Database = value;
                // Each child receives the same database as this factory.
                foreach (var factory in Factories)
                {
                    factory.Database = value;
                }
            }
        }

        public IsoEntityFactoryBase(Controller controller) : base(controller)
        {
        }

        public override void Init()
        {
            base.Init();

            foreach (var factory in Factories)
            {
                factory.Init();
                // Dynamic children hand over their own lists; other children are adapted through
                // AsEntities and ApplyEntitySettings.
                var dynamic = factory as DynamicEntityFactory;
                if (dynamic != null)
                {
                    EntityCreators.AddRange(dynamic.EntityCreators);
                    EntitySettings.AddRange(dynamic.EntitySettings);
                }
                else
                {
                    EntityCreators.Add(factory.AsEntities);
                    EntitySettings.Add(factory.ApplyEntitySettings);
                }
            }
        }

        public override void Terminate()
        {
            if (Factories != null)
            {
                foreach (var factory in Factories)
                {
                    factory.Terminate();
                }
            }
            base.Terminate();
        }
    }
}
