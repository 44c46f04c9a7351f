/*
 * Lets the user choose which branch legend symbols are used, and in what priority order, by
 * editing a comma-separated symbol list held in the dialog's text box. On load, that text is
 * parsed into symbols and a row is built for every legend symbol of the current spec, with the
 * listed ones checked. The checked rows are then moved to the top in the order the text gave them.
 * RefreshPriority numbers the checked rows in grid order and rewrites the text; it runs after each
 * checkbox change and each move up or down. OK and Apply both send the resulting text through the
 * SnCManager as a MultiBranchBaseCellChanged event, and OK also closes the dialog.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using System.Collections.Specialized;
using System.Linq;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for MultiBranchSelDlg.xaml
    /// </summary>
    public partial class MultiBranchSelDlg : Window
    {

        /// <summary>
        /// Backs the grid, and its order is the priority order of the checked rows. The grid's
        /// SelectedIndex is used to index this collection directly, so the grid must show it
        /// unsorted.
        /// </summary>
        private ObservableCollection<MultiBranchRow> m_multiBranchSymbolRows = new ObservableCollection<MultiBranchRow>();


        private SnCManager m_SnCManager;

        public MultiBranchSelDlg(ref SnCManager sncManager)
        {
            this.InitializeComponent();
            ExtraInitializeComponent(ref sncManager);
            Services.Tracker.Track(this);
        }

        private void ExtraInitializeComponent(ref SnCManager sncManager)
        {

            this.Icon = Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.loadIcon(Resourses.SEAppIco) as ImageSource;

            m_SnCManager = sncManager;
        }

        private SpecFileObject m_CurSpecFile;

        public SpecFileObject CurrentSpect
        {
            get { return m_CurSpecFile; }
            set { m_CurSpecFile = value; }
        }

        /// <summary>
        /// The caller sets this before the window loads to preselect branches, because
        /// DataGridBinding parses it on load. RefreshPriority later overwrites it with the rebuilt
        /// list.
        /// </summary>
        public string SelectedBranchSymbols
        {
            get { return MultiBranchNameTextBox.Text; }
            set { MultiBranchNameTextBox.Text = value; } 
        }

        /// <summary>
        /// CurrentSpect must be set before the window loads, since DataGridBinding dereferences it
        /// here.
        /// </summary>
        private void MultiBranchSelDlg_Loaded(object sender, RoutedEventArgs e)
        {
            DataGridBinding();
            SetPriorityButtonStatus();
            Helper.DisableMaxmizeAndMinimizBox(this);
        }

        /// <summary>
        /// Enables Move Up only when some checked row lies above the selected checked row, and Move
        /// Down only when some checked row lies below it. Unchecked rows in between are ignored.
        /// For example, with A checked, B unchecked and C checked, selecting C enables Up and
        /// disables Down.
        /// </summary>
        private void SetPriorityButtonStatus()
        {
            MoveUpButton.IsEnabled = false;
            MoveDownButton.IsEnabled = false;

            MultiBranchRow selectRow = BranchSymbolDataGrid.SelectedItem as MultiBranchRow;
            if (selectRow == null) return;

            if (!selectRow.IsUsedBranch) return;

            int currentSelectedIndex = BranchSymbolDataGrid.SelectedIndex;
            
            bool bLastRow = true;

            bool bFirstRow = true;

            // Scans only the rows above the selection; the first checked one found means the
            // selection is not the top priority.
            for (int i = 0; i < currentSelectedIndex; i++)
            {
                MultiBranchRow row = m_multiBranchSymbolRows[i];
                if (row == null) continue;;

                if (row.IsUsedBranch) //Have used branch which before current selected branch in the list;
                {
                    bFirstRow = false;
                    break;
                }
            }



            // Scans the rows below the selection the same way, to decide whether it is the last
            // priority.
            for (int i = currentSelectedIndex + 1; i < BranchSymbolDataGrid.Items.Count; i++)
            {
                MultiBranchRow nextRow = m_multiBranchSymbolRows[i];
                if (nextRow == null) continue;

                if (nextRow.IsUsedBranch)//Have used branch which after current selected branch in the list;
                {
                    bLastRow = false;
                    break;
                }
            }

            if (!bFirstRow)
                MoveUpButton.IsEnabled = true;

            if (!bLastRow)
                MoveDownButton.IsEnabled = true;
                
        }

        /// <summary>
        /// Moves the selected checked row to the position of the checked row ranked one higher,
        /// then renumbers. For example, with A(1) at index 0, B unchecked and C(2) at index 2, C is
        /// removed and inserted at 0, giving C, A, B, which renumbers to C=1 and A=2.
        /// </summary>
        private void MoveUpButton_Click(object sender, RoutedEventArgs e)
        {
            MultiBranchRow selectRow = BranchSymbolDataGrid.SelectedItem as MultiBranchRow;
            if (selectRow == null) return;

            if(!selectRow.IsUsedBranch) return;

            // Priority holds the 1-based rank as text, as written by RefreshPriority.
            int priority = int.Parse(selectRow.Priority);

            // Rank 1 is already first, so there is nothing to move.
            if (priority <=  1) return;

            int curSelectIndex = BranchSymbolDataGrid.SelectedIndex;
            for(int i=0;i<curSelectIndex;  i++)
            {
                MultiBranchRow preRow = BranchSymbolDataGrid.Items[i] as MultiBranchRow;
                if (preRow == null) continue;


                if (preRow.Priority == (priority - 1).ToString())
                {
                    m_multiBranchSymbolRows.Remove(selectRow);
                    m_multiBranchSymbolRows.Insert(i, selectRow);
                    BranchSymbolDataGrid.SelectedIndex = i;
                    RefreshPriority();
                    SetPriorityButtonStatus();
                }

            }

        }

        /// <summary>
        /// Mirrors MoveUpButton_Click. Because the row is removed before it is inserted at the
        /// index of the next-ranked row, it lands just after that row. For example, A(1), B, C(2)
        /// becomes B, C, A, so C=1 and A=2.
        /// </summary>
        private void MoveDownButton_Click(object sender, RoutedEventArgs e)
        {
            MultiBranchRow selectRow = BranchSymbolDataGrid.SelectedItem as MultiBranchRow;
            if (selectRow == null) return;

            if (!selectRow.IsUsedBranch) return;

            int priority = int.Parse(selectRow.Priority);

            int curSelectIndex = BranchSymbolDataGrid.SelectedIndex;

            for (int i = curSelectIndex + 1; i < BranchSymbolDataGrid.Items.Count; i++)
            {
                MultiBranchRow nextRow = BranchSymbolDataGrid.Items[i] as MultiBranchRow;
                if (nextRow == null) continue;

                if (nextRow.Priority == (priority + 1).ToString())
                {
                    m_multiBranchSymbolRows.Remove(selectRow);
                    m_multiBranchSymbolRows.Insert(i, selectRow);
                    BranchSymbolDataGrid.SelectedIndex = i;
                    RefreshPriority();
                    SetPriorityButtonStatus();
                }

            }
        }

        /// <summary>
        /// Walks the rows in collection order, numbering the checked ones 1, 2, 3 and clearing the
        /// priority of the unchecked ones. It joins the checked symbols with commas and no spaces;
        /// checked C then A gives "C,A". If nothing is checked, the text becomes empty.
        /// </summary>
        private void RefreshPriority()
        {
            int priority = 0;

            string strSelectBranches = string.Empty;
            for (int i = 0; i < m_multiBranchSymbolRows.Count; i++)
            {
                MultiBranchRow row = m_multiBranchSymbolRows[i];
                if (row == null) continue;
                if (row.IsUsedBranch)
                {
                    priority++;
                    row.Priority = priority.ToString();

                    if (priority == 1)
                    {
                        strSelectBranches = row.LegendSymbol.ToString();
                    }
                    else
                    {
                        strSelectBranches = strSelectBranches +","+ row.LegendSymbol.ToString();
                    }
                }
                else
                {
                    row.Priority = string.Empty;
                }

            }

            SelectedBranchSymbols = strSelectBranches;
        }


        /// <summary>
        /// The rows are rebuilt from whatever text the box currently holds.
        /// </summary>
        private void DataGridBinding()
        {
            var database = m_CurSpecFile.PipePartSpecification.Database;
            StringCollection ownbranches = MultiBranchDlgHelper.TryParseMultiBranches(SelectedBranchSymbols);
            var rows = MultiBranchDlgHelper.LoadMultiBranchRows(m_CurSpecFile, ownbranches);
            AdjustMultiBranchesOrder(rows, ownbranches);
            BranchSymbolDataGrid.DataContext = m_multiBranchSymbolRows;
        }


        /// <summary>
        /// Puts the rows named in the text first, in the text's order, followed by the remaining
        /// rows in load order. A symbol that is not in the spec's legend is dropped. A repeated
        /// symbol is added only once, because its row is removed from the list after the first
        /// match.
        /// </summary>
        private void AdjustMultiBranchesOrder(List<MultiBranchRow> rows, StringCollection selectedrows)
        {
            m_multiBranchSymbolRows.Clear();
            for(int i = 0; i < selectedrows.Count; i++)
            {
                var row = rows.FirstOrDefault(x => x.LegendSymbol == selectedrows[i]);
                if(row != null)
                {
                    m_multiBranchSymbolRows.Add(row);
                    rows.Remove(row);
                }
            }

            foreach(var row in rows)
            {
                m_multiBranchSymbolRows.Add(row);
            }

            RefreshPriority();
        }
        
        /// <summary>
        /// The event data captures the text before Close, and the event is raised after the window
        /// has closed.
        /// </summary>
        private void OKButton_Clicked(object sender, RoutedEventArgs e)
        {
            BranchTableCellEditedData arg = new BranchTableCellEditedData(BranchTableCellEditedType.MultiBranchText, this.SelectedBranchSymbols);
            Close();

            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.MultiBranchBaseCellChanged, arg));

        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                InvokeHelp();
            }
        }

        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("SelectBranchListDialog");
        }

        /// <summary>
        /// Raises the same event as OK but leaves the dialog open, so the user can keep editing.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            BranchTableCellEditedData arg = new BranchTableCellEditedData(BranchTableCellEditedType.MultiBranchText, this.SelectedBranchSymbols);
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.MultiBranchBaseCellChanged, arg));
        }

        private void BranchSymbolDataGrid_SelectedCellsChanged(object sender, System.Windows.Controls.SelectedCellsChangedEventArgs e)
        {
            SetPriorityButtonStatus();
        }

        /// <summary>
        /// Checking or unchecking a row changes which rows are ranked, so the priorities, the text
        /// and the move buttons are all refreshed.
        /// </summary>
        private void UseBranch_CheckUncheck(object sender, RoutedEventArgs e)
        {
            RefreshPriority();
            SetPriorityButtonStatus();
        }
    }


    public static class MultiBranchDlgHelper
    {

        /// <summary>
        /// LoadBranchSymbolRows fills the helper's LegendSymbols and LegendNames, which are read in
        /// parallel by index. A row starts checked when its symbol appears in ownSymbols, matched
        /// exactly and case-sensitively. A null spec gives an empty list.
        /// </summary>
        public static List<MultiBranchRow> LoadMultiBranchRows(SpecFileObject currentSpec, StringCollection ownSymbols)
        {
            List<MultiBranchRow> rows = new List<MultiBranchRow>();
            if (currentSpec == null) return rows;
            BranchTableSetupHelper.LoadBranchSymbolRows(currentSpec);

            var symbols = BranchTableSetupHelper.LegendSymbols;
            var names = BranchTableSetupHelper.LegendNames;
            for (var i = 0; i < symbols.Count; i++)
            {
                var symbol = symbols[i];
                var an = new MultiBranchRow(ownSymbols.Contains(symbol), symbols[i], names[i], string.Empty);

                rows.Add(an);
            }

            return rows;
        }

        /// <summary>
        /// Splits on commas, trims each piece and skips empty pieces, so " A, ,B " gives A and B.
        /// Null or empty input gives an empty collection.
        /// </summary>
        public static StringCollection TryParseMultiBranches(string strBranches)
        {
            StringCollection rows = new StringCollection();
            if (string.IsNullOrEmpty(strBranches)) return rows;

            string[] vals = strBranches.Split(',');


            foreach (string val in vals)
            {
                var item = val.Trim();
                if (item != string.Empty)
                {
                    rows.Add(item);
                }
                
            }

            return rows;
        }
    }
}
