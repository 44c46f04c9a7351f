using System.Windows.Forms;

using SCG = System.Collections.Generic;

namespace Autodesk.ProcessPower.ProjectManagerUI.Search
{
    // Class used to display both history item and seperate item in a history list
    // if 'IsSeperate' is true, the history contains no content, and will be used to draw a seperate line.
    internal class SearchHistoryItem
    {
        public string HistoryName { get; private set; }
        public bool IsSeperate { get; private set; }

        /// <summary>
        /// When isSeperate is true, historyName is drawn as a caption beside the divider line
        /// rather than as a searchable entry.
        /// </summary>
        public SearchHistoryItem(string historyName, bool isSeperate)
        {
            HistoryName = historyName;
            IsSeperate = isSeperate;
        }

        private SearchHistoryItem()
        {
        }

        public override bool Equals(object other)
        {
            if (other is not null and SearchHistoryItem shItem)
            {
                return string.Compare(HistoryName, shItem.HistoryName, System.StringComparison.Ordinal) == 0 &&
                       IsSeperate == shItem.IsSeperate;
            }
            return false;
        }

        /// <summary>
        /// Hashing uses the name only, which agrees with Equals. A null name throws here.
        /// </summary>
        public override int GetHashCode()
        {
            return HistoryName.GetHashCode();
        }

        public override string ToString()
        {
            return HistoryName;
        }
    }
}
