/*
 * Builds and drives an interactive branch table in WPF: a lower-triangular grid of read-only
 * TextBox cells, one per header/branch size pair, with header cells in the parent's left and
 * bottom grids. DisplayBrachTable clears the old selection and children, ConstructGridDefinitions
 * lays out rows and columns, and ContructControls creates the cells, fills each from the current
 * spec's branch table and finishes with ResizeGrid, which sizes the scroll viewers. Selection
 * lives in the shared static SelectedBranches dictionary; clicks, Shift/Ctrl clicks and drags
 * update it and repaint the selected cells plus their paths to the headers. Cut, copy, paste,
 * symbol menu items and UpdateBranchCellsDisplay hand cell changes to SnCManager events rather
 * than editing the spec directly, and the clipboard goes through ClipboardHelper. Use the
 * parent-based constructor and call SetRatio before building: cell sizes stay zero until SetRatio
 * sets them.
 */
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Owns the cell controls and the mouse and keyboard selection logic for one branch table;
    /// layout and scroll viewers belong to the BranchTable passed in as parent.
    /// </summary>
    class BranchTableControls : UIElement
    {
        #region RoutedEvents
        /// <summary>
        /// Bubbling routed event raised after every click has been applied to the selection, so
        /// handlers see the updated selection count.
        /// </summary>
        public static readonly RoutedEvent CellClickedEvent = EventManager.RegisterRoutedEvent(
         "CellClicked", RoutingStrategy.Bubble, typeof(BranchTableClickedEventHandler), typeof(BranchTableControls));

        public event BranchTableClickedEventHandler CellClicked
        {
            add { AddHandler(CellClickedEvent, value); }
            remove { RemoveHandler(CellClickedEvent, value); }
        }
        /// <summary>
        /// The count is read from the static selection dictionary at raise time, after
        /// block_Clicked has changed it.
        /// </summary>
        private void RaiseCellClickedEvent()
        {
            BranchTableClickedEventArgs newEventArgs = new BranchTableClickedEventArgs(CellClickedEvent);
            newEventArgs.SelectedCellsCount = SelectedBranches.SelectedBranchesDic.Count;
            RaiseEvent(newEventArgs);
        }

        // Provide a method for raising the event
        protected void OnCellClicked()
        {
            // Raise the routed event
            RaiseCellClickedEvent();
        }
        #endregion
        //Properties:
        #region public static proeperties
        public static readonly double DEFAULTSIZE = 11.0;
        /// <summary>
        /// These base sizes are multiplied by the zoom ratio in SetRatio; at ratio 1 a cell is 60
        /// wide and 50 high, with 16 pt header text and 11 pt cell text.
        /// </summary>
        public static readonly double HEADERSIZE = 16.0;
        public static readonly double CELLHEIGHT = 50.0;
        public static readonly double CELLWIDTH = 60.0;

        /// <summary>
        /// Brush for the selected block
        /// </summary>
        public static readonly Brush SELECTEDBACKGROUNDBRUSH = (SolidColorBrush)Application.Current.FindResource("Background.Select");
        /// <summary>
        /// These brushes are looked up in the application resources when the type is first used, so
        /// Application.Current must exist and the keys must be defined, or FindResource throws.
        /// </summary>
        public static readonly Brush SELECTEDCELLBORDERBRUSH = (SolidColorBrush)Application.Current.FindResource("Border.Select");
        public static readonly Brush UNSELECTEDBRUSH = SystemColors.WindowBrush;

        /// <summary>
        /// Text color for the selected block
        /// </summary>
        public static readonly Brush SELECTEDTEXTBRUSH = SystemColors.ActiveCaptionTextBrush;

        /// <summary>
        /// Text color for the not selected block
        /// </summary>
        public static readonly Brush UNSELECTEDTEXTBRUSH = SystemColors.WindowTextBrush;
        /// <summary>
        /// Background for a cell whose size pair is reported unavailable; it is chosen before any
        /// text-based shading.
        /// </summary>
        public static readonly Brush UNAVAILABLEBRUSH = Brushes.Red;

        /// <summary>
        /// Header bg for the selected block
        /// </summary>
        public static readonly Brush SELECTEDROWCOLBACKGROUND = (SolidColorBrush)Application.Current.FindResource("RowCol.Background.Select");
        public static readonly Brush UNSELECTEDROWCOLBACKGROUND = (SolidColorBrush)Application.Current.FindResource("Background.UnSelect");

        /// <summary>
        /// for the selected block border
        /// </summary>
        public static readonly Brush SELECTEDBORDERBRUSH = Brushes.LightGray;
        /// <summary>
        /// Background for a cell holding more than one symbol when the editor's shaded display
        /// setting is on.
        /// </summary>
        public static readonly Brush SHADEDBACKGROUNDBRUSH = Brushes.LightGray;

        /// <summary>
        /// for the selected block border thickness
        /// </summary>
        public static readonly double BORDERTHICKLESS = 2.0;

        /// <summary>
        /// the margin of the grid
        /// </summary>
        public static readonly int GRIDMARGIN = 0;
        #endregion

        #region private proeprties
        /// <summary>
        /// Every branch cell TextBox in creation order, with no header cells; GetPrintElement walks
        /// this list to build the printout.
        /// </summary>
        private ArrayList m_allControls = new ArrayList();
        /// <summary>
        /// Branch cells keyed by (row, column), filled in the same loop as
        /// m_AllBranchCellControlsDict; the decoration methods read this one and
        /// GetControlByControlIndex reads it too.
        /// </summary>
        public Dictionary<ControlIndex, TextBox> allControlsWithBorder = new Dictionary<ControlIndex, TextBox>();
        /// <summary>
        /// Same cells under the same keys; selection, range selection and UpdateBranchCellsDisplay
        /// look cells up here, so a key missing from it cannot be selected.
        /// </summary>
        private Dictionary<ControlIndex, TextBox> m_AllBranchCellControlsDict = new Dictionary<ControlIndex, TextBox>();

        private Dictionary<ControlIndex, TextBox> m_mouseDownAffectedIndexes = new Dictionary<ControlIndex, TextBox>();
        /// <summary>
        /// Selection taken right after the mouse-down click; during a drag these cells are added
        /// back after each range selection, so they stay selected alongside the dragged rectangle.
        /// </summary>
        private List<ControlIndex> m_mouseDownBeforeIndexes = new List<ControlIndex>();
        private StringCollection m_strAvailalbeSizes;
        /// <summary>
        /// Event hub through which cell edits and new legend symbols are passed on; it is null when
        /// the first constructor is used.
        /// </summary>
        private SnCManager m_SnCManager;
        private double m_initialSize;
        private double m_headerSize;
        private double m_cellHeight;
        private double m_cellWidth;
        /// <summary>
        /// Current zoom ratio; it starts at 0, so the first SetRatio call with any non-zero ratio
        /// always recomputes sizes.
        /// </summary>
        private double m_rato;
        /// <summary>
        /// Set on left button down over a cell and cleared on button up, or when a move arrives
        /// without the left button pressed; only while it is set does mouse movement extend the
        /// selection.
        /// </summary>
        private bool m_IsMouseDown;
        /// <summary>
        /// Becomes true once the pointer has entered a cell other than the one pressed; until then
        /// a move over the pressed cell does nothing.
        /// </summary>
        private bool m_IsMoved;
        /// <summary>
        /// Grid row and column of the cell where the left button went down; it is the fixed corner
        /// of drag selection.
        /// </summary>
        private ControlIndex m_MouseDownIndex;
        /// <summary>
        /// Owning table view providing the header grids, scroll viewers and, through GetParent, the
        /// spec file and settings; it is null after the first constructor, and most members
        /// dereference it.
        /// </summary>
        private BranchTable m_parent;
        #endregion
        #region public properties
        public StringCollection AvailableSizes
        {
            get { return m_strAvailalbeSizes; }
            set { m_strAvailalbeSizes = value; }
        }

        private Grid m_center;
        public Grid CenterGrid
        {
            get { return m_center; }
            set { m_center = value; }
        }

        /// <summary>
        /// Rescales cell size and font size by the given ratio and applies them to the existing
        /// controls in all three grids; ratio 1.5 gives 90 x 75 cells, 24 pt headers and 16.5 pt
        /// cells.
        /// </summary>
        public void SetRatio(double ratio = 1.0)
        {
            // Skipping an unchanged ratio avoids walking every child of the three grids again.
            if (ratio == m_rato)
            {
                return;
            }

            m_rato = ratio;
            m_initialSize = DEFAULTSIZE * ratio;
            m_headerSize = HEADERSIZE * ratio;
            m_cellHeight = CELLHEIGHT * ratio;
            m_cellWidth = CELLWIDTH * ratio;

            // The header grids get the header font size, and the centre grid the cell size plus
            // selected-border spacing.
            SetCellProps(m_parent.LeftGrid, true);
            SetCellProps(m_parent.BottomtGrid, true);
            SetCellProps(m_parent.BranchTableGrid, false);

        }

        /// <summary>
        /// This is for performance consideration
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="isHeader"></param>
        private void SetCellProps(Grid grid, bool isHeader)
        {
            // Example: ratio 2 gives header text 32 and cell text 22.
            double fontSize = isHeader ? m_rato * HEADERSIZE : m_rato * DEFAULTSIZE;
            // The foreach casts every child to Border, so each grid may only hold Border-wrapped
            // children; anything else throws InvalidCastException.
            foreach (Border b in grid.Children)
            {
                TextBox tb = b.Child as TextBox;
                if (tb != null)
                {
                    tb.FontSize = fontSize;
                    bool isAddSpace = false;
                    if (!isHeader)
                    {
                        ControlTag tag = tb.Tag as ControlTag;
                        if (tag != null)
                        {
                            ControlIndex index = new ControlIndex(tag.RowIndex, tag.ColIndex);
                            // Only branch cells that are currently selected get the thick border,
                            // and header cells never do.
                            isAddSpace = SelectedBranches.SelectedBranchesDic.ContainsKey(index);
                        }
                    }

                    if (isAddSpace)
                    {
                        b.BorderThickness = new Thickness(BORDERTHICKLESS * m_rato);
                    }
                    // A selected cell shrinks by twice the border so that the border plus the
                    // TextBox still fill one cell; at ratio 1.5 the border is 3 and the TextBox is
                    // 90 - 6 = 84 wide and 75 - 6 = 69 high.
                    tb.Width = m_cellWidth - (isAddSpace ? 2 * BORDERTHICKLESS * m_rato : 0);
                    tb.Height = m_cellHeight - (isAddSpace ? 2 * BORDERTHICKLESS * m_rato : 0);
                }
            }
        }

        /// <summary>
        /// For None-Branch table setup
        /// </summary>
        public ArrayList AllControls
        {
            get { return m_allControls; }
            set { m_allControls = value; }
        }


        /// <summary> 
        /// For Branch Table Setup, to get the summary
        /// </summary>
        public Dictionary<ControlIndex, TextBox> AllBranchCellControlsDict
        {
            get { return m_AllBranchCellControlsDict; }
        }

        /// <summary>
        /// Get the keby down status of ctrl
        /// </summary>
        public bool IsCtrlKeyDown
        {
            get { return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl); }
        }

        /// <summary>
        /// Get the keyboad status of shift
        /// </summary>
        public bool IsShiftKeyDown
        {
            get { return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift); }
        }

        public bool IsLeftButtonKeyDown
        {
            get { return Mouse.LeftButton == MouseButtonState.Pressed; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Lightweight constructor that only stores the sizes and the container; m_parent and
        /// m_SnCManager stay null, so the drawing, menu and edit members cannot run on an instance
        /// built this way.
        /// </summary>
        public BranchTableControls(StringCollection availableSizes, Grid container)
        {
            if (availableSizes != null)
            {
                m_strAvailalbeSizes = availableSizes;
            }
            if (container != null)
            {
                m_center = container;
            }

        }

        /// <summary>
        /// Main constructor; the size list and centre grid come from the parent table, and the SnC
        /// manager is kept for raising edit events and owning dialogs.
        /// </summary>
        public BranchTableControls(BranchTable parent,ref SnCManager sncManager)
        {
            m_parent = parent;
            m_strAvailalbeSizes = parent.GetAvailableSizes();
            m_center = parent.ControlContainer;
            m_SnCManager = sncManager;
        }
        #endregion

        #region Draw Controls
        /// <summary>
        /// Display the septification of nominal dimension
        /// </summary>
        public void DisplayBrachTable()
        {
            // The selection is cleared first because un-decorating needs the old cells still in
            // place; then all three grids are emptied and rebuilt.
            ClearSelectedBranches();
            m_center.Children.Clear();
            m_parent.LeftGrid.Children.Clear();
            m_parent.BottomtGrid.Children.Clear();
            ConstructGridDefinitions();
            ContructControls();
        }

        /// <summary>
        /// clear the selection
        /// </summary>
        private void ClearSelectedBranches()
        {
            // Every selected cell and its header paths are restored to their normal look before
            // the shared dictionary is emptied, so no highlight is left on cells that will stay
            // visible.
            bool isDsiplayShaded = m_parent.GetParent().EditorSettings.IsDisplayCellShaded;
            foreach (TextBox box in SelectedBranches.SelectedBranchesDic.Values)
            {
                ControlTag tag = (box as TextBox).Tag as ControlTag;
                if (tag == null)
                {
                    continue;
                }
                // Passing true resets cells on the path even when they are themselves selected,
                // since the whole selection is being dropped.
                InvokeUnSelectedControlDecorate(tag.RowIndex, tag.ColIndex, isDsiplayShaded, true);
            }
            SelectedBranches.ClearSelectedBranches(m_parent.GetParent().CurrentSpecFile, isDsiplayShaded);
        }

        /// <summary>
        /// put the block into selected list
        /// </summary>
        /// <param name="block"></param>
        private void AddSelectedBranch(int rowIndex, int colIndex, TextBox block)
        {
            // Registers the cell in the shared selection with the current sizes and ratio, then
            // paints it and its header paths.
            SelectedBranches.AddSelectedBranch(rowIndex, colIndex, block, m_cellWidth, m_cellHeight, m_rato);

            InvokeSelectedControlDecorate(rowIndex, colIndex, block);
        }

        /// <summary>
        /// remove the block into selected list
        /// </summary>
        /// <param name="block"></param>
        private void RemoveSelectedBranch(int rowIndex, int colIndex, TextBox block)
        {
            // After removal the row and column paths of the removed cell are reset, skipping cells
            // still selected.
            bool isDsiplayShaded = m_parent.GetParent().EditorSettings.IsDisplayCellShaded;
            SelectedBranches.RemoveSelectedBranch(m_parent.GetParent().CurrentSpecFile.PipePartSpecification, rowIndex, colIndex, block, isDsiplayShaded);

            // Resetting the paths can clear highlights that other selected cells also need, so
            // every remaining selection is painted again below.
            InvokeUnSelectedControlDecorate(rowIndex, colIndex, isDsiplayShaded, false);
            //Restore the selected
            foreach (var key in SelectedBranches.SelectedBranchesDic)
            {
                // Re-adding an already selected cell repaints its paths; this puts back shared
                // highlights that the reset above removed.
                AddSelectedBranch(key.Key.RowIndex, key.Key.ColIndex, key.Value);
            }
        }

        /// <summary>
        /// Invoke the selecte cell decorate
        /// </summary>
        /// <param name="rowIndx"></param>
        /// <param name="colIndex"></param>
        /// <param name="control"></param>
        public void InvokeSelectedControlDecorate(int rowIndx, int colIndex, TextBox control)
        {
            //Handler the header column cells
            for (int colIdx = 1; colIdx <= colIndex; colIdx++)
            {
                // Paints the path from the cell left to column 1 in its own row, then down its
                // column to the last row, where the header grids sit. Example with 4 sizes and
                // cell (2,2): row pass checks (2,1), (2,2); column pass checks (2,2), (3,2),
                // (4,2).
                ControlIndex headerIndex = new ControlIndex(rowIndx, colIdx);

                // Cells that don't exist, are unavailable for their size pair or are selected
                // themselves keep their own background; selected cells get the stronger brush
                // below.
                if (allControlsWithBorder.ContainsKey(headerIndex) && !BranchTableHelper.IsBranchSizeUnavailableForCell(rowIndx, colIdx) && !SelectedBranches.SelectedBranchesDic.ContainsKey(headerIndex))
                {
                    allControlsWithBorder[headerIndex].Background = SELECTEDROWCOLBACKGROUND;
                }
            }

            //Handler the header row cells
            for (int rowIdx = rowIndx; rowIdx <= m_strAvailalbeSizes.Count; rowIdx++)
            {
                // The upper bound is the number of sizes, which is the index of the bottom row.
                ControlIndex headerIndex = new ControlIndex(rowIdx, colIndex);

                if (allControlsWithBorder.ContainsKey(headerIndex) && !BranchTableHelper.IsBranchSizeUnavailableForCell(rowIdx, colIndex) && !SelectedBranches.SelectedBranchesDic.ContainsKey(headerIndex))
                {
                    allControlsWithBorder[headerIndex].Background = SELECTEDROWCOLBACKGROUND;
                }
            }

            // The clicked cell itself always gets the selected background, whatever the path
            // checks decided.
            control.Background = SELECTEDBACKGROUNDBRUSH;
        }

        /// <summary>
        /// Undoes InvokeSelectedControlDecorate on the same two paths, restoring the computed
        /// background, the full cell size and a zero border. With affectSelectedIndex false, other
        /// selected cells on the path are left alone.
        /// </summary>
        public void InvokeUnSelectedControlDecorate(int rowIndx, int colIndex, bool bNeedShaded, bool affectSelectedIndex = true)
        {
            //First to restore the header col controls
            for (int colIdx = 1; colIdx <= colIndex; colIdx++)
            {
                ControlIndex headerIndex = new ControlIndex(rowIndx, colIdx);

                if (allControlsWithBorder.ContainsKey(headerIndex))
                {
                    // Either everything on the path is reset, or only cells that are not in the
                    // selection.
                    if (affectSelectedIndex || !SelectedBranches.SelectedBranchesDic.ContainsKey(headerIndex))
                    {
                        var cell = allControlsWithBorder[headerIndex];
                        // The background is recomputed as unselected, so it falls back to the
                        // unavailable, shaded or plain brush from the cell's own tag.
                        cell.Background = GetCellBackgroundBrush(m_parent.GetParent().CurrentSpecFile.PipePartSpecification, cell, false, bNeedShaded);
                        cell.Width = m_cellWidth;
                        cell.Height = m_cellHeight;
                        Border border = cell.Parent as Border;
                        // Removing the border goes together with restoring the full width and
                        // height set just above.
                        border.BorderThickness = new Thickness(.0, .0, .0, .0);
                        border.BorderBrush = SELECTEDBORDERBRUSH;
                    }
                }
            }

            //Handler the header row cells
            for (int rowIdx = rowIndx; rowIdx <= m_strAvailalbeSizes.Count; rowIdx++)
            {
                ControlIndex headerIndex = new ControlIndex(rowIdx, colIndex);
                if (allControlsWithBorder.ContainsKey(headerIndex))
                {
                    if (affectSelectedIndex || !SelectedBranches.SelectedBranchesDic.ContainsKey(headerIndex))
                    {
                        var cell = allControlsWithBorder[headerIndex];
                        cell.Background = GetCellBackgroundBrush(m_parent.GetParent().CurrentSpecFile.PipePartSpecification, cell, false, bNeedShaded);
                        cell.Width = m_cellWidth;
                        cell.Height = m_cellHeight;
                        Border border = cell.Parent as Border;
                        border.BorderThickness = new Thickness(.0, .0, .0, .0);
                        border.BorderBrush = SELECTEDBORDERBRUSH;
                    }
                }
            }
        }

        /// <summary>
        /// Construct the septification grid definition
        /// </summary>
        public void ConstructGridDefinitions()
        {
            // With no sizes there is nothing to lay out; the old definitions are left as they
            // were.
            if (m_strAvailalbeSizes == null || m_strAvailalbeSizes.Count == 0)
            {
                return;
            }
            // One extra row and column: branch cells use indices 1 to N, so index 0 stays empty; 4
            // sizes give 5 rows and 5 columns.
            int maxIndex = m_strAvailalbeSizes.Count + 1;


            m_center.RowDefinitions.Clear();
            m_parent.LeftGrid.RowDefinitions.Clear();
            m_parent.LeftGrid.ColumnDefinitions.Clear();

            m_parent.BottomtGrid.RowDefinitions.Clear();
            m_parent.BottomtGrid.ColumnDefinitions.Clear();

            // add one extra for left/bottom grid
            m_parent.LeftGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(m_cellWidth, GridUnitType.Auto) });
            // The bottom header grid has one row, and its columns are added in the loop below; the
            // left header grid has one column and gets its rows in the loop.
            m_parent.BottomtGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(m_cellHeight, GridUnitType.Auto) });
            // The centre grid and the left header grid get the same number of rows, so their rows
            // line up side by side.
            for (int rowIdx = 0; rowIdx < maxIndex; rowIdx++)
            {
                m_center.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(m_cellHeight, GridUnitType.Auto) });
                m_parent.LeftGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(m_cellHeight, GridUnitType.Auto) });
            }
            m_center.ColumnDefinitions.Clear();

            for (int colInx = 0; colInx < maxIndex; colInx++)
            {
                // The centre grid and the bottom header grid get the same number of columns, so
                // cells line up with their column headers.
                m_center.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(m_cellWidth, GridUnitType.Auto) });
                m_parent.BottomtGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(m_cellWidth, GridUnitType.Auto) });
            }
        }

        /// <summary>
        /// Construct the septification controls
        /// </summary>
        public void ContructControls()
        {
            // Without a spec file no cell text can be read, so the grids stay as they were.
            if (m_parent.GetParent().CurrentSpecFile == null)
            {
                return;
            }
            if (m_strAvailalbeSizes == null || m_strAvailalbeSizes.Count == 0)
            {
                return;
            }
            // N, the number of sizes; it sets the header counts and the triangle's size.
            int inxCount = m_strAvailalbeSizes.Count;
            m_allControls.Clear();
            m_AllBranchCellControlsDict.Clear();
            // All three cell collections are emptied together, so they always describe the same
            // set of cells.
            allControlsWithBorder.Clear();
            DisplayBranchCellsStyle displayStyle = m_parent.GetParent().DisplayBranchCellsStyle;
            bool isDisplayShaded = m_parent.GetParent().EditorSettings.IsDisplayCellShaded;

            for (int idx = 1; idx <= inxCount; idx++)
            {
                // Header for row idx in the left grid; headers are read-only, show an arrow cursor
                // and only react to hover for tooltips.
                TextBox displayColHeaderCtrl = new TextBox();
                displayColHeaderCtrl.Cursor = Cursors.Arrow;
                displayColHeaderCtrl.IsReadOnly = true;
                displayColHeaderCtrl.Background = (SolidColorBrush)Application.Current.FindResource("Background.Disabled");

                displayColHeaderCtrl.Width = m_cellWidth;
                displayColHeaderCtrl.Height = m_cellHeight;
                displayColHeaderCtrl.FontSize = m_headerSize;
                displayColHeaderCtrl.FontWeight = FontWeights.Bold;
                // Sizes are shown in reverse: with sizes [a, b, c], row 1 shows c and row 3 shows
                // a; the bottom headers use the same order per column.
                displayColHeaderCtrl.Text = m_strAvailalbeSizes[inxCount - idx];
                displayColHeaderCtrl.VerticalContentAlignment = VerticalAlignment.Center;
                displayColHeaderCtrl.HorizontalContentAlignment = HorizontalAlignment.Center;
                // Headers get only the hover handlers, so clicking a header never changes the
                // selection.
                displayColHeaderCtrl.MouseMove += new MouseEventHandler(displayCtrl_MouseMoveOrEnter);
                displayColHeaderCtrl.MouseEnter += new MouseEventHandler(displayCtrl_MouseMoveOrEnter);

                Border hBorder = new Border();
                hBorder.BorderThickness = new Thickness(.0, .0, .0, .0);
                hBorder.Background = UNSELECTEDROWCOLBACKGROUND;
                hBorder.Child = displayColHeaderCtrl;
                // Left header grid: one header per row, all in the same column.
                m_parent.LeftGrid.Children.Add(hBorder);
                System.Windows.Controls.Grid.SetColumn(hBorder, 1);
                System.Windows.Controls.Grid.SetRow(hBorder, idx);

                TextBox displayRowHeaderCtrl = new TextBox();
                displayRowHeaderCtrl.Cursor = Cursors.Arrow;
                displayRowHeaderCtrl.IsReadOnly = true;
                displayRowHeaderCtrl.Background = (SolidColorBrush)Application.Current.FindResource("Background.Disabled");

                displayRowHeaderCtrl.Width = m_cellWidth;
                displayRowHeaderCtrl.Height = m_cellHeight;
                displayRowHeaderCtrl.FontSize = m_headerSize;
                displayRowHeaderCtrl.FontWeight = FontWeights.Bold;
                displayRowHeaderCtrl.Text = m_strAvailalbeSizes[inxCount - idx];
                displayRowHeaderCtrl.VerticalContentAlignment = VerticalAlignment.Center;
                displayRowHeaderCtrl.HorizontalContentAlignment = HorizontalAlignment.Center;
                displayRowHeaderCtrl.MouseMove += new MouseEventHandler(displayCtrl_MouseMoveOrEnter);
                displayRowHeaderCtrl.MouseEnter += new MouseEventHandler(displayCtrl_MouseMoveOrEnter);

                Border hBorder1 = new Border();
                hBorder1.BorderThickness = new Thickness(.0, .0, .0, .0);
                hBorder1.Background = UNSELECTEDROWCOLBACKGROUND;
                hBorder1.Child = displayRowHeaderCtrl;
                // Bottom header grid: one header per column, all in the same row.
                m_parent.BottomtGrid.Children.Add(hBorder1);
                System.Windows.Controls.Grid.SetColumn(hBorder1, idx);
                System.Windows.Controls.Grid.SetRow(hBorder1, 1);
            }
            // Only the lower triangle is built, column index never above row index, so N sizes
            // give N(N+1)/2 cells, e.g. 10 cells for 4 sizes.
            for (int rowIdx = 1; rowIdx <= inxCount; rowIdx++)
            {
                // Cells above the diagonal are never created, which is why lookups elsewhere check
                // that a key exists first.
                for (int colIdx = 1; colIdx <= rowIdx; colIdx++)
                {
                    TextBox displayCtrl = new TextBox();
                    displayCtrl.Cursor = Cursors.Arrow;
                    displayCtrl.IsReadOnly = true;
                    displayCtrl.Width = m_cellWidth;
                    displayCtrl.Height = m_cellHeight;
                    Border myBorder = new Border();
                    myBorder.BorderThickness = new Thickness(.0, .0, .0, .0);
                    myBorder.Background = UNSELECTEDROWCOLBACKGROUND;
                    myBorder.Child = displayCtrl;
                    displayCtrl.FontSize = m_initialSize;

                    m_center.Children.Add(myBorder);
                    System.Windows.Controls.Grid.SetColumn(myBorder, colIdx);
                    System.Windows.Controls.Grid.SetRow(myBorder, rowIdx);

                    // The key is the same (row, column) used for Grid placement, so Grid.GetRow
                    // and GetColumn on the parent Border find the dictionary entry again.
                    allControlsWithBorder.Add(new ControlIndex(rowIdx, colIdx), displayCtrl);

                    // Header size comes from the cell's column and branch size from its row, both
                    // reversed as for the headers; since column <= row, the header index is never
                    // below the branch index.
                    string bheader = m_strAvailalbeSizes[inxCount - colIdx];
                    string bbranch = m_strAvailalbeSizes[inxCount - rowIdx];

                    // Registered with handledEventsToo set to true, so the handlers still run when
                    // the TextBox has already marked the mouse event handled.
                    displayCtrl.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(displayCtrl_MouseLeftButtonUp), true);
                    displayCtrl.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(displayCtrl_MouseLeftButtonDown), true);
                    displayCtrl.ContextMenuOpening +=new ContextMenuEventHandler(displayCtrl_ContextMenuOpening);
                    displayCtrl.MouseRightButtonUp +=new MouseButtonEventHandler(displayCtrl_MouseRightButtonUp);
                    displayCtrl.MouseDoubleClick += new MouseButtonEventHandler(displayCtrl_MouseDoubleClick);
                    displayCtrl.MouseMove += new MouseEventHandler(displayCtrl_MouseMoveOrEnter);
                    displayCtrl.MouseEnter += new MouseEventHandler(displayCtrl_MouseMoveOrEnter);

                    displayCtrl.TextAlignment = TextAlignment.Center;
                    displayCtrl.VerticalContentAlignment = VerticalAlignment.Center;
                    displayCtrl.TextWrapping = TextWrapping.Wrap;
                    m_allControls.Add(displayCtrl);
                    // Same key as in allControlsWithBorder; both dictionaries must be filled
                    // together.
                    m_AllBranchCellControlsDict.Add(new ControlIndex(rowIdx, colIdx), displayCtrl);
                    // Full cell content from the spec: the branch entry's symbols joined with
                    // commas, or empty when the spec has no entry for this size pair.
                    string retVal = GetBranchName(bheader, bbranch);
                    StringCollection getText = MultiBranchDlgHelper.TryParseMultiBranches(retVal);
                    // The TextBox shows the text formatted for the current display style, while
                    // the unformatted content is kept in the tag.
                    displayCtrl.Text = Helper.FormatBranchCellText(displayStyle, getText);
                    // The tag carries the sizes, position and full text; tooltips, copy, cut,
                    // paste checks, printing and symbol updates all read it rather than the
                    // displayed text.
                    ControlTag tag = new ControlTag(bbranch, bheader, rowIdx, colIdx, retVal);
                    displayCtrl.Tag = tag;  // SNC-3363
                    // The background is set after the tag because the brush is computed from the
                    // tag's position and text.
                    displayCtrl.Background = GetCellBackgroundBrush(displayCtrl, tag, isDisplayShaded);
                }
            }
            // The table's pixel size depends on N, so the scroll viewers are sized again after
            // each rebuild.
            ResizeGrid();
        }

        #region UI Events
        private void displayCtrl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends a drag; later moves no longer extend the selection.
            m_IsMouseDown = false;
        }

        private void displayCtrl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each press starts a new gesture: the state of the previous drag is dropped.
            m_mouseDownAffectedIndexes.Clear();
            m_mouseDownBeforeIndexes.Clear();
            m_IsMouseDown = true;
            TextBox currentBlock = sender as TextBox;
            if (currentBlock != null)
            {
                // Row and column come from the parent Border, which is what the Grid positions,
                // not from the TextBox.
                int rIdx = Grid.GetRow(currentBlock.Parent as Border);
                int cIdx = Grid.GetColumn(currentBlock.Parent as Border);
                m_MouseDownIndex = new ControlIndex(rIdx, cIdx);
                m_IsMoved = false;
            }
            // The press is handled as a normal click first (plain, Shift or Ctrl), so dragging
            // starts from the clicked selection.
            block_GotClicked(sender);
            // The selection is captured after the click, so it includes the pressed cell.
            m_mouseDownBeforeIndexes.AddRange(SelectedBranches.SelectedBranchesDic.Keys);
            // Releasing mouse capture lets other cells receive MouseEnter and MouseMove while the
            // button is held, which drag selection depends on.
            Mouse.Capture(null);
        }

        /// <summary>
        /// Process if user double click to open multibranch selection dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void displayCtrl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click opens the multi-branch dialog for the current selection; the click
            // events before it have already selected the cell.
            ExcuteMultiBranchSelectionCommand(m_parent.GetParent().CurrentSpecFile);
        }

        private void displayCtrl_MouseMoveOrEnter(object sender, MouseEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                ControlTag tag = tb.Tag as ControlTag;
                StringBuilder tip = new StringBuilder();
                bool isShow = false;
                if (tag != null)
                {
                    // A drag continues only while both the physical button and the press flag are
                    // set; a release that happened outside any cell is caught here.
                    if (IsLeftButtonKeyDown && m_IsMouseDown)
                    {
                        MouseDownMoving(tb);
                    }
                    else
                    {
                        // The button is up, so the drag is over even if no MouseLeftButtonUp
                        // reached a cell.
                        m_IsMouseDown = false;
                    }
                    // Tooltips for branch cells list each symbol of the full text on its own line,
                    // with the legend description appended when the spec's branch symbols include
                    // it, e.g. a line "S - description".
                    if (tag.Text != string.Empty)
                    {
                        BranchSymbols symbols = m_parent.GetParent().CurrentSpecFile.PipePartSpecification.BranchTable.BranchSymbols;
                        foreach (string str in MultiBranchDlgHelper.TryParseMultiBranches(tag.Text))
                        {
                            tip.Append(str);
                            if (symbols.Contains(str))
                            {
                                tip.Append(" - " + symbols[str].Description);
                            }
                            tip.Append(Environment.NewLine);
                        }
                        // Removes the trailing newline added after the last symbol; when nothing
                        // longer than one newline was built, the text is kept as it is.
                        if (tip.Length > Environment.NewLine.Length)
                        {
                            tip.Remove(tip.Length - Environment.NewLine.Length, Environment.NewLine.Length);
                        }
                        isShow = true;
                    }
                }
                else if (tb.Text.Trim() != string.Empty)
                {
                    // Header cells have no tag, so their tooltip is simply their shown text, when
                    // it is not blank.
                    tip.Append(tb.Text);
                    isShow = true;
                }
                if (isShow)
                {
                    // A tooltip is built on every move or enter, so it follows any change of the
                    // cell text.
                    tb.ToolTip = new TextBlock() { Text = tip.ToString(), TextAlignment = TextAlignment.Left }; 
                }
                else
                {
                    tb.ToolTip = null;
                }
            }
        }

        private void MouseDownMoving(TextBox textbox)
        {
            // Position of the cell under the pointer, taken from its Border in the Grid.
            int rIdx = Grid.GetRow(textbox.Parent as Border);
            int cIdx = Grid.GetColumn(textbox.Parent as Border);
            ControlIndex currentIndex = new ControlIndex(rIdx, cIdx);
            // While the pointer has not yet left the pressed cell, moves inside it are ignored, so
            // a plain click with jitter does not redo the selection.
            if (rIdx == m_MouseDownIndex.RowIndex && cIdx == m_MouseDownIndex.ColIndex)
            {
                if (!m_IsMoved)
                {
                    return;
                }
            }
            else
            {
                // Once another cell is entered, returning to the pressed cell still reselects, so
                // the range can shrink back to that one cell.
                m_IsMoved = true;
            }
            // Selection becomes the rectangle from the press cell to this one, and the cells
            // selected at press time are then added back.
            RangeSelectBlocks(m_MouseDownIndex, currentIndex);
            foreach (ControlIndex idx in m_mouseDownBeforeIndexes)
            {
                AddSelectedBranch(idx.RowIndex, idx.ColIndex, m_AllBranchCellControlsDict[idx]);
            }
        }

        /// <summary>
        /// Select the blocks between start and end 
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        private void RangeSelectBlocks(ControlIndex startIndex,ControlIndex endIndex)
        {
            // Corners are sorted so the loops run from low to high whatever the drag direction.
            int startRowIdx = startIndex.RowIndex;
            int startColIdx = startIndex.ColIndex;
            int endRowIdx = endIndex.RowIndex;
            int endColIdx = endIndex.ColIndex;
            // Example: start (4,3), end (2,1) becomes rows 2..4 and columns 1..3.
            if (startRowIdx > endRowIdx)
            {
                int trInx = startRowIdx;
                startRowIdx = endRowIdx;
                endRowIdx = trInx;
            }
            if (startColIdx > endColIdx)
            {
                int tcInx = startColIdx;
                startColIdx = endColIdx;
                endColIdx = tcInx;
            }
            // The selection is replaced, not extended; callers re-add any cells that should stay
            // selected.
            ClearSelectedBranches();
            Dictionary<ControlIndex, TextBox> affectedIndexes = new Dictionary<ControlIndex, TextBox>();
            for (int rowIdx = startRowIdx; rowIdx <= endRowIdx; rowIdx++)
            {
                for (int colIdx = startColIdx; colIdx <= endColIdx; colIdx++)
                {
                    ControlIndex idx = new ControlIndex(rowIdx, colIdx);
                    // Cells above the diagonal don't exist and are skipped; rows 2..4 by columns
                    // 1..3 give 9 positions, of which 8 are cells because (2,3) is missing.
                    if (m_AllBranchCellControlsDict.Keys.Contains(idx))
                    {
                        AddSelectedBranch(idx.RowIndex, idx.ColIndex, m_AllBranchCellControlsDict[idx]);
                    }
                }
            }
        }

        private void BlockContextMenuOpening(object sender)
        {
            TextBox tb = sender as TextBox;
            int rowidx = Grid.GetRow(tb.Parent as Border);
            int colidx = Grid.GetColumn(tb.Parent as Border);
            // Right-clicking an unselected cell selects it first, as a click would; right-clicking
            // inside the selection keeps it, so the menu acts on all selected cells.
            if (!SelectedBranches.IsAlreadySelected(rowidx,colidx))
            {
                block_GotClicked(sender);
            }
            // The menu is rebuilt each time, so the enabled state of cut, copy and paste reflects
            // the current selection and clipboard.
            tb.ContextMenu = GetContextMenu();
        }

        private void displayCtrl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            BlockContextMenuOpening(sender);
        }

        private void displayCtrl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Both the ContextMenuOpening event and right button up go through the same handler,
            // so the selection and menu update whichever fires.
            BlockContextMenuOpening(sender);
        }

        private void block_GotClicked(object sender)
        {
            // The selection is changed before CellClicked is raised, so listeners see the new
            // count.
            block_Clicked(sender);
            OnCellClicked();
        }



        /// <summary>
        /// Called when a block is clicked
        /// </summary>
        /// <param name="sender"></param>
        private void block_Clicked(object sender)
        {
            // The sender must be a TextBox inside a Border placed in a Grid; position comes from
            // that Border.
            TextBox tb = sender as TextBox;
            int rowidx = Grid.GetRow(tb.Parent as Border);
            int colidx = Grid.GetColumn(tb.Parent as Border);
            
            if (IsShiftKeyDown)
            {
                // Shift with an empty selection behaves like a plain click on this cell.
                if (SelectedBranches.SelectedBranchesDic.Count == 0)
                {
                    AddSelectedBranch(rowidx, colidx, tb);                   
                }
                else
                {
                    KeyValuePair<ControlIndex, TextBox> kv = new KeyValuePair<ControlIndex, TextBox>();
                    // The anchor for Shift range selection is whichever entry the selection
                    // dictionary yields first.
                    foreach (KeyValuePair<ControlIndex, TextBox> kvp in SelectedBranches.SelectedBranchesDic)
                    {
                        kv = kvp;
                        break;
                    }
                    ControlIndex currentIndex = new ControlIndex(rowidx, colidx);
                    // The selection becomes the rectangle between the anchor and the clicked cell;
                    // cells outside it are dropped.
                    RangeSelectBlocks(kv.Key, currentIndex);
                }
            }
            else if (IsCtrlKeyDown)
            {
                // Ctrl toggles just this cell and leaves the rest of the selection as it is.
                if (SelectedBranches.IsAlreadySelected(rowidx,colidx))
                {
                    RemoveSelectedBranch(rowidx, colidx, tb);
                }
                else
                {
                    AddSelectedBranch(rowidx, colidx, tb);
                }
            }
            else
            {
                // A plain click replaces the whole selection with this cell.
                ClearSelectedBranches();
                AddSelectedBranch(rowidx, colidx, tb);
            }
            // Requests a new arrange pass on the clicked TextBox.
            tb.InvalidateArrange();
        }
        #endregion

        /// <summary>
        /// Get the specification object
        /// </summary>
        private SpecFileObject SpecificationObject
        {
            // Null when the owning editor is missing or has no spec loaded; the null-conditional
            // covers the first case.
            get { return m_parent.GetParent()?.CurrentSpecFile; }
        }

        /// <summary>
        /// Get the allowed for cut
        /// </summary>
        /// <returns></returns>
        public static bool AllowCut()
        {
            // Cut needs exactly one selected cell whose shown text is not blank; static, so it
            // reads only the shared selection.
            if (SelectedBranches.SelectedBranchesDic.Count != 1)
            {
                return false;
            }
            foreach (System.Windows.Controls.TextBox tb in SelectedBranches.SelectedBranchesDic.Values)
            {
                if (tb.Text.Trim() == "")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Get the allowed for copy
        /// </summary>
        /// <returns></returns>
        public static bool AllowCopy()
        {
            // Same rule as AllowCut: exactly one selected cell with non-blank shown text.
            if (SelectedBranches.SelectedBranchesDic.Count != 1)
            {
                return false;
            }
            foreach (System.Windows.Controls.TextBox tb in SelectedBranches.SelectedBranchesDic.Values)
            {
                if (tb.Text.Trim() == "")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Get the allowed for paste
        /// </summary>
        /// <returns></returns>
        public bool AllowPaste()
        {
            bool bAllow = false;
            // Without a spec nothing can be checked, so paste is refused.
            if (SpecificationObject == null)
            {
                return bAllow; 
            }

            bool isDeleted;
            ClipboardPartBlock pb;
            // Paste is allowed only when the clipboard holds a block from ClipboardHelper;
            // otherwise the result stays false.
            if (ClipboardHelper.GetDataObject(out pb))
            {
                // Header and branch sizes of each selected cell, from their tags; untagged cells
                // are left out.
                List<SelectedBranchesDimension> selectedDimList = new List<SelectedBranchesDimension>();
                foreach (var dt in SelectedBranches.SelectedBranchesDic.Values)
                {
                    TextBox tb = dt as System.Windows.Controls.TextBox;
                    if (tb != null)
                    {
                        ControlTag cTag = tb.Tag as ControlTag;
                        if (cTag != null)
                        {
                            SelectedBranchesDimension setDimension = new SelectedBranchesDimension(cTag.Header, cTag.Branch);
                            selectedDimList.Add(setDimension);
                        }
                    }
                }

                // With no tagged cells selected the result stays false.
                if (selectedDimList.Count > 0)
                {
                    switch (pb.BlockType)
                    {
                        case ClipboardPartBlock.PartBlockType.tString:
                            foreach (String strSymbol in MultiBranchDlgHelper.TryParseMultiBranches(pb.DataContent.ToString()))
                            {
                                foreach (SelectedBranchesDimension s in selectedDimList)
                                {
                                    // Every symbol of the pasted text must fit every selected
                                    // cell; the first failure ends both loops with false. An empty
                                    // symbol list leaves the result false.
                                    bAllow = BranchTableHelper.IsSymbolFitForBranchCell(SpecificationObject.PipePartSpecification, strSymbol, s.HeaderDiameter, s.BranchDiameter, true, out isDeleted);
                                    if (bAllow == false)
                                    {
                                        break;
                                    }
                                }
                                if (bAllow == false)
                                {
                                    break;
                                }
                            }
                            break;
                        case ClipboardPartBlock.PartBlockType.tSpecSheetEditorRows:
                            // Rows copied from the spec sheet editor are JSON; only a single row
                            // can be pasted, so any other count or a null result refuses the
                            // paste.
                            SpecSheetEditorRow[] arrSSER = JsonSerializer.Deserialize<SpecSheetEditorRow[]>(pb.DataContent.ToString());
                            if (arrSSER == null || arrSSER.Length != 1)
                            {
                                bAllow = false;
                                break;
                            }
                            SpecSheetEditorRow sserow = arrSSER[0];

                            string strBranchLegendSymbol = string.Empty;
                            bool bSameFamily = false;

                            // Looks for a legend symbol already mapped to the row's part family;
                            // the first match is used.
                            Dictionary<string, BranchSymbolPartTypeFamilyIDRelation> dictfamilySymbols = BranchTableHelper.GetCachedSymbolFamilyDict(m_parent.GetParent().CurrentSpecFile.PipePartSpecification, false);
                            foreach (var bspff in dictfamilySymbols.Values)
                            {
                                if (sserow.PartFamilyId == bspff.PartFamilyID)
                                {
                                    strBranchLegendSymbol = bspff.SymbolName;
                                    bSameFamily = true;
                                    break;
                                }
                            }

                            // if there is no same part family that is used in branch table,
                            // new symbol and part class to the branch table
                            foreach (SelectedBranchesDimension s in selectedDimList)
                            {
                                // For a known family the existing symbol is checked against each
                                // cell; otherwise a relation without symbol name is built from the
                                // row's class and family and the family itself is checked.
                                if (bSameFamily)
                                {
                                    // first check duplicate named symbol
                                    bAllow = BranchTableHelper.IsSymbolFitForBranchCell(SpecificationObject.PipePartSpecification, strBranchLegendSymbol, s.HeaderDiameter, s.BranchDiameter, true, out isDeleted);
                                }
                                else
                                {
                                    BranchSymbolPartTypeFamilyIDRelation bspff = new BranchSymbolPartTypeFamilyIDRelation(null, sserow.ClassName, sserow.PartFamilyId);
                                    bAllow = BranchTableHelper.IsPartFamilyFitForBranchCell(SpecificationObject.PipePartSpecification, bspff, s.HeaderDiameter, s.BranchDiameter, true, out isDeleted);
                                }
                                if (bAllow == false)
                                {
                                    break;
                                }
                            }
                            break;
                    }
                }
            }
            // The result reflects the last check made; a loop ends on the first cell that refuses.
            return bAllow;
        }

        /// <summary>
        /// get the context menu
        /// </summary>
        /// <returns></returns>
        private ContextMenu GetContextMenu()
        {
            ContextMenu contextMenu = new ContextMenu();
            // StaysOpen false closes the menu when focus leaves it.
            contextMenu.StaysOpen = false;
            MenuItem dummyItem = new MenuItem();
            dummyItem.Header = Resources.IDS_BRANCH_TABLE_CONTEXT_MENU_CUT;
            dummyItem.Click += new RoutedEventHandler(cutItem_Click);
            // Cut, copy and paste are always listed but only enabled when the matching check
            // passes for the current selection and clipboard.
            dummyItem.IsEnabled = AllowCut();
            contextMenu.Items.Add(dummyItem);

            System.Windows.Controls.MenuItem copyItem = new System.Windows.Controls.MenuItem();
            copyItem.Header = Resources.IDS_BRANCH_TABLE_CONTEXT_MENU_COPY;
            copyItem.Click += new RoutedEventHandler(copyItem_Click);
            copyItem.IsEnabled = AllowCopy();
            contextMenu.Items.Add(copyItem);

            System.Windows.Controls.MenuItem pasteItem = new System.Windows.Controls.MenuItem();
            pasteItem.Header = Resources.IDS_BRANCH_TABLE_CONTEXT_MENU_PASTE;
            pasteItem.Click += new RoutedEventHandler(pasteItem_Click);
            pasteItem.IsEnabled = AllowPaste();
            contextMenu.Items.Add(pasteItem);

            contextMenu.Items.Add(new Separator());
            // One item per symbol name from the editor; clicking one sets that symbol as the text
            // of the selected cells through an edit event.
            foreach (string symbol in m_parent.GetParent().GetSymolNames())
            {
                MenuItem nitem = new MenuItem();
                nitem.Click += new RoutedEventHandler(symbolMenuItem_Click);
                nitem.Header = symbol;
                contextMenu.Items.Add(nitem);
            }
            contextMenu.Items.Add(new Separator());
            MenuItem selectionItem = new MenuItem();
            selectionItem.Click += new RoutedEventHandler(mutiItem_Click);
            selectionItem.Header = Resources.IDS_MULTI_BRANCH_SELECTION;
            // The multi-branch dialog needs legend symbols to choose from, so its item is disabled
            // when the legend is empty.
            selectionItem.IsEnabled = m_parent.LegendSymbolList.Count > 0;
            contextMenu.Items.Add(selectionItem);
            // Only MenuItems are aligned; the two separators are left as they are.
            foreach (var item in contextMenu.Items)
            {
                MenuItem mi = item as MenuItem;
                if (mi != null)
                {
                    mi.HorizontalAlignment = HorizontalAlignment.Left;
                }
            }
            return contextMenu;
        }

        void pasteItem_Click(object sender, RoutedEventArgs e)
        {
            PerformPaste();
        }

        void copyItem_Click(object sender, RoutedEventArgs e)
        {
            PerformCopy();
        }

        void cutItem_Click(object sender, RoutedEventArgs e)
        {
            PerformCut();
        }

        /// <summary>
        /// Paste the text from the clipboard for branch cell
        /// </summary>
        public void PerformPaste()
        {
            // Check to see whether the data object is there and has the correct format.
            ClipboardPartBlock pb;
            // No fit checks are made here; the menu enables paste only when AllowPaste passes.
            if (ClipboardHelper.GetDataObject(out pb))
            {
                switch (pb.BlockType)
                {
                    case ClipboardPartBlock.PartBlockType.tString:
                        // Plain text is passed on as the new cell text through the edit event.
                        RaiseBranchTableEditEvent(pb.DataContent.ToString());
                        break;
                    case ClipboardPartBlock.PartBlockType.tSpecSheetEditorRows:
                        // A single spec sheet row either maps onto an existing legend symbol or
                        // gets a new one.
                        SpecSheetEditorRow[] arrSSER = JsonSerializer.Deserialize<SpecSheetEditorRow[]>(pb.DataContent.ToString());
                        if (arrSSER != null && arrSSER.Length == 1)
                        {
                            SpecSheetEditorRow sserow = arrSSER[0];
                            bool bSameFamily = false;

                            Dictionary<string, BranchSymbolPartTypeFamilyIDRelation> dictfamilySymbols = BranchTableHelper.GetCachedSymbolFamilyDict(m_parent.GetParent().CurrentSpecFile.PipePartSpecification, false);

                            string strBranchLegendSymbol = string.Empty;
                            foreach (var bspff in dictfamilySymbols.Values)
                            {
                                if (sserow.PartFamilyId == bspff.PartFamilyID)
                                {
                                    strBranchLegendSymbol = bspff.SymbolName;
                                    bSameFamily = true;
                                    break;
                                }
                            }

                            // if there is no same part family that is used in branch table,
                            // new symbol and part class to the branch table
                            if (bSameFamily == false)
                            {
                                // A part family not yet used in the table gets a new legend
                                // symbol, which also sets the selected cells and opens the setup
                                // dialog.
                                AddPartSymbolToBranchTable(sserow);
                            }
                            else
                            {
                                // An already used family only writes its existing symbol to the
                                // selected cells.
                                RaiseBranchTableEditEvent(strBranchLegendSymbol);
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Add "New symbol" to Branch Symbol Legend for Part symbol and Part Class that is not used in branch table
        /// </summary>
        /// <param name="specSheetEditorRow">a part used in spec sheet</param>
        private void AddPartSymbolToBranchTable(SpecSheetEditorRow specSheetEditorRow)
        {
            // Needs the parent-based constructor and a loaded spec; otherwise nothing happens.
            if (m_parent == null || m_parent.GetParent().CurrentSpecFile == null)
            {
                return;
            }

            // A null row from the helper means no symbol can be made from this part, so nothing is
            // added.
            BranchSymbolRow branchSymbolRow = Helper.GetBranchSymbolRowFromSpecSheetEditorRow(specSheetEditorRow, m_parent.GetParent().CurrentSpecFile.PipePartSpecification);
            if (branchSymbolRow == null)
            {
                return;
            }
            // add new symbol row.
            BranchSymbolRowData branchSymbolRowData = new BranchSymbolRowData(new ArrayList { branchSymbolRow });
            // The new legend row is inserted through the SnC manager before the cells refer to it.
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.InsertBranchSymbolRows, branchSymbolRowData));

            // we need to raise branch table edit event for the selected cell after adding branch symbol row and before showing Branch Table Setup dlg
            RaiseBranchTableEditEvent(branchSymbolRow.BranchLegendSymbol);

            // The setup dialog opens with the new row to select, owned by the main window and kept
            // off the taskbar.
            BranchTableSetupDlg dlg = new BranchTableSetupDlg(ref m_SnCManager)
            {
                ShowInTaskbar = false,
                Owner = m_SnCManager.MainWindow,
                CurrentSpec = m_parent.GetParent().CurrentSpecFile,
                NeedToSelectNewRow = true
            };

            bool? bResult = dlg.ShowDialog();

            // ShowDialog returns a nullable bool; only an explicit true refreshes the editor
            // window, while cancel or close leaves it as it is.
            if (bResult == true)
            {
                m_parent.GetParent().RefreshWindow(false);
            }
        }

        private void CopyBlockToClipBoard(ClipboardPartBlock.PartBlockType blockType, Object obj)
        {
            // Wraps the data with its type tag, so paste and AllowPaste can tell text from spec
            // sheet rows.
            ClipboardPartBlock pb = new ClipboardPartBlock();
            pb.BlockType = blockType;
            pb.DataContent = obj;
            ClipboardHelper.SetDataObject(pb);

        }

        /// <summary>
        /// Copy the text of the branch cell to the clipboard
        /// </summary>
        public void PerformCopy()
        {
            // Copy only works on a single selected cell.
            if (SelectedBranches.SelectedBranchesDic.Count != 1)
            {
                return;
            }
            try
            {
                string strText = "";
                
                foreach (System.Windows.Controls.TextBox tb in SelectedBranches.SelectedBranchesDic.Values)
                {
                    ControlTag tag = tb.Tag as ControlTag;
                    if (tag == null)
                    {
                        break;
                    }
                    // The full tag text is copied, not the display-formatted text; a cell without
                    // a tag copies an empty string.
                    strText = tag.Text;
                    break;
                }
                // Clipboard failures, which can surface as ExternalException, and any other
                // exception are swallowed, so copy fails silently.
                CopyBlockToClipBoard(ClipboardPartBlock.PartBlockType.tString, strText);

            }
            catch (ExternalException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies the single selected cell's full text, then clears the cell by raising an edit
        /// with empty text.
        /// </summary>
        public void PerformCut()
        {
            if (SelectedBranches.SelectedBranchesDic.Count != 1)
            {
                return;
            }
            // Copy and clear are in one try block: if the clipboard write throws, the clear is
            // skipped and the cell keeps its text.
            try
            {
                string strText = "";
                
                foreach (System.Windows.Controls.TextBox tb in SelectedBranches.SelectedBranchesDic.Values)
                {
                    ControlTag tag = tb.Tag as ControlTag;
                    if (tag == null)
                    {
                        break;
                    }
                    strText = tag.Text;
                    break;
                }
                // copy
                CopyBlockToClipBoard(ClipboardPartBlock.PartBlockType.tString, strText);

                // clear
                ExcuteSetBranchCommmand(String.Empty);
            }
            catch (ExternalException)
            {
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Get the control by the control's index
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="colIndex"></param>
        /// <returns></returns>
        public TextBox GetControlByControlIndex(int rowIndex,int colIndex)
        {
            TextBox cell = null;
            ControlIndex idx = new ControlIndex(rowIndex, colIndex);
            // Returns null for positions with no branch cell, including everything above the
            // diagonal and the header cells.
            if (allControlsWithBorder.ContainsKey(idx))
            {
                cell = allControlsWithBorder[idx];
            }
            return cell;
        }

        private void mutiItem_Click(object sender, RoutedEventArgs e)
        {
            ExcuteMultiBranchSelectionCommand(m_parent.GetParent().CurrentSpecFile);
        }

        /// <summary>
        /// Show mult-dialog
        /// </summary>
        public void ExcuteMultiBranchSelectionCommand(SpecFileObject currentSpec)
        {
            // The dialog is only shown with a spec loaded and at least one legend symbol.
            if (currentSpec == null)
            {
                return;
            }
            if (m_parent.LegendSymbolList == null || m_parent.LegendSymbolList.Count == 0)
            {
                return;
            }
            // The dialog starts from the text of the current selection and is modal, owned by the
            // main window.
            MultiBranchSelDlg dlg = new MultiBranchSelDlg(ref m_SnCManager)
            {
                SelectedBranchSymbols = SelectedBranches.GetCurrentSelectedText(),
                CurrentSpect = currentSpec,
                ShowInTaskbar = false,
                Owner = m_SnCManager.MainWindow
            };

            dlg.ShowDialog();

        }

        /// <summary>
        /// Shorthand for setting plain branch text on the selected cells.
        /// </summary>
        public void RaiseBranchTableEditEvent(string text)
        {
            RaiseBranchTableEditEvent(BranchTableCellEditedType.BranchText, text);
        }

        public void RaiseBranchTableEditEvent(BranchTableCellEditedType type, Object data)
        {
            BranchTableCellEditedData editedData = new BranchTableCellEditedData(type, data);
            // This class only raises the event through the SnC manager and does not touch the
            // cells itself.
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.BranchTableEditeCell, editedData));
        }

        /// <summary>
        /// Setup the branch text by the user
        /// </summary>
        /// <param name="text"></param>
        public void ExcuteSetBranchCommmand(string text)
        {
            // Passing an empty string clears the selected cells; PerformCut uses it that way.
            RaiseBranchTableEditEvent(text);
        }

        /// <summary>
        /// Set the symbol
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void symbolMenuItem_Click(object sender, RoutedEventArgs e)
        {
             // The clicked item's header is the symbol name itself, as set in GetContextMenu.
             string sSymbol = (sender as MenuItem).Header.ToString();
             ExcuteSetBranchCommmand(sSymbol);
        }


        /// <summary>
        /// Get branch from spec object
        /// </summary>
        /// <param name="strHeader"></param>
        /// <param name="strBranch"></param>
        /// <returns></returns>
        private string GetBranchName(string strHeader, string strBranch)
        {
            // Both size strings are turned into nominal diameters before the spec lookup.
            NominalDiameter header = Helper.FromString(strHeader);
            NominalDiameter branch = Helper.FromString(strBranch);
            SpecFileObject SpecificationObject = m_parent.GetParent().CurrentSpecFile;
            // The local shadows the SpecificationObject property; with no spec the cell is empty.
            if (SpecificationObject == null)
            {
                return string.Empty;
            }
            PartsRepository.Specification.BranchTable bt = SpecificationObject.PipePartSpecification.BranchTable.Branches;

            // Size pairs with no branch table entry give an empty cell.
            if (!bt.Contains(header, branch))
            {
                return string.Empty;
            }
            BranchTableItem bti = bt[header, branch];
            // Symbols of the entry are joined with commas into the cell's full text.
            return this.GetStringFromStringCollection(bti.Branches);
        }

        /// <summary>
        /// Get the selected as a printout
        /// </summary>
        /// <returns></returns>
        public Grid GetPrintElement(double Width, double Height)
        {
            // Builds a separate grid for printing, with plain TextBox copies of the branch cells.
            Grid grid = new Grid() 
            { 
                HorizontalAlignment = HorizontalAlignment.Stretch, 
                VerticalAlignment = VerticalAlignment.Stretch,                
            };

            int length = CenterGrid.RowDefinitions.Count;
            // With no row definitions there is no table, so an empty grid is returned.
            if (length == 0)
            {
                return grid;
            }
            // N+1 equal rows and columns, matching the centre grid, so each copy keeps its row and
            // column index; row 0 and column 0 stay empty because cells start at 1.
            for (int i = 0; i < length; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            // Only branch cells are printed; header cells are not in this list.
            foreach (var c in m_allControls)
            {
                TextBox tb = c as TextBox;
                if (tb != null)
                {
                    // Position is read from the live cell's Border so the copy lands in the same
                    // place.
                    int colIdx = Grid.GetColumn(tb.Parent as Border);
                    int rowIdx = Grid.GetRow(tb.Parent as Border);

                    TextBox ntb = new TextBox();
                    ntb.Background = tb.Background;
                    ntb.Foreground = tb.Foreground;
                    ntb.FontFamily = tb.FontFamily;
                    ntb.TextWrapping = TextWrapping.Wrap;
                    // The printout shows the full tag text rather than the display-formatted text;
                    // untagged cells print their shown text.
                    ControlTag tag = tb.Tag as ControlTag;
                    if(tag == null)
                    {
                        ntb.Text = tb.Text;
                    }
                    else
                    {
                        ntb.Text = tag.Text;
                    }

                    grid.Children.Add(ntb);
                    Grid.SetColumn(ntb, colIdx);
                    Grid.SetRow(ntb, rowIdx);

                    // setup the horizontal and vertical alignment which are different from others
                    if (colIdx == 0 || rowIdx == length - 1)
                    {
                        // Content is centred for column 0 or the last row; with 4 sizes the last
                        // row is row 4, the bottom row of the triangle.
                        ntb.HorizontalContentAlignment = HorizontalAlignment.Center;
                        ntb.VerticalContentAlignment = VerticalAlignment.Center;
                    }
                }
            }
            return grid;
        }

        private string GetStringFromStringCollection(StringCollection collection)
        {
            // Joins with commas and no spaces: [T, R] gives "T,R", one item gives just that item,
            // and an empty collection gives an empty string.
            string retVal = string.Empty;
            for (int rowIdx = 0; rowIdx < collection.Count; rowIdx++)
            {
                if (rowIdx == 0)
                {
                    retVal = collection[rowIdx];
                }
                else
                {
                    // adding the , as the separater
                    retVal = retVal + "," + collection[rowIdx];
                }
            }
            return retVal;
        }

        #region sync delete / rename symbols on display
        /// <summary>
        /// Sync deleted / replaced / renamed symbols on branch cell display and its dictionary
        /// </summary>
        public void UpdateBranchCellsDisplay()
        {
            // Needs the parent and a loaded spec; the static removal and rename lists are not
            // cleared when it returns early here.
            if (m_parent == null || m_parent.GetParent() == null)
            {
                return;
            }
            if (m_parent.GetParent().CurrentSpecFile == null)
            {
                return;
            }

            // Removed and renamed symbols are gathered in shared static lists by the table setup;
            // this method applies them to every cell and then empties both lists.
            bool bNeedToDeleteOrReplace = (BranchTableSetupHelper.BranchTalbeSetupRemovedSymbols.Count > 0);
            StringCollection removedList = null;

            ArrayList branchCellTextData = null;

            if (bNeedToDeleteOrReplace)
            {
                removedList = BranchTableSetupHelper.BranchTalbeSetupRemovedSymbols;
            }

            // The list is referenced, not copied, so it is read as it stands at the time of the
            // loop.
            bool bNeedToRename = BranchTableSetupHelper.BranchTalbeSetupRenamedList.Count > 0;
            List<BranchSymbolRenameItem> renamedList = null;
            if (bNeedToRename)
            {
                renamedList = BranchTableSetupHelper.BranchTalbeSetupRenamedList;
            }
            // The change list is only created when there is something to apply, and only read
            // under the same condition below.
            if (bNeedToDeleteOrReplace || bNeedToRename)
            {
                branchCellTextData = new ArrayList();
            }

            DisplayBranchCellsStyle displayStyle = m_parent.GetParent().DisplayBranchCellsStyle;
            bool isDisplayShaded = m_parent.GetParent().EditorSettings.IsDisplayCellShaded;

            // Every branch cell is revisited, so its display text and background also pick up the
            // current display style and shading setting.
            foreach (var dt in m_AllBranchCellControlsDict.Values)
            {
                TextBox tb = dt as System.Windows.Controls.TextBox;

                ControlTag tag = tb.Tag as ControlTag;
                if (tag != null)
                {
                    // Works on the parsed full text of the tag, not on the shown text.
                    System.Collections.Specialized.StringCollection specCol = MultiBranchDlgHelper.TryParseMultiBranches(tag.Text);
                    
                    bool bNeedToUpdateBranchCellString = false;
                    if (bNeedToDeleteOrReplace)
                    {
                        foreach (string deletedSymbol in removedList)
                        {
                            // StringCollection.Remove drops only the first match of each removed
                            // symbol.
                            if (specCol.Contains(deletedSymbol))
                            {
                                bNeedToUpdateBranchCellString = true;
                                specCol.Remove(deletedSymbol);
                            }
                        }
                    }
                    if (bNeedToRename)
                    {
                        foreach (BranchSymbolRenameItem changes in renamedList)
                        {
                            if (specCol.Contains(changes.OriginalName))
                            {
                                bNeedToUpdateBranchCellString = true;
                                // A rename keeps the symbol in its place. Renames run in list
                                // order against the updated collection, so A to B followed by B to
                                // C turns A into C.
                                int idx = specCol.IndexOf(changes.OriginalName);
                                specCol.RemoveAt(idx);
                                specCol.Insert(idx, changes.NewName);
                            }
                        }
                    }

                    if (bNeedToUpdateBranchCellString)
                    {
                        // Example: [A, B] with B removed and A renamed to C becomes [C], and that
                        // text is queued for the cell.
                        string text = Helper.GetAllBranchCellText(specCol); // this will remove the deleted symbol and replace it with new symbol or the symbol on renaming
                        SpecifiedBranchCell specifiedBranchCell = new SpecifiedBranchCell(tag.RowIndex, tag.ColIndex, text);
                        branchCellTextData.Add(specifiedBranchCell);
                    }
                    else
                    {
                        // text that is only displayed on the branch cell
                        string displayText = Helper.FormatBranchCellText(displayStyle, specCol);
                        // Unchanged cells only get their shown text refreshed; changed cells are
                        // updated by the edit event below, not here.
                        tb.Text = displayText;
                    }

                    // The background is computed from the updated collection, so a cell left empty
                    // after removal gets the plain brush.
                    tb.Background = GetCellBackgroundBrush(tag, specCol, isDisplayShaded);
                }
            }

            // All changed cells go out in one edit event carrying a list of row, column and new
            // text.
            if ((bNeedToDeleteOrReplace || bNeedToRename) && branchCellTextData.Count > 0)
            {
                RaiseBranchTableEditEvent(BranchTableCellEditedType.BranchTableSetupBranchCellText, branchCellTextData);
            }

            // Both lists are emptied after use, so a later call with no new changes only refreshes
            // display and backgrounds.
            BranchTableSetupHelper.BranchTalbeSetupRemovedSymbols.Clear();
            BranchTableSetupHelper.BranchTalbeSetupRenamedList.Clear();
        }
        #endregion

        /// <summary>
        /// Get the cell background based on the control and status of SpecSheet
        /// </summary>
        /// <param name="csonntrol"></param>
        /// <param name="cell"></param>
        /// <returns></returns>
        public static Brush GetCellBackgroundBrush(PipePartSpecification spec, TextBox cell, bool bSelected, bool bNeedShaded)
        {
            // Untagged cells and a missing spec keep their current background.
            ControlTag tag = cell.Tag as ControlTag;
            if (spec == null || tag == null)
            {
                return cell.Background;
            }

            // The result of IsBranchSizeUnavailableForCell is negated before being passed as the
            // availability flag.
            bool bAvailable = BranchTableHelper.IsBranchSizeUnavailableForCell(tag.RowIndex, tag.ColIndex);
            return GetCellBackgroundBrush(tag, !bAvailable, bSelected, bNeedShaded);
        }
        public static Brush GetCellBackgroundBrush(ControlTag tag, StringCollection textCollection, bool bNeedShaded)
        {
            // Here an empty or missing collection returns the plain brush before selection or
            // availability is checked.
            if (tag == null || textCollection == null || textCollection.Count <= 0)
            {
                return UNSELECTEDBRUSH;
            }
            // Selection is read from the shared dictionary, so the brush follows the current
            // selection.
            bool bSelected = SelectedBranches.IsAlreadySelected(tag.RowIndex, tag.ColIndex);
            bool bAvailable = BranchTableHelper.IsBranchSizeUnavailableForCell(tag.RowIndex, tag.ColIndex);
            return GetCellBackgroundBrush(tag, !bAvailable, bSelected, bNeedShaded, textCollection);
        }
        /// <summary>
        /// Takes the availability flag as given, with no negation; untagged cells keep their
        /// current background.
        /// </summary>
        public static Brush GetCellBackgroundBrush(TextBox cell, bool bAvailable, bool bSelected, bool bNeedShaded)
        {
            ControlTag tag = cell.Tag as ControlTag;
            if (tag == null)
            {
                return cell.Background;
            }
            return GetCellBackgroundBrush(tag, bAvailable, bSelected, bNeedShaded);
        }
        /// <summary>
        /// Used while building cells; selection and availability are both looked up from the tag's
        /// position.
        /// </summary>
        public static Brush GetCellBackgroundBrush(TextBox cell, ControlTag tag, bool bNeedShaded)
        {
            if (tag == null)
            {
                return cell.Background;
            }
            bool bSelected = SelectedBranches.IsAlreadySelected(tag.RowIndex, tag.ColIndex);
            bool bAvailable = BranchTableHelper.IsBranchSizeUnavailableForCell(tag.RowIndex, tag.ColIndex);
            return GetCellBackgroundBrush(tag, !bAvailable, bSelected, bNeedShaded);
        }
        /// <summary>
        /// Priority: selected, then unavailable, then empty, then shaded when shading is on and the
        /// cell holds more than one symbol, else plain. Example: two symbols, available,
        /// unselected, shading on gives light grey.
        /// </summary>
        private static Brush GetCellBackgroundBrush(ControlTag tag, bool bAvailable, bool bSelected, bool bNeedShaded, StringCollection textCollection = null)
        {
            if (bSelected)
            {
                return SELECTEDBACKGROUNDBRUSH;
            }
            if (bAvailable == false)
            {
                return UNAVAILABLEBRUSH;
            }
            // When no collection is passed, the tag's full text is parsed here.
            if (textCollection == null)
            {
                textCollection = MultiBranchDlgHelper.TryParseMultiBranches(tag.Text);
            }
            if (tag == null || textCollection == null || textCollection.Count <= 0)
            {
                return UNSELECTEDBRUSH;
            }
            // A cell with a single symbol stays plain even when shading is on.
            if (bNeedShaded && textCollection.Count > 1)
            {
                return SHADEDBACKGROUNDBRUSH;
            }
            return UNSELECTEDBRUSH;
        }


        /// <summary>
        /// Auto fit the grid
        /// </summary>
        public void ResizeGrid()
        {
            // Both flags start hidden and are only switched on when the table overflows the room
            // left beside the headers.
            ScrollBarVisibility horvisibility = ScrollBarVisibility.Hidden;
            ScrollBarVisibility vertvisibility = ScrollBarVisibility.Hidden;
            // Available room is the parent's actual size less the margin, which is zero.
            double width = m_parent.ActualWidth - GRIDMARGIN;
            double height = m_parent.ActualHeight - GRIDMARGIN;
            m_parent.GD.Height = height;
            m_parent.GD.Width = width;

            // The combo container margin is reset on each call and widened below only when the
            // table overflows vertically.
            m_parent.ComboContainer.Margin = new Thickness(0, 5, 0, 0);

            // With no sizes the scroll bars are hidden and the viewers keep their previous sizes.
            if (m_strAvailalbeSizes == null || m_strAvailalbeSizes.Count == 0)
            {
                m_parent.SetScrollBarStatus(horvisibility, vertvisibility);
                return;
            }

            int inxCount = m_strAvailalbeSizes.Count;

            double cellWidth = m_cellWidth;
            double cellHeight = m_cellHeight;
            // Full table size: 10 sizes at ratio 1 give 600 x 500.
            double expWidth = cellWidth * inxCount;
            double expHeight = cellHeight * inxCount;
            double bottomHei = cellHeight;
            // The width left for the bottom headers and the centre is the parent width minus one
            // cell for the left header column.
            double leftWid = width - cellWidth;
            double bhei = 0;
            double leftHei = height - cellHeight;
            double leftThick = cellWidth;
            // Example: width 500, cell width 60 and 10 sizes: 600 > 440, so the left viewer loses
            // a scroll-bar width of height, the bottom viewer gains it and vertvisibility becomes
            // visible.
            if (expWidth > width - cellWidth)
            {
                // display h scrollbal
                leftHei -= SystemParameters.VerticalScrollBarWidth;
                bottomHei += SystemParameters.VerticalScrollBarWidth;
                vertvisibility = ScrollBarVisibility.Visible;
            }

            // Example: height 400, cell height 50 and 10 sizes: 500 > 350, so horvisibility
            // becomes visible and the bottom border gets a scroll-bar height.
            if (expHeight > height - cellHeight)
            {
                // display v scrollbar
                bhei = SystemParameters.HorizontalScrollBarHeight;
                horvisibility = ScrollBarVisibility.Visible;
               
                // The combo container is moved in by a scroll-bar width on the right to leave room
                // for it.
                m_parent.ComboContainer.Margin = new Thickness(0, 5, SystemParameters.VerticalScrollBarWidth, 0);
            }

            // A negative size, as happens in a very small window, is clamped to 0, since a
            // negative Height or Width throws in WPF.
            m_parent.BottomScrollViewer.Height = bottomHei >= 0 ? bottomHei : 0;
            m_parent.BottomScrollViewer.Width = leftWid >= 0 ? leftWid : 0;
            m_parent.LeftScrollViewer.Height = leftHei >= 0 ? leftHei : 0;
            m_parent.LeftScrollViewer.Width = leftThick >= 0 ? leftThick : 0;
            // These two lines are the same for performance consideration
            m_parent.CenterScrollViewer.Height = m_parent.LeftScrollViewer.Height;
            // The centre viewer takes its height from the left viewer and its width from the
            // bottom viewer, so rows and columns line up with their headers.
            m_parent.CenterScrollViewer.Width = m_parent.BottomScrollViewer.Width;
            // Stays zero unless the table overflows vertically, in which case it takes a
            // scroll-bar height.
            m_parent.BottomtBorder.Width = bhei;
            // The centre grid gets the full table size, so the centre viewer scrolls over it when
            // it exceeds the visible area.
            CenterGrid.Height = expHeight;
            CenterGrid.Width = expWidth;
            m_parent.SetScrollBarStatus(horvisibility, vertvisibility);
        }
        #endregion
    }
}
