using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dPlantContentUpgrade;
using PnPHIGControls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for PartUsePriority.xaml
    /// </summary>
    public partial class PartUsePriority : Window
    {
        private SpecFileObject m_CurSpecFile = null;
        private SpecSheetEditorRow m_Row = null;
        /// <summary>
        /// The same marker name is used to start, discard and undo, so all three calls act on one
        /// undo range.
        /// </summary>
        private static string s_UndoMarker = "PartUsePriorityDialog";
        Dictionary<SizeListViewRow, ArrayList> m_PriorityDict = new Dictionary<SizeListViewRow, ArrayList>();

        /// <summary>
        /// Create dialog box.
        /// </summary>
        /// <param name="Row">The user selected spreadsheet row</param>
        /// <param name="CurSpecFile">the current spec file</param>
        public PartUsePriority(SpecSheetEditorRow Row, SpecFileObject CurSpecFile)
        {
            InitializeComponent();

            // With no spec file, no row, or an empty class name, the constructor returns before
            // any undo mark is written and before the lists are filled, so the dialog shows empty.
            if (CurSpecFile == null || Row == null)
                return;

            if (Row.ClassName == null || Row.ClassName.Length == 0)
                return;

            this.Icon = HelperUtils.loadIcon(PnPAcExeBrandRes.Resourses.SEAppIco);

            m_CurSpecFile = CurSpecFile;
            m_Row = Row;

            // Initialize data
            PartGroupText.Text = PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_PUP_PARTGROUP + m_Row.ClassName ;
            EnableButtons(false);
            EnableMarkResolvedCheck(false);
            PopulatePrioritySizes();

            //Start Undo
            m_CurSpecFile.UndoRecorder.WriteStartMark(s_UndoMarker);
            // Registers the window with the Jot tracker so its tracked properties are stored and
            // restored between sessions.
            Services.Tracker.Track(this);
        }

        /// <summary>
        /// Form_Loaded event handler
        /// </summary>
        /// <param name="Sender">The sender of this event</param>
        /// <param name="args">The event args</param>
        private void Form_Loaded(Object Sender, System.EventArgs args)
        {
            Helper.DisableMaxmizeAndMinimizBox(this);
        }

        /// <summary>
        /// Show the topic in help system
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event</param>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        /// <summary>
        /// Invoke help
        /// </summary>
        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("PartUsePriorityDialog");
        }

        /// <summary>
        /// Handles key up event
        /// </summary>
        /// <param name="sender">The object that raised the event</param>
        /// <param name="e">The event details</param>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                InvokeHelp();
            }
        }

        /// <summary>
        /// Handle "Cancel" button clicked
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event details</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            //NOTE: No Undo call here, pending changes are undone when the window closes
            Close();
        }

        /// <summary>
        /// Handle "Ok" button clicked
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event details</param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Set the SpecModified flag, this will ensure dirtying state
            m_CurSpecFile.SpecModified = true;

            // Save changed data, and update undo states
            m_CurSpecFile.UndoRecorder.DiscardUndo(s_UndoMarker);
            // Discarding the undo range keeps the committed changes, and the new start mark is
            // needed because PreClose still runs an undo to this marker when the window closes.
            // Without the mark, closing would have nothing bounded to undo.
            m_CurSpecFile.UndoRecorder.WriteStartMark(s_UndoMarker);

            // Close
            Close();
        }

        /// <summary>
        /// Handle " Apply" button clicked
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The sender the event args</param>
        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            // Set the SpecModified flag, this will ensure dirtying state
            m_CurSpecFile.SpecModified = true;

            // Save changed data, and update undo states
            m_CurSpecFile.UndoRecorder.DiscardUndo(s_UndoMarker);
            // As in OK: commit by discarding the undo range, then restart it so later edits in the
            // still-open dialog can be rolled back on close.
            m_CurSpecFile.UndoRecorder.WriteStartMark(s_UndoMarker);
        }

        /// <summary>
        /// Handle select index change in size list view
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The sender event args</param>
        private void SizeListView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Nothing is selected in the part list after it is rebuilt, so the move buttons start
            // disabled.
            EnableButtons(false);

            PopulateSpecParts();
        }

        /// <summary>
        /// Handle selection index changed in part use priority list
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The sender event args</param>
        private void SpecPartListView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (SpecPartListView.SelectedItem == null)
            {
                EnableButtons(false);
            }
            else
            {
                EnableButtons(true);
            }

            // The first row cannot move up and the last cannot move down. When the list has one
            // row, both buttons end up disabled. UpdatePriorityStatus inserts at index plus or
            // minus one and relies on this to stay in range.
            if (SpecPartListView.SelectedIndex == 0)
                MoveUpButton.IsEnabled = false;
            if (SpecPartListView.SelectedIndex == SpecPartListView.Items.Count - 1)
                MoveDownButton.IsEnabled = false;
        }

        /// <summary>
        /// Handle mark resolved check box checked
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event</param>
        private void MarkResolvedCheck_Checked(object sender, RoutedEventArgs e)
        {
            // Setting IsChecked from code also raises Checked. That happens in PopulateSpecParts
            // when the selection changes. Requiring focus means only a user click on the box
            // writes the resolved state into the spec.
            if (MarkResolvedCheck.IsFocused == true)
            {
                HandleMarkResolvedCheck(true);
            }
        }

        /// <summary>
        /// Handle mark resolved check box unchecked
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event</param>
        private void MarkResolvedCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            // Same focus guard as the Checked handler, so a programmatic uncheck or a reset to
            // indeterminate never clears the resolved flag in the spec.
            if (MarkResolvedCheck.IsFocused == true)
            {
                HandleMarkResolvedCheck(false);
            }
        }


        /// <summary>
        /// Handle move up
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event</param>
        private void MoveUp_Click(object sender, RoutedEventArgs e)
        {
            int CurSel = SpecPartListView.SelectedIndex;
            // UpdatePriorityStatus writes the new order into the spec for every selected size.
            // PopulateSpecParts then reloads the list from the spec, which renumbers the
            // priorities and clears the selection, so the index is captured before either call.
            UpdatePriorityStatus(true);

            PopulateSpecParts();

            // The moved row now sits one place higher, so the selection follows it there.
            SpecPartListView.SelectedIndex = CurSel - 1;
        }

        /// <summary>
        /// Handle move down
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event</param>
        private void MoveDown_Click(object sender, RoutedEventArgs e)
        {
            int CurSel = SpecPartListView.SelectedIndex;
            UpdatePriorityStatus(false);

            PopulateSpecParts();

            // The moved row now sits one place lower, so the selection follows it there.
            SpecPartListView.SelectedIndex = CurSel + 1;
        }

        /// <summary>
        /// handle window closing event
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event details</param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            PreClose();
        }

        #region Helper functions

        /// <summary>
        /// Enable the move up and move down buttons
        /// </summary>
        /// <param name="bEnable">Enable flag</param>
        private void EnableButtons(bool bEnable)
        {
            MoveUpButton.IsEnabled = bEnable;
            MoveDownButton.IsEnabled = bEnable;
        }

        /// <summary>
        /// Check Mark Resolved Check
        /// </summary>
        /// <param name="bCheck">Check Flag, null to clear the check</param>
        private void CheckMarkResolvedCheck(bool ? bCheck)
        {
            MarkResolvedCheck.IsChecked = bCheck;
        }

        /// <summary>
        /// Enable Mark Resolved Check
        /// </summary>
        /// <param name="bEnable">Enable Flag</param>
        private void EnableMarkResolvedCheck(bool bEnable)
        {
            MarkResolvedCheck.IsEnabled = bEnable;
        }

        /// <summary>
        /// Populate the size list
        /// 1. Get the priority size collection from spec
        /// 2. For every size in collection, try to query from db. If pass, add it to the list
        /// </summary>
        private void PopulatePrioritySizes()
        {
            // With no priority collection in the spec, the size list stays empty.
            PartUsePriorities parts = m_CurSpecFile.PipePartSpecification.PartPriorities;
            if (parts == null)
                return;

            // Query all conflicted NDs that has parts defined in the priority collection
            IEnumerator Enu = parts.FindSizeConflicts(m_Row.ClassName, false, false).GetEnumerator();
            while (Enu.MoveNext() == true)
            {
                KeyValuePair<NominalDiameter, LinkedList<SpecPartReference>> CurPair = (KeyValuePair<NominalDiameter, LinkedList<SpecPartReference>>)Enu.Current;
                NominalDiameter ND = CurPair.Key;
                LinkedList<SpecPartReference> PartFamilies = CurPair.Value;

                // Try to restore the sizes from a set of parts.
                // Build sql to get size
                StringCollection listOfSizes = new StringCollection();
                StringBuilder sb = new StringBuilder(1024);
                // The alternative ND, when present, lets the query also match parts stored under
                // the other unit's diameter for the same size.
                NominalDiameter alternativeND = ND.GetAlternativeND(null);

                sb.Append("(");
                sb.Append(string.Format("{0}={1} and {2}={3}"
                    , PnPDatabase.ToSQLIdentifier("NominalDiameter"), PnPDatabase.ToSQLLiteral(ND.Value), PnPDatabase.ToSQLIdentifier("NominalUnit"), PnPDatabase.ToSQLLiteral(ND.Units)));
                if (!alternativeND.IsNull )
                {
                    sb.Append(string.Format("or {0}={1} and {2}={3}"
                        , PnPDatabase.ToSQLIdentifier("NominalDiameter"), PnPDatabase.ToSQLLiteral(alternativeND.Value), PnPDatabase.ToSQLIdentifier("NominalUnit"), PnPDatabase.ToSQLLiteral(alternativeND.Units)));
                }
                sb.Append(")");
                sb.Append(" and ");

                sb.Append(string.Format("{0} in (", "PartFamilyId"));
                // bFirst marks that one id has already been written, so commas go only between
                // ids.
                bool bFirst = false;
                foreach (SpecPartReference Ref in PartFamilies)
                {
                    if (bFirst == true)
                        sb.Append(",");
                    else
                        bFirst = true;
                    sb.Append(PnPDatabase.ToSQLLiteral(new Guid(Ref.PartFamilyId)));
                }
                sb.Append(")");

                PartQueryResults pr = null;
                try
                {
                    pr = m_CurSpecFile.PipePartSpecification.SelectParts(m_Row.ClassName, sb.ToString());
                    Part Part = pr.NextPart();
                    while (Part != null)
                    {
                        // Sizes are collected without duplicates, keeping the order in which parts
                        // first return them.
                        if (listOfSizes.Contains(Part[HelperUtils.Size].ToString()) == false)
                            listOfSizes.Add(Part[HelperUtils.Size].ToString());
                        Part = pr.NextPart();
                    }
                }
                finally
                {
                    // The query result is disposed even when reading throws.
                    if (pr != null)
                        pr.Dispose();
                }
                // Format to size display
                string SizeDisplay = ND.ToDisplayString(NominalDiameterMap.DefaultMap);
                StringBuilder SecondSizes = new StringBuilder(256);
                bFirst = false;
                foreach (string NewND in listOfSizes)
                {
                    // The primary size is dropped from the extra list without regard to case. For
                    // example, a display of "A" with part sizes "A", "B" and "C" becomes "A
                    // (B,C)".
                    if (string.Compare(SizeDisplay, NewND, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        if (bFirst == true)
                            SecondSizes.Append(",");
                        else bFirst = true;
                        SecondSizes.Append(NewND);
                    }
                }
                if (SecondSizes.Length > 0)
                    SizeDisplay = SizeDisplay + " (" + SecondSizes.ToString() + ")";

                // Construct a size listview row object with ND and size display
                SizeListViewRow Row = new SizeListViewRow(false, ND, SizeDisplay);
                SizeListView.Items.Add(Row);
            }
        }

        /// <summary>
        /// Populate the part use priority list of selected size
        /// Fetch parts define for the selected ND first. Then perform conflict resolution by executing conflict query 
        /// and merge additional conflicted parts into the list
        /// </summary>
        private void PopulateSpecParts()
        {
            // The box is enabled even when nothing is selected. In that case GetResolvedStatus
            // returns null and the box shows indeterminate.
            EnableMarkResolvedCheck(true);

            // Check the status of Mark Resolved check box
            MarkResolvedCheck.IsChecked = GetResolvedStatus();

            // Clear current list
            SpecPartListView.Items.Clear();

            if (SizeListView.SelectedItems.Count == 0)
                return;

            // The mark solved status is the same across multiple selected ND, if and only if selected NDs having the same size in PSS
            // and the same part families defined.
            //
            bool? isResolved = null;
            bool resolvedMixed = false;
            bool isPartOrderSame = true;
            ArrayList specParts1 = null;
            // The part list is shown only when every selected size has the same set of part
            // families. The resolved box shows a value only when all selected sizes agree on it,
            // and null otherwise. A resolved mismatch does not stop the part-list comparison for
            // the sizes not yet visited.
            foreach (SizeListViewRow selectedSize in SizeListView.SelectedItems)
            {
                if (selectedSize == null)
                    continue;

                NominalDiameter ND = selectedSize.NominalDiameter;
                if (ND.IsNull == true)
                    continue;

                // Fetch defined part family
                bool bIsResolved = false;

                ArrayList specParts2 = FetchSpecPartsInOrder(ND, ref bIsResolved);
                if (isPartOrderSame == true)
                {
                    if (specParts1 == null)
                        specParts1 = specParts2;
                    else if (CompareSpecPartList(specParts1, specParts2) == false)
                    {
                        isPartOrderSame = false;
                        specParts1 = null;
                    }
                }
                
                if (isResolved == null && resolvedMixed == false)
                    isResolved = bIsResolved;
                else if (isResolved != bIsResolved)
                {
                    isResolved = null;
                    resolvedMixed = true;
                }
            }

            // A mismatch or an empty list leaves the part list blank, so the move buttons can
            // never be enabled for sizes whose orders differ.
            if (isPartOrderSame == true && specParts1 != null  && specParts1.Count > 0)
            {
                foreach (SpecPartListViewRow specPart in specParts1)
                    SpecPartListView.Items.Add(specPart);
            }
            
            CheckMarkResolvedCheck(isResolved);
        }

        //
        // Compare a list of parts. Return true if the two contain the same part families.
        //
        private Boolean CompareSpecPartList(ArrayList specParts1, ArrayList specParts2)
        {
            // Order and priority are ignored. Two lists match when they have equal counts and
            // every family in the first, by part type and family id, appears in the second. For
            // example, [a, a, b] and [a, b, b] compare equal.
            if (specParts1 == null || specParts2 == null)
                return false;

            if (specParts1.Count != specParts2.Count)
                return false;

            foreach(SpecPartListViewRow row1 in specParts1)
            {
                bool found = false;
                foreach(SpecPartListViewRow row2 in specParts2)
                {
                    if ((row1.SpecPartReference.PartType == row2.SpecPartReference.PartType) && 
                        (row1.SpecPartReference.PartFamilyId == row2.SpecPartReference.PartFamilyId))
                    {
                        found = true;
                        break;
                    }

                }
                if (found == false)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Get the resolve status of the selected ND
        /// </summary>
        /// <returns>The common resolve status, or null if the selected sizes differ</returns>
        private bool? GetResolvedStatus()
        {
            bool? isResolved = null;
            // Mark Resolved checkbox is indeterminate if the selected sizes differ in resolve status.
            foreach (SizeListViewRow selectedSize in SizeListView.SelectedItems)
            {
                if (selectedSize == null)
                    continue;

                NominalDiameter ND = selectedSize.NominalDiameter;
                if (ND.IsNull == true)
                    continue;

                // Fetch defined part family
                bool bIsResolved = false;
                FetchSpecPartsInOrder(ND, ref bIsResolved);

                if (isResolved == null)
                    isResolved = bIsResolved;
                else if (isResolved != bIsResolved)
                {
                    isResolved = null;
                    break;
                }
            }
            return isResolved;
        }

        /// <summary>
        /// Fetch a listview array of sorted spec part reference based on the nominal diameter.
        /// 1. Get priority defined for the ND
        /// 2. Do conflict resolution
        /// </summary>
        /// <param name="ND">The selected ND</param>
        /// <returns>A list of sorted spec part reference</returns>
        private ArrayList FetchSpecPartsInOrder(NominalDiameter ND)
        {
            bool bIsResolved = false;
            return FetchSpecPartsInOrder(ND, ref bIsResolved);
        }

        /// <summary>
        /// Fetch an array of sorted spec part reference based on the nominal diameter. Also return the resolve status back to caller
        /// </summary>
        /// <param name="ND">The selected ND</param>
        /// <param name="bIsResolved">THe resolve status returned</param>
        /// <returns>An list of spec part reference</returns>
        private ArrayList FetchSpecPartsInOrder(NominalDiameter ND, ref bool bIsResolved)
        {
            ArrayList specPartList = new ArrayList();

            if (ND.IsNull == true)
                return specPartList;

            PartUsePriorities parts = m_CurSpecFile.PipePartSpecification.PartPriorities;
            if (parts == null)
                return specPartList;

            //Add listview row for the parts already in the part priorities
            int priority = 0;
            // Families already stored for this size come first, numbered 1 to n. Families with no
            // parts in the spec are skipped and take no number.
            if (parts.PartUsePriorites.Contains(m_Row.ClassName, ND) == true)
            {
                PartTypeUsePriority RowPriorities = parts.PartUsePriorites[m_Row.ClassName, ND];
                foreach (SpecPartReference specPartRef in RowPriorities.PartFamilyUseOrder)
                {
                    PartQueryResults pr = null; //Check that the parts exist before listing
                    try
                    {
                        pr = m_CurSpecFile.PipePartSpecification.SelectPartsByFamilyGuid(specPartRef.PartType, specPartRef.PartFamilyId);
                        // Reading one part is enough to show that the family exists in the spec
                        // before it is listed.
                        if (pr != null && pr.NextPart() != null)
                        {
                            ++priority;
                            SpecPartListViewRow specPartRow = new SpecPartListViewRow(priority, specPartRef);
                            specPartList.Add(specPartRow);
                        }
                    }
                    finally
                    {
                        if(pr != null)
                            pr.Dispose();
                    }
                }
                // The resolved flag is read only from a stored entry. A size with no stored entry
                // reports false.
                bIsResolved = RowPriorities.IsResolved;
            }

            //Add listview row for the parts conflicted with the selected ND
            IEnumerator Enu = parts.FindSizeConflicts(m_Row.ClassName, ND, false, false).GetEnumerator();
            while (Enu.MoveNext() == true)
            {
                KeyValuePair<NominalDiameter, LinkedList<SpecPartReference>> CurPair = (KeyValuePair<NominalDiameter, LinkedList<SpecPartReference>>)Enu.Current;
                LinkedList<SpecPartReference> conflictedParts = CurPair.Value;
                foreach (SpecPartReference specPartRef in conflictedParts)
                {
                    bool found = false;
                    foreach (SpecPartListViewRow specPartRow in specPartList)
                    {
                        // Stored families match conflicts by family id alone, and the row takes
                        // the conflict's reference while keeping its stored position.
                        if (specPartRow.SpecPartReference.PartFamilyId.Equals(specPartRef.PartFamilyId) == true)
                        {
                            specPartRow.SpecPartReference = specPartRef;
                            found = true;
                            break;
                        }
                    }
                    if (found == false)
                    {
                        PartQueryResults pr = null; //Check that the parts exist before listing
                        try
                        {
                            pr = m_CurSpecFile.PipePartSpecification.SelectPartsByFamilyGuid(specPartRef.PartType, specPartRef.PartFamilyId);
                            if (pr != null && pr.NextPart() != null)
                            {
                                ++priority; // It belongs to a different ND, a different priority
                                SpecPartListViewRow specPartRow = new SpecPartListViewRow(priority, specPartRef);
                                specPartList.Add(specPartRow);
                            }
                        }
                        finally
                        {
                            if (pr != null)
                                pr.Dispose();
                        }
                    }
                }
            }

            return specPartList;
        }


        /// <summary>
        /// Update the priority status of a part family defined in specs. It do the relocate in list view for visual purpose and
        /// update the part family order in specs
        /// 1. Relocate the part family definition in visual list view control
        /// 2. Update the part family definition in specs
        /// </summary>
        /// <param name="bMoveUp">True if handle move up, otherwise handle move down</param>
        private void UpdatePriorityStatus(bool bMoveUp)
        {
            if (SizeListView.SelectedItems.Count == 0)
                return;

            // The list row is moved first, and its new order is then copied into the spec for
            // every selected size. That can include sizes whose own order was not the one
            // displayed, though the display only shows a list when all selected sizes share the
            // same families.
            SpecPartListViewRow RowToMove = (SpecPartListViewRow)SpecPartListView.SelectedItem;
            if (RowToMove == null)
                return;

            int iRowIndex = SpecPartListView.Items.IndexOf(RowToMove);
            if (iRowIndex < 0)
                return;

            if (bMoveUp == true)
                iRowIndex--;
            else
                iRowIndex++;

            //Remove and insert the row at new index
            SpecPartListView.Items.Remove(RowToMove);
            // The bounds of iRowIndex depend on the move buttons being disabled at the ends of the
            // list.
            SpecPartListView.Items.Insert(iRowIndex, RowToMove);

            PartUsePriorities partPriorities = m_CurSpecFile.PipePartSpecification.PartPriorities;
            PartTypeUsePriority curPriority = null;
            PartUsePriorityCollection priorities = partPriorities.PartUsePriorites;
            if (priorities == null)
                return;

            //Update the priority list for every selected ND
            foreach (SizeListViewRow selectedSize in SizeListView.SelectedItems)
            {
                if (selectedSize == null)
                    continue;

                NominalDiameter ND = selectedSize.NominalDiameter;
                if (ND.IsNull == true)
                    continue;

                // A size with no stored entry gets a new one, which is added to the collection
                // below rather than assigned.
                if (priorities.Contains(m_Row.ClassName, ND) == false)
                {
                    curPriority = new PartTypeUsePriority(m_Row.ClassName, ND);
                }
                else
                {
                    curPriority = priorities[m_Row.ClassName, ND];
                }

                if (curPriority == null)
                    curPriority = new PartTypeUsePriority(m_Row.ClassName, ND);

                // Restore the sorted part use order
                ArrayList sorted = new ArrayList();
                foreach (SpecPartListViewRow row in SpecPartListView.Items)
                {
                    sorted.Add(row.SpecPartReference);
                }
                // The whole displayed order replaces the stored order, including conflict families
                // that were not stored before.
                curPriority.PartFamilyUseOrder = sorted;

                if (m_CurSpecFile.PipePartSpecification.PartPriorities.PartUsePriorites.Contains(m_Row.ClassName, ND) == true)
                {
                    m_CurSpecFile.PipePartSpecification.PartPriorities.PartUsePriorites[m_Row.ClassName, ND] = curPriority;
                }
                else
                {
                    m_CurSpecFile.PipePartSpecification.PartPriorities.PartUsePriorites.Add(curPriority);
                }
            }
        }

        /// <summary>
        /// Finalize member data, execute necessary undo before dialog closed
        /// </summary>
        private void PreClose()
        {
            // Since "redo" will still be automatically performed in the background by the system when ending the command buy pressing Esc key,
            // ignore all exceptions thrown by the "redoing" to make sure "undo" is still can be performed in the system
            //
            if (m_CurSpecFile == null)
                return;
            bool OriginalRedoSetting = m_CurSpecFile.UndoRecorder.EnableRedoRecording(false);
            try
            {
                // Rolls back everything recorded since the last start mark. OK and Apply discard
                // and rewrite that mark first, so only changes made after the last commit are
                // reverted. Cancel, the close box and Esc all end here.
                m_CurSpecFile.UndoRecorder.Undo(s_UndoMarker);
            }
            catch (Exception)
            {
                // Eat exception
            }
            finally
            {
                m_CurSpecFile.UndoRecorder.EnableRedoRecording(OriginalRedoSetting);
            }
        }

        /// <summary>
        /// Handle check mark resolved check box
        /// </summary>
        /// <param name="bIsResolved">Whether is resolved</param>
        private void HandleMarkResolvedCheck(bool bIsResolved)
        {
            IList selectedItems = SizeListView.SelectedItems;
            if (selectedItems.Count <= 0)
                return;

            PartUsePriorities partPriorities = m_CurSpecFile.PipePartSpecification.PartPriorities;
            if (partPriorities == null)
                return;

            PartUsePriorityCollection priorities = partPriorities.PartUsePriorites;
            if (priorities == null)
                return;

            //Update the resolve status for every selected ND
            foreach (SizeListViewRow selectedSize in selectedItems)
            {
                if (selectedSize == null)
                    continue;

                NominalDiameter ND = selectedSize.NominalDiameter;
                if (ND.IsNull == true)
                    continue;

                // A default entry is stored first so that the indexer below always finds one for
                // this size.
                if (priorities.Contains(m_Row.ClassName, ND) == false)
                {
                    PartTypeUsePriority Default = new PartTypeUsePriority(m_Row.ClassName, ND);
                    m_CurSpecFile.PipePartSpecification.PartPriorities.PartUsePriorites[m_Row.ClassName, ND] = Default;
                }

                PartTypeUsePriority curPriority = m_CurSpecFile.PipePartSpecification.PartPriorities.PartUsePriorites[m_Row.ClassName, ND];
                if (curPriority != null)
                {
                    //Use FetchSpecPartsInOrder instead of SpecPartListView.Items to restore to existing data
                    ArrayList ConflictParts = FetchSpecPartsInOrder(ND); //Need to sort since parts will be the same between selected ND, which have the same sizes
                    ArrayList sorted = new ArrayList();
                    foreach (SpecPartListViewRow row in ConflictParts)
                    {
                        sorted.Add(row.SpecPartReference);
                    }
                    curPriority.PartFamilyUseOrder = sorted;
                    // The resolved flag lives only in the spec entry. SizeListViewRow.IsResolved
                    // is never updated here.
                    curPriority.IsResolved = bIsResolved;
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// A row contained in listview box contains size information
    /// </summary>
    public class SizeListViewRow : IEquatable<SizeListViewRow>
    {
        private bool m_Resolved = false;
        private NominalDiameter m_NominalDiameter;
        private string m_DisplaySize = string.Empty;

        /// <summary>
        /// The resolve status of this NominalDiameter
        /// </summary>
        public bool IsResolved
        {
            get { return m_Resolved; }
            set { m_Resolved = value; }
        }

        /// <summary>
        /// The NominalDiameter of this row
        /// </summary>
        public NominalDiameter NominalDiameter
        {
            get { return m_NominalDiameter; }
            set { m_NominalDiameter = value; }
        }

        /// <summary>
        /// The Display size of the row
        /// </summary>
        public string DisplaySize
        {
            get { return m_DisplaySize; }
            set { m_DisplaySize = value; }
        }

        /// <summary>
        /// Checking two rows are the same or not
        /// </summary>
        /// <param name="Row">Another row object</param>
        /// <returns>true for the same, false for not</returns>
        public bool Equals(SizeListViewRow Row)
        {
            // Equality includes the resolved flag as well as the diameter, so the same size with a
            // different flag compares unequal.
            if (m_Resolved == Row.IsResolved &&
                m_NominalDiameter.Equals(Row.NominalDiameter) == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Constructor flow
        /// </summary>
        /// <param name="Resolved">Resolve status</param>
        /// <param name="NominalDiameter">NominalDiameter</param>
        /// <param name="DisplaySize">Displaying size</param>
        public SizeListViewRow(bool Resolved, NominalDiameter NominalDiameter, string DisplaySize)
        {
            m_Resolved = Resolved;
            m_NominalDiameter = NominalDiameter;
            m_DisplaySize = DisplaySize;
        }
    }

    /// <summary>
    /// A row contained in listview box contains Spec Part data
    /// </summary>
    public class SpecPartListViewRow
    {
        private int m_Priority = 1;
        private string m_Description = string.Empty ;
        private SpecPartReference m_SpecPartReference;

        /// <summary>
        /// The order of this part family in part family override collection
        /// </summary>
        public int Priority
        {
            get { return m_Priority; }
            set { m_Priority = value; }
        }

        /// <summary>
        /// The description of this part family
        /// </summary>
        public string Description
        {
            // The description is built from the current reference on each read, so it follows
            // reassignments made in FetchSpecPartsInOrder.
            get { return (m_SpecPartReference.PartFamilyName + " " + m_SpecPartReference.PartType); }
        }

        /// <summary>
        /// The part reference of this part family
        /// </summary>
        public SpecPartReference SpecPartReference
        {
            get { return m_SpecPartReference; }
            set { m_SpecPartReference = value; }
        }

        /// <summary>
        /// Checking two rows are the same or not
        /// </summary>
        /// <param name="Row">Another row object</param>
        /// <returns>true for the same, false for not</returns>
        public bool Equals(SpecPartListViewRow Row)
        {
            // Equality includes the priority number, so the same family at a different position
            // compares unequal.
            if (m_Priority == Row.Priority &&
                m_SpecPartReference.Equals(Row.SpecPartReference) == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Constructor flow
        /// </summary>
        /// <param name="Priority">Part Family override order</param>
        /// <param name="SpecPartReference">Spec part reference</param>
        public SpecPartListViewRow(int Priority, SpecPartReference SpecPartReference)
        {
            m_Priority = Priority;
            m_SpecPartReference = SpecPartReference;
        }
    }
}
