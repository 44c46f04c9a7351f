/*
 * Shows the block conflicts of one project category in a grouped list and previews the selected
 * block side by side from the source and target projects. The constructor wraps each conflict in a
 * ConflictSource, orders and binds them, and subscribes to CurrentSelection. A change of
 * CurrentConflict then drives ShowBlock, which lazily loads each side's symbol-and-style drawing
 * and preview control and caches both in properties. ReleasePreview disposes those previews and
 * drops the cached drawings, after which the next selection rebuilds them. Acceptance is toggled
 * per selection or for all conflicts, and AcceptionChanged refreshes every ConflictSource when a
 * newer notify index arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms.Integration;
using System.ComponentModel;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Interaction logic for BlocksControl.xaml
    /// </summary>
    public partial class BlocksControl : UserControl, INotifyPropertyChanged, INotifyAcceptionChanged
    {
        private CompareWindow MainWindow { get; set; }
        private CompareWindow.ProjectCategory Category { get; set; }
        public List<ConflictSource> Conflicts { get; set; } = new List<ConflictSource>();

        public string Title
        {
            get { return Category.DisplayName; }
        }
        public string PartTitle
        {
            get { return Category.Parent.DisplayName; }
        }

        /// <summary>
        /// True when the list is empty, since All holds for no items; the setter writes the same
        /// value into every conflict.
        /// </summary>
        public bool AllAccepted
        {
            get { return Conflicts.All(x => x.Accepted); }
            set { Conflicts.ForEach(x => x.Accepted = value); }
        }

        public int NotifyIdx { get; set; }

        /// <summary>
        /// Only an index greater than the stored one acts: with NotifyIdx 3, a call with 3 does
        /// nothing, while a call with 4 stores 4 and calls NotifyAll on every conflict once.
        /// </summary>
        public void AcceptionChanged(int notifyIdx)
        {
            if (notifyIdx > NotifyIdx)
            {
                NotifyIdx = notifyIdx; // To avoid duplicate notify
                Conflicts.ForEach(x => x.NotifyAll());
            }
        }

        public Selection CurrentSelection { get; set; } = new Selection();
        public ConflictSource CurrentBlock { get; set; } // Used for preview

        public System.Windows.Visibility SourceVisibility
        {
            get
            {
                if (CurrentBlock != null)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// Hidden for Missing conflicts, matching OnCurrentConflictChanged, which shows only the
        /// source preview in that case.
        /// </summary>
        public System.Windows.Visibility TargetVisibility
        {
            get
            {
                if (CurrentBlock != null && CurrentBlock.Type != ConflictType.Missing)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Hidden;
            }
        }

        GSPreviewCtrl SourcePreview { get; set; }
        Database SourceDb { get; set; }
        GSPreviewCtrl TargetPreview { get; set; }
        Database TargetDb { get; set; }

        public BlocksControl(CompareWindow mainWnd, CompareWindow.ProjectCategory category, int notifyIdx)
        {
            MainWindow = mainWnd;
            Category = category;
            NotifyIdx = notifyIdx;

            // Only Modified and Missing conflicts are kept; any other type falls through the
            // switch and is not listed.
            List<ConflictSource> modified = new List<ConflictSource>();
            List<ConflictSource> missing = new List<ConflictSource>();
            category.Conflicts.ForEach(x =>
            {
                var source = new ConflictSource(x, mainWnd);
                switch (x.Type)
                {
                    case ConflictType.Missing:
                        missing.Add(source);
                        break;
                    case ConflictType.Modified:
                        modified.Add(source);
                        break;
                }
            });

            // Each group is sorted by Name, with the modified group placed first, so modified B
            // and A plus missing C read A, B, C.
            Conflicts.AddRange(modified.OrderBy(x => x.Name));
            Conflicts.AddRange(missing.OrderBy(x => x.Name)); // Show Missing at last

            CurrentSelection.PropertyChanged += OnCurrentConflictChanged;

            this.InitializeComponent();
            DataContext = this;

            try
            {
                // Any failure while binding or grouping is swallowed, including a missing or
                // non-ListView element, which makes the cast yield null; the control then shows no
                // grouped list but still constructs.
                ItemsControl conflictsListView = (ItemsControl)this.FindName("ConflictsListView") as ListView;
                conflictsListView.ItemsSource = Conflicts;
                CollectionView view = CollectionViewSource.GetDefaultView(conflictsListView.ItemsSource) as CollectionView;
                PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupName");
                view.GroupDescriptions.Add(groupDescription);
            }
            catch { }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        private void OnBlockSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            CurrentSelection.OnSelectionChanged(sender, e);
        }

        /// <summary>
        /// Other property changes are ignored. The three notifications at the end refresh the
        /// preview bindings, including when the selection clears and CurrentBlock becomes null.
        /// </summary>
        private void OnCurrentConflictChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "CurrentConflict")
                return;

            CurrentBlock = CurrentSelection.CurrentConflict;

            if (CurrentBlock != null)
            {
                ShowBlock(CurrentBlock.Name, true);
                if (CurrentBlock.Type != ConflictType.Missing)
                    ShowBlock(CurrentBlock.Name, false);
            }
            OnPropertyChanged("CurrentBlock");
            OnPropertyChanged("SourceVisibility");
            OnPropertyChanged("TargetVisibility");
        }

        /// <summary>
        /// bSource picks the side. The drawing is fetched once per side from the project part named
        /// by the category's parent and kept until ReleasePreview; any lookup failure or null
        /// drawing returns without showing anything.
        /// </summary>
        private void ShowBlock(string blockName, bool bSource)
        {
            Database curDL = (bSource ? SourceDb : TargetDb);
            if (curDL == null)
            {
                try
                {
                    curDL = (bSource ? MainWindow.SourceProject : MainWindow.TargetProject).ProjectParts[Category.Parent.Name].SymbolAndStyleDwg;
                    if (curDL == null)
                        return;

                    if (bSource)
                        SourceDb = curDL;
                    else
                        TargetDb = curDL;
                }
                catch { return; }
            }

            // The preview control is created once per side, placed in the WindowsFormsHost named
            // SourceBlock or TargetBlock, and sized to its display size. If setup throws, the
            // half-built control is disposed and nothing is cached, so the next call tries again.
            GSPreviewCtrl preview = (bSource ? SourcePreview : TargetPreview);
            if (preview == null)
            {
                string previewName = bSource ? "SourceBlock" : "TargetBlock";
                WindowsFormsHost previewBlockHost = this.FindName(previewName) as WindowsFormsHost;
                if (previewBlockHost == null)
                    return;

                try
                {
                    preview = new GSPreviewCtrl();
                    preview.Init(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument, curDL, false);
                    previewBlockHost.Child = preview;

                    var size = preview.m_Manager.DeviceIndependentDisplaySize;
                    previewBlockHost.Width = size.Width;
                    previewBlockHost.Height = size.Height;

                    if (bSource)
                        SourcePreview = preview;
                    else
                        TargetPreview = preview;
                }
                catch
                {
                    if (preview != null)
                    {
                        try { preview.Dispose(); }
                        catch { }
                    }
                    return;
                }
            }

            if (preview != null)
            {
                try
                {
                    // When the id is null nothing is drawn, so the preview keeps whatever it
                    // showed before.
                    ObjectId id = Project.GetBlock(curDL, blockName);
                    if (!id.IsNull)
                        preview.ShowPreview(id, false, false, true);
                }
                catch { }
            }
        }

        /// <summary>
        /// Flips acceptance of the current selection and raises AllAccepted, since one change can
        /// alter whether all conflicts are accepted.
        /// </summary>
        private void OnAcceptClick(object sender, RoutedEventArgs e)
        {
            bool bAccepted = !CurrentSelection.Accepted;
            CurrentSelection.Accepted = bAccepted;
            OnPropertyChanged("AllAccepted");
        }

        /// <summary>
        /// If every conflict is already accepted this clears all of them; otherwise it accepts all.
        /// </summary>
        private void OnAcceptAllClick(object sender, RoutedEventArgs e)
        {
            bool bAccepted = !AllAccepted;
            AllAccepted = bAccepted;
            OnPropertyChanged("AllAccepted");
        }

        /// <summary>
        /// Dispose failures are ignored so both sides are always cleared; nulling the drawings
        /// makes the next ShowBlock fetch them again.
        /// </summary>
        public void ReleasePreview()
        {
            if (SourcePreview != null)
            {
                try
                {
                    SourcePreview.Dispose();
                }
                catch { }
                SourcePreview = null;
            }

            if (TargetPreview != null)
            {
                try
                {
                    TargetPreview.Dispose();
                }
                catch { }
                TargetPreview = null;
            }

            SourceDb = null;
            TargetDb = null;
        }
    }
}
