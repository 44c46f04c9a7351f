/*
 * Binds a panel of the ortho update dialog to its own properties. SetupDwgs turns the accessible
 * and inaccessible project drawings into sorted Dwg rows, sets height strings and button states,
 * builds the Option list, and then raises PropertyChanged for each of these. The properties are
 * plain auto-properties, so bound views see new values only through those notifications, and
 * SetupDwgs must run after construction. Each Option reads and writes its flag directly on the
 * parent OrthoUpdateDialog, and the Update and Cancel clicks are forwarded to that dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;


namespace Autodesk.ProcessPower.ProjectManagerUI.OrthoUpdateUI
{
    using PnPProjectManager = Autodesk.ProcessPower.ProjectManager; // inside the namespace: a namespace of this name would hide it at the top
    /// <summary>
    /// Interaction logic for OrthoUpdateStartControl.xaml
    /// </summary>
    public partial class OrthoUpdateStartControl : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        #region Properties

        private OrthoUpdateDialog ParentDialog { get; set; }

        public bool UpdateEnabled { get; set; }
        public bool CancelEnabled { get; set; }

        public Dwg[] AccessibleDwgs { get; set; }
        public Dwg[] InaccessibleDwgs { get; set; }
        /// <summary>
        /// These start at "0", and SetupDwgs switches a list to "Auto" only when it has drawings.
        /// </summary>
        public string AccessibleHeight { get; set; } = "0";
        public string InaccessibleHeight { get; set; } = "0";

        public List<Option> Options { get; set; }

        /// <summary>
        /// This is computed and has no setter, so views learn of changes only when
        /// OptionsVisibility is notified explicitly; a null or empty Options list gives Collapsed.
        /// </summary>
        public Visibility OptionsVisibility
        {
            get
            {
                if ((Options != null) &&
                    (Options.Count > 0))
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        #endregion

        #region Constructors/Destructors

        public OrthoUpdateStartControl(OrthoUpdateDialog parent)
        {
            ParentDialog = parent;
            InitializeComponent();
            DataContext = this; // Use of binding tied to properties
        }

        #endregion

        #region Class methods

        /// <summary>
        /// Each input sequence is enumerated more than once (by the projection and by Count), so a
        /// lazy query is evaluated again each time.
        /// </summary>
        public void SetupDwgs(IEnumerable<PnPProjectManager.PnPProjectDrawing> accessibleDwgs, IEnumerable<PnPProjectManager.PnPProjectDrawing> inaccessibleDwgs)
        {
            // The tooltip uses RelativeFileName and falls back to the owner project's locally
            // resolved path when that name is null or empty.
            AccessibleDwgs = accessibleDwgs.Select(x => new Dwg(x.Name, string.IsNullOrEmpty(x.RelativeFileName) ? x.OwnerProject.GetLocalResolvedFilePath(x) : x.RelativeFileName)).ToArray();
            // Array.Sort uses Dwg.CompareTo, so rows are ordered by Name, e.g. "b.dwg" before
            // "C.dwg".
            Array.Sort(AccessibleDwgs);

            InaccessibleDwgs = inaccessibleDwgs.Select(x => new Dwg(x.Name, string.IsNullOrEmpty(x.RelativeFileName) ? x.OwnerProject.GetLocalResolvedFilePath(x) : x.RelativeFileName)).ToArray();
            Array.Sort(InaccessibleDwgs);

            // For example, three accessible drawings and no inaccessible ones give
            // AccessibleHeight "Auto" and InaccessibleHeight "0".
            AccessibleHeight = (accessibleDwgs.Count() > 0) ? "Auto" : "0";
            InaccessibleHeight = (inaccessibleDwgs.Count() > 0) ? "Auto" : "0";

            // Update is enabled only when at least one accessible drawing exists. Cancel starts
            // false and becomes true once setup has run.
            UpdateEnabled = (accessibleDwgs.Count() > 0);
            CancelEnabled = true;

            // options
            Options = new List<Option>();
            // Auto check-in is offered only for server projects, so the list holds two or three
            // options, and each call replaces any earlier list.
            if (ParentDialog.IsServerProject)
                Options.Add(new Option() { OptionType = Option.Type.AutoCheckin, ParentDialog = ParentDialog });
            Options.Add(new Option() { OptionType = Option.Type.SkipUpToDate, ParentDialog = ParentDialog });
            Options.Add(new Option() { OptionType = Option.Type.SkipMissing, ParentDialog = ParentDialog });

            // property changes
            OnPropertyChanged(nameof(AccessibleDwgs));
            OnPropertyChanged(nameof(InaccessibleDwgs));
            OnPropertyChanged(nameof(AccessibleHeight));
            OnPropertyChanged(nameof(InaccessibleHeight));
            OnPropertyChanged(nameof(UpdateEnabled));
            OnPropertyChanged(nameof(CancelEnabled));
            OnPropertyChanged(nameof(Options));
            // OptionsVisibility is derived from Options, so it needs its own notification, or the
            // options area keeps its earlier visibility.
            OnPropertyChanged(nameof(OptionsVisibility));
        }

        #endregion        

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When no argument is given, CallerMemberName supplies the caller's name; the
        /// null-conditional invoke skips raising when nothing is subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            ParentDialog.OnClose();
        }

        private void OnUpdate(object sender, RoutedEventArgs e)
        {
            ParentDialog.OnUpdate();
        }

        #endregion

        #region Classes

        /// <summary>
        /// One drawing row, with a display Name and a path Tooltip, comparable by name so arrays of
        /// rows can be sorted.
        /// </summary>
        public class Dwg : IComparable
        {
            public string Name { get; set; }
            public string Tooltip { get; set; }

            public Dwg(string name, string tooltip)
            {
                Name = name;
                Tooltip = tooltip;
            }

            /// <summary>
            /// obj must be a Dwg, because a null or a non-Dwg object fails on the Name access after
            /// the as cast.
            /// </summary>
            public int CompareTo(object obj)
            {
                // Sort case-insensitively
                return string.Compare(Name, (obj as Dwg).Name, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// A view-facing wrapper that maps one Type to a localized label and to one boolean flag on
        /// the parent dialog; it stores no checked value of its own.
        /// </summary>
        public class Option
        {
            public enum Type
            {
                AutoCheckin,
                SkipUpToDate,
                SkipMissing
            }

            public Type OptionType { get; set; }

            /// <summary>
            /// This must be set before Checked is read or written, since both go straight to this
            /// dialog.
            /// </summary>
            public OrthoUpdateDialog ParentDialog { get; set; }

            /// <summary>
            /// A Type value not listed here yields an empty string.
            /// </summary>
            public string Text
            {
                get
                {
                    switch (OptionType)
                    {
                        case Type.AutoCheckin:
                            return LocalResources.IDS_OPTION_AUTOCHECKIN;

                        case Type.SkipUpToDate:
                            return LocalResources.IDS_OPTION_UPDATE_UPTODATE_ORTHOS;

                        case Type.SkipMissing:
                            return LocalResources.IDS_OPTION_UPDATE_MISSING_MODELS_ORTHOS;

                        default:
                            return string.Empty;
                    }
                }
            }

            /// <summary>
            /// Both accessors route by OptionType to the matching dialog property, e.g. a
            /// SkipMissing option reads and writes SkipOrthosWithMissingModels.
            /// </summary>
            public bool Checked
            {
                get
                {
                    switch (OptionType)
                    {
                        case Type.AutoCheckin:
                            return ParentDialog.AutoCheckin;

                        case Type.SkipUpToDate:
                            return ParentDialog.SkipUpToDateOrthos;

                        case Type.SkipMissing:
                            return ParentDialog.SkipOrthosWithMissingModels;
                    }

                    // This is reached only for an unmatched Type, and the setter likewise ignores
                    // such values.
                    return false;
                }
                set
                {
                    switch (OptionType)
                    {
                        case Type.AutoCheckin:
                            ParentDialog.AutoCheckin = value;
                            break;

                        case Type.SkipUpToDate:
                            ParentDialog.SkipUpToDateOrthos = value;
                            break;

                        case Type.SkipMissing:
                            ParentDialog.SkipOrthosWithMissingModels = value;
                            break;
                    }
                }
            }
        }

        #endregion
    }
}
