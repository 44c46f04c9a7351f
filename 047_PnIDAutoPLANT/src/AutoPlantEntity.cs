/*
 * Holds what is gathered about one linked plant object in a drawing: its graphics, annotation,
 * connector, leader and bubble ids, its data-link table and row ids, and its property
 * dictionaries. Two records for the same object, such as one built from graphics and one from an
 * annotation, are combined with Merge. Merge first has each side call PrepareToMerge against the
 * other, so that no id ends up in both the graphics set and the annotation set. KeyTag and TagType
 * read and write entries of Properties, and Tab and Id choose the annotation link over the entity
 * link. ResbufHandleToId turns handle text into ObjectIds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#region Autodesk.AutoCAD using directives
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using AcApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;
#endregion using directives

namespace PnID_AutoPLANT
{
    /// <summary>
    /// This class stores the IDs of all entities comprising an AutoPLANT entity, together
    /// with the bubble's Id, if any. The Id of a linked entity is extracted from the DataLinks
    /// manager, or if Null, the id of the AutoPLANT entity is used instead.
    /// </summary>
    public partial class AutoPlantEntity
    {
        public ObjectId ObjectId { get; set; }
        public string ProjId { get; set; }
        public string LinkTab { get; set; }
        public string LinkId { get; set; }

        /// <summary>
        /// Reads and writes the "KEYTAG" entry of Properties, so it returns null when that key is
        /// absent. Properties must be non-null or both accessors throw.
        /// </summary>
        public string KeyTag 
        {
            get 
            {
                string val = null;
                Properties.TryGetValue("KEYTAG", out val);
                return val;                
            }
            set 
            {
                Properties["KEYTAG"] = value;
            }
        }
        public string AtLinkTab { get; set; }
        public string AtLinkId { get; set; }

        public ObjectIdCollection AnnotationIds;
        public ObjectIdCollection EntityIds { get; set; }
        /// <summary>
        /// KeyTag and TAG_TYPE are stored here, others used by PnID but not in DWGPROPS
        /// (KEYTAG, TAG_TYPE, TSTA, MAIN, PurgeFlag, RID, OBJID, DbId, COMPONENT_REF)
        /// </summary>
        public Dictionary<string, string> Properties { get; set; }
        /// <summary>
        /// Extra properties, which might come from the annotations
        /// </summary>
        public Dictionary<string, string> AnnoProperties { get; set; }
        /// <summary>
        /// Same scheme as KeyTag, using the "TAG_TYPE" entry of Properties.
        /// </summary>
        public string TagType 
        {
            get 
            {
                string val = null;
                Properties.TryGetValue("TAG_TYPE", out val);
                return val;
            }
            set
            {
                Properties["TAG_TYPE"] = value;
            }
        }
        public PpObjectId PpId { get; set; }
        public ObjectIdCollection ConnectedIds { get; set; }
        public ObjectId BubbleId { get; set; }
        public PpObjectIdArray DependentPpIds { get; set; }
        /// <summary>
        /// Returns the same array object as DependentPpIds, not a copy, so changes through either
        /// are seen by both.
        /// </summary>
        public PpObjectIdArray LinePpIds
        {
            get
            {
                return DependentPpIds;
            }
        }

        /// <summary>
        /// AtLinkTab wins whenever it is non-null, even when empty; for example AtLinkTab "" and
        /// LinkTab "Pump" give "".
        /// </summary>
        public string Tab
        {
            get
            {
                if (null != AtLinkTab)
                    return AtLinkTab;
                else
                    return LinkTab;
            }
        }

        /// <summary>
        /// Same rule as Tab: AtLinkId is returned whenever it is non-null, otherwise LinkId.
        /// </summary>
        public string Id
        {
            get
            {
                if (null != AtLinkId)
                    return AtLinkId;
                else
                    return LinkId;
            }
        }

        public bool HasLeader { get; set; }
        public Point3d LeaderPoint { get; set; }
        public ObjectIdCollection LeaderIds { get; set; }

        /// <summary>
        /// Every collection and dictionary starts empty rather than null, so Merge, PrepareToMerge
        /// and the KeyTag/TagType accessors can enumerate and index without null checks. The ids
        /// start as Null, which Merge reads as "not yet found".
        /// </summary>
        public AutoPlantEntity()
        {
            ObjectId = ObjectId.Null;
            ProjId = null;
            LinkTab = null;
            LinkId = null;
            AtLinkTab = null;
            AtLinkId = null;
            AnnotationIds = new ObjectIdCollection();
            EntityIds = new ObjectIdCollection();
            ConnectedIds = new ObjectIdCollection();
            BubbleId = ObjectId.Null;
            Properties = new Dictionary<string, string>();
            AnnoProperties = new Dictionary<string, string>();
            PpId = PpObjectId.Null;
            DependentPpIds = new PpObjectIdArray();
            HasLeader = false;
            LeaderPoint = Point3d.Origin;
            LeaderIds = new ObjectIdCollection();
        }

        /// <summary>
        /// Parses the text of val as hexadecimal and looks the handle up in db; for example "1A3"
        /// becomes handle 419. Returns ObjectId.Null for an invalid or erased id, and also when
        /// conversion or lookup throws (for example non-hex text or a null val), because every
        /// exception is swallowed.
        /// </summary>
        public static ObjectId ResbufHandleToId(object val, Database db)
        {
            try
            {
                long hn = Convert.ToInt64(val.ToString(), 16);
                int r = 0;
                // false asks for no id to be created when the handle is not found in db.
                ObjectId objId = db.GetObjectId(false, new Handle(hn), r);
                if (objId.IsValid && !objId.IsErased)
                {
                    return objId;
                }
            }
            catch
            {
            }
            return ObjectId.Null;
        }

        /// <summary>
        /// Example: this record has ObjectId Null and AnnotationIds {A}, and src has ObjectId G,
        /// EntityIds {G} and ConnectedIds {C}. The early return is skipped, ObjectId becomes G,
        /// ConnectedIds becomes src's {C}, AnnotationIds stays {A} and EntityIds becomes {G}.
        /// </summary>
        public void Merge(AutoPlantEntity src)
        {
            bool bFoundGfx = !src.ObjectId.IsNull;
            // If both records already have graphics, nothing is merged.
            if (!ObjectId.IsNull && bFoundGfx) return;

            // Both sides are purged against each other before the unions below, so that appending
            // src's sets cannot put an id back into the wrong set.
            PrepareToMerge(src);
            src.PrepareToMerge(this);

            // Only empty ids are filled; an id this record already has is kept.
            if (ObjectId.IsNull) ObjectId = src.ObjectId;
            if (BubbleId.IsNull) BubbleId = src.BubbleId;

            // prevent overwriting loop props with annotation text
            if (String.IsNullOrEmpty(KeyTag)) KeyTag = src.KeyTag;
            if (String.IsNullOrEmpty(AtLinkTab)) AtLinkTab = src.AtLinkTab;
            if (String.IsNullOrEmpty(AtLinkId)) AtLinkId = src.AtLinkId;
            // When src has graphics, its connector list replaces this one; the assignment makes
            // both records share one collection object. Otherwise connectors are appended without
            // duplicates, and only while this record also has no graphics.
            if (bFoundGfx)
                ConnectedIds = src.ConnectedIds;
            else
            {
                // append annotation connectors to list belonging to graphics entity
                if (ObjectId.IsNull)
                    foreach (ObjectId objId in src.ConnectedIds)
                        if (!ConnectedIds.Contains(objId))
                            ConnectedIds.Add(objId);
            }

            // Each id is checked against both sets, so it lands in at most one of AnnotationIds
            // and EntityIds.
            foreach (ObjectId objId in src.AnnotationIds)
            { // append annotation entities that aren't already included
                if (!AnnotationIds.Contains(objId) && !EntityIds.Contains(objId))
                    AnnotationIds.Add(objId);
            }

            foreach (ObjectId objId in src.EntityIds)
            { // append graphics entities that aren't already included
                if (!AnnotationIds.Contains(objId) && !EntityIds.Contains(objId))
                    EntityIds.Add(objId);
            }

            // KEYTAG is skipped because it was settled above, where a non-empty tag on this record
            // is kept. Every other src value replaces the existing one.
            foreach (KeyValuePair<string, string> kvp in src.Properties)
            {   // overwrites with more recent property value
                if (kvp.Key == "KEYTAG") continue;
                Properties[kvp.Key] = kvp.Value;
            }
        }

        /// <summary>
        /// Removes from this record's connector and graphics sets every id that src holds as an
        /// annotation, and removes from its annotation set every id that src holds as graphics.
        /// Does nothing when src has neither graphics nor a bubble.
        /// </summary>
        protected void PrepareToMerge(AutoPlantEntity src)
        {
            if (src.ObjectId.IsNull && src.BubbleId.IsNull)
                return;

            // annotation entities shouldn't be element of graphics set
            ObjectIdCollection clearedIds = new ObjectIdCollection();

            foreach (ObjectId objId in this.ConnectedIds)
                if (src.AnnotationIds.Contains(objId))
                    clearedIds.Add(objId);
            foreach (ObjectId objId in clearedIds)
                ConnectedIds.Remove(objId);

            clearedIds.Clear();
            foreach (ObjectId objId in this.EntityIds)
                if (src.AnnotationIds.Contains(objId))
                    clearedIds.Add(objId);
            foreach (ObjectId objId in clearedIds)
                EntityIds.Remove(objId);

            // make sure not to include graphics entities, except the bubble, in annotation entities
            clearedIds.Clear();
            foreach (ObjectId objId in this.AnnotationIds)
                if (src.EntityIds.Contains(objId) && objId != BubbleId) clearedIds.Add(objId);
            foreach (ObjectId objId in clearedIds)
                AnnotationIds.Remove(objId);
        }

        // detect the annotation block reference that owns attributes
        public ObjectId AttributeId()
        {
            ObjectId attributeOwnerId = ObjectId.Null; 
            foreach (ObjectId annotationId in this.AnnotationIds)
            {
                if (annotationId.ObjectClass.IsDerivedFrom(RXClass.GetClass(typeof(BlockReference))))
                {
                    using (Transaction tr = annotationId.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        // If opening fails, that id is skipped and the search goes on with the
                        // next annotation.
                        try { 
                            BlockReference blockRef = tr.GetObject(annotationId, OpenMode.ForRead) as BlockReference;
                            if (null != blockRef.AttributeCollection && blockRef.AttributeCollection.Count > 0)
                             {
                                attributeOwnerId = annotationId;                            
                             }
                        }
                        catch
                        {
                        }
                        // Ends the read-only open-close transaction; nothing was modified.
                        tr.Commit();
                    }
                    if (!attributeOwnerId.IsNull)
                        break;
                }
            }
            return attributeOwnerId;
        }
    }
}
