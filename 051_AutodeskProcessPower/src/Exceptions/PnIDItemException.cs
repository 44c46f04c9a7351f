/*
 * Exception base for failures tied to one item id, plus two subclasses. One is a failed
 * relationship lookup, which adds a table name and a data links status. The other is a database
 * object missing for a cache entry. Both constructors store the id, and ItemId reads it back.
 */
using System;

namespace Autodesk.ProcessPower.Exceptions
{
    public class PnIDItemException : PnIDException
    {
        #region Constructors

        public PnIDItemException (int itemId, string message) : base(message)
        {
            mItemId = itemId;
        }

        /// <summary>
        /// Without a message, the text is built from the id: 42 gives "Invalid item '42'".
        /// </summary>
        public PnIDItemException(int itemId) : base(String.Format("Invalid item '{0}'", itemId))
        {
            mItemId = itemId;
        }

        #endregion

        #region MemberVariables

        /// <summary>
        /// -1 is only the initializer; both constructors overwrite it.
        /// </summary>
        private int mItemId = -1;

        #endregion
        #region Methods

        public int ItemId
        {
            get { return mItemId; }
        }

        #endregion
    }

    public partial class PnIDFailedGetRelationshipException : PnIDItemException
    {
        #region MemberVariables

        private string mTableName;
        private _EPpDataLinksStatus mErrorStatus;

        #endregion

        #region Methods

        public string TableName
        {
            get { return mTableName; }
        }

        public _EPpDataLinksStatus ErrorStatus
        {
            get { return mErrorStatus; }
        }

        #endregion
    }

    public class PnIDDatabaseObjectNotFoundForDataCacheEntryException : PnIDItemException
    {
        #region Constructors

        /// <summary>
        /// Item 12 gives "Associated database object not found for data cache entry '12'".
        /// </summary>
        public PnIDDatabaseObjectNotFoundForDataCacheEntryException(int itemId) :
            base(itemId, String.Format("Associated database object not found for data cache entry '{0}'", itemId))
        {
        }

        #endregion
    }
}
