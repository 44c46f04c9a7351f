/*
 * Builds a bindable list of isometric annotation schemes from the default theme of the current iso
 * type settings, and exposes the selected scheme and an enabled flag for a view to bind to. The
 * constructor calls Refresh, which rebuilds the list. Elevation schemes come first, sorted by
 * name, then other property schemes whose names are not in IsometricAnnotationTableID.IDS.
 * Property setters raise change notifications, and UpdateEnableStatus copies an item's Enabled
 * value into IsAnnotaionEnabled.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnP3dIsoUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class AnnotationPropertyChangesDataSource : DataSourceItem
    {
        private PipingAnnotationItem m_selectedAnnoItem;
        public ObservableCollection<PipingAnnotationItem> AnnotationItems
        {
            get
            {
                return m_annoItems;
            }
            set
            {
                m_annoItems = value;
                NotifyPropertyChanged("AnnotationItems");
            }
        }
        public PipingAnnotationItem SelectedAnnoItem
        {
            get
            {
                return m_selectedAnnoItem;
            }

            set
            {
                m_selectedAnnoItem = value;
                // AnnotationName has no setter and is computed from the selection, so it is
                // re-notified here; without this, bound views would keep showing the old name.
                NotifyPropertyChanged("SelectedAnnoItem");
                NotifyPropertyChanged("AnnotationName");
            }
        }

        public string AnnotationName
        {
            get
            {
                // With no selection, the name is an empty string, not null.
                if (SelectedAnnoItem != null)
                {
                    return SelectedAnnoItem.DisplayName;
                }
                return string.Empty;
            }
        }

        public bool IsAnnotaionEnabled
        {
            get
            {
                return m_bIsAnnotationEnabled;
            }
            set
            {
                m_bIsAnnotationEnabled = value;
                NotifyPropertyChanged("IsAnnotaionEnabled");
            }
        }

        private ObservableCollection<PipingAnnotationItem> m_annoItems = new ObservableCollection<PipingAnnotationItem>();
        private bool m_bIsAnnotationEnabled = true;
        public AnnotationPropertyChangesDataSource() : base()
        {
            Refresh();
        }

        public void Refresh()
        {
            UpdateAnnotationItems();
        }

        private void UpdateAnnotationItems()
        {
            List<PipingAnnotationItem> items = new List<PipingAnnotationItem>();
            // A null anywhere in the settings chain gives null instead of throwing, and the check
            // below handles that case.
            List<PipingAnnotationItem> anno = PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations?.AnnotationSchemes
                ?.Where(c => c is Autodesk.ProcessPower.Iso.Config.IsoElevationAnnoScheme)
                .Select(c => new PipingAnnotationItem { Name = c.Name, DisplayName = c.Name, Tag = c, Enabled = c.Enabled })
                .OrderBy(c => c.Name)
                .ToList();

            if (anno != null && anno.Count > 0)
            {
                items.AddRange(anno);
                // The empty item is added only after a non-empty elevation group. For example, two
                // elevation schemes and three property schemes give six items, with the empty item
                // at index 2.
                items.Add(new PipingAnnotationItem());
            }

            // Only the first tuple element of each IDS entry is used as a key. Schemes with those
            // names are left out of the second group.
            var keys = IsometricAnnotationTableID.IDS.Select(c => c.Item1);
            var anno1 = PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations?.AnnotationSchemes
                ?.Where(c => (c is Autodesk.ProcessPower.Iso.Config.IsoPropBreakerAnnoScheme) || (c is Autodesk.ProcessPower.Iso.Config.IsoPropChangeAnnoScheme) || (c is Autodesk.ProcessPower.Iso.Config.IsoPropLimitScheme))
                .Where(c => !keys.Contains(c.Name))
                .Select(c => new PipingAnnotationItem { Name = c.Name, DisplayName = c.Name, Tag = c, Enabled = c.Enabled })
                .OrderBy(c => c.Name)
                .ToList();

            if (anno1 != null && anno1.Count > 0)
            {
                items.AddRange(anno1);
            }

            // Assigning through the property setter, rather than the field, raises the
            // AnnotationItems notification so bound lists pick up the new collection.
            AnnotationItems = new ObservableCollection<PipingAnnotationItem>(items);
        }

        public void UpdateEnableStatus(PipingAnnotationItem item)
        {
            // A null item leaves the current enabled flag unchanged.
            if (item == null)
            {
                return;
            }
            IsAnnotaionEnabled = item.Enabled;
        }
    }
}
