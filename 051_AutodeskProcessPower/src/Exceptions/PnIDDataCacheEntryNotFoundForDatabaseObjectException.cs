/*
 * Exception for a database object that has no data cache entry, exposing an ObjectId property read
 * from a private field.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Exceptions
{
    public class PnIDDataCacheEntryNotFoundForDatabaseObjectException : PnIDException
    {
        #region Methods

        public ObjectId ObjectId
        {
            get { return mObjectId; }
        }

        #endregion

        #region MemberVariables

        /// <summary>
        /// ObjectId.Null is the value ObjectId reports unless the field is assigned.
        /// </summary>
        private ObjectId mObjectId = ObjectId.Null;

        #endregion
    }
}
