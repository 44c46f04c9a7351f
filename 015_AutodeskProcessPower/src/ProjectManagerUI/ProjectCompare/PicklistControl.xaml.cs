/*
 * Lists the picklist conflicts of one compare category and shows, for the picklist selected, a
 * pair of child controls: one for its item rows and one for its list setting. The constructor
 * wraps each conflict in a PickListConflictSource, adds the modified ones sorted by name and then
 * the rest sorted by name, and groups the list view by GroupName. Acceptance flows both ways:
 * ListAccepted pushes a value down to every entry and its children, while the children call
 * OnAcceptionChanged to push the current entry's state up. Picklists shared on either side are
 * mirrored through the main window's SharedPickLists dictionary: RestorePLForStatusSync writes an
 * entry there, and ReadPickListFromSharedData copies its accepted flags back by name.
 */
using Autodesk.ProcessPower.ProjectManagerHelperMgd;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// PicklistsControl.xaml 的交互逻辑
    /// </summary>
    public partial class PicklistsControl : UserControl, INotifyPropertyChanged, INotifyAcceptionChanged
    {
        private CompareWindow MainWindow { get; set; } = null;
        private CompareWindow.ProjectCategory Category { get; set; } = null;
        public string Title { get { return Category.DisplayName; } }
        /// <summary>
        /// Highest notification index this control has acted on; AcceptionChanged ignores any index
        /// not above it, so with 3 stored a call with 3 does nothing and a call with 4 refreshes
        /// every entry.
        /// </summary>
        public int NotifyIdx { get; set; }
        public void AcceptionChanged(int notifyIdx)
        {
            if (notifyIdx > this.NotifyIdx)
            {
                this.NotifyIdx = notifyIdx;
                foreach (var plsc in this.Conflicts.Keys)
                {
                    plsc.NotifyAll();
                }
                OnPropertyChanged("ListAccepted");
            }
        }

        public PickListConflictSource CurrentPicklist { get; set; } = null;
        /// <summary>
        /// Maps each picklist entry to its items control and settings control; either half of a
        /// pair may be null, and code reading the pairs checks each half.
        /// </summary>
        internal Dictionary<PickListConflictSource, Tuple<PickListItemsControl, PickListSettingsControl>> Conflicts
            = new Dictionary<PickListConflictSource, Tuple<PickListItemsControl, PickListSettingsControl>>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True only when every entry is Accepted and each child control present reports
        /// AllAccepted; an empty category yields true.
        /// </summary>
        public bool ListAccepted
        {
            get
            {
                foreach (var clist in this.Conflicts.Keys)
                {
                    if (!clist.Accepted)
                    {
                        return false;
                    }

                    Tuple<PickListItemsControl, PickListSettingsControl> details = null;
                    if (this.Conflicts.TryGetValue(clist, out details))
                    {
                        if (details.Item1 != null && !details.Item1.AllAccepted)
                        {
                            return false;
                        }
                        if (details.Item2 != null && !details.Item2.AllAccepted)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }

            set
            {
                // Keys are copied to a list before the loop, and the same value is written to each
                // entry and to both of its child controls.
                this.Conflicts.Keys.ToList().ForEach(x =>
                {
                    x.Accepted = value;
                    Tuple<PickListItemsControl, PickListSettingsControl> details = null;
                    if (this.Conflicts.TryGetValue(x, out details))
                    {
                        if (details.Item1 != null)
                        {
                            details.Item1.AllAccepted = value;
                        }
                        if (details.Item2 != null)
                        {
                            details.Item2.AllAccepted = value;
                        }
                    }
                });
                OnPropertyChanged();
            }
        }

        public PicklistsControl(CompareWindow mainWnd, CompareWindow.ProjectCategory category, int notifyIdx)
        {
            MainWindow = mainWnd;
            Category = category;
            this.NotifyIdx = notifyIdx;
            List<PickListConflictSource> modified = new List<PickListConflictSource>();
            List<PickListConflictSource> missing = new List<PickListConflictSource>();

            category.Conflicts.ForEach(x =>
            {
                PickListConflictSource src = new PickListConflictSource(x, mainWnd);

                // A conflict whose target object is a shared regular picklist is flagged as shared
                // on the target side, which decides whether its state is mirrored through
                // SharedPickLists.
                ObjectConflict oc2 = x as ObjectConflict;
                if (oc2 != null)
                {
                    PnPRegularPicklist rpl2 = oc2?.TargetObject as PnPRegularPicklist;
                    if (rpl2 != null && rpl2?.IsShared == true)
                    {
                        src.IsTargetSharedList = true;
                    }
                }

                if (x.Type == ConflictType.Modified)
                {
                    modified.Add(src);
                }
                else
                {
                    missing.Add(src);
                }
            });

            // Entries are sorted by name and inserted into Conflicts in this order: modified
            // entries first, then all other conflict types.
            modified = modified.OrderBy(x => x.Name).ToList();
            foreach (var plsu in modified)
            {
                this.Conflicts.Add(plsu, CreateChildControls(plsu));
            }

            missing = missing.OrderBy(x => x.Name).ToList();
            foreach (var plsu in missing)
            {
                this.Conflicts.Add(plsu, CreateChildControls(plsu));
            }

            InitializeComponent();
            DataContext = this;

            // Shared state is read back only when at least one entry is shared on either side and
            // the main window already holds a shared dictionary.
            var pickLists = this.Conflicts.Keys?.Where(cf => cf.IsSourceSharedList || cf.IsTargetSharedList)?.ToList();
            if (pickLists != null && pickLists.Count > 0)
            {
                if (mainWnd.SharedPickLists != null)
                {
                    this.ReadPickListsFromSharedData();
                }
            }

            try
            {
                // Failures in this block, such as the named list view not being found, are caught
                // and ignored, and the list then shows without grouping.
                ItemsControl lv = this.FindName("ConflictsListView") as ItemsControl;
                lv.ItemsSource = this.Conflicts.Keys;
                var groupList = CollectionViewSource.GetDefaultView(lv.ItemsSource) as CollectionView;
                PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupName");
                groupList.GroupDescriptions.Add(groupDescription);
            }
            catch
            {
            }
        }

        protected virtual void OnPropertyChanged(
           [CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(
               this,
               new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Re-applies the shared picklist state and raises change notices so that both the detail
        /// view and the list checkbox rebind.
        /// </summary>
        public void SyncSharePickListStatus()
        {
            this.ReadPickListsFromSharedData();
            OnPropertyChanged("CurrentPicklist");
            OnPropertyChanged("ListAccepted");
        }

        /// <summary>
        /// Returns early when there is no shared data or when no entry in this category is shared,
        /// then processes each shared entry in turn.
        /// </summary>
        private void ReadPickListsFromSharedData()
        {
            if (this.MainWindow.SharedPickLists == null || this.MainWindow.SharedPickLists.Count <= 0)
            {
                return;
            }

            var pickLists = this.Conflicts.Keys?.Where(cf => cf.IsSourceSharedList || cf.IsTargetSharedList)?.ToList();
            if (pickLists == null || pickLists.Count <= 0)
            {
                return;
            }
            pickLists.ForEach(pls =>
            {
                this.ReadPickListFromSharedData(pls);
            });
        }
        
        /// <summary>
        /// Finds shared entries whose name matches ignoring case, joins this conflict's target
        /// items into the shared entry's merged list and hands the same list back to the conflict.
        /// Rows copy their accepted flags from rows with equal Value and Description, and settings
        /// copy theirs from settings with the same Name.
        /// </summary>
        private void ReadPickListFromSharedData(PickListConflictSource plcs)
        {
            if (plcs == null || this.MainWindow.SharedPickLists == null || this.MainWindow.SharedPickLists.Count <= 0)
            {
                return;
            }

            foreach (var plv in this.MainWindow.SharedPickLists)
            {
                if (string.Compare(plv.Key.Name, plcs.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    var candPlcs = plv.Key;
                    PickListConflict plc = plcs._conflict as PickListConflict;
                    PnPPicklist spl = plc?.TargetObject as PnPPicklist;
                    if (spl != null)
                    {
                        candPlcs.MergedTargetItems = PickListUtils.AppendMergedTargetList(candPlcs.MergedTargetItems, spl, false);
                        plc.MergedTargetItems = candPlcs.MergedTargetItems;
                    }

                    var cpv = this.Conflicts[plcs];
                    var rpv = plv.Value;
                    if (cpv.Item1 != null && cpv.Item1.CurrentItems != null)
                    {
                        foreach (var cr in cpv.Item1.CurrentItems)
                        {
                            PickListItemsControl pic = rpv.Item1;
                            var rca = pic?.CurrentItems?.Where(r => r != null && r.Value == cr.Value && r.Description == cr.Description)?.FirstOrDefault();
                            if (rca != null)
                            {
                                cr.Accepted = rca.Accepted;
                                cr.AllAccepted = rca.AllAccepted;
                                cpv.Item1?.OnNotifyPorpertyChange("AllAccepted");
                            }
                        }
                    }

                    if (cpv.Item2 != null && cpv.Item2.Conflicts != null)
                    {
                        foreach (var cr in cpv.Item2.Conflicts)
                        {
                            var clist = rpv.Item2;
                            var r = clist?.Conflicts?.Where(s => s != null && s.Name == cr.Name)?.FirstOrDefault();
                            if (r != null)
                            {
                                cr.Accepted = r.Accepted;
                                cr.AllAccepted = r.AllAccepted;
                                cpv.Item2?.OnNotifyPorpertyChange("AllAccepted");
                            }
                        }
                    }
                    var r0 = plcs;
                    // The entry counts as accepted once any row or any setting is accepted, e.g.
                    // one accepted row out of five sets both Accepted and AllAccepted to true.
                    r0.Accepted = cpv.Item1?.CurrentItems?.Any(x => x.Accepted) == true
                        || cpv.Item2?.Conflicts?.Any(x => x.Accepted) == true;
                    plcs.AllAccepted = plcs.Accepted;
                }
            }
        }

        private Tuple<PickListItemsControl, PickListSettingsControl> CreateChildControls(PickListConflictSource plcs)
        {
            // One RowConflict is built per child conflict, and the rows are sorted before the
            // items control receives them.
            RowConflict[] rowConflicts = plcs._conflict.ChildConflicts.Select(x => new RowConflict(x.Value)).ToArray();
            Array.Sort(rowConflicts);

            ListSettingConflictSource settingConflictSource = plcs.PickListSetting;

            // Because ToArray never yields null, an items control is always created, with an empty
            // row list when the picklist has no child conflicts.
            PickListItemsControl plic = (rowConflicts == null)? null : new PickListItemsControl(this, rowConflicts.ToList());
            PickListSettingsControl plsc = null;
            // A settings control is built only when the entry has a list setting conflict, wrapped
            // as a one-element list.
            if (settingConflictSource != null)
            {
                plsc = new PickListSettingsControl(this, new List<ListSettingConflictSource> { settingConflictSource});
            }
            return new Tuple<PickListItemsControl, PickListSettingsControl>(plic, plsc);
        }

        private void UpdateCurrentListDetails()
        {
            Tuple<PickListItemsControl, PickListSettingsControl> cts = this.Conflicts[CurrentPicklist];
            // A pair missing both controls is rebuilt from the conflict and stored before it is
            // shown.
            if (cts.Item1 == null && cts.Item2 == null)
            {
                cts = CreateChildControls(CurrentPicklist);
                this.Conflicts[CurrentPicklist] = cts;
            }

            // Each half of the pair goes into its named content host; a host that is not found is
            // skipped, and a null half clears the host.
            ContentControl content = this.FindName("ItemsControl") as ContentControl;
            if (content != null)
            {
                content.Content = cts.Item1;
            }
            content = this.FindName("SettingsControl") as ContentControl;
            if (content != null)
            {
                content.Content = cts.Item2;
            }
        }

        private void OnPicklistSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first added item is used; an event that only removes a selection is
            // ignored, and an item of another type clears CurrentPicklist and stops.
            IList source = e.AddedItems;
            if (source.Count == 0) return;
            var plsc = source[0] as PickListConflictSource;

            this.CurrentPicklist = plsc;
            if (CurrentPicklist == null) return;

            this.UpdateCurrentListDetails();
            // The items control refreshes its copy of the current picklist only after
            // UpdateCurrentListDetails has made sure the pair exists.
            this.Conflicts[CurrentPicklist].Item1?.SetCurrentPickList();
            this.OnPropertyChanged("CurrentPicklist");
        }

        /// <summary>
        /// Children report a new state here. A false report is overruled while any row or setting
        /// of the current picklist is still accepted, so only clearing the last one unaccepts the
        /// list. The result is then recorded in the shared store.
        /// </summary>
        public void OnAcceptionChanged(bool bAccepted)
        {
            if (this.CurrentPicklist != null)
            {
                if (!bAccepted && this.Conflicts.ContainsKey(this.CurrentPicklist))
                {
                    Tuple<PickListItemsControl, PickListSettingsControl> cts = this.Conflicts[this.CurrentPicklist];
                    if (cts.Item1 != null && cts.Item1.CurrentItems != null)
                    {
                        if (cts.Item1.CurrentItems.Any(x => x.Accepted))
                        {
                            bAccepted = true;
                        }
                    }

                    if (cts.Item2 != null && cts.Item2.Conflicts != null)
                    {
                        if (cts.Item2.Conflicts.Any(x => x.Accepted))
                        {
                            bAccepted = true;
                        }
                    }
                }

                CurrentPicklist.Accepted = bAccepted;
                RestorePLForStatusSync(this.CurrentPicklist);
            }
            OnPropertyChanged("ListAccepted");
        }

        private void OnAcceptListClick(object sender, RoutedEventArgs e)
        {
            // Toggles every entry from the aggregate state and then refreshes the shared store for
            // all of them; any exception during this is caught and ignored.
            try
            {
                var status = !ListAccepted;
                ListAccepted = status;
                RestoreAllDataForStatusSync();
            }
            catch
            {
            }
        }

        /// <summary>
        /// When the source and target sharing flags are equal, the state is stored only if both are
        /// shared. When only one side is shared, a settings control is required; storing only the
        /// setting happens when it is unaccepted with a shared source, or accepted with a shared
        /// target. Otherwise the full pair is stored.
        /// </summary>
        private bool NeedToRestoreDataForStatusSync(PickListConflictSource plsc, out bool bOnlyRestoreSetting)
        {
            bOnlyRestoreSetting = false;
            if (plsc == null)
            {
                return false;
            }

            if (plsc.IsSourceSharedList == plsc.IsTargetSharedList)
            {
                return plsc.IsTargetSharedList;
            }

            if (!plsc.IsTargetSharedList)
            {
                if (this.Conflicts[plsc].Item2 == null)
                {
                    return false;
                }
                else
                {
                    if (!this.Conflicts[plsc].Item2.AllAccepted)
                    {
                        bOnlyRestoreSetting = true;
                        return true;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (this.Conflicts[plsc].Item2 == null)
                {
                    return false;
                }
                else
                {
                    if (this.Conflicts[plsc].Item2.AllAccepted)
                    {
                        bOnlyRestoreSetting = true;
                        return true;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }
        private void RestorePLForStatusSync(PickListConflictSource plsc)
        {
            if (plsc == null)
            {
                return;
            }
            // The shared dictionary on the main window is created on first use and is then shared
            // by every category control that writes to it.
            if (MainWindow.SharedPickLists == null)
            {
                MainWindow.SharedPickLists = new Dictionary<PickListConflictSource, Tuple<PickListItemsControl, PickListSettingsControl>>();
            }
            // An earlier shared entry is matched by exact name, not by instance, so an entry for
            // the same picklist written from another category control is replaced.
            var existedItem = MainWindow.SharedPickLists.Keys.Where(x => x.Name == plsc.Name)?.FirstOrDefault();

            bool bOnlyRestoreSetting = false;
            if (!NeedToRestoreDataForStatusSync(plsc, out bOnlyRestoreSetting))
            {
                // if not table restore, but it was earlier in the shared list, so remove the table
                if (existedItem != null)
                {
                    MainWindow.SharedPickLists.Remove(existedItem);
                }
                return;
            }

            PnPPicklist oc = (plsc._conflict as PickListConflict)?.TargetObject as PnPPicklist;
            // The target picklist's items are merged into the entry's merged list before the entry
            // is stored, with the flag set to true, unlike the read path.
            plsc.MergedTargetItems = PickListUtils.AppendMergedTargetList(plsc.MergedTargetItems, oc, true);

            // When only the setting is stored, the items control is left out of the pair, so a
            // later read copies setting flags but no row flags.
            Tuple<PickListItemsControl, PickListSettingsControl> plic = new Tuple<PickListItemsControl, PickListSettingsControl>(null, null);
            if (bOnlyRestoreSetting)
            {
                plic = new Tuple<PickListItemsControl, PickListSettingsControl>(null, this.Conflicts[plsc].Item2);
            }
            else
            {
                plic = new Tuple<PickListItemsControl, PickListSettingsControl>(this.Conflicts[plsc].Item1, this.Conflicts[plsc].Item2);
            }

            if (existedItem != null)
            {
                // Removing before adding keeps Add from throwing when the stored key is this same
                // instance.
                MainWindow.SharedPickLists.Remove(existedItem);
                MainWindow.SharedPickLists.Add(plsc, plic);
            }
            else
            {
                MainWindow.SharedPickLists.Add(plsc, plic);
            }
        }
        private void RestoreAllDataForStatusSync()
        {
            // Every entry is passed through RestorePLForStatusSync, so entries that no longer need
            // storing are removed from the shared store as well.
            foreach (var plv in this.Conflicts)
            {
                RestorePLForStatusSync(plv.Key);
            }
        }
    }

    /// <summary>
    /// Shows one picklist item conflict as a grid row, reading its text from the source-side item.
    /// </summary>
    public class RowConflict : ConflictSource
    {
        /// <summary>
        /// value
        /// </summary>
        public string Value
        {
            get
            {
                // Returns an empty string unless the conflict is an object conflict whose source
                // object is a picklist item.
                ObjectConflict oc = _conflict as ObjectConflict;
                if (oc != null)
                {
                    {
                        PnPPicklistItem item2 = oc.SourceObject as PnPPicklistItem;
                        if (item2 != null)
                        {
                            return item2.Value;
                        }
                    }
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// value description
        /// </summary>
        public string Description
        {
            get
            {
                ObjectConflict oc = _conflict as ObjectConflict;
                if (oc != null)
                {
                    {
                        PnPPicklistItem plItem = oc.SourceObject as PnPPicklistItem;
                        if (plItem != null)
                        {
                            // Symbol picklist items show their symbol name in the Description
                            // column, and other items show their description text.
                            PnPSymbolPicklistItem symbolPlItem = plItem as PnPSymbolPicklistItem;
                            if (symbolPlItem != null)
                            {
                                return symbolPlItem.SymbolName;
                            }
                            else
                            {
                                return plItem.Description;
                            }
                        }
                    }
                }
                return string.Empty;
            }
        }

        public RowConflict(Conflict c):base(c, null)
        {
        }
    }

    /// <summary>
    /// Wraps the conflict over a picklist's shared setting, whose source object is read as a
    /// boolean sharing flag.
    /// </summary>
    public class ListSettingConflictSource : ConflictSource
    {
        private bool m_isSourceSLShared = false;
        public string ListSettingToolTip
        {
            get
            {
                if (this.IsSourceSharedList)
                {
                    return LocalResources.IDS_SELECTIONLIST_ACCEPT_SHARED_TOOLTIP;
                }
                else
                {
                    return LocalResources.IDS_SELECTIONLIST_ACCEPT_UNSHARED_TOOLTIP;
                }
            }
        }
        public string Value
        {
            get
            {
                // The displayed value is the fixed word Shared or Unshared, taken from the flag
                // set in the constructor.
                if (this.m_isSourceSLShared)
                {
                    return "Shared";
                }    
                else
                {
                    return "Unshared";
                }
            }
        }

        public bool IsSourceSharedList => this.m_isSourceSLShared;

        public ListSettingConflictSource(Conflict c) : base(c, null)
        {
            ObjectConflict oc = _conflict as ObjectConflict;
            if (oc != null)
            {
                var sob = oc.SourceObject;
                // The flag is set only when the source object is a boolean; any other source
                // object leaves it false, so the setting shows as Unshared.
                if (sob is bool sobv)
                {
                    this.m_isSourceSLShared = sobv;
                    OnPropertyChanged("IsSourceSharedList");
                }
            }
        }
    }
}
