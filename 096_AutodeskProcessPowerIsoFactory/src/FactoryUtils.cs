using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using System;
using System.Linq;
using Property = Autodesk.AutoCAD.DatabaseServices.Property;

namespace Autodesk.ProcessPower.Iso.Factory
{
    public static class FactoryUtils
    {
        const double OperatorRepresentationThresholdAngle = Math.PI / 18d; //10degs

        const string DIRECTION = "DIRECTION";  // Info required for operator repr and clump labels.

        ///////
        /// <summary>
        /// Calculate the direction for the spindle symbol based on the model
        /// </summary>
        /// <param name="fitting">Data object for this fitting</param>
        /// <param name="vecSpindle">Current direction for spindle symbol</param>
        /// <param name="vecPrimary">Current direction for primary symbol</param>
        /// <param name="config">Config service object</param>
        /// <param name="db">Database containing the drawing for validating some parameters</param>
        /// <returns>Normal vector for the ocs of the spindle direction</returns>
        public static Vector3d CalculateSpindleRepDirection(
            Fitting fitting, Vector3d vecSpindle, Vector3d vecPrimary, ConfigService config, Database db)
        {
            var vecSpindleRep = vecSpindle;
            var vecPrimaryRep = vecPrimary;
            var direction = config.Settings.View.Direction;

            // Get the angle from the spindle to the current primary direction, if angle is not enough, 
            // spindleRep might suffer an infinite rotation exception. 

            var angle = vecSpindleRep.GetAngleTo(vecPrimaryRep); // [0,PI]
            var angleRotation = 0.0;
            var spindleViewAngle = vecSpindleRep.GetAngleTo(direction);

            // A spindle within 10 degrees of the view direction, either way along it, would draw
            // as a point, so it is turned about the axis normal to primary and spindle.
            if (spindleViewAngle < OperatorRepresentationThresholdAngle ||
                spindleViewAngle > (Math.PI - OperatorRepresentationThresholdAngle))
            {
                // Wide angles are pulled 10 degrees back toward primary and narrow ones pushed 10
                // degrees away; for example 90 degrees becomes 80 and 15 becomes 25.
                if (angle >= Math.PI / 8)// 22.5 degrees, half an entire cuadrant
                {
                    angleRotation = angle - OperatorRepresentationThresholdAngle;
                }
                else
                {
                    angleRotation = angle + OperatorRepresentationThresholdAngle;
                }
                // The axis is zero when spindle and primary are parallel, which is the rotation
                // failure the threshold guards against.
                vecSpindleRep = vecPrimaryRep.RotateBy(angleRotation, vecPrimaryRep.CrossProduct(vecSpindleRep));
                // The reduced angle is carried into the second check so it rotates from the
                // adjusted spindle rather than the model one.
                angle = angleRotation;
            }
            // Check how close the spindleRep is to its projection on the plane normal.

            var coordSystem = Util.GetCoordinateSystem(fitting, new Vector3d(0, 0, 0), null);

            // The plane normal is perpendicular to both the view direction and the fitting X axis.
            var plann = new Plane(Point3d.Origin, direction.CrossProduct(coordSystem.Xaxis));
            var newSpindleDir = vecSpindleRep.OrthoProjectTo(plann.Normal);
            plann.Dispose();

            spindleViewAngle = vecSpindleRep.GetAngleTo(newSpindleDir);

            // A spindle within 20 degrees of its projection is moved by 20 degrees away from or
            // toward primary, using the same 22.5 degree split as above.
            if (spindleViewAngle < (Math.PI / 9)) //20 degrees
            {
                double angleR = 0.0;
                if (angle >= Math.PI / 8)//22.5 degrees
                {
                    angleR = (angle - (Math.PI / 9));
                }
                else
                {
                    angleR = (angle + (Math.PI / 9));
                }
                vecSpindleRep = vecPrimaryRep.RotateBy(angleR, vecPrimaryRep.CrossProduct(vecSpindleRep));
            }
            // Always normalised, so callers get a unit vector whatever rotations were applied.
            vecSpindleRep = vecSpindleRep.GetNormal();
            return vecSpindleRep;
        }

