/*
 * Flattens 3D plant symbols into 2D isometric drawing content. The view direction from the
 * configuration defines a plane through the origin and a matrix into that plane, and every
 * projection helper projects geometry onto that plane and then applies the matrix, so results lie
 * in XY. Block references are exploded, each piece is projected by its type, and the pieces are
 * collected into a new, uniquely named block definition. Attribute text that would be distorted is
 * first pulled out of the source definition, used to size the block or a reference-dimension
 * enclosure, and then added back flattened. Dynamic blocks are made static in a private side
 * database that lives until Terminate, and slanted text gets per-degree oblique text styles.
 */
namespace Autodesk.ProcessPower.Iso.Factory
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.ProcessPower.Iso.Config;
    using Autodesk.ProcessPower.Iso.Core;
    using Util = Autodesk.ProcessPower.Iso.Util;
    using Autodesk.ProcessPower.Iso.Data;
    using Autodesk.ProcessPower.Iso.Properties;

    /// <summary>
    /// Holds the projection state derived from Config and the lazily created side database, so one
    /// instance should be configured once per view and terminated when done.
    /// </summary>
    public class FlattenUtil
    {
        /// <summary>
        /// Largest slant allowed for flattened text, 85 degrees in radians; steeper obliques are
        /// clamped to it.
        /// </summary>
        public const Double MaxTxtObliqueAngle = 85.0 / 180.0 * Math.PI;
        /// <summary>
        /// 30 degrees in radians, the clamp used when cloning text styles for dimension styles.
        /// </summary>
        public const Double StandardIsoTxtObliqueAngle = 30.0 / 180.0 * Math.PI;
        public const Double Radians90 = Math.PI / 2;
        public const Double Radians270 = 3 * Math.PI / 2;

        /// <summary>
        /// Current view direction; until Config is first set it is the zero vector, so the first
        /// assignment always runs Init.
        /// </summary>
        private Vector3d _viewdir;
        /// <summary>
        /// World-to-plane matrix for the view plane; a point on the plane comes out with Z equal to
        /// zero.
        /// </summary>
        private Matrix3d _viewxform;
        /// <summary>
        /// Plane through the origin normal to the view direction; it stays null until Config is
        /// set, and the projection helpers test for that.
        /// </summary>
        private Plane _viewplane;
        /// <summary>
        /// Side database used only while flattening dynamic blocks; created on first need and
        /// released by Terminate.
        /// </summary>
        private Database _db;
        private ILogger _log = null;
        private IsoConfigDefinition _config = null;

        public Matrix3d ViewTransform
        {
            get { return _viewxform; }
        }

        public Vector3d ViewDirection
        {
            get { return _viewdir; }
        }

        public IsoConfigDefinition Config
        {
            get { return _config; }
            set
            {
                // Only the reference is swapped; the view state below is re-derived from the new
                // value on every set.
                if (_config != value)
                {
                    _config = value;
                }

                // Rebuilds the plane and matrix only when the direction actually changes, so
                // setting an equal view keeps the existing transform; a zero direction makes Init
                // throw.
                var viewdir = _config.View.Direction;
                if (!(viewdir.IsEqualTo(_viewdir)))
                {
                    Init(viewdir);
                }
            }
        }

        public FlattenUtil(ILogger log)
        {
            // Only the logger is stored; Config must be assigned before any projection, or the
            // point and vector helpers return zero values.
            _log = log;
        }

        private void Init(Vector3d viewDir)
        {
            // A zero direction cannot define a plane normal, so it is rejected before any state
            // changes.
            if (viewDir.IsZeroLength())
            {
                throw new ArgumentOutOfRangeException("viewDir");
            }

            _viewdir = viewDir;
            // Because the plane passes through the origin, the world-to-plane matrix maps the
            // origin to itself, so the helpers can push vectors through it as if they were points.
            _viewplane = new Plane(Point3d.Origin, _viewdir);
            _viewxform = Matrix3d.WorldToPlane(_viewplane);
        }

        public void Terminate()
        {
            // Releases the side database; a later dynamic-block call creates a fresh one, so names
            // numbered there start over.
            if (_db != null)
            {
                _db.Dispose();
                _db = null;
            }
        }

        /// <summary>
        /// Transforms iso point to xy.
        /// </summary>
        /// <param name="isopt">The iso point.</param>
        /// <returns>Point 3d after view transform.</returns>
        public Point3d GetXY3D(Point3d isopt)
        {
            // Before Config is set there is no plane, and callers get the origin instead of an
            // exception.
            if (_viewplane == null)
            {
                return new Point3d();
            }

            // Projection first drops the component along the view direction, then the matrix
            // rotates the plane into XY, leaving Z at zero.
            isopt = isopt.OrthoProject(_viewplane);
            isopt = isopt.TransformBy(_viewxform);
            return isopt;
        }

        /// <summary>
        /// Transforms iso vector to xy vector.
        /// </summary>
        /// <param name="isoVector">Iso vector.</param>
        /// <returns>Vector 3d after view transform.</returns>
        public Vector3d GetXY3D(Vector3d isoVector)
        {
            // Same guard as the point overload: without a plane the zero vector is returned.
            if (_viewplane == null)
            {
                return new Vector3d();
            }

            // The vector is treated as a point from the origin; since the plane and the matrix
            // both keep the origin fixed, the projected point equals the projected vector.
            var isopt = new Point3d(isoVector.X, isoVector.Y, isoVector.Z);
            isopt = isopt.OrthoProject(_viewplane);
            isopt = isopt.TransformBy(_viewxform);
            return new Vector3d(isopt.X, isopt.Y, isopt.Z);
        }

        /// <summary>
        /// Transforms iso point to xy.
        /// </summary>
        /// <param name="isopt">The iso point.</param>
        /// <returns>Point 2d after view transform.</returns>
        public Point2d GetXY2D(Point3d isopt)
        {
            // The 3D result already has Z zero after the view transform, so dropping Z loses
            // nothing.
            var transitipod = GetXY3D(isopt);
            return new Point2d(transitipod.X, transitipod.Y);
        }

        /// <summary>
        /// Transitionals to xy 2 d.
        /// </summary>
        /// <param name="v3d">The v 3D.</param>
        /// <returns>Vector 2d after view transform.</returns>
        public Vector2d GetVector2D(Vector3d v3d)
        {
            // Projects two points one vector apart and subtracts their images. Because the mapping
            // is linear, the result equals the projection of v3d itself; for example (1,0,0) gives
            // points (1,0,0) and (2,0,0), whose images differ by the projected X axis.
            var p1 = new Point3d(v3d.X, v3d.Y, v3d.Z);
            var p2 = p1 + v3d;
            return GetXY2D(p2) - GetXY2D(p1);
        }

        /// <summary>
        /// Transforms iso vector to xy.
        /// </summary>
        /// <param name="isoVector">Iso vector.</param>
        /// <returns>Vector 2d after view transform.</returns>
        public Vector2d GetXY2D(Vector3d isoVector)
        {
            var transitipod = GetXY3D(isoVector);
            return new Vector2d(transitipod.X, transitipod.Y);
        }

        /// <summary>
        /// Transforms 3d to 2d.
        /// </summary>
        /// <param name="pt">Point in 3D.</param>
        /// <returns>Point 2d after simple projection.</returns>
        public Point2d Get2D(Point3d pt)
        {
            // No view transform is applied here; Z is simply discarded.
            return new Point2d(pt.X, pt.Y);
        }

        /// <summary>
        /// Gets the next BLK name.
        /// </summary>
        /// <param name="blk">The BLK.</param>
        /// <param name="db">The database.</param>
        /// <returns>Next block reference type name.</returns>
        public string GetNextBlkName(BlockReference blk, Database db)
        {
            if (blk == null)
            {
                // A null reference cannot supply a name or orientation, so the call fails before
                // touching the database.
                throw new ArgumentNullException("blkname");
            }

            if (db == null)
            {
                throw new ArgumentNullException("db");
            }

            string blkName = blk.Name;
            // The name suffix depends on how the block's X axis is oriented in world space.
            var xaxis = blk.BlockTransform.CoordinateSystem3d.Xaxis;
            string suffixformat = Resources.BlockName3DSkewFormat;
            // An X axis at right angles to any world axis lies in a coordinate plane and gets the
            // 2D skew format; any other X axis gets the 3D format.
            if (xaxis.IsPerpendicularTo(Vector3d.ZAxis) || xaxis.IsPerpendicularTo(Vector3d.XAxis) || xaxis.IsPerpendicularTo(Vector3d.YAxis))
            {
                suffixformat = Resources.BlockName2DSkewFormat;
            }

            // The reference vector for the signed angle is perpendicular to both Z and the X axis.
            // For an X axis along world X it is world Y, and the angle from Z is 90 degrees, so
            // rot is 90.
            var vec = Vector3d.ZAxis.CrossProduct(xaxis);
            // Adding 0.5 before truncating rounds a non-negative angle to the nearest whole
            // degree.
            int rot = (int)(0.5 + (Vector3d.ZAxis.GetAngleTo(xaxis, vec) * 180 / Math.PI));
            string suffix = string.Format(suffixformat, rot.ToString());
            // Matches existing names of the form name-number-suffix, ignoring case, with the base
            // name and suffix escaped so regex characters in them are taken literally.
            var re = new Regex(
                string.Format(@"^{0}-(\d+)-{1}$", Regex.Escape(blkName), Regex.Escape(suffix)),
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            // The transaction only reads the block table and is never committed, so nothing is
            // written.
            using (var trans = db.TransactionManager.StartTransaction())
            {
                var blkTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                int maxSeqNo = 0;
                foreach (ObjectId id in blkTable)
                {
                    var blkdef = (BlockTableRecord)trans.GetObject(id, OpenMode.ForRead);
                    var match = re.Match(blkdef.Name);
                    // Group 1 holds the digits between the two hyphens; the highest one parsed so
                    // far is kept.
                    if (match.Success && match.Groups.Count == 2)
                    {
                        var grp = match.Groups[1];
                        if (grp.Captures.Count > 0)
                        {
                            int curNo = 0;
                            if (Util.TryParseInvariant(grp.Captures[0].Value, out curNo))
                            {
                                if (curNo > maxSeqNo)
                                {
                                    maxSeqNo = curNo;
                                }
                            }
                        }
                    }
                }

                // The next free number is one above the highest found, so an empty table gives 1,
                // and existing numbers 3 and 7 give 8. Gaps in the numbering are not reused.
                return string.Format(CultureInfo.InvariantCulture, "{0}-{1}-{2}", blkName, maxSeqNo + 1, suffix);
            }
        }

        /// <summary>
        /// Temps the remove att def and scale block ref.
        /// </summary>
        /// <param name="bref">The b reference.</param>
        /// <param name="id">The id.</param>
        /// <param name="attributeMap">The attribute map.</param>
        /// <param name="rfInfo">refDimInfo</param>
        /// <returns>Att def after flattened.</returns>
        internal AttributeDefinition TempRemoveAttDefAndScaleBlockRef(BlockReference bref, ObjectId id, AttributeDictionary attributeMap, ReferenceDimensionInfo rfInfo)
        {
            // The id must be a block definition that belongs to a database, since it is opened for
            // write below.
            if (id.IsNull || id.Database == null || id.ObjectClass != RXObject.GetClass(typeof(BlockTableRecord)) || bref == null)
            {
                throw new ArgumentException();
            }

            // Starts from the reference's current scale; it is replaced only when a mapped
            // attribute is found.
            var scale = bref.ScaleFactors;

            // Without mapped values there is no attribute to pull out, so the block is left
            // untouched and null tells the caller to skip attribute handling.
            if (attributeMap == null || attributeMap.Count == 0)
            {
                return null;
            }

            var db = id.Database;
            AttributeDefinition clone = null;
            using (var trans = db.TransactionManager.StartTransaction())
            {
                var blkdef = trans.GetObject(id, OpenMode.ForWrite) as BlockTableRecord;
                if (blkdef == null)
                {
                    return null;
                }

                // A definition without attribute definitions has nothing to extract, and the
                // transaction ends without a commit.
                if (!blkdef.HasAttributeDefinitions)
                {
                    return null;
                }

                foreach (ObjectId attDefId in blkdef)
                {
                    var attdef = trans.GetObject(attDefId, OpenMode.ForWrite) as AttributeDefinition;
                    if (attdef == null)
                    {
                        continue;
                    }

                    // Hidden attribute definitions are skipped because they never show in the
                    // flattened output.
                    if (!attdef.Visible)
                    {
                        continue;
                    }

                    // Only the first visible definition whose tag has a mapped value is handled,
                    // because every path through this branch ends the loop.
                    if (attributeMap.AllKeys.Contains(attdef.Tag))
                    {
                        // An empty default text would measure as zero size, so the tag itself
                        // serves as the reference text.
                        if (string.IsNullOrEmpty(attdef.TextString))
                        {
                            attdef.TextString = attdef.Tag;
                        }

                        // Alignment is recomputed before measuring so the extents reflect
                        // justification.
                        attdef.AdjustAlignment(db);
                        var ext = GetAttDefExtents(attdef, id);

                        ////temporaray change the att def
                        var tag = attdef.Tag;
                        var tempstr = attdef.TextString;
                        // The mapped value is set on the definition so the second measurement
                        // shows how much the real text grows or shrinks.
                        attdef.TextString = attributeMap[tag];
                        attdef.AdjustAlignment(db);

                        var post = GetAttDefExtents(attdef, id);

                        if (blkdef.BlockScaling != BlockScaling.Uniform)
                        {
                            // Blocks allowing any scaling take X from the width ratio, floored at
                            // 1 so a shorter value never shrinks the block, and Y from the height ratio
                            // with no floor. Example: a tag 10 wide becoming 25 wide gives X 2.5,
                            // a value 4 wide gives X 1. A zero width or height in ext gives an
                            // infinite or NaN factor here.
                            double fScaleFactor = post.First / ext.First;
                            fScaleFactor = fScaleFactor < 1 ? 1 : fScaleFactor;
                            scale = new Scale3d(fScaleFactor, post.Second / ext.Second, bref.ScaleFactors.Z);
                        }
                        else
                        {
                            // Uniform blocks must scale equally on all axes, so the factor is
                            // the ratio of the text diagonals. Example: ext 3x4 (diagonal 5) and
                            // post 6x8 (diagonal 10) give 2 on every axis.
                            var s = Math.Sqrt((Math.Pow(post.First, 2) + Math.Pow(post.Second, 2)) / ((Math.Pow(ext.First, 2) + Math.Pow(ext.Second, 2))));
                            scale = new Scale3d(s, s, s);
                        }

                        // Reference dimensions also size their enclosure from the text growth.
                        // Example with ext diagonal 10 and post diagonal 50: a Circle takes off a
                        // quarter of the growth (40 to 40), giving 40/20 = 2; a Triangle keeps 50,
                        // giving 2.5; other shapes take off 15 percent to 44, giving 2.2.
                        if (rfInfo != null && rfInfo.IsReferenceDimensiion)
                        {
                            double postDiagonal = Math.Sqrt(Math.Pow(post.First, 2) + Math.Pow(post.Second, 2));
                            double extDiagonal = Math.Sqrt(Math.Pow(ext.First, 2) + Math.Pow(ext.Second, 2));
                            if (rfInfo.AnnoRoundType == AnnotationRound.Circle)
                            {
                                postDiagonal -= (postDiagonal - extDiagonal) * 0.25;
                            }
                            else if (rfInfo.AnnoRoundType != AnnotationRound.Triangle)
                            {
                                postDiagonal -= (postDiagonal - extDiagonal) * 0.15;
                            }

                            double annoScale = postDiagonal / (2 * extDiagonal);
                            double annoXScale = post.First / ext.First;
                            double annoYScale = post.Second / ext.Second;
                            // Every enclosure factor is floored at 1, so shorter text never
                            // shrinks the enclosure.
                            annoScale = annoScale < 1 ? 1 : annoScale;
                            annoXScale = annoXScale < 1 ? 1 : annoXScale;
                            annoYScale = annoYScale < 1 ? 1 : annoYScale;
                            rfInfo.AnnotationBlockScale = annoScale;
                            rfInfo.AnnotationBlockXScale = annoXScale;
                            rfInfo.AnnotationBlockYScale = annoYScale;
                            rfInfo.TextWidthInAnnoBlock = post.First;
                            // The nominal text height is measured with the tag as text, while the
                            // real height is the measured height of the mapped value.
                            rfInfo.TextHeightInAnnoBlock = GetAttTextHeight(attdef);
                            rfInfo.RealTextHeightInAnnoBlock = post.Second;
                        }

                        attdef.Tag = tag;

                        // For uniform blocks X and Y are always equal, so this branch runs only
                        // for non-uniform blocks whose width and height ratios differ.
                        if (!Util.FuzzyEqual(scale.X, scale.Y))
                        {
                            // The clone is moved into world coordinates so it can travel with the
                            // exploded geometry, which also comes out in world coordinates.
                            clone = attdef.Clone() as AttributeDefinition;
                            if (clone != null)
                            {
                                clone.TransformBy(bref.BlockTransform);
                                clone.TextString = attributeMap[tag];
                                if (rfInfo == null || !rfInfo.IsReferenceDimensiion)
                                {
                                    // All three computed factors are multiplied by the reference's
                                    // current X scale. With a current scale of 1 the reference
                                    // simply takes the computed ratios.
                                    bref.ScaleFactors = scale.MultiplyBy(bref.ScaleFactors.X);
                                }

                                // Erasing the definition keeps the stretched reference from
                                // distorting the text; the caller later appends a copy back into
                                // the definition.
                                attdef.Erase();
                                break;
                            }
                        }
                        else
                        {
                            // Reference dimensions always pull the text out, even when the scale
                            // is equal on X and Y, so the enclosure logic can place it.
                            if (rfInfo != null && rfInfo.IsReferenceDimensiion)
                            {
                                clone = attdef.Clone() as AttributeDefinition;
                                if (clone != null)
                                {
                                    clone.TransformBy(bref.BlockTransform);
                                    clone.TextString = attributeMap[tag];
                                    attdef.Erase();
                                    break;
                                }
                            }
                        }

                        break;
                    }
                }

                // Commits the scaled reference, the edited text and any erase together; after a
                // match the definition's remaining text holds the mapped value.
                trans.Commit();
            }

            return clone;
        }

        private double GetAttTextHeight(AttributeDefinition atr)
        {
            // A missing definition reports a height of zero.
            if (atr == null)
            {
                return 0;
            }

            double textheight = 0;
            using (var attref = new AttributeReference())
            {
                // A temporary attribute reference is built from the definition, with the tag as
                // its text, so the height comes from the same text used for the nominal extents.
                attref.SetAttributeFromBlock(atr, Matrix3d.Identity);
                attref.TextString = atr.Tag;
                // Multiline attributes report the laid-out height of their MText; single-line ones
                // report their text height.
                if (attref.IsMTextAttribute)
                {
                    var mt = attref.MTextAttribute;
                    textheight = mt.ActualHeight;
                }
                else
                {
                    textheight = attref.Height;
                }
            }

            return textheight;
        }

        /// <summary>
        /// Gets the att def extents.
        /// </summary>
        /// <param name="attdef">The att def.</param>
        /// <param name="blockId">The block id.</param>
        /// <returns>extent of att def in the block.</returns>
        internal Pair<double> GetAttDefExtents(AttributeDefinition attdef, ObjectId blockId)
        {
            // Needs a block that lives in a database, because single-line text is measured by
            // inserting a temporary reference into that database.
            if (attdef == null || blockId.IsNull || blockId.Database == null)
            {
                throw new ArgumentException();
            }

            double width = 0, height = 0;
            using (var attref = new AttributeReference())
            {
                attref.SetAttributeFromBlock(attdef, Matrix3d.Identity);
                // An empty text would measure as nothing, so the tag is measured instead.
                if (string.IsNullOrEmpty(attref.TextString))
                {
                    attref.TextString = attdef.Tag;
                }

                // Multiline attributes can be measured from their MText layout alone, without
                // touching the database.
                if (attref.IsMTextAttribute)
                {
                    var mt = attref.MTextAttribute;
                    width = mt.ActualWidth;
                    height = mt.ActualHeight;
                    mt.Dispose();
                    attref.Dispose();
                    return Pair.Create(width, height);
                }

                // Single-line extents are read from a real, database-resident attribute reference,
                // which is why a temporary reference to the block is inserted at the origin in
                // model space.
                Database db = blockId.Database;
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var blkTbl = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    var modelSpace = (BlockTableRecord)tr.GetObject(blkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    using (var bref = new BlockReference(Point3d.Origin, blockId))
                    {
                        modelSpace.AppendEntity(bref);
                        tr.AddNewlyCreatedDBObject(bref, true);
                        bref.AttributeCollection.AppendAttribute(attref);
                        tr.AddNewlyCreatedDBObject(attref, true);
                        // Aligning after the attribute joins the database makes the extents follow
                        // the justification.
                        attref.AdjustAlignment(db);
                        var ext = attref.GeometricExtents;
                        // Width and height are the X and Y spans of the box, so they are measured
                        // in the block's own coordinates because the reference sits at the origin
                        // with an identity transform.
                        width = Math.Abs(ext.MaxPoint.X - ext.MinPoint.X);
                        height = Math.Abs(ext.MaxPoint.Y - ext.MinPoint.Y);
                        // The temporary reference is erased in the same transaction, so the commit
                        // leaves model space as it was.
                        bref.Erase();
                        tr.Commit();
                    }
                }
            }

            return Pair.Create(width, height);
        }

        /// <summary>
        /// Creates the projected block def.
        /// </summary>
        /// <param name="blkRef3d">The BLK ref3d.</param>
        /// <param name="bUseproposedBlkName">if set to <c>true</c> [b use proposedblk name].</param>
        /// <param name="proposedBlkName">Name of the proposed BLK.</param>
        /// <param name="attributeMap">The attribute map.</param>
        /// <param name="db">The database.</param>
        /// <param name="rfInfo"> refdim info</param>        
        /// <returns>Id of new block definition.</returns>
        public ObjectId CreateProjectedBlockDef(
            BlockReference blkRef3d,
            bool bUseproposedBlkName,
            string proposedBlkName,
            AttributeDictionary attributeMap,
            Database db,
            ReferenceDimensionInfo rfInfo = null)
        {
            ObjectId blkId = ObjectId.Null;

            // Missing inputs, or a requested proposed name that is empty, return the null id and
            // change nothing.
            if (null == blkRef3d || null == db || bUseproposedBlkName && string.IsNullOrEmpty(proposedBlkName))
            {
                return blkId;
            }

            if (bUseproposedBlkName)
            {
                // A definition already stored under the proposed name is reused as is, without
                // projecting again.
                blkId = Util.FindRecord(db.BlockTableId, proposedBlkName);
                if (!blkId.IsNull)
                {
                    return blkId;
                }
            }

            using (var cols = new DBObjectCollection())
            {
                // oldRef is the same object as blkRef3d, so the caller's reference is moved as
                // well.
                var oldRef = blkRef3d;

                //1.Move to origin.
                Vector3d moveVecToOrigin = blkRef3d.Position.GetVectorTo(Point3d.Origin);
                // Moving the insertion point to the origin makes the projected geometry sit around
                // the origin, which becomes the base point of the new definition.
                oldRef.TransformBy(Matrix3d.Displacement(moveVecToOrigin));

                // Captured after the move, so this transform carries the reference's rotation and
                // scale but no translation.
                Matrix3d blockTransform = blkRef3d.BlockTransform;

                //2.Remove attriputes from origin refererence to avoid scaling when flatten.
                using (AttributeDefinition attref = TempRemoveAttDefAndScaleBlockRef(blkRef3d, blkRef3d.BlockTableRecord, attributeMap, rfInfo))
                {
                    //2. explode to lower entities
                    blkRef3d.Explode(cols);

                    //3. motify reference diemsion elements.
                    if (rfInfo != null && rfInfo.IsReferenceDimensiion)
                    {
                        // Reference dimension text picks its visibility from the view, and visible
                        // text is replaced by the CL text with a matching slant.
                        foreach (var obj in cols)
                        {
                            // Attribute definitions are also DBText, so they are excluded here.
                            if (obj is DBText && !(obj is AttributeDefinition))
                            {
                                DBText dbt = obj as DBText;
                                if (dbt != null)
                                {
                                    rfInfo.SetVisibilityOfObjectTypeText(dbt, ViewDirection);

                                    if (dbt.Visible)
                                    {
                                        dbt.TextString = rfInfo.CLText;
                                        rfInfo.SetTextOblique(dbt, ViewDirection);
                                    }
                                }
                            }
                        }
                    }

                    //2.1 remove invisible objects.
                    RemoveInvisibleObjects(cols);

                    if (attref != null)
                    {
                        // The clone goes into the flattened block, while the extracted definition
                        // itself goes back into the 3D definition below.
                        var clone = attref.Clone() as AttributeDefinition;

                        if (rfInfo != null && rfInfo.IsReferenceDimensiion)
                        {                                
                            //3.1 retrieve the annotation block
                            BlockReference enclosureBlk = GetRefDimEnclosureBlockReference(cols);

                            //3.2 Make the Annotation and text align the horizontal direction.
                            MakeRefDimEnclosureAndTextBeHorizontal(enclosureBlk, clone, rfInfo);

                            //3.3  Scale the annotation and texts
                            Matrix3d scaleMatrix = GetEnclosureScalingMatrix(cols, rfInfo);
                            // The matrix is the shift of the enclosure centre caused by scaling,
                            // so applying it keeps the text centred in the scaled enclosure.
                            if (scaleMatrix != Matrix3d.Identity)
                            {
                                clone.TransformBy(scaleMatrix);
                            }

                            //3.5 Move the annotation in Horizontal direction and vertical direction for text.
                            if (null != enclosureBlk)
                            {
                                MoveRefDimAttributeDefinition(clone, rfInfo);
                            }

                            //3.6 if the extension text is oblique, adjust ist display
                            if (string.Compare(clone.Tag, "M", true) == 0)
                            {
                                rfInfo.SetTextOblique(clone, ViewDirection);
                            }
                        }

                        //3.4  add atttribute reference of att def
                        cols.Add(clone);

                        var trans1 = blkRef3d.BlockTableRecord.Database.TransactionManager.StartTransaction();
                        using (trans1)
                        {
                            var bref = trans1.GetObject(blkRef3d.BlockTableRecord, OpenMode.ForWrite) as BlockTableRecord;
                            if (bref != null)
                            {
                                // The extracted definition is in world coordinates; the inverse
                                // transform brings it back into block coordinates before it is put
                                // back into the source definition.
                                attref.TransformBy(blockTransform.Inverse());
                                bref.AppendEntity(attref);
                                trans1.AddNewlyCreatedDBObject(attref, true);
                            }

                            trans1.Commit();
                        }
                    }

                    using (var trans = db.TransactionManager.StartTransaction())
                    {
                        var blkdef = new BlockTableRecord();

                        if (!bUseproposedBlkName)
                        {
                            // A generated name is numbered past every existing name with the same
                            // base and suffix; a proposed name was already checked above to be
                            // unused.
                            blkdef.Name = GetNextBlkName(blkRef3d, db);
                        }
                        else
                        {
                            blkdef.Name = proposedBlkName;
                        }

                        var blkTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForWrite);
                        blkTable.Add(blkdef);
                        trans.AddNewlyCreatedDBObject(blkdef, true);

                        var attrEntities = new List<Entity>();
                        // The collected entities are flattened into attrEntities, using the
                        // captured transform to read text orientation in block coordinates.
                        ProjectEntities(cols, attrEntities, db, blockTransform);

                        foreach (Entity e in attrEntities)
                        {
                            blkdef.AppendEntity(e);
                            e.SetDatabaseDefaults(db);
                            trans.AddNewlyCreatedDBObject(e, true);
                        }

                        trans.Commit();

                        // The object id is read after the commit, once the record belongs to the
                        // block table.
                        blkId = blkdef.ObjectId;
                    }
                }

                //properly dispose each entity.
                foreach (var obj in cols)
                {
                    var ent = obj as Entity;
                    if (null != ent)
                    {
                        ent.Dispose();
                    }
                }

                cols.Clear();
            }

            return blkId;
        }

        private void MakeRefDimEnclosureAndTextBeHorizontal(BlockReference enclosureBlk, AttributeDefinition attDef, ReferenceDimensionInfo rfInfo)
        {
            // Without reference dimension data there is nothing to align.
            if (rfInfo == null)
            {
                return;
            }

            // Circular enclosures look the same at any rotation, so only the text is made
            // horizontal and the enclosure is left as is. If there is no text, the code falls
            // through and the enclosure is rotated.
            if (rfInfo.AnnoRoundType == AnnotationRound.Circle
                || rfInfo.AnnoRoundType == AnnotationRound.DoubleCircle)
            {
                if (null != attDef)
                {
                    attDef.Rotation = 0.0;
                    return;
                }
            }

            double angle = rfInfo.GetEnclosureRotationAngle(_viewdir);

            if (null != enclosureBlk)
            {
                // rotate block anno block reference so that text are horizontal direction
                Point3d centerBeforeRot = GetCenterPointFromExtents(enclosureBlk.GeometricExtents);
                enclosureBlk.Rotation = angle;
                Point3d centerAfterRot = GetCenterPointFromExtents(enclosureBlk.GeometricExtents);

                if (null != attDef)
                {
                    // The text is made horizontal and moved by the same shift as the centre, so it
                    // stays inside the rotated enclosure.
                    attDef.Rotation = 0.0;
                    Matrix3d moveMatrix = Matrix3d.Displacement(centerBeforeRot.GetVectorTo(centerAfterRot));
                    attDef.TransformBy(moveMatrix);
                }
            }
        }

        private BlockReference GetRefDimEnclosureBlockReference(DBObjectCollection dbObjs)
        {
            if (null == dbObjs || dbObjs.Count <= 0)
            {
                return null;
            }

            BlockReference enclosureBlk = null;
            // Only the first block reference in the exploded pieces is considered.
            foreach (var obj in dbObjs)
            {
                if ((obj is BlockReference))
                {
                    enclosureBlk = obj as BlockReference;
                    break;
                }
            }

            // The dummy placeholder is not treated as an enclosure, so callers skip the rotation
            // and the text move for it.
            if (null == enclosureBlk || enclosureBlk.Name.Contains("RefDimAnnoDummy"))
            {
                return null;
            }

            return enclosureBlk;
        }

        private Matrix3d GetEnclosureScalingMatrix(DBObjectCollection dbObjs, ReferenceDimensionInfo rfInfo)
        {
            Matrix3d scaleMatrix = Matrix3d.Identity;
            BlockReference enclosureBlk = null;

            // Uses the same first block reference as GetRefDimEnclosureBlockReference, but the
            // dummy is handled here as well.
            foreach (var obj in dbObjs)
            {
                if ((obj is BlockReference))
                {
                    enclosureBlk = obj as BlockReference;
                    break;
                }
            }

            Point3d centerBeforeScal = Point3d.Origin;
            Point3d centerAfterScal = Point3d.Origin;

            if (null != enclosureBlk)
            {
                centerBeforeScal = GetCenterPointFromExtents(enclosureBlk.GeometricExtents);

                // The dummy is stretched directly, X by the vertical text ratio and Y by the
                // overall factor; returning identity means the text is not shifted.
                if (enclosureBlk.Name.Contains("RefDimAnnoDummy"))
                {
                    double xscale = rfInfo.AnnotationBlockYScale * enclosureBlk.ScaleFactors.X;
                    double yscale = rfInfo.AnnotationBlockScale * enclosureBlk.ScaleFactors.Y;
                    enclosureBlk.ScaleFactors = new Scale3d(xscale, yscale, enclosureBlk.ScaleFactors.Z);
                    return Matrix3d.Identity;
                }

                // A rectangle grows each axis by the smaller of the overall factor and that axis's
                // own factor. Example: overall 2.2, X 3 and Y 1 give X times 2.2 and Y times 1.
                if (rfInfo.AnnoRoundType == AnnotationRound.Rectangle)
                {
                    //make the block ref not scaled to avoid enclosure extention length at too small scale.
                    var scale = enclosureBlk.ScaleFactors;
                    double xsize = Math.Min(rfInfo.AnnotationBlockScale, rfInfo.AnnotationBlockXScale);
                    double ysize = Math.Min(rfInfo.AnnotationBlockScale, rfInfo.AnnotationBlockYScale);
                    enclosureBlk.ScaleFactors = new Scale3d(scale.X * xsize, scale.Y * ysize, scale.Z);
                }
                else
                {
                    // Other enclosures grow uniformly by the overall factor on all three axes.
                    enclosureBlk.ScaleFactors = enclosureBlk.ScaleFactors.MultiplyBy(rfInfo.AnnotationBlockScale);
                }

                centerAfterScal = GetCenterPointFromExtents(enclosureBlk.GeometricExtents);
                // The returned matrix is the shift of the enclosure centre, for the caller to
                // apply to the text; it stays identity when no block reference is present.
                scaleMatrix = Matrix3d.Displacement(centerBeforeScal.GetVectorTo(centerAfterScal));
            }

            return scaleMatrix;
        }

        private void MoveRefDimAttributeDefinition(AttributeDefinition attdef, ReferenceDimensionInfo rfInfo)
        {
            if (null == attdef || rfInfo == null)
            {
                return;
            }

            // The screen up direction is world Z projected into the view plane, and horizontal is
            // up crossed with the view direction.
            Vector3d vertDir = Vector3d.ZAxis;
            vertDir = vertDir.OrthoProjectTo(_viewplane.Normal);
            var vDir = vertDir.GetNormal();
            vertDir = vDir.CrossProduct(_viewdir);
            var horiDir = vertDir.GetNormal();

            double moveTextDistance = rfInfo.GetTextMoveHorizontalDistance(_viewdir);

            //move text along the horizontal direction
            Point3d centerPos = attdef.Position + horiDir * (rfInfo.TextWidthInAnnoBlock + moveTextDistance) / 2.0;
            var moveMatrix = Matrix3d.Displacement(centerPos.GetVectorTo(attdef.Position));
            attdef.TransformBy(moveMatrix);

            // Only directions that are neither up nor down in this view, and only non-triangle
            // enclosures, get a vertical adjustment.
            if (!rfInfo.IsUp(rfInfo.Direction, _viewdir) && !rfInfo.IsDown(rfInfo.Direction, _viewdir) &&  rfInfo.AnnoRoundType != AnnotationRound.Triangle)
            {
                double scale = rfInfo.GetTextMoveVerticalScale(_viewdir);
                bool bNeedRotateTxt = rfInfo.DoesTextNeedRotate(_viewdir);

                // When the text needs turning it moves down by half the scaled text height;
                // otherwise it moves up. Example: height 2.5 and scale 2 move it by 2.5.
                if (bNeedRotateTxt)
                {
                    centerPos = attdef.Position + vDir * rfInfo.TextHeightInAnnoBlock * scale / 2.0;
                }
                else
                {
                    centerPos = attdef.Position - vDir * rfInfo.TextHeightInAnnoBlock * scale / 2.0;
                }

                moveMatrix = Matrix3d.Displacement(centerPos.GetVectorTo(attdef.Position));
                attdef.TransformBy(moveMatrix);
            }

            // Triangle enclosures get their own vertical move, which is skipped for every other
            // shape.
            SpecialRefDimTextMoveForTriangleEnclosure(attdef, rfInfo, vDir);
        }

        private void SpecialRefDimTextMoveForTriangleEnclosure(AttributeDefinition attdef, ReferenceDimensionInfo rfInfo, Vector3d verticalDir)
        {
            if (null == attdef || rfInfo == null)
            {
                return;
            }

            if (rfInfo.AnnoRoundType != AnnotationRound.Triangle)
            {
                return;
            }

            Point3d centerPos = attdef.Position;
            double addionTextHeight = 0.0;

            //adjust the text position if annotation is too height and texts are too big.
            if (rfInfo.RealTextHeightInAnnoBlock / rfInfo.TextHeightInAnnoBlock < 2.0)
            {
                if (rfInfo.AnnotationBlockXScale > 1.5)
                {
                    // For short text only a strongly stretched enclosure adds height. Example:
                    // nominal height 2 and overall factor 1.5 give 2*2*1.5*cos45, about 4.24.
                    addionTextHeight = rfInfo.TextHeightInAnnoBlock * 2.0 * rfInfo.AnnotationBlockScale * Math.Cos(Math.PI / 4.0);
                }
            }
            else
            {
                // For tall text, the extra height is five nominal heights at the enclosure scale,
                // minus the real height, weighted by the overall-to-vertical scale ratio at 45
                // degrees and halved.
                double xscale = (rfInfo.AnnotationBlockScale * Math.Cos(Math.PI / 4.0)) / rfInfo.AnnotationBlockYScale;
                addionTextHeight = (rfInfo.TextHeightInAnnoBlock * 5.0 * rfInfo.AnnotationBlockScale - rfInfo.RealTextHeightInAnnoBlock) * xscale / 2.0;
            }

            double vertTextMoveDis = rfInfo.GetTriangleTextMoveVerticalDisance(_viewdir, addionTextHeight);
            // As in the general move, the displacement runs back to the position, so the text
            // moves against verticalDir by half the computed distance.
            centerPos = attdef.Position + verticalDir * vertTextMoveDis / 2.0;
            var moveMatrix = Matrix3d.Displacement(centerPos.GetVectorTo(attdef.Position));
            attdef.TransformBy(moveMatrix);
        }

        private Point3d GetCenterPointFromExtents(Extents3d exts)
        {
            // Midpoint of the box on each axis; used to track how rotating or scaling a block
            // moves its visual centre.
            Point3d centerPos = new Point3d
                 (
                   (exts.MaxPoint.X + exts.MinPoint.X) / 2.0,
                   (exts.MaxPoint.Y + exts.MinPoint.Y) / 2.0,
                   (exts.MaxPoint.Z + exts.MinPoint.Z) / 2.0
                 );

            return centerPos;
        }

        private void RemoveInvisibleObjects(DBObjectCollection dbObjs)
        {
            using (var cols = new DBObjectCollection())
            {
                // Invisible entities are gathered first and removed afterwards, so the collection
                // is not changed while it is being enumerated.
                foreach (var obj in dbObjs)
                {
                    Entity ent = obj as Entity;
                    if (null != ent)
                    {
                        if (!ent.Visible)
                        {
                            cols.Add(obj);
                        }
                    }
                }

                foreach (var obj in cols)
                {
                    if (dbObjs.Contains(obj))
                    {
                        // Entities are only taken out of the collection here, not disposed.
                        dbObjs.Remove(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the projected block def.
        /// </summary>
        /// <param name="blkRef3d">The BLK ref3d.</param>
        /// <param name="bUseproposedBlkName">if set to <c>true</c> [b use proposedblk name].</param>
        /// <param name="proposedBlkName">Name of the proposed BLK.</param>
        /// <param name="db">The database.</param>
        /// <param name="rfInfo"> referencedim info</param>
        /// <returns>Id of block definition.</returns>
        public ObjectId CreateProjectedBlockDef(
            BlockReference blkRef3d,
            bool bUseproposedBlkName,
            string proposedBlkName,
            Database db,
            ReferenceDimensionInfo rfInfo = null)
        {
            // With no attribute map, TempRemoveAttDefAndScaleBlockRef returns null at once, so no
            // attribute is pulled out and the block keeps its scale.
            return CreateProjectedBlockDef(blkRef3d, bUseproposedBlkName, proposedBlkName, null, db, rfInfo);
        }

        #region helpers

        private void ProjectEntities(DBObjectCollection explodedObjs, List<Entity> projectedEnties, Database db, Matrix3d blockTransform)
        {
            foreach (var obj in explodedObjs)
            {
                // Curves are tested first, so leaders and polylines go through curve projection.
                if (obj is Curve)
                {
                    // The projected copies replace the source curve, which is disposed.
                    projectedEnties.AddRange(GetProjectedCurves(obj as Curve));
                    obj.Dispose();
                }
                else if (obj is DBText || obj is MText)
                {
                    // DBText also covers attribute definitions, so the attribute clone added by
                    // the caller is flattened as text.
                    projectedEnties.Add(GetFlattenedText(obj as Entity, db, blockTransform));
                    obj.Dispose();
                }
                else if (obj is Hatch)
                {
                    // A hatch that cannot be rebuilt is dropped instead of failing the whole
                    // block.
                    var hatch = GetProjectedHatch(obj as Hatch, db);
                    if (hatch != null)
                    {
                        projectedEnties.Add(hatch);
                    }

                    obj.Dispose();
                }
                else if (obj is BlockReference)
                {
                    // Nested blocks are exploded and projected recursively, each using its own
                    // transform to read text orientation.
                    var cols = new DBObjectCollection();
                    (obj as BlockReference).Explode(cols);

                    var bref = obj as BlockReference;
                    // Pieces of the dummy annotation block are hidden before they are projected.
                    if (bref.Name.Contains("RefDimAnnoDummy"))
                    {
                        foreach(var  col in cols)
                        {
                            var col2 = col as Entity;
                            if( null!= col2)
                            {
                               col2.Visible = false;
                            }
                        }
                    }

                    ProjectEntities(cols, projectedEnties, db, (obj as BlockReference).BlockTransform);
                    obj.Dispose();
                }
                else if (obj is Wipeout)
                {
                    Wipeout w = obj as Wipeout;
                    var pts = new Point2dCollection();
                    foreach (var pt in w.GetVertices())
                    {
                        pts.Add(GetXY2D(pt));
                    }

                    // The projected 2D vertices rebuild the wipeout in the XY plane, and the same
                    // object is kept.
                    w.SetFrom(pts, Vector3d.ZAxis);
                    projectedEnties.Add(w);
                }
                else if (obj is DBPoint)
                {
                    var pt = obj as DBPoint;
                    // Points are moved to their projected position and kept.
                    pt.Position = GetXY3D(pt.Position);
                    projectedEnties.Add(pt);
                }
                else if (obj is Entity)
                {
                    // Solids are left out; any other entity is only transformed by the view
                    // matrix, without orthographic flattening.
                    if (!(obj is Solid) && !(obj is Solid3d))
                    {
                        var ent = obj as Entity;
                        ent.TransformBy(_viewxform);
                        projectedEnties.Add(ent);
                    }
                }
            }
        }

        public IEnumerable<Entity> GetProjectedCurves(Curve curve)
        {
            var lineBuffer = new DBObjectCollection();
            var result = new DBObjectCollection();

            // Polylines are split into single segments, each projected on its own.
            if (curve is Polyline)
            {
                curve.Explode(lineBuffer);
            }
            else if (curve is Leader)
            {
                // Leaders keep their own type through a dedicated projection and skip the segment
                // loop.
                result.Add(GetProjectedLeader(curve as Leader));
            }
            else
            {
                lineBuffer.Add(curve);
            }

            // Each segment is projected onto the view plane, then rotated into XY, keeping its
            // linetype.
            for (int i = 0; i < lineBuffer.Count; i++)
            {
                Curve line = lineBuffer[i] as Curve;
                try
                {
                    var proj = line.GetOrthoProjectedCurve(_viewplane);
                    proj.TransformBy(_viewxform);
                    proj.Linetype = line.Linetype;
                    result.Add(proj);
                }
                catch
                { }             
                finally
                {
                    // Segments created by exploding are disposed; the input curve is left for the
                    // caller.
                    if (line != curve)
                    {
                        line.Dispose();
                    }
                }
            }

            // An empty sequence comes back when no segment could be projected.
            return result.OfType<Entity>();
        }

        /// <summary>
        /// Creates the projected dyn block def.
        /// </summary>
        /// <param name="blkRef3d">The BLK ref3d.</param>
        /// <param name="component">The component.</param>
        /// <param name="factory">The factory.</param>
        /// <param name="rfInfo">ReddimInfo</param>
        /// <returns>Id of created block def.</returns>
        public ObjectId CreateProjectedDynBlockDef(BlockReference blkRef3d, Component component, IEntityFactoryService factory, ReferenceDimensionInfo rfInfo = null)
        {
            // Missing inputs return the null id without creating the side database.
            if (blkRef3d == null || component == null || factory == null)
            {
                return ObjectId.Null;
            }

            if (_db == null)
            {
                // The side database is kept for later calls until Terminate disposes it.
                _db = new Database(true, true);
            }

            ObjectId blkdefId;
            // The working database and the factory's database are both switched to the side
            // database and restored in finally, even on failure.
            Database oldwkgdb = HostApplicationServices.WorkingDatabase;
            HostApplicationServices.WorkingDatabase = _db;
            Database olddb = factory.Database;
            try
            {
                // Copying the definition into the side database leaves the caller's drawing
                // untouched while the dynamic block is evaluated.
                ObjectId orgblkId = Util.CloneRecord(_db.BlockTableId, blkRef3d.BlockTableRecord);

                ObjectId orgBlkRefId;
                using (var bref = new BlockReference(blkRef3d.Position, orgblkId))
                {
                    // The new reference copies transform, rotation and scale, so it matches the
                    // source reference in the side database.
                    bref.BlockTransform = blkRef3d.BlockTransform;
                    bref.Rotation = blkRef3d.Rotation;
                    bref.ScaleFactors = blkRef3d.ScaleFactors;
                    orgBlkRefId = Util.AppendToModelSpace(bref, _db);
                }

                factory.Database = _db;
                // The factory applies the component's settings, and evaluating the associative
                // network then updates the dynamic block geometry before it is frozen.
                factory.ApplyEntitySettings(component, new ModelEntity[] { new ModelEntity(component, orgBlkRefId) });
                AssocManager.EvaluateTopLevelNetwork(_db, null, 0);
                var name = GetNextBlkName(blkRef3d, _db);

                using (var trans = _db.TransactionManager.StartTransaction())
                {
                    var staticRef = trans.GetObject(orgBlkRefId, OpenMode.ForWrite) as BlockReference;
                    if (rfInfo != null && rfInfo.IsReferenceDimensiion)
                    {
                        rfInfo.UpdateAnnotationStatusOfReferenceItem(staticRef, rfInfo.AnnoRoundType, ViewDirection, rfInfo.Direction);
                    }

                    // Freezes the current dynamic state into an ordinary block of the generated
                    // name, so it can be exploded and projected.
                    staticRef.ConvertToStaticBlock(name);

                    if (rfInfo != null && rfInfo.IsReferenceDimensiion)
                    {
                        // Reference dimensions go through the aligned-block path, which reads
                        // rfInfo.SymInfo; if that path fails, the symbol is marked not aligned.
                        if (!GetorCreateAlignedBlock(staticRef, rfInfo.SymInfo, rfInfo.AttributeMap, _db, rfInfo))
                        {
                            rfInfo.SymInfo.IsAligned = false;
                        }

                        blkdefId = rfInfo.SymInfo.BlockId;
                    }
                    else
                    {
                        // Other blocks are projected directly inside the side database, under a
                        // generated name.
                        blkdefId = CreateProjectedBlockDef(staticRef, false, string.Empty, _db, null);
                    }

                    // The result is copied into the factory's original database, and the returned
                    // id refers to that copy.
                    blkdefId = Util.CloneRecord(olddb.BlockTableId, blkdefId);
                    trans.Commit();
                }

                // The name is renumbered against the target database, because the name made in the
                // side database may already exist there.
                var newName = GetNextBlkName(blkRef3d, olddb);
                if (!blkdefId.IsNull)
                {
                    using (var tran = olddb.TransactionManager.StartTransaction())
                    {
                        var btrRecord = tran.GetObject(blkdefId, OpenMode.ForWrite) as BlockTableRecord;
                        btrRecord.Name = newName;
                        tran.Commit();
                    }
                }
            }
            catch
            {
                // Any failure returns the null id, and finally still restores both databases.
                blkdefId = ObjectId.Null;
            }
            finally
            {
                factory.Database = olddb;
                HostApplicationServices.WorkingDatabase = oldwkgdb;
            }

            return blkdefId;
        }

        /// <summary>
        /// Gets the obliquing text style.
        /// </summary>
        /// <param name="txtStyleName">Name of the text style.</param>
        /// <param name="angle">The angle.</param>
        /// <param name="db">The database.</param>
        /// <returns>Object id of created obliquing text style.</returns>
        public ObjectId GetObliqueTextStyle(string txtStyleName, double angle, Database db)
        {
            // Uses the 85-degree clamp.
            return GetObliqueTextStyle(txtStyleName, angle, db, MaxTxtObliqueAngle);
        }

        /// <summary>
        /// Gets the obliquing text style.
        /// </summary>
        /// <param name="txtStyleName">Name of the text style.</param>
        /// <param name="angle">The angle.</param>
        /// <param name="db">The database.</param>
        /// <param name="dThreshholdAngle">The d threshhold angle.</param>
        /// <returns>Object id of created obliquing text style.</returns>
        public ObjectId GetObliqueTextStyle(string txtStyleName, double angle, Database db, double dThreshholdAngle)
        {
            ObjectId txtStyleId = ObjectId.Null;
            using (var trans = db.TransactionManager.StartTransaction())
            {
                var txtStyleTbl = (TextStyleTable)trans.GetObject(db.TextStyleTableId, OpenMode.ForRead);

                // Angles close to a multiple of 90 degrees need no slant, so the existing style is
                // returned, or the null id if the name is unknown.
                if (Util.FuzzyZero(angle)
                    || Util.FuzzyEqual(angle, Radians90)
                    || Util.FuzzyEqual(angle, Math.PI)
                    || Util.FuzzyEqual(angle, Radians270)
                    || Util.FuzzyEqual(angle, 2 * Math.PI))
                {
                    return txtStyleTbl.Has(txtStyleName) ? txtStyleTbl[txtStyleName] : ObjectId.Null;
                }

                // The slant is clamped to plus or minus the threshold. Example: 1.7 radians with
                // the 85-degree threshold becomes 85 degrees.
                if (angle > dThreshholdAngle)
                {
                    angle = dThreshholdAngle;
                }
                else if (angle < -1 * dThreshholdAngle)
                {
                    angle = -1 * dThreshholdAngle;
                }

                int iAngle = (int)Math.Round(angle * 180 / Math.PI);
                // One style exists per whole degree. Example: base name S with 30 degrees gives
                // S30, and minus 30 degrees gives S-30.
                string newtxtStyleName = txtStyleName + iAngle.ToString();
                if (txtStyleTbl.Has(newtxtStyleName))
                {
                    txtStyleId = txtStyleTbl[newtxtStyleName];
                }
                else if (txtStyleTbl.Has(txtStyleName))
                {
                    var id = txtStyleTbl[txtStyleName];
                    var txtStyleRec = (TextStyleTableRecord)trans.GetObject(id, OpenMode.ForRead);
                    var newtxtStyleRec = (TextStyleTableRecord)txtStyleRec.Clone();
                    newtxtStyleRec.ObliquingAngle = angle;
                    newtxtStyleRec.Name = newtxtStyleName;
                    //AddtextstyetoDB
                    txtStyleTbl.UpgradeOpen();
                    txtStyleTbl.Add(newtxtStyleRec);
                    trans.AddNewlyCreatedDBObject(newtxtStyleRec, true);
                    txtStyleId = newtxtStyleRec.ObjectId;
                    txtStyleTbl.DowngradeOpen();
                }

                trans.Commit();
                return txtStyleId;
            }
        }

        /// <summary>
        /// Clones the text style by oblique.
        /// </summary>
        /// <param name="dimstyle">Dim style.</param>
        /// <param name="angle">The angle.</param>
        /// <returns>Object id of cloned text style.</returns>
        public ObjectId CloneTextStyleByOblique(ObjectId dimstyle, double angle)
        {
            using (var trans = dimstyle.Database.TransactionManager.StartTransaction())
            {
                var dimStyleTblRec = (DimStyleTableRecord)trans.GetObject(dimstyle, OpenMode.ForRead);
                // The dimension style's text style supplies the base name.
                var txtStyleTblRec = (TextStyleTableRecord)trans.GetObject(dimStyleTblRec.Dimtxsty, OpenMode.ForRead);

                // This call starts its own transaction in the same database and commits it before
                // the outer one commits.
                var txtStyleId = GetObliqueTextStyle(txtStyleTblRec.Name, angle, dimstyle.Database, StandardIsoTxtObliqueAngle);
                trans.Commit();
                return txtStyleId;
            }
        }

        public Entity GetFlattenedText(Entity text, Database db, Matrix3d mat)
        {
            // A null input is passed through as null.
            if (text == null)
            {
                return null;
            }

            var istext = (Entity)text.Clone();
            // Undoing the owning block's transform puts the clone back in block coordinates, where
            // its rotation and slant are defined.
            istext.TransformBy(mat.Inverse());
            double ptrot = 0;
            double oblique = 0;
            if (istext is DBText)
            {
                ptrot = (istext as DBText).Rotation;
                oblique = (istext as DBText).Oblique;
            }
            else
            {
                MText t1 = istext as MText;
                if (t1 != null)
                {
                    ptrot = t1.Rotation;
                    string str = t1.Contents;
                    // The MText slant is read only when the contents are one braced block that
                    // starts with the oblique code; the number up to the first semicolon is taken
                    // as degrees.
                    if (str.StartsWith(MText.BlockBegin + MText.ObliqueChange)
                        && str.IndexOf(MText.BlockEnd) + 1 == str.Length)
                    {
                        int semicolonPos = str.IndexOf(';');
                        int obliquePos = str.IndexOf(MText.ObliqueChange);
                        if (semicolonPos > obliquePos + 1)
                        {
                            string angleText = str.Substring(obliquePos + 2, semicolonPos - obliquePos - 2);
                            oblique = Convert.ToDouble(angleText) / 180 * Math.PI;
                        }
                    }
                }
            }

            //transform text
            Vector3d txtVec = Vector3d.XAxis.RotateBy(ptrot, Vector3d.ZAxis);
            Vector3d javVec = Vector3d.XAxis.RotateBy(ptrot + Radians90 - oblique, Vector3d.ZAxis);
            // Both directions are taken back to world space, projected onto the view plane and
            // rotated into XY.
            txtVec = txtVec.TransformBy(mat);
            javVec = javVec.TransformBy(mat);
            var viewpDir = _viewplane.Normal;
            Vector3d nTxtVec = txtVec.OrthoProjectTo(viewpDir);
            nTxtVec = nTxtVec.TransformBy(_viewxform);

            Vector3d nJavVec = javVec.OrthoProjectTo(viewpDir);
            nJavVec = nJavVec.TransformBy(_viewxform);

            //recompute oblique angle
            var odblique = nJavVec.GetAngleTo(nTxtVec);
            odblique = Radians90 - odblique;

            var rotation = nTxtVec.GetAngleTo(Vector3d.XAxis);

            // GetAngleTo has no sign, so a baseline pointing below the X axis is made negative.
            // Example: a baseline along minus Y gives a cross product along plus Z, so the
            // rotation becomes minus 90 degrees.
            if (rotation != 0 && !nTxtVec.IsParallelTo(Vector3d.XAxis) && Util.IsApproxCodirectionalTo(nTxtVec.CrossProduct(Vector3d.XAxis), Vector3d.ZAxis))
            {
                rotation = 0 - rotation;
            }

            if (istext is DBText)
            {
                DBText t1 = istext as DBText;

                //special process for left/left and left/base
                if (t1.VerticalMode == TextVerticalMode.TextBase && t1.HorizontalMode == TextHorizontalMode.TextLeft)
                {
                    t1.Position = GetXY3D((text as DBText).Position);
                }
                else if (TextHorizontalMode.TextAlign == t1.HorizontalMode || TextHorizontalMode.TextFit == t1.HorizontalMode)
                {
                    t1.AlignmentPoint = GetXY3D((text as DBText).AlignmentPoint);
                    t1.Position = GetXY3D((text as DBText).Position);
                }
                else
                {
                    // For other justifications the slant shifts the top of the text along the
                    // baseline by height times sin(slant) times the projected upright length. Top
                    // justification takes the full shift, middle takes half, and any other
                    // vertical mode takes none. Example: height 2, slant 30 degrees and length 1
                    // give 1 for top and 0.5 for middle.
                    double dist = t1.Height * Math.Sin(odblique) * nJavVec.Length;
                    if (t1.VerticalMode == TextVerticalMode.TextVerticalMid)
                    {
                        dist = dist / 2;
                    }
                    else if (t1.VerticalMode != TextVerticalMode.TextTop)
                    {
                        dist = 0;
                    }

                    // A baseline that projects to zero length gives no direction to shift along,
                    // so the alignment point is kept.
                    if (!Util.FuzzyZero(nTxtVec.Length))
                    {
                        var v = nTxtVec.MultiplyBy(dist / nTxtVec.Length);
                        t1.AlignmentPoint = GetXY3D((text as DBText).AlignmentPoint).Subtract(v);
                    }
                }

                odblique = ConstrainTextOblique(odblique);
                t1.Oblique = odblique;
                // The slant is clamped to plus or minus 85 degrees and matched by a text style of
                // the same whole-degree slant.
                t1.TextStyleId = GetObliqueTextStyle(t1.TextStyleName, odblique, db);
                t1.Rotation = rotation;
                // Alignment is recomputed before resizing so the position matches the new rotation
                // and style.
                t1.AdjustAlignment(db);
                // Height follows the projected upright length, reduced by cos(slant). Example:
                // length 0.8 and 30 degrees give a factor of about 0.69.
                t1.Height = t1.Height * nJavVec.Length * Math.Cos(Math.Abs(odblique));
            }
            else if (istext is MText)
            {
                MText t1 = istext as MText;
                string prefix = string.Empty;
                // Text before the first opening brace is kept as a prefix only when that brace is
                // at index 2 or later.
                if (t1.Contents.IndexOf(MText.BlockBegin) > 1)
                {
                    prefix = t1.Contents.Substring(0, t1.Contents.IndexOf(MText.BlockBegin));
                }

                // The contents become one braced block with the slant in whole degrees around the
                // plain text, so earlier inline formatting is replaced.
                int obliqueDegrees = Convert.ToInt32(odblique / Math.PI * 180);
                string suffix = MText.BlockBegin + MText.ObliqueChange + obliqueDegrees.ToString() + ";" + t1.Text + MText.BlockEnd;
                t1.Contents = prefix + suffix;
                Point3d p = GetXY3D((text as MText).Location);
                t1.Location = p;
                t1.Rotation = rotation;
                t1.TextHeight = t1.TextHeight * nJavVec.Length * Math.Cos(Math.Abs(odblique));
                // Width is scaled by how much the baseline shrinks under projection.
                t1.Width = ((MText)text).Width * nTxtVec.Length / txtVec.Length;
            }

            // The input is disposed, and callers receive only the flattened clone.
            text.Dispose();
            return istext;
        }

        private static double ReduceAngle(double angle)
        {
            // Infinity and NaN are treated as zero, so the result is always a finite angle.
            if (double.IsInfinity(angle) || double.IsNaN(angle))
            {
                angle = 0;
            }

            double x = angle / (2 * Math.PI);
            // Keeps the fractional part of the turn count, which has the sign of the input, then
            // wraps negatives up. Example: minus 90 degrees gives minus a quarter turn, which
            // becomes 270 degrees.
            x = (x - Math.Truncate(x)) * 2 * Math.PI;
            if (x < 0)
            {
                x = x + 2 * Math.PI;
            }

            if (x >= 2 * Math.PI)
            {
                x = x - 2 * Math.PI;
            }

            return x;
        }

        private static double ConstrainTextOblique(double angle)
        {
            angle = ReduceAngle(angle);
            // Angles above 180 degrees are expressed as negatives before clamping. Example: 350
            // degrees becomes minus 10, 200 degrees becomes minus 160 and is clamped to minus 85,
            // and 100 degrees is clamped to 85.
            if (angle > Math.PI)
            {
                angle = angle - 2 * Math.PI;
            }

            if (angle > MaxTxtObliqueAngle)
            {
                return MaxTxtObliqueAngle;
            }
            else if (angle < -1.0 * MaxTxtObliqueAngle)
            {
                return -1.0 * MaxTxtObliqueAngle;
            }

            return angle;
        }

        private void GetAlignedSymbolCoordinateSystem(SymbolInfo info)
        {
            CoordinateSystem3d c3d;
            // Each of the four known suffixes maps to a fixed system whose X axis is world Y; the
            // Y axis is minus X, Z, X or minus Z.
            if (info.NameSuffix == Resources.BlockNameSuffixLeft1)
            {
                c3d = new CoordinateSystem3d(Point3d.Origin, Vector3d.YAxis, Vector3d.XAxis.Negate());
            }
            else if (info.NameSuffix == Resources.BlockNameSuffixRight1)
            {
                c3d = new CoordinateSystem3d(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis);
            }
            else if (info.NameSuffix == Resources.BlockNameSuffixLeft2)
            {
                c3d = new CoordinateSystem3d(Point3d.Origin, Vector3d.YAxis, Vector3d.XAxis);
            }
            else if (info.NameSuffix == Resources.BlockNameSuffixRight2)
            {
                c3d = new CoordinateSystem3d(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis.Negate());
            }
            else
            {
                // An unknown suffix marks the symbol as not aligned and leaves CoordSys as it was.
                info.IsAligned = false;
                return;
            }

            info.CoordSys = c3d;
        }

        private void AlignReferenceItem(SymbolInfo info, BlockReference blk, AttributeDictionary attributeMap, Database db, ReferenceDimensionInfo refDimInfo)
        {
            // Reference items are placed through their coordinate system, so no extra rotation is
            // applied.
            info.RotateAngle = 0;

            Vector3d normVec;
            // For each direction, the matching world axis is projected into the view plane and
            // becomes the Y axis of the system, with X equal to that axis crossed with the view
            // direction.
            if (refDimInfo.Direction == ReferenceDimensionComponent.RFDirection.PlusY)
            {
                normVec = Vector3d.YAxis;
                normVec = normVec.OrthoProjectTo(_viewplane.Normal);
                var annoY = normVec.GetNormal();
                normVec = annoY.CrossProduct(_viewdir);
                var annoX = normVec.GetNormal();
                info.CoordSys = new CoordinateSystem3d(Point3d.Origin, annoX, annoY);
            }
            else if (refDimInfo.Direction == ReferenceDimensionComponent.RFDirection.MinusY)
            {
                normVec = Vector3d.YAxis;
                normVec = normVec.OrthoProjectTo(_viewplane.Normal);
                normVec = normVec.Negate();
                var annoY = normVec.GetNormal();
                normVec = annoY.CrossProduct(_viewdir);
                var annoX = normVec.GetNormal();
                info.CoordSys = new CoordinateSystem3d(Point3d.Origin, annoX, annoY);
            }
            else if (refDimInfo.Direction == ReferenceDimensionComponent.RFDirection.PlusX)
            {
                normVec = Vector3d.XAxis;
                normVec = normVec.OrthoProjectTo(_viewplane.Normal);
                var annoX = normVec.GetNormal();
                normVec = annoX.CrossProduct(_viewdir);
                var annoY = normVec.GetNormal();
                // The constructor takes the X axis before the Y axis, so the projected axis again
                // ends up as Y here.
                info.CoordSys = new CoordinateSystem3d(Point3d.Origin, annoY, annoX);
            }
            else if (refDimInfo.Direction == ReferenceDimensionComponent.RFDirection.MinusX)
            {
                normVec = Vector3d.XAxis;
                normVec = normVec.OrthoProjectTo(_viewplane.Normal);
                normVec = normVec.Negate();
                var annoX = normVec.GetNormal();
                normVec = annoX.CrossProduct(_viewdir);
                var annoY = normVec.GetNormal();
                info.CoordSys = new CoordinateSystem3d(Point3d.Origin, annoY, annoX);
            }
            else if (refDimInfo.Direction == ReferenceDimensionComponent.RFDirection.PlusZ)
            {
                normVec = Vector3d.ZAxis;
                normVec = normVec.OrthoProjectTo(_viewplane.Normal);
                var annoX = normVec.GetNormal();
                normVec = annoX.CrossProduct(_viewdir);
                var annoY = normVec.GetNormal();
                info.CoordSys = new CoordinateSystem3d(Point3d.Origin, annoY, annoX);
            }
            else if (refDimInfo.Direction == ReferenceDimensionComponent.RFDirection.MinusZ)
            {
                normVec = Vector3d.ZAxis;
                normVec = normVec.OrthoProjectTo(_viewplane.Normal);
                normVec = normVec.Negate();
                var annoX = normVec.GetNormal();
                normVec = annoX.CrossProduct(_viewdir);
                var annoY = normVec.GetNormal();
                info.CoordSys = new CoordinateSystem3d(Point3d.Origin, annoY, annoX);
            }
            else
            {
                // Any other direction uses the reference item's own direction in the same way.
                var annoX = refDimInfo.ReferenceItemDirection;
                normVec = annoX.OrthoProjectTo(_viewplane.Normal);
                annoX = normVec.GetNormal();
                normVec = annoX.CrossProduct(_viewdir);
                var annoY = normVec.GetNormal();
                info.CoordSys = new CoordinateSystem3d(Point3d.Origin, annoY, annoX);
            }

            ObjectId blkId;
            // CreateProjectedDynBlockDef reads SymInfo from the reference dimension data, so it
            // must be stored before that call.
            refDimInfo.SymInfo = info;
            blkId = CreateProjectedDynBlockDef(blk, refDimInfo.RefComponent, refDimInfo.Factory, refDimInfo);
            info.BlockId = blkId;
        }

        private bool GetorCreateAlignedBlock(BlockReference blk, SymbolInfo info, AttributeDictionary attributeMap, Database db, ReferenceDimensionInfo rfInfo)
        {
            if (blk == null || info == null || db == null)
            {
                return false;
            }

            // A block that is not aligned has no suffix to name or look up a definition by.
            if (!info.IsAligned)
            {
                return false;
            }

            // One definition is shared per block name and suffix, so it is reused once created.
            string suffix = blk.Name + info.NameSuffix;
            ObjectId blkId = Util.FindRecord(db.BlockTableId, suffix);
            var c3d = info.CoordSys;
            if (!blkId.IsNull)
            {
                info.BlockId = blkId;
                return true;
            }

            BlockReference testBlk = new BlockReference(Point3d.Origin, blk.BlockTableRecord);
            // The temporary reference maps the world axes onto the aligned system, so projecting
            // it draws the block in that orientation.
            var mat = Matrix3d.AlignCoordinateSystem(
                            Point3d.Origin,
                            Vector3d.XAxis,
                            Vector3d.YAxis,
                            Vector3d.ZAxis,
                            c3d.Origin,
                            c3d.Xaxis,
                            c3d.Yaxis,
                            c3d.Zaxis);
            testBlk.BlockTransform = mat;
            blkId = CreateProjectedBlockDef(testBlk, true, suffix, attributeMap, db,rfInfo);
            info.BlockId = blkId;
            testBlk.Dispose();
            return true;
        }

        public SymbolInfo GetAlignedInfo(BlockReference blk, Vector3d viewDir, Database db, ReferenceDimensionInfo rfInfo = null)
        {
            // No attribute map is passed, so no attribute is pulled out.
            return GetAlignedInfo(blk, viewDir, null, db, rfInfo);
        }

        public SymbolInfo GetAlignedInfo(BlockReference blk, Vector3d viewDir, AttributeDictionary attributeMap, Database db, ReferenceDimensionInfo refDimInfo = null)
        {
            // An empty info is returned for any input that cannot be processed.
            SymbolInfo info = new SymbolInfo();
            if (blk == null)
            {
                return info;
            }

            // A database is required unless reference dimension data says no flattening is needed.
            if ((refDimInfo == null && db == null) || (refDimInfo != null && refDimInfo.bNeedFlatten == true && db == null))
            {
                return info;
            }

            Matrix3d mat = blk.BlockTransform;
            var coord = mat.CoordinateSystem3d;
            // Sets IsAligned and NameSuffix from the block's axes.
            IsAlignedBlock(coord, viewDir, info);
            if (!info.IsAligned)
            {
                return info;
            }

            if (refDimInfo != null && refDimInfo.IsReferenceDimensiion)
            {
                AlignReferenceItem(info, blk, attributeMap, db, refDimInfo);
            }
            else
            {
                GetAlignedSymbolCoordinateSystem(info);
                if (!GetorCreateAlignedBlock(blk, info, attributeMap, db, null))
                {
                    info.IsAligned = false;
                    return info;
                }
                // The rotation is the signed angle in XY, about Z, from the projected aligned X
                // axis to the projected X axis of the reference.
                var xaxis = info.CoordSys.Xaxis;
                var refxaxis = coord.Xaxis;
                xaxis = GetXY3D(new Point3d(xaxis.ToArray())).GetAsVector();
                refxaxis = GetXY3D(new Point3d(refxaxis.ToArray())).GetAsVector();
                // If either axis is parallel to the view direction it projects to zero, and the
                // rotation is left at zero.
                if (xaxis.IsZeroLength() || refxaxis.IsZeroLength())
                {
                    info.RotateAngle = 0;
                }
                else
                {

                    info.RotateAngle = xaxis.GetAngleTo(refxaxis, Vector3d.ZAxis);
                }
            }

            return info;
        }

        public bool IsAlignedBlock(CoordinateSystem3d coord, Vector3d viewDir)
        {
            // The X and Z axes are classified, and a block counts as aligned exactly when that
            // pair gives a non-empty suffix for this view.
            VectorDir x = SymbolStatus.GetVectorDir(coord.Xaxis);
            VectorDir z = SymbolStatus.GetVectorDir(coord.Zaxis);

            string suffix = SymbolInfo.GetSymbolSuffix(viewDir, new SymbolStatus(x, z));
            return !string.IsNullOrEmpty(suffix);
        }

        private void IsAlignedBlock(CoordinateSystem3d coord, Vector3d viewDir, SymbolInfo info)
        {
            if (info == null)
            {
                return;
            }

            // Starts as aligned and is cleared when no suffix matches.
            info.IsAligned = true;
            VectorDir x = SymbolStatus.GetVectorDir(coord.Xaxis);
            VectorDir z = SymbolStatus.GetVectorDir(coord.Zaxis);

            info.NameSuffix = SymbolInfo.GetSymbolSuffix(viewDir, new SymbolStatus(x, z));
            if (string.IsNullOrEmpty(info.NameSuffix))
            {
                info.IsAligned = false;
            }
        }

        private Hatch GetProjectedHatch(Hatch hatch, Database db)
        {
            var newhatch = new Hatch();
            try
            {
                string patname = hatch.PatternName;
                // A hatch with no pattern name falls back to the predefined LINE pattern.
                if (string.IsNullOrEmpty(patname))
                {
                    patname = "LINE";
                }

                newhatch.SetHatchPattern(HatchPatternType.PreDefined, patname);

                for (int i = 0; i < hatch.NumberOfLoops; i++)
                {
                    HatchLoop loop = hatch.GetLoopAt(i);
                    var newlp = new HatchLoop(HatchLoopTypes.Polyline);
                    if (loop.IsPolyline)
                    {
                        // Polyline loop vertices are 2D in the hatch's own coordinate system; they
                        // are lifted with Z zero, taken to world space by Ecs, projected, and keep
                        // their bulges.
                        var polyBuf = loop.Polyline;
                        foreach (BulgeVertex pt in polyBuf)
                        {
                            Point3d orgPos = new Point3d(pt.Vertex.X, pt.Vertex.Y, 0);
                            orgPos = orgPos.TransformBy(hatch.Ecs);
                            Point3d tranPos = GetXY3D(orgPos);
                            newlp.Polyline.Add(new BulgeVertex(new Point2d(tranPos.X, tranPos.Y), pt.Bulge));
                        }
                    }
                    else
                    {
                        Curve2dCollection curves = loop.Curves;

                        var point2Ds = new Point2dCollection();
                        // Curved loops are turned into straight segments through a sample count
                        // from Config, so Config must be set before this runs.
                        int iSumPts = Config.System.SamplePointsNumberForCurveHatch;
                        foreach (Curve2d curve in curves)
                        {
                            point2Ds.AddRange(curve.GetSamplePoints(iSumPts));
                        }

                        foreach (Point2d pt in point2Ds)
                        {
                            Point3d orgPos = new Point3d(pt.X, pt.Y, 0);
                            orgPos = orgPos.TransformBy(hatch.Ecs);
                            Point3d tranPos = GetXY3D(orgPos);
                            newlp.Polyline.Add(new BulgeVertex(new Point2d(tranPos.X, tranPos.Y), 0));
                        }
                    }

                    newhatch.AppendLoop(newlp);
                    // Evaluating after each loop builds up the hatch; any failure is caught below.
                    newhatch.EvaluateHatch(true);
                }
            }
            catch (System.Exception ex)
            {
                if (_log != null)
                {
                    // Failures are logged when a logger exists, and null leaves the hatch out of
                    // the block.
                    _log.MessageFormat(LogLevel.Error, Resources.HatchCreateFailed, ex.Message);
                    _log.Message(LogLevel.Error, ex);
                }

                newhatch.Dispose();
                return null;
            }

            return newhatch;
        }

        /// <summary>
        /// Gets the projected leader.
        /// </summary>
        /// <param name="leader">The leader.</param>
        /// <returns>An new leader object.</returns>
        private Leader GetProjectedLeader(Leader leader)
        {
            var newljob = (Leader)leader.Clone();
            // The copy is moved into the XY plane, then every vertex is replaced by its
            // projection.
            newljob.SetPlane(new Plane(Point3d.Origin, Vector3d.ZAxis));
            for (int i = 0; i < leader.NumVertices; ++i)
            {
                newljob.SetVertexAt(i, GetXY3D(leader.VertexAt(i)));
            }

            // The arrow size scales with how much the last segment, from vertex 1 to vertex 0,
            // shrinks. Example: length 10 projecting to 5 halves the arrowhead. Leaders with one
            // vertex, or a zero-length segment, keep the original size.
            if (leader.NumVertices > 1)
            {
                Vector3d orgDir = leader.VertexAt(1).GetVectorTo(leader.VertexAt(0));
                Vector3d projDir = orgDir.OrthoProjectTo(_viewplane.Normal);

                if (!Util.FuzzyZero(orgDir.Length))
                {
                    newljob.Dimasz = leader.Dimasz *
                        projDir.Length / orgDir.Length;
                }
            }

            return newljob;
        }
        #endregion helpers
    }
}
