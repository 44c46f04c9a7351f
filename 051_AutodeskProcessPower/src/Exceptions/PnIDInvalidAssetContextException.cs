/*
 * Three item exceptions about assets: an invalid asset context on a line, a point not touching an
 * asset, and an asset with too many lines. Each derives from PnIDItemException, so the item id and
 * message live in that base. The extra data sits in private fields that read-only properties
 * expose.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnIDObjects;

namespace Autodesk.ProcessPower.Exceptions
{
    public partial class PnIDInvalidAssetContextException : PnIDItemException
    {
        #region MemberVariables

        /// <summary>
        /// -1 and AssetContext.Undefined are what LineId and InvalidAssetContext report until a
        /// constructor assigns the fields.
        /// </summary>
        private int mLineId = -1;
        private AssetContext mInvalidAssetContext = AssetContext.Undefined;
        #endregion

        #region Methods

        public int LineId
        {
            get { return mLineId; }
        }

        public AssetContext InvalidAssetContext
        {
            get { return mInvalidAssetContext; }
        }

        #endregion
    }

    public partial class PnIDPointNotTouchingAssetException : PnIDItemException
    {
        #region MemberVariables

        private Point3d mPoint;

        #endregion

        #region Methods

        public Point3d Point
        {
            get { return mPoint; }
        }

        #endregion
    }

    public class PnIDTooManyLinesFoundForAssetException : PnIDItemException
    {
        #region Constructors

        /// <summary>
        /// assetId and message go to the base, so assetId is read back through ItemId.
        /// </summary>
        public PnIDTooManyLinesFoundForAssetException(int assetId, ObjectIdCollection lineIds, string message) :
            base(assetId, message)
        {
            // The collection reference is stored as passed, not copied, so later changes by the
            // caller show through LineIds; a null argument makes LineIds null.
            mLineIds = lineIds;
        }


        #endregion

        #region MemberVariables

        private ObjectIdCollection mLineIds;

        #endregion

        #region Methods
        public ObjectIdCollection LineIds
        {
            get { return mLineIds; }
        }

        #endregion
    }
}
