using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Autodesk.ProcessPower.ProjectManagerUI.AuditUI
{
    /// <summary>
    /// Start page of the Audit dialog
    /// </summary>
    public partial class AuditStartControl : UserControl, INotifyPropertyChanged
    {
        //property
        AuditDialog ParentDialog { get; set; }

        /// <summary>
        /// Gets whether the Audit button is enabled
        /// </summary>
        public bool AuditEnabled { get; set; }

        /// <summary>
        /// Gets whether the Cancel button is enabled
        /// </summary>
        public bool CancelEnabled { get; set; }

        /// <summary>
        /// Gets project part audit information
        /// </summary>
        public List<AuditDialog.ProjectPart> ProjectParts { get; set; }

        /// <summary>
        /// Gets whether the project has pending changes
        /// </summary>
        private bool HasPendingChanges { get; set; }

        /// <summary>
        /// Gets the visibility of the pending changes text
        /// </summary>
        public Visibility PendingVisibility
        {
            // HasPendingChanges raises no change notification, so whoever changes it must also
            // raise PendingVisibility, as SetupParts does.
            get
            {
                return HasPendingChanges ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets options under pending changes
        /// </summary>
        public List<Option> Options { get; set; }

        /// <summary>
        /// One bindable option row. Checked reads and writes straight through to the parent dialog
        /// flag, so the dialog holds the only state.
        /// </summary>
        public class Option
        {
            public enum Type { AutoCheckin, AuditDatabase }
            public Type OptionType { get; set; }
            /// <summary>
            /// Must be set before the row is bound, because Checked dereferences it.
            /// </summary>
            public AuditDialog ParentDialog { get; set; }

            public string Text
            {
                get
                {
                    switch (OptionType)
                    {
                        case Type.AutoCheckin: return LocalResources.IDS_OPTION_AUTOCHECKIN;
                        case Type.AuditDatabase: return LocalResources.IDS_OPTION_AUDIT_DATABASE;
                        // A type with no case gets an empty label, reads as unchecked and ignores
                        // writes.
                        default: return string.Empty;
                    }
                }
            }

            /// <summary>
            /// Gets or sets whether the option is checked
            /// </summary>
            public bool Checked
            {
                get
                {
                    switch (OptionType)
                    {
                        case Type.AutoCheckin: return ParentDialog.AutoCheckin;
                        case Type.AuditDatabase: return ParentDialog.AuditDatabase;
                        default: return false;
                    }
                }
                set
                {
                    switch (OptionType)
                    {
                        case Type.AutoCheckin: ParentDialog.AutoCheckin = value; break;
                        case Type.AuditDatabase: ParentDialog.AuditDatabase = value; break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the visibility of the option controls
        /// </summary>
        public Visibility OptionsVisibility
        {
            get
            {
                // Collapsed while Options is null, which it stays unless the project is a vault or
                // cloud project.
                return (Options != null && Options.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">parent dialog</param>
        public AuditStartControl(AuditDialog parent)
        {
            ParentDialog = parent;
            // The XAML bindings resolve against this control, which becomes the DataContext once
            // the markup is loaded.
            InitializeComponent();
            //frequently used for bindings
            DataContext = this; 
        }

        /// <summary>
        /// Sets up the part information on the start page
        /// </summary>
        /// <param name="projectParts">parts of the project</param>
        public void SetupParts(List<AuditDialog.ProjectPart> projectParts)
        {
            ProjectParts = projectParts;
            // An empty list leaves both flags false, so Audit stays disabled with no warning.
            // Example: one accessible and one inaccessible part enables Audit and shows the
            // pending warning. A null list throws.
            AuditEnabled = projectParts.Any(x => x.Accesible) ? true : false;
            HasPendingChanges = projectParts.Any(x => !x.Accesible) ? true : false;
            CancelEnabled = true;

            // Add appropriate options based on the project deployment type
            if (ParentDialog.IsVaultProject)
            {
                // Vault projects offer only the database audit.
                Options = new List<Option>();
                Options.Add(new Option() { OptionType = Option.Type.AuditDatabase, ParentDialog = this.ParentDialog });
            }

            if (ParentDialog.IsCloudProject)
            {
                // Cloud projects always offer auto check-in; the database audit is added only for
                // admins.
                Options = new List<Option>();
                Options.Add(new Option() { OptionType = Option.Type.AutoCheckin, ParentDialog = this.ParentDialog });
                if (ParentDialog.Admin)
                    Options.Add(new Option() { OptionType = Option.Type.AuditDatabase, ParentDialog = this.ParentDialog });
            }

            // None of these properties raise notifications themselves, so each bound one,
            // including the derived visibilities, is raised here by name after all values are set.
            // A newly bound property needs its own call.
            OnPropertyChanged("ProjectParts");
            OnPropertyChanged("AuditEnabled");
            OnPropertyChanged("CancelEnabled");
            OnPropertyChanged("PendingVisibility");
            OnPropertyChanged("Options");
            OnPropertyChanged("OptionsVisibility");
        }

        /// <summary>
        /// INotifyPropertyChanged implementation
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies listeners that a specific property has changed
        /// </summary>
        /// <param name="propertyName">name of the property which has changed</param>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // The parent dialog decides what closing means; this page only forwards the click.
            ParentDialog.OnClose();
        }
        private void OnAudit(object sender, RoutedEventArgs e)
        {
            ParentDialog.OnAudit();
        }
    }
}
