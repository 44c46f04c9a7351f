/*
 * Exceptions for line group operations that fail with a native data links status. The base keeps
 * the message, an optional line id and the status. Subclasses build their message from the ids,
 * and the add-to-group case also records the group id.
 */
using System;
using Autodesk.ProcessPower.PnIDObjects;

namespace Autodesk.ProcessPower.Exceptions
{
    public class PnIDLineGroupManagerException : PnIDException
    {
        #region Constructors

        public PnIDLineGroupManagerException(int lineId, string message, _EPpDataLinksStatus errorStatus) : 
            base(message)
        {
            mLineId = lineId;
            mErrorStatus = errorStatus;
        }

        public PnIDLineGroupManagerException(string message, _EPpDataLinksStatus errorStatus) :
            base(message)
        {
            mErrorStatus = errorStatus;
        }

        #endregion

        #region MemberVariables

        private int mLineId;
        private _EPpDataLinksStatus mErrorStatus;

        #endregion

        #region Methods

        public int LineId
        {
            get { return mLineId; }
        }


        /// <summary>
        /// The status returned by the native data links call, kept so handlers can branch on the
        /// cause rather than parse the message.
        /// </summary>
        public _EPpDataLinksStatus ErrorStatus
        {
            get { return mErrorStatus; }
        }

        #endregion
    }

    public class PnIDLineGroupManagerFailedGetGroupTypeException : PnIDLineGroupManagerException
    {
        #region Constructors

        public PnIDLineGroupManagerFailedGetGroupTypeException(int lineId, _EPpDataLinksStatus errorStatus) :
            base(lineId, String.Format("Failed to get group type of line '{0}'", lineId), errorStatus)
        {
        }

        #endregion
    }

    public partial class PnIDLineGroupManagerFailedCreateGroupException : PnIDLineGroupManagerException
    {
        #region Methods

        public GroupType GroupType
        {
            get { return mGroupType; }
        }

        #endregion

        #region Member variables

        private GroupType mGroupType;

        #endregion
    }

    public class PnIDLineGroupManagerFailedAddLineToGroupException : PnIDLineGroupManagerException
    {
        #region Constructors

        public PnIDLineGroupManagerFailedAddLineToGroupException(int lineId, int groupId, _EPpDataLinksStatus errorStatus) :
            base(lineId, String.Format("Failed to add line '{0}' to group '{1}'", lineId, groupId), errorStatus)
        {
            mGroupId = groupId;
        }

        #endregion

        #region MemberVariables

        /// <summary>
        /// -1 is only the initializer; the constructor replaces it.
        /// </summary>
        private int mGroupId = -1;

        #endregion
        #region Methods

        public int GroupId
        {
            get { return mGroupId; }
        }
        #endregion
    }
}