        ///////
        /// <summary>
        /// Method used to get one of the six basic directions from a vector
        /// </summary>
        /// <param name="vec">The vector that instructs how the symbol should be oriented</param>
        /// <returns>Vector containing a basic direction fot the operator</returns>
        public static Vector3d GetPrimaryDirectionFromOrientation(Vector3d vec)
        {
            Vector3d vector3d = Vector3d.XAxis;
            double absX = Math.Abs(vec.X);
            double absY = Math.Abs(vec.Y);
            double absZ = Math.Abs(vec.Z);

            // Ties go to Z first, then Y, so (1,1,0) gives the Y axis and (1,1,1) the Z axis.
            if (absZ >= Math.Max(absY, absX))
            {
                vector3d = vec.Z > 0 ? Vector3d.ZAxis : -Vector3d.ZAxis;
            }
            else if (absY >= Math.Max(absX, absZ))
            {
                vector3d = vec.Y > 0 ? Vector3d.YAxis : -Vector3d.YAxis;
            }
            else if (absX >= Math.Max(absY, absZ))
            {
                // A zero-length vector takes the Z branch with a non-positive Z and so returns the
                // negative Z axis; the X axis default is never reached.
                vector3d = vec.X > 0 ? Vector3d.XAxis : -Vector3d.XAxis;
            }
            return vector3d;
        }

        /// <summary>
        /// Returns false and leaves rfInfo untouched when the component is not a reference
        /// dimension.
        /// </summary>
        public static bool SetReferenceDimensionInfo(Component component, ReferenceDimensionInfo rfInfo)
        {
            var refComponent = component as ReferenceDimensionComponent;
            bool ret = false;
            if (refComponent != null)
            {
                rfInfo.RefComponent = component;
                rfInfo.IsReferenceDimensiion = true;
                rfInfo.Direction = refComponent.Direction;

                // Must run after Direction is copied, since it only acts on the Vector mode and
                // may downgrade it.
                SetDirectionFromReferenceItemPoints(refComponent, rfInfo);
               
                string text = refComponent.Text;
                AnnotationRound annoContainer = rfInfo.GetAnnotationContainerType(refComponent.Message, text);
                rfInfo.AnnoRoundType = annoContainer;
                if (!string.IsNullOrEmpty(text))
                {
                    // Each dollar sign becomes an MText paragraph break, so one text value can
                    // hold several lines.
                    text = text.Replace("$", @"\P");
                    rfInfo.AttributeMap = SetAttributeDictionary(annoContainer, refComponent.Message, text);
                }
                rfInfo.CLText = refComponent.CLText;
                ret = true;
            }
            return ret;
        }
      
        private static void SetDirectionFromReferenceItemPoints(ReferenceDimensionComponent refDimensionComp, ReferenceDimensionInfo rfInfo)
        {
            if (refDimensionComp == null || rfInfo == null)
            {
                return;
            }
            if (rfInfo.Direction == ReferenceDimensionComponent.RFDirection.Vector)
            {
                var startP = (Point3d)refDimensionComp.RefDirectionStart;
                var endP = (Point3d)refDimensionComp.RefDirectionEnd;
                rfInfo.ReferenceItemDirection = startP.GetVectorTo(endP);
                // Equal start and end points give no usable direction, so the automatic mode is
                // used instead.
                if (rfInfo.ReferenceItemDirection.IsZeroLength())
                {
                    rfInfo.Direction = ReferenceDimensionComponent.RFDirection.Auto;
                }
            }
        }

        private static AttributeDictionary SetAttributeDictionary(AnnotationRound annoContainer, string strMsg, string strText)
        {
            AttributeDictionary attributeMap = new AttributeDictionary();
            // Flat containers store the text under the M attribute key; every other container type
            // uses U.
            if(AnnotationRound.Flat == annoContainer)
                attributeMap.Add("M", strText);
            else
                attributeMap.Add("U", strText);

            return attributeMap;
        }
    }
}
