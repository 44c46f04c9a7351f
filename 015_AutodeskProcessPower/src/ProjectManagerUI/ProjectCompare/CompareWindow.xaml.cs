/*
 * Builds the compare tree once, in the constructor. CompareProjects pairs each target part with
 * the source part of the same name, stores every shared part's ProjectDiffs in PartDiffs and turns
 * each non-empty conflict collection into a category. Selecting a kind or data-view node builds
 * that node's page, and every page is handed this window. Update passes PartDiffs to
 * MergeProjects, which merges every shared part, including parts that showed no differences, and
 * writes the combined log to a temp file. Failures while building a page or merging are shown
 * through ErrorControl instead of leaving the event handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// The compare window of PlantProjectCompare: each part of the target project (the current one) is compared
    /// with the same part of the source project; the differences are listed by part and kind, and Update merges
    /// the accepted ones into the target.
    /// </summary>
    public partial class CompareWindow : Window
    {
        /// <summary>A part of the compare (Parent null) or one kind of its differences, with their conflicts.</summary>
        public class ProjectCategory
        {
            /// <summary>
            /// For a part node this is the part name. For a kind node it is the name of the
            /// ProjectDiffs property it came from, such as BlockConflicts. For a data-view leaf it
            /// is the conflict's name. CreateCategoryControl switches on these names.
            /// </summary>
            public string Name { get; set; }

            public string DisplayName { get; set; }

            public ProjectCategory Parent { get; set; }

            /// <summary>
            /// Empty on part nodes. A kind node holds all of its conflicts, and a data-view leaf
            /// holds exactly one.
            /// </summary>
            public List<Conflict> Conflicts { get; set; } = new List<Conflict>();

            /// <summary>
            /// Get-only; CompareProjects fills it with Add and AddRange. It holds kind nodes under
            /// a part, and leaves under the data-view kind.
            /// </summary>
            public List<ProjectCategory> Children { get; } = new List<ProjectCategory>();
        }

        public PlantProject SourceProject { get; private set; }

        public PlantProject TargetProject { get; private set; }

        public string SourceProjectName
        {
            get { return SourceProject.Name; }
        }

        public string TargetProjectName
        {
            get { return TargetProject.Name; }
        }

        /// <summary>The log of the whole compare and merge; LogFile is written by the merge.</summary>
        public ProjectDiffs Diffs { get; } = new ProjectDiffs();

        /// <summary>The differences of each part compared, by part name.</summary>
        public Dictionary<string, ProjectDiffs> PartDiffs { get; } = new Dictionary<string, ProjectDiffs>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Fixed after construction. It is empty when no shared part showed a difference.
        /// </summary>
        public List<ProjectCategory> Categories { get; private set; }

        public Dictionary<PickListConflictSource, Tuple<PickListItemsControl, PickListSettingsControl>> SharedPickLists { get; set; }

        public CompareWindow(PlantProject sourceProject, PlantProject targetProject)
        {
            SourceProject = sourceProject;
            TargetProject = targetProject;
            // PartDiffs is filled here as a side effect, and the merge reads it later.
            Categories = CompareProjects(sourceProject, targetProject, PartDiffs);
            InitializeComponent();
            DataContext = this;
            // Runs after InitializeComponent because CategoryContent exists only once the XAML is
            // loaded. With nothing to list, the review page takes the empty content area.
            if (Categories.Count == 0)
                CategoryContent.Content = new SyncReviewControl(this);
        }

        /// <summary>
        /// Compares each part of target with the part of the same name in source (parts only one project holds are
        /// left out) and returns one category per part holding differences, with a child per kind of difference
        /// (named as the ProjectDiffs collection that holds it). partDiffs receives each part's differences.
        /// </summary>
        public static List<ProjectCategory> CompareProjects(PlantProject source, PlantProject target, Dictionary<string, ProjectDiffs> partDiffs)
        {
            List<ProjectCategory> categories = new List<ProjectCategory>();
            foreach (Project targetPart in target.ProjectParts)
            {
                string partName = targetPart.PartName;
                // Parts only the target holds are skipped. Parts only the source holds are never
                // visited, because the loop runs over the target.
                if (!source.ProjectParts.Contains(partName))
                    continue;
                ProjectDiffs diffs = new ProjectDiffs() { PartName = partName };
                // The target part compares itself against the source part and is handed diffs to
                // record into.
                targetPart.Compare(source.ProjectParts[partName], diffs);
                // Stored even when no conflicts turn up, so MergeProjects still visits this part.
                partDiffs[partName] = diffs;

                ProjectCategory part = new ProjectCategory() { Name = partName, DisplayName = PartDisplayName(partName) };
                // Reflection picks up every ProjectDiffs property whose name ends in Conflicts.
                // Ordering by property name fixes the child order, for example AnnoStyleConflicts
                // before BlockConflicts, whatever the localized display names say.
                foreach (PropertyInfo prop in typeof(ProjectDiffs).GetProperties().Where(x => x.Name.EndsWith("Conflicts")).OrderBy(x => x.Name))
                {
                    List<Conflict> conflicts = ConflictsOf(prop.GetValue(diffs));
                    // Kinds without conflicts get no node.
                    if (conflicts.Count == 0)
                        continue;
                    ProjectCategory kind = new ProjectCategory() { Name = prop.Name, DisplayName = KindDisplayName(prop.Name), Parent = part, Conflicts = conflicts };
                    part.Children.Add(kind);
                    // each data view has its own page (DataViewTableControl)
                    if (prop.Name == "DataViewConflicts")
                        kind.Children.AddRange(conflicts.Select(c => new ProjectCategory() { Name = c.Name, DisplayName = c.Name, Parent = kind, Conflicts = { c } }));
                }
                // A part node is kept only when at least one of its kinds has conflicts.
                if (part.Children.Count > 0)
                    categories.Add(part);
            }
            return categories;
        }

        private static List<Conflict> ConflictsOf(object collection)
        {
            IDictionary dict = collection as IDictionary;
            // Dictionaries contribute their values and other enumerables their items. Null or
            // non-enumerable values give an empty list, and OfType drops any item that is not a
            // Conflict.
            IEnumerable values = dict != null ? dict.Values : collection as IEnumerable;
            return values == null ? new List<Conflict>() : values.OfType<Conflict>().ToList();
        }

        /// <summary>
        /// Merges the accepted differences of each part into the target, saves the parts and writes the merge log to
        /// Diffs.LogFile; returns the log file.
        /// </summary>
        public static string MergeProjects(PlantProject source, PlantProject target, Dictionary<string, ProjectDiffs> partDiffs, ProjectDiffs log)
        {
            // When filled by CompareProjects, every key names a part both projects hold, so both
            // ProjectParts lookups find it.
            foreach (KeyValuePair<string, ProjectDiffs> part in partDiffs)
            {
                target.ProjectParts[part.Key].Merge(source.ProjectParts[part.Key], part.Value, true);
                // Each line is prefixed with its part name: line x of part PnId becomes "PnId: x".
                foreach (string line in part.Value.Log)
                    log.WriteToLog(part.Key + ": " + line);
            }
            // The name is fixed inside the user's temp folder, so each merge overwrites the
            // previous log file.
            log.LogFile = Path.Combine(Path.GetTempPath(), "PlantProjectCompare.log");
            File.WriteAllLines(log.LogFile, log.Log);
            return log.LogFile;
        }

        /// <summary>
        /// Part names without a localized title are shown unchanged.
        /// </summary>
        private static string PartDisplayName(string partName)
        {
            switch (partName)
            {
                case ConstStrings.CategoryPnId: return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_PNID;
                case ConstStrings.CategoryPiping: return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_PIPING;
                case ConstStrings.CategoryIso: return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_ISO;
                case ConstStrings.CategoryOrtho: return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_ORHO;
                case ConstStrings.CategoryMisc: return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_MISC;
                default: return partName;
            }
        }

        /// <summary>
        /// Matched case-sensitively against the property names that CompareProjects found. If a
        /// ProjectDiffs property is renamed, its raw name is shown instead.
        /// </summary>
        private static string KindDisplayName(string kind)
        {
            switch (kind)
            {
                case "BlockConflicts": return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_BLOCKS;
                case "StyleConflicts": return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_GRAPHICALSTYLES;
                case "AnnoStyleConflicts": return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_ANNOSTYLES;
                case "TableConflicts": return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_CLASSES;
                case "PiklistConflicts": return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_PICKLISTS;
                case "ColorSettingConflicts": return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_PAINTERSTYLES;
                case "GeneralSettingConflicts": return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_PIDSETTINGS;
                case "ReportConflicts": return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_REPORTS;
                case "SupportFileConflicts": return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_SUPPORTFILES;
                case "OrthocubeConflicts": return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_ORTHOCUBELIBRARY;
                case "DataViewConflicts": return LocalResources.IDS_PROJECT_COMPARE_CATEGORY_DATAVIEWS;
                default: return kind;
            }
        }

        /// <summary>The page that lists a kind of differences.</summary>
        private UserControl CreateCategoryControl(ProjectCategory category)
        {
            // Requires a Parent; OnCategorySelected filters out part nodes. Data-view leaves sit
            // two levels below their part, so Parent.Parent.Name is the part name, and their
            // single conflict is wrapped for the table.
            if (category.Parent.Name == "DataViewConflicts")
                return new DataViewTableControl(this, category.Parent.Parent.Name, new ConflictSource(category.Conflicts[0], this));
            // Any name not listed here, such as the report, support-file and orthocube kinds, gets
            // the generic files page.
            switch (category.Name)
            {
                case "BlockConflicts": return new BlocksControl(this, category, 0);
                case "StyleConflicts":
                case "AnnoStyleConflicts": return new StylesControl(this, category);
                case "TableConflicts": return new ClassesControl(this, category, 0);
                case "PiklistConflicts": return new PicklistsControl(this, category, 0);
                case "ColorSettingConflicts": return new ColorSettingsControl(this, category);
                case "GeneralSettingConflicts": return new PIDSettingsControl(this, category);
                default: return new FilesControl(this, category);
            }
        }

        private void OnCategorySelected(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ProjectCategory category = e.NewValue as ProjectCategory;
            // Part nodes have no page of their own, so selecting one leaves the current page in
            // place.
            if (category == null || category.Parent == null)
                return;
            try
            {
                CategoryContent.Content = CreateCategoryControl(category);
            }
            catch (Exception ex)
            {
                // An error while building the page is shown in the page's place, so the tree stays
                // usable.
                CategoryContent.Content = new ErrorControl(ex.Message);
            }
        }

        private void OnUpdateClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MergeProjects(SourceProject, TargetProject, PartDiffs, Diffs);
                CategoryContent.Content = new SuccessControl(this);
                // Disabled only after a merge succeeds, so the same diffs are not merged twice.
                // After an error the button stays enabled for another try.
                UpdateButton.IsEnabled = false;
            }
            catch (Exception ex)
            {
                CategoryContent.Content = new ErrorControl(ex.Message);
            }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            // Closing without clicking Update leaves the target project unmerged.
            Close();
        }
    }
}
