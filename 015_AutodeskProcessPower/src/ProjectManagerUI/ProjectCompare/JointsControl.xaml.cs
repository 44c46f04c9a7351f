/*
 * Shows the joint conflicts of one compare category as a tree of JointConflictSource nodes. At the
 * top are up to five groups: simple joints, complex joints, general settings, and the missing
 * variants of simple and complex joints. Each group holds joint nodes, and each joint node may
 * hold property nodes. Acceptance flows both ways: changing a node's Accepted makes its parent
 * recompute from its children, while setting AllAccepted pushes the value down the whole subtree
 * first. A group's detail control is built only when its expander is first opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.Private.Plant.ConfigureP3d;
using System.ComponentModel;
using System.Windows.Data;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Interaction logic for JointsControl.xaml
    /// </summary>
    public partial class JointsControl : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        private const string General = "General";

        public CompareWindow MainWindow { get; set; }
        internal CompareWindow.ProjectCategory Category { get; set; }

        public string Title { get { return Category.DisplayName; } }

        /// <summary>
        /// A tree node: ParentConflict is null for the five groups and set for every joint or
        /// property node.
        /// </summary>
        public class JointConflictSource : ConflictSource
        {
            public List<JointConflictSource> Joints { get; set; } = new List<JointConflictSource>();
            public List<JointConflictSource> Properties { get; set; } = new List<JointConflictSource>();
            internal JointConflictSource ParentConflict { get; set; }
            public JointConflictSource(Conflict c, CompareWindow parent, JointConflictSource parentConflict, string displayName, Selection sel = null) : base(c, parent)
            {
                ParentConflict = parentConflict;
                DisplayName = displayName;
                CurrentSelection = sel;
            }

            /// <summary>
            /// A real change makes the parent recompute from its children. AllAccepted is raised on
            /// every assignment, even without a change, because the descendants may have changed.
            /// </summary>
            public override bool Accepted
            {
                get
                {
                    return base.Accepted;
                }
                set
                {
                    if (base.Accepted != value)
                    {
                        base.Accepted = value;
                        if(ParentConflict != null)
                        {
                            ParentConflict.ChildAcceptionChanged();
                        }
                    }
                    OnPropertyChanged("AllAccepted");
                }
            }
            /// <summary>
            /// A parent counts as accepted when at least one child joint or property is accepted.
            /// Assigning this.Accepted already climbs higher if the value changes; the explicit
            /// call also reaches the parent when it does not.
            /// </summary>
            private void ChildAcceptionChanged()
            {
                this.Accepted = Joints.Any(x => x.Accepted) || Properties.Any(x=> x.Accepted);
                if (ParentConflict != null)
                {
                    ParentConflict.ChildAcceptionChanged();
                }
            }

            /// <summary>
            /// The getter is true only when this node and every descendant are accepted, so for a
            /// leaf it equals Accepted. The setter sets the children first and then this node.
            /// Example: a group with two joints, one of them accepted, reads false. Setting it to
            /// true accepts both joints, and each joint makes the group recompute itself. Finally
            /// the group's own Accepted is set to true.
            /// </summary>
            public override bool AllAccepted
            {
                get
                {
                    return Accepted && !Joints.Any(x=>!x.AllAccepted) && !Properties.Any(x=>!x.AllAccepted);
                }
                set
                {
                    if (AllAccepted != value)
                    {
                        Joints.ForEach(x =>
                        {
                            x.AllAccepted = value;
                        });
                        Properties.ForEach(x =>
                        {
                            x.AllAccepted = value;
                        });
                        Accepted = value;
                        OnPropertyChanged("AllAccepted");
                    }
                }
            }

            /// <summary>
            /// Only the five group nodes are given a Selection; joint and property nodes keep null.
            /// </summary>
            public Selection CurrentSelection { get; set; }

            /// <summary>
            /// Refreshes the Accepted and AllAccepted bindings after the Selection has been changed
            /// from outside.
            /// </summary>
            public override void NotifyAll()
            {
                OnPropertyChanged("Accepted");
                OnPropertyChanged("AllAccepted");
            }

        }

        public List<JointConflictSource> Conflicts { get; set; } = new List<JointConflictSource>();
        public JointsControl(CompareWindow mainWnd, CompareWindow.ProjectCategory category)
        {
            MainWindow = mainWnd;
            Category = category;

            // The names 1 to 4 and General are matched against the expander Tag in
            // OnExpanderExpanded. The simple and complex groups share their display names with
            // their missing counterparts and differ only in conflict Type.
            JointConflictSource simple = new JointConflictSource(new Conflict() { Name = "1", Type = ConflictType.Conflict }, mainWnd, null, LocalResources.IDS_PROJECT_COMPARE_SIMPLE_JOINTS, new Selection());
            JointConflictSource complex = new JointConflictSource(new Conflict() { Name = "2", Type = ConflictType.Conflict }, mainWnd, null, LocalResources.IDS_PROJECT_COMPARE_COMPLEX_JOINTS, new Selection());
            JointConflictSource simpleMissing = new JointConflictSource(new Conflict() { Name = "3", Type = ConflictType.Missing }, mainWnd, null, LocalResources.IDS_PROJECT_COMPARE_SIMPLE_JOINTS, new Selection());
            JointConflictSource complexMissing = new JointConflictSource(new Conflict() { Name = "4", Type = ConflictType.Missing }, mainWnd, null, LocalResources.IDS_PROJECT_COMPARE_COMPLEX_JOINTS, new Selection());
            JointConflictSource general = new JointConflictSource(new Conflict() { Name = General, Type = ConflictType.Conflict }, mainWnd, null, LocalResources.IDS_PS_TREENODE_GENERAL_SETTINGS, new Selection());

            foreach (var c in category.Conflicts)
            {
                // A piping-variables conflict adds only its five recognised child variables to
                // General. Its other children are dropped, and no node is made for the parent
                // conflict itself.
                if (c.Category == ConflictCategory.PipingVariables)
                {
                    foreach (Conflict cc in c.ChildConflicts.Values)
                    {
                        if (string.Compare(cc.Name, "USEWELDGAPS", StringComparison.OrdinalIgnoreCase) == 0)
                            general.Joints.Add(new JointConflictSource(cc, mainWnd, general, LocalResources.IDS_PROJECT_COMPARE_PIPING_VAR_USEWELDGAPS));
                        else if (string.Compare(cc.Name, "WELDGAPSIZE", StringComparison.OrdinalIgnoreCase) == 0)
                            general.Joints.Add(new JointConflictSource(cc, mainWnd, general, LocalResources.IDS_PROJECT_COMPARE_PIPING_VAR_WELDGAPSIZE));
                        else if (string.Compare(cc.Name, "WELDDIAMETER", StringComparison.OrdinalIgnoreCase) == 0)
                            general.Joints.Add(new JointConflictSource(cc, mainWnd, general, LocalResources.IDS_PROJECT_COMPARE_PIPING_VAR_WELDDIAMETER));
                        else if (string.Compare(cc.Name, "MINPIPELENGTH", StringComparison.OrdinalIgnoreCase) == 0)
                            general.Joints.Add(new JointConflictSource(cc, mainWnd, general, LocalResources.IDS_PROJECT_COMPARE_PIPING_VAR_MINPIPELENGTH));
                        else if (string.Compare(cc.Name, "WAFERBOLTROUNDING", StringComparison.OrdinalIgnoreCase) == 0)
                            general.Joints.Add(new JointConflictSource(cc, mainWnd, general, LocalResources.IDS_PROJECT_COMPARE_PIPING_VAR_WAFERBOLTROUNDING));
                    }
                    continue;
                }

                JointConflictSource js = new JointConflictSource(c, mainWnd, null, c.Name);

                // This variable goes under General, next to the piping variables, rather than into
                // a joint group.
                if (c.Name == "ConnectPipeToBendWithWeld")
                {
                    js.DisplayName = LocalResources.IDS_PROJECT_COMPARE_PIPING_VAR_CONNECTPIPETOBENDWITHWELD;
                    js.ParentConflict = general;
                    general.Joints.Add(js);
                }
                else
                {
                    ObjectConflict o = c as ObjectConflict;
                    // Any other conflict must be an ObjectConflict whose source object is a
                    // P3dJoint; otherwise it is skipped together with its children.
                    if (o == null)
                        continue;

                    P3dJoint joint = o.SourceObject as P3dJoint;
                    if (joint == null)
                        continue;
                    js.DisplayName = joint.Description;
                    // A joint with no fitting elements counts as simple.
                    bool bSimple = joint.FittingElements.Count == 0;

                    // Conflict-type joints go to the upper groups and every other type goes to the
                    // missing groups.
                    if (c.Type == ConflictType.Conflict)
                    {
                        if (bSimple)
                        {
                            simple.Joints.Add(js);
                            js.ParentConflict = simple;
                        }
                        else
                        {
                            complex.Joints.Add(js);
                            js.ParentConflict = complex;
                        }
                    }
                    else
                    {
                        if (bSimple)
                        {
                            simpleMissing.Joints.Add(js);
                            js.ParentConflict = simpleMissing;
                        }
                        else
                        {
                            complexMissing.Joints.Add(js);
                            js.ParentConflict = complexMissing;
                        }
                    }
                }

                if (c.ChildConflicts != null)
                {
                    foreach (var kvp in c.ChildConflicts)
                    {
                        // Copies the dictionary key into the child's Name, which changes the
                        // shared Conflict object, so the property node is labelled by that key.
                        kvp.Value.Name = kvp.Key;
                        js.Properties.Add(new JointConflictSource(kvp.Value, mainWnd, js, kvp.Value.Name));
                    }
                }
            }

            // Empty groups are left out. The rest appear in the order simple, complex, general,
            // simple missing, complex missing.
            if (simple.Joints.Count > 0)
                Conflicts.Add(simple);
            if (complex.Joints.Count > 0)
                Conflicts.Add(complex);
            if (general.Joints.Count > 0)
                Conflicts.Add(general);
            if (simpleMissing.Joints.Count > 0)
                Conflicts.Add(simpleMissing);
            if (complexMissing.Joints.Count > 0)
                Conflicts.Add(complexMissing);

            // Called only after the tree is complete, so the first bindings see every group.
            InitializeComponent();
            DataContext = this;

            try
            {
                // Groups the top-level nodes by GroupName. Any failure is swallowed and leaves the
                // list ungrouped.
                System.Windows.Controls.ItemsControl ListView = this.FindName("ConflictsListView") as System.Windows.Controls.ItemsControl;
                ListView.ItemsSource = Conflicts;
                CollectionView view = CollectionViewSource.GetDefaultView(ListView.ItemsSource) as CollectionView;
                PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupName");
                view.GroupDescriptions.Add(groupDescription);
            }
            catch { }
        }

        // implement INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnAcceptClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The button's Tag carries the group node. Its Selection is toggled, and NotifyAll
                // then refreshes the bindings. Any exception, such as a sender that is not a
                // Button, is caught and the click does nothing.
                JointConflictSource source = (sender as System.Windows.Controls.Button).Tag as JointConflictSource;
                if (source != null)
                {
                    bool bAccepted = source.CurrentSelection.Accepted;
                    source.CurrentSelection.Accepted = !bAccepted;
                    source.NotifyAll();
                }
            }
            catch { }
        }

        private void OnAcceptAllClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                JointConflictSource source = (sender as System.Windows.Controls.Button).Tag as JointConflictSource;
                if (source != null)
                {
                    // Toggling goes through the AllAccepted setter, so the whole subtree follows.
                    bool bAccepted = source.AllAccepted;
                    source.AllAccepted = !bAccepted;
                }
            }
            catch { }
        }

        private void OnExpanderExpanded(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.Expander d = sender as System.Windows.Controls.Expander;
            if (d == null)
                return;
            // An expander that already has content keeps it, so each detail control is created
            // only once.
            if (d.Content != null)
                return;
            string sName = d.Tag as string;
            if (sName == null)
                return;
            // The Tag holds a group Name. The General group gets a JointVariablesControl, and
            // every other group gets a JointsTableControl.
            foreach (JointConflictSource js in Conflicts)
            {
                if (js.Name == sName)
                {
                    if (js.Name == General)
                    {
                        JointVariablesControl control = new JointVariablesControl(this, js);
                        d.Content = control;
                    }
                    else
                    {
                        JointsTableControl control = new JointsTableControl(this, js);
                        d.Content = control;
                    }
                }
            }
        }
    }
}
