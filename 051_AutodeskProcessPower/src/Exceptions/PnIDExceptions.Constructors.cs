/*
 * Each constructor formats an English message from its arguments and passes it to the base
 * constructor. The first three also pass the id of the item or asset involved, and the group
 * failure passes its error status. The arguments that are not part of the base call are kept in
 * fields.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnIDObjects;

namespace Autodesk.ProcessPower.Exceptions
{
    // The constructors of the partial exceptions, setting the fields their other halves read.

    public partial class PnIDFailedGetRelationshipException
    {
        /// <summary>
        /// Example: itemId 42 and tableName "Pipe" give "Failed to get relationship 'Pipe' of item
        /// '42'". The status is stored but does not appear in the text.
        /// </summary>
        public PnIDFailedGetRelationshipException(int itemId, string tableName, _EPpDataLinksStatus errorStatus) :
            base(itemId, String.Format("Failed to get relationship '{0}' of item '{1}'", tableName, itemId))
        {
            mTableName = tableName;
            mErrorStatus = errorStatus;
        }
    }

    public partial class PnIDInvalidAssetContextException
    {
        /// <summary>
        /// The context is formatted in its string form, and the asset id appears both as the base
        /// id and in the text.
        /// </summary>
        public PnIDInvalidAssetContextException(int assetId, int lineId, AssetContext invalidAssetContext) :
            base(assetId, String.Format("Invalid asset context '{0}' of line '{1}' on asset '{2}'", invalidAssetContext, lineId, assetId))
        {
            mLineId = lineId;
            mInvalidAssetContext = invalidAssetContext;
        }
    }

    public partial class PnIDPointNotTouchingAssetException
    {
        /// <summary>
        /// The point appears in the message as Point3d's own string form.
        /// </summary>
        public PnIDPointNotTouchingAssetException(int assetId, Point3d point) :
            base(assetId, String.Format("Point '{0}' does not touch asset '{1}'", point, assetId))
        {
            mPoint = point;
        }
    }

    public partial class PnIDLineGroupManagerFailedCreateGroupException
    {
        /// <summary>
        /// Unlike the others, the status goes to the base constructor instead of a field, and no
        /// item id is passed.
        /// </summary>
        public PnIDLineGroupManagerFailedCreateGroupException(GroupType groupType, _EPpDataLinksStatus errorStatus) :
            base(String.Format("Failed to create group of type '{0}'", groupType), errorStatus)
        {
            mGroupType = groupType;
        }
    }
}
