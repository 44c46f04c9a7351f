/*
 * Provides the shared base for entity factories. It holds the output AutoCAD Database that factory
 * work writes into and checks that it has been set. ApplyComponentSettings moves drawing entities
 * onto layers inside one transaction. Subclasses supply AsEntities, which builds the entities for
 * a component, and ApplyEntitySettings, which applies per-entity settings.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Settings;

namespace Autodesk.ProcessPower.Iso.Factory
{
    public abstract class BaseEntityFactory :
        Core.Service.ControlledService, IEntityFactoryService
    {
        #region Properties

        /// <summary>
        /// Output database that the factory works against. VerifyOutputDatabase requires it to be
        /// set before ApplyComponentSettings runs.
        /// </summary>
        public virtual Autodesk.AutoCAD.DatabaseServices.Database Database { get; set; }

        #endregion

        #region Constructor

        public BaseEntityFactory(Controller controller)
            : base(controller)
        {
        }

        #endregion

        /// <summary>
        /// Guard to call before any database work. It throws InvalidOperationException when
        /// Database is unset, so callers must assign Database first.
        /// </summary>
        protected void VerifyOutputDatabase()
        {
            if (null == Database)
            {
                throw new InvalidOperationException(
                    "An output database must be specified.");
            }
        }

        #region IEntityFactoryService member implementations

        [ComponentType(typeof(Data.Component))]
        public virtual void ApplyComponentSettings(Data.Component component,
            IEnumerable<DrawingEntity> entities)
        {
            VerifyOutputDatabase();

            // Throws ArgumentNullException without a parameter name, so the message does not say
            // which argument was null.
            if (component == null || entities == null)
                throw new ArgumentNullException();

            var db = Database;
            var layerName = component.LayerName;
            // All layer changes happen in one transaction that is committed once at the end. A
            // skipped entity does not abort the others.
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var lt = (LayerTable)tr.GetObject(
                    db.LayerTableId, OpenMode.ForRead);

                foreach (var entity in entities)
                {
                    // if the entity has a layer name use it
                    // otherwise use the component's layer name
                    var entityLyrName = entity.LayerName;
                    var lyrName = string.IsNullOrEmpty(entityLyrName) ?
                        layerName : entityLyrName;

                    // No layer is created here. An entity whose chosen name is empty or missing
                    // from the layer table keeps its current layer.
                    if (string.IsNullOrEmpty(lyrName) || !lt.Has(lyrName))
                        continue;

                    // Only objects that open as an Entity get a layer assigned. Objects of any
                    // other type are passed over.
                    if (tr.GetObject(entity.ObjectId, OpenMode.ForWrite)
                        is Entity ent)
                    {
                        ent.Layer = lyrName;
                    }
                }

                tr.Commit();
            }
        }

        public abstract IEnumerable<DrawingEntity> AsEntities(Data.Component component);

        public abstract void ApplyEntitySettings(Data.Component component,
            IEnumerable<DrawingEntity> entities);

        #endregion
    }
}
