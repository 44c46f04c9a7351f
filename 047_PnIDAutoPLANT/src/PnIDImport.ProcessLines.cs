/*
 * Converts imported AutoPlant drawing data into Plant P&ID objects: annotation blocks and styles,
 * pipe runs turned into slines, and process lines built by grouping those slines.
 * ConvertProcessLines makes two passes over the process entities. In the first, each entity that
 * is not a process line goes through ConvertPipeRun, which finds the run's terminators, converts
 * its polylines to slines, and sets their properties and annotations; the resulting sline ids are
 * recorded under the run's ObjectId. In the second, each process line collects the slines of its
 * member runs and groups them. Attribute matching between definitions, references and mappings
 * relies on TranslateTag and on the mapping sections, and the annotation helpers also update
 * PSSDatabase when one is set.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.Styles;
using Autodesk.ProcessPower.PnPPartsDB;
using System;
using System.Collections;
using System.Collections.Generic;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.AutoCAD.EditorInput;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Data.Common;
using Autodesk.AutoCAD.ApplicationServices;

namespace PnID_AutoPLANT
{
  public partial class PnIDImport
  {
    /// <summary>
    /// Builds a new block definition from the definition behind insertId by cloning each of its
    /// entities. Each non-constant attribute definition is paired with the insert's matching
    /// attribute reference and takes that reference's visibility, and TranslateTag renames its tag.
    /// Additional entities are cloned into block space as well. With bCreateBubble, a circle made
    /// from the first arc found among them is added, and parametric wipeouts are attached
    /// afterwards. Returns the new block's id, or ObjectId.Null if the method fails before the
    /// record is added.
    /// </summary>
    public ObjectId ConvertAnnotationBlock(
      string newBlockName,
      bool bAnonymous,
      ObjectId insertId,
      Section.ClassDsc dsc,
      Section sec,
      ObjectIdCollection additionalEnts,
      bool bCreateBubble)
    {
      ObjectId newBlockId = ObjectId.Null;
      Transaction tr = null;
      Transaction transaction = null;
      try
      {
        Database database = insertId.Database;
        // Both transactions are committed in the finally block even when an exception stops the
        // copy, so a block added before the failure stays in the drawing with whatever entities
        // were appended to it.
        tr = database.TransactionManager.StartOpenCloseTransaction();
        BlockTable blockTable = tr.GetObject(database.BlockTableId, OpenMode.ForWrite) as BlockTable;
        Database psspnIdDatabase = this.PSSDatabase;
        BlockTable pssBlockTable = null;
        if (psspnIdDatabase != null)
        {
          // The PSS database is opened only for reading, and only so that a non-anonymous name can
          // be checked against its block table as well.
          transaction = psspnIdDatabase.TransactionManager.StartOpenCloseTransaction();
          pssBlockTable = transaction.GetObject(psspnIdDatabase.BlockTableId, OpenMode.ForRead) as BlockTable;
        }
        string name = newBlockName;
        // When bAnonymous is true the given name is used unchanged; otherwise MakeUniqueBlockName
        // checks it against this drawing's block table and, when present, the PSS block table.
        if (!bAnonymous)
          name = this.MakeUniqueBlockName(name, blockTable, pssBlockTable);
        BlockReference blockReference = tr.GetObject(insertId, OpenMode.ForRead) as BlockReference;
        BlockTableRecord sourceRecord = tr.GetObject(blockReference.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
        BlockTableRecord btr = new BlockTableRecord();
        btr.Name = name;
        // Copying the source origin keeps the cloned entities at the same offsets from the block's
        // base point as in the source definition.
        btr.Origin = sourceRecord.Origin;
        newBlockId = blockTable.Add(btr);
        tr.AddNewlyCreatedDBObject(btr, true);
        bool inStep = true;
        using (BlockTableRecordEnumerator entityEnumerator = sourceRecord.GetEnumerator())
        {
          // References are walked alongside the definitions on the expectation that both come in
          // the same order, which avoids a full search for each tag.
          IEnumerator attributeEnumerator = blockReference.AttributeCollection.GetEnumerator();
          while (entityEnumerator.MoveNext())
          {
            try
            {
              // Clone gives a copy that is not in any database, so it must be appended to the new
              // record and registered with the transaction; a failure on one entity skips only
              // that entity.
              Entity newObject = (tr.GetObject(entityEnumerator.Current, OpenMode.ForRead) as Entity).Clone() as Entity;
              btr.AppendEntity(newObject);
              tr.AddNewlyCreatedDBObject(newObject, true);
              // Constant attribute definitions have no reference on an insert, so they are copied
              // without any matching.
              if (newObject is AttributeDefinition attributeDefinition && !attributeDefinition.Constant)
              {
                string tag = attributeDefinition.Tag;
                AttributeReference attributeReference = null;
                // Once the lockstep walk fails or the references run out, inStep stays false and
                // every later tag falls back to a full search of the reference collection.
                if (inStep)
                  inStep = attributeEnumerator.MoveNext();
                if (inStep)
                {
                  try
                  {
                    // Definitions TAG, SIZE with references TAG, SIZE match one-to-one in step. If
                    // the references were SIZE, TAG instead, the first compare fails and this tag
                    // and every later one are found by searching the whole reference collection.
                    AttributeReference candidate = tr.GetObject((ObjectId) attributeEnumerator.Current, OpenMode.ForRead) as AttributeReference;
                    if (string.Compare(candidate.Tag, tag, StringComparison.OrdinalIgnoreCase) == 0)
                      attributeReference = candidate;
                    else
                      inStep = false;
                  }
                  catch
                  {
                  }
                }
                if (!inStep)
                {
                  foreach (ObjectId attribute in blockReference.AttributeCollection)
                  {
                    try
                    {
                      AttributeReference candidate = tr.GetObject(attribute, OpenMode.ForRead) as AttributeReference;
                      if (string.Compare(candidate.Tag, tag, StringComparison.OrdinalIgnoreCase) == 0)
                      {
                        attributeReference = candidate;
                        break;
                      }
                    }
                    catch
                    {
                    }
                  }
                }
                // Taking visibility from the reference keeps an attribute that was hidden on the
                // insert hidden in the new definition.
                if (attributeReference != null)
                  attributeDefinition.Invisible = attributeReference.Invisible;
                // A tag with no translation keeps its old name, and it is hidden if it was visible
                // but has no matching reference or the reference's text is empty.
                string tagNew = this.TranslateTag(tag, dsc, sec);
                if (!string.IsNullOrEmpty(tagNew))
                  attributeDefinition.Tag = tagNew;
                else if (!attributeDefinition.Invisible && (attributeReference == null || string.IsNullOrEmpty(attributeReference.TextString)))
                  attributeDefinition.Invisible = true;
              }
            }
            catch
            {
            }
          }
        }
        if (additionalEnts != null)
        {
          if (bCreateBubble)
          {
            // Only one circle is made: the first arc across all additional entities is used, and
            // the outer loop stops once the circle exists.
            Circle wipeoutCircle = null;
            foreach (ObjectId additionalEnt in additionalEnts)
            {
              if (wipeoutCircle != null)
                break;
              try
              {
                if (tr.GetObject(additionalEnt, OpenMode.ForRead) is Entity entity)
                {
                  DBObjectCollection explodeObjects = new DBObjectCollection();
                  // Explode returns new objects that are not in the database; each is disposed
                  // after inspection, and the circle is built as a separate new object.
                  entity.Explode(explodeObjects);
                  foreach (Entity dbObject in explodeObjects)
                  {
                    if (wipeoutCircle == null && dbObject is Arc arc)
                    {
                      wipeoutCircle = new Circle(arc.Center, arc.Normal, arc.Radius);
                      wipeoutCircle.SetPropertiesFrom(entity);
                      // The inverse block transform maps world coordinates into block space; for
                      // an insert at (10,5) with scale 2 and no rotation, a point at (12,5)
                      // becomes (1,0).
                      wipeoutCircle.TransformBy(blockReference.BlockTransform.Inverse());
                      btr.AppendEntity(wipeoutCircle);
                      tr.AddNewlyCreatedDBObject(wipeoutCircle, true);
                    }
                    dbObject.Dispose();
                  }
                }
              }
              catch
              {
              }
            }
          }
          // Every additional entity is cloned into the block, including the one the circle was
          // taken from, and the circle, if any, is appended before these clones.
          foreach (ObjectId additionalEnt in additionalEnts)
          {
            try
            {
              if (tr.GetObject(additionalEnt, OpenMode.ForRead) is Entity entity && entity.Clone() is Entity newObject)
              {
                newObject.TransformBy(blockReference.BlockTransform.Inverse());
                btr.AppendEntity(newObject);
                tr.AddNewlyCreatedDBObject(newObject, true);
              }
            }
            catch
            {
            }
          }
        }
      }
      catch (System.Exception ex)
      {
      }
      finally
      {
        if (tr != null)
          tr.Commit();
        if (transaction != null)
          transaction.Commit();
      }
      // Wipeouts are added only after both transactions have committed, so the new block record is
      // already in the database when Utils opens it.
      if (bCreateBubble && !newBlockId.IsNull)
      {
        try
        {
          Utils.AddParametricWipeoutsToAttributes(newBlockId);
        }
        catch
        {
        }
      }
      return newBlockId;
    }
    /// <summary>
    /// Creates a linked annotation style named annoDsc.Name for class annoDsc.Class that uses the
    /// block blockId. The style has absolute scaling, no leader and no auto-insert, and ignores
    /// database layer, color and line properties. It is added to db and then looked up again by
    /// name. When that lookup succeeds, class styles are updated, the style is copied to the PSS
    /// database and the creation is logged. Returns the looked-up id, or ObjectId.Null if an
    /// exception occurs.
    /// </summary>
    public ObjectId CreateAnnoStyle(
      Section.AnnoDsc annoDsc,
      ObjectId blockId,
      Scale3d scale)
    {
      Database db = blockId.Database;
      string name = annoDsc.Name;
      string className = annoDsc.Class;
      string symbolName = string.Empty;
      // A null blockId leaves the symbol name empty; a failure opening the record does the same.
      if (!blockId.IsNull)
      {
        using (Transaction transaction = db.TransactionManager.StartOpenCloseTransaction())
        {
          try
          {
            symbolName = (transaction.GetObject(blockId, OpenMode.ForRead) as BlockTableRecord).Name;
          }
          catch
          {
          }
          transaction.Commit();
        }
      }
      try
      {
        AnnotationStyle style = new AnnotationStyle(false);
        style.ClassName = className;
        style.SymbolName = symbolName;
        style.BlockTableRecord = blockId;
        style.Description = "AutoPlant annotation style";
        style.TagType = TagType.Annotation;
        style.UseDatabaseColor = false;
        style.UseDatabaseLayer = false;
        style.UseDatabaseLinetype = false;
        style.UseDatabaseLinetypeScale = false;
        style.UseDatabaseLineWeight = false;
        style.UseDatabasePlotStyle = false;
        style.AnnotationAutoInsertOptions = AnnotationAutoInsertOptions.NoAutoInsert;
        style.AnnotationLeaderOptions = AnnotationLeaderOptions.NoLeader;
        style.AnnotationOrientationOptions = AnnotationOrientationOptions.Horizontal;
        style.Linked = true;
        style.PositionalOffset = Point2d.Origin;
        // Only the X factor of scale becomes the style's scale factor; the Y and Z factors are not
        // used.
        style.ScaleFactor = scale.X;
        style.ScaleMode = ScaleMode.Absolute;
        style.ScaleOnInsert = true;
        style.UseTargetProps = false;
        using (Transaction transaction = db.TransactionManager.StartOpenCloseTransaction())
        {
          // AddStyle is called inside the open transaction, and the style is then registered with
          // that transaction before the commit.
          PnIDStyleUtils.AddStyle(style, name, db);
          transaction.AddNewlyCreatedDBObject(style, true);
          transaction.Commit();
        }
        // If the lookup by name returns Null, no class update, PSS copy or success log takes
        // place, and Null is returned without an error entry.
        ObjectId styleIdFromName = PnIDStyleUtils.GetStyleIdFromName(name, true);
        if (!styleIdFromName.IsNull)
        {
          this.UpdateStyleInClasses((Section) null, name);
          try
          {
            if (this.PSSDatabase != null)
            {
              // PSSModified is set only after CopyStyle returns, so a failed copy leaves the flag
              // unchanged.
              ProjectSymbolStyleUtils.CopyStyle(name, db, this.PSSDatabase);
              this.PSSModified = true;
            }
          }
          catch (System.Exception ex)
          {
          }
          this.WriteLog(string.Format("Created new annotation style {0} for class {1}", name, className), -1);
        }
        return styleIdFromName;
      }
      catch (System.Exception ex)
      {
        this.WriteLog(string.Format("Error: failed to create annotation style {0} for class {1}", name, className), -1);
        return ObjectId.Null;
      }
    }
    /// <summary>
    /// Copies layer and other general properties and the rotation from src to dest. Each attribute
    /// on dest is then paired with the src attribute whose translated tag matches its own. Matched
    /// attributes receive the source's text properties and visibility. An attribute left unmatched,
    /// or whose source text is empty, is hidden.
    /// </summary>
    public void CopyInsertProperties(
      BlockReference src,
      BlockReference dest,
      Section.ClassDsc dsc,
      Section sec)
    {
      dest.SetPropertiesFrom(src);
      dest.Rotation = src.Rotation;
      if (src.AttributeCollection != null && dest.AttributeCollection != null)
      {
        using (Transaction transaction = dest.Database.TransactionManager.StartOpenCloseTransaction())
        {
          ObjectId[] objectIdArray = null;
          // With no source attributes the array stays null and the search loop never runs, so
          // every destination attribute ends up hidden.
          if (src.AttributeCollection.Count > 0)
          {
            // The array has one slot more than CopyTo needs; the search only reads indexes below
            // Count.
            objectIdArray = new ObjectId[src.AttributeCollection.Count + 1];
            src.AttributeCollection.CopyTo(objectIdArray, 0);
          }
          IEnumerator enumerator = dest.AttributeCollection.GetEnumerator();
          int lastMatched = -1;
          while (enumerator.MoveNext())
          {
            try
            {
              if (transaction.GetObject((ObjectId) enumerator.Current, OpenMode.ForWrite) is AttributeReference destAttribute)
              {
                AttributeReference srcAttribute = null;
                // The search starts after the last match, so source order is respected. For
                // example, with source tags translating to X, Y, Z and destination tags Y, X, Y
                // matches index 1, the search for X starts at index 2 and finds nothing, and X is
                // hidden.
                for (int index = lastMatched + 1; index < src.AttributeCollection.Count; ++index)
                {
                  try
                  {
                    srcAttribute = transaction.GetObject(objectIdArray[index], OpenMode.ForRead) as AttributeReference;
                    string translatedTag = this.TranslateTag(srcAttribute.Tag, dsc, sec);
                    if (string.Compare(destAttribute.Tag, translatedTag, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                      lastMatched = index;
                      break;
                    }
                  }
                  catch
                  {
                  }
                  // Resetting here means srcAttribute survives the loop only when the break was
                  // taken on a match.
                  srcAttribute = null;
                }
                if (srcAttribute != null)
                {
                  this.CopyTextProperties(srcAttribute, destAttribute);
                  destAttribute.Invisible = srcAttribute.Invisible;
                  if (string.IsNullOrEmpty(srcAttribute.TextString))
                    destAttribute.Invisible = true;
                }
                else
                  destAttribute.Invisible = true;
              }
            }
            catch
            {
            }
          }
          transaction.Commit();
        }
      }
    }
    /// <summary>
    /// Copies the text of visible, non-empty attributes into ent.Properties and ent.AnnoProperties
    /// when the attribute's tag is a key of the section's properties or of the class's extra
    /// properties. Pass 0 reads the annotation blocks and pass 1 reads the entity's own blocks.
    /// When both have the same tag, the value from the entity's blocks is written last and wins.
    /// </summary>
    public void ReadAnnotationProperties(AutoPlantEntity ent, Section.ClassDsc dsc, Section sec)
    {
      for (int pass = 0; pass < 2; ++pass)
      {
        foreach (ObjectId annotationId in pass == 0 ? ent.AnnotationIds : ent.EntityIds)
        {
          // Checking the object class first means only block references are opened; other entity
          // types are skipped without starting a transaction.
          if (annotationId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof (BlockReference))))
          {
            using (Transaction transaction = annotationId.Database.TransactionManager.StartOpenCloseTransaction())
            {
              try
              {
                if (transaction.GetObject(annotationId, OpenMode.ForRead) as BlockReference is BlockReference blockReference && blockReference.AttributeCollection != null)
                {
                  foreach (ObjectId attribute in blockReference.AttributeCollection)
                  {
                    AttributeReference attributeReference = transaction.GetObject(attribute, OpenMode.ForRead) as AttributeReference;
                    if (!attributeReference.Invisible)
                    {
                      string tag = attributeReference.Tag;
                      string textString = attributeReference.TextString;
                      // Tags are matched against the mapping keys, that is, the AutoPlant-side
                      // names, not against the mapped target names.
                      if (!string.IsNullOrEmpty(tag) && !string.IsNullOrEmpty(textString) && (sec.Properties != null && sec.Properties.TryGetValue(tag, out string _) || dsc.ExtraProperties != null && dsc.ExtraProperties.TryGetValue(tag, out string _)))
                      {
                        ent.Properties[tag] = textString;
                        ent.AnnoProperties[tag] = textString;
                      }
                    }
                  }
                }
              }
              catch
              {
              }
              transaction.Commit();
            }
          }
        }
      }
    }
    /// <summary>
    /// Converts pipe runs to slines, then groups each process line's slines and sets the group's
    /// properties. Returns the number of failed process lines plus the accumulated property and run
    /// errors; it returns 1 at once if the PipeLines section is missing.
    /// </summary>
    public int ConvertProcessLines(
      ICollection<AutoPlantEntity> procEntList,
      ICollection<AutoPlantEntity> pidEntList,
      ObjectIdCollection convertedEnts,
      ObjectIdCollection blkrefIds,
      Dictionary<ObjectId, FlowArrowInfo> dictFlowArrows)
    {
      int converted = 0;
      int failed = 0;
      int errors = 0;
      Section groupSection;
      // A missing PipeLineGroups section is logged but not fatal; groupSection stays null, and group
      // properties are then skipped.
      if (!this.Mapping.Sections.TryGetValue("PipeLineGroups", out groupSection))
        this.WriteLog("Error: PipeLineGroups section is missing in the mapping.", 1);
      Section lineSection;
      if (!this.Mapping.Sections.TryGetValue("PipeLines", out lineSection))
      {
        this.WriteLog("Error: PipeLines section is missing in the mapping. Can't convert equipments.", 1);
        return 1;
      }
      this.WriteLog("Converting process lines...", 1);
      // Both dictionaries are keyed by the pipe run's ObjectId, which process lines later find
      // among their own EntityIds.
      Dictionary<ObjectId, List<int>> dictPipRun = new Dictionary<ObjectId, List<int>>();
      Dictionary<ObjectId, string> pipRunInfo = new Dictionary<ObjectId, string>();
      foreach (AutoPlantEntity procEnt in procEntList)
      {
        string tagType = procEnt.TagType;
        // An entity with an empty tag type or of process type is not a pipe run, so only its block
        // references are collected here; only process-type entities with a non-empty type are
        // grouped in the second pass.
        if (string.IsNullOrEmpty(tagType) || string.Compare(tagType, Helper.AT_PROCESS, StringComparison.OrdinalIgnoreCase) == 0)
        {
          foreach (ObjectId entityId in procEnt.EntityIds)
          {
            if (entityId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof (BlockReference))))
              blkrefIds.Add(entityId);
          }
        }
        else
        {
          string groupTag;
          List<int> inList = this.ConvertPipeRun(procEnt, pidEntList, convertedEnts, lineSection, dictFlowArrows, ref errors, blkrefIds, out groupTag);
          // A failed pipe run counts as one error in errors, the count that also collects property errors
          // from ConvertPipeRun by reference.
          if (inList == null)
            ++errors;
          if (inList != null)
          {
            // A run without an ObjectId is converted but not recorded, so no process line can take
            // its slines into a group.
            if (!procEnt.ObjectId.IsNull)
            {
              dictPipRun[procEnt.ObjectId] = inList;
              pipRunInfo[procEnt.ObjectId] = groupTag;
            }
          }
        }
      }
      foreach (AutoPlantEntity procEnt in procEntList)
      {
        string tagType = procEnt.TagType;
        if (!string.IsNullOrEmpty(tagType) && string.Compare(tagType, Helper.AT_PROCESS, StringComparison.OrdinalIgnoreCase) == 0)
        {
          this.WriteLog(string.Format("ProcessLine {0}: Attempting to convert...", procEnt.AtLinkId), 2);
          List<int> groupSlns = new List<int>();
          string tag = null;
          // Slines from every member run are gathered in order, and tag comes from the first
          // member run that recorded a non-empty group tag.
          foreach (ObjectId entityId in procEnt.EntityIds)
          {
            List<int> intList = null;
            if (dictPipRun.TryGetValue(entityId, out intList) && intList != null)
            {
              foreach (int slineId in intList)
                groupSlns.Add(slineId);
            }
            if (string.IsNullOrEmpty(tag))
              pipRunInfo.TryGetValue(entityId, out tag);
          }
          // A process line whose member runs produced no slines counts as a failure and is not
          // grouped.
          if (groupSlns.Count == 0)
          {
            ++failed;
            this.WriteLog(string.Format("Error: ProcessLine {0}: Does not have any piperuns listed.", procEnt.AtLinkId), 2);
          }
          else
          {
            Section.ClassDsc dsc = this.FindClassInMap(procEnt, groupSection, true);
            // If no mapping property maps to "Tag", the tag is dropped. Otherwise a missing run
            // tag is read from the process line's own properties, and a found run tag is written
            // into them so SetProperties stores it.
            string tagPropertyName = this.FindAutoPlantPropertyName("Tag", dsc, groupSection);
            if (string.IsNullOrEmpty(tagPropertyName))
              tag = null;
            else if (string.IsNullOrEmpty(tag))
              procEnt.Properties.TryGetValue(tagPropertyName, out tag);
            else
              procEnt.Properties[tagPropertyName] = tag;
            // FindExistingPart returns -1 when no group matches; otherwise GroupSlines is given
            // that id and existing is passed to SetProperties for the existing group.
            int existingGroupId = this.FindExistingPart(dsc == null ? "PipeLineGroup" : dsc.Name, procEnt, tag);
            bool existing = existingGroupId != -1;
            int id = this.GroupSlines(groupSlns, existingGroupId);
            if (id != -1)
            {
              ++converted;
              // Without a PipeLineGroups section the group is still created, but no properties are
              // set on it.
              if (groupSection != null)
                errors += this.SetProperties(id, procEnt, groupSection.Properties, dsc == null ? (Section.PropertiesMapping) null : dsc.ExtraProperties, existing);
              this.WriteLog(string.Format("ProcessLine {0}: Conversion SUCCESS.", procEnt.AtLinkId), 2);
              this.UpdateLineTags(groupSlns);
            }
            else
            {
              ++failed;
              this.WriteLog(string.Format("Error: ProcessLine {0}: Conversion FAILURE.", procEnt.AtLinkId), 2);
            }
          }
        }
      }
      this.WriteLog(string.Format("Converted {0} process lines.", converted), 1);
      if (failed > 0)
        this.WriteLog(string.Format("Error: failed to convert {0} process lines.", failed), 1);
      return failed + errors;
    }
    /// <summary>
    /// Converts one pipe run: block references go into blkrefIds and all other entities are treated
    /// as polylines. The polylines become slines of the mapped class and style, with the run's
    /// terminators and flow arrows. Properties are set on every sline; the group tag and the
    /// annotations come from the first sline only. Returns the sline ids, or null when the run has
    /// no entities, no polylines, no class mapping, or sline conversion fails.
    /// </summary>
    public List<int> ConvertPipeRun(
      AutoPlantEntity apePipeRun,
      ICollection<AutoPlantEntity> pidEntList,
      ObjectIdCollection convertedEnts,
      Section pipSection,
      Dictionary<ObjectId, FlowArrowInfo> dictFlowArrows,
      ref int errors,
      ObjectIdCollection blkrefIds,
      out string groupTag)
    {
      groupTag = null;
      DataLinksManager dlinkMgr = this.PlantPnIDProject.DataLinksManager;
      List<int> intList = null;
      try
      {
        this.WriteLog(string.Format("PipeRun {0}: Attempting to convert...", apePipeRun.AtLinkId), 2);
        if (apePipeRun.EntityIds == null || apePipeRun.EntityIds.Count == 0)
        {
          this.WriteLog(string.Format(" Error: PipeRun {0}: Missing graphical entities", apePipeRun.AtLinkId), 3);
          return intList;
        }
        ObjectIdCollection objPolys = new ObjectIdCollection();
        foreach (ObjectId entityId in apePipeRun.EntityIds)
        {
          if (entityId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof (BlockReference))))
            blkrefIds.Add(entityId);
          else
            objPolys.Add(entityId);
        }
        if (objPolys == null || objPolys.Count == 0)
        {
          this.WriteLog(string.Format("Error: PipeRun {0}: Does not have any polylines listed.", apePipeRun.AtLinkId), 3);
          return intList;
        }
        AutoPlantEntity apeRunTermStart = null;
        AutoPlantEntity apeRunTermEnd = null;
        this.FetchTeminators(apePipeRun, pidEntList, ref apeRunTermStart, ref apeRunTermEnd);
        // A run with no class mapping returns null without a log entry of its own.
        Section.ClassDsc dsc = this.FindClassInMap(apePipeRun, pipSection, true);
        if (dsc == null)
          return intList;
        string graphicalStyle = dsc.GraphicalStyle;
        string name = dsc.Name;
        intList = this.ConvertToSline(graphicalStyle, name, objPolys, apePipeRun, apeRunTermStart, apeRunTermEnd, dictFlowArrows, convertedEnts);
        if (intList != null)
        {
          bool isFirstLine = true;
          foreach (int id in intList)
          {
            errors += this.SetProperties(id, apePipeRun, pipSection.Properties, dsc.ExtraProperties);
            if (isFirstLine)
            {
              isFirstLine = false;
              groupTag = this.ReadLineAnnotationTag(id, apePipeRun, dsc, pipSection);
              ObjectId arAcId = ObjectId.Null;
              // arAcId is the drawing object of the first sline, and stays Null if the data links
              // manager has no object for that row id.
              PpObjectIdArray objectIds = dlinkMgr.FindAcPpObjectIds(id);
              if (objectIds.Count > 0)
                arAcId = dlinkMgr.MakeAcDbObjectId(objectIds.First.Value);
              errors += this.CreateAnnotations(dsc, pipSection, apePipeRun, PnIDImport.PartType.Line, arAcId, convertedEnts);
            }
          }
          this.WriteLog(string.Format("PipeRun {0}: Conversion SUCCESS.", apePipeRun.AtLinkId), 2);
        }
        else
          this.WriteLog(string.Format("Error: PipeRun {0}: Conversion FAILURE.", apePipeRun.AtLinkId), 2);
      }
      catch
      {
      }
      // An exception after ConvertToSline still returns its list, so the caller treats the run as
      // converted.
      return intList;
    }
    /// <summary>
    /// Finds the run's terminators in pidEntList: entities of type AT_PID_RUNTERM whose NLINE
    /// equals the run's KEYTAG, with PDIRECT "FROM" for the start and "TO" for the end. The NLINE
    /// and PDIRECT comparisons are case-sensitive. A later match overwrites an earlier one, and
    /// both stay null when pidEntList is null or nothing matches.
    /// </summary>
    public void FetchTeminators(
      AutoPlantEntity apePipeRun,
      ICollection<AutoPlantEntity> pidEntList,
      ref AutoPlantEntity apeRunTermStart,
      ref AutoPlantEntity apeRunTermEnd)
    {
      apeRunTermStart = null;
      apeRunTermEnd = null;
      if (pidEntList == null)
        return;
      foreach (AutoPlantEntity pidEnt in pidEntList)
      {
        string tagType = pidEnt.TagType;
        if (!string.IsNullOrEmpty(tagType) && string.Compare(tagType, "AT_PID_RUNTERM", StringComparison.OrdinalIgnoreCase) == 0 && pidEnt.Properties.ContainsKey("NLINE") && (pidEnt.Properties.ContainsKey("PDIRECT") && apePipeRun.Properties.ContainsKey("KEYTAG")) && pidEnt.Properties["NLINE"] == apePipeRun.Properties["KEYTAG"])
        {
          if (pidEnt.Properties["PDIRECT"] == "FROM")
            apeRunTermStart = pidEnt;
          else if (pidEnt.Properties["PDIRECT"] == "TO")
            apeRunTermEnd = pidEnt;
        }
      }
    }
    /// <summary>
    /// Reverse lookup in the mappings: returns the key whose value equals name, ignoring case. The
    /// section's properties are searched before the class's extra properties. For example, a
    /// mapping entry "LINENO" to "Tag" makes a search for "tag" return "LINENO". Returns null when
    /// neither mapping has such a value.
    /// </summary>
    public string FindAutoPlantPropertyName(
      string name,
      Section.ClassDsc dsc,
      Section sec)
    {
      string key = null;
      for (int index = 0; index < 2 && key == null; ++index)
      {
        Section.PropertiesMapping propertiesMapping = null;
        if (index == 0)
        {
          if (sec != null)
            propertiesMapping = sec.Properties;
        }
        else if (dsc != null)
          propertiesMapping = dsc.ExtraProperties;
        if (propertiesMapping != null)
        {
          foreach (KeyValuePair<string, string> keyValuePair in propertiesMapping)
          {
            if (string.Compare(keyValuePair.Value, name, StringComparison.OrdinalIgnoreCase) == 0)
            {
              key = keyValuePair.Key;
              break;
            }
          }
        }
      }
      return key;
    }
  }
}
