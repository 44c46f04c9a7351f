/*
 * Lists the class (table) conflicts of one project category found by a project comparison, in a
 * Modified group and a Missing group, and lets the user accept them one by one, per subtree or per
 * group. The constructor wraps each category conflict in a TableConflictSource tree: a table holds
 * its attributes, acquisitions and columns; attributes hold style and tag-format children with
 * their own child conflicts; columns hold attributes and acquisitions. The roots are sorted and
 * bound to the ConflictsListView, grouped by GroupName. A change to Accepted moves up through
 * ParentConflict to the root, and the root tells the control to refresh its group checkbox;
 * AllAccepted moves down through every child list. Expanders build a ClassControl for a conflict
 * only the first time they open.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Data;


namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    public partial class ClassesControl : UserControl, INotifyPropertyChanged, INotifyAcceptionChanged
    {
        #region Fields
        #endregion

        #region Properties
        /// <summary>
        /// The compare window; TableConflictSource passes it to its base and reads SourceProject
        /// from it to look up display names and base-class paths.
        /// </summary>
        internal CompareWindow MainWindow { get; set; }
        internal CompareWindow.ProjectCategory Category { get; set; }

        /// <summary>
        /// Name of the category's parent part; it is the key into the source project's ProjectParts
        /// for display-name and base-path lookups.
        /// </summary>
        public string PartName
        {
            get
            {
                return Category.Parent.Name;
            }
        }

        public string PartTitle
        {
            get
            {
                return Category.Parent.DisplayName;
            }
        }

        /// <summary>
        /// Last notification index this control handled. AcceptionChanged compares against it so
        /// that a repeated or older notification does nothing.
        /// </summary>
        public int NotifyIdx { get; set; }
        public void AcceptionChanged(int notifyIdx)
        {
            // Only a strictly newer index refreshes anything. With NotifyIdx 3, a call with 3 is
            // ignored, while a call with 4 stores 4 and re-raises every binding.
            if (notifyIdx > NotifyIdx)
            {
                NotifyIdx = notifyIdx;
                // NotifyAll runs down each root's whole subtree, so every row and checkbox
                // re-reads its state.
                Conflicts.ForEach(x => x.NotifyAll());
                OnPropertyChanged("ModifiedGroupAccepted");
                OnPropertyChanged("MissingGroupAccepted");
            }
        }

        public bool MissingGroupAccepted
        {
            get
            {
                // All() over an empty list is true, so a category with no missing conflicts shows
                // its Missing group as accepted.
                return MissingConflicts.All(x => x.AllAccepted);
            }
            set
            {
                // Comparing with the computed current value first avoids pushing AllAccepted
                // through every subtree when the checkbox already matches.
                if (value != MissingGroupAccepted)
                {
                    // Each root's AllAccepted setter cascades down its whole subtree and updates
                    // the root's own Accepted.
                    MissingConflicts.ForEach(x => x.AllAccepted = value);
                    OnPropertyChanged("MissingGroupAccepted");
                }
            }
        }
        public bool ModifiedGroupAccepted
        {
            get
            {
                // True only when every Modified root is fully accepted, children included; an
                // empty list gives true.
                return ModifiedConflicts.All(x => x.AllAccepted);
            }
            set
            {
                if (value != ModifiedGroupAccepted)
                {
                    ModifiedConflicts.ForEach(x => x.AllAccepted = value);
                    OnPropertyChanged("ModifiedGroupAccepted");
                }
            }
        }
        /// <summary>
        /// All roots in display order, Modified first, then Missing. It is the list bound to the
        /// view and the one searched by the expander handler. The two private lists below hold the
        /// same objects split by type for the group properties.
        /// </summary>
        public List<TableConflictSource> Conflicts { get; set; } = new List<TableConflictSource>();
        private List<TableConflictSource> ModifiedConflicts { get; set; } = new List<TableConflictSource>();
        private List<TableConflictSource> MissingConflicts { get; set; } = new List<TableConflictSource>();
        #endregion

        #region Constructors
        public ClassesControl(CompareWindow mainWnd, CompareWindow.ProjectCategory category, int notifyIdx)
        {
            //initialize fields
            MainWindow = mainWnd;
            Category = category;
            NotifyIdx = notifyIdx;

            ModifiedConflicts = new List<TableConflictSource>();
            MissingConflicts = new List<TableConflictSource>();

            //process conflicts
            category.Conflicts.ForEach(x =>
            {
                TableConflictSource tableSource = new TableConflictSource(x, this, null);
                // Only roots get a Selection here, and the per-row accept button handler toggles
                // its Accepted flag.
                tableSource.CurrentSelection = new Selection { };
                if (x.Type == ConflictType.Modified)
                {
                    ModifiedConflicts.Add(tableSource);
                }
                else
                {
                    MissingConflicts.Add(tableSource);
                }

                // Only table conflicts get children; any other conflict stays a leaf root.
                TableConflict tableContent = x as TableConflict;
                if (tableContent != null)
                {
                    foreach (AttributeConflict attrContent in tableContent.AttributeConflicts)
                    {
                        TableConflictSource attrSource = new TableConflictSource(attrContent, this, tableSource);
                        tableSource.Attributes.Add(attrSource);

                        foreach (Conflict grf in attrContent.GraphStyleConflicts)
                        {
                            TableConflictSource grfSource = new TableConflictSource(grf, this, attrSource);
                            attrSource.GraphStyles.Add(grfSource);
                            // Child conflicts are a dictionary; only its values are used, and they
                            // become Blocks of the style node.
                            if (grf.ChildConflicts != null)
                            {
                                foreach (Conflict grfBlock in grf.ChildConflicts.Values)
                                {
                                    grfSource.Blocks.Add(new TableConflictSource(grfBlock, this, grfSource));
                                }
                            }
                        }
                        foreach (Conflict anno in attrContent.AnnoStyleConflicts)
                        {
                            TableConflictSource annSource = new TableConflictSource(anno, this, attrSource);
                            attrSource.GraphStyles.Add(annSource);
                            if (anno.ChildConflicts != null)
                            {
                                foreach (Conflict annBlock in anno.ChildConflicts.Values)
                                {
                                    annSource.Blocks.Add(new TableConflictSource(annBlock, this, annSource));
                                }
                            }
                        }
                        // Tag-format conflicts keep their child conflicts under AutogenProps
                        // rather than Blocks.
                        foreach (Conflict format in attrContent.TagConflicts)
                        {
                            TableConflictSource tagSource = new TableConflictSource(format, this, attrSource);
                            attrSource.TagFormats.Add(tagSource);
                            if (format.ChildConflicts != null)
                            {
                                foreach (Conflict autogen in format.ChildConflicts.Values)
                                {
                                    tagSource.AutogenProps.Add(new TableConflictSource(autogen, this, tagSource));
                                }
                            }
                        }
                    }
                    tableContent.AcqConflicts.ForEach(y => 
                        tableSource.Acquisitions.Add(new TableConflictSource(y, this, tableSource)));
                    
                    // The dictionary key is not used; the column conflict carries its own data,
                    // and columns are added in the dictionary's enumeration order.
                    foreach (KeyValuePair<string, ColumnConflict> pair in tableContent.ColumnConflicts)
                    {
                        ColumnConflict colContent = pair.Value;
                        TableConflictSource colSource = new TableConflictSource(colContent, this, tableSource);
                        tableSource.Columns.Add(colSource);

                        // Columns go only one level deeper: their attribute and acquisition
                        // conflicts are leaves here.
                        colContent.AttributeConflicts.ForEach(z => colSource.Attributes.Add(new TableConflictSource(z, this, colSource)));
                        colContent.AcqConflicts.ForEach(z => colSource.Acquisitions.Add(new TableConflictSource(z, this, colSource)));
                    }
                }
            });
            // Sorted by base-class Path and then DisplayName. Path is empty for non-table
            // conflicts and for classes with no base below PnPBase, so those sort first;
            // "Equipment>Pump" comes before "Equipment>Tank".
            Conflicts.AddRange(ModifiedConflicts.OrderBy(x => x.Path).ThenBy(x => x.DisplayName));
            Conflicts.AddRange(MissingConflicts.OrderBy(x => x.Path).ThenBy(x => x.DisplayName));

            //initialize xaml
            InitializeComponent();
            // The XAML binds to this control itself, so PartTitle and the two group flags are
            // reachable from bindings.
            DataContext = this;

            // Any failure here, for example a missing ConflictsListView, is swallowed and leaves
            // the list unbound and ungrouped instead of failing construction.
            try
            {
                ItemsControl icsList = FindName("ConflictsListView") as ItemsControl;
                icsList.ItemsSource = Conflicts;
                CollectionView cv = CollectionViewSource.GetDefaultView(icsList.ItemsSource) as CollectionView;
                // Grouping by GroupName on the default view gives the Modified and Missing
                // sections that OnAcceptGroupClick and AcceptButtonVisible key on.
                PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupName");
                cv.GroupDescriptions.Add(groupDescription);
            }
            catch { }
        }
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the caller's property name when none is given; this class
        /// always passes names explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Expanders
        /// <summary>
        /// Toggles only this row's own selection and leaves its children alone. The button's Tag
        /// must carry the TableConflictSource. A null CurrentSelection or any other exception is
        /// swallowed and the click does nothing.
        /// </summary>
        private void OnAcceptClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                TableConflictSource source = btn.Tag as TableConflictSource;
                if (source != null)
                {
                    bool accepted = source.CurrentSelection.Accepted;
                    source.CurrentSelection.Accepted = !accepted;
                    // NotifyAll makes the row and its subtree re-read Accepted and AllAccepted
                    // after the flag is flipped directly.
                    source.NotifyAll();
                }

            }
            catch { }
        }

        private void OnAcceptAllClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                TableConflictSource source = btn.Tag as TableConflictSource;
                if (source != null)
                {
                    bool accepted = source.AllAccepted;
                    // Flipping AllAccepted cascades to every descendant and then moves up through
                    // ParentConflict, so one click accepts or clears the whole subtree.
                    source.AllAccepted = !accepted;
                }
            }
            catch { }
        }

        private void OnExpanderExpanded(object sender, RoutedEventArgs e)
        {
            Expander exp = sender as Expander;
            // A non-null Content means this expander was already filled, so the ClassControl is
            // created once per expander and reused on later expansions.
            if (exp != null && exp.Content == null)
            {
                string tag = exp.Tag as string;
                if (tag != null)
                {
                    // Matches the expander's Tag against root Names and uses the first match. If
                    // no root matches, Content stays null and the search runs again on the next
                    // expand.
                    foreach (TableConflictSource source in Conflicts)
                    {
                        if (source.Name == tag)
                        {
                            ClassControl ctrl = new ClassControl(this, source);
                            exp.Content = ctrl;
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region Group actions
        private void OnAcceptGroupClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                if (btn != null)
                {
                    string tag = btn.Tag as string;
                    if (tag != null)
                    {
                        // The tag is compared without regard to case; any other string, not only
                        // "Missing", toggles the Missing group.
                        if (string.Compare(tag, "Modified", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            bool accepted = ModifiedGroupAccepted;
                            ModifiedGroupAccepted = !accepted;
                        }
                        else
                        {
                            bool accepted = MissingGroupAccepted;
                            MissingGroupAccepted = !accepted;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Called by a root TableConflictSource when its Accepted is set. It re-raises the group
        /// flag that matches the root's type; any type other than Modified counts as Missing.
        /// </summary>
        public void GroupAcceptionChanged(TableConflictSource conflict)
        {
            if (conflict.Type == ConflictType.Modified)
            {
                OnPropertyChanged("ModifiedGroupAccepted");
                return;
            }
            OnPropertyChanged("MissingGroupAccepted");
        }
        #endregion

        #region Main table
        /// <summary>
        /// Wraps one conflict for binding and keeps the acceptance tree. Each node's Accepted means
        /// "this node or some descendant is taken", and AllAccepted means "this node and every
        /// relevant descendant are taken".
        /// </summary>
        public class TableConflictSource : ConflictSource
        {
            #region Fields
            /// <summary>
            /// Child lists by kind. Every rule that walks children (ChildAcceptionChanged,
            /// AllAccepted, the visibility checks and NotifyAll) reads all eight lists, so a new
            /// list must be added to each of them.
            /// </summary>
            internal List<TableConflictSource> Attributes = new List<TableConflictSource>();
            internal List<TableConflictSource> Columns = new List<TableConflictSource>();
            internal List<TableConflictSource> Acquisitions = new List<TableConflictSource>();
            internal List<TableConflictSource> TagFormats = new List<TableConflictSource>();
            internal List<TableConflictSource> GraphStyles = new List<TableConflictSource>();
            internal List<TableConflictSource> AnnoStyles = new List<TableConflictSource>();
            internal List<TableConflictSource> AutogenProps = new List<TableConflictSource>();
            internal List<TableConflictSource> Blocks = new List<TableConflictSource>();
            #endregion

            #region Properties           
            /// <summary>
            /// The control that built this node; roots use it to report group acceptance changes.
            /// </summary>
            private ClassesControl Owner { get; set; }

            /// <summary>
            /// Null for roots. Acceptance changes move up this chain until they reach a root.
            /// </summary>
            internal TableConflictSource ParentConflict { get; set; }
            /// <summary>
            /// Base-class chain of a table conflict, joined with "&gt;" from the outermost base
            /// down to the direct base; it stays empty for other conflicts.
            /// </summary>
            internal string Path { get; set; } = string.Empty;
            public bool HasErrors
            {
                get
                {
                    TableConflict table = _conflict as TableConflict;
                    return table != null && table.HasErrors;
                }
            }
            public string ErrorPictureTooltip
            {
                get
                {
                    TableConflict table = _conflict as TableConflict;
                    if (table != null)
                    {
                        // A missing table in a base class takes precedence over the other error
                        // texts, and its tooltip names the table and the target project.
                        if (_conflict.Error != null && _conflict.Error.Type == FatalError.ErrorType.TableInBaseClassMissing)
                        {
                            return string.Format(LocalResources.IDS_PROJECT_COMPARE_BASE_CLASS_ERROR_TOOLTIP,
                                                 _conflict.Error.TableName,
                                                 _conflict.Error.TargetProjectName);
                        }
                        else if (table.HasErrors)
                        {
                            // If any column conflict is only a Warning, the class-level message is
                            // used; otherwise the generic error message is used. Both name the
                            // target project.
                            var columnWarningGroup = table.ColumnConflicts.Values.Where(x => x.Type == ConflictType.Warning);
                            if (columnWarningGroup.Any())
                            {
                                return string.Format(LocalResources.IDS_PROJECT_COMPARE_CLASS_ERROR_TOOLTIP,
                                                     _parent.TargetProjectName);
                            }
                            else
                            {
                                return string.Format(LocalResources.IDS_PROJECT_COMPARE_CLASS_GENERIC_ERROR_TOOLTIP,
                                                     _parent.TargetProjectName);
                            }
                        }
                    }
                    // Non-table conflicts, and tables without an error or HasErrors, get no
                    // tooltip.
                    return null;
                }
            }
            public override bool Accepted
            {
                get { return base.Accepted; }
                set
                {
                    // A parent is recomputed only when this value really changes, which stops the
                    // upward walk once nothing moves.
                    if (base.Accepted != value)
                    {
                        base.Accepted = value;
                        if (ParentConflict != null)
                        {
                            ParentConflict.ChildAcceptionChanged();
                        }
                    }

                    // AllAccepted is raised even when Accepted did not change, because a
                    // descendant's change can alter it alone.
                    OnPropertyChanged("AllAccepted");
                    // Roots have no parent, so they tell the owning control instead, and it
                    // refreshes the Modified or Missing group checkbox.
                    if (ParentConflict == null)
                    {
                        Owner.GroupAcceptionChanged(this);
                    }
                }
            }
            /// <summary>
            /// A parent counts as accepted as soon as any direct child is accepted. A table with
            /// two attributes, one accepted, becomes Accepted; clearing that attribute makes it
            /// false again.
            /// </summary>
            private void ChildAcceptionChanged()
            {
                Accepted = Attributes.Any(x => x.Accepted) ||
                           Columns.Any(x => x.Accepted) ||
                           Acquisitions.Any(x => x.Accepted) ||
                           TagFormats.Any(x => x.Accepted) ||
                           GraphStyles.Any(x => x.Accepted) ||
                           AnnoStyles.Any(x => x.Accepted) ||
                           AutogenProps.Any(x => x.Accepted) ||
                           Blocks.Any(x => x.Accepted);

                // The walk continues upward even when this node's Accepted stayed the same, so
                // ancestors are always recomputed from their current children.
                if (ParentConflict != null)
                {
                    ParentConflict.ChildAcceptionChanged();
                }
            }
            public override bool AllAccepted
            {
                get
                {
                    // A node is fully accepted only if it is accepted itself and every child is
                    // fully accepted. Warning-type attributes and columns are skipped, so an
                    // accepted table whose only unaccepted child is a Warning attribute still
                    // returns true.
                    if (Accepted)
                    {
                        if (!Attributes.Any(x => x.Type != ConflictType.Warning && !x.AllAccepted))
                        {
                            if (!Columns.Any(x => x.Type != ConflictType.Warning && !x.AllAccepted))
                            {
                                if (!Acquisitions.Any(x => !x.AllAccepted))
                                {
                                    if (!TagFormats.Any(x => !x.AllAccepted))
                                    {
                                        if (!GraphStyles.Any(x => !x.AllAccepted))
                                        {
                                            if (!AnnoStyles.Any(x => !x.AllAccepted))
                                            {
                                                if (!AutogenProps.Any(x => !x.AllAccepted))
                                                {
                                                    if (!Blocks.Any(x => !x.AllAccepted))
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return false;
                }
                set
                {
                    // Comparing with the computed value skips work when the subtree already
                    // matches; the value is computed recursively, so this check walks the whole
                    // subtree.
                    if (AllAccepted != value)
                    {
                        // Children are set first. Each child's Accepted setter calls back up
                        // through ChildAcceptionChanged, so ancestors update during the cascade.
                        Attributes.ForEach(x => x.AllAccepted = value);
                        Columns.ForEach(x => x.AllAccepted = value);
                        Acquisitions.ForEach(x => x.AllAccepted = value);
                        TagFormats.ForEach(x => x.AllAccepted = value);
                        GraphStyles.ForEach(x => x.AllAccepted = value);
                        AnnoStyles.ForEach(x => x.AllAccepted = value);
                        AutogenProps.ForEach(x => x.AllAccepted = value);
                        Blocks.ForEach(x => x.AllAccepted = value);

                        // A Modified table that is accepted in full takes its own Accepted from
                        // its children. Example: a Modified table with no children ends with
                        // Accepted false after "accept all", because none of its children are
                        // accepted.
                        if (value && _conflict is TableConflict && _conflict.Type == ConflictType.Modified)
                        {
                            Accepted = Attributes.Any(x => x.Accepted) ||
                                       Columns.Any(x => x.Accepted) ||
                                       Acquisitions.Any(x => x.Accepted) ||
                                       TagFormats.Any(x => x.Accepted) ||
                                       GraphStyles.Any(x => x.Accepted) ||
                                       AnnoStyles.Any(x => x.Accepted) ||
                                       AutogenProps.Any(x => x.Accepted) ||
                                       Blocks.Any(x => x.Accepted);
                        }
                        else
                        {
                            // Clearing, or accepting any other kind of node, sets Accepted
                            // directly to the requested value.
                            Accepted = value;
                        }
                        OnPropertyChanged("AllAccepted");
                    }
                }
            }
            public Visibility AcceptButtonVisible
            {
                get
                {
                    // The single-item accept button appears only in the Modified group.
                    if (GroupName != "Modified")
                    {
                        return Visibility.Hidden;
                    }
                    TableConflict table = _conflict as TableConflict;
                    if (table != null)
                    {
                        if (_conflict.Error != null)
                        {
                            return Visibility.Hidden;
                        }
                        else if (table.HasErrors)
                        {
                            // For a table with errors the button is hidden when every child is a
                            // Warning, and that includes a table with no children at all. One
                            // child of any other type keeps it visible.
                            if (!Attributes.Any(x => x.Type != ConflictType.Warning))
                            {
                                if (!Columns.Any(x => x.Type != ConflictType.Warning))
                                {
                                    if (!Acquisitions.Any(x => x.Type != ConflictType.Warning))
                                    {
                                        if (!TagFormats.Any(x => x.Type != ConflictType.Warning))
                                        {
                                            if (!GraphStyles.Any(x => x.Type != ConflictType.Warning))
                                            {
                                                if (!AnnoStyles.Any(x => x.Type != ConflictType.Warning))
                                                {
                                                    if (!AutogenProps.Any(x => x.Type != ConflictType.Warning))
                                                    {
                                                        if (!Blocks.Any(x => x.Type != ConflictType.Warning))
                                                        {
                                                            return Visibility.Hidden;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            return Visibility.Visible;
                        }
                    }
                    // Non-table conflicts in the Modified group, and tables without errors, always
                    // show the button.
                    return Visibility.Visible;
                }
            }
            public Visibility AcceptAllButtonVisible
            {
                get
                {
                    // Follows the same rules as AcceptButtonVisible but without the Modified-group
                    // check, so Missing rows can also show "accept all".
                    TableConflict table = _conflict as TableConflict;
                    if (table != null)
                    {
                        if (_conflict.Error != null)
                        {
                            return Visibility.Hidden;
                        }
                        else if (table.HasErrors)
                        {
                            if (!Attributes.Any(x => x.Type != ConflictType.Warning))
                            {
                                if (!Columns.Any(x => x.Type != ConflictType.Warning))
                                {
                                    if (!Acquisitions.Any(x => x.Type != ConflictType.Warning))
                                    {
                                        if (!TagFormats.Any(x => x.Type != ConflictType.Warning))
                                        {
                                            if (!GraphStyles.Any(x => x.Type != ConflictType.Warning))
                                            {
                                                if (!AnnoStyles.Any(x => x.Type != ConflictType.Warning))
                                                {
                                                    if (!AutogenProps.Any(x => x.Type != ConflictType.Warning))
                                                    {
                                                        if (!Blocks.Any(x => x.Type != ConflictType.Warning))
                                                        {
                                                            return Visibility.Hidden;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            return Visibility.Visible;
                        }
                    }
                    return Visibility.Visible;
                }
            }
            /// <summary>
            /// Set only on roots by the control's constructor; child nodes leave it null.
            /// </summary>
            public Selection CurrentSelection { get; set; }
            /// <summary>
            /// Display name of the direct base class, filled by SetupTablePath.
            /// </summary>
            public string BaseTable { get; set; } = string.Empty;
            public string BaseTooltip
            {
                get
                {
                    // Without a base path there is no tooltip.
                    if (!string.IsNullOrEmpty(Path))
                    {
                        return string.Format(LocalResources.IDS_PROJECT_COMPARE_CLASS_PATH_TOOLTIP, DisplayName, Path);
                    }
                    return null;
                }
            }
            #endregion

            #region Constructors
            /// <summary>
            /// Display name and base path are resolved only for table conflicts created with a
            /// parent control. Any other conflict keeps the DisplayName its base class gives it.
            /// </summary>
            public TableConflictSource(Conflict c, ClassesControl parent, TableConflictSource parentConflict)
                : base(c, parent?.MainWindow)
            {
                Owner = parent;
                ParentConflict = parentConflict;
                if (parent != null && c is TableConflict)
                {
                    string dispName = GetTableDisplayName(c.Name, parent);
                    // An empty lookup result falls back to the raw conflict name.
                    DisplayName = string.IsNullOrEmpty(dispName) ? c.Name : dispName;

                    SetupTablePath(c.Name, parent);
                }
            }
            #endregion//ctor

            #region Main   
            /// <summary>
            /// Raises both acceptance properties for this node and, recursively, for every
            /// descendant in all eight lists.
            /// </summary>
            public override void NotifyAll()
            {
                OnPropertyChanged("Accepted");
                OnPropertyChanged("AllAccepted");
                Attributes.ForEach(x => x.NotifyAll());
                Columns.ForEach(x => x.NotifyAll());
                Acquisitions.ForEach(x => x.NotifyAll());
                TagFormats.ForEach(x => x.NotifyAll());
                GraphStyles.ForEach(x => x.NotifyAll());
                AnnoStyles.ForEach(x => x.NotifyAll());
                AutogenProps.ForEach(x => x.NotifyAll());
                Blocks.ForEach(x => x.NotifyAll());
            }

            private string GetTableDisplayName(string name, ClassesControl parent)
            {
                // With no name, no control or no source project, the raw name is used as the
                // display name.
                if (string.IsNullOrEmpty(name) || parent == null)
                {
                    return name;
                }
                PlantProject plantPrj = parent.MainWindow?.SourceProject;
                if (plantPrj == null)
                {
                    return name;
                }
                else
                {
                    return GetTableDisplayName(plantPrj, parent.PartName, name);
                }
            }

            internal static string GetTableDisplayName(PlantProject plantPrj, string partName, string name)
            {
                // If the part is not found, the raw name is returned; otherwise the lookup goes to
                // Utils against that part's project.
                Project prj = plantPrj.ProjectParts[partName];
                if (prj == null)
                {
                    return name;
                }

                return Utils.GetTableDisplayName(prj, name);
            }

            /// <summary>
            /// Leaves BaseTable and Path empty when the name or parent is missing or when the part
            /// is not found.
            /// </summary>
            private void SetupTablePath(string name, ClassesControl parent)
            {
                if (string.IsNullOrEmpty(name) || parent == null)
                {
                    return;
                }

                Tuple<string, string> pathInfo = GetClassLocalBasePath(parent.MainWindow.SourceProject, parent.PartName, name);
                if (pathInfo != null)
                {
                    BaseTable = pathInfo.Item1;
                    Path = pathInfo.Item2;
                }
            }

            /// <summary>
            /// Returns (direct base display name, "&gt;"-joined path), or null when the part is
            /// missing. A table not found in the part's database gives ("", "").
            /// </summary>
            internal static Tuple<string, string> GetClassLocalBasePath(PlantProject plantPrj, string partName, string name)
            {
                Project prj = plantPrj.ProjectParts[partName];
                if (prj == null)
                {
                    return null;
                }
                PnPTable tab = null;
                PnPDatabase db = prj.DataLinksManager.GetPnPDatabase();
                if (db != null && db.Tables != null && db.Tables.Contains(name))
                {
                    tab = db.Tables[name];
                }

                if (tab != null)
                {
                    // The walk starts at the base table, so the class itself never appears in its
                    // own path.
                    tab = tab.BaseTable;
                }

                List<string> pathNames = new List<string>();

                // The walk stops at the PnPBase root, compared without regard to case, and never
                // includes it. Names are collected nearest base first.
                while (tab != null && string.Compare(tab.Name, "PnPBase", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    pathNames.Add(GetTableDisplayName(plantPrj, partName, tab.Name));
                    tab = tab.BaseTable;
                }
                string firstBaseClass = pathNames.Count > 0 ? pathNames[0] : string.Empty;

                StringBuilder sb = new StringBuilder();
                // The list is read in reverse so the path runs from the outermost base inward. For
                // CentrifugalPump with bases Pump, Equipment and PnPBase, pathNames is [Pump,
                // Equipment], firstBaseClass is Pump, and the path is "Equipment>Pump", using
                // display names.
                for (int i = 0; i < pathNames.Count; ++i)
                {
                    if (i > 0)
                    {
                        sb.Append(">");
                    }
                    sb.Append(pathNames[pathNames.Count - i - 1]);
                }

                return new Tuple<string, string>(firstBaseClass, sb.ToString());
            }
            #endregion
        }
        #endregion

    }
}
