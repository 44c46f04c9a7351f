/*
 * Builds 2D iso drawing entities for pipes and fittings by flattening their 3D block references
 * into the drawing view. Pipes go through the base class's CreatePipe overload with the view
 * direction. Fittings are flattened one block reference at a time in CreateFittingImpl. When the
 * SKEY begins with "VC", HandleCheckValveArrowDirection then checks the drawn arrow against the
 * run direction and may rebuild the fitting with FlipX toggled. One FlattenUtil instance is shared
 * by all calls, and its Config is set from the controller settings before its view direction or
 * transform is read.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

#endregion

namespace Autodesk.ProcessPower.Iso.Factory
{
	/// <summary>
	/// This factory generates drawing data for plant entities in a 2D iso drawing.
	/// </summary>
	public class PipeRunComponentEntity2dFactory : PipeRunComponentEntityFactory
	{
		/// <summary>
		/// Shared flatten helper, created with the factory's log in the constructor and configured
		/// on each create call.
		/// </summary>
		private FlattenUtil _flatten;

		public PipeRunComponentEntity2dFactory(Controller controller)
			: base(controller)
		{
			_flatten = new FlattenUtil(_log);
		}

		public override void Terminate()
		{
			base.Terminate();
			// The flatten helper is terminated after the base factory, so it lives as long as the
			// factory does.
			_flatten.Terminate();
		}

		[ComponentType(typeof(Pipe))]
		protected override IEnumerable<DrawingEntity> CreatePipe(Component component)
		{
			_flatten.Config = Controller.Config.Settings; //_flatten.Config may be null at factory creation time, so we configure it here.

			// A null result from the base overload is passed through as null; any other sequence
			// is materialized into a list.
			var ret = CreatePipe(component, _flatten.ViewDirection);
			if (ret == null)
				return null;

			return ret.ToList();
		}

		private IEnumerable<DrawingEntity> HandleCheckValveArrowDirection(Component component, IEnumerable<DrawingEntity> entities)
		{
			var sKey = ((NameValueCollection)component.Attributes)["SKEY"];
			// Only keys of at least two characters that begin with "VC" are handled, compared
			// case-insensitively. Any other key returns the entities unchanged.
			if (!string.IsNullOrEmpty(sKey) && sKey.Length>=2 &&
				String.Compare(sKey.Substring(0, 2), "VC", true) == 0)
			{
				// Only a single entity is checked. It must explode into exactly three lines
				// followed by a hatch, or the entities are left as they are.
				if (entities.Count() == 1)
				{
					var entity = entities.First();

					DBObjectCollection toExplode = new DBObjectCollection();
					entity.Entity.Explode(toExplode);
					if (toExplode.Count == 4)
					{
						if ((toExplode[0] as Line) != null &&
							(toExplode[1] as Line) != null &&
							(toExplode[2] as Line) != null &&
							(toExplode[3] as Hatch) != null)
						{
							var arrow = toExplode[0] as Line;
							var arrowSecodn = toExplode[1] as Line;

							var arrow2d1P1 = new Point2d(arrow.StartPoint.X, arrow.StartPoint.Y);
							var arrow2d1P2 = new Point2d(arrow.EndPoint.X, arrow.EndPoint.Y);

							var arrow2d2P1 = new Point2d(arrowSecodn.StartPoint.X, arrowSecodn.StartPoint.Y);
							var arrow2d2P2 = new Point2d(arrowSecodn.EndPoint.X, arrowSecodn.EndPoint.Y);

							// Equal start and end X and Y means the run lies along Z. In that case
							// FlipX is toggled when the first line runs toward negative X.
							if (Util.FuzzyEqual(component.Start.Point.X, component.End.Point.X) && Util.FuzzyEqual(component.Start.Point.Y, component.End.Point.Y))
							{
								if (arrow2d1P1.X > arrow2d1P2.X)
									component.FlipX = !component.FlipX;
							}
							else if (Util.FuzzyEqual(component.Start.Point.X, component.End.Point.X) && Util.FuzzyEqual(component.Start.Point.Z, component.End.Point.Z))
							{
								// Here the run lies along Y. The first line's angle is rounded to
								// whole degrees, so an angle of π gives 180, which counts as
								// horizontal and is tested by X; other angles are tested by rising
								// Y.
								var angle = Math.Round(arrow.Angle * 180.0 / Math.PI, 0, MidpointRounding.AwayFromZero);
								if (Util.FuzzyEqual(angle, 0) || Util.FuzzyEqual(angle, 180))
								{
									if (arrow2d1P1.X > arrow2d1P2.X)
										component.FlipX = !component.FlipX;
								}
								else
								{
									if (arrow2d1P2.Y > arrow2d1P1.Y)
										component.FlipX = !component.FlipX;
								}
							}
							else if (Util.FuzzyEqual(component.Start.Point.Y, component.End.Point.Y) && Util.FuzzyEqual(component.Start.Point.Z, component.End.Point.Z))
							{
								// Here the run lies along X. Arrows at 90 or 270 degrees are
								// tested by rising Y, and all other angles by falling X.
								var angle = Math.Round(arrow.Angle * 180.0 / Math.PI, 0, MidpointRounding.AwayFromZero);
								if (Util.FuzzyEqual(angle, 90) || Util.FuzzyEqual(angle, 270))
								{
									if (arrow2d1P2.Y > arrow2d1P1.Y)
										component.FlipX = !component.FlipX;
								}
								else
								{
									if (arrow2d1P1.X > arrow2d1P2.X)
										component.FlipX = !component.FlipX;
								}
							}

							// The fitting is rebuilt whenever the shape matched, so a toggled
							// FlipX takes effect in the returned entities.
							entities = CreateFittingImpl(component);
						}
					}

					// The exploded pieces are disposed whether or not the shape matched.
					foreach (var item in toExplode)
					{
						if (item is IDisposable)
							(item as IDisposable).Dispose();
					}
				}
			}
			return entities;
		}

		[ComponentType(typeof(Fitting))]
		protected override IEnumerable<DrawingEntity> CreateFitting(Component component) //does not create projected dimensions.
		{
			var entities = CreateFittingImpl(component);
			return HandleCheckValveArrowDirection(component, entities);
		}

		private IEnumerable<DrawingEntity> CreateFittingImpl(Component component) //does not create projected dimensions.
		{
			var list = new List<DrawingEntity>();
			var blkRefs = Get3dBlkRefs(component);
			// A null set of 3D block references yields an empty list, not null.
			if (blkRefs == null)
				return list;

			_flatten.Config = Controller.Config.Settings; //_flatten.Config may be null at factory creation time, so we configure it here.
			var viewDir = _flatten.ViewDirection;


			ObjectId id;

			foreach (var blkRef in blkRefs)
			{
				var pos = blkRef.Position;
				var coordSys = blkRef.BlockTransform.CoordinateSystem3d;
  
				// When the block's Z axis is parallel to the view, the block is first tried in
				// view space. If its extents are flat in Z, it is used directly and projection is
				// skipped. Because of the continue, that block reference is not disposed.
				if (Util.IsApproxParallelTo(coordSys.Zaxis, viewDir)) //Evil dynamic block hacks that work around bad ACI colors on Z-axis aligned faces.
				{
					blkRef.TransformBy(_flatten.ViewTransform);
					blkRef.Position = _flatten.GetXY3D(pos);
					if (Util.FuzzyZero(blkRef.GeometricExtents.MaxPoint.Z) &&
						Util.FuzzyZero(blkRef.GeometricExtents.MinPoint.Z))
					{
						var entity = new ModelEntity(component, blkRef);
						list.Add(entity);
						continue;
					}
					else
					{
						// Not flat, so the view transform is undone first and the position
						// restored after it, returning the block to model space for projection.
						blkRef.TransformBy(_flatten.ViewTransform.Inverse());
						blkRef.Position = pos;
					}
				}


				SymbolInfo info = null;
				// These are reset for each block so that an id from an earlier block is never
				// reused.
				id = ObjectId.Null;
				bool bIsAligned = false;
				try
				{
					// Dynamic blocks whose setting applies get a projected dynamic definition.
					// Other blocks first try an aligned symbol and fall back to a projected block
					// definition.
					if (blkRef.IsDynamicBlock && IsSettingApplicable(component))
					{
						id = _flatten.CreateProjectedDynBlockDef(blkRef, component, this);
					}
					else
					{

						ReferenceDimensionInfo referenceDimensionInfo = new ReferenceDimensionInfo();
						referenceDimensionInfo.bNeedFlatten = true;
						referenceDimensionInfo.Factory = this;

#pragma warning disable 183
						if (component is ReferenceDimensionComponent)
#pragma warning restore 183
						{
							if (FactoryUtils.SetReferenceDimensionInfo(component, referenceDimensionInfo))
							{
								info = _flatten.GetAlignedInfo(blkRef, viewDir, referenceDimensionInfo.AttributeMap, Database, referenceDimensionInfo);
							}
						}
						else
						{
							info = _flatten.GetAlignedInfo(blkRef, viewDir, Database, referenceDimensionInfo);
						}



						if (info.IsAligned)
						{
							id = info.BlockId;
							bIsAligned = true;
						}
						else
						{
							id = _flatten.CreateProjectedBlockDef(blkRef, false, String.Empty, Database);
						}

					}
				}
				catch (Exception ex)
				{
					// On any failure the original 3D block definition is used in place of a
					// flattened one.
					_log.Message(LogLevel.Info, ex.Message);
					_log.Message(LogLevel.Warning, string.Format(Properties.Resources.FailedToFlattenEntitiesForComponent, component, component.Start, component.End));
					id = blkRef.BlockTableRecord; //use ACI colored Grips for this component since flattening failed.
				}

				// A 2D reference is made only for a valid id, placed at the flattened position of
				// the 3D block.
				if (!id.IsNull && id.IsValid)
				{
					var blkRef2d = new BlockReference(_flatten.GetXY3D(pos), id);

					// Only aligned symbols copy the 3D scale factors and take the rotation found
					// during alignment.
					if (bIsAligned)
					{
						blkRef2d.ScaleFactors = blkRef.ScaleFactors; //scale factors and rotation could require changes to AlignmentPoint1.    
					}

					if (info != null && info.IsAligned)
					{
						blkRef2d.Rotation = info.RotateAngle;
					}

					list.Add(new ModelEntity(component, blkRef2d));
				
				}
				// The source 3D reference is disposed once its 2D replacement, if any, has been
				// built.
				blkRef.Dispose();
			}

			return list;
		}
	}
}
