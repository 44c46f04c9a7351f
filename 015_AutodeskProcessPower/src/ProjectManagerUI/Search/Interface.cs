/*
 * Contracts for the search UI: a control that searches on plain text, a presenter that shows
 * matches and manages a history list, and a helper with a largely matching set of methods.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;

namespace Autodesk.ProcessPower.ProjectManagerUI.Search
{
    public interface ISearchableControl
    {
        /// <summary>
        /// Takes raw text, while the presenter and helper work with a Regex pattern.
        /// </summary>
        void Search(string searchText);
    }

    public interface ISearchResultPresenter
    {
        void ShowResult(Regex searchPattern);
        void MakeResultViewInvisble();
        void MakeHistoryListVisble();
        void MakeHistoryListInvisble();
        void AddSearchHistory(IEnumerable<string> history, string searchText);
        void ClearSearchHistory();
        void SaveResultView();
        void LoadResultView();
        void FocusOnResultView();
        /// <summary>
        /// Passes both colors so the history list can follow the surrounding theme.
        /// </summary>
        void SyncHistoryListTheme(Color BackColor, Color ForeColor);
    }

    public interface ISearchResultHelper
    {
        void SaveResultView();
        void LoadResultView();
        void MakeResultViewInvisble();
        void MakeHistoryListVisble();
        void MakeHistoryListInvisble();
        void ClearSearchHistory();
        void FocusOnResultView();
        void AddSearchHistory(IEnumerable<string> history, string searchText);
        void SearchAndShowDrawings(Regex searchPattern);
    }

    /// <summary>
    /// The two states of the search box: ready to search, or ready to clear.
    /// </summary>
    public enum SearchBoxControlStatus
    {
        Search,
        Clear
    }
}
