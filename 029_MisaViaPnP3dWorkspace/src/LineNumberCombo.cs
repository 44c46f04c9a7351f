/*
 * Ribbon combo box listing line numbers for routing. The list holds a "new line number" entry, an
 * unassigned entry, an optional show-all checkbox row and the project's 3D line groups. While the
 * checkbox is checked, a P&ID section follows under a label and separator. Picking an item sets
 * CurrentLineNumber, and its change notification drives LineNumberCombo_PropertyChanged to store
 * the choice in the shared UISettings or start a command; settings changes come back through
 * OnSettingChanged to select or add the matching item. Opening or closing a project rebuilds the
 * list, switching documents re-decides the checkbox row, and theme or P&ID number changes only set
 * a dirty flag that UpdateItems acts on later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;

using Autodesk.Windows;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnP3dDataLinks; 
using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.PnP3dUtilities;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PnPUIBase;
using Autodesk.ProcessPower.PnP3dPipeRoutingUI;
using Autodesk.ProcessPower.PnP3dOrthoDrawings;
using Autodesk.ProcessPower.PnP3dOrthoDrawingsUI;
using Autodesk.ProcessPower.PnP3dIsoUI;
using AcLyr = Autodesk.AutoCAD.DatabaseServices.LayerTable;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProjectDataManager;
using Autodesk.Windows.ToolPalette;
using Autodesk.Windows.Palettes;
namespace MisaVia.PnP3dWorkspace
{
    public class LineNumberCombo : RibbonItem
    {
        #region Public Properties
        /// <summary>
        /// The row hosting the show-all checkbox; UpdateCheckItem inserts it at index 1 only while
        /// P&amp;ID numbers exist that are not already listed.
        /// </summary>
        public ComboBoxItem CheckItem
        {
            get { return this.checkItem; }
        }

        /// <summary>
        /// Returns Item2DCount, which also counts the P&amp;ID label and separator, not just line
        /// numbers.
        /// </summary>
        public int PIDItemCount
        {
            get { return this.Item2DCount; }
        }

        /// <summary>
        /// The checkbox inside CheckItem; its Checked and Unchecked events add and remove the
        /// P&amp;ID section.
        /// </summary>
        public CheckBox Check
        {
            get { return this.check; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// With a project open the list is built from it, otherwise only the static entries are
        /// added. Handlers are attached only after this first build, so the initial selection does
        /// not run LineNumberCombo_PropertyChanged and no P&amp;ID section is added.
        /// </summary>
        public LineNumberCombo()
            : base()
        {
            this.mLineNumberItems = new ObservableCollection<ComboBoxItem>();

            if (PlantApplication.CurrentProject != null)
                Refresh();
            else
                AddStaticItems();

            this.Check.Checked += new RoutedEventHandler(check_Checked);
            this.Check.Unchecked += new RoutedEventHandler(check_Unchecked);
            // settings is static, so every instance listens to the same UISettings object.
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(OnSettingChanged);
            this.PropertyChanged += new PropertyChangedEventHandler(LineNumberCombo_PropertyChanged);

            PlantApplication.CurrentProjectOpenedEvent += new PlantApplication.CurrentProjectOpenedEventHandler(PlantApplication_CurrentProjectOpenedEvent);
            PlantApplication.CurrentProjectToBeClosedEvent += new PlantApplication.CurrentProjectToBeClosedEventHandler(PlantApplication_CurrentProjectToBeClosedEvent);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += new DocumentCollectionEventHandler(DocumentManager_DocumentActivated);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent += new DocumentCollectionEventHandler(DocumentManager_DocumentBecameCurrent);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated += new DocumentCollectionEventHandler(DocumentManager_DocumentCreated);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += new EventHandler(AcadApp_Idle);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += new SystemVariableChangedEventHandler(AcadApp_SystemVariableChanged);

        }

        /// <summary>
        /// A color theme change only marks the list dirty; the themed images are rebuilt when
        /// UpdateItems next runs Refresh.
        /// </summary>
        private void AcadApp_SystemVariableChanged(object sender, Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs e)
        {
            if (string.Compare(e.Name, "ColorTheme", StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.m_bDirty = true;
            }
        }

        /// <summary>
        /// Runs only when AutoCAD is quiescent, so the selection is not changed while a command is
        /// still running.
        /// </summary>
        private void AcadApp_Idle(object sender, EventArgs e)
        {
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.IsQuiescent == true)
            {
                UpdateCurrentItem();
            }
        }

        /// <summary>
        /// If the selection is still on the "new line number" entry, it moves to the item matching
        /// the stored line number, or to null when nothing matches.
        /// </summary>
        private void UpdateCurrentItem()
        {
            ComboBoxItem item = CurrentLineNumber;
            if (item == null)
                return;

            Style style = item.Content as Style;

            if (style == null)
                return;

            if (style.Text.Contains(Properties.Resources.IDS_NEW_LINE_NUMBER))
            {
                CurrentLineNumber = GetItemFromString(settings.CurrentLineNumber, LineNumberItems);
            }
        }

        /// <summary>
        /// Does the work flagged by other handlers. With m_bDirty set, it either rebuilds
        /// everything, or, when the last pick was a P&amp;ID number, moves that entry out of the
        /// P&amp;ID section into the 3D part of the list.
        /// </summary>
        internal void UpdateItems()
        {
            if (this.m_bDirty == true)
            {
                if (this.m_bIsFromPID == false)
                {
                    this.Refresh();
                }
                else
                {
                    // Checking fires check_Checked, which adds the P&ID section if it is not
                    // shown, so the section nSePIDIndex was recorded against is present.
                    if (this.Check.IsChecked == false)
                    {
                        this.Check.IsChecked = true;
                    }

                    // Removes the picked P&ID entry and shrinks the count. For example, a label, a
                    // separator and three numbers give Item2DCount 5, which becomes 4.
                    LineNumberItems.RemoveAt(this.nSePIDIndex);
                    Item2DCount--;

                    // add PID item
                    ComboBoxItem item = this.CreateItemFromString(this.strSePID);
                    item.Margin = this.thick;
                    // When the checkbox row is present, index 3 follows the new-line-number,
                    // checkbox and unassigned rows, so the moved number becomes the first 3D item.
                    this.LineNumberItems.Insert(3, item);

                    // A count of 2 means only the label and separator are left, so both the
                    // section and the checkbox row go. Unchecking runs Remove2DItems, which
                    // deletes those two entries.
                    if (Item2DCount <= 2)
                    {
                        this.Check.IsChecked = false;
                        LineNumberItems.Remove(checkItem);
                    }
                    // The moved entry is a plain Style item that is no longer below the label, so
                    // the property-change handler simply stores its number in settings.
                    this.CurrentLineNumber = item;

                    this.m_bIsFromPID = false;
                    this.m_bDirty = false;
                }
            }
            // Clearing this flag lets the "new line number" entry start another assign command.
            if (m_bNumberHasChanged)
            {
                m_bNumberHasChanged = false;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Re-decides whether the checkbox row is needed, and in a P&amp;ID drawing drops a
        /// selection taken from the P&amp;ID section.
        /// </summary>
        void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            UpdateCheckItem();
            this.SetLineNumberToUnassignedInPID();
        }

        /// <summary>
        /// Does the same as DocumentCreated. For a read-only document it also raises
        /// PIDLineNumChanged on the shared settings, the type OnSettingChanged answers by setting
        /// m_bDirty.
        /// </summary>
        void DocumentManager_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            if (e.Document == null)
                return;
            UpdateCheckItem();
            this.SetLineNumberToUnassignedInPID();
            if (e.Document.IsReadOnly)
            {
                settings.RaiseSettingChanged(UISettings.SettingType.PIDLineNumChanged);
            }
        }

        /// <summary>
        /// Does the same steps as DocumentBecameCurrent.
        /// </summary>
        void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            if (e.Document == null)
                return;

            UpdateCheckItem();
            this.SetLineNumberToUnassignedInPID();
            if (e.Document.IsReadOnly)
            {
                settings.RaiseSettingChanged(UISettings.SettingType.PIDLineNumChanged);
            }
        }

        /// <summary>
        /// When a project closes, only the two static entries remain, so the 3D and P&amp;ID items
        /// are dropped with everything else.
        /// </summary>
        private void PlantApplication_CurrentProjectToBeClosedEvent()
        {
            if (LineNumberItems.Count > 0)
                LineNumberItems.Clear();

            AddStaticItems();
        }

        private void PlantApplication_CurrentProjectOpenedEvent()
        {
            Refresh();
        }

        /// <summary>
        /// Acts only on CurrentLineNumber changes and decides from the item's content type what the
        /// new selection means. Each reassignment of CurrentLineNumber below runs this handler
        /// again with the new item.
        /// </summary>
        void LineNumberCombo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Compare(e.PropertyName, "CurrentLineNumber", StringComparison.OrdinalIgnoreCase) != 0)
                return;

            // A null selection comes from GetItemFromString finding no match.
            if (mCurrentLineNumber == null)
                return;

            if (mCurrentLineNumber.Content is Style)
            {
                Style style = mCurrentLineNumber.Content as Style;
                if (style == null)
                    return;

                // The separator cannot stay selected, so the selection returns to the item for the
                // stored line number.
                if (style.IsSeparator)
                {
                    CurrentLineNumber = GetItemFromString(settings.CurrentLineNumber, LineNumberItems);
                    return;
                }
                else if (style.Text.Contains(Properties.Resources.IDS_NEW_LINE_NUMBER))
                {
                    if (Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject == null)
                        return;

                    // m_bNumberHasChanged blocks a second assign while one is pending; UpdateItems
                    // clears it.
                    if (!m_bNumberHasChanged)
                    {
                        // Only when the tag assign call returns true is the flag set and, in a
                        // piping drawing, the pipe add command queued.
                        if (P3dTagInvokeUtil.acppAssignLineNumberTag(true, null))
                        {
                            this.m_bNumberHasChanged = true;
                            if (Utils.IsCurrentDrawingPiping())
                            {
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("._PlantPipeAdd\r", true, false, false);
                            }
                        }
                    }
                }
                else
                {
                    string lineNumber = style.Text;
                    // For the unassigned entry, its Tag is stored. GetItemFromString fills that
                    // Tag with the empty or "?" value it matched; an empty string is stored when
                    // no Tag is set.
                    if (string.Compare(lineNumber, Properties.Resources.IDS_UNASSIGN, StringComparison.Ordinal) == 0)
                    {
                        if (mCurrentLineNumber.Tag != null)
                        {
                            settings.CurrentLineNumber = mCurrentLineNumber.Tag.ToString();
                        }
                        else
                        {
                            settings.CurrentLineNumber = string.Empty;
                        }
                        return;
                    }
                    int curIndex = LineNumberItems.IndexOf(mCurrentLineNumber); // index of Current line number item
                    int pid = LineNumberItems.IndexOf(PID); // index of PID

                    // An index past the P&ID label means a P&ID-only number was picked. Its index
                    // and text are kept so UpdateItems can move it later. For example, with the
                    // label at 6 and the pick at 9, nSePIDIndex becomes 9. pid > 0 excludes -1
                    // when the section is hidden.
                    if (pid > 0 && curIndex > pid)
                    {
                        this.m_bIsFromPID = true;
                        this.nSePIDIndex = curIndex;
                        this.strSePID = lineNumber;
                        if (Utils.IsCurrentDrawingPiping())
                        {
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("._PlantPipeAdd\r", true, false, false);
                        }
                    }

                    // Every ordinary Style pick, whether 3D or P&ID, ends by storing its text as
                    // the current line number.
                    settings.CurrentLineNumber = lineNumber;
                }
            }
            else if (mCurrentLineNumber.Content is CheckBox)
            {
                // Picking the checkbox row toggles the checkbox. Refresh rebuilds the list,
                // restores the earlier checked state and moves the selection off this row. The
                // lines below then flip the state, which fires check_Checked or check_Unchecked.
                this.Refresh();

                if (this.Check.IsChecked == true)
                {
                    this.Check.IsChecked = false;
                    return;
                }
                this.Check.IsChecked = true;
                return;
            }
            else if (mCurrentLineNumber.Content is LinkStyle || mCurrentLineNumber.Content is TextStyle)
            {
                // The P&ID label and the tag-format warning are not real values, so the selection
                // returns to the stored line number.
                CurrentLineNumber = GetItemFromString(settings.CurrentLineNumber, LineNumberItems);
            }
        }

        /// <summary>
        /// Applies line-number changes made elsewhere through the shared settings. A P&amp;ID
        /// line-number change only flags a rebuild.
        /// </summary>
        void OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.LineNumChanged)
            {
                // CheckExistedItem also returns true for empty or "?" values, which
                // GetItemFromString maps to the unassigned entry.
                if (CheckExistedItem(settings.CurrentLineNumber, LineNumberItems))
                {
                    ComboBoxItem item = GetItemFromString(settings.CurrentLineNumber, LineNumberItems);
                    if (item != null)
                    {
                        if (item != CurrentLineNumber)
                        {
                            CurrentLineNumber = item;
                        }
                    }
                }
                else
                {
                    // add 3d item
                    ComboBoxItem item = this.CreateItemFromString(settings.CurrentLineNumber);
                    item.Margin = this.thick;
                    int nCur = LineNumberItems.IndexOf(this.CurrentLineNumber);
                    int nPID = this.LineNumberItems.IndexOf(this.PID);

                    // A number not yet listed is treated as a 3D number. It goes just above the
                    // P&ID label so it stays with the 3D items, or at the end when no label is
                    // shown. For example, with the label at 6 the item takes index 6 and the label
                    // moves to 7.
                    if (nPID > 0)
                    {
                        LineNumberItems.Insert(nPID, item);
                    }
                    else
                    {
                        LineNumberItems.Add(item);
                    }
                    CurrentLineNumber = item;
                }
            }
            else if (type == UISettings.SettingType.PIDLineNumChanged)
            {
                this.m_bDirty = true;
            }
        }

        /// <summary>
        /// Unchecking drops the P&amp;ID section that Update2DItems added.
        /// </summary>
        void check_Unchecked(object sender, RoutedEventArgs e)
        {
            this.Remove2DItems();
        }

        void check_Checked(object sender, RoutedEventArgs e)
        {
            this.Update2DItems();
        }

        /// <summary>
        /// Remove PID item and the gap between PID and 3d items when Unchecked
        /// </summary>
        public void Remove2DItems()
        {
            int curIndex = LineNumberItems.IndexOf(CurrentLineNumber);
            int nPos = this.LineNumberItems.IndexOf(PID);
            if (nPos > 0)
            {
                // A selection inside the P&ID section is moved to unassigned first, so it never
                // points to a removed item.
                if (nPos < curIndex)
                {
                    CurrentLineNumber = unAssigned;
                }

                // Each RemoveAt shifts the next entry into nPos, so the loop clears the label, the
                // separator and every counted entry after them. For example, with the label at 6
                // and a count of 4, it removes what were indices 6 to 9.
                for (int i = 0; i < Item2DCount; ++i)
                {
                    LineNumberItems.RemoveAt(nPos);
                }
            }
        }

        /// <summary>
        /// The "new line number" entry shows an icon chosen by the dark or light theme; it is
        /// rebuilt on each AddStaticItems call.
        /// </summary>
        private void UpdateRouteNewItem()
        {
            Style animatiionIcon = new Style();
            animatiionIcon.Text = Properties.Resources.IDS_NEW_LINE_NUMBER;
            if (Utils.IsDarkTheme())
                animatiionIcon.ImageSource = "../Images/dark_view_VPnew_16x16.tif";
            else
                animatiionIcon.ImageSource = "../Images/view_VPnew_16x16.tif";
            routeNew.Content = animatiionIcon;
        }
        /// <summary>
        /// Adds the fixed entries: a fresh "new line number" item at index 0 and the reused
        /// unAssigned item after it. Later fixed-index inserts rely on this order.
        /// </summary>
        private void AddStaticItems()
        {
            this.routeNew = new ComboBoxItem();
            routeNew.ContentTemplate = (DataTemplate)Module.Resources["ComboBoxItemTemplate"];
            UpdateRouteNewItem();
            LineNumberItems.Add(routeNew);

            // unAssigned is the same object across rebuilds, so it keeps its Tag.
            unAssigned.ContentTemplate = (DataTemplate)Module.Resources["ComboBoxItemTemplate"];
            Style style = new Style();
            style.Text = Properties.Resources.IDS_UNASSIGN;
            unAssigned.Content = style;
            unAssigned.Margin = thick;
            LineNumberItems.Add(unAssigned);
        }

        /// <summary>
        /// Rebuilds the list and picks the selection. If RefreshItems found the checkbox checked,
        /// it is checked again, which re-adds the P&amp;ID section through check_Checked. Clearing
        /// m_bDirty marks the pending work done.
        /// </summary>
        private void Refresh()
        {
            RefreshItems();
            SelectDefaultItem();

            if (LineNumberItems.Contains(checkItem))
            {
                if (this.bIsCheckedByUser)
                {
                    this.Check.IsChecked = true;
                }
            }
            this.m_bDirty = false;
        }

        /// <summary>
        /// A stored value that is empty, contains "?" or is not listed falls back to unassigned.
        /// Settings are then overwritten with unAssigned's Tag, or an empty string, so the two
        /// agree.
        /// </summary>
        private void SelectDefaultItem()
        {
            string lineNumber = settings.CurrentLineNumber;
            if (lineNumber.Contains("?") || string.IsNullOrEmpty(lineNumber) || (!CheckExistedItem(lineNumber, LineNumberItems)))
            {
                CurrentLineNumber = unAssigned;
                if (unAssigned.Tag != null)
                {
                    settings.CurrentLineNumber = unAssigned.Tag.ToString();
                }
                else
                {
                    settings.CurrentLineNumber = string.Empty;
                }
                return;
            }

            CurrentLineNumber = GetItemFromString(lineNumber, LineNumberItems);
        }

        /// <summary>
        /// Applies only in a P&amp;ID drawing: a selection below the P&amp;ID label is reset to
        /// unassigned. Both indexes must be positive before they are compared.
        /// </summary>
        private void SetLineNumberToUnassignedInPID()
        {
            if (Utils.IsCurrentDrawingPID())
            {
                int pidCount = LineNumberItems.IndexOf(PID);
                int nCurIndex = LineNumberItems.IndexOf(CurrentLineNumber);
                if (pidCount > 0 && nCurIndex > 0)
                {
                    if (nCurIndex > pidCount)
                    {
                        CurrentLineNumber = unAssigned;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one P&amp;ID line number is not already listed, compared
        /// case-insensitively. Entries the P&amp;ID section itself added count as listed.
        /// </summary>
        private bool HasPIDItem()
        {
            StringCollection lineNumbers = settings.AllPIDLineNumbers();
            foreach (string number in lineNumbers)
            {
                if (!CheckExistedItem(number, LineNumberItems))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Runs only in piping or P&amp;ID drawings. With no unlisted P&amp;ID numbers, the
        /// checkbox row is removed, unchecking first so the P&amp;ID section goes too. Otherwise
        /// the row is inserted once at index 1, between the new-line-number and unassigned entries.
        /// </summary>
        public void UpdateCheckItem()
        {
            if (!Utils.IsCurrentDWGPipingOrPID())
                return;

            if (!this.HasPIDItem())
            {
                if (LineNumberItems.Contains(checkItem))
                {
                    if (this.Check.IsChecked == true)
                    {
                        this.Check.IsChecked = false;
                    }
                    LineNumberItems.Remove(checkItem);
                }

                return;
            }

            // The checkbox text color is read from the palette theme at the moment the row is
            // inserted.
            PaletteTheme paletteTheme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
            if (!LineNumberItems.Contains(checkItem))
            {
                Check.Content = Properties.Resources.IDS_SHOW_ALL;
                Check.Foreground = new SolidColorBrush(paletteTheme.ComboBoxTextColor);
                checkItem.Content = Check;
                LineNumberItems.Insert(1, checkItem);
            }
        }

        /// <summary>
        /// The order matters. Static items come first so 3D items follow them. The checkbox state
        /// is then saved in bIsCheckedByUser and cleared so Refresh can restore it. The checkbox
        /// row is decided last, against the rebuilt list. Unchecking here finds no P&amp;ID label
        /// in the cleared list, so Remove2DItems removes nothing.
        /// </summary>
        private void RefreshItems()
        {
            if (LineNumberItems.Count > 0)
            {
                LineNumberItems.Clear();
            }
            AddStaticItems();
            Update3DItems();

            this.bIsCheckedByUser = false;
            if (bool.Equals(this.Check.IsChecked, true))
            {
                this.bIsCheckedByUser = true;
                this.Check.IsChecked = false;
            }

            UpdateCheckItem();
        }

        /// <summary>
        /// Appends the project's 3D line groups in the order returned, skipping empty numbers,
        /// numbers containing "?" and text already shown. Any exception stops the loop and keeps
        /// whatever was already added.
        /// </summary>
        private void Update3DItems()
        {
            try
            {
                Autodesk.ProcessPower.P3dProjectParts.PipingProject pipingProject = GetCurrentPipingProjectPart();
                if (pipingProject == null)
                    return;

                DataLinksManager dataLinksManagr = pipingProject.DataLinksManager;

                if (dataLinksManagr == null)
                    return;

                PipeLineGroupData[] lgRows = DataLinksManager3d.Get3dManager(dataLinksManagr).GetLineGroups(true);

                // create HashTable to check if number exists already
                var numbersTable = new System.Collections.Generic.Dictionary<string, bool>();

                // The dictionary is seeded with the texts already in the list, so a group sharing
                // the text of a static entry or of an earlier group is not added again.
                foreach (ComboBoxItem item in LineNumberItems)
                {
                    Style style = item.Content as Style;
                    if (style != null)
                    {
                        if (!String.IsNullOrEmpty(style.Text))
                            numbersTable[style.Text] = false;
                    }
                }

                foreach (PipeLineGroupData lg in lgRows)
                {
                    // check if LineNumber exists
                    if (!String.IsNullOrEmpty(lg.Number) && (!lg.Number.Contains("?")))
                        if (!numbersTable.ContainsKey(lg.Number))
                        {
                            // add 3d item
                            ComboBoxItem item = this.CreateItemFromLineGroupRow(lg);
                            item.Margin = this.thick;
                            LineNumberItems.Add(item);
                            numbersTable[lg.Number] = false; //FYI: Whenever you add to LineNumberItems, you must add to the dictionary.
                        }
                }
            }
            catch { }
        }

        /// <summary>
        /// Chooses the dark or light lock icon to match the current theme.
        /// </summary>
        private void SetStyleLockImage(Style style)
        {
            if (style == null)
                return;

            if (Utils.IsDarkTheme())
            {
                style.ImageSource = "../Images/dark_lock_16x16.tif";
            }
            else
            {
                style.ImageSource = "../Images/lock_16.tif";
            }
        }

        /// <summary>
        /// An empty number returns the shared unassigned item rather than a new one. Locked groups
        /// get the lock icon and IsLocked.
        /// </summary>
        private ComboBoxItem CreateItemFromLineGroupRow(PipeLineGroupData lg)
        {
            if (string.IsNullOrEmpty(lg.Number))
            {
                return unAssigned;
            }

            Style style = new Style();
            style.Text = lg.Number;
            if (lg.Locked)
            {
                SetStyleLockImage(style);
                style.IsLocked = true;
            }

            ComboBoxItem item = new ComboBoxItem();
            item.ContentTemplate = (DataTemplate)Module.Resources["ComboBoxItemTemplate"];
            item.Content = style;
            return item;
        }
        /// <summary>
        /// Does the same as CreateItemFromLineGroupRow but asks the piping project whether the
        /// group is locked. Without a loaded piping project, or when that query throws, the item is
        /// shown unlocked.
        /// </summary>
        private ComboBoxItem CreateItemFromString(string lineNumber)
        {
            if (string.IsNullOrEmpty(lineNumber))
            {
                return unAssigned;
            }
            Style style = new Style();
            style.Text = lineNumber;

            // check if 3d line group locked
            Autodesk.ProcessPower.P3dProjectParts.PipingProject pipingProject = GetCurrentPipingProjectPart();

            if (pipingProject != null)
            {
                DataLinksManager3d dataLinksManager = pipingProject.DataLinksManager3d;

                if (dataLinksManager != null)
                {
                    try
                    {
                        if (dataLinksManager.IsLineGroupLocked(lineNumber))
                        {
                            SetStyleLockImage(style);
                            style.IsLocked = true;
                        }
                    }
                    catch { }
                }
            }

            ComboBoxItem item = new ComboBoxItem();
            item.ContentTemplate = (DataTemplate)Module.Resources["ComboBoxItemTemplate"];

            item.Content = style;
            return item;
        }

        /// <summary>
        /// Returns null unless the "Piping" project part exists, is loaded and is a PipingProject.
        /// </summary>
        private Autodesk.ProcessPower.P3dProjectParts.PipingProject GetCurrentPipingProjectPart()
        {
            Autodesk.ProcessPower.ProjectManager.Project PartP3D = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"];
            if (PartP3D == null)
                return null;

            if (!PartP3D.Isloaded())
                return null;

            if (!(PartP3D is Autodesk.ProcessPower.P3dProjectParts.PipingProject))
                return null;

            return PartP3D as Autodesk.ProcessPower.P3dProjectParts.PipingProject;
        }
        /// <summary>
        /// Empty or "?" values map to unassigned, whose Tag records the value so that picking it
        /// writes the same value back. Otherwise it returns the first Style item whose text matches
        /// ignoring case, so "p-100" finds "P-100", or null when nothing matches.
        /// </summary>
        private ComboBoxItem GetItemFromString(string lineNumber, ObservableCollection<ComboBoxItem> itemColl)
        {
            // check unassign
            if (string.IsNullOrEmpty(lineNumber) || lineNumber.Contains("?"))
            {
                this.unAssigned.Tag = lineNumber;
                return unAssigned;
            }

            foreach (ComboBoxItem item in itemColl)
            {
                Style style = item.Content as Style;

                if (style == null)
                {
                    continue;
                }

                if (String.IsNullOrEmpty(style.Text))
                {
                    continue;
                }

                if (string.Compare(style.Text, lineNumber, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same matching rules as GetItemFromString but returns a flag. Empty or "?"
        /// values count as present because they resolve to unassigned.
        /// </summary>
        private bool CheckExistedItem(string lineNumber, ObservableCollection<ComboBoxItem> itemColl)
        {
            if (string.IsNullOrEmpty(lineNumber) || lineNumber.Contains("?"))
            {
                return true;
            }

            foreach (ComboBoxItem item in itemColl)
            {
                Style style = item.Content as Style;

                if (style == null)
                {
                    continue;
                }

                if (String.IsNullOrEmpty(style.Text))
                {
                    continue;
                }

                if (string.Compare(style.Text, lineNumber, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the P&amp;ID section at the end of the list: a disabled label, a disabled
        /// separator, then either the unlisted P&amp;ID numbers or a single warning link.
        /// Item2DCount tracks the section size for Remove2DItems; for example, three P&amp;ID
        /// numbers with one already listed give 2 + 2 = 4.
        /// </summary>
        public void Update2DItems()
        {
            Item2DCount = 2;
            // PID label
            PID.ContentTemplate = (DataTemplate)Module.Resources["TextStyleTemplate"];
            TextStyle text = new TextStyle();
            text.StaticText = Properties.Resources.IDS_PID;
            PID.Content = text;
            PID.IsEnabled = false;
            LineNumberItems.Add(PID);

            // separator
            ComboBoxItem item = new ComboBoxItem();
            item.ContentTemplate = (DataTemplate)Module.Resources["ComboBoxItemTemplate"];
            Style separator = new Style();
            separator.IsSeparator = true;
            item.Content = separator;
            item.IsEnabled = false;
            LineNumberItems.Add(item);

            StringCollection lineNumbers = settings.AllPIDLineNumbers();
            bool IsTagFormatsMatch = false;

            // Numbers are listed only when the call succeeds and the flag it sets is true;
            // otherwise the warning is shown instead.
            if (PnP3dInteropService.LineGroupTagFormatsMatch(ref IsTagFormatsMatch) && IsTagFormatsMatch)
            {
                foreach (string lineNumber in lineNumbers)
                {
                    ComboBoxItem pidItem = this.CreateItemFromString(lineNumber);

                    if (CheckExistedItem(lineNumber, LineNumberItems))
                    {
                        continue;
                    }

                    pidItem.Margin = this.thick;
                    LineNumberItems.Add(pidItem);
                    Item2DCount++;
                }

                return;
            }

            // The warning's LinkStyle content is what LineNumberCombo_PropertyChanged treats as a
            // non-selectable entry.
            ComboBoxItem warningItem = new ComboBoxItem();
            warningItem.ContentTemplate = (DataTemplate)Module.Resources["LinkTextTemplate"];
            LinkStyle style = new LinkStyle();
            style.PreText = Properties.Resources.IDS_PRE_STRING;
            style.BehText = Properties.Resources.IDS_BHIND_STRING;
            warningItem.Content = style;

            warningItem.FontWeight = System.Windows.FontWeights.Light;

            Thickness thickness = new Thickness();
            thickness.Left = 8;
            warningItem.Margin = thickness;
            LineNumberItems.Add(warningItem);
            Item2DCount++;
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Shared by all instances; it holds the current line number and supplies the P&amp;ID
        /// numbers.
        /// </summary>
        static UISettings settings = new UISettings();

        /// <summary>
        /// These items are created once and reused across rebuilds, so reference lookups such as
        /// IndexOf(PID) keep working.
        /// </summary>
        private ComboBoxItem checkItem = new ComboBoxItem();
        private CheckBox check = new CheckBox();
        private ComboBoxItem PID = new ComboBoxItem();
        private ComboBoxItem unAssigned = new ComboBoxItem();

        /// <summary>
        /// The zero margin given to line-number entries.
        /// </summary>
        private Thickness thick = new Thickness(0.0, 0.0, 0.0, 0.0);

        private ComboBoxItem routeNew;
        /// <summary>
        /// Size of the P&amp;ID section, including its label and separator; Remove2DItems deletes
        /// this many entries starting at the label.
        /// </summary>
        private int Item2DCount;

        /// <summary>
        /// m_bDirty requests work from UpdateItems. m_bNumberHasChanged blocks repeated assigns.
        /// m_bIsFromPID, nSePIDIndex and strSePID record a P&amp;ID pick for UpdateItems to move.
        /// </summary>
        private bool m_bDirty;
        private bool m_bNumberHasChanged;
        private bool m_bIsFromPID;
        private int nSePIDIndex;
        private string strSePID;
        /// <summary>
        /// Carries the checkbox state across RefreshItems into Refresh.
        /// </summary>
        private bool bIsCheckedByUser;
        private ComboBoxItem mCurrentLineNumber;

        /// <summary>
        /// Line number items
        /// </summary>
        public ObservableCollection<ComboBoxItem> LineNumberItems
        {
            get { return mLineNumberItems; }
            // Notifies only when a different collection instance is assigned.
            set
            {
                if (mLineNumberItems == value)
                    return;

                mLineNumberItems = value;
                NotifyPropertyChanged("LineNumberItems");
            }
        }

        private ObservableCollection<ComboBoxItem> mLineNumberItems;

        public ComboBoxItem CurrentLineNumber
        {
            get
            {
                return mCurrentLineNumber;
            }
            // Notifies only on a real change. That notification is what runs
            // LineNumberCombo_PropertyChanged, so selecting the same item again does nothing.
            set
            {
                if (mCurrentLineNumber == value)
                    return;

                mCurrentLineNumber = value;
                NotifyPropertyChanged("CurrentLineNumber");
            }
        }
        #endregion
    }
}
