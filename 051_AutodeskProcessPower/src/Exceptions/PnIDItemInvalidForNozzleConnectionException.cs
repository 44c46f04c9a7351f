/*
 * Item exceptions for nozzle placement and line splitting. The nozzle exceptions only build a
 * fixed message around the item id. The split exceptions also keep the point where the split was
 * tried and expose it as Point. The two split failures differ only in their message, so a handler
 * that needs the point can catch PnIDSplitLineException for both.
 */
using System;

namespace Autodesk.ProcessPower.Exceptions
{
    public class PnIDItemInvalidForNozzleConnectionException : PnIDItemException
    {
        #region Constructors

        /// <summary>
        /// Item 7 gives "A nozzle cannot be placed on a schematic line or a non-engineering item
        /// '7' .", space before the period included.
        /// </summary>
        public PnIDItemInvalidForNozzleConnectionException(int itemId) : base(itemId, 
            String.Format("A nozzle cannot be placed on a schematic line or a non-engineering item '{0}' .", itemId))
        {
        }

        #endregion
    }

    public class PnIDItemNotOfTypeNozzleException : PnIDItemException
    {
        #region Constructors

        /// <summary>
        /// Item 7 gives "The item '7' is not a nozzle.".
        /// </summary>
        public PnIDItemNotOfTypeNozzleException(int itemId) : base(itemId,
            String.Format("The item '{0}' is not a nozzle.", itemId))
        {
        }

        #endregion
    }

    public class PnIDSplitLineException : PnIDItemException
    {
        #region Constructors

        /// <summary>
        /// lineId becomes the base ItemId; Point3d is a struct, so the point is copied by value.
        /// </summary>
        public PnIDSplitLineException(int lineId, Autodesk.AutoCAD.Geometry.Point3d splitPoint, string message) : base(lineId, message)
        {
            mSplitPoint = splitPoint;
        }

        #endregion

        #region MemberVariables

        private Autodesk.AutoCAD.Geometry.Point3d mSplitPoint;

        #endregion

        #region Methods

        public Autodesk.AutoCAD.Geometry.Point3d Point
        {
            get { return mSplitPoint; }
        }

        #endregion
    }

    public class PnIDFailedSplitLineAtStartOrEndPointException : PnIDSplitLineException
    {
        #region Constructors

        public PnIDFailedSplitLineAtStartOrEndPointException(int lineId, Autodesk.AutoCAD.Geometry.Point3d splitPoint) :
            base(lineId, splitPoint, String.Format("Cannot split the line '{0}' at the start- or endpoint.", lineId))
        {
        }

        #endregion
    }

    public class PnIDFailedSplitLineAtGapException : PnIDSplitLineException
    {
        #region Constructors

        public PnIDFailedSplitLineAtGapException(int lineId, Autodesk.AutoCAD.Geometry.Point3d splitPoint) :
            base(lineId, splitPoint, String.Format("Cannot split the line '{0}' at a gap.", lineId))
        {
        }

        #endregion
    }
}
