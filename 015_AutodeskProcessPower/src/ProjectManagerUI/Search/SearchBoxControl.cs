using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ProjectManagerUI.Search
{
    /// <summary>
    /// The search box of the vault dialogs (frmVaultAttachReferences): a text box and a search/clear button. Typing
    /// shows the matching history in the presenter's history list; Enter or the button searches (the presenter shows
    /// the result and the text joins the history); the button in its clear state, or Escape, ends the search.
    /// </summary>
    public class SearchBoxControl : UserControl, ISearchableControl
    {
        internal TextBox m_TextBoxSearch;
        private readonly Button m_btnSearch;
        private readonly List<string> m_history = new List<string>();
        private SearchBoxControlStatus m_status = SearchBoxControlStatus.Search;

        public SearchBoxControl()
        {
            m_TextBoxSearch = new TextBox { BorderStyle = BorderStyle.None, Dock = DockStyle.Fill };
            m_btnSearch = new Button { Dock = DockStyle.Right, Width = 22, FlatStyle = FlatStyle.Flat, Text = "?" };
            m_btnSearch.FlatAppearance.BorderSize = 0;
            Controls.Add(m_TextBoxSearch);
            Controls.Add(m_btnSearch);
            m_TextBoxSearch.TextChanged += (s, e) => ShowHistory();
            m_TextBoxSearch.KeyDown += TextBoxSearch_KeyDown;
            m_btnSearch.Click += (s, e) =>
            {
                if (m_status == SearchBoxControlStatus.Clear)
                    ExitEntrySearchText();
                else
                    Search(m_TextBoxSearch.Text);
            };
        }

        public ISearchResultPresenter SearchResultPresenter { get; set; }
        public bool IsSearching { get; set; }
        public Color DarkThemeBackColor { get; set; }
        public Color DarkThemeForeColor { get; set; }
        public Color LightThemeBackColor { get; set; }
        public Color LightThemeForeColor { get; set; }

        /// <summary>
        /// The pattern a search text stands for, as the project manager's own search reads it: "*" matches any run
        /// of characters (a text with "*" is anchored at its ends), "#" one digit, the rest literally, case ignored.
        /// </summary>
        public static Regex MakePattern(string searchText)
        {
            string text = Regex.Escape(searchText ?? string.Empty).Replace(@"\*", "*");
            StringBuilder pattern = new StringBuilder();
            if (text.Contains("*"))
            {
                string[] tokens = text.Split('*');
                for (int i = 0; i < tokens.Length; i++)
                {
                    if (string.IsNullOrEmpty(tokens[i]))
                        continue;
                    if (i == 0)
                        pattern.Append("^" + tokens[i]);
                    else if (i == tokens.Length - 1)
                        pattern.Append("(.*?)" + tokens[i] + "$");
                    else
                        pattern.Append("(.*?)" + tokens[i]);
                }
            }
            else
            {
                pattern.Append(text);
            }
            return new Regex(pattern.ToString().Replace("#", "d"), RegexOptions.IgnoreCase);
        }

        public void Search(string searchText)
        {
            if (string.IsNullOrEmpty(searchText) || searchText.Trim().Length == 0)
            {
                ExitEntrySearchText();
                return;
            }
            if (m_TextBoxSearch.Text != searchText)
                m_TextBoxSearch.Text = searchText;
            m_history.Remove(searchText);
            m_history.Insert(0, searchText);
            IsSearching = true;
            m_status = SearchBoxControlStatus.Clear;
            if (SearchResultPresenter != null)
            {
                SearchResultPresenter.MakeHistoryListInvisble();
                SearchResultPresenter.ShowResult(MakePattern(searchText));
                SearchResultPresenter.FocusOnResultView();
            }
        }

        /// <summary>Ends the search: the box is emptied and the presenter's result view gives way to the full view.</summary>
        public void ExitEntrySearchText()
        {
            IsSearching = false;
            m_status = SearchBoxControlStatus.Search;
            m_TextBoxSearch.Text = string.Empty;
            if (SearchResultPresenter != null)
            {
                SearchResultPresenter.MakeHistoryListInvisble();
                SearchResultPresenter.ClearSearchHistory();
                SearchResultPresenter.MakeResultViewInvisble();
            }
        }

        /// <summary>Takes the palette theme's colours (the current one when theme is null).</summary>
        public void SyncTheme(Autodesk.Windows.Palettes.PaletteTheme theme)
        {
            if (theme == null)
                theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
            bool dark = theme != null && theme.IsDark;
            BackColor = dark ? DarkThemeBackColor : LightThemeBackColor;
            ForeColor = dark ? DarkThemeForeColor : LightThemeForeColor;
            m_TextBoxSearch.BackColor = BackColor;
            m_TextBoxSearch.ForeColor = ForeColor;
            SearchResultPresenter?.SyncHistoryListTheme(BackColor, ForeColor);
        }

        public void HippiScaleControls()
        {
            double scale = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
            m_btnSearch.Width = Convert.ToInt32(22 * scale);
        }

        private void ShowHistory()
        {
            if (SearchResultPresenter == null || IsSearching)
                return;
            if (m_TextBoxSearch.Text.Length == 0)
            {
                SearchResultPresenter.MakeHistoryListInvisble();
                return;
            }
            SearchResultPresenter.AddSearchHistory(m_history, m_TextBoxSearch.Text);
            SearchResultPresenter.MakeHistoryListVisble();
        }

        private void TextBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                Search(m_TextBoxSearch.Text);
                e.Handled = true;
            }
        }
    }
}
