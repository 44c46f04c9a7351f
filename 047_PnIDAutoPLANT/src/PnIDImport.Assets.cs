/*
 * Picks a mapping class for an imported AutoPlant entity and turns that entity into a Plant P&ID
 * asset. FindClassInMap tests each class descriptor's property filters against drawing data or the
 * entity's properties. CreateAsset then resolves the style, asset type and join type, and the
 * block, position, scale and rotation. It computes a tag, optionally merges into an existing part,
 * adds the asset through AssetAdder and records the consumed source ids. CalculateBlockProperties
 * and CalculateExtents derive placement from the source geometry. The shared state read here
 * includes PlantPnIDProject.DataLinksManager, Mapping.Blocks and Mapping.AutoConnect, and errors
 * go to WriteLog.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Styles;
using JoinType = Autodesk.ProcessPower.Styles.JoinType;
namespace PnID_AutoPLANT
{
    public partial class PnIDImport
    {
        /// <summary>
        /// Returns the first descriptor, in section order, whose every ClassProperties pair matches
        /// the entity; a descriptor with no pairs matches at once, which is how a catch-all default
        /// class works. Keys DWG_BLOCK_NAME, DWG_LAYER_NAME and DWG_OBJECT_CLASS are read from the
        /// drawing object, and any other key is looked up in ent.Properties. Values compare
        /// case-insensitively. Returns null when nothing matches, logging only if bMsg is set.
        /// </summary>
        public Section.ClassDsc FindClassInMap(AutoPlantEntity ent, Section section, bool bMsg = true)
        {
            foreach (var dsc in section.Classes)
            {
                bool bFound = true;
                foreach (var pair in dsc.ClassProperties)
                {
                    // A malformed pair rejects only this descriptor; the search goes on with the
                    // next one.
                    if (string.IsNullOrEmpty(pair.Key) || string.IsNullOrEmpty(pair.Value))
                    {
                        WriteLog(string.Format("Error: class {0} in section {1} has incorrect ClassProperties.", dsc.Name, section.Name));
                        bFound = false;
                        break;
                    }

                    string value = null;
                    if (string.Compare(pair.Key, "DWG_BLOCK_NAME", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Only block references have a block name; for any other entity, value
                        // stays null and the pair fails.
                        if (!ent.ObjectId.IsNull &&
                            ent.ObjectId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(BlockReference))))
                        {
                            // Read errors are swallowed, leaving value null, so an unreadable
                            // object simply does not match.
                            using (var tr = ent.ObjectId.Database.TransactionManager.StartOpenCloseTransaction())
                            {
                                try
                                {
                                    value = (tr.GetObject(ent.ObjectId, OpenMode.ForRead) as BlockReference).Name;
                                }
                                catch { }
                                tr.Commit();
                            }
                        }
                    }
                    else if (string.Compare(pair.Key, "DWG_LAYER_NAME", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (!ent.ObjectId.IsNull)
                        {
                            using (var tr = ent.ObjectId.Database.TransactionManager.StartOpenCloseTransaction())
                            {
                                try
                                {
                                    value = (tr.GetObject(ent.ObjectId, OpenMode.ForRead) as Entity).Layer;
                                }
                                catch { }
                                tr.Commit();
                            }
                        }
                    }
                    else if (string.Compare(pair.Key, "DWG_OBJECT_CLASS", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (!ent.ObjectId.IsNull)
                        {
                            using (var tr = ent.ObjectId.Database.TransactionManager.StartOpenCloseTransaction())
                            {
                                try
                                {
                                    RXClass rxClass = (tr.GetObject(ent.ObjectId, OpenMode.ForRead) as Entity).GetRXClass();
                                    if (rxClass != null)
                                    {
                                        value = rxClass.Name;
                                    }
                                }
                                catch { }
                                tr.Commit();
                            }
                        }
                    }
                    else if (ent.Properties.TryGetValue(pair.Key, out value))
                    {
                        value = value.Trim();
                    }

                    // An empty entity value never matches, whatever the pair expects.
                    if (string.IsNullOrEmpty(value))
                    {
                        bFound = false;
                    }
                    else if (string.Compare(value, pair.Value, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        bFound = false;
                        // Example: pair value "GATE,GLOBE" and entity value "globe" fail the
                        // whole-string compare, then match the second split entry ignoring case.
                        // Entries are not trimmed, so a space after a comma becomes part of that
                        // entry.
                        if (pair.Value.Contains(","))//list of values can be used connected with coma for one property
                        {
                            string[] vals = pair.Value.Split(',');
                            foreach (var val in vals)
                            {
                                if (string.Compare(value, val, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    bFound = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (!bFound)
                        break;
                }
                if (bFound)
                {
                    // A matching descriptor with an empty Name is logged and skipped, and later
                    // descriptors are still tried.
                    if (string.IsNullOrEmpty(dsc.Name))
                    {
                        WriteLog("Error: class Name can't be empty.");
                    }
                    else
                    {
                        return dsc;
                    }
                }
            }

            if (bMsg)
            {
                WriteLog(string.Format("Error: can't find class in the mapping and no default class is provided in {0} section.", section.Name));
            }

            return null;
        }
        /// <summary>
        /// Returns false if block placement, block creation, style creation or the asset add fails;
        /// nothing is added in the first three cases. On success dbId and ppId identify the new
        /// asset, and bExisting is true when a merge target was found. convertedEnts receives the
        /// source ids.
        /// </summary>
        public bool CreateAsset(Database db, Section.ClassDsc dsc, Section sec, AutoPlantEntity ent, PartType partType, out ObjectId dbId, out PpObjectId ppId, ObjectIdCollection convertedEnts, bool bMergeExisting, out bool bExisting)
        {
            dbId = ObjectId.Null;
            ppId = PpObjectId.Null;
            DataLinksManager manager = PlantPnIDProject.DataLinksManager;
            bExisting = false;

            // ent.HasLeader and ent.LeaderIds are read near the end of this method, after the
            // asset is added.
            if (dsc.IsBubble) //for instrument-bubble objects
            {
                FindLeader(ent, partType);
            }

            ReadAnnotationProperties(ent, dsc, sec);

            Dictionary<string, string> properties = sec.Properties;
            ObjectIdCollection ents = ent.EntityIds;

            string className = dsc.Name;
            string styleName = dsc.GraphicalStyle;
            string tagName = dsc.TagFormat;
            string annoName = dsc.AnnotationStyle;
            bool bStyleBlock = dsc.UseStyleBlock;

            //1 - Find or create style
            string defStyleName = null;
            string defTagName = null;
            string defAnnoName = null;
            // Style name fallback order is the descriptor's GraphicalStyle, then the class table's
            // GraphicalStyleName, then the class name itself. Example: with both empty, a class
            // "Pump" looks for a style named "Pump".
            GetStylesFromClass(className, out defStyleName, out defTagName, out defAnnoName);
            if (string.IsNullOrEmpty(styleName))
                styleName = defStyleName;
            if (string.IsNullOrEmpty(styleName))
                styleName = className;

            ObjectId styleId = ObjectId.Null;
            // A failed lookup counts as a missing style, which is created later once a block
            // exists.
            try
            {
                styleId = PnIDStyleUtils.GetStyleIdFromName(styleName, false);
            }
            catch (System.Exception)
            {
                styleId = ObjectId.Null;
            }

            AssetType assetType = AssetType.Undefined;
            JoinType joinType = JoinType.None;
            // The default branch shares its body with Asset, Line and SpecItem. Equipment leaves
            // assetType Undefined, so asset.Type is not set below. OffpageConnector leaves
            // joinType None.
            switch (partType)
            {
                case PartType.Asset:
                case PartType.Line:
                case PartType.SpecItem:
                default:
                    {
                        assetType = AssetType.Dynamic;
                        joinType = JoinType.Light;
                        try
                        {
                            // Indexing a missing table throws; the catch keeps the Dynamic/Light
                            // defaults.
                            PnPTable table = manager.GetPnPDatabase().Tables[dsc.Name];
                            if (table.IsKindOf("LineBreakers"))
                            {
                                assetType = AssetType.LineBreak;
                                joinType = JoinType.Round;
                            }
                            else if (table.IsKindOf("OpenDrainNoPID"))
                            {
                                assetType = AssetType.Inline;
                                joinType = JoinType.Normal;
                            }
                        }
                        catch
                        { }
                    }
                    break;
                case PartType.Equipment:
                    {
                        joinType = JoinType.Normal;
                    }
                    break;
                case PartType.Nozzle:
                    {
                        assetType = AssetType.Normal;
                        joinType = JoinType.Normal;
                    }
                    break;
                case PartType.Valve:
                    {
                        assetType = AssetType.Dynamic;
                        joinType = JoinType.Light;
                        try
                        {
                            // Only relief-valve tables change a valve from Dynamic/Light to
                            // Inline/Round.
                            PnPTable table = manager.GetPnPDatabase().Tables[dsc.Name];
                            if (table.IsKindOf("ReliefValves"))
                            {
                                assetType = AssetType.Inline;
                                joinType = JoinType.Round;
                            }
                        }
                        catch
                        { }
                    }
                    break;
                case PartType.Instrument:
                    {
                        assetType = AssetType.Dynamic;
                        joinType = JoinType.Light;
                    }
                    break;
                case PartType.OffpageConnector:
                    {
                        assetType = AssetType.OffPage;
                    }
                    break;
                case PartType.ControlValve:
                    {
                        assetType = AssetType.ControlValve;
                        joinType = JoinType.Light;
                    }
                    break;
                case PartType.ReliefValve:
                    {
                        assetType = AssetType.Inline;
                        joinType = JoinType.Round;
                    }
                    break;
                case PartType.Actuator:
                    {
                        assetType = AssetType.Actuator;
                        joinType = JoinType.Light;
                    }
                    break;
                case PartType.Reducer:
                    {
                        assetType = AssetType.Inline;
                        joinType = JoinType.Round;
                    }
                    break;
                case PartType.Tiein:
                    {
                        assetType = AssetType.Dynamic;
                        joinType = JoinType.Light;
                    }
                    break;
            }

            //2 create block
            ObjectId blockId = ObjectId.Null;
            Point3d position = Point3d.Origin;
            Scale3d scale = new Scale3d(1.0, 1.0, 1.0);
            double rotation = 0.0;
            // The style's own block is reused only when the style exists and the descriptor asks
            // for it. Otherwise, or when the style has no block, CreateBlock builds one below.
            if (!styleId.IsNull && bStyleBlock)
            {
                Extents3d extOrig = new Extents3d();
                Point3d origin = Point3d.Origin;
                blockId = getStyleBlock(styleId, ref extOrig, out origin);
                if (!blockId.IsNull)
                {
                    Extents3d ext = new Extents3d();
                    BlockType blockType = BlockType.Unknown;
                    // A source with neither usable extents nor a block reference aborts here,
                    // before anything is created.
                    if (!CalculateBlockProperties(ents, ref ext, out position, out scale, out rotation, out blockType))
                    {
                        return false;
                    }

                    // posDif runs from the centre of the style block's extents to its origin.
                    // Adding it to the source centre places the new block's geometric centre on
                    // the source's centre.
                    Point3d extPos = extOrig.MinPoint + 0.5 * (extOrig.MaxPoint - extOrig.MinPoint);
                    Vector3d posDif = origin - extPos;

                    // Example: source width 10 and style block width 5 give factor 2, a uniform
                    // scale of 2 and a doubled offset. Actuators compare heights instead of
                    // widths.
                    double width = ext.MaxPoint.X - ext.MinPoint.X;
                    double width1 = extOrig.MaxPoint.X - extOrig.MinPoint.X;
                    if (partType == PartType.Actuator)
                    {
                        width = ext.MaxPoint.Y - ext.MinPoint.Y;
                        width1 = extOrig.MaxPoint.Y - extOrig.MinPoint.Y;
                    }

                    // Skipping near-zero widths avoids dividing by zero and keeps scale 1.
                    if (width > Tolerance.Global.EqualPoint && width1 > Tolerance.Global.EqualPoint)
                    {
                        double factor = width / width1;
                        scale = new Scale3d(factor, factor, factor);
                        posDif *= factor;
                    }

                    // When rotated or scaled, the offset is measured from a temporary reference at
                    // position: posDif becomes position minus that reference's extents centre. The
                    // temporary reference is disposed and never added to the database.
                    if (rotation != 0.0 ||
                        scale.X != 1.0)
                    {
                        try
                        {
                            using (BlockReference blRef = new BlockReference(position, blockId))
                            {
                                blRef.Rotation = rotation;
                                blRef.ScaleFactors = scale;
                                Extents3d extB = new Extents3d();
                                if (CalculateExtents(blRef, ref extB))
                                {
                                    Point3d newPos = extB.MinPoint + 0.5 * (extB.MaxPoint - extB.MinPoint);
                                    posDif = position - newPos;
                                }
                            }
                        }
                        catch { }
                    }

                    //some blocks has original rotation, we need to take it into account
                    switch (blockType)
                    {
                        // Angle2 and Angle4 blocks keep their position unshifted; for Angle2,
                        // CalculateBlockProperties already set position to the source block's
                        // insertion point.
                        case BlockType.Angle2:
                        case BlockType.Angle4:
                            break;
                        default:
                            {
                                position += posDif;
                            }
                            break;
                    }
                }
            }
            if (blockId.IsNull)
            {
                // This also supplies position, scale and rotation when the style-block path was
                // not taken or found no block.
                blockId = CreateBlock(db, manager, dsc, sec, styleName, !bStyleBlock, ent, out position, out scale, out rotation, partType, joinType);
                if (blockId.IsNull)
                    return false;
            }

            if (styleId.IsNull)
            {
                // The style is created only now because it needs the block id.
                styleId = CreateAssetStyle(db, styleName, className, blockId, partType, joinType);
                if (styleId.IsNull)
                    return false;
            }

            //set tag format
            ObjectId tagStyleId = ObjectId.Null;
            // Offpage connectors and actuators never get a tag style or a tag.
            if (partType == PartType.OffpageConnector || partType == PartType.Actuator)
            {
                tagName = null;
            }
            else
            {
                if (string.IsNullOrEmpty(tagName))
                {
                    tagName = defTagName;
                }
                if (!string.IsNullOrEmpty(tagName))
                {
                    tagStyleId = FindTagFormat(tagName);
                    // A tag format name that cannot be found drops tagging entirely, so tag stays
                    // null.
                    if (tagStyleId.IsNull)
                    {
                        tagName = null;
                    }
                }
            }
            //set tag
            string tag = null;
            if (!string.IsNullOrEmpty(tagName))
            {
                // The tag is built from the entity, the section properties and the descriptor's
                // ExtraProperties.
                tag = CalculateTag(tagName, ent, sec.Properties, dsc.ExtraProperties);
            }
            
            //3 find existing part 
            int index = -1;
            if (bMergeExisting)
            {
                // Control valves are searched under the fixed class name "ControlValve" rather
                // than the descriptor class. An index of -1 means no match, so a new part is
                // added.
                index = FindExistingPart(partType == PartType.ControlValve ? "ControlValve" : className, ent, tag);
                if (index != -1)
                {
                    bExisting = true;
                }
            }

            //4 write asset
            Asset asset = null;
            // The asset class follows the block: a block that needs a dynamic asset gets the
            // Dynamic variant, and offpage connectors get the OffPage variants.
            bool bDynamicBlock = DynamicAsset.BlockRequiresDynamicAsset(blockId);
            if (partType == PartType.OffpageConnector)
            {
                if (bDynamicBlock)
                    asset = new DynamicOffPage();
                else
                    asset = new OffPage();
            }
            else
            {
                if (bDynamicBlock)
                    asset = new DynamicAsset();
                else
                    asset = new Asset();
            }
            asset.StyleId = styleId;
            if (!tagStyleId.IsNull)
                asset.TagStyleId = tagStyleId;
            asset.BlockTableRecord = blockId;
            asset.Position = position;
            asset.ScaleFactors = scale;
            // Rotation is applied as a transform about position around the Z axis, after position
            // and scale are set.
            if (rotation != 0.0)
            {
                Matrix3d matrix = Matrix3d.Rotation(rotation, Vector3d.ZAxis, position);
                asset.TransformBy(matrix);
            }

            if (assetType != AssetType.Undefined)
            {
                asset.Type = assetType;
            }

            asset.IsWithSline = true;

            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                try
                {
                    // Properties are copied from the first source entity only; any failure here
                    // skips the copy but still adds the asset.
                    Entity ent0 = tr.GetObject(ents[0], OpenMode.ForRead) as Entity;
                    CopyProperties(asset, ent0);
                }
                catch (System.Exception)
                {
                }
                try
                {
                    // The merge index and Mapping.AutoConnect go to the adder. dbId and ppId are
                    // read right after Add; any exception in this block logs and returns false
                    // without committing.
                    using (var assetAdder = new AssetAdder(db, Mapping.AutoConnect))
                    {
                        assetAdder.Add(asset, index);
                        dbId = asset.ObjectId;
                        ppId = manager.MakeAcPpObjectId(dbId);
                        tr.AddNewlyCreatedDBObject(asset, true);
                    }
                }
                catch (System.Exception)
                {
                    WriteLog(string.Format("Error: Failed to create {0} asset", className));
                    return false;
                }
                tr.Commit();
            }
            // Dynamic assets are initialized in a second transaction, after the first has
            // committed, reopening the asset by dbId for write.
            if (bDynamicBlock)
            {
                using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    try
                    {
                        DynamicAsset dynAsset = tr.GetObject(dbId, OpenMode.ForWrite) as DynamicAsset;
                        if (dynAsset != null)
                        {
                            dynAsset.Initialize();
                        }
                    }
                    catch { }
                    tr.Commit();
                }
            }

            if (ent.HasLeader)
            {
                foreach (ObjectId id in ent.LeaderIds)
                {
                    RemoveXdata(id);
                }
            }
            // The main object id is added only when EntityIds lacks it, then every source entity
            // id is appended.
            if (!ent.ObjectId.IsNull && !ent.EntityIds.Contains(ent.ObjectId))
            {
                convertedEnts.Add(ent.ObjectId);
            }
            foreach (ObjectId id in ent.EntityIds)
            {
                convertedEnts.Add(id);
            }

            return true;
        }

        /// <summary>
        /// Returns false only when the project database has no table named className. Each
        /// attribute read that throws leaves its output null while the others are still tried.
        /// </summary>
        public bool GetStylesFromClass(string className, out string styleName, out string tagName, out string annoName)
        {
            styleName = null;
            tagName = null;
            annoName = null;

            PnPDatabase database = PlantPnIDProject.DataLinksManager.GetPnPDatabase();
            if (!database.Tables.Contains(className))
                return false;

            PnPTable table = database.Tables[className];
            try
            {
                styleName = table.GetTableAttributeValue("GraphicalStyleName");
            }
            catch { }

            try
            {
                tagName = table.GetTableAttributeValue("TagFormatName");
            }
            catch { }

            try
            {
                annoName = table.GetTableAttributeValue("AnnotationStyleName");
            }
            catch { }

            return true;
        }
        /// <summary>
        /// Leaves empty or already valid names unchanged; ValidateSymbolName throws on an invalid
        /// name, and the catch replaces it with the repaired form.
        /// </summary>
        public void MakeValidName(ref string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                try
                {
                    SymbolUtilityServices.ValidateSymbolName(name, false);
                }
                catch
                {
                    name = SymbolUtilityServices.RepairSymbolName(name, false);
                }
            }
        }

        /// <summary>
        /// Maps the names "o2way", "o3way" and "o4way", ignoring case, to the three angle block
        /// types; any other name gives Unknown.
        /// </summary>
        private BlockType GetBlockType(string name)
        {
            if (string.Compare(name, "o2way", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return BlockType.Angle2;
            }
            if (string.Compare(name, "o3way", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return BlockType.Angle3;
            }
            if (string.Compare(name, "o4way", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return BlockType.Angle4;
            }
            return BlockType.Unknown;
        }
        /// <summary>
        /// Position is the centre of the combined extents when they are valid, otherwise the
        /// insertion point of the first block reference among ents. When a block reference is used,
        /// its scale and rotation are taken too, plus any rotation configured for its name in
        /// Mapping.Blocks. Returns false when there are neither extents nor a block reference, or
        /// when the reference cannot be read.
        /// </summary>
        private bool CalculateBlockProperties(ObjectIdCollection ents, ref Extents3d ext, out Point3d position, out Scale3d scale, out double rotation, out BlockType blockType)
        {
            position = Point3d.Origin;
            scale = new Scale3d(1.0, 1.0, 1.0);
            rotation = 0.0;
            blockType = BlockType.Unknown;

            ObjectId blockId = ObjectId.Null;
            bool bValidExt = CalculateExtents(ents, ref ext);
            if (!bValidExt)//no extents, try to find block reference
            {
                foreach (ObjectId id in ents)
                {
                    if (id.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(BlockReference))))
                    {
                        blockId = id;
                        break;
                    }
                }

                if (blockId.IsNull)
                {
                    WriteLog("Error: object has no referenced geometry");
                    return false;
                }
            }
            else
            {
                // Example: extents (0,0) to (10,4) give position (5,2).
                position = ext.MinPoint + 0.5 * (ext.MaxPoint - ext.MinPoint);

                // A single block reference with valid extents still supplies scale and rotation;
                // with several entities the extents alone decide.
                if (ents.Count == 1) //maybe block without attributes
                {
                    if (ents[0].ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(BlockReference))))
                    {
                        blockId = ents[0];
                    }
                }
            }

            if (!blockId.IsNull)//block reference
            {
                using (Transaction tr = blockId.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    try
                    {
                        BlockReference blRef = tr.GetObject(blockId, OpenMode.ForRead) as BlockReference;
                        //scale is always calculated from block, extents doesn't take into account this part so if the block was scaled extents will have wrong size
                        scale = blRef.ScaleFactors;
                        rotation = blRef.Rotation;
                        string name = blRef.Name;

                        if (!bValidExt)
                            position = blRef.Position;

                        //fix mapping block rotation
                        double rotDif = 0.0;
                        BlockProperties bProps = null;
                        // The mapping rotation is in degrees. Example: 90 gives rotDif = PI/2,
                        // which is added to the reference's own rotation.
                        if (Mapping.Blocks.TryGetValue(name, out bProps))
                        {
                            rotDif = bProps.Rotation * Math.PI / 180.0;
                        }
                        blockType = GetBlockType(name);
                        // Angle2 blocks use the insertion point even when the extents were valid.
                        if (blockType == BlockType.Angle2)
                            position = blRef.Position;

                        rotation += rotDif;

                        // A clone rotated to -rotDif supplies new extents, which replace ext. The
                        // clone is disposed and never added to the database.
                        if (rotation != 0.0)
                        {
                            using (BlockReference blRef0 = blRef.Clone() as BlockReference)
                            {
                                blRef0.Rotation = -rotDif;
                                Extents3d extOr = new Extents3d();
                                if (CalculateExtents(blRef0, ref extOr))
                                {
                                    ext.Set(extOr.MinPoint, extOr.MaxPoint);
                                }
                            }
                        }
                        return true;
                    }
                    catch (System.Exception)
                    {
                        WriteLog("Error: can't read object.");
                        return false;
                    }
                    finally
                    {
                        // The transaction commits on every path, including after the catch has
                        // logged and returned false.
                        tr.Commit();
                    }
                }
            }

            // Reached only with valid extents and no single block reference: centre position, unit
            // scale and zero rotation.
            return true;
        }

        /// <summary>
        /// Reads every id in one transaction and passes the same ext to each per-entity call; ids
        /// that fail to open are skipped. Returns true if any entity produced extents. Unless
        /// bAllowZeroExt is set, extents thinner than Helper.DistTolerance in X or Y are rejected.
        /// </summary>
        private bool CalculateExtents(ObjectIdCollection ents, ref Extents3d ext, bool bAllowZeroExt = false)
        {
            bool bValidExt = false;

            if (ents.Count > 0)
            {
                using (Transaction tr = ents[0].Database.TransactionManager.StartOpenCloseTransaction())
                {
                    foreach (ObjectId id in ents)
                    {
                        try
                        {
                            Entity ent = tr.GetObject(id, OpenMode.ForRead) as Entity;
                            if (CalculateExtents(ent, ref ext, bAllowZeroExt))
                            {
                                bValidExt = true;
                            }
                        }
                        catch (System.Exception)
                        { }
                    }
                    tr.Commit();
                }
            }

            if (bValidExt && !bAllowZeroExt)
            {
                if (ext.MaxPoint.X - ext.MinPoint.X <= Helper.DistTolerance ||
                    ext.MaxPoint.Y - ext.MinPoint.Y <= Helper.DistTolerance)
                {
                    bValidExt = false;
                }
            }
            return bValidExt;
        }
    }
}
