/*
 * Turns imported AutoPlant parts into Plant P&ID graphical styles and project classes. CreateBlock
 * reuses or builds a block definition from a part's entities and moves its base point to the block
 * origin. It then adds attachment points by part type and folds in a relief valve's actuator. The
 * resulting block id can feed CreateAssetStyle, while CreateSlineStyle builds line styles from a
 * source entity's display properties. Both style creators register the style by name, call
 * UpdateStyleInClasses to write the name onto every mapped class that uses it, and copy the style
 * to the project symbol style database when one is open. CreateValidateClass makes sure a class
 * table exists, links it to styles and a tag format, and adds string columns for mapped
 * properties; most failures are logged through WriteLog and reported as ObjectId.Null or false
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.LayerManager;
using Autodesk.ProcessPower.Styles;
using JoinType = Autodesk.ProcessPower.Styles.JoinType;
using Autodesk.ProcessPower.PnPLicensing;
using Autodesk.ProcessPower.ProjectManager;
using ProjectDatabaseLayoutManager = Autodesk.ProcessPower.ProjectDatabaseLayoutManager;

namespace PnID_AutoPLANT
{
    public partial class PnIDImport
    {
        #region CreateStyles

        /// <summary>
        /// Create a dynamic block from an AutoPlant part object
        /// </summary>
        /// <param name="db">Database to hold the block</param>
        /// <param name="dlm">DataLinks to use</param>
        /// <param name="dsc">Part class description</param>
        /// <param name="sec">Section description</param>
        /// <param name="styleName">Graphical style name</param>
        /// <param name="bAnonymous">Create a anonymous block</param>
        /// <param name="partEnt">AutoPlant object</param>
        /// <param name="position">Block's insertion point</param>
        /// <param name="scale">Block's scale</param>
        /// <param name="rotation">Block's rotation</param>
        /// <param name="partType">Part type</param>
        /// <param name="joinType">Graphical style's join type option</param>
        /// <returns>The id of the created block</returns>
        private ObjectId CreateBlock(Database db, DataLinksManager dlm, Section.ClassDsc dsc, Section sec, String styleName, bool bAnonymous, AutoPlantEntity partEnt
            , out Point3d position, out Scale3d scale, out double rotation, PartType partType, Autodesk.ProcessPower.Styles.JoinType joinType)
        {
            // The out values start as an identity placement, so every return path, including the
            // early null returns, leaves the caller a defined position, unit scale and zero
            // rotation.
            position = Point3d.Origin;
            scale = new Scale3d(1.0, 1.0, 1.0);
            rotation = 0.0;
            #region bCreated

            // Any exception not caught by an inner handler ends here, is logged with the style
            // name and yields ObjectId.Null.
            try
            {
                // blockId is the block this method returns: the part's existing definition, the
                // result of ConvertAnnotationBlock, or a newly built record.
                ObjectId blockId = ObjectId.Null;

                // bCreated marks that a new definition was made rather than an existing one
                // reused, and bDynamic marks that the single source block reference has dynamic
                // properties; together they decide whether attachment points are added later.
                bool bCreated = false;
                bool bDynamic = false;

                // check for empty object (possible for external references in the parents drawing)
                if (partEnt.EntityIds.Count == 0)
                {
                    // Without geometry there is nothing to clone or measure, so no block is made
                    // and the caller gets ObjectId.Null with the default placement.
                    WriteLog("Error: object has no referenced geometry", -1);
                    return ObjectId.Null;
                }

                // first check for actuators, relief valves have extra actuator symbols
                ObjectId actuatorId = ObjectId.Null;
                // Only relief valves are searched for an actuator, and only when the mapping has
                // an "Actuators" section; otherwise actuatorId stays null and the actuator step at
                // the end does nothing.
                if (partType == PartType.ReliefValve)
                {
                    Section actSec = null;
                    Mapping.Sections.TryGetValue("Actuators", out actSec);
                    if (actSec != null)
                    {
                        Section.ClassDsc actDsc = null;
                        AutoPlantEntity actEnt = ExtractActuator(partEnt, actSec, out actDsc);

                        if (actEnt != null)
                        {
                            // Only the first entity id of the extracted actuator is kept; it is
                            // cloned into the block at the end, after the part's own entities have
                            // been processed.
                            actuatorId = actEnt.EntityIds[0];

                            // Don't combine actuator block with other entities
                            // Otherwise the block reference might be moved around if the actuator block is moved
                        }
                    }
                }


                // Check if it's a block reference
                // Find block reference, all of them will be used to create insert attribute points
                Point3d origin = Point3d.Origin;
                // These locals hold the single block reference's placement, definition, transform
                // and block type; when the part does not have exactly one block reference they
                // keep their defaults, so btype stays Unknown and origin stays at the world
                // origin.
                Scale3d oscale = new Scale3d(1.0, 1.0, 1.0);
                double rot = 0.0;
                ObjectId bid = ObjectId.Null;                    
                Matrix3d transform = Matrix3d.Identity;
                BlockType btype = BlockType.Unknown;
                bool hasAttributes = false;
                int nBlocks = 0;
                ObjectId mainBlockId = ObjectId.Null;
                // Counts the block references among the part's entities; mainBlockId ends up as
                // the last one found, which matters only when exactly one exists.
                foreach (ObjectId id in partEnt.EntityIds)
                {
                    if (id.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(BlockReference))))
                    {
                        nBlocks++;
                        mainBlockId = id;
                    }
                }
                // An existing definition is inspected only for exactly one block reference; zero
                // or several references lead to a fresh block built from all entities.
                if (nBlocks == 1)
                {
                    // The transaction is only used for reading; nothing is modified and the commit
                    // just ends it.
                    using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
                    {
                        BlockReference br = trans.GetObject(mainBlockId, OpenMode.ForRead) as BlockReference;

                        blockId = br.BlockTableRecord;

                        // Any dynamic property on the reference marks the block as dynamic, which
                        // later suppresses attachment points when the definition is reused
                        // unchanged.
                        if (br.DynamicBlockReferencePropertyCollection.Count > 0 )                            
                        {
                            bDynamic = true;
                        }

                        // save block location and block id
                        bid = br.BlockTableRecord;
                        origin = br.Position;
                        oscale = br.ScaleFactors;
                        rot = br.Rotation;
                        // Attributes on the reference count like extra entities: they make the
                        // reuse branch below go through ConvertAnnotationBlock even when the part
                        // has no other entities.
                        if (br.AttributeCollection != null && br.AttributeCollection.Count > 0)
                        {
                            hasAttributes = true;
                        }
                        // The full block transform is kept so the angle-block direction points,
                        // given in block space, can be mapped into world coordinates later.
                        transform = br.BlockTransform;
                        // GetBlockType derives the type from the referenced block's name; only
                        // Angle2, Angle3 and Angle4 get special handling in this method.
                        btype = GetBlockType(br.Name);


                        trans.Commit();
                    }                        
                }

                // angle blocks directional points
                Point3d point1 = Point3d.Origin;
                // Direction markers in the angle block's own unit coordinates; they are only used
                // for Angle2 and Angle3 and stay at the origin otherwise.
                Point3d point2 = Point3d.Origin;
                Point3d point3 = Point3d.Origin;
                Point3d point4 = Point3d.Origin;
                switch (btype)
                {
                    case BlockType.Angle2:
                        point1 = new Point3d(0, 0, 0);
                        point2 = new Point3d(0, -0.5, 0);
                        point3 = new Point3d(0.5, 0, 0);

                        // 0.125 * 2.0 * Math.PI is a quarter of pi, a 45 degree turn about point1:
                        // it takes point2 from (0, -0.5) to about (0.354, -0.354) and point3 from
                        // (0.5, 0) to about (0.354, 0.354).
                        Matrix3d rotMat = Matrix3d.Rotation(0.125 * 2.0 * Math.PI, Vector3d.ZAxis, point1);

                        point2 = point2.TransformBy(rotMat);
                        point3 = point3.TransformBy(rotMat);
                        break;
                    // Angle3 uses point1 at (0.5, 0) as its base, with point2 above it, point4
                    // below it and point3 at the block-space origin; no rotation is applied.
                    case BlockType.Angle3:
                        point1 = new Point3d(0.5, 0, 0);
                        point2 = new Point3d(0.5, 0.5, 0);
                        point3 = new Point3d(0, 0, 0);
                        point4 = new Point3d(0.5, -0.5, 0);
                        break;
                }

                // The existing definition is reused only when the part has exactly one block
                // reference and no actuator; an actuator sends the part into the new-block branch
                // even with a single reference.
                if (nBlocks == 1 && actuatorId.IsNull)
                {
                    // object consists only of a block reference, don't move anything 
                    blockId = bid;                    
                    // Reusing the definition means the caller places it with the original
                    // reference's placement, so position, scale and rotation are copied rather
                    // than recomputed.
                    position = origin;
                    scale = oscale;
                    rotation = rot;

                    // Extra entities or attributes mean the reused definition alone does not cover
                    // the part, so the other entity ids go with the main block to
                    // ConvertAnnotationBlock, whose result replaces blockId.
                    if (partEnt.EntityIds.Count > 1 || hasAttributes)
                    {
                        // there are entities beside the block                            
                        // create a new block but reference the existing block

                        bCreated = true;

                        // The main block reference is left out of this list because it is passed
                        // on separately as mainBlockId.
                        ObjectIdCollection ids = new ObjectIdCollection();
                        foreach (ObjectId id in partEnt.EntityIds)
                        {
                            if (id != mainBlockId)
                            {
                                ids.Add(id);
                            }
                        }

                        blockId = ConvertAnnotationBlock(styleName, false, mainBlockId, dsc, sec, ids, true);                            
                    }
                }
                else
                {
                    // Chooses the new block's base point: the reference's insertion point for
                    // Angle2, the transformed point1 for Angle3, or the centre of the entities'
                    // extents for everything else.
                    if (btype == BlockType.Angle2)
                    {
                        position = origin;
                    }
                    else if (btype == BlockType.Angle3)
                    {
                        // point1 is (0.5, 0) in block space, so the base sits half a unit along
                        // the block's own X axis from its insertion point, scaled and rotated by
                        // the reference's transform.
                        position = point1.TransformBy(transform);
                    }
                    else
                    {
                        Extents3d ext = new Extents3d();
                        if (CalculateExtents(partEnt.EntityIds, ref ext, true))
                        {
                            // Example: extents from (0, 0) to (4, 2) give a base point of (2, 1).
                            // If the extents can't be computed, the base falls back to origin,
                            // which is the world origin unless a single block reference set it.
                            position = ext.MinPoint + 0.5 * (ext.MaxPoint - ext.MinPoint);
                        }
                        else
                        {
                            position = origin;
                        }
                    }

                    // mat shifts every clone by minus position, so the chosen base point lands on
                    // the block's origin; the actuator step later builds the same displacement so
                    // the actuator stays aligned with the part.
                    Matrix3d mat = Matrix3d.Displacement(Point3d.Origin - position);

                    if (btype == BlockType.Angle2 || btype == BlockType.Angle3)
                    {
                        // Direction points go from block space to world space through the
                        // reference transform and then through mat, which gives them in the new
                        // block's coordinates, where the attachment points are placed.
                        point2 = point2.TransformBy(transform);
                        point2 = point2.TransformBy(mat);
                        point3 = point3.TransformBy(transform);
                        point3 = point3.TransformBy(mat);
                        point4 = point4.TransformBy(transform);
                        point4 = point4.TransformBy(mat);
                    }

                    // create anonymous of regular block
                    bCreated = true;
                    using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
                    {
                        // The block table is opened for write because a new record is added to it.
                        BlockTable blockTable = trans.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;

                        // "*U" lets AutoCAD generate an anonymous block name; it is kept only when
                        // an anonymous block is requested and the join type is Destroy, otherwise
                        // a unique name is built from the style name.
                        string name = "*U";
                        if (!bAnonymous || joinType != JoinType.Destroy)
                        {
                            name = MakeUniqueBlockName(styleName, blockTable);
                        }

                        BlockTableRecord blockRecord = new BlockTableRecord();
                        blockRecord.Name = name;

                        // The record is added to the table before any entity is appended, so it
                        // already belongs to the database when the clones go in.
                        blockId = blockTable.Add(blockRecord);
                        trans.AddNewlyCreatedDBObject(blockRecord, true);

                        // Each part entity is copied, not moved: the originals stay in the drawing
                        // and a displaced clone goes into the new record. An entity that fails to
                        // clone or transform is skipped without a log entry, so the block can hold
                        // fewer entities than the part.
                        foreach (ObjectId id in partEnt.EntityIds)
                        {
                            try
                            {
                                Entity clone = trans.GetObject(id, OpenMode.ForRead).Clone() as Entity;
                                clone.TransformBy(mat);
                                blockRecord.AppendEntity(clone);
                                trans.AddNewlyCreatedDBObject(clone, true);                                
                            }
                            catch (System.Exception e )
                            {
                            }
                        }

                        // The commit after the loop saves the record and all clones that succeeded
                        // together.
                        trans.Commit();
                        WriteLog(string.Format("Created new block {0} for graphical style {1}", name, styleName), -1);
                    }

                }
                #endregion

                #region Insert attribute points
                // Attachment points are added only when a block exists, when it was built here or
                // is not dynamic, and when the join type is not Destroy.
                if (!blockId.IsNull)
                {
                    if (bCreated || !bDynamic)
                    {
                        // No dynamic blocks, add attribute points
                        if (joinType != JoinType.Destroy)
                        {
                            // bDoit selects the part types that get attachment points; blockExt
                            // and blockPos receive the block's extents and base point from
                            // CalculateBlockExtents.
                            bool bDoit = false;
                            Extents3d blockExt = new Extents3d();
                            Point3d blockPos = Point3d.Origin;
                            switch (partType)
                            {
                                // For assets the decision comes from the project class table:
                                // classes of kind Cap, Gap, LineBreakers, OpenDrainNoPID,
                                // BlindFlange or HoseConnection get none. If the class table can't
                                // be read, the exception is swallowed and bDoit stays false.
                                case PartType.Asset:
                                    {
                                        try
                                        {
                                            {
                                                PnPDatabase pdb = dlm.GetPnPDatabase();
                                                PnPTable pt = pdb.Tables[dsc.Name];
                                                // caps, gaps and linebreakers do not need insert points
                                                // branches have their insert points outside the display range and should be ignored
                                                if (!pt.IsKindOf("Cap") && !pt.IsKindOf("Gap") && !pt.IsKindOf("LineBreakers") && !pt.IsKindOf("OpenDrainNoPID") && !pt.IsKindOf("BlindFlange") && !pt.IsKindOf("HoseConnection"))
                                                    bDoit = true;
                                            }

                                        }
                                        catch
                                        { }
                                        break;
                                    }
                                // These part types always get attachment points; any part type not
                                // listed in this switch gets none.
                                case PartType.Valve:
                                case PartType.Instrument:
                                case PartType.ControlValve:
                                case PartType.ReliefValve:
                                case PartType.Reducer:
                                case PartType.Tiein:
                                case PartType.SpecItem:
                                    bDoit = true;
                                    break;
                            }

                            bool bInsertOk = false;
                            if (bDoit)
                            {
                                // Points are placed only if the block's extents can be computed; a
                                // false return skips them.
                                bInsertOk = CalculateBlockExtents(blockId, ref blockExt, out blockPos);
                            }

                            if (bInsertOk)
                            {
                                // A failure while adding points is swallowed; points already added
                                // stay in the block.
                                try
                                {
                                    // The candidate points lie on the extents box: left and right
                                    // at its X limits at the base point's height, and the vertical
                                    // pair at its Y limits on the base point's X, with PointBottom
                                    // taking the larger Y and PointTop the smaller.
                                    Point3d PointLeft = new Point3d(blockExt.MinPoint.X, blockPos.Y, blockPos.Z);
                                    Point3d PointRight = new Point3d(blockExt.MaxPoint.X, blockPos.Y, blockPos.Z);
                                    Point3d PointBottom = new Point3d(blockPos.X, blockExt.MaxPoint.Y, blockPos.Z);
                                    Point3d PointTop = new Point3d(blockPos.X, blockExt.MinPoint.Y, blockPos.Z);

                                    // Direction offsets are one tenth of the block's width and
                                    // height; a block 4 units wide gives dirX of (0.4, 0, 0), so
                                    // the left point's direction point lies 0.4 further out to the
                                    // left.
                                    Vector3d dirX = new Vector3d(0.1 * (blockExt.MaxPoint.X - blockExt.MinPoint.X), 0, 0);
                                    Vector3d dirY = new Vector3d(0, 0.1 * (blockExt.MaxPoint.Y - blockExt.MinPoint.Y), 0);

                                    switch (partType)
                                    {
                                        case PartType.Valve:
                                        case PartType.ControlValve:
                                        case PartType.ReliefValve:
                                            {
                                                // Valve points follow the block type: Angle2 and
                                                // Angle3 use the precomputed direction points, each
                                                // as its own direction, Angle4 uses all four box
                                                // points, and any other type gets only left and
                                                // right points.
                                                switch (btype)
                                                {
                                                    // Angle2 gets two points, at the rotated point2 and
                                                    // point3, carrying the 90 and 180 end codes.
                                                    case BlockType.Angle2:
                                                        Utils.AddAttachementPoint(blockId, "Point1", "AttachmentPoint2:EndCode90", point2, point2);
                                                        Utils.AddAttachementPoint(blockId, "Point2", "AttachmentPoint3:EndCode180", point3, point3);
                                                        break;
                                                    // Angle3 gets three points, at point2, point3 and
                                                    // point4 in the new block's coordinates.
                                                    case BlockType.Angle3:
                                                        Utils.AddAttachementPoint(blockId, "Point1", "AttachmentPoint1:EndCode0", point2, point2);
                                                        Utils.AddAttachementPoint(blockId, "Point2", "AttachmentPoint2:EndCode90", point3, point3);
                                                        Utils.AddAttachementPoint(blockId, "Point3", "AttachmentPoint3:EndCode180", point4, point4);
                                                        break;
                                                    case BlockType.Angle4:
                                                        Utils.AddAttachementPoint(blockId, "Point1", "AttachmentPoint1:EndCode0", PointLeft, PointLeft - dirX);
                                                        Utils.AddAttachementPoint(blockId, "Point2", "AttachmentPoint2:EndCode90", PointTop, PointTop - dirY);
                                                        Utils.AddAttachementPoint(blockId, "Point3", "AttachmentPoint3:EndCode180", PointRight, PointRight + dirX);
                                                        Utils.AddAttachementPoint(blockId, "Point4", "AttachmentPoint4:EndCode270", PointBottom, PointBottom + dirY);
                                                        break;
                                                    default:
                                                        Utils.AddAttachementPoint(blockId, "Point1", "AttachmentPoint1:EndCode0", PointLeft, PointLeft - dirX);
                                                        Utils.AddAttachementPoint(blockId, "Point2", "AttachmentPoint2:EndCode180", PointRight, PointRight + dirX);
                                                        break;
                                                }
                                                break;
                                            }
                                        // Assets, reducers and spec items get a left and a right
                                        // attachment point, named without end codes.
                                        case PartType.Asset:
                                        case PartType.Reducer:
                                        case PartType.SpecItem:
                                            {
                                                Utils.AddAttachementPoint(blockId, "Point1", "AttachmentPoint1", PointLeft, PointLeft - dirX);
                                                Utils.AddAttachementPoint(blockId, "Point2", "AttachmentPoint2", PointRight, PointRight + dirX);
                                                break;
                                            }
                                        // Instruments and tie-ins get four points, one on each
                                        // side of the extents box.
                                        case PartType.Instrument:
                                        case PartType.Tiein:
                                            {
                                                Utils.AddAttachementPoint(blockId, "Point1", "AttachmentPoint1", PointLeft, PointLeft - dirX);
                                                Utils.AddAttachementPoint(blockId, "Point2", "AttachmentPoint2", PointTop, PointTop - dirY);
                                                Utils.AddAttachementPoint(blockId, "Point3", "AttachmentPoint3", PointRight, PointRight + dirX);
                                                Utils.AddAttachementPoint(blockId, "Point4", "AttachmentPoint4", PointBottom, PointBottom + dirY);
                                                break;
                                            }
                                    }
                                }
                                catch
                                { }
                            }
                        }
                    }
                }
                #endregion


                #region Actuator
                // The actuator is handled last, so it is not among the entities cloned above and
                // does not affect the computed base point or the extents used for attachment
                // points.
                if (!actuatorId.IsNull)
                {
                    // The actuator id joins the part's entity list even when no block was
                    // produced.
                    partEnt.EntityIds.Add(actuatorId);

                    if (!blockId.IsNull)
                    {
                        using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
                        {
                            try
                            {
                                BlockTableRecord blockRecord = trans.GetObject(blockId, OpenMode.ForWrite) as BlockTableRecord;

                                Entity clone = trans.GetObject(actuatorId, OpenMode.ForRead).Clone() as Entity;

                                // The same displacement as for the part's entities keeps the
                                // actuator in place relative to the part; on the reuse path
                                // position is the reference's insertion point.
                                Matrix3d mat = Matrix3d.Displacement(Point3d.Origin - position);

                                clone.TransformBy(mat);
                                blockRecord.AppendEntity(clone);
                                trans.AddNewlyCreatedDBObject(clone, true);
                            }
                            catch (System.Exception e)
                            {
                            }

                            trans.Commit();
                        }
                    }
                }
                #endregion

                // A null result means there is no usable block; the out placement is still set.
                return blockId;
            }
            catch (System.Exception e)
            {
                // Only the style name is logged; the out placement keeps whatever values were set
                // before the failure.
                WriteLog(string.Format("Error: failed to create block for graphical style {0}", styleName), -1);

                return ObjectId.Null;
            }
        }

        /// <summary>
        /// Create graphical style from a block
        /// </summary>
        /// <param name="db">Database to hold the style</param>
        /// <param name="styleName">Style name</param>
        /// <param name="className">Part class name</param>
        /// <param name="blockId">Block reference id</param>
        /// <param name="partType">Part type</param>
        /// <param name="joinType">Graphical style's join type option</param>
        /// <returns>The id of the created graphical style</returns>
        private ObjectId CreateAssetStyle(Database db, String styleName, String className, ObjectId blockId, PartType partType, Autodesk.ProcessPower.Styles.JoinType joinType)
        {
            #region Asset Style

            // The style's symbol name is the block record's name; if the id is null or the record
            // can't be read it stays empty and the style is still created.
            string styleBlockName = string.Empty;
            if (!blockId.IsNull)
            {
                using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
                {
                    try
                    {
                        styleBlockName = (trans.GetObject(blockId, OpenMode.ForRead) as BlockTableRecord).Name;
                    }
                    catch
                    { }

                    trans.Commit();
                }
            }

            try
            {
                AssetStyle assStyle = null;
                // Off-page connectors get the OffPageConnectorStyle subclass; all other part types
                // get a plain AssetStyle.
                if (partType == PartType.OffpageConnector)
                {
                    assStyle = new OffPageConnectorStyle();
                }
                else
                {
                    assStyle = new AssetStyle();
                }

                assStyle.ClassName = className;
                assStyle.SymbolName = styleBlockName;
                assStyle.BlockTableRecord = blockId;
                assStyle.Description = "AutoPlant symbol style";
                assStyle.TagType = TagType.display; // smart/display
                // All six UseDatabase flags are set and no explicit color, layer or linetype
                // values are assigned, unlike CreateSlineStyle, which clears these flags and
                // copies the values from a source entity.
                assStyle.UseDatabaseColor = true;
                assStyle.UseDatabaseLayer = true;
                assStyle.UseDatabaseLinetype = true;
                assStyle.UseDatabaseLinetypeScale = true;
                assStyle.UseDatabaseLineWeight = true;
                assStyle.UseDatabasePlotStyle = true;
                assStyle.JoinType = joinType;
                assStyle.MirrorOnInsert = false;
                assStyle.RotateOnInsert = false;
                assStyle.ScaleFactor = 1.0;
                assStyle.ScaleMode = ScaleMode.none;
                assStyle.ScaleOnInsert = false;


                // Add style to dictionary, but don't update project symbol style cache
                // this will be done at the end of the conversion to improve performance
                using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
                {                    
                    // AddStyle registers the style under styleName in db; the new object is then
                    // given to the transaction so it is committed with it.
                    PnIDStyleUtils.AddStyle(assStyle, styleName, db);

                    trans.AddNewlyCreatedDBObject(assStyle, true);

                    trans.Commit();
                }

                // The id is looked up by name rather than taken from the object, so a style that
                // could not be found yields ObjectId.Null and the class update, project copy and
                // log entry are all skipped.
                ObjectId styleId = PnIDStyleUtils.GetStyleIdFromName(styleName);
                if (!styleId.IsNull)
                {
                    #region Update classes in project database
                    // Passing null as the annotation name limits the update to classes whose
                    // graphical style matches.
                    UpdateStyleInClasses(styleName, null);
                    #endregion

                    #region Copy style to project symbol style database
                    try
                    {
                        // The copy to the project symbol style database happens only when
                        // PSSDatabase is open, and PSSModified records that it changed; a failed
                        // copy is ignored and the style id is still returned.
                        if (PSSDatabase != null)
                        {
                            ProjectSymbolStyleUtils.CopyStyle(styleName, db, PSSDatabase);
                            PSSModified = true;
                        }
                    }
                    catch (System.Exception e)
                    {
                        // could not open PSS database
                    }
                    #endregion

                    WriteLog(string.Format("Created new graphical style {0} for class {1}", styleName, className), -1);
                }
                
                // May be ObjectId.Null, as described above, without an error entry in the log.
                return styleId;
            }
            catch (System.Exception e)
            {
                WriteLog(string.Format("Error: failed to create graphical style {0} for class {1}", styleName, className), -1);
                return ObjectId.Null;
            }
            #endregion
        }

        /// <summary>
        /// Update AutoPlant classes to use the specified graphical or annotation style
        /// </summary>
        /// <param name="styleName">Graphical style name</param>
        /// <param name="annoName">Annotation style name</param>
        private void UpdateStyleInClasses(string styleName, string annoName)
        {
            // Update classes in project database
            // This will also ensure that the styles are visible in care when the import is done
            // even if the classes were created and assigned to the style in a previous attempt
            PnPDatabase dbpp = PlantPnIDProject.DataLinksManager.GetPnPDatabase();
            // Every class of every mapping section is visited, so all classes sharing the style
            // name are updated, not just the one being imported.
            foreach (KeyValuePair<string, Section> kvpSec in Mapping.Sections)
            {
                #region Update classes(parts) of this section in project database
                foreach (Section.ClassDsc dsc in kvpSec.Value.Classes)
                {
                    // A class without a name has no table to update.
                    if (string.IsNullOrEmpty(dsc.Name))
                    {
                        continue;
                    }

                    // Names match case-insensitively, and a null or empty argument never matches,
                    // so each name can be given alone; for example styleName "Gate" matches a
                    // class whose GraphicalStyle is "GATE".
                    if ((!string.IsNullOrEmpty(styleName) && string.Compare(dsc.GraphicalStyle, styleName, StringComparison.OrdinalIgnoreCase) == 0) ||
                        (!string.IsNullOrEmpty(annoName)  && string.Compare(dsc.AnnotationStyle, annoName,  StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        #region Assign classes to styles
                        try
                        {
                            // Once a class matches on either name, every non-empty name is written
                            // to its table, even if only one of them matched; a missing table
                            // throws and that class is skipped.
                            PnPTable tab = dbpp.Tables[dsc.Name];

                            if (!string.IsNullOrEmpty(styleName))
                            {
                                tab.SetTableAttribute("GraphicalStyleName", styleName, "PnPGraphical");
                            }

                            if (!string.IsNullOrEmpty(annoName))
                            {
                                tab.SetTableAttribute("AnnotationStyleName", annoName, "PnPAnnotation");
                            }                                    
                        }
                        catch
                        {
                            // class not found in PnPDatabase
                        }
                        #endregion
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Create s-line style from an existing style
        /// </summary>
        /// <param name="db">Database containing source style</param>
        /// <param name="styleName">Style name</param>
        /// <param name="className">Part class name</param>
        /// <param name="sourceId">Id of source style</param>
        /// <returns>The id of the created graphical style</returns>
        private ObjectId CreateSlineStyle(Database db, String styleName, String className, ObjectId sourceId)
        {
            // The project's DataLinksManager supplies the PnP database that gives the class's line
            // kind.
            DataLinksManager dlm = PlantPnIDProject.DataLinksManager;

            #region SLine Style
            try
            {
                LineStyle slStyle = new LineStyle();
                slStyle.ClassName = className;
                slStyle.Description = "AutoPlant line style";
                slStyle.TagType = TagType.none;

                // All UseDatabase flags are cleared because the style carries explicit values
                // copied from the source entity; with a null source those values stay at
                // LineStyle's defaults.
                slStyle.UseDatabaseColor = false;
                slStyle.UseDatabaseLayer = false;
                slStyle.UseDatabaseLinetype = false;
                slStyle.UseDatabaseLinetypeScale = false;
                slStyle.UseDatabaseLineWeight = false;
                slStyle.UseDatabasePlotStyle = false;

                // get style values from source object
                if (!sourceId.IsNull)
                {
                    // The transaction is started on the source's own database, which need not be
                    // db.
                    using (Transaction trans = sourceId.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        try
                        {
                            // If the source can't be read as an Entity the property copy throws
                            // and is caught; any values copied before the failure stay in the
                            // style.
                            Entity source = trans.GetObject(sourceId, OpenMode.ForRead) as Entity;

                            slStyle.Color = source.Color;
                            slStyle.LayerId = source.LayerId;
                            slStyle.LinetypeId = source.LinetypeId;
                            slStyle.LinetypeScale = source.LinetypeScale;
                            slStyle.LineWeight = source.LineWeight;
                            slStyle.PlotStyleName = source.PlotStyleName;
                        }
                        catch
                        {
                        }

                        trans.Commit();
                    }
                }

                // Line styles get a flow-arrow flag and the linear-with-label type, with flow
                // direction hidden.
                slStyle.FlagType = Autodesk.ProcessPower.Styles.FlagType.flowArrow;
                slStyle.SlineType = SlineType.linearWithLabel;
                slStyle.ShowFlowDirection = false;

                // check line type and set order
                slStyle.GapPriority = 1;
                // Gap priority comes from the class's kind, checked in order with the first match
                // winning: Primary or NewPrimary 1, Secondary or NewSecondary 2, ExistingPrimary
                // 3, ExistingSecondary 4, SignalLines 5. Any other kind, or an unreadable class
                // table, keeps the default of 1.
                try
                {
                    PnPDatabase dbpp = dlm.GetPnPDatabase();
                    PnPTable pt = dbpp.Tables[className];
                    if (pt.IsKindOf("Primary") || pt.IsKindOf("NewPrimary"))
                    {
                        slStyle.GapPriority = 1;
                    }
                    else if (pt.IsKindOf("Secondary") || pt.IsKindOf("NewSecondary"))
                    {
                        slStyle.GapPriority = 2;
                    }
                    else if (pt.IsKindOf("ExistingPrimary"))
                    {
                        slStyle.GapPriority = 3;
                    }
                    else if (pt.IsKindOf("ExistingSecondary"))
                    {
                        slStyle.GapPriority = 4;
                    }
                    else if (pt.IsKindOf("SignalLines"))
                    {
                        // Signal lines also switch from no tag to a smart tag.
                        slStyle.TagType = TagType.smart;
                        slStyle.GapPriority = 5;
                    }
                }
                catch
                {
                }

                // Add style to dictionary, but don't update project symbol style cache
                // this will be done at the end of the conversion to improve performance
                using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
                {
                    // As for asset styles, the style is registered in db and committed without
                    // refreshing the project symbol style cache.
                    PnIDStyleUtils.AddStyle(slStyle, styleName, db);

                    trans.AddNewlyCreatedDBObject(slStyle, true);

                    trans.Commit();
                }

                // As in CreateAssetStyle, the id is looked up by name, and a null result skips the
                // class update, the project copy and the log entry.
                ObjectId styleId = PnIDStyleUtils.GetStyleIdFromName(styleName);
                if (!styleId.IsNull)
                {
                    #region Update classes in project database
                    UpdateStyleInClasses(styleName, null);
                    #endregion

                    #region Copy style to project symbol style database
                    try
                    {
                        if (PSSDatabase != null)
                        {
                            ProjectSymbolStyleUtils.CopyStyle(styleName, db, PSSDatabase);
                            PSSModified = true;
                        }
                    }
                    catch (System.Exception e)
                    {
                        // could not open PSS database
                    }
                    #endregion

                    WriteLog(string.Format("Created new graphical style {0} for class {1}", styleName, className), -1);
                }
                
                return styleId;
            }
            catch (System.Exception e)
            {
                WriteLog(string.Format("Error: failed to create graphical style {0} for class {1}", styleName, className), -1);
                return ObjectId.Null;
            }
            #endregion
        }

        #endregion

        #region UpdateDBPP

        /// <summary>
        /// Update block of a style
        /// </summary>
        /// <param name="styleId">Style id</param>
        /// <param name="blockExt">Extents of the block</param>
        /// <returns>The object id of the style's block</returns>
        public ObjectId getStyleBlock(ObjectId styleId, ref Extents3d blockExt, out Point3d origin)
        {
            // origin stays at the world origin if the style can't be read.
            origin = Point3d.Origin;

            try
            {
                ObjectId blkId = ObjectId.Null;

                using (Transaction tr = styleId.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    // If styleId does not refer to a Style, the cast gives null, the access throws
                    // and the catch below returns ObjectId.Null.
                    blkId = (tr.GetObject(styleId, OpenMode.ForRead) as Style).BlockTableRecord;

                    tr.Commit();
                }

                // Extents and origin come from CalculateBlockExtents; its result does not change
                // what this method returns.
                CalculateBlockExtents(blkId, ref blockExt, out origin);

                return blkId;
            }
            catch (System.Exception e)
            {
                WriteLog("Error: can't access style block", -1);
                return ObjectId.Null;
            }
        }
        #endregion

        #region CreateClass

        /// <summary>
        /// Create a new validate data link class if not already existing
        /// </summary>
        /// <param name="dsc">Part class description</param>
        /// <param name="secProps">Section properties</param>
        /// <param name="styleName">Graphical style to apply to class</param>
        /// <param name="tagName">Tagformat to apply to class</param>
        /// <param name="annoName">Annotation style to apply to class</param>
        /// <returns>True if the class is created, false otherwise</returns>
        public bool CreateValidateClass(Section.ClassDsc dsc, Section.PropertiesMapping secProps, string styleName, string tagName, string annoName)
        {
            // The class is identified by dsc.Name; dsc.BaseClass matters only when the class has
            // to be created.
            String newClassName = dsc.Name;
            String baseClassName = dsc.BaseClass;

            PnPDatabase pdb = PlantPnIDProject.DataLinksManager.GetPnPDatabase();

            PnPTable newClassTable = null;

            // Make sure the new class name doesn't already exist.
            if (pdb.Tables.Contains(newClassName))
            {
                // An existing class is reused as it is; its style links and columns are still
                // updated below, so repeated imports can refresh it.
                newClassTable = pdb.Tables[newClassName];
            }
            else // Table Doesn't exist lets create it
            {
                // Get the Base Class.

                if (string.IsNullOrEmpty(baseClassName))
                {
                    // A new class needs a base class that exists in the project database; either
                    // failure is logged and returns false before anything is added.
                    WriteLog(string.Format("Error: BaseClass name can't be empty. Can't create new class {0}", newClassName), -1);
                    return false;
                }

                // Make sure the Base class name exists.
                if (!pdb.Tables.Contains(baseClassName))
                {
                    WriteLog(string.Format("Error: BaseClass {0} doesn't exist. Can't create new class {1}", baseClassName, newClassName), -1);
                    return false;
                }

                try
                {
                    PnPTable baseClassTable = pdb.Tables[baseClassName];

                    // Add a new Table to the database
                    newClassTable = new PnPTable(newClassName, baseClassTable, false);
                    // The new table derives from the base class table and is added to the database
                    // before its attributes are set.
                    pdb.Tables.Add(newClassTable);

                    WriteLog(string.Format("Created new class {0}",  newClassName), -1);

                    // Add the attributes to the new table
                    newClassTable.SetTableAttribute("DisplayName", newClassName, "PnPClassDisplayName");
                    // Display name, ClassName value and Description value all start as the class
                    // name.
                    newClassTable.SetColumnAttribute("ClassName", "Value", newClassName);
                    newClassTable.SetColumnAttribute("Description", "Value", newClassName);
                }
                catch (System.Exception e)
                {
                    WriteLog(string.Format("Error: failed to create new class {0}", newClassName), -1);
                    return false;
                }
            }

            // Style links are written only if a style of that name can be found; lookup errors are
            // swallowed so one missing style does not stop the others.
            try
            {
                #region Assign graphical style
                if (!string.IsNullOrEmpty(styleName))
                {
                    try
                    {
                        ObjectId styleId = PnIDStyleUtils.GetStyleIdFromName(styleName);
                        if (!styleId.IsNull)
                        {
                            newClassTable.SetTableAttribute("GraphicalStyleName", styleName, "PnPGraphical");
                        }
                    }
                    catch
                    {
                    }
                }
                #endregion

                #region Assign annotation style
                if (!string.IsNullOrEmpty(annoName))
                {
                    try
                    {
                        ObjectId annoId = PnIDStyleUtils.GetStyleIdFromName(annoName, true);  // Anno style name has no block counter id of "_XXX"
                        if (!annoId.IsNull)
                        {
                            newClassTable.SetTableAttribute("AnnotationStyleName", annoName, "PnPAnnotation");
                        }
                    }
                    catch
                    {
                    }
                }
                #endregion

                #region Assign tagformat
                if (!string.IsNullOrEmpty(tagName))
                {
                    // The tag format name is written without checking that such a format exists.
                    newClassTable.SetTableAttribute("TagFormatName", tagName, "PnPTagFormat");
                }
                #endregion
            }
            catch
            {
            }

            // Add newClass Extended Properties as new columns to the new Table
            for (int i = 0; i < 2; i++)
            {
                // The first pass adds columns for the section's properties and the second for the
                // class's extra properties; a null mapping is skipped.
                Section.PropertiesMapping mapping = i == 0 ? secProps : dsc.ExtraProperties;

                if (mapping == null)
                {
                    continue;
                }

                foreach (KeyValuePair<string, string> kvp in mapping)
                {
                    // The mapped name becomes the column name, falling back to the source key: a
                    // pair ("SIZE", "Size") adds column Size, while ("SIZE", "") adds SIZE.
                    string keyword = string.IsNullOrEmpty(kvp.Value) ? kvp.Key : kvp.Value; // if no mapping was defined, use previous name as keyword
                    // Names already in AllColumns are skipped, so a rerun over an existing class
                    // does not add a column twice.
                    if (newClassTable.AllColumns.Contains(keyword) == true)
                    {
                        continue;
                    }

                    try
                    {
                        // Each new column is a string of length 255; a failed add is logged and
                        // the loop goes on with the next property.
                        PnPColumn column = new PnPColumn(keyword, typeof(System.String), 255);
                        newClassTable.Columns.Add(column);
                    }
                    catch (System.Exception e)
                    {
                        WriteLog(string.Format("Error: failed to add column {0} to the class {1}", keyword, newClassName), -1);
                    }
                }
            }

            // Returns true once the class exists, even if style links or some columns could not be
            // added.
            return true;
        }
        #endregion
    }
}
