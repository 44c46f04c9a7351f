/*
 * First page of the import dialog, bound to itself. The ImportDialog constructor creates it empty,
 * and SetupDwgs fills it once the dialog has sorted the drawings into accessible and inaccessible
 * lists; its Update button starts ImportDialog.OnUpdate and its Cancel button closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.ProjectManager;
using System.Linq;
using PnPDataGrid.Properties;

namespace PnPDataGrid.ImportUI
{
    public partial class ImportStartControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        private ImportDialog ParentDialog { get; set; }
        public string PartType { get; set; }
        public bool UpdateEnabled { get; set; }
        public bool CancelEnabled { get; set; }
        public IEnumerable<string> AccessibleDwgs { get; set; }
        public IEnumerable<string> InaccessibleDwgs { get; set; }
        /// <summary>
        /// Row heights given as strings for the bindings: "Auto" when the matching list has
        /// entries, and "0" to collapse it when empty.
        /// </summary>
        public string AccessibleHeight { get; set; } = "0";
        public string InaccessibleHeight { get; set; } = "0";
        public List<Option> Options { get; set; }
        /// <summary>
        /// Computed from Options, so it must be announced again whenever Options changes, as
        /// SetupDwgs does.
        /// </summary>
        public Visibility OptionsVisibility
        {
            get { return (Options != null && Options.Count > 0) ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// A checkbox row whose Checked value reads and writes ImportDialog.AutoCheckin directly,
        /// so ticking it changes what OnUpdate does; Text returns empty for any type without a
        /// resource.
        /// </summary>
        public class Option
        {
            public enum Type { AutoCheckin };
            public Type OptionType { get; set; }
            public ImportDialog ParentDialog { get; set; }
            public string Text
            {
                get
                {
                    switch (OptionType)
                    {
                        case Type.AutoCheckin:
                            return PnPDataGrid.Properties.Resources.IDS_IMPORT_UI_OPTION_AUTOCHECKIN;
                        default:
                            return string.Empty;
                    }
                }
            }

            public bool Checked
            {
                get
                {
                    if (OptionType == Type.AutoCheckin)
                    {
                        return ParentDialog.AutoCheckin;
                    }
                    return false;
                }
                set
                {
                    if (OptionType == Type.AutoCheckin)
                    {
                        ParentDialog.AutoCheckin = value;
                    }
                }
            }
        }

        public ImportStartControl(ImportDialog parent, string partType)
        {
            ParentDialog = parent;
            PartType = partType;
            InitializeComponent();
            this.DataContext = this;
        }

        public void SetupDwgs(IEnumerable<string> accessibleDwgs, IEnumerable<string> inaccessibleDwgs)
        {
            AccessibleDwgs = accessibleDwgs;
            InaccessibleDwgs = inaccessibleDwgs;
            // Update is enabled only when at least one drawing is accessible; Cancel is enabled
            // once setup runs. The auto check-in option is added only for server projects;
            // otherwise Options stays null and the options area collapses.
            AccessibleHeight = accessibleDwgs.Count() > 0 ? "Auto" : "0";
            InaccessibleHeight = inaccessibleDwgs.Count() > 0 ? "Auto" : "0";
            UpdateEnabled = accessibleDwgs.Count() > 0;
            CancelEnabled = true;
            if (ParentDialog.IsServerProject)
            {
                Options = new List<Option>();
                Options.Add(new Option() { OptionType = Option.Type.AutoCheckin, ParentDialog = ParentDialog });
            }

            // The properties are plain auto-properties, so each changed one is announced here by
            // name for the bindings to refresh.
            OnPropertyChanged("AccessibleDwgs");
            OnPropertyChanged("InaccessibleDwgs");
            OnPropertyChanged("AccessibleHeight");
            OnPropertyChanged("InaccessibleHeight");
            OnPropertyChanged("UpdateEnabled");
            OnPropertyChanged("CancelEnabled");
            OnPropertyChanged("Options");
            OnPropertyChanged("OptionsVisibility");
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            ParentDialog.OnClose();
        }

        /// <summary>
        /// Runs the whole import synchronously on the UI thread; the dialog swaps in the progress
        /// page itself.
        /// </summary>
        private void OnUpdate(object sender, RoutedEventArgs e)
        {
            ParentDialog.OnUpdate();
        }
    }
}
