/*
 * Turns isometric annotation components into AutoCAD entities: an MText label or a block
 * reference, each followed by an optional multileader, with block attributes filled in afterwards.
 * Init registers two creators and two settings handlers with the base factory. The creators build
 * the entities at the origin and then move them by the annotation's transform. The settings
 * handlers later read each entity's ObjectId inside a transaction and fill in block attributes.
 * Each attribute value is measured and then used either to scale the whole block or to drive
 * distance parameters of a dynamic block whose names match "<tag>_width" or "<tag>_height".
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;

namespace Autodesk.ProcessPower.Iso.Factory
{
	public class AnnotationEntityFactory : DynamicEntityFactory
	{
		//======================================================
		//  FIELDS																								
		//======================================================

		private Dictionary<ObjectId, Pair<double>> _attdefExts;


		/// <summary>
		/// View normal read once in the constructor; SetLeaderGeometry uses it with the first
		/// leader segment to derive the leader's plane normal.
		/// </summary>
		private Vector3d leaderNormal;



		//======================================================
		//  CONSTRUCTORS																					
		//======================================================

		public AnnotationEntityFactory(Controller controller)
			: base(controller)
		{
			// Lookup of attribute definition extents, keyed by definition ObjectId and consulted
			// by GetAttDefExtents.
			_attdefExts = new Dictionary<ObjectId, Pair<double>>();
			leaderNormal = (Vector3d)controller.Config.Settings.View.Direction;
		}



		//======================================================
		//  METHODS																									
		//======================================================

		//------------------------------------------------------
		//  PUBLIC METHODS:
		//------------------------------------------------------

		/// <summary>
		/// Initializes the entity factory including registering
		/// all the entity creation and setting delegate methods
		/// that it implements. This method should be implemented
		/// to call the Init() method of its base class.
		/// </summary>
		public override void Init()
		{
			base.Init();

			// Each creator returns null for a component that is not its own annotation type, so
			// both can be registered side by side.
			EntityCreators.Add(CreateAnnotationText);
			EntityCreators.Add(CreateAnnotationBlock);

			// Both handlers forward to ApplyAnnotationSettings; they differ only in the component
			// type they are attributed with.
			EntitySettings.Add(ApplyAnnotationTextSettings);
			EntitySettings.Add(ApplyAnnotationBlockSettings);
		}




		//------------------------------------------------------
		//  VIRTUAL PROTECTED METHODS:
		//------------------------------------------------------

		/// <summary>
		/// Sets the annotation leader geometry.
		/// </summary>
		protected virtual int SetLeaderGeometry(Annotation annot, MLeader leader)
		{
			// Only the first two vertices are used. With fewer than two, nothing is added to the
			// leader and 0 is returned.
			if (annot == null || leader == null)
				throw new ArgumentNullException();

			int index = 0;
			Collection<IsoPoint3d> vertices = annot.Vertices;

			if (vertices.Count > 1)
			{
				// The first segment, normalized: vertices (0,0,0) and (3,4,0) give (0.6,0.8,0).
				// The plane normal is then derived from it and leaderNormal by
				// Util.GetPerpendicularVector.
				Vector3d dir = vertices[1] - vertices[0];

				dir = dir.GetNormal();

				if (!dir.IsZeroLength())
				{
					dir = Util.GetPerpendicularVector(dir, leaderNormal);
				}

				// If the segment has zero length or the helper returns a zero vector, SetPlane is
				// skipped and the leader keeps its default plane.
				if (!dir.IsZeroLength())
				{
					leader.SetPlane(new Plane(vertices[0], dir));
				}

				// The leader line is created at vertices[1], and vertices[0] is inserted as its
				// first vertex, which is the arrow end. The returned index is later used by
				// SetDogleg.
				index = leader.AddLeaderLine(vertices[1]);
				leader.AddFirstVertex(index, vertices[0]);
			}

			return index;
		}



		/// <summary>
		/// Creates a 3D leader object using the specified Annotation 
		/// component object. 
		/// </summary>
		protected virtual List<DrawingEntity> CreateAnnotationLeader(Component component)
		{
			// Returns null for a non-Annotation. It returns an empty list when there are no
			// vertices, no style name, or the style clone gives an invalid id. Otherwise the list
			// holds one leader.
			Annotation annot = component as Annotation;

			if (annot == null) return null;

			SymbolService symbols = Controller.Symbol;
			Database db = this.Database;
			List<DrawingEntity> entities = new List<DrawingEntity>();

			string leader = annot.LeaderStyle;
			Collection<IsoPoint3d> vertices = annot.Vertices;

			if (vertices.Count > 0 && !string.IsNullOrEmpty(leader))
			{
				ObjectId id = symbols.CloneMLeaderStyle(leader, db);

				if (id.IsValid)
				{
					MLeader ml = new MLeader();

					ml.SetDatabaseDefaults();
					// The leader carries no content of its own; the text or block is a separate
					// entity created by the caller.
					ml.ContentType = ContentType.NoneContent;
					int index = SetLeaderGeometry(annot, ml);
					ml.MLeaderStyle = id;

					// A dogleg is added only when landing is enabled, the distance is not near
					// zero, and the tail direction has length.
					if (annot.LandingEnabled && !Util.FuzzyZero(annot.LandingDistance))
					{
						if (!annot.LeaderTailDirection.IsZeroLength())
						{
							ml.EnableLanding = annot.LandingEnabled;

							double length = annot.LandingDistance;
							// The landing distance is converted by Util.Get3dOffsetDistance using
							// the tail direction and the current view direction.
							length = Util.Get3dOffsetDistance(length,
												annot.LeaderTailDirection,
												Controller.Config.Settings.View.Direction);

							ml.DoglegLength = length;
							// The dogleg vector is the unit tail direction times the converted
							// length, e.g. tail (2,0,0) with length 5 gives (5,0,0).
							ml.SetDogleg(index, annot.LeaderTailDirection.GetNormal() * length);
						}
					}

					if (!annot.LeaderArrow)
					{
						ml.ArrowSize = 0;
					}
					else if (ml.GetLeaderIndexes().Count > 0 && ml.VerticesCount(0) > 1)
					{
						// If maxarrowsize is greater than 1/2 leader length, then resize	
						Point3d pt1 = ml.GetFirstVertex(0);
						Point3d pt2 = ml.GetLastVertex(0);
						double leaderlength = pt1.DistanceTo(pt2) / 2;

						// Example: leader ends 4 apart give a half length of 2. An arrow size of
						// 2.5 is then reduced to 2 × 0.9 = 1.8, and an arrow of 1.5 is left as is.
						if (ml.ArrowSize >= leaderlength)
						{
							ml.ArrowSize = leaderlength * 0.9;
						}
					}

					// The leader is tied to the same component as the text or block, so the
					// settings pass receives both in one entity list.
					entities.Add(new ModelEntity(component, ml));
				}
			}

			return entities;
		}



		[ComponentType(typeof(AnnotationText))]
		protected virtual List<DrawingEntity> CreateAnnotationText(Component component)
		{
			// Returns an empty list when no MText could be built (no style or no content). In that
			// case no leader is drawn either.
			AnnotationText annot = component as AnnotationText;

			if (annot == null) return null;

			SymbolService symbols = this.Controller.Symbol;
			Database db = this.Database;
			List<DrawingEntity> entities = new List<DrawingEntity>();
			MText text = CreateAnnotationTextEntity(annot, db, symbols) as MText;

			if (text == null)
				return entities;

			// The MText is built at the origin, so this transform alone places it in the model.
			text.TransformBy(annot.Transform);
			entities.Add(new ModelEntity(component, text));
			// The list order is text first, then leader, if one was created.
			entities.AddRange(CreateAnnotationLeader(annot));

			return entities;
		}



		[ComponentType(typeof(AnnotationBlock))]
		protected virtual List<DrawingEntity> CreateAnnotationBlock(Component component)
		{
			// A leader is added only after a block reference was produced. A null or non-reference
			// entity yields an empty list.
			AnnotationBlock annot = component as AnnotationBlock;

			if (annot == null) return null;

			SymbolService symbols = this.Controller.Symbol;
			Database db = this.Database;
			List<DrawingEntity> entities = new List<DrawingEntity>();
			Entity block = CreateAnnotationBlockEntity(annot, db, symbols);

			if (block == null)
				return entities;

			if (block is BlockReference)
			{
				BlockReference ent = block as BlockReference;
				// The reference was inserted at the origin; assigning BlockTransform replaces its
				// whole placement with the annotation's transform.
				ent.BlockTransform = annot.Transform;
				entities.Add(new ModelEntity(component, ent));
			}

			if (entities.Count > 0)
			{
				entities.AddRange(CreateAnnotationLeader(annot));
			}

			return entities;
		}



		[ComponentType(typeof(AnnotationText))]
		protected virtual void ApplyAnnotationTextSettings(Component component, IEnumerable<DrawingEntity> entities)
		{
			ApplyAnnotationSettings(component, entities);
		}



		[ComponentType(typeof(AnnotationBlock))]
		protected virtual void ApplyAnnotationBlockSettings(Component component, IEnumerable<DrawingEntity> entities)
		{
			ApplyAnnotationSettings(component, entities);
		}



		/// <summary>
		/// The output database is verified before the arguments are checked. ScaleBlock and
		/// SetBlockAttributes start their own transactions, which nest inside the one opened here,
		/// so their changes become final only when this outer one commits. An exception leaves it
		/// uncommitted.
		/// </summary>
		protected virtual void ApplyAnnotationSettings(Component component, IEnumerable<DrawingEntity> entities)
		{
			VerifyOutputDatabase();

			if (component == null || entities == null)
				throw new ArgumentNullException();

			Annotation annot = component as Annotation;

			if (annot == null) return;
			Database db = this.Database;

			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				ApplyComponentSettings(annot, entities);

				// Only entities whose class is exactly BlockReference get attributes, and only for
				// block annotations. MText and MLeader ids fall through.
				foreach (ObjectId id in from e in entities
																select e.ObjectId)
				{
					if (id.ObjectClass == RXObject.GetClass(typeof(BlockReference)) &&
						annot is AnnotationBlock)
					{
						SetAnnotationAttributes((AnnotationBlock)annot, id);
					}
				}

				trans.Commit();
			}
		}



		//------------------------------------------------------
		//  INTERNAL METHODS:
		//------------------------------------------------------

		internal Pair<double> GetAttDefExtents(AttributeDefinition attdef, ObjectId blockId)
		{
			// Measures the size of an attribute definition when it shows its own tag as text;
			// ScaleBlock uses this as the baseline. A stored entry for the definition is returned
			// before any measuring.
			if (attdef == null || blockId.IsNull ||
					blockId.Database == null)
			{
				throw new ArgumentException();
			}

			if (_attdefExts.ContainsKey(attdef.ObjectId))
			{
				return _attdefExts[attdef.ObjectId];
			}

			double att_w = 0;
			double att_h = 0;

			using (AttributeReference attref = new AttributeReference())
			{
				attref.SetAttributeFromBlock(attdef, Matrix3d.Identity);

				// Using the tag as text gives a fixed reference size for comparison with the real
				// value.
				attref.TextString = attdef.Tag;

				// Multiline attributes are measured through their MText, without touching the
				// database.
				if (attref.IsMTextAttribute)
				{
					MText mtext = attref.MTextAttribute;
					att_w = mtext.ActualWidth;
					att_h = mtext.ActualHeight;
					mtext.Dispose();
					attref.Dispose();

					return Pair.Create(att_w, att_h);
				}

				Database db = blockId.Database;

				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					BlockTable tbl = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
					BlockTableRecord btr = (BlockTableRecord)trans
									.GetObject(tbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

					// A temporary reference is appended to model space so the attribute can be
					// aligned and measured. It is erased before commit, so no reference stays in
					// the drawing. Width and height are the X and Y spans of the axis-aligned
					// extents.
					using (BlockReference bref = new BlockReference(Point3d.Origin, blockId))
					{
						btr.AppendEntity(bref);
						trans.AddNewlyCreatedDBObject(bref, true);
						bref.AttributeCollection.AppendAttribute(attref);
						trans.AddNewlyCreatedDBObject(attref, true);
						attref.AdjustAlignment(db);
						Extents3d ext = attref.GeometricExtents;

						att_w = Math.Abs(ext.MaxPoint.X - ext.MinPoint.X);
						att_h = Math.Abs(ext.MaxPoint.Y - ext.MinPoint.Y);

						bref.Erase();
						trans.Commit();
					}
				}
			}

			return Pair.Create(att_w, att_h);
		}



		internal void ScaleBlock(AnnotationBlock annot, ObjectId id)
		{
			// Scale mode is required here. SetAnnotationAttributes calls this method only in that
			// mode.
			if (id.IsNull || id.Database == null ||
					id.ObjectClass != RXObject.GetClass(typeof(BlockReference)) ||
					annot.ResizeBlock != ResizeBlock.Scale)
			{
				throw new ArgumentException();
			}

			Database db = id.Database;

			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				BlockReference bref = trans.GetObject(id, OpenMode.ForWrite) as BlockReference;

				if (bref == null) return;

				BlockTableRecord btr = trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;

				if (btr == null || !btr.HasAttributeDefinitions)
					return;

				// Only the first definition whose tag has a mapped value is processed, because of
				// the break below. Its attribute is appended and drives the block's scale.
				foreach (ObjectId ref_id in btr)
				{
					if (ref_id.ObjectClass != RXObject.GetClass(typeof(AttributeDefinition)))
						continue;

					AttributeDefinition attdef = trans.GetObject(
																ref_id,
																OpenMode.ForRead) as AttributeDefinition;

					if (attdef == null)
						continue;

					// Tags missing from AttributeMap or mapped to null get no attribute reference.
					if (annot.AttributeMap[attdef.Tag] == null)
						continue;

					AttributeReference attref = new AttributeReference();

					attref.SetAttributeFromBlock(attdef, bref.BlockTransform);
					attref.TextString = annot.AttributeMap[attdef.Tag];
					bref.AttributeCollection.AppendAttribute(attref);
					trans.AddNewlyCreatedDBObject(attref, true);
					attref.AdjustAlignment(db);

					double h = attref.Height;
					double wf = attref.WidthFactor;
					double att_w = 0;
					double att_h = 0;

					if (attref.IsMTextAttribute)
					{
						MText mtext = attref.MTextAttribute;
						att_w = mtext.ActualWidth;
						att_h = mtext.ActualHeight;
						mtext.Dispose();
					}
					else
					{
						// Measuring happens in block-local space: the inverse transform removes
						// the current insertion, the extents are read, and the transform is
						// reapplied.
						attref.TransformBy(bref.BlockTransform.Inverse());
						Extents3d ext = attref.GeometricExtents;

						att_w = Math.Abs(ext.MaxPoint.X - ext.MinPoint.X);
						att_h = Math.Abs(ext.MaxPoint.Y - ext.MinPoint.Y);
						attref.TransformBy(bref.BlockTransform);
					}

					Pair<double> size = GetAttDefExtents(attdef, bref.BlockTableRecord);

					// Example: tag extents 10×2 and value extents 20×2. Any-scaling gives X 2 and
					// Y 1 with Z kept. Uniform scaling uses the ratio of diagonals,
					// sqrt((400+4)/(100+4)) ≈ 1.97, on all axes. The factors replace the old X and
					// Y rather than multiplying them.
					if (btr.BlockScaling == BlockScaling.Any)
					{
						bref.ScaleFactors = new Scale3d(att_w / size.First, att_h / size.Second, bref.ScaleFactors.Z);
					}
					else
					{
						double factor = Math.Sqrt((Math.Pow(att_w, 2) + Math.Pow(att_h, 2)) /
												(Math.Pow(size.First, 2) + Math.Pow(size.Second, 2)));
						bref.ScaleFactors = new Scale3d(factor, factor, factor);
					}

					// Height and width factor go back to the values read before the scale factors
					// changed.
					attref.WidthFactor = wf;
					attref.Height = h;

					break;
				}

				trans.Commit();
			}
		}



		internal virtual void SetAnnotationAttributes(AnnotationBlock annot, ObjectId id)
		{
			if (id.IsNull || id.Database == null ||
					id.ObjectClass != RXObject.GetClass(typeof(BlockReference)))
			{
				throw new ArgumentException();
			}

			// Scale mode resizes the whole block. Every other mode goes through
			// SetBlockAttributes.
			if (annot.ResizeBlock == ResizeBlock.Scale)
			{
				ScaleBlock(annot, id);
				return;
			}

			SetBlockAttributes(annot, id);
		}



		internal void SetBlockAttributes(AnnotationBlock annot, ObjectId id)
		{
			Database db = id.Database;

			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				BlockReference bref = trans.GetObject(id, OpenMode.ForWrite) as BlockReference;

				if (bref == null) return;

				BlockTableRecord btr = trans.GetObject(bref.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;

				if (btr == null || !btr.HasAttributeDefinitions)
					return;

				// Keys are "<tag>_width" and "<tag>_height"; e.g. tag SIZE measuring 12×3 gives
				// SIZE_width = 12 and SIZE_height = 3. A dynamic property with a matching name
				// receives that value.
				Dictionary<string, double> sizes = new Dictionary<string, double>();

				foreach (ObjectId ref_id in btr)
				{
					if (ref_id.ObjectClass != RXObject.GetClass(typeof(AttributeDefinition)))
						continue;

					AttributeDefinition attdef = trans.GetObject(
																ref_id,
																OpenMode.ForRead) as AttributeDefinition;

					if (attdef == null)
						continue;

					if (annot.AttributeMap[attdef.Tag] == null)
						continue;

					AttributeReference attref = new AttributeReference();

					attref.SetAttributeFromBlock(attdef, bref.BlockTransform);
					attref.TextString = annot.AttributeMap[attdef.Tag];
					bref.AttributeCollection.AppendAttribute(attref);
					trans.AddNewlyCreatedDBObject(attref, true);
					attref.AdjustAlignment(db);

					double att_w = 0;
					double att_h = 0;

					if (attref.IsMTextAttribute)
					{
						MText mtext = attref.MTextAttribute;
						att_w = mtext.ActualWidth;
						att_h = mtext.ActualHeight;
						mtext.Dispose();
					}
					else
					{
						attref.TransformBy(bref.BlockTransform.Inverse());
						Extents3d ext = attref.GeometricExtents;

						att_w = Math.Abs(ext.MaxPoint.X - ext.MinPoint.X);
						att_h = Math.Abs(ext.MaxPoint.Y - ext.MinPoint.Y);
						attref.TransformBy(bref.BlockTransform);
					}

					sizes[attdef.Tag + "_width"] = att_w;
					sizes[attdef.Tag + "_height"] = att_h;
				}

				// When there is no resize and the block is not dynamic, the appended attributes
				// are committed and the method returns without touching dynamic properties.
				if (!bref.IsDynamicBlock && annot.ResizeBlock == ResizeBlock.None)
				{
					trans.Commit();
					return;
				}

				// Only distance-type properties whose names match a key (ignoring case) are
				// changed, and only when the measured size is positive. The associative network is
				// evaluated after each assignment.
				using (DynamicBlockReferencePropertyCollection props = bref.DynamicBlockReferencePropertyCollection)
				{
					foreach (DynamicBlockReferenceProperty prop in props)
					{
						string name = prop.PropertyName;
						DynamicBlockReferencePropertyUnitsType type = prop.UnitsType;

						if (type != DynamicBlockReferencePropertyUnitsType.Distance ||
								!sizes.Keys.Contains(name,
												StringComparer.InvariantCultureIgnoreCase))
						{
							continue;
						}

						// If two keys differ only in case, the first one in dictionary enumeration
						// order wins.
						double val = sizes
												.FirstOrDefault(kv => string.Equals(kv.Key, prop.PropertyName,
																	StringComparison.InvariantCultureIgnoreCase)).Value;

						if (val <= 0) continue;

						prop.Value = val;
						AssocManager.EvaluateTopLevelNetwork(db, null, 0);
					}
				}

				trans.Commit();
			}
		}



		public Entity CreateAnnotationTextEntity(AnnotationText annot,
													Database db, SymbolService symbols)
		{
			if (symbols == null)
				throw new ArgumentNullException();

			// With an output database the text style is cloned into it. Without one, the style id
			// comes from FindDimStyle using the text style name.
			ObjectId style = db != null ?
					symbols.CloneTextStyle(annot.TextStyle, db) :
					symbols.FindDimStyle(annot.TextStyle);

			if (style.IsNull || string.IsNullOrEmpty(annot.Content))
				return null;

			MText text = new MText();

			text.TextStyleId = style;
			text.Attachment = annot.Align;

			if (db != null)
			{
				//	Get text height from the text style
				//	and make sure we don't change the 
				//	database.
				//
				double textHeight = db.Textsize;

				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					TextStyleTableRecord rec = (TextStyleTableRecord)trans.GetObject(
											style, OpenMode.ForRead);

					if (rec != null && rec.TextSize > 0)
					{
						textHeight = rec.TextSize;
					}
				}
				text.TextHeight = textHeight;
			}

			text.Location = Point3d.Origin;
			text.Contents = annot.Content;
			text.BackgroundFill = true;
			text.UseBackgroundColor = true;
			text.BackgroundScaleFactor = 1.0;

			// Set the max width.
			double maxWidth = 0;

			// The maximum width is MaxWidth divided by Scale, as an absolute value: MaxWidth 50 at
			// Scale 2 gives 25. A Scale of zero or less disables wrapping.
			if (annot.Scale > 0)
			{
				maxWidth = Math.Abs(annot.MaxWidth * (1 / annot.Scale));
			}

			// If the current width is greater than the max text width.
			// Explode the text and see if the max width can be honored.
			if (maxWidth > 0 && (text.ActualWidth >= maxWidth))
			{
				// The wrap width is set first so that Explode splits the text into the lines the
				// MText would wrap into. The widest of those lines then decides the final width.
				text.Width = maxWidth;

				// Explode the MText into single line text.
				DBObjectCollection objs = new DBObjectCollection();
				text.Explode(objs);

				maxWidth = 0;
				// When exploding MText, the width is fixed but isn't
				// honored if there are strings of text that are longer
				// than the max width of the MText object. In this
				// situation, we need to use the height of the text.
				foreach (DBText line in objs.Cast<DBText>())
				{
					// Get the label width.
					MText mtext = new MText();
					mtext.TextStyleId = style;
					mtext.Contents = line.TextString;

					if (mtext.ActualWidth > maxWidth)
					{
						maxWidth = mtext.ActualWidth;
					}
					mtext.Dispose();
					line.Dispose();
				}
				objs.Dispose();

				// Add a 5 percent increase to account for any problems
				// see how the end user reacts to this.
				text.Width = maxWidth * 1.050;
			}

			return text;
		}



		public Entity CreateAnnotationBlockEntity(AnnotationBlock annot,
													Database db, SymbolService symbols)
		{
			if (symbols == null)
				throw new ArgumentNullException();

			// Get the symbol provider. Bail out if the block symbols are not initialized.
			Database secSymbols = symbols.Library;

			// Null is returned when the symbol library is missing or every mapped attribute value
			// is null or empty, so an annotation block without text is not drawn.
			if (secSymbols == null || annot.AttributeMap.AllKeys.All(
							s => string.IsNullOrEmpty(annot.AttributeMap[s])))
			{
				return null;
			}

			ObjectId id = ObjectId.Null;

			// With an output database the block is cloned into it and validated there. Otherwise
			// it is looked up in the library and validated against the library.
			if (db != null)
			{
				id = symbols.CloneBlock(annot.BlockName, db);
				secSymbols = db;
			}
			else
			{
				id = symbols.FindBlock(annot.BlockName);
			}

			// block reference points to the database block def
			BlockReference bref = null;

			// The reference is created at the origin; CreateAnnotationBlock later sets its real
			// placement through BlockTransform.
			if (!id.IsNull && annot.ValidBlock(secSymbols, id))
			{
				// Insert a block reference into the database.
				bref = new BlockReference(Point3d.Origin, id);
			}

			return bref;
		}

	}
}
