/*
 * Holds the view-model data behind the isometric dimension style editor: one content object per
 * dimension type, with its enabled flag and two observable collections of anchors, the ones that
 * get dimensions and the exclusions. Each anchor keeps its end type, enabled flag and dimension
 * type in step. Setting a normal anchor's end type to Off disables it and sets its dimension type
 * to None, and turning it back on restores the saved origin type. Once an anchor is marked
 * Initialized and has settings attached, any real change to these values flags the iso style as
 * modified. Toggling Enabled on the content object adds its dimension type to, or removes it from,
 * the selected theme's dimension type list.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.ProcessPower.PnP3dIsoUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class IsometricDimensionsAnchor : IsoListItem
    {
        private bool enable;
        private DimensionUIType m_originDimensionType;
        private DimensionUIType m_dimensionUIType;
        private IsometricEndTypes _endType = IsometricEndTypes.None;

        public override bool Enabled
        {
            get { return enable; }

            set
            {
                // The change is computed before assigning, so the style is flagged only when the
                // value really differs.
                var changed = enable != value;
                ChangeModifiedStatus(changed);
                enable = value;
                // Disabling forces the dimension type to None. Enabling restores whatever
                // OriginDimensionType last held, which is the enum default until it is set.
                if (!enable)
                {
                    DimensionType = DimensionUIType.None;
                }
                else
                {
                    DimensionType = m_originDimensionType;
                }
                NotifyPropertyChanged();
            }
        }

        public IsometricEndTypes EndType
        {
            get { return _endType; }

            set
            {
                var changed = _endType != value;
                ChangeModifiedStatus(changed);

                // IsModified is recomputed only when replacing an end type other than None, so the
                // first assignment from None leaves it untouched. For example, Off to Off gives
                // false, and Off to any other type gives true.
                if (_endType != IsometricEndTypes.None)
                {
                    IsModified = !(_endType == value);
                }

                _endType = value;

                // Exclusions stay enabled whatever end type they get, so an exclusion set to Off
                // still keeps its origin dimension type. Only a normal anchor set to Off is
                // disabled.
                if (!IsExclusion && _endType == IsometricEndTypes.Off)
                {
                    this.Enabled = false;
                }
                else
                {
                    this.Enabled = true;
                }
            }
        }

        public bool Initialized { get; set; } = false;
        public PnPIsoTypeSettings PnPIsoTypeSettings { get; set; }

        public string Filter { get; set; }

        public bool IsModified { get; set; } = false;

        public bool IsExclusion { get; set; } = false;

        /// <summary>
        /// Groups of filter conditions parsed from the filter name. When this is null or empty, the
        /// detail document is left blank.
        /// </summary>
        public List<ComponentDetail> ComponentDetails { get; set; } = null;

        /// <summary>
        /// Write-only; this is the value Enabled restores into DimensionType when the anchor is
        /// switched back on.
        /// </summary>
        public DimensionUIType OriginDimensionType { set { m_originDimensionType = value; } }

        public DimensionUIType DimensionType
        {
            get { return m_dimensionUIType; }

            set { 
                var changed = m_dimensionUIType != value;
                ChangeModifiedStatus(changed);
                m_dimensionUIType = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Only ever raises IsoStyleModified to true, never clears it. It does so only after
        /// Initialized is set and settings are attached, so values assigned while an anchor is
        /// being built do not mark the style.
        /// </summary>
        private void ChangeModifiedStatus(bool isModified)
        {
            if (Initialized &&
              PnPIsoTypeSettings != null &&
              isModified &&
              !PnPIsoTypeSettings.IsoStyleModified)
            {
                PnPIsoTypeSettings.IsoStyleModified = isModified;
            }
        }
    }

    public class ComponentDetail
    {
        public string Component { get; set; }

        /// <summary>
        /// Each inner list is one set of property conditions; the detail view prints the inner
        /// lists in order, separated by an Or line.
        /// </summary>
        public List<List<PropertyItem>> Properties { get; set; }
    }

    public class PropertyItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsNot { get; set; }
    }

    public class IsometricDimensionsDataContent : INotifyPropertyChanged
    {
        DimensionUIType m_type = DimensionUIType.None;
        bool m_enabled = false;
        private System.Collections.ObjectModel.ObservableCollection<IsometricDimensionsAnchor> m_anchors = new System.Collections.ObjectModel.ObservableCollection<IsometricDimensionsAnchor>();
        private System.Collections.ObjectModel.ObservableCollection<IsometricDimensionsAnchor> m_exclusions = new System.Collections.ObjectModel.ObservableCollection<IsometricDimensionsAnchor>();

        public DimensionUIType Type
        {
            get { return m_type; }
            set { m_type = value; NotifyPropertyChanged("Type"); }
        }

        public string SelectedTheme { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<IsometricDimensionsAnchor> Anchors
        {
            get { return m_anchors; }

            set
            {
                m_anchors = value;

                NotifyPropertyChanged("Anchors");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<IsometricDimensionsAnchor> Exclusions
        {
            get { return m_exclusions; }

            set
            {
                m_exclusions = value;

                NotifyPropertyChanged("Exclusions");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public bool Enabled
        {
            get { return m_enabled; }

            set
            {
                // The flag is stored and Enabled is notified even when the theme list needs no
                // change.
                m_enabled = value;
                bool changed = false;

                // Fetches the selected theme's dimension types, maps this content's Type through
                // its name, and adds or removes that entry to match the new value. The list is
                // written back only when membership actually changed, so enabling a type already
                // in the list skips SetDimensionTypes.
                var types = PnPIsoSettingsAccess.IsoSettingsInteractor.GetDimensionTypes(SelectedTheme);
                var t = PnPIsoSettingsAccess.IsoSettingsInteractor.ConvertDimensionNameToDimensionTypeUI(Type.ToString());
                if (!value && types.Contains(t))
                {
                    types.Remove(t);
                    changed = true;
                }
                else if (value && !types.Contains(t))
                {
                    types.Add(t);
                    changed = true;
                }

                if (changed)
                {
                    PnPIsoSettingsAccess.IsoSettingsInteractor.SetDimensionTypes(types, SelectedTheme);
                }

                NotifyPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// The control drops entries from this list, matching names while ignoring case, whenever
        /// an anchor with that name is added to either collection.
        /// </summary>
        public List<IsometricDimensionsAnchor> RemovedAnchors { get; set; } = new List<IsometricDimensionsAnchor>();

        /// <summary>
        /// The setters here pass explicit names; a call without an argument takes the caller's
        /// member name.
        /// </summary>
        public virtual void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
