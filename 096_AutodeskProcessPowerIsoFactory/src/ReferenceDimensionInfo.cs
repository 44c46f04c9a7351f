/*
 * Works out how a reference-dimension annotation is drawn in an isometric view: which enclosure
 * shape a message string names, which state to set on a dynamic block, and whether text and
 * enclosure turn half over, plus slant angles, offsets and scale factors. The caller fills the
 * public properties first, since the geometry methods read Direction and, as needed,
 * ReferenceItemDirection, AnnoRoundType and TextHeightInAnnoBlock. For Route items every decision
 * goes through GetAngleBetweenRefItemDirectionWithUp, and IsUp and IsDown build on it. Fixed
 * compass directions instead use lookup tables over four exact view vectors. DoesTextNeedRotate
 * drives the middle status, the text flip and the placeholder visibility, so those three stay
 * consistent.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Factory
{
    public class ReferenceDimensionInfo
    {
        /// <summary>
        /// Prefix a message must start with. GetAnnotationContainerType strips it and compares the
        /// rest, ignoring case, against the shape names below, so "MESSAGE-circle" yields Circle.
        /// </summary>
        public const string MsgPrefix = "MESSAGE-";
        public const string MsgCircle = "Circle";
        /// <summary>
        /// Maps to AnnotationRound.Rectangle in GetAnnotationContainerType.
        /// </summary>
        public const string MsgRectangle = "Square";
        public const string MsgTriangle = "Triangle";
        public const string MsgDiamond = "Diamond";
        /// <summary>
        /// Maps to DiamondEndedBox, while MsgRoundEnded maps to RoundEndedBox.
        /// </summary>
        public const string MsgDiamondEnded = "Pointed";
        public const string MsgDoubleCircle = "Double-Circle";
        public const string MsgRoundEnded = "Round";
        public const string MsgEllipse = "Ellipse";

        /// <summary>
        /// RotateAttributeDefinition turns only definitions whose tag equals this one, compared
        /// ignoring case.
        /// </summary>
        public const string UpAttDefTag = "U";
        public const string MiddleAttDefTag = "M";

        /// <summary>
        /// Values written to the dynamic block property named by AnnotaionDynamicPropertyName.
        /// UpdateAnnotationStatusOfReferenceItem picks one per enclosure shape and view, and
        /// GetMiddleAtrDefStatus chooses between MiddleUp and MiddleDown.
        /// </summary>
        public const string UpWithCircleAnnotation = "UpWithCirle";
        public const string UpWithRectangleAnnotation = "UpWithRectangle";
        public const string UpWithDiamondAnnotation = "UpWithDiamond";
        public const string UpWithDiamondExtraAnnotation = "UpWithDiamondExtra";
        public const string UpWithDoubleCircleAnnotation = "UpWithDoubleCircle";
        public const string UpWithRoundEndAnnotation = "UpWithRoundEnd";
        public const string UpWithEllipseAnnotation = "UpWithEllipse";
        public const string UpWithDiamondEndAnnotation = "UpWithDiamondEnd";
        public const string UpWithTriangleAnnotation = "UpWithTriangle";
        public const string UpWithTriangleExtraAnnotation = "UpWithTriangleExtra";
        public const string MiddleUpAnnotation = "MiddleUp";
        public const string MiddleDownAnnotation = "MiddleDown";
        public const string DownWithTriangleAnnotation = "DownWithTriangle";
        public const string AnnotaionDynamicPropertyName = "AnnotationStatus";
        /// <summary>
        /// Largest text slant, 30 degrees. Fixed compass directions use plus or minus this value,
        /// and Route items scale it by their position within a 45-degree sector.
        /// </summary>
        public static double ObliqueAngle = Math.PI / 6;

        public const string DummyAnnoBlockName = "RefDimAnnoDummy";
        public const string LineBreakSymbol = "\\P";//dbText
        public const string LineBreakSymbolInPCF = "$";//pcf
        //used to set the visibility of placeholder text in Annotation ticket
        public const string PLACEHOLDER1 = "PLACEHOLDER1";
        public const string PLACEHOLDER2 = "PLACEHOLDER2";

        public bool IsReferenceDimensiion { get; set; }
        public ReferenceDimensionComponent.RFDirection Direction { get; set; }
        public AnnotationRound AnnoRoundType { get; set; }
        public Component RefComponent { get; set; }
        public IEntityFactoryService Factory { get; set; }
        public SymbolInfo SymInfo { get; set; }
        public AttributeDictionary AttributeMap { get; set; }
        public string CLText { get; set; }
        public double AnnotationBlockScale { get; set; }
        public double AnnotationBlockXScale { get; set; }
        public double AnnotationBlockYScale { get; set; }
        public double TextWidthInAnnoBlock { get; set; }
        public double TextHeightInAnnoBlock { get; set; }
        public double RealTextHeightInAnnoBlock { get; set; }
        /// <summary>
        /// Read only when Direction is Route. Its projection onto the view plane decides up, down
        /// and every angle-based result for such items.
        /// </summary>
        public Vector3d ReferenceItemDirection { get; set; }
        public bool bNeedFlatten = true;

        /// <summary>
        /// With these defaults, IsUp reports true for a view not along Z, because the route
        /// direction and the up reference coincide and their angle is zero.
        /// </summary>
        public ReferenceDimensionInfo()
        {
            IsReferenceDimensiion = false;
            Direction = ReferenceDimensionComponent.RFDirection.Route;
            ReferenceItemDirection = Vector3d.ZAxis;
            RefComponent = null;
            Factory = null;
            SymInfo = null;
            AttributeMap = null;
            AnnotationBlockScale = 1.0;
            bNeedFlatten = true;
        }

        /// <summary>
        /// Returns None when either string is null or empty, or when the message lacks the prefix
        /// (that check is case-sensitive). strAtrText only gates the result; its content is never
        /// examined. An unrecognised shape name also gives None.
        /// </summary>
        public AnnotationRound GetAnnotationContainerType(string strMsg, string strAtrText)
        {
            if (string.IsNullOrEmpty(strAtrText) || string.IsNullOrEmpty(strMsg) || !strMsg.StartsWith(MsgPrefix))
            {
                return AnnotationRound.None;
            }

            string strContent = strMsg.Remove(0, MsgPrefix.Length);
            AnnotationRound annoType = AnnotationRound.None;

            if (0 == string.Compare(strContent, MsgCircle, true))
            {
                annoType = AnnotationRound.Circle;
            }
            else if (0 == string.Compare(strContent, MsgRectangle, true))
            {
                annoType = AnnotationRound.Rectangle;
            }
            else if (0 == string.Compare(strContent, MsgDiamond, true))
            {
                annoType = AnnotationRound.Diamond;
            }
            else if (0 == string.Compare(strContent, MsgDoubleCircle, true))
			{
                annoType = AnnotationRound.DoubleCircle;
            }
			else if (0 == string.Compare(strContent, MsgRoundEnded, true))
			{
			    annoType = AnnotationRound.RoundEndedBox;
			}
            else if (0 == string.Compare(strContent, MsgTriangle, true))
            {
                annoType = AnnotationRound.Triangle;
            }
            else if (0 == string.Compare(strContent, MsgDiamondEnded, true))
            {
                annoType = AnnotationRound.DiamondEndedBox;
            }
            else if (0 == string.Compare(strContent, MsgEllipse, true))
            {
                annoType = AnnotationRound.Ellipse;
            }

            return annoType;
        }

        /// <summary>
        /// Only dynamic blocks carry the status property, so other blocks are returned untouched.
        /// None takes a middle state from the text-rotation test. Diamond and Triangle depend on
        /// whether the item reads as up or down in this view. For example, a Triangle with
        /// direction DOWN gets DownWithTriangle, while one with direction E gets
        /// UpWithTriangleExtra.
        /// </summary>
        public void UpdateAnnotationStatusOfReferenceItem(BlockReference blockRef, AnnotationRound annoContainerType, Vector3d viewDir, ReferenceDimensionComponent.RFDirection direction)
        {
            if (!blockRef.IsDynamicBlock)
            {
                return;
            }
            string strStatus = string.Empty;

            if (AnnotationRound.None == annoContainerType)
            {
                strStatus = this.GetMiddleAtrDefStatus(viewDir);
            }
            else if (AnnotationRound.Circle == annoContainerType)
            {
                strStatus = UpWithCircleAnnotation;
            }
            else if (AnnotationRound.Rectangle == annoContainerType)
            {
                strStatus = UpWithRectangleAnnotation;
            }
            else if (AnnotationRound.Diamond == annoContainerType)
            {
                if (this.IsUp(direction, viewDir) || this.IsDown(direction, viewDir))
                {
                    strStatus = UpWithDiamondAnnotation;
                }
                else
                {
                    strStatus = UpWithDiamondExtraAnnotation;
                }
            }
            else if (AnnotationRound.DoubleCircle == annoContainerType)
            {
                strStatus = UpWithDoubleCircleAnnotation;
            }
            else if (AnnotationRound.Ellipse == annoContainerType)
            {
                strStatus = UpWithEllipseAnnotation;
            }
            else if (AnnotationRound.Triangle == annoContainerType)
            {
                if (this.IsUp(direction, viewDir))
                {
                    strStatus = UpWithTriangleAnnotation;
                }
                else if (this.IsDown(direction, viewDir))
                {
                    strStatus = DownWithTriangleAnnotation;
                }
                else
                {
                    strStatus = UpWithTriangleExtraAnnotation;
                }
            }
            else if (AnnotationRound.RoundEndedBox == annoContainerType)
			{
			    strStatus = UpWithRoundEndAnnotation;
			}
            else if (AnnotationRound.DiamondEndedBox == annoContainerType)
            {
                strStatus = UpWithDiamondEndAnnotation;
            }

            // Only the first property whose name matches, ignoring case, is considered. If its
            // current value already equals the new state, the loop ends without writing; otherwise
            // the state is assigned and the method returns.
            var propertyCollection = blockRef.DynamicBlockReferencePropertyCollection;
            if (null != propertyCollection && propertyCollection.Count > 0)
            {
                foreach (DynamicBlockReferenceProperty property in propertyCollection)
                {
                    if (0 == string.Compare(property.PropertyName, AnnotaionDynamicPropertyName, true))
                    {
                        if (0 == string.Compare((property.Value).ToString(), strStatus, true))
                        {
                            break;
                        }

                        property.Value = strStatus;
                        return;
                    }
                }
            }
        }

		/// <summary>
		/// Measures, as seen along viewDirection, the angle from projected world Z to the projected
		/// item direction. Route uses ReferenceItemDirection, N/S use plus or minus Y, E/W plus or
		/// minus X, and UP/DOWN plus or minus Z. Both vectors are projected onto the plane
		/// perpendicular to viewDirection and normalised. GetAngleTo, with viewDirection as
		/// reference, gives a sweep from 0 up to 2π, so UP yields 0 and DOWN yields π.
		/// </summary>
		public double GetAngleBetweenRefItemDirectionWithUp(Vector3d viewDirection)
		{
			double angle = 0;
			Vector3d normalAnnoDir, normalRefItemDir;
			Vector3d upVector = Vector3d.ZAxis;
			upVector = upVector.OrthoProjectTo(viewDirection);
			normalAnnoDir = upVector.GetNormal();
			// Any Direction value not handled below leaves the item direction equal to up, which
			// gives an angle of zero.
			normalRefItemDir = normalAnnoDir;
			if(ReferenceDimensionComponent.RFDirection.Route == this.Direction)
			{
				Vector3d routeDirection = this.ReferenceItemDirection;
				routeDirection = routeDirection.OrthoProjectTo(viewDirection);
				normalRefItemDir = routeDirection.GetNormal();		
			}
			else if(ReferenceDimensionComponent.RFDirection.N == this.Direction)
			{
				Vector3d northDirection = Vector3d.YAxis;
				northDirection = northDirection.OrthoProjectTo(viewDirection);
				normalRefItemDir = northDirection.GetNormal();
			}
			else if(ReferenceDimensionComponent.RFDirection.S == this.Direction)
			{
				Vector3d southDirection = Vector3d.YAxis;
				southDirection = southDirection.OrthoProjectTo(viewDirection);
                // Negating after the projection gives the same result as projecting -Y, because
                // projection is linear.
                southDirection = southDirection.Negate();
				normalRefItemDir = southDirection.GetNormal();
			}
			else if(ReferenceDimensionComponent.RFDirection.E == this.Direction)
			{
				Vector3d eastDirection = Vector3d.XAxis;
				eastDirection = eastDirection.OrthoProjectTo(viewDirection);
				normalRefItemDir = eastDirection.GetNormal();
			}
			else if(ReferenceDimensionComponent.RFDirection.W == this.Direction)
			{
				Vector3d westDirection = Vector3d.XAxis;
				westDirection = westDirection.OrthoProjectTo(viewDirection);
                westDirection = westDirection.Negate();
				normalRefItemDir = westDirection.GetNormal();
			}
			else if(ReferenceDimensionComponent.RFDirection.UP == this.Direction)
			{
				Vector3d upDirection = Vector3d.ZAxis;
				upDirection = upDirection.OrthoProjectTo(viewDirection);
				normalRefItemDir = upDirection.GetNormal();
			}
			else if(ReferenceDimensionComponent.RFDirection.DOWN == this.Direction)
			{
				Vector3d downDirection = Vector3d.ZAxis;
				downDirection = downDirection.OrthoProjectTo(viewDirection);
                downDirection = downDirection.Negate();
				normalRefItemDir = downDirection.GetNormal();
			}

			angle = normalRefItemDir.GetAngleTo(normalAnnoDir, viewDirection);
			return angle;
		}

		/// <summary>
		/// UP is up by definition. Route counts as up when its projected direction matches screen
		/// up within Util.FuzzyZero's tolerance. Compass directions and DOWN are never up.
		/// </summary>
		public bool IsUp(ReferenceDimensionComponent.RFDirection direction, Vector3d viewDirection)
		{
			if(ReferenceDimensionComponent.RFDirection.UP == direction)
			{
				return true;
			}
			else if(ReferenceDimensionComponent.RFDirection.Route == direction)
			{
				double angle = this.GetAngleBetweenRefItemDirectionWithUp(viewDirection);
                if (Util.FuzzyZero(angle))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Mirror of IsUp: always true for DOWN, and true for Route when the angle is π within
		/// tolerance.
		/// </summary>
		public bool IsDown(ReferenceDimensionComponent.RFDirection direction, Vector3d viewDirection)
		{
			if(ReferenceDimensionComponent.RFDirection.DOWN == direction)
			{
				return true;
			}
			else if(ReferenceDimensionComponent.RFDirection.Route == direction)
			{
				double angle = this.GetAngleBetweenRefItemDirectionWithUp(viewDirection);
				if(Util.FuzzyZero(angle - Math.PI))
				{
					return true;
				}
			}
			return false;
		}

		//used for attribute definition, DBText, that has M/U tag.
		public bool DoesTextNeedRotate(Vector3d viewDirection)
		{			
			// For Route, text is flipped when the item points up or its angle lies strictly
			// between 0 and π. For example, π/2 flips, while π and 3π/2 do not.
			if(this.Direction == ReferenceDimensionComponent.RFDirection.Route)
			{
				double angle = this.GetAngleBetweenRefItemDirectionWithUp(viewDirection);
				if(Util.FuzzyZero(angle)
                    || (angle > 0 && angle < Math.PI && !Util.FuzzyZero(angle - Math.PI)))
				{
					return true;
				}
				return false;
			}

			// Fixed directions are looked up per isometric view. The view must equal these exact
			// unnormalised components, so any other view, a normalised one included, matches none
			// of the four rows. UP then flips in every view, and DOWN never does.
			bool needRotate = false;
			if(viewDirection == new Vector3d(-1.0, -1.0, 1.0)
				&& (this.Direction == ReferenceDimensionComponent.RFDirection.S || this.Direction == ReferenceDimensionComponent.RFDirection.E))
			{
				needRotate = true;
			}
			else if(viewDirection == new Vector3d(1.0, -1.0, 1.0)
				&& (this.Direction == ReferenceDimensionComponent.RFDirection.N || this.Direction == ReferenceDimensionComponent.RFDirection.E))
			{
				needRotate = true;
			}
			else if(viewDirection == new Vector3d(1.0, 1.0, 1.0)
				&& (this.Direction == ReferenceDimensionComponent.RFDirection.N || this.Direction == ReferenceDimensionComponent.RFDirection.W))
			{
				needRotate = true;
			}
			else if(viewDirection == new Vector3d(-1.0, 1.0, 1.0)
				&& (this.Direction == ReferenceDimensionComponent.RFDirection.S || this.Direction == ReferenceDimensionComponent.RFDirection.W))
			{
				needRotate = true;
			}
			else if(this.Direction == ReferenceDimensionComponent.RFDirection.UP)
			{
				needRotate = true;
			}
			return needRotate;
		}

		/// <summary>
		/// Route items aligned with a quarter turn get no slant. Otherwise, the angle within its
		/// 45-degree sector is scaled so that 45 degrees maps to ObliqueAngle. For example, deg =
		/// π/8 gives temp = π/8 and, lying in (0, π/4), a slant of π/12 (15 degrees). deg = 3π/8
		/// also gives temp = π/8, but it lies outside both listed sectors, so the slant is -π/12.
		/// </summary>
		public double GetTextObliqueAngle(Vector3d viewDirection)
		{
			double angle = 0;
			if(this.Direction == ReferenceDimensionComponent.RFDirection.Route)
			{
				double deg = this.GetAngleBetweenRefItemDirectionWithUp(viewDirection);
				if(Util.FuzzyZero(deg) 
					|| Util.FuzzyZero(deg- Math.PI/2)
					|| Util.FuzzyZero(deg - Math.PI)
					|| Util.FuzzyZero(deg - Math.PI*3/2)
					|| Util.FuzzyZero(deg - Math.PI*2))
				{
					angle = 0;
				}
				else
				{
					//get the angel between 0-45
					double temp = deg%(Math.PI/4);
					if(deg > 0.0 && deg < Math.PI/4 || deg > Math.PI && deg < Math.PI*5/4)
					{
						angle = temp*ObliqueAngle/(Math.PI/4);
					}
					else
					{
						angle = -temp*ObliqueAngle/(Math.PI/4);
					}
				}
			}
			else if(this.Direction == ReferenceDimensionComponent.RFDirection.N || this.Direction == ReferenceDimensionComponent.RFDirection.S)
			{
				// N/S and E/W take opposite signs for the same view. Views other than the two
				// listed, unmatched ones included, take the else branch. UP and DOWN keep zero.
				if(viewDirection == new Vector3d(-1.0, -1.0, 1.0) || viewDirection == new Vector3d(1.0, 1.0, 1.0))
				{
					angle = -ObliqueAngle;
				}
				else
				{
					angle = ObliqueAngle;
				}
			}
			else if(this.Direction == ReferenceDimensionComponent.RFDirection.E || this.Direction == ReferenceDimensionComponent.RFDirection.W)
			{
				if(viewDirection == new Vector3d(-1.0, -1.0, 1.0) || viewDirection == new Vector3d(1.0, 1.0, 1.0))
				{
					angle = ObliqueAngle;
				}
				else
				{
					angle = -ObliqueAngle;
				}
			}
			return angle;
		}

		/// <summary>
		/// Result is always 0 or π, meaning the enclosure either stays as drawn or is turned upside
		/// down.
		/// </summary>
		public double GetEnclosureRotationAngle(Vector3d viewDirection)
		{
			double angle = 0;
			if(this.Direction == ReferenceDimensionComponent.RFDirection.Route)
			{
				double deg = this.GetAngleBetweenRefItemDirectionWithUp(viewDirection);
				// Diamonds and triangles flip when the angle lies in (0, π). At exactly π a
				// diamond flips but a triangle stays at 0. Other shapes flip when the angle lies
				// strictly between π/2 and 3π/2, that is, when the item points into the lower half
				// of the screen.
				if(AnnotationRound.Diamond == this.AnnoRoundType || AnnotationRound.Triangle == this.AnnoRoundType)
				{
					if(Util.FuzzyZero(deg))
					{
						angle = 0;
					}
					else if(Util.FuzzyZero(deg - Math.PI))
					{
						//for diamont, expect 180 degree, but for triangle expect 0 degree
						if(AnnotationRound.Triangle != this.AnnoRoundType)
						{
							angle = Math.PI;
						}
					}
					else if(deg > 0.0 && deg < Math.PI)
					{
						angle = Math.PI;
					}
				}
				else if(deg > Math.PI/2 && deg < Math.PI*3/2)
				{
					angle = Math.PI;
				}
				return angle;
			}
			
			// UP never flips, and DOWN flips every shape except the triangle.
			if(this.Direction == ReferenceDimensionComponent.RFDirection.UP)
			{
				return angle;
			}
			else if(this.Direction == ReferenceDimensionComponent.RFDirection.DOWN)
			{
				if(AnnotationRound.Triangle != this.AnnoRoundType)
				{
					angle = Math.PI;
				}
				return angle;
			}
			// For compass directions, the flip depends on both the view and the shape group.
			// Diamonds and triangles flip for one pair of directions, other shapes for another.
			// For example, in view (-1,-1,1) a diamond flips for E or S, while a circle flips for
			// W or S. Unmatched views return 0.
			if(viewDirection == new Vector3d(-1.0, -1.0, 1.0))
			{
				if(AnnotationRound.Diamond == this.AnnoRoundType || AnnotationRound.Triangle == this.AnnoRoundType)
				{
					if(this.Direction == ReferenceDimensionComponent.RFDirection.E || this.Direction == ReferenceDimensionComponent.RFDirection.S)
					{
						angle = Math.PI;
					}
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.W || this.Direction == ReferenceDimensionComponent.RFDirection.S)
				{
					angle = Math.PI;
				}
			}
			else if(viewDirection == new Vector3d(1.0, -1.0, 1.0))
			{
				if(AnnotationRound.Diamond == this.AnnoRoundType || AnnotationRound.Triangle == this.AnnoRoundType)
				{
					if(this.Direction == ReferenceDimensionComponent.RFDirection.N || this.Direction == ReferenceDimensionComponent.RFDirection.E)
					{
						angle = Math.PI;
					}
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.S || this.Direction == ReferenceDimensionComponent.RFDirection.E)
				{
					angle = Math.PI;
				}
			}
			else if(viewDirection == new Vector3d(-1.0, 1.0, 1.0))
			{
				if(AnnotationRound.Diamond == this.AnnoRoundType || AnnotationRound.Triangle == this.AnnoRoundType)
				{
					if(this.Direction == ReferenceDimensionComponent.RFDirection.S || this.Direction == ReferenceDimensionComponent.RFDirection.W)
					{
						angle = Math.PI;
					}
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.N || this.Direction == ReferenceDimensionComponent.RFDirection.W)
				{
					angle = Math.PI;
				}
			}
			else if(viewDirection == new Vector3d(1.0, 1.0, 1.0))
			{
				if(AnnotationRound.Diamond == this.AnnoRoundType || AnnotationRound.Triangle == this.AnnoRoundType)
				{
					if(this.Direction == ReferenceDimensionComponent.RFDirection.W || this.Direction == ReferenceDimensionComponent.RFDirection.N)
					{
						angle = Math.PI;
					}
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.E || this.Direction == ReferenceDimensionComponent.RFDirection.N)
				{
					angle = Math.PI;
				}
			}
			return angle;
		}

		/// <summary>
		/// Serves as the status for AnnotationRound.None, so middle-tag text and the block state
		/// flip together.
		/// </summary>
		public string GetMiddleAtrDefStatus(Vector3d viewDirection)
		{
			if(this.DoesTextNeedRotate(viewDirection) == true)
			{
				return MiddleDownAnnotation;
			}
			
			return MiddleUpAnnotation;
		}

		/// <summary>
		/// Overwrites any existing slant with the computed value.
		/// </summary>
		public void SetTextOblique(DBText text, Vector3d viewDirection)
		{
			text.Oblique = this.GetTextObliqueAngle(viewDirection);
		}

		/// <summary>
		/// Adds half a turn to the current rotation instead of setting it, so calling twice for the
		/// same view restores the original rotation.
		/// </summary>
		public void RotateDBText(DBText text, Vector3d viewDirection)
		{
			if(null == text)
			{
				return;
			}
			if(this.DoesTextNeedRotate(viewDirection) == true)
			{
				text.Rotation = text.Rotation + Math.PI;
			}
		}
		/// <summary>
		/// The two placeholder texts act as alternates: PLACEHOLDER1 shows when text is not
		/// flipped, and PLACEHOLDER2 shows when it is. Any other text string, compared ignoring
		/// case, keeps its visibility.
		/// </summary>
		public void SetVisibilityOfObjectTypeText(DBText text, Vector3d viewDir)
		{
			if(null == text)
			{
				return;
			}
			if(this.DoesTextNeedRotate(viewDir) == true)
			{
				if (0 == string.Compare(text.TextString, PLACEHOLDER1, true))
				{
					text.Visible = false;
				}
				else if (0 == string.Compare(text.TextString, PLACEHOLDER2, true))
				{
					text.Visible = true;
				}
			}
			else
			{
				if (0 == string.Compare(text.TextString, PLACEHOLDER1, true))
				{
					text.Visible = true;
				}
				else if (0 == string.Compare(text.TextString, PLACEHOLDER2, true))
				{
					text.Visible = false;
				}
			}
		}

		/// <summary>
		/// attDef must be non-null, because its Tag is read before RotateDBText's null check.
		/// Definitions with other tags, such as the middle tag, are left alone.
		/// </summary>
		public void RotateAttributeDefinition(AttributeDefinition attDef, Vector3d viewDirection)
		{
			if(0 != string.Compare(attDef.Tag, ReferenceDimensionInfo.UpAttDefTag, true))
			{
				return;
			}
			this.RotateDBText(attDef, viewDirection);
		}

        /// <summary>
        /// Items reading up or down get 1.6, and all others get 1.2. The result depends on
        /// Direction and the view, not on the shape.
        /// </summary>
        public double GetScaleUpFactor(Vector3d viewDirection)
        {
            double scale = 1.0;
            if (this.IsUp(this.Direction, viewDirection) || this.IsDown(this.Direction, viewDirection))
            {
                scale = 1.6;
            }
            else
            {
                scale = 1.2;
            }
            return scale;
        }

		/// <summary>
		/// N/S items get a quarter or three-quarter turn depending on the view, and E/W items get
		/// zero or half a turn. Up and down items get an odd multiple of π/4: for example, view
		/// (1,-1,1) gives π/4 and (-1,-1,1) gives 7π/4. Route items that are neither up nor down,
		/// and unmatched views, give 0.
		/// </summary>
		public double GetRotatedAngleForResize(Vector3d viewDirection)
		{
			double angle = 0;
			if(this.Direction == ReferenceDimensionComponent.RFDirection.N || this.Direction == ReferenceDimensionComponent.RFDirection.S)
			{
				if(viewDirection == new Vector3d(-1.0, -1.0, 1.0) || viewDirection == new Vector3d(-1.0, 1.0, 1.0))
				{
					angle = Math.PI*3/2;
				}
				else
				{
					angle = Math.PI*1/2;
				}
			}
			else if(this.Direction == ReferenceDimensionComponent.RFDirection.E || this.Direction == ReferenceDimensionComponent.RFDirection.W)
			{
				if(viewDirection == new Vector3d(-1.0, 1.0, 1.0) || viewDirection == new Vector3d(1.0, 1.0, 1.0))
				{
					angle = Math.PI;
				}
				else
				{
					angle = 0;
				}
			}
			else if(this.IsUp(this.Direction, viewDirection) || this.IsDown(this.Direction, viewDirection))
			{
				if(viewDirection == new Vector3d(-1.0, -1.0, 1.0))
				{
					angle = Math.PI*3.5/2;
				}
				else if(viewDirection == new Vector3d(1.0, -1.0, 1.0))
				{
					angle = Math.PI*0.5/2;
				}
				else if(viewDirection == new Vector3d(-1.0, 1.0, 1.0))
				{
					angle = Math.PI*2.5/2;
				}
				else if(viewDirection == new Vector3d(1.0, 1.0, 1.0))
				{
					angle = Math.PI*1.5/2;
				}
			}
			return angle;
		}

		/// <summary>
		/// Down is tested first and gives +0.1; up gives -0.1; triangles use a per-view table.
		/// Other items shift by 0.05: angles within a quarter turn of up, (0, π/2) or (3π/2, 2π),
		/// move -0.05, and all others move +0.05, including exactly 0, π/2 and 3π/2.
		/// </summary>
		public double GetTextMoveHorizontalDistance(Vector3d viewDirection)
		{
			double distance = 0;
			if(this.IsDown(this.Direction, viewDirection))
			{
				distance = 0.1;
			}
			else if(this.IsUp(this.Direction, viewDirection))
			{
				distance = -0.1;
			}
			else if(AnnotationRound.Triangle == this.AnnoRoundType)
			{
				distance = this.GetTriangleTextMoveHorizontalDistance(viewDirection);
			}
			else
			{
				double angle = this.GetAngleBetweenRefItemDirectionWithUp(viewDirection);
				if((angle > 0 && angle < Math.PI/2) || (angle > Math.PI*3/2 && angle < Math.PI*2))
				{
					distance = -0.05;
				}
				else
				{
					distance = 0.05;
				}
			}
			return distance;
		}

		/// <summary>
		/// In each of the four exact views, one compass direction gets -0.2, its opposite +0.2, and
		/// the other two plus or minus 0.1. For example, view (-1,-1,1) gives E -0.2, W 0.2, N 0.1
		/// and S -0.1. Route, UP, DOWN and any other view return 0.
		/// </summary>
		public double GetTriangleTextMoveHorizontalDistance(Vector3d viewDirection)
		{
			double distance = 0;
			double move = 0.1;
			if(viewDirection == new Vector3d(-1.0, -1.0, 1.0))
			{
				if(this.Direction == ReferenceDimensionComponent.RFDirection.E)
				{
					distance = -2*move;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.W)
				{
					distance = 2*move;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.N)
				{
					distance = move;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.S)
				{
					distance = -move;
				}
			}
			else if(viewDirection == new Vector3d(1.0, -1.0, 1.0))
			{
				if(this.Direction == ReferenceDimensionComponent.RFDirection.N)
				{
					distance = -2*move;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.S)
				{
					distance = 2*move;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.W)
				{
					distance = move;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.E)
				{
					distance = -move;
				}
			}
			else if(viewDirection == new Vector3d(-1.0, 1.0, 1.0))
			{
				if(this.Direction == ReferenceDimensionComponent.RFDirection.S)
				{
					distance = -2*move;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.N)
				{
					distance = 2*move;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.E)
				{
					distance = move;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.W)
				{
					distance = -move;
				}
			}
			else if(viewDirection == new Vector3d(1.0, 1.0, 1.0))
			{
				if(this.Direction == ReferenceDimensionComponent.RFDirection.W)
				{
					distance = -2*move;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.E)
				{
					distance = 2*move;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.S)
				{
					distance = move;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.N)
				{
					distance = -move;
				}
			}
			return distance;
		}

		/// <summary>
		/// Adjusts a caller-supplied distance by multiples of TextHeightInAnnoBlock, so that height
		/// must be set first. Up with a nonzero dDistance subtracts 1.5 heights. Down gives 2.5
		/// heights when dDistance is zero, and otherwise adds one height.
		/// </summary>
		public double GetTriangleTextMoveVerticalDisance(Vector3d viewDirection, double dDistance)
		{
			double distance = dDistance;
            double val = this.TextHeightInAnnoBlock * 1.5;
			if(this.IsUp(this.Direction, viewDirection) && !Util.FuzzyZero(dDistance))
			{
				distance = dDistance - val;
				return distance;
			}
			else if(this.IsDown(this.Direction, viewDirection))
			{
				if(Util.FuzzyZero(dDistance))
				{
					distance = this.TextHeightInAnnoBlock * 2.5;
				}
				else
				{
					distance = dDistance + this.TextHeightInAnnoBlock;
				}
				return distance;
			}
			// In each exact view, one direction mirrors dDistance and adds 1.5 heights, its
			// opposite subtracts 1.5 heights, a third only mirrors, and the fourth keeps
			// dDistance. For example, with height 2, dDistance 4 and view (-1,-1,1): S gives -4 +
			// 3 = -1, N gives 1, E gives -4, and W stays 4. An up item with zero dDistance also
			// falls through to here and, matching no row, returns it unchanged.
			if(viewDirection == new Vector3d(-1.0, -1.0, 1.0))
			{
				if(this.Direction == ReferenceDimensionComponent.RFDirection.S)
				{
					distance = -dDistance;
					distance += val;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.N)
				{
					distance = distance - val;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.E)
				{
					distance = -dDistance;
				}
			}
			else if(viewDirection == new Vector3d(1.0, -1.0, 1.0))
			{
				if(this.Direction == ReferenceDimensionComponent.RFDirection.E)
				{
					distance = -dDistance;
					distance += val;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.W)
				{
					distance = distance - val;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.N)
				{
					distance = -dDistance;
				}
			}
			else if(viewDirection == new Vector3d(-1.0, 1.0, 1.0))
			{
				if(this.Direction == ReferenceDimensionComponent.RFDirection.W)
				{
					distance = -dDistance;
					distance += val;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.E)
				{
					distance = distance - val;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.S)
				{
					distance = -dDistance;
				}
			}
			else if(viewDirection == new Vector3d(1.0, 1.0, 1.0))
			{
				if(this.Direction == ReferenceDimensionComponent.RFDirection.N)
				{
					distance = -dDistance;
					distance += val;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.S)
				{
					distance = distance - val;
				}
				else if(this.Direction == ReferenceDimensionComponent.RFDirection.W)
				{
					distance = -dDistance;
				}
			}
			return distance;
		}

		/// <summary>
		/// Only sideways items are scaled: 0.8 when the enclosure is not flipped, and 0.9 when
		/// GetEnclosureRotationAngle returns π. AnnoRoundType therefore affects the result through
		/// that call. Up and down items keep 1.0.
		/// </summary>
		public double GetTextMoveVerticalScale(Vector3d viewDirection)
		{
			double scale = 1.0;
			if(!this.IsUp(this.Direction, viewDirection) && !this.IsDown(this.Direction, viewDirection))
			{
				double angle = this.GetEnclosureRotationAngle(viewDirection);
				if(Util.FuzzyZero(angle))
				{
					scale = 0.8;
				}
				else
				{
					scale = 0.9;
				}

			}
			return scale;
		}
    }
}
