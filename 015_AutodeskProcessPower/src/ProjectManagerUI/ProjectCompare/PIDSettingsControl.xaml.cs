/*
 * Shows the project-compare conflicts of one P&ID category as a grouped list of entries, with a
 * grid of RowConflict rows for the entry that is picked. The constructor builds at most two
 * entries: one for the first SpecLevel conflict, labelled as end connections, and a built-in
 * "GeneralSettings" entry when any ProjectSettings conflict exists. Picking an entry rebuilds
 * CurrentItems, starts a fresh CurrentSelection and raises change notifications, because these are
 * plain properties. The accept handlers toggle acceptance at three levels (selected rows, all rows
 * of the entry, the whole category), set the entry's Accepted to match, and raise AllAccepted and
 * ListAccepted so bound views update.
 */
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.ComponentModel;
using static Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare.CompareWindow;
using ProjectCategory = Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare.CompareWindow.ProjectCategory;
using System.Windows.Controls.Primitives;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Interaction logic for PIDSettingsControl.xaml
    /// </summary>
    public partial class PIDSettingsControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Wraps one conflict as a grid row and turns its source object into the text shown in
        /// Value. Picklist conflicts show the item's Description. Other conflicts use the source
        /// object only when it is a string, and map it by the inherited Name.
        /// </summary>
        public class RowConflict : ConflictSource
        {
            public string Value { get; set; } = string.Empty;

            public RowConflict(Conflict c, CompareWindow parent) : base(c, parent)
            {
                //value column
                if (c.Category == ConflictCategory.Picklist)
                {
                    // When the conflict is not an ObjectConflict, or its source is not a picklist
                    // item, Value stays empty.
                    ObjectConflict t = c as ObjectConflict;
                    if (t != null)
                    {
                        PnPPicklistItem picklistValue = t.SourceObject as PnPPicklistItem;
                        if (picklistValue != null)
                            Value = picklistValue.Description;
                    }
                }
                else
                {
                    string s = string.Empty;
                    ObjectConflict t = c as ObjectConflict;
                    // A source object that is not a string leaves s empty, so the mappings below
                    // see an empty value.
                    if (t != null && t.SourceObject is string)
                        s = t.SourceObject as string;

                    if (Name == @"gap")
                    {
                        this.DisplayName = LocalResources.IDS_PROJECT_COMPARE_LINE_SETTINGS_GAP;
                        // The match ignores case, so "false" or "FALSE" gives the gap text, and
                        // any other value, including an empty one, gives the loop text.
                        this.Value = String.Compare(s, @"False", StringComparison.OrdinalIgnoreCase) == 0 ? LocalResources.IDS_PROJECT_COMPARE_LINE_SETTINGS_GAP_VALUE_GAP : LocalResources.IDS_PROJECT_COMPARE_LINE_SETTINGS_GAP_VALUE_LOOP;
                    }
                    else if (Name == @"gapWidth")
                    {
                        this.DisplayName = LocalResources.IDS_PROJECT_COMPARE_LINE_SETTINGS_GAP_WIDTH;
                        this.Value = s;
                    }
                    else if (Name == @"gapSymbolName")
                    {
                        this.DisplayName = LocalResources.IDS_PROJECT_COMPARE_LINE_SETTINGS_GAP_SYMBOL;
                        // Looks up the symbol name in the source project's string table. The raw
                        // name is kept when there is no reader or no localized entry is found.
                        Common.AppStringTableReader reader = parent.SourceProject.GetStringTableReader();
                        if (reader != null)
                        {
                            string display = string.Empty;
                            if (reader.FindLocalizedString(Common.AppStringTableReader.StringTableType.SymbolNames, s, ref display))
                                s = display;
                        }
                        this.Value = s;
                    }
                    else if (Name == @"standoffDistance")
                    {
                        this.DisplayName = LocalResources.IDS_PROJECT_COMPARE_LINE_SETTINGS_STANDOFF_DISTANCE;
                        this.Value = s;
                    }
                    else if (Name == @"maintainInline")
                    {
                        this.DisplayName = LocalResources.IDS_PROJECT_COMPARE_LINE_SETTINGS_MAINTAIN_CONNECTION;
                        // Only a case-insensitive "True" shows yes; anything else, empty included,
                        // shows no.
                        this.Value = String.Compare(s, @"True", StringComparison.OrdinalIgnoreCase) == 0 ? LocalResources.IDS_PROJECT_COMPARE_YES : LocalResources.IDS_PROJECT_COMPARE_NO;
                    }
                    else if (Name == @"vertexGrip")
                    {
                        this.DisplayName = LocalResources.IDS_PROJECT_COMPARE_LINE_SETTINGS_GRIP;
                        // "1" maps to continue and "2" to on; any other value, such as "0" or
                        // empty, falls through to off.
                        if (String.Compare(s, @"1", StringComparison.OrdinalIgnoreCase) == 0)
                            this.Value = LocalResources.IDS_PROJECT_COMPARE_LINE_SETTINGS_GRIP_VALUE_CONTINUE;
                        else if (String.Compare(s, @"2", StringComparison.OrdinalIgnoreCase) == 0)
                            this.Value = LocalResources.IDS_PROJECT_COMPARE_LINE_SETTINGS_GRIP_VALUE_ON;
                        else
                            this.Value = LocalResources.IDS_PROJECT_COMPARE_LINE_SETTINGS_GRIP_VALUE_OFF;
                    }
                    else
                        this.Value = s;
                }

            }
        }

        /// <summary>
        /// Passed on to every ConflictSource and RowConflict this control creates.
        /// </summary>
        private CompareWindow MainWindow { get; set; }
        private ProjectCategory Category { get; set; }

        public string Title
        {
            get { return Category.DisplayName; }
        }

        public ConflictSource CurrentCategory { get; set; }
        /// <summary>
        /// Keeps the accept buttons hidden until an entry is picked; Hidden, unlike Collapsed,
        /// still reserves their layout space.
        /// </summary>
        public Visibility ButtonsVisibility
        {
            get
            {
                if (CurrentCategory != null)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }
        public List<ConflictSource> Conflicts { get; set; } = new List<ConflictSource>();
        public List<RowConflict> CurrentItems { get; set; }

        /// <summary>
        /// Reads false when no entry has been picked; once rows exist, All over an empty list reads
        /// true. The setter raises no notification, so callers raise AllAccepted themselves.
        /// </summary>
        public bool AllAccepted
        {
            get
            {
                if (CurrentItems != null)
                    return CurrentItems.All(x => x.Accepted);
                return false;
            }
            set
            {
                if (CurrentItems != null)
                    CurrentItems.ForEach(x => x.Accepted = value);
            }
        }
        /// <summary>
        /// Replaced with a new Selection every time another entry is picked.
        /// </summary>
        public Selection CurrentSelection { get; set; }

        /// <summary>
        /// True when every conflict of the category other than MissingInBoth ones is selected and
        /// every child conflict of those reads as accepted. A category with no conflicts reads as
        /// accepted. Children are wrapped in new
        /// RowConflict objects on every read.
        /// </summary>
        public bool ListAccepted
        {
            get
            {
                foreach (var item in Category.Conflicts)
                {
                    // MissingInBoth conflicts are skipped both when reading and when setting.
                    if (item.Type == ConflictType.MissingInBoth)
                        continue;
                    if (item.Selected == false)
                        return false;
                    if (item.ChildConflicts != null)
                    {
                        var subLevels = new List<RowConflict>();
                        foreach (var item1 in item.ChildConflicts.Values)
                        {
                            subLevels.Add(new RowConflict(item1, MainWindow));
                        }
                        if (subLevels.Any(y => y.Accepted == false))
                            return false;
                    }
                }

                return true;
            }
            set
            {
                // First marks the left-hand entries, then marks each category conflict Selected
                // and sets Accepted on wrappers of its children.
                Conflicts.ForEach(x => x.Accepted = value);
                Category.Conflicts.ForEach(x =>
                {
                    if (x.Type != ConflictType.MissingInBoth)
                    {
                        x.Selected = value;
                        if (x.ChildConflicts != null)
                        {
                            var subLevels = new List<RowConflict>();
                            foreach (var item1 in x.ChildConflicts.Values)
                            {
                                subLevels.Add(new RowConflict(item1, MainWindow));
                            }
                            subLevels.ForEach(y => y.Accepted = value);
                        }
                    }
                });
                //propagate the notification to upper category level.
                OnPropertyChanged("ListAccepted");
            }
        }
        /// <summary>
        /// The entries are added to Conflicts before the list view receives them as its
        /// ItemsSource.
        /// </summary>
        public PIDSettingsControl(CompareWindow mainWnd, ProjectCategory category)
        {
            MainWindow = mainWnd;
            Category = category;

            // Only the first SpecLevel conflict is used; its child conflicts become the rows when
            // this entry is picked.
            Conflict cfSpecLevel = Category.Conflicts.FirstOrDefault(x => x.Category == ConflictCategory.SpecLevel);
            if (cfSpecLevel != null)
            {
                var source2 = new ConflictSource(cfSpecLevel, MainWindow);
                source2.DisplayName = LocalResources.IDS_PROJECT_COMPARE_END_CONNECTIONS;
                Conflicts.Add(source2);
            }
            if (category.Conflicts.Any(x => x.Category == ConflictCategory.ProjectSettings))
            {
                // A conflict built here, not taken from the category, acts as the entry for all
                // ProjectSettings conflicts. OnCategorySelectionChanged recognises it only by this
                // exact name.
                cfSpecLevel = new Conflict() { Name = @"GeneralSettings", Type = ConflictType.SettingDifferent };
                var source2 = new ConflictSource(cfSpecLevel, MainWindow);
                source2.DisplayName = LocalResources.IDS_PROJECT_COMPARE_LINE_SETTINGS;
                Conflicts.Add(source2);
            }

            this.InitializeComponent();

            this.DataContext = this;
            // Groups the entries by their GroupName through the default collection view. Any
            // exception here, for example when FindName finds no ListView, is swallowed and the
            // list is left without grouping.
            try
            {
                ItemsControl lv = FindName(@"ConflictsListView") as ListView;
                lv.ItemsSource = Conflicts;
                CollectionView itemsviewCollection = CollectionViewSource.GetDefaultView(lv.ItemsSource) as CollectionView;
                PropertyGroupDescription groupDes = new PropertyGroupDescription("GroupName");
                itemsviewCollection.GroupDescriptions.Add(groupDes);
            }
            catch { }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The property name defaults to the caller's member name, but the handlers in this control
        /// pass names explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnCategorySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var addedItems = e.AddedItems;
            // Events that only remove items leave the current entry and its rows unchanged.
            if (addedItems.Count == 0)
                return;
            var newCurrentCategory = addedItems[0] as ConflictSource;
            CurrentCategory = newCurrentCategory;

            // The GeneralSettings entry lists one row per ProjectSettings conflict; any other
            // entry lists the children of the first SpecLevel conflict, or nothing if it has none.
            if (newCurrentCategory.Name == @"GeneralSettings")
                this.CurrentItems = Category.Conflicts.Where(x => x.Category == ConflictCategory.ProjectSettings).Select(x => new RowConflict(x, MainWindow)).ToList();
            else
            {
                CurrentItems = new List<RowConflict>();
                Conflict cfSpecLevel = Category.Conflicts.FirstOrDefault(x => x.Category == ConflictCategory.SpecLevel);
                if (cfSpecLevel != null && cfSpecLevel.ChildConflicts != null)
                {
                    foreach (var item in cfSpecLevel.ChildConflicts.Values)
                    {
                        CurrentItems.Add(new RowConflict(item, MainWindow));
                    }
                }
            }

            // A fresh Selection keeps rows selected under the previous entry from being acted on.
            CurrentSelection = new Selection();
            // Each property is a plain one, so the grid, buttons and header refresh only through
            // these notifications.
            OnPropertyChanged("CurrentCategory");
            OnPropertyChanged("CurrentItems");
            OnPropertyChanged("CurrentSelection");
            OnPropertyChanged("ButtonsVisibility");
            OnPropertyChanged("AllAccepted");
        }

        private void OnItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing is forwarded before an entry is picked, since CurrentSelection is null until
            // then.
            if (CurrentSelection != null)
                CurrentSelection.OnSelectionChanged(sender, e);
        }

        /// <summary>
        /// Toggles acceptance of the selected rows. When the toggle turns them off, the entry stays
        /// accepted while any row is still accepted. For example, with 3 rows of which 2 are
        /// accepted, turning one off leaves 1 accepted, so CurrentCategory.Accepted stays true.
        /// </summary>
        private void OnAcceptClick(object sender, RoutedEventArgs e)
        {
            if (CurrentSelection != null)
            {
                var value = !CurrentSelection.Accepted;
                CurrentSelection.Accepted = value;
                OnPropertyChanged("AllAccepted");
                OnPropertyChanged("ListAccepted");

                if (CurrentCategory != null)
                {
                    if (!value)
                    {
                        if (CurrentItems != null)
                            value = CurrentItems.Any(x => x.Accepted);
                    }
                    CurrentCategory.Accepted = value;
                }
            }
        }

        /// <summary>
        /// Turns every row on unless all are already on. For example, with 2 of 3 accepted,
        /// AllAccepted reads false, so all 3 become accepted, and the entry with them.
        /// </summary>
        private void OnAcceptAllClick(object sender, RoutedEventArgs e)
        {
            if (CurrentCategory != null)
            {
                var newValue = !AllAccepted;
                AllAccepted = newValue;
                CurrentCategory.Accepted = newValue;
                OnPropertyChanged("AllAccepted");
                OnPropertyChanged("ListAccepted");
            }
        }

        /// <summary>
        /// Toggles the whole category from the current value of ListAccepted. The picked entry and
        /// its rows are updated only when an entry is picked, while the ListAccepted setter covers
        /// every entry and raises its own notification. Exceptions are swallowed.
        /// </summary>
        private void OnAcceptListClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var value = !ListAccepted;
                if (CurrentCategory != null)
                {
                    CurrentCategory.Accepted = value;
                    AllAccepted = value;
                    OnPropertyChanged("AllAccepted");
                }
                ListAccepted = value;
            }
            catch { }
        }
    }
}
