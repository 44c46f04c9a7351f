/*
 * A WPF control that shows the branch table of the parent editor's current spec file, together
 * with a legend of symbols and a notes panel. On Loaded it builds a BranchTableControls instance,
 * which does the grid work, fills the legend, and then starts two background checkers over every
 * branch cell control: one for unavailable branch sizes and one for branch symbols that need
 * deleting. Undo and Redo are routed to the current spec's UndoRecorder, and the parent window is
 * refreshed after each. Three scroll viewers mirror each other's offsets so the headers stay
 * aligned with the center grid. SetParent must be called before the control loads, because the
 * load path and most handlers read m_parent without a null check.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for BranchTable.xaml
    /// </summary>
    public partial class BranchTable : UserControl
    {
        #region Constructors
        /// <summary>
        /// Shared manager, received by ref. It supplies the owner window for dialogs and raises
        /// focus events, and it is passed on by ref to BranchTableControls and the setup dialog.
        /// </summary>
        private SnCManager m_SnCManager;
        /// <summary>
        /// Stays null until SetParent runs. The command handlers, the legend code and
        /// GetAvailableSizes dereference it directly.
        /// </summary>
        private BranchTableEditorV2 m_parent = null;
        public BranchTableEditorV2 GetParent() { return this.m_parent; }
        /// <summary>
        /// Besides storing the parent, hands it to both checkers. They already exist because the
        /// constructor creates them, so this may be called any time after construction.
        /// </summary>
        public void SetParent(BranchTableEditorV2 parent)
        {
            this.m_parent = parent;
            m_checkBranchCellAvailableThead.SetBranchTableEditor(this.m_parent);
            m_checkNeedToDeleteSymbolThread.SetBranchTableEditor(this.m_parent);
        }

        /// <summary>
        /// Gives callers the BranchTableGrid element declared in XAML.
        /// </summary>
        public System.Windows.Controls.Grid ControlContainer
        {
            get
            {
                return BranchTableGrid;
            }
        }

        /// <summary>
        /// Created once in the constructor and restarted through Start each time the checks run, so
        /// one instance serves every load.
        /// </summary>
        CheckBranchSymbolAvailabilityForCells m_checkBranchCellAvailableThead;
        CheckNeedToDeleteSymbol m_checkNeedToDeleteSymbolThread;

        /// <summary>
        /// InitializeComponent runs first so the named XAML elements exist before the handlers and
        /// command bindings that touch them are attached.
        /// </summary>
        public BranchTable(ref SnCManager sncManager)
        {
            // Initialization Code
            this.InitializeComponent();
            m_SnCManager = sncManager;

            // Register Events Code
            this.Loaded += new RoutedEventHandler(BranchTable_Loaded);
            this.SizeChanged += new SizeChangedEventHandler(BranchTable_SizeChanged);

            // Command Bindings.
            BranchTable_CommandBinding();

            m_checkBranchCellAvailableThead = new CheckBranchSymbolAvailabilityForCells();
            m_checkNeedToDeleteSymbolThread = new CheckNeedToDeleteSymbol();
        }

        // Command Bindings related code. ******************
        private void BranchTable_CommandBinding()
        {
            // Undo has normal handlers and also preview handlers that run the same logic and mark
            // the event Handled. Preview routing reaches this control before an inner TextBox, so
            // the spec's undo history is used instead of the text box's own.
            CommandBinding BranchTableCommandUndo = new CommandBinding(ApplicationCommands.Undo, UndoCommandHandler, CanUndoHandler);
            BranchTableCommandUndo.PreviewCanExecute += new CanExecuteRoutedEventHandler(UndoBinding_PreviewCanExecute);
            BranchTableCommandUndo.PreviewExecuted += new ExecutedRoutedEventHandler(UndoBinding_PreviewExecuted);

            CommandBinding BranchTableCommandRedo = new CommandBinding(ApplicationCommands.Redo, RedoCommandHandler, CanRedoHandler);
            BranchTableCommandRedo.PreviewCanExecute += new CanExecuteRoutedEventHandler(RedoBinding_PreviewCanExecute);
            BranchTableCommandRedo.PreviewExecuted += new ExecutedRoutedEventHandler(RedoBinding_PreviewExecuted);

            // Copy gets only a PreviewCanExecute handler. This binding decides whether Copy is
            // enabled, and the copy itself is carried out elsewhere.
            CommandBinding BranchTableCommandCopy = new CommandBinding(ApplicationCommands.Copy);
            BranchTableCommandCopy.PreviewCanExecute += new CanExecuteRoutedEventHandler(CopyBinding_PreviewCanExecute);

            this.CommandBindings.Add(BranchTableCommandUndo);
            this.CommandBindings.Add(BranchTableCommandRedo);
            this.CommandBindings.Add(BranchTableCommandCopy);
        }

        private void CopyBinding_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled state comes from BranchTableControls.AllowCopy. Setting Handled stops child
            // elements from answering CanExecute differently.
            e.CanExecute = BranchTableControls.AllowCopy();
            e.Handled = true;
        }

        private void UndoBinding_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            UndoCommandHandler(sender, e);
            e.Handled = true;
        }

        private void RedoBinding_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RedoCommandHandler(sender, e);
            e.Handled = true;
        }

        private void UndoBinding_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CanUndoHandler(sender, e);
            e.Handled = true;
        }

        private void RedoBinding_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CanRedoHandler(sender, e);
            e.Handled = true;
        }

        /// <summary>
        /// Undoes exactly one step on the current spec's recorder, then refreshes the parent with
        /// true. Without a spec nothing happens.
        /// </summary>
        private void UndoCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_parent.CurrentSpecFile != null)
            {
                m_parent.CurrentSpecFile.UndoRecorder.Undo(1);
                m_parent.RefreshWindow(true);
            }
        }

        /// <summary>
        /// Undo is disabled when there is no current spec or its undo stack is empty.
        /// </summary>
        private void CanUndoHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (m_parent.CurrentSpecFile != null)
            {
                e.CanExecute = !m_parent.CurrentSpecFile.UndoRecorder.IsUndoStackEmpty;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Redo is called with no step count. As with undo, the parent window is refreshed
        /// afterwards.
        /// </summary>
        private void RedoCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_parent.CurrentSpecFile != null)
            {
                m_parent.CurrentSpecFile.UndoRecorder.Redo();
                m_parent.RefreshWindow(true);
            }
        }

        private void CanRedoHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (m_parent.CurrentSpecFile != null)
            {
                e.CanExecute = !m_parent.CurrentSpecFile.UndoRecorder.IsRedoStackEmpty;
            }
            else
            {
                e.CanExecute = false;
            }
        }


        // Loaded Event
        private void BranchTable_Loaded(object sender, RoutedEventArgs e)
        {
            // Must come first: it creates m_branchTableControls, and both checks below quietly do
            // nothing while that field is null.
            this.ExtraInitializeComponent();

            //initialize existing value
            RetrieveExistingValue();

            //check if branch sizes are available.
            CheckBranchSizeAvailable();

            // check branch symbols need to be deleted.
            IsNeedDeleteBranchSymbolCheck();

        }//BranchTable_Loaded
        /// <summary>
        /// Empty body; the load sequence still calls it.
        /// </summary>
        private void RetrieveExistingValue()
        {
        }//RetrieveExistingValue

        /// <summary>
        /// Public so other code can rerun the size check. It skips when the parent or the table
        /// controls are missing, for example before Loaded. The helper's cached parts are updated
        /// before the checker starts on every cell control.
        /// </summary>
        public void CheckBranchSizeAvailable()
        {
            if (m_parent != null && m_branchTableControls != null)
            {
                BranchTableHelper.UpdateCachedPartsByFamilyID();
                m_checkBranchCellAvailableThead.Start(this.m_parent.CurrentSpecFile, this.m_branchTableControls.AllBranchCellControlsDict.Values);
            }
        }

        private void IsNeedDeleteBranchSymbolCheck()
        {
            if (m_parent != null && m_branchTableControls != null)
            {
                // Runs the deletion check over every branch cell control of the current spec,
                // passing null as the third argument.
                this.m_checkNeedToDeleteSymbolThread.Start(this.m_parent.CurrentSpecFile,
                    this.m_branchTableControls.AllBranchCellControlsDict.Values, null);
            }

        }

        #endregion

        /// <summary>
        /// Change the ScrollBar Status from the class user (xaml)
        /// </summary>
        /// <param name="verticalScrollBarVisibility"></param>
        /// <param name="horizontalScrollBarVisibility"></param>
        public void SetScrollBarStatus(ScrollBarVisibility verticalScrollBarVisibility, ScrollBarVisibility horizontalScrollBarVisibility)
        {
            // Only the center viewer's vertical bar and the bottom viewer's horizontal bar are
            // switched; the scroll handlers below keep the other viewers in step.
            CenterScrollViewer.VerticalScrollBarVisibility = verticalScrollBarVisibility;
            BottomScrollViewer.HorizontalScrollBarVisibility = horizontalScrollBarVisibility;
        }

        public void ShowBranchSizeAvailableDialog(List<ControlTag> sizeUnavailableTagList)
        {
            // A null or empty list shows no dialog at all.
            if (sizeUnavailableTagList == null || sizeUnavailableTagList.Count == 0)
            {
                return;
            }

            BranchSizeUnavailableDlg dlg = new BranchSizeUnavailableDlg();
            dlg.Owner = m_SnCManager.MainWindow;
            dlg.ShowInTaskbar = false;
            dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
            // Only eSelect leads anywhere: it opens the connection dialog with this table and the
            // unavailable tags. Discard, Cancel and any other status close without further action
            // here.
            switch (dlg.ReturnStatus)
            {
                case BranchSizeUnavailableDlg.BranchSizeUnavailableReturnStatus.eSelect:
                    SelectBranchConnectionDlg selectDlg = new SelectBranchConnectionDlg(this, sizeUnavailableTagList);
                    selectDlg.Owner = m_SnCManager.MainWindow;
                    selectDlg.ShowInTaskbar = false;
                    selectDlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    selectDlg.ShowDialog();
                    break;
                case BranchSizeUnavailableDlg.BranchSizeUnavailableReturnStatus.eDiscard:
                    break;
                case BranchSizeUnavailableDlg.BranchSizeUnavailableReturnStatus.eCancel:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Wraps the text and target cells in ResolveUnavailableData and raises it as a
        /// ResolveUnavailableText edit. The table controls must already exist, so this is valid
        /// only after Loaded.
        /// </summary>
        public void ExcuteResolveUnavailableBranchCommmand(string text, List<TextBox> cellList)
        {
            ResolveUnavailableData data = new ResolveUnavailableData(text, cellList);
            m_branchTableControls.RaiseBranchTableEditEvent(BranchTableCellEditedType.ResolveUnavailableText, data);
        }

        public void RaiseBranchTableEditEvent(BranchTableCellEditedType type, object data)
        {
            // Forwards the edit to the table controls unchanged.
            m_branchTableControls.RaiseBranchTableEditEvent(type, data);
        }

        #region Event Handlers
        /// <summary>
        /// Size Changed Event
        /// </summary>
        private void BranchTable_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.ResizeBranchTableGrid();
        }

        // Button event handlers
        private void CanApplyToTableExecute(object sender,CanExecuteRoutedEventArgs e)
        {
            // Starts false, so Apply stays disabled unless some checked pair fits.
            bool isFit = false;
            if (LegendList.SelectedItems.Count > 0 && SelectedBranches.SelectedBranchesDic.Count > 0 && LegendList.SelectedItems !=null)
            { 
                //Check whether seleted symbol fit for selected branch line
                ControlTag tag = null;
                // Every selected symbol is tested against every selected cell whose Tag is a
                // ControlTag, and the first misfit ends both loops. Example: symbols A and B with
                // one tagged cell; A fits and B does not, so the result is false. Cells without a
                // ControlTag are skipped, so if no cell has one the result stays false.
                foreach (TextBox textbox in SelectedBranches.SelectedBranchesDic.Values)
                { 
                    if (textbox.Tag!=null)
                    {
                        tag = textbox.Tag as ControlTag;
                        if (tag != null)
                        {
                            bool isNeedAddBranchSymbol = false;//not used in the implement
                            foreach (KeyValuePair<string, string> kvp in LegendList.SelectedItems)
                            {
                                isFit = BranchTableHelper.IsSymbolFitForBranchCell(m_parent.CurrentSpecFile.PipePartSpecification, 
                                    kvp.Key, tag.Header, tag.Branch, true,out isNeedAddBranchSymbol);
                                if (isFit == false)
                                    break;
                            }
                            if (isFit == false)
                                break;
                            
                        }
                    }
                }
            }
            
            e.CanExecute = isFit;
        }
        private void Apply_Invoke(object sender, RoutedEventArgs e)
        {
            RootEventArgsData args = new RootEventArgsData();
            // Focus is handed back to the content control before the null check, so this happens
            // even when nothing is applied.
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.GiveFocustoContentControl, args));

            if (m_parent.CurrentSpecFile == null || LegendList.SelectedItems == null)
            {
                return;
            }

            String nameList = "";
            // Joins the selected legend keys with commas and skips null keys. Example: keys "T"
            // and "R" give "T,R", which becomes the argument of the set-branch command.
            foreach (KeyValuePair<string,string> kvp in LegendList.SelectedItems)
            {
                if (kvp.Key != null)
                {
                    if (nameList == "")
                    {
                        nameList = kvp.Key;
                    }
                    else
                    {
                        nameList = nameList + "," + kvp.Key;
                    }
                }
            }

            this.m_branchTableControls.ExcuteSetBranchCommmand(nameList);
        }

        /// <summary>
        /// Legend editing depends only on whether a current spec exists.
        /// </summary>
        private void CanEditLegendInvoked(object sender, CanExecuteRoutedEventArgs e)
        {
            // Check whether current spec is not null
            if (m_parent.CurrentSpecFile == null)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }

        private void BranchSetup_Invoked(object sender, RoutedEventArgs e)
        {
            if (m_parent.CurrentSpecFile == null)
            {
                return;
            }
            // The setup dialog edits the current spec, and the parent is refreshed with false only
            // when the dialog returns true.
            BranchTableSetupDlg setupDlg = new BranchTableSetupDlg(ref m_SnCManager);
            setupDlg.ShowInTaskbar = false;
            setupDlg.Owner = m_SnCManager.MainWindow;
            setupDlg.CurrentSpec = m_parent.CurrentSpecFile;
            bool? dlgResult = setupDlg.ShowDialog();
            if (dlgResult == true)
            {
                this.m_parent.RefreshWindow(false);
            }
        }
        #endregion

        #region creation of table

        // Executing the commands
        public static RoutedCommand ApplyToTableCmd = new RoutedCommand();
        /// <summary>
        /// Static, so one command object is shared by every instance of the table.
        /// </summary>
        public static RoutedCommand EditLegendCmd = new RoutedCommand();

        // Local variables related to the branch table.
        public StringCollection AvailableBranchNames = new StringCollection();
        private BranchTableControls m_branchTableControls;

       /// <summary>
       /// Creates the branch grid from the corresponding xml
       /// </summary>
        public void ExtraInitializeComponent(double ratio=1.0)
        {
            m_branchTableControls = new BranchTableControls(this, ref m_SnCManager);
            m_branchTableControls.SetRatio(ratio);
            m_branchTableControls.DisplayBrachTable();

            this.LoadBranchLegendList();
            this.RefreshLegendNotes();
            m_branchTableControls.CellClicked += new BranchTableClickedEventHandler(m_branchTableControls_CellClicked);
        }

        /// <summary>
        /// Empty handler; clicks on cells currently do nothing here.
        /// </summary>
        void m_branchTableControls_CellClicked(object sender, BranchTableClickedEventArgs e)
        {
        }

        /// <summary>
        /// Update the content of current branch table.
        /// </summary>
        public void UpdateBranchCellsDisplay()
        {
            m_branchTableControls.UpdateBranchCellsDisplay();
        }

        /// <summary>
        /// Load branch symbol and size collection
        /// </summary>
        public void LoadBranchLegendList()
        {
            // Each read of LegendSymbolList builds a fresh dictionary from the parent.
            // UpdateLayout forces a layout pass right away.
            LegendList.ItemsSource = LegendSymbolList;
            LegendList.UpdateLayout();
        }

        public void RefreshLegendNotes()
        {
            DisplayLegendNotesType displayType = m_parent.GetDisplayLegendNotesType();
            this.LegendNotes.Text = m_parent.GetLegendNotes();
            this.LegendNotes.ToolTip = m_parent.GetLegendNotes();
            // Reset to Visible first so that a Collapsed state from an earlier call does not carry
            // over.
            LegendNotes.Visibility = Visibility.Visible;

            // TopLeft docks the notes at the top, TopRight docks them at the bottom, and any other
            // type hides them.
            if (displayType == DisplayLegendNotesType.TopLeft)
            {
                DockPanel.SetDock(this.LegendNotes, Dock.Top);
            }
            else if (displayType == DisplayLegendNotesType.TopRight)
            {
                DockPanel.SetDock(this.LegendNotes, Dock.Bottom);
            }
            else
            {
                LegendNotes.Visibility = Visibility.Collapsed;
            }
        }

        //Provide Symbol list as binding source.
        /// <summary>
        /// Get symbols list form spec.
        /// </summary>
        public Dictionary<string, string> LegendSymbolList
        {
            get
            {
                // Names and descriptions are paired by index. Example: names A and B with
                // descriptions Tee and Reducer give {A: Tee, B: Reducer}.
                Dictionary<string, string> symbolList = new Dictionary<string, string>();
                StringCollection symbols = m_parent.GetSymolNames();
                StringCollection symbolDescs = m_parent.GetSymolDescriptions();
                // A missing or empty list on either side gives an empty legend.
                if (symbols == null || symbols.Count == 0 || symbolDescs == null || symbolDescs.Count == 0)
                {
                    return symbolList;
                }

                // Unequal counts also give an empty legend instead of a partial pairing.
                if (symbols.Count != symbolDescs.Count)
                {
                    return symbolList;
                }

                for (int i = 0; i < symbols.Count; i++)
                {
                    // A name that appears twice makes Dictionary.Add throw ArgumentException.
                    symbolList.Add(symbols[i], symbolDescs[i]);
                }

                return symbolList;
            }
        }

        #endregion

        #region Cut/Copy/Paste
        /// <summary>
        /// This wrapper and the next two call m_branchTableControls directly, so they are valid
        /// only after ExtraInitializeComponent has run.
        /// </summary>
        public void SetRatio(double ratio)
        {
            m_branchTableControls.SetRatio(ratio);
        }
        public void ResizeBranchTableGrid()
        {
            m_branchTableControls.ResizeGrid();
        }

        public TextBox GetControlByControlIndex(int rowIndex, int colIndex)
        {
            return m_branchTableControls.GetControlByControlIndex(rowIndex, colIndex);
        }

        public StringCollection GetAvailableSizes()
        {
            StringCollection sizeCollection = new StringCollection();
            // Without a current spec the result is an empty collection.
            if (m_parent.CurrentSpecFile == null)
            {
                return sizeCollection;
            }

            SpecFileObject currentSpec = m_parent.CurrentSpecFile;
            SpecSheetSettings settings = currentSpec.PipePartSpecification.SpecSettings;
            string displayUnits = string.Empty;
            // The display units follow the spec sheet's units setting; a setting other than
            // Imperial or Metric leaves displayUnits unset.
            if (settings.SpecSheetUnits == Units.Imperial)
            {
                displayUnits = NominalDiameter.Imperial;
            }
            else if (settings.SpecSheetUnits == Units.Metric)
            {
                displayUnits = NominalDiameter.Metric;
            }

            // Sizes come from the repository's nominal sizes for the "Pipe" part type, each turned
            // into a display string in the chosen units. A null array gives an empty collection.
            NominalDiameter[] ndarray = currentSpec.PartsRepository.GetPartTypeNominalSizes("Pipe");
            if (ndarray != null)
            {
                for (int i = 0; i < ndarray.Length; i++)
                {
                    sizeCollection.Add(HelperUtils.ValueToDisplayString(ndarray[i], displayUnits));
                }
            }

            return sizeCollection;
        }
        #endregion


        // DrawingVisual GridDrawing
        /// <summary>
        /// Pass the correct print elements
        /// </summary>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <returns></returns>
        public Grid GetPrintElement(double Width, double Height)
        {
            // Before the table controls exist, an empty Grid is returned so printing still gets an
            // element.
            if (m_branchTableControls == null)
            {
                return new Grid();
            }
            return m_branchTableControls.GetPrintElement(Width, Height);
        }

        /// <summary>
        /// Cut, Copy and Paste forward directly and need the table controls to exist; only
        /// AllowPaste checks for null and returns false.
        /// </summary>
        public void PerformCut()
        {
            m_branchTableControls.PerformCut();

        }

        public void PerformCopy()
        {
            m_branchTableControls.PerformCopy();
        }

        public bool AllowPaste()
        {
            if (m_branchTableControls == null)
            {
                return false;
            }
            
            return m_branchTableControls.AllowPaste();
        }

        public void PerformPaste()
        {
            m_branchTableControls.PerformPaste();
        }

        /// <summary>
        /// The left viewer drives only the center's vertical offset.
        /// </summary>
        private void LeftScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                this.CenterScrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset);
            }
        }

        /// <summary>
        /// The bottom viewer drives only the center's horizontal offset.
        /// </summary>
        private void BottomScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                this.CenterScrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset);
            }
        }

        /// <summary>
        /// The center viewer pushes its offsets back to the bottom and left viewers. Setting an
        /// offset equal to the current one raises no new ScrollChanged, so these mutual updates
        /// settle after one round.
        /// </summary>
        private void CenterScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                this.BottomScrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset);
                this.LeftScrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset);
            }
        }
    }

    /// <summary>
    /// Routed event arguments that carry how many cells are selected; the routed event is passed
    /// straight to the base class.
    /// </summary>
    internal class BranchTableClickedEventArgs : RoutedEventArgs
    {
        private int m_count;

        public int SelectedCellsCount
        {
            get
            {
                return m_count;
            }
            set
            {
                m_count = value;
            }
        }

        public BranchTableClickedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {

        }
    }
}
