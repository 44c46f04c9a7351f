/*
 * Turns a stream of isometric piping models into saved AutoCAD drawing files. Write reads each
 * model from Source and builds a staging drawing from the configured template, then fills it
 * through the entity factory. When entities carry more than one weight key, they are cloned into
 * one drawing per key, and extra drawings are added when table templates overflow. Each resulting
 * drawing then gets title-block attributes, optional leader and dimension gaps, and a purge of
 * area hatches and their layers, before SaveDrawings names, tags and saves it. Write calls
 * VerifyInitialized first, so Init is expected to run before it, and the generated paths and GUIDs
 * are only complete once Write returns.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Factory;
using Autodesk.ProcessPower.Iso.Properties;
using Ai = Autodesk.ProcessPower.Iso;
using Acd = Autodesk.AutoCAD.DatabaseServices;
using Acge = Autodesk.AutoCAD.Geometry;
using Aicore = Autodesk.ProcessPower.Iso.Core;
using Aisfc = Autodesk.ProcessPower.Iso.Factory;
using Path = System.IO.Path;
using Windows = System.Windows;

#endregion Namespaces

namespace Autodesk.ProcessPower.Iso.IO
{
    /// <summary>
    /// Writer for IsoModel output; Controller, Factory and _log are inherited state shared by every
    /// step below.
    /// </summary>
    public class DWGWriter : WriterBase, IFileWriter<IsoModel>
    {
        #region Constants
        
        /// <summary>
        /// Used both to list the drawings already in the output folder and to build every saved
        /// path; it is also appended to the names shown in the duplicate-name warning.
        /// </summary>
        private const string DWG_EXTENSION = ".dwg";
        /// <summary>
        /// Layer that entities are moved to when area layers are purged; it is always removed from
        /// the purge list, so it is never erased.
        /// </summary>
        private const string DefaultLayer = "0"; 

        #endregion


        #region Members

        /// <summary>
        /// Full paths of the drawings saved by the last Write. Filled only in SaveDrawings, and
        /// only for saves that did not throw, in step with _generatedGuids.
        /// </summary>
        private List<string> _generatedDrawings;
        /// <summary>
        /// Fingerprint GUIDs stamped on each successfully saved drawing. They are index-aligned
        /// with _generatedDrawings because both lists are added to together.
        /// </summary>
        private List<string> _generatedGuids;

        #region IFileWriter<IsoModel> Members

        /// <summary>
        /// Target folder for Write; it must be non-empty, and it is created when missing.
        /// </summary>
        public string OutputPath { get; set; }

        public IEnumerable<string> GeneratedFiles
        {
            get
            {
                return _generatedDrawings;
            }
        }

        public IEnumerable<string> GeneratedFileGuids
        {
            get
            {
                return _generatedGuids;
            }
        }

        #endregion
        
        #region IWriter<IsoModel> Members

        /// <summary>
        /// Model source consumed by Write until EndOfStream; Write throws SourceNullException when
        /// it is unset.
        /// </summary>
        public override ISource<IsoModel> Source
        {
            get;
            set;
        }

        #endregion Members

        #endregion Members

        #region Constructors

        /// <summary>
        /// Leaves Factory unset, so Init creates a default IsoEntityFactory bound to the
        /// controller.
        /// </summary>
        public DWGWriter(Aicore.Controller controller)
            : base(controller)
        {
            _generatedDrawings = new List<string>();
            _generatedGuids = new List<string>();
        }

        /// <summary>
        /// Uses the supplied factory instead; Init keeps it and only calls its Init.
        /// </summary>
        public DWGWriter(Aicore.Controller controller, IEntityFactoryService factory)
            : base(controller)
        {
            Factory = factory;
            _generatedDrawings = new List<string>();
            _generatedGuids = new List<string>();
        }
        #endregion Constructors
        #region Methods

        #region Init

        /// <summary>
        /// Prepares the base writer and the entity factory, and resets the output lists so a reused
        /// writer reports only the files of its next run.
        /// </summary>
        public override void Init()
        {
            base.Init();

            if (Factory == null)
            {
                Factory = new Aisfc.IsoEntityFactory(Controller);
            }

            // The factory is initialized on every Init, whether it was created here or supplied to
            // the constructor.
            Factory.Init();

            _generatedDrawings.Clear();
            _generatedGuids.Clear();
        }

        #endregion Init

        #region Terminate

        /// <summary>
        /// Lets the factory release its resources before the base writer terminates; this is
        /// skipped when no factory was ever set.
        /// </summary>
        public override void Terminate()
        {
            if (Factory != null)
            {
                Factory.Terminate();
            }
            base.Terminate();
        }

        #endregion Terminate
        /// <summary>
        /// Finds each dynamic block reference in model space whose dynamic definition is the
        /// configured north-arrow block. On it, the dynamic property whose name matches the
        /// configured parameter (ignoring case) is set to the configured direction, and the
        /// reference is then converted to a static block. Nothing changes when the symbol name is
        /// empty or absent from the block table, and the transaction is committed either way.
        /// </summary>
        private void SetNorthArrowDirection(Database db)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                SymbolTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as SymbolTable;

                if (blockTable != null)
                {
                    String blockName = Controller.Config.Settings.View.NorthArrow.Symbol;

                    if (!string.IsNullOrEmpty(blockName) && blockTable.Has(blockName))
                    {
                        ObjectId blkDefId = blockTable[blockName];
                        BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace],
                           OpenMode.ForRead) as BlockTableRecord;

                        foreach (ObjectId blkRefId in btr)
                        {
                            BlockReference blkRef = tr.GetObject(blkRefId, OpenMode.ForRead) as BlockReference;
                            if (!(blkRef == null))
                            {
                                // The definition id is compared, rather than the name, because a
                                // modified dynamic reference points at an anonymous block whose
                                // name would not match the configured symbol.
                                if (blkRef.IsDynamicBlock && (blkRef.DynamicBlockTableRecord == blkDefId))
                                {
                                    using (DynamicBlockReferencePropertyCollection dynProps = blkRef.DynamicBlockReferencePropertyCollection)
                                    {
                                        foreach (DynamicBlockReferenceProperty dynProp in dynProps)
                                        {
                                            string northArrowParam = Controller.Config.Settings.View.NorthArrow.SymbolParameter;

                                            if (string.Compare(dynProp.PropertyName, northArrowParam, true) == 0)
                                            {
                                                blkRef.UpgradeOpen();
                                                dynProp.Value = Controller.Config.Settings.View.IsoScheme.NorthArrowDirection;
                                            }
                                        }
                                    }

                                    // The reference may already have been upgraded to write while
                                    // a property was being set, so it is upgraded here only when
                                    // still read-only.
                                    if (!blkRef.IsWriteEnabled)
                                    {
                                        blkRef.UpgradeOpen();
                                    }
                                    // Conversion happens for every matching reference, even when
                                    // no property name matched the configured parameter.
                                    blkRef.ConvertToStaticBlock();
                                }
                            }
                        }
                    }
                }

                tr.Commit();
            }
        }
        #region Write

        /// <summary>
        /// Validates state, probes the output folder, then turns each model from Source into one or
        /// more drawings, collected in groups keyed by file name and drawing name. Nothing is saved
        /// until the source is exhausted; an interruption returns before SaveDrawings runs.
        /// </summary>
        public override void Write()
        {
            using (new IsoTrace(Controller, MethodBase.GetCurrentMethod()))
            {
                VerifyInitialized();

                if (Source == null)
                {
                    throw new SourceNullException();
                }

                if (string.IsNullOrEmpty(OutputPath))
                {
                    throw new OutputNotSpecifiedException();
                }

                // The output lists are reset again, so each Write reports only its own files.
                _generatedDrawings.Clear();
                _generatedGuids.Clear();

                if (!Directory.Exists(OutputPath))
                {
                    Directory.CreateDirectory(OutputPath);
                }

                // Write access is probed by creating and deleting a randomly named file. Any
                // failure marks the run as errored and is rethrown as UnauthorizedAccessException
                // before any model is read.
                string testFileName = Path.Combine(OutputPath, Path.GetRandomFileName());
                FileStream testStream = null;

                try
                {
                    testStream = File.Create(testFileName);
                }
                catch
                {
                    Controller.ErrorsEncountered = true;
                    throw new UnauthorizedAccessException(Ai.Properties.Resources.WriteAccessDenied);
                }
                finally
                {
                    if (testStream != null)
                    {
                        testStream.Close();
                        File.Delete(testFileName);
                    }
                }

                // Maps each (file name, drawing name) pair to its drawings keyed by weight; later
                // code reads key 0 as the first drawing of a model.
                Dictionary<Pair<string>, SortedList<int, Database>> groups = new Dictionary<Pair<string>, SortedList<int, Database>>();
                SortedList<int, Database> databases = null;

                IsoConfigDefinition config = Controller.Config.Settings;

                // Gap settings are read once and apply to every model in the run.
                bool shouldCreateGapsInLeaderLine = config.Geometry.GapLeaderLine;
                bool shouldCreateDimensionExtensionLineGap = config.Geometry.GapDimensionExtensionLine;
               
                // Falls back to a default labelling config when the table section or its overflow
                // label config is missing, so CreateOverflowSheet never receives null.
                IsoAutoLabelingConfig overflowSheetConfig = (config.Table != null && config.Table.OverflowSheetLabelConfig != null) ? config.Table.OverflowSheetLabelConfig : new IsoAutoLabelingConfig();
                OverflowSheet ofs = CreateOverflowSheet(overflowSheetConfig);

                // Predicate handed to AppendEntities; it is false only for entities whose
                // component is a table.
                Func<DrawingEntity, bool> PreventTableFromBeingMovedPredicate = (e) => !(e.Component is Ai.Data.Table);

                // Each iteration reads one model. The interrupt check follows the read, so the
                // model just read is dropped when the run is interrupted.
                while (!Source.EndOfStream)
                {
                    IsoModel model = Source.Read();
                    if (Controller.IsInterrupted)
                    {
                        return;
                    }

                    if (model != null)
                    {
                        //  If the pipe run doesn't contain a pipe add an error
                        if (model.Components.Count(c => c.Model is PipeRunComponent) == 0)
                        {
                            // The model is skipped entirely: no drawing and no group entry are
                            // made, and the loop moves on to the next model.
                            _log.MessageFormat(LogLevel.Error, Resources.ModelWithNoComponentError, model.DrawingName);

                            continue;
                        }


                        string templatePath = config.Files.DrawingTemplate;


                        // Every model starts from a fresh staging drawing built from the template,
                        // and the factory is pointed at that database so the generated entities
                        // land in it.
                        Database tempdb = CreateDrawing(templatePath, config, Controller.Symbol);
                        ((IEntityFactory)Factory).Database = tempdb;

                        // The north arrow is set on the staging drawing before any entity is
                        // generated.
                        SetNorthArrowDirection(tempdb);

                        //Create the database collection for this block
                        databases = new SortedList<int, Database>();
                        // The staging drawing becomes the working database while entities are
                        // generated and appended; the finally block restores the previous one even
                        // when generation throws.
                        Database dwgdb = HostApplicationServices.WorkingDatabase;
                        HostApplicationServices.WorkingDatabase = tempdb;

                        try
                        {
                            // Filled by GenerateEntities with groups of entities whose draw order
                            // is adjusted at the end; only entries of exactly two entities have
                            // any effect.
                            Pair<List<IEnumerable<DrawingEntity>>> specialDrawOrderList = default;

                            //  Generate the entities to put in the dwg
                            Pair<SortedList<int, List<DrawingEntity>>> entities = GenerateEntities(model, out specialDrawOrderList);

                            //  Append the entities from the collections to the database
                            foreach (KeyValuePair<int, List<DrawingEntity>> pair in entities.First)
                            {
                                // Both collections are keyed by weight and are first appended to
                                // the staging drawing; First is later dispatched to model space
                                // and Second to paper space.
                                AppendEntities(pair.Value, tempdb, PreventTableFromBeingMovedPredicate);
                            }

                            foreach (KeyValuePair<int, List<DrawingEntity>> pair in entities.Second)
                            {
                                AppendEntities(pair.Value, tempdb, PreventTableFromBeingMovedPredicate);
                            }

                            // The associative network is evaluated once, after all appends. When
                            // neither collection has more than one weight, the staging drawing is
                            // kept as drawing 0. Otherwise its appended entities are cloned into
                            // one drawing per weight and the staging drawing is disposed. With
                            // both collections empty, the else branch runs with nothing to
                            // dispatch, so the model ends up with no drawing.
                            AssocManager.EvaluateTopLevelNetwork(tempdb, null, 0);

                            //  Only use multiple databases if absolutely necessary
                            if (Math.Max(entities.First.Count, entities.Second.Count) == 1)
                            {
                                //  Add the temporary database as the initial database
                                databases.Add(0, tempdb);
                            }
                            else
                            {

                                //  Dispatch the model space entities to the appropriate space in each database ***************
                                DispatchEntitiesToDatabases(databases, entities.First, BlockTableRecord.ModelSpace, tempdb, templatePath, config);
                                //  Dispatch the paper space entities to the appropriate space in each database ******************
                                DispatchEntitiesToDatabases(databases, entities.Second, BlockTableRecord.PaperSpace, tempdb, templatePath, config);

                                //  Dispose of the original database as its entities are in the other databases
                                tempdb.Dispose();
                            }

                            //  We need to create a layout for a bill of materials table if one is present
                            if (entities.First.Count > 0 && databases.Count > 0)
                            {
                                // Table content starts in drawing 0, using the model-space list
                                // stored under key 0; drawings added for an overflowing table are
                                // placed after the existing ones.
                                PopulateTableTemplates(databases, databases[0], entities.First[0], templatePath, config);
                            }

                            //  Dispose any unappended entities (at this point, all BoM entities have been appended if necessary)
                            DisposeUnappendedEntities(entities.First.SelectMany(kvp => kvp.Value));
                            DisposeUnappendedEntities(entities.Second.SelectMany(kvp => kvp.Value));



                            // Dimension gaps are made for both collections while the staging
                            // drawing is still the working database.
                            if (shouldCreateDimensionExtensionLineGap)
                            {
                                CreateDimensionExtensionLineGaps(entities.First.SelectMany(kvp => kvp.Value));
                                CreateDimensionExtensionLineGaps(entities.Second.SelectMany(kvp => kvp.Value));
                            }
                            if (specialDrawOrderList.First.Count > 0)
                            {
                                // Draw order is changed in drawing 0 when it exists.
                                ChangeDrawOrderforAnnotations(specialDrawOrderList.First, (databases[0] != null) ? databases[0] : tempdb);
                            }
                        }
                        finally
                        {
                            //  Return to the original database
                            HostApplicationServices.WorkingDatabase = dwgdb;
                        }

                        //  Populate the title block for each database
                        string fileName = model.FileName;
                        string drawingName = model.DrawingName;

                        // Each drawing of the model gets the model's title-block attributes,
                        // optional leader gaps and the area purge. The loop reads by key i, so the
                        // weight keys must run 0 through Count - 1.
                        for (int i = 0; i < databases.Keys.Count; i++)
                        {
                            Database db = databases[i];

                            if (db == null)
                            {
                                throw new ArgumentNullException();
                            }

                            PopulateAttributes(db, model.Attributes);

                            if (shouldCreateGapsInLeaderLine)
                            {
                                CreateLeaderLineGaps(db);
                            }

                            //  Purge all areas and areas layers from all databases
                            PurgeAreasAndLayers(db);
                        }

                        string newFileName;
                        // A later model with the same file name, compared ignoring case, gets
                        // eight random characters appended, is logged as an error and flags the
                        // run. For example, a second "L-100" becomes "L-100" followed by those
                        // characters.
                        if (groups.Any(g => string.Equals(g.Key.First, fileName, StringComparison.OrdinalIgnoreCase)))
                        {
                            Controller.ErrorsEncountered = true;
                            newFileName = fileName + Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
                            _log.MessageFormat(LogLevel.Error, Ai.Properties.Resources.DuplicateFileName, fileName, newFileName);
                            fileName = newFileName;
                        }

                        // The drawing name is kept beside the file name because SaveDrawings
                        // writes it into the number-in-batch attribute.
                        groups.Add(Pair.Create(fileName, drawingName), databases);
                    }
                }

                //  Save all the drawings
                SaveDrawings(groups, ofs);
            }
        }

        /// <summary>
        /// Erases table-template area hatches and model-space hatches tagged ISO_AREA, collecting
        /// their layers. Model-space entities on those layers are then moved to layer 0 and the
        /// layers are erased. Layer 0 is taken out of the list first, and when no other layer was
        /// collected only the hatches are removed.
        /// </summary>
        private void PurgeAreasAndLayers(Database db)
        {
            if (db == null)
            {
                throw new ArgumentNullException();
            }

            List<string> layers = new List<string>();

            PurgeTableAreas(db, layers);
            
            PurgeDrawNoDrawAreas(db, layers);

            if(layers.Contains(DefaultLayer))
            {
                layers.Remove(DefaultLayer);
            }

            if (layers.Count == 0)
            {
                return;
            }

            PurgeAreaLayers(db, layers);
        }


        /// <summary>
        /// Collects and erases the table-template area hatches in db, adding each hatch's layer to
        /// layers once, compared ignoring case. The table layer defaults to "0" and is replaced by
        /// the layer of the first enabled layer scheme named exactly "Tables".
        /// </summary>
        private void PurgeTableAreas(Database db, List<string> layers)
        {
            if (db == null)
            {
                throw new ArgumentNullException();
            }

            Dictionary<TableType, List<ObjectId>> tableIdsDict = new Dictionary<TableType, List<ObjectId>>();
            Dictionary<ObjectId, IEnumerable<TableType>> areaIdsDict = new Dictionary<ObjectId, IEnumerable<TableType>>();
            String layerName = "0";

            //check if there are tables from project settings
            IEnumerable<IsoSymbolLayerScheme> schemes = from s in Controller.Config.Settings.DefaultTheme.Symbols.LayerSchemes
                                                         where s.Enabled == true
                                                        select s;
            foreach (var scheme in schemes)
            {
                if (string.Equals(scheme.Name, "Tables"))
                {
                    layerName = scheme.LayerName;
                    break;
                }
            }

            // Fills areaIdsDict with area ids mapped to their table types. An empty result is
            // logged as a missing-template error and leaves layers unchanged.
            TableEntityFactory.GetTableTemplateDicts(db, areaIdsDict, tableIdsDict, _log, false, layerName, true);

            if (areaIdsDict.Count == 0)
            {
                _log.Message(LogLevel.Error, Resources.TableTemplatesNotFoundError);
                return;
            }

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (KeyValuePair<ObjectId, IEnumerable<TableType>> kvp in areaIdsDict)
                {
                    ObjectId id = kvp.Key;
                    // Each area is opened for write up front because it will be erased; an already
                    // erased area still contributes its layer.
                    Hatch area = (Hatch)tr.GetObject(id, OpenMode.ForWrite);

                    if (area == null)
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(area.Layer) && 
                        !layers.Contains(area.Layer, StringComparer.OrdinalIgnoreCase))
                    {
                        layers.Add(area.Layer);
                    }

                    if (area != null && !area.IsErased)
                    {
                        area.Erase();
                    }
                }

                tr.Commit();
            }
        }

        /// <summary>
        /// Erases every non-erased model-space hatch whose extension dictionary has an ISO_AREA
        /// entry, recording its layer. Hatches without an extension dictionary are skipped.
        /// </summary>
        private void PurgeDrawNoDrawAreas(Database db, List<string> layers)
        {
            if (db == null || layers == null)
            {
                throw new ArgumentNullException();
            }

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                if (bt == null)
                {
                    return;
                }

                BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                if (ms == null)
                {
                    return;
                }

                foreach (ObjectId id in ms)
                {
                    Hatch area = tr.GetObject(id, OpenMode.ForRead) as Hatch;
                    
                    if (area == null || area.IsErased)
                    {
                        continue;
                    }

                    DBDictionary extDict;
                    
                    if (!area.ExtensionDictionary.IsNull)
                    {
                        extDict = (DBDictionary)tr.GetObject(area.ExtensionDictionary, OpenMode.ForRead);

                        if (extDict != null &&  extDict.Contains("ISO_AREA"))
                        {
                            if (!string.IsNullOrEmpty(area.Layer) && 
                                !layers.Contains(area.Layer, StringComparer.OrdinalIgnoreCase))
                            {
                                layers.Add(area.Layer);
                            }

                            // Opened for write only once the hatch is known to be an area, so
                            // other hatches stay read-only.
                            area.UpgradeOpen();
                            area.Erase();
                        }
                    }
                }

                tr.Commit();
            }
        }

        /// <summary>
        /// Moves every model-space entity on a listed layer (compared ignoring case) to layer 0,
        /// then erases the matching layer records. Entities are moved before their layer is erased.
        /// Entities in paper space or inside blocks are not moved.
        /// </summary>
        private void PurgeAreaLayers(Database db, List<string> layers)
        {
            if (db == null || layers == null)
            {
                throw new ArgumentNullException();
            }

            if (layers.Count == 0)
            {
                return;
            }

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                if (bt == null)
                {
                    return;
                }

                BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                if (ms == null)
                {
                    return;
                }

                foreach (ObjectId id in ms)
                {
                    Entity entity = tr.GetObject(id, OpenMode.ForRead) as Entity;

                    if (entity == null)
                    {
                        continue;
                    }
                    string matchingLayer = layers.FirstOrDefault(l => string.Compare(entity.Layer, l, StringComparison.OrdinalIgnoreCase) == 0);
                    if (matchingLayer != null)
                    {
                        entity.UpgradeOpen();
                        entity.Layer = DefaultLayer;
                    }
                }

                LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                if (lt == null)
                {
                    return;
                }

                // Layer ids are copied into a list first, so records are erased after the layer
                // table has been enumerated rather than during it.
                List<ObjectId> layerIds = new List<ObjectId>();

                foreach (ObjectId id in lt)
                {
                    layerIds.Add(id);
                }

                foreach (ObjectId id in layerIds)
                {
                    LayerTableRecord layer = tr.GetObject(id, OpenMode.ForRead) as LayerTableRecord;

                    if (layer == null)
                    {
                        continue;
                    }

                    if (layers.Contains(layer.Name, StringComparer.OrdinalIgnoreCase))
                    {
                        layer.UpgradeOpen();
                        layer.Erase();
                        // Removing each erased name lets the loop stop early once all listed
                        // layers are gone; names that match no layer record leave the loop running
                        // to the end of the table.
                        layers.Remove(layer.Name);
                    }

                    if (layers.Count == 0)
                    {
                        break;
                    }
                }

                tr.Commit();

            }
        }

        /// <summary>
        /// Throws, after logging and flagging the run, when a full path is longer than 255
        /// characters; null or empty paths pass.
        /// </summary>
        private void CheckMaxFullFileNameLength(string strFullFileName)
        {
            if (!string.IsNullOrEmpty(strFullFileName) && strFullFileName.Length > 255)
            {
                Controller.ErrorsEncountered = true;
                _log.MessageFormat(LogLevel.Error, Resources.MaxFullFileNameLengthFail, strFullFileName);
                throw new UnauthorizedAccessException(string.Format(Resources.MaxFullFileNameLengthFail, strFullFileName));
            }           
        }

        /// <summary>
        /// Returns a name, without folder or extension, that can be written in outputdir.
        /// Candidates are tried in order: filename itself, then "filename (2)", "filename (3)" and
        /// so on up to 65534. A candidate is skipped when overwrite is off and it is already in
        /// existing, or when opening it for write throws. The chosen full path is added to
        /// existing, so later calls in the same run avoid it. For example, with "L-1.dwg" present
        /// and overwrite off, the result is "L-1 (2)".
        /// </summary>
        private string GenerateWritableFileName(List<string> existing, string outputdir, string filename, string extension, bool overwrite)
        {
            int i;
            string lastFileName = filename;
            for (i = 1; i < UInt16.MaxValue; i++)
            {
                if (i > 1)
                {
                    lastFileName = string.Format("{0} ({1})", filename, i);
                }

                string fullname = Path.Combine(outputdir, lastFileName + extension);
                CheckMaxFullFileNameLength(fullname);
                FileStream stream = null;

                try
                {
                    if (!overwrite && existing.Contains(fullname, StringComparer.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    // The probe creates the file if it is absent and then deletes it. With
                    // overwrite on, an existing file of that name is deleted here, before SaveAs
                    // writes the new one.
                    stream = File.OpenWrite(fullname);
                    stream.Close();
                    File.Delete(fullname);
                    existing.Add(fullname);
                    break;
                }
                catch
                {
                    continue;
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
            }

            // The counter reaches UInt16.MaxValue only when no candidate worked. Without overwrite
            // this throws; with overwrite it logs the failure and returns the last candidate
            // tried.
            if (i >= UInt16.MaxValue)
            {
                if (!overwrite)
                {
                    throw new UnauthorizedAccessException(string.Format(Resources.GenerateAltFileNameFail, i));
                }
                else
                {
                    Controller.ErrorsEncountered = true;
                    _log.MessageFormat(LogLevel.Error, Resources.GenerateAltFileNameFail, i);
                }
            }
            else if(filename != lastFileName)
            {
                // A warning records the rename whenever a numbered name was chosen.
                _log.MessageFormat(LogLevel.Warning, Resources.DuplicateFileName, filename + DWG_EXTENSION, lastFileName + DWG_EXTENSION);
            }

            return lastFileName;
        }

        /// <summary>
        /// Fills the table templates for the model's table component, starting in database. Each
        /// time the factory returns false, the current drawing is added under the next free key
        /// (unless it is database), and a fresh drawing is made from the template for the next
        /// call. The last drawing used is added after the loop. For example, with two drawings and
        /// two false returns, keys 2 and 3 receive the new drawings. Without a table entity nothing
        /// happens.
        /// </summary>
        private void PopulateTableTemplates(SortedList<int, Database> databases, 
                                            Database database, 
                                            List<DrawingEntity> entities, 
                                            string dwtPath,
                                            IsoConfigDefinition config)
        {
            if (databases == null ||
                database == null ||
                entities == null)
            {
                throw new ArgumentNullException();
            }

            IEnumerable<DrawingEntity> tableSpaceEntities = entities.Where(ent => ent.Component is Ai.Data.Table);
            if (tableSpaceEntities.Count() == 0)
            {
                return;
            }

            // Only the first table entity's component is used.
            Ai.Data.Table tableComponent = tableSpaceEntities.First().Component as Ai.Data.Table;

            TableEntityFactory tableFactory = new TableEntityFactory(Controller);
            tableFactory.Init();

            Database db = database;
            int count = databases.Count;

            while (!tableFactory.PopulateTableTemplates(db, tableComponent, false, null))
            {
                if (db != database)
                {
                    databases.Add(count++, db);
                }

                db = CreateDrawing(dwtPath, config, Controller.Symbol);
            }

            if (db != database)
            {
                databases.Add(count, db);
            }

            tableFactory.Terminate();
        }


        /// <summary>
        /// For each entry of exactly two entities with non-null ids, moves the second entity above
        /// the first in the draw order of the block that owns the second. Entries of any other size
        /// are ignored.
        /// </summary>
        private void ChangeDrawOrderforAnnotations(List<IEnumerable<DrawingEntity>> specialDrawOrderList, Acd.Database db)
        {
            foreach(IEnumerable<DrawingEntity> id in specialDrawOrderList)
            {
                if(id.Count() == 2)
                {
                    ObjectId ToBeDrawn = id.ElementAt(0).ObjectId;
                    ObjectId ReferenceObject = id.ElementAt(1).ObjectId;
                    if (ToBeDrawn != ObjectId.Null && ReferenceObject != ObjectId.Null)
                    {
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            Entity ent = tr.GetObject(ReferenceObject, OpenMode.ForRead) as Entity;
                            BlockTableRecord ModelSpace = tr.GetObject(ent.BlockId, OpenMode.ForRead) as BlockTableRecord;
                            DrawOrderTable TablePtr = tr.GetObject(ModelSpace.DrawOrderTableId, OpenMode.ForWrite) as DrawOrderTable;
                            ObjectIdCollection Annotations = new ObjectIdCollection();
                            Annotations.Add(ReferenceObject);
                            TablePtr.MoveAbove(Annotations, ToBeDrawn);
                            tr.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects every model-space object id into entityIds, except tables and references to the
        /// configured title-block or north-arrow block. Multileaders are also added to leaderIds.
        /// Both collections belong to the caller and are only appended to.
        /// </summary>
        private void GetAllMLeaderAndEntityIds(Database db, ObjectIdCollection leaderIds, ObjectIdCollection entityIds)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                if (bt != null)
                {
                    BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                    foreach (ObjectId id in ms)
                    {
                        if (id.ObjectClass == RXObject.GetClass(typeof(Acd.Table)))
                        {
                            continue;
                        }

                        if (id.ObjectClass == RXObject.GetClass(typeof(BlockReference)))
                        {
                            BlockReference blockRef = tr.GetObject(id, OpenMode.ForRead) as BlockReference;

                            if (blockRef != null &&
                                (blockRef.Name == Controller.Config.Settings.TitleBlock.Symbol ||
                                 blockRef.Name == Controller.Config.Settings.View.NorthArrow.Symbol))
                            {
                                continue;
                            }
                        }

                        entityIds.Add(id);

                        if (id.ObjectClass == RXObject.GetClass(typeof(MLeader)))
                        {
                            leaderIds.Add(id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses which of two crossing leaders is cut by comparing the absolute slope between the
        /// first and last vertex of each leader's first branch; a vertical line counts as
        /// double.MaxValue. The flatter leader is gapped, and leader1 is gapped on a tie or when
        /// either leader lacks a two-vertex first branch. For example, leader1 from (0,0) to (2,1)
        /// has slope 0.5 and leader2 from (0,0) to (1,3) has slope 3, so leader1 is gapped.
        /// </summary>
        private void FindLeaderIdToBeGapped(Database db, ObjectId idLeader1, ObjectId idLeader2, out ObjectId idLeaderToBeGapped, out ObjectId idLeaderCrossed)
        {
            idLeaderToBeGapped = idLeader1;
            idLeaderCrossed = idLeader2;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                MLeader leader1 = tr.GetObject(idLeader1, OpenMode.ForRead) as MLeader;
                MLeader leader2 = tr.GetObject(idLeader2, OpenMode.ForRead) as MLeader;

                if (leader1 == null || leader2 == null ||
                    leader1.LeaderCount < 1 || leader2.LeaderCount < 1 ||
                    leader1.VerticesCount(0) < 2 || leader2.VerticesCount(0) < 2)
                {
                    return;
                }

                Point3d firstVertex1 = leader1.GetFirstVertex(0);
                Point3d lastVertex1 = leader1.GetLastVertex(0);
                double slope1 = double.MaxValue;
                if (!Util.FuzzyEqual(firstVertex1.X, lastVertex1.X))
                {
                    slope1 = Math.Abs((firstVertex1.Y - lastVertex1.Y) / (firstVertex1.X - lastVertex1.X));
                }

                Point3d firstVertex2 = leader2.GetFirstVertex(0);
                Point3d lastVertex2 = leader2.GetLastVertex(0);
                double slope2 = double.MaxValue;
                if (!Util.FuzzyEqual(firstVertex2.X, lastVertex2.X))
                {
                    slope2 = Math.Abs((firstVertex2.Y - lastVertex2.Y) / (firstVertex2.X - lastVertex2.X));
                }

                if (slope2 < slope1)
                {
                    idLeaderToBeGapped = idLeader2;
                    idLeaderCrossed = idLeader1;
                }
            }
        }

        /// <summary>
        /// Gaps one of two crossing multileaders and records the pair as (gapped, crossed). The
        /// call does nothing when both ids are equal, or when a recorded pair already has idLeader2
        /// gapped by idLeader1.
        /// </summary>
        private void CreateGapOnCrossedLeaderLines(Database db, ObjectId idLeader1, ObjectId idLeader2, List<Pair<ObjectId>> processedLeaderIds)
        {
            //  Check if the results are different
            //  and if the leaders pair wasn't processed
            if (idLeader1 == idLeader2
                || processedLeaderIds.Where(P => P.Second == idLeader1).Select(P => P.First).Contains(idLeader2))
            {
                return;
            }
            ObjectId idLeaderToBeGapped;
            ObjectId idLeaderCrossed;
            FindLeaderIdToBeGapped(db, idLeader1, idLeader2, out idLeaderToBeGapped, out idLeaderCrossed);

            GapGenerator.CreateLeaderLineGap(idLeaderToBeGapped, idLeaderCrossed);
            processedLeaderIds.Add(new Pair<ObjectId>(idLeaderToBeGapped, idLeaderCrossed));
        }

        /// <summary>
        /// Stores each entity's geometric extents, projected onto the XY plane, as a rectangle;
        /// these serve as a cheap overlap test before the exact intersection.
        /// </summary>
        private void GetAllEntityExtents2d(Database db, ObjectIdCollection entityIds, Dictionary<ObjectId, System.Windows.Rect> ditEntityRects)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in entityIds)
                {
                    Entity entity = tr.GetObject(id, OpenMode.ForRead) as Entity;
                    Extents3d extent = entity.GeometricExtents;
                    System.Windows.Rect rect = new System.Windows.Rect(new System.Windows.Point(extent.MinPoint.X, extent.MinPoint.Y), 
                                                         new System.Windows.Point(extent.MaxPoint.X, extent.MaxPoint.Y));
                    ditEntityRects[id] = rect;
                }
            }
        }

        /// <summary>
        /// Tests only bounding-rectangle overlap. Both ids must already be in the dictionary,
        /// otherwise the lookup throws KeyNotFoundException.
        /// </summary>
        private bool DoesLeaderIntersectWith(ObjectId idLeader, ObjectId idEntity, Dictionary<ObjectId, System.Windows.Rect> dictEntityExtents2d)
        {
            System.Windows.Rect rectLeader = dictEntityExtents2d[idLeader];
            System.Windows.Rect rectEntity = dictEntityExtents2d[idEntity];
            return rectLeader.IntersectsWith(rectEntity);
        }

        /// <summary>
        /// Reports whether the entity meets the leader at an end instead of crossing it. It returns
        /// true when the entity is a block reference touching the leader at most once, or when any
        /// intersection point equals the first or last vertex of the leader's first branch. It
        /// returns false when either object is missing or the leader has no usable branch.
        /// </summary>
        private bool DoesIntersectWithLeaderAtVertex(Database db, ObjectId idLeader, ObjectId idEntity)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                MLeader leader = tr.GetObject(idLeader, OpenMode.ForRead) as MLeader;
                Entity entity = tr.GetObject(idEntity, OpenMode.ForRead) as Entity;

                if (leader != null && entity != null &&
                    leader.LeaderCount >= 1 && leader.VerticesCount(0) >= 2)
                {

                    Acge.Point3dCollection points = new Acge.Point3dCollection();
                    leader.IntersectWith(entity, Intersect.OnBothOperands, points, IntPtr.Zero, IntPtr.Zero);
                    
                    //  Leader and note block intersecting at start point of leader
                    if ((entity is Acd.BlockReference) && (points.Count <= 1))
                    {
                        return true;
                    }
                    foreach (Point3d point in points)
                    {
                        if (point.IsEqualTo(leader.GetFirstVertex(0)) || point.IsEqualTo(leader.GetLastVertex(0)))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks each multileader against each other collected entity. A leader whose extents
        /// overlap an entity, and which crosses it away from its end points, is gapped.
        /// Leader-to-leader crossings go through CreateGapOnCrossedLeaderLines so that only one
        /// leader of a pair is cut, while any other entity always cuts the leader. The work grows
        /// with the number of leaders times the number of entities.
        /// </summary>
        private void CreateLeaderLineGaps(Database db)
        {
            ObjectIdCollection entityIds = new ObjectIdCollection();
            ObjectIdCollection leaderIds = new ObjectIdCollection();
            GetAllMLeaderAndEntityIds(db, leaderIds, entityIds);
            Dictionary<ObjectId, System.Windows.Rect> ditEntityExtents2d = new Dictionary<ObjectId, System.Windows.Rect>();
            GetAllEntityExtents2d(db, entityIds, ditEntityExtents2d);
            List<Pair<ObjectId>> processedLeaderIds = new List<Pair<ObjectId>>();
            foreach (ObjectId idLeader in leaderIds)
            {
                foreach (ObjectId idEntity in entityIds)
                {
                    if (idLeader == idEntity)
                    {
                        continue;
                    }
                    if (DoesLeaderIntersectWith(idLeader, idEntity, ditEntityExtents2d) &&
                        !DoesIntersectWithLeaderAtVertex(db, idLeader, idEntity))
                    {
                        if (leaderIds.Contains(idEntity))
                        {
                            CreateGapOnCrossedLeaderLines(db, idLeader, idEntity, processedLeaderIds);
							continue;
                        }
					    GapGenerator.CreateLeaderLineGap(idLeader, idEntity); 
                    }
                }
            }
        }
        
	    /// <summary>
	    /// For each dimension that lists intersected dimension GUIDs, finds the dimension whose
	    /// IntersectionGuid matches each listed GUID and gaps the pair through GapGenerator.
	    /// Unmatched GUIDs and null object ids are skipped. Only the collection passed in is
	    /// searched, so no match is found across the two collections.
	    /// </summary>
	    private void CreateDimensionExtensionLineGaps(IEnumerable<DrawingEntity> entities)
		{
            IEnumerable<DrawingEntity> modelSpaceDimensions = from D in entities where D.Component is Ai.Data.Dimension select D;
            IEnumerable<DrawingEntity> dimensionsWithIntersections = modelSpaceDimensions.Where(D => (D.Component as Ai.Data.Dimension).IntersectedDimensionGuids.Count > 0);
            foreach (DrawingEntity dimensionEntity in dimensionsWithIntersections)
            {
                Ai.Data.Dimension dimension = dimensionEntity.Component as Ai.Data.Dimension;
                foreach (string IntersectionGuid in dimension.IntersectedDimensionGuids)
                {
                    DrawingEntity intersectedEntity = modelSpaceDimensions.Where(D => (D.Component as Ai.Data.Dimension).IntersectionGuid == IntersectionGuid).FirstOrDefault();

                    ObjectId idDimension = dimensionEntity.ObjectId;
                    ObjectId idIntersectedDimension = intersectedEntity == null ? ObjectId.Null : intersectedEntity.ObjectId;
                    if (!idDimension.IsNull && !idIntersectedDimension.IsNull)
                    {
                        GapGenerator.CreateDimensionExtensionLineGap(idDimension, idIntersectedDimension); 
                    }
                }
            }
		}

        /// <summary>
        /// Saves every drawing of every group and records the saved paths and GUIDs. Drawing k of a
        /// group is saved under the group's file name when k is 0, and under an overflow label when
        /// k is above 0. Before saving, each drawing gets the common attributes: the batch count,
        /// its 1-based group index and the drawing name as its number in batch.
        /// </summary>
        private void SaveDrawings(Dictionary<Pair<string>, SortedList<int, Database>> groups, OverflowSheet ofs)
        {
            if (groups == null)
            {
                throw new ArgumentNullException("groups");
            }

            if (ofs == null)
            {
                throw new ArgumentNullException("ofs");
            }

            bool overwrite = Controller.Config.Settings.Output.Overwrite;

            // Drawing files already in the folder seed the name list, so without overwrite new
            // names avoid them.
            List<string> existing = new List<string>(Directory.GetFiles(OutputPath, "*" + DWG_EXTENSION));

            string index = Core.Service.DataService.Index;
            string count = Core.Service.DataService.Count;
            string numInBatch = DataColumns.NumberInBatch.ToString();

            AttributeDictionary common = new AttributeDictionary();
            // The count covers all groups, while the index counts only groups with a database
            // list. For example, with three groups the count is "3" and the second group's
            // drawings get index "2".
            common[count] = groups.Count.ToString();

            int i = 0;
            bool bFileGenerationError = false;
            var dbgns = from g in groups
                        where g.Value != null
                        select g;

            foreach (var group in dbgns)
            {
                i++;

                IList<int> keys = group.Value.Keys;
                for (int k = 0; k < keys.Count; k++)
                {
                    bFileGenerationError = false;
                    string fileName = group.Key.First;

                    if (k > 0)
                    {
                        // The sheet number is k - 1: the first extra drawing is labelled with 0
                        // and the second with 1.
                        ofs.CurrentNumber = k - 1;
                        fileName = ofs.GenerateLabel(fileName);
                    }

                    Database database = group.Value[k];

                    if (database != null)
                    {
                        common[index] = i.ToString();
                        common[numInBatch] = group.Key.Second;

                        PopulateAttributes(database, common);

                        //  Store the old filename of the drawing to be rendered later
                        fileName = GenerateWritableFileName(existing, OutputPath, fileName, DWG_EXTENSION, overwrite);
                        string fullname = Path.Combine(OutputPath, fileName + DWG_EXTENSION);
                        CheckMaxFullFileNameLength(fullname);

                        // A new GUID is set as the drawing's fingerprint before AddPlantHint,
                        // which reads it back from the database.
                        string guid = System.Guid.NewGuid().ToString();
                        // A save failure is logged and flags the run but does not stop later
                        // drawings; the database is disposed whether or not the save worked.
                        try
                        {
                            database.FingerprintGuid = guid;
                            AddPlantHint(database);
                            database.SaveAs(fullname, DwgVersion.Current);
                        }
                        catch (System.Exception ex)
                        {
                            Controller.ErrorsEncountered = bFileGenerationError = true;
                            _log.MessageFormat(LogLevel.Error, Ai.Properties.Resources.FileSaveFail, fullname);
                            _log.Message(LogLevel.Debug, ex);
                        }
                        finally
                        {
                            database.Dispose();
                        }

                        // Only successful saves are reported through GeneratedFiles and
                        // GeneratedFileGuids.
                        if (!bFileGenerationError)
                        {
                            _generatedDrawings.Add(fullname);
                            _generatedGuids.Add(guid);
                            _log.MessageFormat(LogLevel.Info, Ai.Properties.Resources.GeneratedDwg, fullname);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ensures that the named-objects dictionary holds an Autodesk_PNP dictionary with a
        /// PNP_PROJECTMGR subdictionary. It then writes hint info carrying the drawing's
        /// fingerprint GUID, a project file name and the Iso file type. Any exception is swallowed,
        /// so a drawing without the hint is still saved.
        /// </summary>
        private void AddPlantHint(Database db)
        {
            try
            {
                string guid = db.FingerprintGuid;

                using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    DBDictionary namedObjects = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
                    DBDictionary isoDict = null;

                    // Dictionaries are created only when missing, so repeated calls on one drawing
                    // reuse them.
                    if (!namedObjects.Contains("Autodesk_PNP"))
                    {
                        isoDict = new DBDictionary();
                        ObjectId result = namedObjects.SetAt("Autodesk_PNP", isoDict);
                        tr.AddNewlyCreatedDBObject(isoDict, true);
                    }
                    else
                    {
                        isoDict = (DBDictionary)tr.GetObject(namedObjects.GetAt("Autodesk_PNP"), OpenMode.ForWrite);
                    }

                    if (!isoDict.Contains("PNP_PROJECTMGR"))
                    {
                        DBDictionary hintDict = new DBDictionary();
                        isoDict.SetAt("PNP_PROJECTMGR", hintDict);
                        tr.AddNewlyCreatedDBObject(hintDict, true);
                    }

                    var hint = new PnPDrawingHintInfo(tr, db);
                    hint.FileGuid = guid;
                    hint.PlantProjectXML = "Project.xml";
                    hint.FileType = "Iso";
                    tr.Commit();
                }
            }
            catch { }
        }

        /// <summary>
        /// Writes values into the title block. Each configured attribute whose key is present in
        /// attributes (ignoring case) with a non-empty value gives its tag that value. On each
        /// direct reference of the title block, matching attribute references are updated, and
        /// missing ones are created from the block's definition. Returns without changes when
        /// attributes or the config are missing or the block has no attribute definitions.
        /// </summary>
        private void PopulateAttributes(Database db, AttributeDictionary attributes)
        {
            if (db == null)
            {
                throw new ArgumentNullException();
            }

            IsoTitleBlockConfig titleBlockConfig = Controller.Config.Settings.TitleBlock;

            if (attributes == null || 
                titleBlockConfig == null ||
                string.IsNullOrEmpty(titleBlockConfig.Symbol) ||
                titleBlockConfig.Attributes.Count <= 0)
            {
                return;
            }

            var  tagToValue = new Dictionary<string, string>();

            IEnumerable<IsoTitleBlockAttribute> tbAttributesToConsider =
                from a in titleBlockConfig.Attributes
                where !string.IsNullOrEmpty(a.Key) && !string.IsNullOrEmpty(a.Tag)
                select a;

            foreach (IsoTitleBlockAttribute attribute in tbAttributesToConsider)
            {
                // When two configured attributes share a tag, the later value overwrites the
                // earlier one.
                if (attributes.AllKeys.Contains(attribute.Key, StringComparer.OrdinalIgnoreCase))
                {
                    string value = attributes[attribute.Key];
                    if (!string.IsNullOrEmpty(value))
                    {
                        tagToValue[attribute.Tag] = value;
                    }
                }
            }

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord titleBlockTableRecord = (BlockTableRecord)tr.GetObject(blockTable[titleBlockConfig.Symbol], OpenMode.ForRead);

                if (!titleBlockTableRecord.HasAttributeDefinitions)
                {
                    return;
                }

                Dictionary<string, AttributeDefinition> tags = new Dictionary<string, AttributeDefinition>();
                foreach (ObjectId id in titleBlockTableRecord)
                {
                    if (id.ObjectClass != RXObject.GetClass(typeof(AttributeDefinition)))
                    {
                        continue;
                    }

                    AttributeDefinition def = tr.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                    // Definitions are kept only for tags that will be written, compared ignoring
                    // case.
                    if (def == null || !tagToValue.Keys.Contains(def.Tag, StringComparer.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }

                    tags.Add(def.Tag, def);
                }

                // Pairs every value with its definition by tag, ignoring case, giving the
                // definition to copy and the text to write.
                var tagsToWrite = tagToValue.SelectMany(value => tags, (value, tag) => new { value, tag }).
                                            Where(a => string.Compare(a.value.Key, a.tag.Key, ignoreCase: true) == 0).
                                                Select(a => new { AttDef = a.tag.Value, Content = a.value.Value });

                // Only direct references of the title block are updated; references nested in
                // other blocks are not included.
                ObjectIdCollection titleBlockRefs = titleBlockTableRecord.GetBlockReferenceIds(true, false);
                foreach (ObjectId id in titleBlockRefs)
                {
                    
                    BlockReference titleBlock = (BlockReference)tr.GetObject(id, OpenMode.ForWrite);

                    foreach (var tagToWrite in tagsToWrite)
                    {
                        bool textupdated = false;
                        foreach (ObjectId attId in titleBlock.AttributeCollection)
                        {
                            AttributeReference attRef = (AttributeReference)tr.GetObject(attId, OpenMode.ForWrite);

                            // Existing attributes are matched by exact, case-sensitive tag, while
                            // the earlier lookups ignore case; alignment is readjusted after each
                            // text change.
                            if (string.Compare(attRef.Tag, tagToWrite.AttDef.Tag, ignoreCase: false) == 0)
                            {
                                attRef.TextString = tagToWrite.Content;
                                AdjustTextAlignment(attRef, db);
                                textupdated = true;
                                break;
                            }
                        }

                        if (!textupdated)
                        {
                            // When the reference lacks the attribute, one is built from the
                            // definition with the reference's transform, then added to the
                            // reference and to the transaction.
                            AttributeReference attRef = new AttributeReference();
                            attRef.SetAttributeFromBlock(tagToWrite.AttDef, titleBlock.BlockTransform);
                            attRef.TextString = tagToWrite.Content;
                            titleBlock.AttributeCollection.AppendAttribute(attRef);
                            tr.AddNewlyCreatedDBObject(attRef, true);
                            AdjustTextAlignment(attRef, db);
                        }
                    } 
                }                
                
                tr.Commit();
            }

        }
        /// <summary>
        /// Runs AdjustAlignment with db as the working database, then restores the previous working
        /// database; null arguments do nothing.
        /// </summary>
        private void AdjustTextAlignment(DBText txt, Database db)
        {
            if (txt == null || db == null)
            {
                return;
            }

            Database wdb = HostApplicationServices.WorkingDatabase;
            HostApplicationServices.WorkingDatabase = db;
            txt.AdjustAlignment(db);
            HostApplicationServices.WorkingDatabase = wdb;
        }
        /// <summary>
        /// For each weight in spaces, creates that weight's drawing from the template when
        /// databases has none yet, then clones the entities of that weight into the named space of
        /// it. The model and paper space passes share databases, so the entities of weight k from
        /// both passes end up in the same drawing.
        /// </summary>
        private void DispatchEntitiesToDatabases(SortedList<int, Database> databases,
            SortedList<int, List<DrawingEntity>> spaces, string targetSpace,
            Database stagingDb, string dwtPath, IsoConfigDefinition config)
        {
            foreach (KeyValuePair<int, List<DrawingEntity>> weight in spaces)
            {
                //  Create a new database for the currently handled weight if not already created
                if (!databases.ContainsKey(weight.Key))
                {
                    databases[weight.Key] = CreateDrawing(dwtPath, config, Controller.Symbol);
                }

                Database database = databases[weight.Key];

                //  Get all the object Ids from the entities to clone
                IEnumerable<ObjectId> objIds = from entity in weight.Value
                                               select entity.ObjectId;

                //  Clone the entities into the correct weighted drawing
                CloneRecords(database, targetSpace, objIds);
            }
        }

        /// <summary>
        /// Returns the id of the named block table record, or ObjectId.Null when the drawing has no
        /// such space.
        /// </summary>
        private ObjectId GetSpaceId(Database database, string space)
        {
            using (Transaction tr = database.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(database.BlockTableId, OpenMode.ForRead);

                return bt.Has(space) ? bt[space] : ObjectId.Null;
            }
        }

        /// <summary>
        /// Undo recording is turned off in the target while cloning and turned back on afterwards;
        /// when the space is missing, nothing is cloned.
        /// </summary>
        private void CloneRecords(Database target, string space, IEnumerable<ObjectId> ids)
        {            
            target.DisableUndoRecording(true);

            ObjectId idSpace = GetSpaceId(target, space);

            if (!idSpace.IsNull)
            {
                Util.CloneRecords(idSpace, new ObjectIdCollection(ids.ToArray()));
            }

            target.DisableUndoRecording(false);
        }

        /// <summary>
        /// Builds the labeller for overflow sheet names from the label settings; throws on a null
        /// config.
        /// </summary>
        private static OverflowSheet CreateOverflowSheet(IsoAutoLabelingConfig config)
        {
            if (config == null)
            {
                throw new System.ArgumentNullException();
            }

            OverflowSheet overflowSheet = new OverflowSheet(config.Prefix, config.Suffix, config.AutoLabelOption,config.Separator, config.NumberOfDigits, config.StartFrom);
            return overflowSheet;  
        }
        
        /// <summary>
        /// Writes a single model to a drawing in path, using a fresh controller that takes the
        /// model's settings when they are present. The clone's file name falls back to the line
        /// number, gets "-IsoModel" appended and is then passed through format. For example, line
        /// number "L-1" and format "Copy_{0}" give "Copy_L-1-IsoModel". The controller is then
        /// initialized, processes its input and terminates.
        /// </summary>
        public static void Save(IsoModel model, string path, string format)
        {
            Controller controller = new Controller();

            if (model.Controller != null && model.Controller.Config.Settings != null)
            {
                controller.Config.Settings = model.Controller.Config.Settings;
            }
            
            MemorySource source = new MemorySource(controller);

            IsoModel clone = model.Clone();

            source.Enqueue(clone);

            if (string.IsNullOrEmpty(clone.FileName))
            {
                clone.FileName = clone.LineNumber;
            }

            clone.FileName += "-IsoModel";

            // A format without a {0} placeholder replaces the name entirely, and an empty format
            // leaves it unchanged.
            if (!string.IsNullOrEmpty(format))
            {
                clone.FileName = string.Format(format, clone.FileName);
            }
            

            DWGWriter writer = new DWGWriter(controller);
            writer.OutputPath = path;
            controller.EntityFactory = new Aisfc.IsoEntityFactory(controller);
            controller.Input = source;
            controller.Output = writer;
            controller.Init();
            controller.ProcessInput();
            controller.Terminate();
        }
        #endregion Write

        #region Classes

        /// <summary>
        /// Queue-backed source that lets Save hand a single model to the controller directly.
        /// </summary>
        internal class MemorySource : QueueSource<IsoModel>
        {
            public MemorySource(Controller controller)
                : base(controller)
            {}

            public void Enqueue(IsoModel model)
            {
                base.Enqueue(model);
            }
        }

        #endregion Classes

        #endregion Methods
    }
}
