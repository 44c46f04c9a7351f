/*
 * Holds a drawing's identifier string, its work-history text and a last-modified time as a mutable
 * record whose setters accept any value without checks.
 */
using System;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class DrawingHistoryHelper
    {
        private string m_sDrawingGuid;
        private string m_sDrawingWorkHistory;
        /// <summary>
        /// Stays default(DateTime), which is DateTime.MinValue, when the two-argument constructor
        /// is used and the property is never set.
        /// </summary>
        private DateTime m_timeLastModified;

        /// <summary>
        /// Stores null or empty strings as given; the modification time keeps its default.
        /// </summary>
        public DrawingHistoryHelper(string sDrawingGuid, string sDrawingWorkHistory)
        {
            m_sDrawingGuid = sDrawingGuid;
            m_sDrawingWorkHistory = sDrawingWorkHistory;
        }

        public DrawingHistoryHelper(string sDrawingGuid, string sDrawingWorkHistory, DateTime timeLastModified)
        {
            m_sDrawingGuid = sDrawingGuid;
            m_sDrawingWorkHistory = sDrawingWorkHistory;
            m_timeLastModified = timeLastModified;
        }

        public string DrawingGuid
        {
            get { return m_sDrawingGuid; }
            set { m_sDrawingGuid = value; }
        }

        public string DrawingWorkHistory
        {
            get { return m_sDrawingWorkHistory; }
            set { m_sDrawingWorkHistory = value; }
        }

        /// <summary>
        /// Returns the value exactly as stored, with its DateTimeKind unchanged.
        /// </summary>
        public DateTime LastModifiedTime
        {
            get { return m_timeLastModified; }
            set { m_timeLastModified = value; }
        }
    }
}
