/*
 * Turns isometric annotation components into flat 2D drawing entities by projecting text, blocks
 * and leader vertices into the view plane. A single FlattenUtil belongs to the factory and does
 * the projection work. Its Config is reset from the controller settings at the start of each
 * method that flattens, and it is terminated together with the base. Text is moved by the
 * annotation transform, flattened and followed by its leader entities. Blocks are first flattened
 * in place when they face the view, or else rebuilt from a projected block definition.
 * SetAnnotationAttributes then either scales an existing block reference or sets its attributes.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Autodesk.ProcessPower.Iso.Factory 
{    //-------------------------------------------------------------------------
    /// <summary>
    /// Factory for the 2D (flattened) output of annotations, built on the base annotation factory's
    /// creation and leader helpers.
    /// </summary>
    public class AnnotationEntity2dFactory : AnnotationEntityFactory
         {
             #region Variables...

             //-------------------------------------------------------------------------
             private FlattenUtil _flatten;

             #endregion

             #region Functions...

             //-------------------------------------------------------------------------
             public AnnotationEntity2dFactory(Controller controller)
                 : base(controller)
             {
                 // The base constructor has already run here, so the inherited _log is available
                 // to hand to the flattener.
                 _flatten = new FlattenUtil(_log);
             }

             //-------------------------------------------------------------------------
             /// <summary>
             /// Dispose operations.
             /// </summary>
             public override void Terminate()
             {
                 // The base is shut down first and the flattener second; both belong to the same
                 // factory lifetime.
                 base.Terminate();
                 _flatten.Terminate();
             }

             //-------------------------------------------------------------------------
             protected override int SetLeaderGeometry(Annotation annot, MLeader leader)
             {
                 // Both arguments are required; the exception carries no parameter name.
                 if (annot == null || leader == null)
                 {
                     throw new ArgumentNullException();
                 }

                 _flatten.Config = Controller.Config.Settings;

                 // Vertex order matters, because AddFirstVertex prepends to the line rather than
                 // appending.
                 Collection<IsoPoint3d> points = annot.Vertices;
                 int leaderIndex = 0;

                 // With fewer than two vertices no leader line is added, and 0 is returned even
                 // though 0 can also be a real leader index.
                 if (points.Count < 2)
                 {
                     // Something is wrong, can't make a leader with < 2 vertices.
                     return leaderIndex;
                 }
                 else if (points.Count == 3)
                 {
                     // For three vertices the line starts at points[2], then points[1] is
                     // prepended and points[0] below is prepended, giving the order 0, 1, 2 in the
                     // flattened plane.
                     leaderIndex = leader.AddLeaderLine(_flatten.GetXY3D((Point3d)points[2]));
                     leader.AddFirstVertex(leaderIndex, _flatten.GetXY3D((Point3d)points[1]));
                 }
                 else
                 {
                     // This covers exactly two vertices, giving the order 0, 1, and also four or
                     // more, where any vertex after index 1 is ignored.
                     leaderIndex = leader.AddLeaderLine(_flatten.GetXY3D((Point3d)points[1]));
                 }

                 leader.AddFirstVertex(leaderIndex, _flatten.GetXY3D((Point3d)points[0]));
                 return leaderIndex;
             }

             //-------------------------------------------------------------------------
             [ComponentType(typeof(AnnotationText))]
             protected override List<DrawingEntity> CreateAnnotationText(Component component)
             {
                 // A component of another type yields null, while a failed text creation below
                 // yields an empty list, so callers can tell the two apart.
                 AnnotationText annot = component as AnnotationText;
                 if (annot == null)
                 {
                     return null;
                 }

                 _flatten.Config = Controller.Config.Settings;
                 SymbolService symService = this.Controller.Symbol;
                 Database db = this.Database;

                 List<DrawingEntity> entities = new List<DrawingEntity>();
                 MText text = CreateAnnotationTextEntity(annot, db, symService) as MText;

                 if (text == null)
                 {
                     return entities;
                 }

                 // Apply the annotation position transform.
                 text.TransformBy(annot.Transform);

                 // The flattener receives the same transform that was just applied, together with
                 // the database, to build the projected text.
                 ModelEntity modelEnt = new ModelEntity(component, 
                     _flatten.GetFlattenedText(text, db, annot.Transform));
                 modelEnt.RequiresSpecialDrawOrder = annot.SpecialDrawOrder;
                 entities.Add(modelEnt);
                 // Leader entities follow the text entity, which always stays first in the list.
                 entities.AddRange(CreateAnnotationLeader(annot));

                 return entities;
             }

             //-------------------------------------------------------------------------
             [ComponentType(typeof(AnnotationBlock))]
             protected override List<DrawingEntity> CreateAnnotationBlock(Component component)
             {
                 // As with text, null means a wrong component type, while an empty list means
                 // nothing could be built.
                 AnnotationBlock annot = component as AnnotationBlock;
                 if (annot == null)
                 {
                     return null;
                 }

                 _flatten.Config = Controller.Config.Settings;
                 SymbolService symService = this.Controller.Symbol;
                 Database acdb = this.Database;

                 List<DrawingEntity> entities = new List<DrawingEntity>();
                 Entity entity = CreateAnnotationBlockEntity(annot, acdb, symService);

                 if (entity == null)
                 {
                     return entities;
                 }

                 // Any entity that is not a BlockReference adds nothing, so the result is an empty
                 // list with no leader.
                 if (entity is BlockReference)
                 {
                     BlockReference blk = (BlockReference)entity;
                     blk.BlockTransform = annot.Transform;
                     Vector3d viewDir = Controller.Config.Settings.View.Direction;

                     // In-place flattening is tried only when the block's Z axis is roughly
                     // parallel to the view direction, meaning the block faces the viewer.
                     if (Util.IsApproxParallelTo(blk.BlockTransform.CoordinateSystem3d.Zaxis, viewDir))
                     {
                         {
                             Point3d ptPosition = blk.Position;
                             // The view transform moves the geometry, and then the position is set
                             // to the flattened form of the original insertion point.
                             blk.TransformBy(_flatten.ViewTransform);
                             blk.Position = _flatten.GetXY3D(ptPosition);

                             // The attempt is kept only when both the minimum and maximum Z of the
                             // extents are near zero, meaning the result is truly flat.
                             if (Util.FuzzyZero(blk.GeometricExtents.MaxPoint.Z) &&
                                 Util.FuzzyZero(blk.GeometricExtents.MinPoint.Z))
                             {
                                 entities.Add(new ModelEntity(component, blk));
                             }
                             else
                             {
                                 // Undo the in-place attempt (inverse view transform, then the
                                 // original position) so the fallback starts from the block
                                 // as it was placed by the annotation transform.
                                 blk.TransformBy(_flatten.ViewTransform.Inverse());
                                 blk.Position = ptPosition;
                             }
                         }
                     }

                     // This runs when the block did not face the view or when the in-place result
                     // still had depth.
                     if (entities.Count <= 0)
                     {
                         // If flattening the block in place fails, fall back to a projected block definition.
                         Point3d pos = blk.Position;
                         ObjectId blkid = ObjectId.Null;
                         SymbolInfo symInfo = null;
                         bool bDynSize = false;

                         try
                         {
                             // Dynamic blocks get a projected dynamic definition when the setting
                             // applies. Aligned blocks with resizing enabled reuse aligned symbol
                             // info. All other blocks get a plain projected definition.
                             if (blk.IsDynamicBlock && (IsSettingApplicable(annot)))
                             {
                                 blkid = _flatten.CreateProjectedDynBlockDef(blk, annot, this);
                             }
                             else
                             {
                                 bool bAligned = _flatten.IsAlignedBlock(blk.BlockTransform.CoordinateSystem3d, viewDir);
                                 if (bAligned && annot.ResizeBlock != ResizeBlock.Disabled)
                                 {
                                     // bDynSize marks this path, so the new reference later copies
                                     // the original scale factors.
                                     symInfo = _flatten.GetAlignedInfo(blk, viewDir, annot.AttributeMap, Database);
                                     blkid = symInfo.BlockId;
                                     bDynSize = true;
                                 }
                                 else
                                 {
                                     blkid = _flatten.CreateProjectedBlockDef(blk, false, string.Empty, annot.AttributeMap, Database);
                                 }
                             }
                         }
                         catch (Autodesk.AutoCAD.Runtime.Exception ex)
                         {
                             _log.Message(LogLevel.Error, ex.Message);
                             _log.Message(LogLevel.Debug,
                                 string.Format(Autodesk.ProcessPower.Iso.Properties.Resources.FailedToFlattenEntitiesForComponent,
                                 component, component.Start, component.End));

                             // After an AutoCAD error the original, unprojected block definition
                             // is reused, so the component still produces a block.
                             blkid = blk.BlockTableRecord;
                         }

                         if (!blkid.IsNull)
                         {
                             // The new 2D reference sits at the flattened insertion point of the
                             // block as placed by the annotation transform.
                             BlockReference p2dBlkRef = new BlockReference(_flatten.GetXY3D(pos), blkid);

                             if (bDynSize)
                             {
                                 p2dBlkRef.ScaleFactors = blk.ScaleFactors;
                             }

                             // Rotation comes from the symbol info only when it reports alignment
                             // and resizing is enabled; otherwise it stays at the default.
                             if (symInfo != null && symInfo.IsAligned && annot.ResizeBlock != ResizeBlock.Disabled)
                             {
                                 p2dBlkRef.Rotation = symInfo.RotateAngle;
                             }

                             entities.Add(new ModelEntity(component, p2dBlkRef));
                         }

                         // Only this fallback disposes the temporary block, because on the
                         // in-place path that block object is itself the returned entity.
                         blk.Dispose();
                     }
                 }

                 // A leader is added only when a block entity was produced.
                 if (entities.Count > 0)
                 {
                     entities.AddRange(CreateAnnotationLeader(annot));
                 }

                 return entities;
             }

             //-------------------------------------------------------------------------
             internal override void SetAnnotationAttributes(AnnotationBlock annot, ObjectId id)
             {
                 // The id must name a BlockReference in an open database; anything else raises
                 // ArgumentException.
                 if (id.IsNull || id.Database == null || id.ObjectClass != RXObject.GetClass(typeof(BlockReference)))
                 {
                     throw new ArgumentException();
                 }

                 if (annot.ResizeBlock == ResizeBlock.Disabled)
                 {
                     using (Transaction tr = id.Database.TransactionManager.StartTransaction())
                     {
                         // The class check above makes this cast succeed.
                         BlockReference blkRef = tr.GetObject(id, OpenMode.ForRead) as BlockReference;
                         // When resizing is disabled and the reference's name matches
                         // annot.BlockName exactly, the block is only scaled and its attributes
                         // are left unchanged.
                         if (string.Compare(blkRef.Name, annot.BlockName) == 0)
                         {
                             base.ScaleBlock(annot, id);
                             return;
                         }
                     }
                 }

                 // Reached when resizing is enabled or when the names differ.
                 base.SetBlockAttributes(annot, id);
             }
         }
         #endregion
     }
