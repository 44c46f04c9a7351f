using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using AcDb = Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Iso.IO
{
    /// <summary>
    /// Base class for the drawing writer, which creates and populates an in-memory drawing.
    /// </summary>
    public abstract class WriterBase : ControlledService, IWriter<IsoModel>
    {
        /// <summary>
        /// Gets or sets the writer's data source.
        /// </summary>
        public abstract ISource<IsoModel> Source { get; set; }

        /// <summary>
        /// Gets or sets the entity factory service of the writer.
        /// </summary>
        public IEntityFactoryService Factory { get; set; }

        /// <summary>
        /// Instantiates a new writer.
        /// </summary>
        /// <param name="controller">The controller for the background process.</param>
        public WriterBase(Controller controller) : base(controller) { }

        /// <summary>
        /// Instantiates a new writer.
        /// </summary>
        /// <param name="controller">The controller for the background process.</param>
        /// <param name="factory">The service factory of the writer.</param>
        public WriterBase(Controller controller, IEntityFactoryService factory) : base(controller)
        {
            if (factory == null)
            {
                throw new ArgumentNullException();
            }

            Factory = factory;
        }

        /// <summary>
        /// Performs the process of creating the in-memory drawing.
        /// </summary>
        public abstract void Write();

        /// <summary>
        /// Creates a new drawing to represent the output drawing.
        /// </summary>
        /// <param name="dwtpath">The path to the drawing template.</param>
        /// <param name="config">The current application settings.</param>
        /// <param name="symbols">The current symbol settings.</param>
        /// <returns>The new drawing.</returns>
        public AcDb.Database CreateDrawing(string dwtpath, IsoConfigDefinition config, SymbolService symbols)
        {
            if (config == null)
            {
                throw new ArgumentNullException();
            }

            // If the template cannot be read, a blank drawing replaces it and the error flag is
            // set. The writer still produces output rather than stopping.
            AcDb.Database database = null;
            try
            {
                database = Util.ReadDatabase(dwtpath, AcDb.FileOpenMode.OpenForReadAndAllShare);
                RemoveRegionsInDrawingTemplate(database);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception acException)
            {
                Controller.ErrorsEncountered = true;
                _log.MessageFormat(LogLevel.Error, Resources.MissingOrCorruptFile, dwtpath);
                string message = string.Format(Resources.LoadDwgFail, dwtpath);
                _log.Message(LogLevel.Trace, message, acException);
                // A database that was read but failed during region removal is released before it
                // is replaced.
                if (database != null)
                {
                    database.Dispose();
                }
                database = new AcDb.Database(true, true);
            }

            // This check only triggers if neither the read nor the fallback produced a database.
            if (database == null)
            {
                throw new InvalidOperationException();
            }

            // A flattened output keeps the template's own view. Otherwise the whole drawing is
            // rotated into the configured direction.
            if (!config.Output.Flatten)
            {
                SetView(database, config.View, symbols);
            }

            return database;
        }

        /// <summary>
        /// Erases all regions from the model space of the drawing template. Any failure is ignored.
        /// </summary>
        /// <param name="template">DWT template drawing</param>
        private static void RemoveRegionsInDrawingTemplate(AcDb.Database template)
        {
            if (template == null)
                return;
            // Any exception leaves the transaction uncommitted, so it rolls back and no region is
            // erased. The template is then used with its regions intact.
            try 
            { 
            using (AcDb.Transaction transaction = template.TransactionManager.StartTransaction())
            {
                AcDb.BlockTable table = (AcDb.BlockTable)transaction.GetObject(template.BlockTableId, AcDb.OpenMode.ForRead);
                AcDb.BlockTableRecord record = (AcDb.BlockTableRecord)transaction.GetObject(table[AcDb.BlockTableRecord.ModelSpace], AcDb.OpenMode.ForRead);
                foreach (AcDb.ObjectId id in record)
                {
                    // The class is checked on the id first, so only region objects are opened from
                    // the template.
                    if (id.ObjectClass.IsDerivedFrom(Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(AcDb.Region))))
                    {
                        AcDb.Region region = transaction.GetObject(id, AcDb.OpenMode.ForRead) as AcDb.Region;
                        if (region != null)
                        {
                            // The region is opened for read and upgraded only when it matches, so
                            // other entities are never write-opened.
                            region.UpgradeOpen();
                            region.Erase();
                        }
                    }
                }
                transaction.Commit();
            }
    }
            catch { }
        }

        /// <summary>
        /// Sets the view options and orientation for the configuration.
        /// </summary>
        /// <param name="database">The current drawing.</param>
        /// <param name="view">The view configuration.</param>
        private static void SetView(AcDb.Database database, IsoViewConfig view, SymbolService symbols)
        {
            if ((database == null) || (view == null))
            {
                throw new ArgumentNullException();
            }

            Vector3d normal = view.Direction;
            // PlaneToWorld maps the world XY plane onto the plane whose normal is the view
            // direction. The same matrix rotates the entities, the UCS and the viewport targets,
            // so they stay consistent with each other.
            Matrix3d transform = Matrix3d.PlaneToWorld(normal);

            CoordinateSystem3d coordSystem3d = transform.CoordinateSystem3d;
            using (AcDb.Transaction transaction = database.TransactionManager.StartTransaction())
            {
                AcDb.ViewportTable viewport = (AcDb.ViewportTable)transaction.GetObject(database.ViewportTableId, AcDb.OpenMode.ForRead);
                AcDb.ViewportTableRecord record = (AcDb.ViewportTableRecord)transaction.GetObject(viewport[AcDb.SymbolUtilityServices.ViewportActiveName], AcDb.OpenMode.ForWrite);
                record.ViewDirection = normal;
                record.SetUcs(coordSystem3d.Origin, coordSystem3d.Xaxis, coordSystem3d.Yaxis);
                // The named UCS is updated only when the drawing has one current; a null id means
                // none is set.
                AcDb.ObjectId id = database.Ucsname;
                if (!id.IsNull)
                {
                    AcDb.UcsTableRecord ucs = (AcDb.UcsTableRecord)transaction.GetObject(id, AcDb.OpenMode.ForWrite);
                    ucs.Origin = coordSystem3d.Origin;
                    ucs.XAxis = coordSystem3d.Xaxis;
                    ucs.YAxis = coordSystem3d.Yaxis;
                }

                AcDb.BlockTable table = (AcDb.BlockTable)transaction.GetObject(database.BlockTableId, AcDb.OpenMode.ForRead);
                AcDb.BlockTableRecord model = (AcDb.BlockTableRecord)transaction.GetObject(table[AcDb.BlockTableRecord.ModelSpace], AcDb.OpenMode.ForWrite);
                foreach (AcDb.ObjectId id2 in model)
                {
                    // Every model-space entity is moved into the view plane, including anything
                    // the template already held.
                    AcDb.Entity entity = transaction.GetObject(id2, AcDb.OpenMode.ForWrite) as AcDb.Entity;
                    if (entity != null)
                    {
                        entity.TransformBy(transform);
                    }
                }

                AcDb.ObjectIdCollection viewports = database.GetViewports(false);
                for (int i = 0; i < viewports.Count; i++)
                {
                    AcDb.ObjectId id3 = viewports[i];
                    // Exact class equality is used, so only plain viewports are reoriented.
                    if (id3.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(AcDb.Viewport)))
                    {
                        AcDb.Viewport viewport3 = (AcDb.Viewport)transaction.GetObject(id3, AcDb.OpenMode.ForWrite);
                        viewport3.ViewDirection = normal;
                        viewport3.ViewTarget = viewport3.ViewTarget.TransformBy(transform);
                        viewport3.SetUcs(coordSystem3d.Origin, coordSystem3d.Xaxis, coordSystem3d.Yaxis);
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Disposes of entities that wouldn't be added to the database. Used where a user-canceled operation has disallowed the 
        /// actual addition of entities to the database so that we can discard unappendable entity resources.
        /// </summary>
        /// <param name="entities">A list of entities that should be examined.</param>
        /// <remarks>No information about which entities have been disposed of is exposed.</remarks>
        protected void DisposeUnappendedEntities(IEnumerable<DrawingEntity> entities)
        {
            foreach (var drawingEntity in entities)
            {
                var toDispose = drawingEntity.Entity;
                // A null ObjectId means the entity was never appended. Appended entities are owned
                // by the database and are not disposed here.
                if (drawingEntity.ObjectId.IsNull && !toDispose.IsDisposed)
                {
                    toDispose.Dispose();
                }
            }
        }

        /// <summary>
        /// Adds the spool's entities to the drawing.
        /// </summary>
        /// <param name="entities">The drawing entities for the spool.</param>
        /// <param name="database">The in-memory drawing.</param>
        /// <returns>The drawing entities emitted, including any used for highlight effects.</returns>
        internal IEnumerable<DrawingEntity> AppendEntities(IEnumerable<DrawingEntity> entities, AcDb.Database database, Func<DrawingEntity, bool> filter)
        {
            Dictionary<Component, List<DrawingEntity>> componentEntities = new Dictionary<Component, List<DrawingEntity>>();
            AcDb.ObjectIdCollection refDimBlkIds = new AcDb.ObjectIdCollection();
            using (AcDb.Transaction transaction = database.TransactionManager.StartTransaction())
            {
                AcDb.BlockTable table = (AcDb.BlockTable)transaction.GetObject(database.BlockTableId, AcDb.OpenMode.ForRead);
                foreach (DrawingEntity entity in entities)
                {
                    // A null filter appends every entity. Filtered-out entities keep a null
                    // ObjectId and are still returned, so DisposeUnappendedEntities can release
                    // them.
                    if (filter != null && !filter(entity)) continue;
                    // An entity whose space name is not a block in the drawing goes to model
                    // space.
                    AcDb.ObjectId space = table.Has(entity.SpaceName) ? table[entity.SpaceName] : table[AcDb.BlockTableRecord.ModelSpace];
                    AcDb.BlockTableRecord record = (AcDb.BlockTableRecord)transaction.GetObject(space, AcDb.OpenMode.ForWrite);
                    AcDb.Entity toAppend = entity.Entity;
                    entity.ObjectId = record.AppendEntity(toAppend);
                    // Database defaults can only be applied once the entity belongs to a database,
                    // so this must follow AppendEntities.
                    toAppend.SetDatabaseDefaults();
                    transaction.AddNewlyCreatedDBObject(toAppend, true);
                    if (toAppend is AcDb.BlockReference)
                    {
                        AcDb.BlockReference blkRef = toAppend as AcDb.BlockReference;
                        // Reference-dimension blocks are recognised by a case-sensitive "RefDim"
                        // in the block name. Each is refreshed only after this transaction
                        // commits, because the refresh opens it in its own transaction.
                        if (blkRef.Name.Contains("RefDim") && !refDimBlkIds.Contains(entity.ObjectId))
                        {
                            refDimBlkIds.Add(entity.ObjectId);
                        }
                    }
                    // Entities are grouped by component so settings are applied once per component
                    // over all of its appended entities.
                    if (!componentEntities.ContainsKey(entity.Component))
                    {
                        componentEntities.Add(entity.Component, new List<DrawingEntity>());
                    }
                    componentEntities[entity.Component].Add(entity);
                }
                transaction.Commit();
            }

            foreach (var item in refDimBlkIds)
            {
                AcDb.ObjectId blkRefId = (AcDb.ObjectId)item;
                UpdateRefDimEnclosureAttribute(blkRefId, database);
            }

            using (AcDb.Transaction transaction = database.TransactionManager.StartTransaction())
            {
                foreach (var kvp in componentEntities)
                {
                    // Settings are applied after all appends and refreshes, so they act on
                    // entities that are already in the database.
                    Factory.ApplyEntitySettings(kvp.Key, kvp.Value);
                }
                transaction.Commit();
            }

            // The input sequence is returned as given, including entities the filter skipped.
            return entities;
        }

        /// <summary>Reloads the attributes of a reference dimension block reference from its block definition.
        /// Existing attribute references get the definition's text, missing ones are added. The alignment is adjusted
        /// while the drawing is temporarily the working database, otherwise the reference dimension text doesn't display correctly.
        /// </summary>
        private void UpdateRefDimEnclosureAttribute(AcDb.ObjectId blkRefId, AcDb.Database db)
        {
            AcDb.BlockReference blkRef = null;
            // A null id or database leaves the block untouched.
            if (blkRefId == AcDb.ObjectId.Null || null == db)
                return;
            using (AcDb.Transaction transaction = db.TransactionManager.StartTransaction())
            {
                blkRef = transaction.GetObject(blkRefId, AcDb.OpenMode.ForRead) as AcDb.BlockReference;
                if (null == blkRef) return;
                AcDb.ObjectId id = blkRef.BlockTableRecord;
                if (id == AcDb.ObjectId.Null || !id.IsValid) return;
                AcDb.BlockTableRecord acBlkTblRec = transaction.GetObject(id, AcDb.OpenMode.ForRead) as AcDb.BlockTableRecord;
                if (null == acBlkTblRec) return;
                // Blocks without attribute definitions have nothing to refresh.
                if (!acBlkTblRec.HasAttributeDefinitions) return;
                blkRef.UpgradeOpen();
                foreach (AcDb.ObjectId objDefId in acBlkTblRec)
                {
                    AcDb.AttributeDefinition attDef = transaction.GetObject(objDefId, AcDb.OpenMode.ForWrite) as AcDb.AttributeDefinition;
                    if (null == attDef) continue;
                    bool alreadyExists = false;
                    // If this block reference already has this attribute, just modify the TextString.
                    foreach (AcDb.ObjectId objRefId in blkRef.AttributeCollection)
                    {
                        AcDb.AttributeReference attRef = transaction.GetObject(objRefId, AcDb.OpenMode.ForWrite) as AcDb.AttributeReference;
                        // Tags are matched case-insensitively. Only the first matching reference
                        // gets the definition's text.
                        if (string.Compare(attRef.Tag, attDef.Tag, true) == 0)
                        {
                            attRef.TextString = attDef.TextString;
                            // AdjustAlignment works against the working database, so the target
                            // drawing is made current only for the call, then the previous one is
                            // restored.
                            AcDb.Database previousWorkingDb = AcDb.HostApplicationServices.WorkingDatabase;
                            AcDb.HostApplicationServices.WorkingDatabase = db;
                            attRef.AdjustAlignment(db);
                            AcDb.HostApplicationServices.WorkingDatabase = previousWorkingDb;
                            alreadyExists = true;
                            break;
                        }
                    }
                    // Otherwise, add an attribute reference to the block reference.
                    if (!alreadyExists)
                    {
                        AcDb.AttributeReference derivedAttrRef = new AcDb.AttributeReference();
                        // The new reference takes the definition's properties placed by the
                        // block's transform, so it lands where the block puts it.
                        derivedAttrRef.SetAttributeFromBlock(attDef, blkRef.BlockTransform);
                        AcDb.Database previousWorkingDb = AcDb.HostApplicationServices.WorkingDatabase;
                        AcDb.HostApplicationServices.WorkingDatabase = db;
                        derivedAttrRef.AdjustAlignment(db);
                        AcDb.HostApplicationServices.WorkingDatabase = previousWorkingDb;
                        // The reference is attached to the block before it is registered with the
                        // transaction.
                        blkRef.AttributeCollection.AppendAttribute(derivedAttrRef);
                        transaction.AddNewlyCreatedDBObject(derivedAttrRef, true);
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Extracts a list of drawing entities from the model.
        /// </summary>
        /// <param name="model">The ISO model.</param>
        /// <returns>A drawing entity list.</returns>
        internal Pair<SortedList<int, List<DrawingEntity>>> GenerateEntities(IsoModel model, out Pair<List<IEnumerable<DrawingEntity>>> specialDrawOrderList)
        {
            if (model == null)
            {
                throw new ArgumentNullException();
            }

            //The regular entity list
            SortedList<int, List<DrawingEntity>> entitiesList = new SortedList<int, List<DrawingEntity>>();

            //The layout entity list
            SortedList<int, List<DrawingEntity>> layoutList = new SortedList<int, List<DrawingEntity>>();

            //The regular special drawn entity list
            List<IEnumerable<DrawingEntity>> specialDrawList = new List<IEnumerable<DrawingEntity>>();

            //The special drawn layout entity list
            List<IEnumerable<DrawingEntity>> specialDrawLayout = new List<IEnumerable<DrawingEntity>>();

            // Components are walked in ascending Id order so the entity lists, and so the final
            // draw order within each index, do not depend on the model's collection order.
            foreach (IsoComponent isoComponent in model.Components.OrderBy(o => o.Id))
            {
                // Reference-dimension pipes are never drawn. Reference-dimension components are
                // drawn only when the utility says they should be shown for this model.
                if (Util.IsReferenceDimensionStuff(isoComponent.Model))
                {
                    if (isoComponent.Model is Pipe || (isoComponent.Model is ReferenceDimensionComponent && !Util.ShowReferenceDimensionComponent(model, isoComponent)))
                        continue;
                }
                Util.ReverseMPVBodyOrientation(isoComponent, model); // BLDR-1787 & EDGE-3071

                Component component = isoComponent[ModelType.Drawing];
                // A weld yields one set of entities per unit of its duplicate count. An empty or
                // unparsable count falls back to 1. A zero or negative count makes the loop below
                // run no times, so that weld yields no entities.
                int duplicate = 1;  // Weldment quantity

                if (Util.IsWeld(component))
                {
                    string value = component.Attributes[Connector.DuplicateNumber];
                    if (string.IsNullOrEmpty(value))
                    {
                        duplicate = 1;
                    }
                    else
                    {
                        try
                        {
                            duplicate = int.Parse(value);
                        }
                        catch (Exception) // BLDR-2354
                        {
                            duplicate = 1;  // Quantity Undefined 
                        }
                    }
                }

                for (int i = 0; i < duplicate; i++)
                {
                    // The factory is called once per duplicate, so each copy gets its own entity
                    // instances. A null result skips that copy, but the symbol is still checked
                    // below.
                    var entities = Factory.AsEntities(component);
                    if (entities == null)
                    {
                        continue;
                    }
                    foreach (var drawingEntity in entities)
                    {
                        // Layout entities and regular entities are kept apart. Each SortedList is
                        // keyed by the entity's Index, so groups come out in ascending index
                        // order, and entities sharing an index stay in creation order until
                        // sorted.
                        var localEntitiesList = drawingEntity is LayoutEntity ? layoutList : entitiesList;
                        if (!localEntitiesList.ContainsKey(drawingEntity.Index))
                        {
                            localEntitiesList.Add(drawingEntity.Index, new List<DrawingEntity>());
                        }
                        localEntitiesList[drawingEntity.Index].Add(drawingEntity);

                        // Entities that need to be redrawn after ApplyDatabaseDefaults
                        var specialDrawEntity = drawingEntity is LayoutEntity ? specialDrawLayout : specialDrawList;
                        // The whole set the factory returned is recorded, not just the flagged
                        // entity. This keeps its sibling entities with it for the later redraw.
                        if (drawingEntity.RequiresSpecialDrawOrder)
                        {
                            specialDrawEntity.Add(entities);
                        }
                    }
                }
                VerifySymbol(component);
            }
            specialDrawOrderList = Pair.Create(specialDrawList, specialDrawLayout);

            //These types will always appear at the top of the entity list.
            Type[] components = 
            {
                typeof(Annotation),
                typeof(Connector),
                typeof(Pipe),
                typeof(Elbow),
                typeof(Dimension)
            };

            // Sorting happens per index group, so the type ordering never moves an entity across
            // index boundaries.
            foreach (var items in new[] { entitiesList, layoutList })
            {
                foreach (var key in items.Keys.ToArray())
                {
                    items[key] = SortDrawOrder(items[key], components);
                }
            }

            return Pair.Create(entitiesList, layoutList);
        }

        /// <summary>
        /// Verifies if component has a valid symbol name and that a block definition exists in the Database.
        /// </summary>
        /// <param name="component"></param>
        private void VerifySymbol(Component component)
        {
            ISymbolComponent symbolComponent = component as ISymbolComponent;
            if (symbolComponent == null)
                return;

            // End connections and components without a symbol name are not checked.
            if (Util.IsEndConnection(component) || String.IsNullOrEmpty(symbolComponent.SymbolName))
                return;

            // A missing block definition only logs and sets the error flag. Generation continues
            // without the symbol.
            if (Controller.Symbol.FindBlock(symbolComponent.SymbolName).IsNull)
            {
                Controller.ErrorsEncountered = true;
                _log.MessageFormat(LogLevel.Error, Resources.SymbolNotFound,
                    symbolComponent.SymbolName,
                    component.Attributes[PipeRunComponent.PartNumber],
                    component.Attributes[PipeRunComponent.Size],
                    component.Attributes[PipeRunComponent.Description]);
            }
        }

        /// <summary>
        /// Sorts a list of entities according to type.
        /// </summary>
        /// <param name="entities">The unsorted entities.</param>
        /// <param name="order">The order of the entities.</param>
        /// <returns>The sorted entities.</returns>
        private List<DrawingEntity> SortDrawOrder(List<DrawingEntity> entities, IEnumerable<Type> order)
        {
            List<DrawingEntity> sorted = new List<DrawingEntity>();

            // Leaders go first because they carry text and must precede it.
            var mleaderItems = entities.Where(c => c.Entity is AcDb.MLeader);
            sorted.AddRange(mleaderItems);//Leaders must appear before texts. Only leaders are text carriers.

            // Except yields distinct items, so an entity listed twice in a group appears once
            // after the sort.
            var remainingEntities = entities.Except(mleaderItems);//remaining entities after excluding leaders

            //Rear-to-forth order for regular entities
            foreach (var type in order.Reverse())
            {
                // Types are taken in reverse, so Dimension entities are added first and Annotation
                // entities last. IsAssignableFrom also picks up components derived from each
                // listed type.
                sorted.AddRange(remainingEntities.Where(c => type.IsAssignableFrom((c.Component.GetType()))));
            }

            // Entities that are neither leaders nor of a listed type are placed ahead of the
            // sorted block. For example, for [valve V, pipe P, leader L, annotation A] the result
            // is [V, L, P, A].
            remainingEntities = remainingEntities.Except(sorted).Concat(sorted).ToList();
            return remainingEntities.ToList();
        }
    }
}
