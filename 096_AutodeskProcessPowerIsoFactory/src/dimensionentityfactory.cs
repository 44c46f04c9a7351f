/*
 * Turns isometric dimension components into AutoCAD dimension entities, then adjusts those
 * entities once they are in the output database. Init registers two creators and two settings
 * appliers with the dynamic base class, which picks one by matching each method's ComponentType
 * attribute against the component's runtime type. A linear Dimension becomes a RotatedDimension
 * plus optional hache-mark block references, and an AngDimension becomes a Point3AngularDimension.
 * Creation resolves the dimension style first, retrying with the standard name. The settings
 * methods run later, each inside its own transaction, because they reopen the created entities by
 * ObjectId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using autocad= Autodesk.AutoCAD.DatabaseServices;
using colors= Autodesk.AutoCAD.Colors;
using geom= Autodesk.AutoCAD.Geometry;

using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Properties;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.Iso.Factory
{
	public class DimensionEntityFactory : DynamicEntityFactory
	{
		public DimensionEntityFactory(Controller controller) : base(controller) {}
		public override void Init()
		{
			base.Init();
			// The base dispatcher stops at the first registered creator whose attribute type
			// matches, so the order of this list decides which one runs when more than one could
			// match.
			EntityCreators.Add(AsEntities);
			EntityCreators.Add(CreateAngDimension);
			// Settings appliers are dispatched the same way, and only the first match runs.
			EntitySettings.Add( ApplyEntitySettings);
			EntitySettings.Add(ApplyAngDimSettings);
		}
        [ComponentType(typeof(Dimension))]
        public override IEnumerable<DrawingEntity> AsEntities(Component component)
		{
			// Any other component type gives null, which the dispatcher passes back as no
			// entities.
			var comp = component as Dimension;
			if (comp == null)
				return null;

			var symbol = Controller.Symbol;
			var db = Database;

			var entities = new List<DrawingEntity>();

			// With an output database the style is cloned into it, so the id belongs to that
			// database. Without one, the style is only looked up in the symbol source.
			var id = null != db ? symbol.CloneDimStyle(comp.StyleName, db) : symbol.FindDimStyle(comp.StyleName);

			// When the named style is not found, the code retries with the standard name and
			// writes that name back into the component, so later steps see the style actually
			// used. The retry is skipped when the name is already the standard one, because it
			// would give the same result.
			if (id.IsNull && !autocad.SymbolUtilityServices.IsTextStyleStandardName(comp.StyleName))
			{
				comp.StyleName = autocad.SymbolUtilityServices.TextStyleStandardName;
				id = null != db ? symbol.CloneDimStyle(comp.StyleName, db) : symbol.FindDimStyle(comp.StyleName);
			}

			// If no style resolves, this path returns an empty list rather than null.
			if (!id.IsNull)
			{// Dimension
                // The normal is flipped when it points against the configured view direction, so
                // its dot product with that direction is never negative. For example, a normal of
                // (0,0,-1) with a view direction of (0,0,1) gives -1 and becomes (0,0,1).
                var dimNormal = comp.NormalVector.DotProduct(Controller.Config.Settings.View.Direction) < 0.0 ? comp.NormalVector.Negate() : comp.NormalVector;
                var perpNormal = dimNormal.GetPerpendicularVector();
				// The rotation is the angle from a vector perpendicular to the normal to the
				// component's X axis, measured around the normal.
				double angle = perpNormal.GetAngleTo(comp.XAxis, dimNormal);
				// If using overloaded RotatedDimension() constructor, id must not be null.
				var dbDim = new autocad.RotatedDimension(angle, comp.Start, comp.End, comp.PointOnDimension, null, id);
				dbDim.Normal = dimNormal;
                var plane = new geom.Plane(comp.Start, dimNormal);
				// Elevation is the negated signed distance from the world origin to the plane
				// through Start. For example, Start (0,0,5) with normal (0,0,1) gives a distance
				// of -5 and an elevation of 5.
				dbDim.Elevation = -1.0 * plane.GetSignedDistanceTo(geom.Point3d.Origin);
				// Entries 0 and 1 of the suppress status belong to the first and second extension
				// lines, so the array needs at least two items.
				dbDim.Dimse1 = comp.ExtensionLinesSupressStatus[0];
				dbDim.Dimse2 = comp.ExtensionLinesSupressStatus[1];
				// Both halves of the dimension line share one suppress flag.
				dbDim.Dimsd1 = comp.SupressDimensionLine;
				dbDim.Dimsd2 = comp.SupressDimensionLine;

        entities.Add(new ModelEntity(component, dbDim));
				plane.Dispose();

                // Each hache-mark position adds a block reference tied to the same component.
                // Positions where insertion returns null are skipped.
                foreach (IsoPoint3d ptGasketHacheMarkPosition in comp.GasketHacheMarkPositions)
                {
                    geom.Point3d ptGasket = ptGasketHacheMarkPosition;
                    var blockReference = InsertGasketHacheMark(ptGasket, comp);
                    if (blockReference != null)
                    {
                        entities.Add(new ModelEntity(component, blockReference));
                    }
                }
			}
			return entities;
		}

		[ComponentType(typeof(AngDimension))]
        public virtual IEnumerable<DrawingEntity> CreateAngDimension(Component component)
		{
			var comp = component as AngDimension;
			if (comp == null)
				return null;

			var symbol = Controller.Symbol;
			var db = Database;

			var id = null != db ? symbol.CloneDimStyle(comp.StyleName, db) : symbol.FindDimStyle(comp.StyleName);

			if (id.IsNull && !autocad.SymbolUtilityServices.IsTextStyleStandardName(comp.StyleName))
			{
				comp.StyleName = autocad.SymbolUtilityServices.TextStyleStandardName;
				id = null != db ? symbol.CloneDimStyle(comp.StyleName, db) : symbol.FindDimStyle(comp.StyleName);
			}
			// Unlike the linear path, a style that cannot be resolved gives null here.
			if (id.IsNull)
				return null;

			var db3adim = new autocad.Point3AngularDimension(comp.PtAngle, comp.PtLine1, comp.PtLine2, comp.PtArc, comp.DimText, id);
			db3adim.Normal = comp.NormalVector;
			// The normal is flipped toward the view direction, as in the linear path.
			if (db3adim.Normal.DotProduct(Controller.Config.Settings.View.Direction) < 0.0)
				db3adim.Normal = db3adim.Normal.Negate();
			db3adim.Dimse1 = comp.Dimse1;
			db3adim.Dimse2 = comp.Dimse2;
			db3adim.Dimtih = comp.Dimtih;
			// The extension past the arc equals the vertex-to-arc-point distance, and the offset
			// is zero. For example, a vertex at (0,0,0) and an arc point at (3,4,0) give Dimexe 5.
			db3adim.Dimexe = comp.PtAngle.DistanceTo(comp.PtArc);
			db3adim.Dimexo = 0.0;
			db3adim.Dimsd1 = comp.SupressArc;
			db3adim.Dimsd2 = comp.SupressArc;
			db3adim.Dimtad = comp.Dimtad;
			// Only non-skew angular dimensions take their extension-line colour, as an ACI index,
			// from the valve operator dimension settings. Skew ones keep the style's colour.
			if (!comp.IsForSkew)
			{
				var valveOperatorSettings = Controller.Config.Settings.DefaultTheme.Dimensions.ValveOperatorDimension;
				db3adim.Dimclre = colors.Color.FromColorIndex(colors.ColorMethod.ByAci, valveOperatorSettings.Dimensioned.ColorIndexOfAngularDimExtLine);
			}
			// Elevation comes from the plane through the vertex, computed the same way as for
			// linear dimensions.
			var plane = new geom.Plane(comp.PtAngle, db3adim.Normal);
			db3adim.Elevation = -1.0 * plane.GetSignedDistanceTo(geom.Point3d.Origin);
			var entities = new List<DrawingEntity>();
			entities.Add(new ModelEntity(comp, db3adim));
			plane.Dispose();
			return entities;
		}

        [ComponentType(typeof(Dimension))]
        protected autocad.BlockReference InsertGasketHacheMark(geom.Point3d ptGasketHacheMarkPosition, Dimension dimension)
        {
            var symbol = Controller.Symbol;
            var db = Database;
            string gasketHacheHarkName = Controller.Config.Settings.DefaultTheme.Dimensions.HacheMarkSymbol;
            if (string.IsNullOrEmpty(gasketHacheHarkName))
                return null;

            var id = null != db ? symbol.CloneBlock(gasketHacheHarkName, db) : symbol.FindBlock(gasketHacheHarkName);
            if (id.IsNull)
                return null;

            // Returns null when the symbol name is unset, the block is not found, or the Y axis
            // has zero or NaN length, since the frame below is built from that axis.
            if (dimension.YAxis.IsZeroLength() || Double.IsNaN(dimension.YAxis.Length))
            {
                return null;
            }

            var blockReference = new autocad.BlockReference(ptGasketHacheMarkPosition, id);
            geom.Vector3d yAxis = dimension.YAxis;
            geom.Vector3d perpendicularVector = Util.GetPerpendicularVector(yAxis, dimension.XAxis);
            // Maps the world axes at the origin onto a frame at the mark position. Its X axis is
            // the vector perpendicular to YAxis computed with XAxis, its Y axis is the dimension's
            // YAxis, and its Z axis is their cross product, so the block's local Y follows the
            // dimension.
            geom.Matrix3d from = geom.Matrix3d.AlignCoordinateSystem(
             geom.Point3d.Origin,
             geom.Vector3d.XAxis,
             geom.Vector3d.YAxis,
             geom.Vector3d.ZAxis,
             ptGasketHacheMarkPosition,
             perpendicularVector,
             yAxis,
             perpendicularVector.CrossProduct(yAxis));
            blockReference.BlockTransform = from;

            // The theme's symbol scale is applied uniformly to all three axes.
            double scale = Controller.Config.Settings.DefaultTheme.Symbols.Scale;
            blockReference.ScaleFactors = new geom.Scale3d(scale);

            return blockReference;
        }

		#region Settings
		/// <summary>
		/// Dimension and AngDimension are handled separately because each has its own override flag
		/// and position. Text on any other type stays where AutoCAD placed it.
		/// </summary>
		public virtual void SetTextPosition(Component comp, autocad.Dimension dbDim)
		{
			if (comp == null || dbDim == null)
                throw new ArgumentNullException();

			if (comp is Dimension)
			{
				var dimension = (Dimension)comp;
				if (dimension.TextPositionOverride)
					dbDim.TextPosition = dimension.TextPosition;
			}
			else if (comp is AngDimension)
			{
				var dimension = (AngDimension)comp;
				if (dimension.TextPositionOverride)
					dbDim.TextPosition = dimension.TextPosition;
			}
		}

		[ComponentType(typeof(AngDimension))]
        public virtual void ApplyAngDimSettings(Component component, IEnumerable<DrawingEntity> entities)
		{
			// The output database must be verified before entities are reopened by ObjectId.
			VerifyOutputDatabase();
            if (component == null || entities == null)
                throw new ArgumentNullException();

			var comp = component as AngDimension;
			if (comp == null)
				return;

			var db = Database;
			// ApplyComponentSettings runs inside this transaction, and the text changes are
			// committed together at the end.
			using (var t = db.TransactionManager.StartTransaction())
			{
				ApplyComponentSettings(comp, entities);
				var vpTable = t.GetObject(db.ViewportTableId, autocad.OpenMode.ForRead) as autocad.ViewportTable;
				foreach (var id in entities.Select(e => e.ObjectId))
				{
					// Hache-mark block references are skipped, so only dimension entities are
					// adjusted.
					if (id.ObjectClass == autocad.BlockReference.GetClass(typeof(autocad.BlockReference)))
						continue;

					// The entity is opened for write so SetTextPosition can move its text. Ids of
					// any other type are skipped.
					var db3adim = t.GetObject(id, autocad.OpenMode.ForWrite) as autocad.Point3AngularDimension;
					if(db3adim != null)
						SetTextPosition(comp, db3adim);
				}
				t.Commit();
			}
		}

		[ComponentType(typeof(Dimension))]
        public override void ApplyEntitySettings(Component component, IEnumerable<DrawingEntity> entities)
		{
			VerifyOutputDatabase();
            if (component == null || entities == null)
                throw new ArgumentNullException();

			var comp = component as Dimension;
			if (comp == null)
				return;

			var db = Database;
			using (var t = db.TransactionManager.StartTransaction())
			{
				ApplyComponentSettings(comp, entities);

				var vpTable = t.GetObject(db.ViewportTableId, autocad.OpenMode.ForRead) as autocad.ViewportTable;
				// Reads the active viewport record to get its view direction.
				var entry = t.GetObject(vpTable[autocad.SymbolUtilityServices.ViewportActiveName], autocad.OpenMode.ForRead) as autocad.ViewportTableRecord;
				// The world Y axis, passed through the plane-to-world matrix of the active view
				// direction, gives that plane's Y direction in world coordinates. It serves below
				// as the reference for which way text reads.
				var wcsToDcs = geom.Matrix3d.PlaneToWorld(entry.ViewDirection);

				geom.Vector3d perpD1 = geom.Vector3d.YAxis;
				perpD1 = perpD1.TransformBy(wcsToDcs);
				var perpToViewPlane = perpD1.GetNormal();

				foreach (var id in entities.Select(e => e.ObjectId))
				{
					if (id.ObjectClass == autocad.BlockReference.GetClass(typeof(autocad.BlockReference)))
						continue;

					var d = t.GetObject(id, autocad.OpenMode.ForWrite) as autocad.RotatedDimension;
					if(null != d)
					{
						// When no formatted value exists, AutoCAD's measured text is kept and the
						// actual length is logged.
						if (string.IsNullOrEmpty(comp.FormattedValue))
						{
							this._log.MessageFormat(LogLevel.Default, "Dimension text is not formatted! The dimension value is {0}.", new object[]{ comp.ActualLength});
						}
						else
							d.DimensionText = comp.FormattedValue;
						d.Dimtmove = comp.Dimtmove;
						d.Dimtad = comp.Dimtad;

						var planeToWCS = geom.Matrix3d.WorldToPlane(Controller.Config.Settings.View.Direction);
						d.Dimtxtdirection = comp.GetTextViewDirection(planeToWCS);
						// The linear factor makes the displayed value equal ActualLength. For
						// example, an ActualLength of 1000 over a Measurement of 250 gives a
						// factor of 4.
						d.Dimlfac = comp.ActualLength / d.Measurement;
						SetTextPosition(comp, d);

						autocad.DBObjectCollection objects = new autocad.DBObjectCollection();
						// Exploding yields temporary objects used only to inspect the resulting
						// text orientation. They are not added to the database and are disposed
						// below.
						d.Explode(objects);

						foreach (autocad.DBObject obj in objects)
						{
							if (obj is autocad.MText)
							{
								var mtext = obj as autocad.MText;

								// The text's up direction is its normal crossed with its
								// direction. If it points against the view plane's Y direction,
								// the text-direction flag is toggled. Only the first MText is
								// checked.
								perpD1 = mtext.Normal;
								perpD1 = perpD1.CrossProduct(mtext.Direction);
								var mtdir = perpD1.GetNormal();

								if (mtdir.DotProduct(perpToViewPlane) < 0)
									d.Dimtxtdirection = !d.Dimtxtdirection;
								break;
							}
						}

						foreach(autocad.DBObject obj in objects)
						{
							obj.Dispose();
						}
						objects.Dispose();
					}
				}
				t.Commit();
			}
        }
		#endregion // Settings
    }
}
