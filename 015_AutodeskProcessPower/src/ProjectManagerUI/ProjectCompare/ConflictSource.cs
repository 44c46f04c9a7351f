using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Wraps one conflict of a project compare for the compare window's lists: its name, kind and group, and whether
    /// the user accepts it (the conflict's Selected flag, which the merge reads).
    /// </summary>
    public class ConflictSource : INotifyPropertyChanged
    {
        internal Conflict _conflict;
        internal CompareWindow _parent;
        private string m_displayName;

        public ConflictSource(Conflict c, CompareWindow parent)
        {
            _conflict = c;
            _parent = parent;
        }

        public string Name
        {
            get { return _conflict.Name; }
        }

        /// <summary>The name shown; the conflict's name until one is set.</summary>
        public virtual string DisplayName
        {
            get { return m_displayName ?? _conflict.Name; }
            set
            {
                m_displayName = value;
                OnPropertyChanged();
            }
        }

        public ConflictType Type
        {
            get { return _conflict.Type; }
        }

        /// <summary>The list group: what only the source holds, what differs, what is the same.</summary>
        public string GroupName
        {
            get
            {
                switch (_conflict.Type)
                {
                    case ConflictType.Added:
                        return LocalResources.IDS_PROJECT_COMPARE_MISSING_GROUP;
                    case ConflictType.Unchanged:
                        return LocalResources.IDS_PROJECT_COMPARE_UNCHANGED_GROUP;
                    default:
                        return LocalResources.IDS_PROJECT_COMPARE_MODIFIED_GROUP;
                }
            }
        }

        public virtual bool Accepted
        {
            get { return _conflict.Selected; }
            set
            {
                if (_conflict.Selected != value)
                {
                    _conflict.Selected = value;
                    OnPropertyChanged();
                    OnPropertyChanged("AllAccepted");
                }
            }
        }

        /// <summary>Whether the conflict and all below it are accepted; a plain conflict has nothing below it.</summary>
        public virtual bool AllAccepted
        {
            get { return Accepted; }
            set { Accepted = value; }
        }

        /// <summary>Why the conflict cannot be merged, or null.</summary>
        public virtual string Tooltip
        {
            get { return _conflict.Error != null ? _conflict.Error.Message : null; }
        }

        /// <summary>The picklist items the merge leaves in the target (picklist conflicts hold them).</summary>
        public SortedList<string, PnPPicklistItem> MergedTargetItems { get; set; }

        /// <summary>Raises the change of the acceptance flags, after they were changed from outside.</summary>
        public virtual void NotifyAll()
        {
            OnPropertyChanged("Accepted");
            OnPropertyChanged("AllAccepted");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
