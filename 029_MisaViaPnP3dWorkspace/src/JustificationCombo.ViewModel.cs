/*
 * Keeps a ribbon combo's list of justification choices and its selected entry in step with the
 * shared UISettings justification value, in both directions. Picking an entry through
 * JustificationValue raises "PipeJustification". The class handles that notice itself and writes
 * the mapped JustType into settings. An outside change to the setting, or a ColorTheme change,
 * instead rebuilds the selection through GetCurrentItem and redraws the ribbon panel. The list has
 * three leading entries and a slot at index 3; six more entries are appended when the setting is
 * not one of the three defaults and removed when it is, with mIsMoreItemAdded recording which
 * shape the list has.
 */
using System.ComponentModel;
using System;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;
using Autodesk.ProcessPower.P3dUI;
using MisaVia.PnP3dWorkspace.Properties;

namespace MisaVia.PnP3dWorkspace
{
    /// <summary>
    ///  Justification combo box
    /// </summary>
    public class JustificationCombo : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so all instances read and write one UISettings object; each constructor adds its
        /// own OnSettingChanged handler to it.
        /// </summary>
        private static Autodesk.ProcessPower.P3dUI.UISettings settings = new Autodesk.ProcessPower.P3dUI.UISettings();

        /// <summary>
        /// items collection
        /// </summary>
        private JustificationCollection mJustificationItems;
        /// <summary>
        /// selected item
        /// </summary>
        private IconTextItem mJustificationItem;
        /// <summary>
        /// is more items was added flag
        /// </summary>
        private bool mIsMoreItemAdded;

        /// <summary>
        /// Property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Do nofitication when properties of this class changed.
        /// </summary>
        /// <param name="propertyName"></param>
        protected internal void NotifyPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Gets or sets justification item collection
        /// </summary>
        public JustificationCollection JustificationItems
        {
            get
            {
                return mJustificationItems;
            }
            set
            {
                // Assigning the same instance does nothing, and assigning a new one raises no
                // PropertyChanged.
                if (mJustificationItems == value)
                    return;
                mJustificationItems = value;
            }
        }

        /// <summary>
        /// Gets or sets justification type
        /// </summary>
        public IconTextItem JustificationValue
        {
            get
            {
                return mJustificationItem;
            }
            set
            {
                if (mJustificationItem == value)
                    return;
                mJustificationItem = value;
                // The name raised is "PipeJustification", not the property name;
                // JustificationCombo_PropertyChanged reacts only to this exact string, so the two
                // must change together.
                NotifyPropertyChanged("PipeJustification");
            }
        }

        /// <summary>
        /// Gets or sets more items is added flag
        /// </summary>
        public bool IsMoreItemAdded
        {
            get { return mIsMoreItemAdded; }
            // Plain flag with no notification; AddMoreItems and RemoveMoreItems set the backing
            // field directly.
            set { mIsMoreItemAdded = value; }
        }
        /// <summary>
        /// JustificationCombo combo box constructor
        /// </summary>
        public JustificationCombo()
        {
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(settings_OnSettingChanged);
            // The class listens to its own notifications; this is the route by which a selection
            // made through JustificationValue reaches settings.
            PropertyChanged += new PropertyChangedEventHandler(JustificationCombo_PropertyChanged);

            mJustificationItems = new JustificationCollection();
            // Shapes the list to match the current setting and selects its entry before the
            // ColorTheme handler is attached.
            GetCurrentItem();
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += new SystemVariableChangedEventHandler(AcadApp_SystemVariableChanged);
        }

        void AcadApp_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            // A theme change rebuilds the list so that the icons added by AddMoreItems match the
            // new theme.
            if (string.Compare(e.Name, "ColorTheme", StringComparison.OrdinalIgnoreCase) == 0)
            {
                mJustificationItems = new JustificationCollection();
                // A fresh collection lacks the six extra entries, so the flag must be cleared;
                // otherwise AddMoreItems would return early and those entries would not be added
                // again.
                IsMoreItemAdded = false;
                GetCurrentItem();
                RefreshCurrentItem();
            }
        }

        /// <summary>
        /// Property changed event is raised by this class
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void JustificationCombo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the self-raised "PipeJustification" notice is handled, and a null selection is
            // ignored.
            if (e.PropertyName != "PipeJustification" || mJustificationItem == null)
                return;

            // Arrow and separator rows are not justifications, so the selection is put back to the
            // entry for the current setting. It is written to the field, so no second notice is
            // raised and settings is not changed.
            if (mJustificationItem.IsArrowItem || mJustificationItem.IsSeparator)
            {
                mJustificationItem = FindItem(MapTypeToStr(settings.Justification));
                return;
            }

            // Example: an entry named Resources.IDS_TL writes JustType.TL; a name matching no
            // resource exactly, including one that differs only by case, writes CC.
            settings.Justification = MapStrToType(mJustificationItem.Name);
        }

        /// <summary>
        /// Setting changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="type"></param>
        void settings_OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type != UISettings.SettingType.Justification)
                return;
            // Returns when the selection already matches the setting, as it does right after
            // JustificationCombo_PropertyChanged wrote it, so only a differing value rebuilds the
            // list and redraws the panel.
            if (string.Compare(MapTypeToStr(settings.Justification), JustificationValue.Name, StringComparison.OrdinalIgnoreCase) == 0)
                return;

            GetCurrentItem();
            RefreshCurrentItem();
        }

        /// <summary>
        /// re-render current line group
        /// </summary>
        public void RefreshCurrentItem()
        {
            try
            {
                // Only the panel with this id is redrawn; if the ribbon has no such panel, nothing
                // happens.
                RibbonPanel ribbonPanel = Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.RibbonControl.FindPanel("ID_PanelElevationRouting", false);

                if (ribbonPanel == null)
                    return;

                // Flipping IsFloating and straight back leaves the panel where it was; it is used
                // here to make the panel redraw and show the rebuilt list and selection.
                bool isFloating = ribbonPanel.IsFloating;
                ribbonPanel.IsFloating = !isFloating;
                ribbonPanel.IsFloating = isFloating;
            }
            catch (System.NullReferenceException ex)
            {
                // A missing ribbon palette set or control surfaces as this exception; its message
                // is shown in a box and is not rethrown.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// find item with specified name
        /// </summary>
        /// <param name="justification">value</param>
        /// <returns></returns>
        public IconTextItem FindItem(string justification)
        {
            // Entries that are not IconTextItem are skipped. The first case-insensitive name match
            // wins, and null is returned when none matches, for example a TL name while the six
            // extra entries are absent.
            foreach (object item in mJustificationItems)
            {
                if (item is IconTextItem)
                {
                    IconTextItem iconTextItem = item as IconTextItem;
                    if (string.Compare(iconTextItem.Name, justification, StringComparison.OrdinalIgnoreCase) == 0)
                        return iconTextItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Get current justification and update UI
        /// </summary>
        public void GetCurrentItem()
        {
            // Example: a setting of JustType.TL yields Resources.IDS_TL, which is not a default,
            // so the six extra entries are added and FindItem then finds TL among them.
            string justification = MapTypeToStr(settings.Justification);

            // MapTypeToStr always returns a resource string, so this return applies only when that
            // resource is null or empty.
            if (string.IsNullOrEmpty(justification))
                return;

            // Default names (TC, CC, BC) trim the list back to its short shape; any other name
            // needs the extended shape before it can be found.
            if (!IsDefaultItem(justification))
            {
                AddMoreItems();
            }
            else
            {
                RemoveMoreItems();
            }

            IconTextItem iconTextItem = FindItem(justification);

            // With no match, the previous selection stays.
            if (iconTextItem == null)
                return;

            // Set on the field, not through JustificationValue, so no notice fires and settings is
            // not written back from here.
            mJustificationItem = iconTextItem;
        }

        /// <summary>
        /// Check the value is a default justification value or not
        /// </summary>
        /// <param name="justficationValue"></param>
        /// <returns></returns>
        public bool IsDefaultItem(string justficationValue)
        {
            bool isDefaultValue = false;
            // Only TC, CC and BC count as defaults, compared case-insensitively; a null or any
            // other name gives false.
            if (string.Compare(justficationValue, Resources.IDS_TC, StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(justficationValue, Resources.IDS_CC, StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(justficationValue, Resources.IDS_BC, StringComparison.OrdinalIgnoreCase) == 0)
                isDefaultValue = true;
            return isDefaultValue;
        }

        /// <summary>
        /// Map justification string value to enum type
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private Autodesk.ProcessPower.P3dUI.UISettings.JustType MapStrToType(string text)
        {
            // These compares are ordinal and case-sensitive, unlike the other name matches in this
            // class; unmatched text, including null, falls back to CC.
            if (string.Compare(text, Resources.IDS_BC, StringComparison.Ordinal) == 0)
                return Autodesk.ProcessPower.P3dUI.UISettings.JustType.BC;

            if (string.Compare(text, Resources.IDS_BL, StringComparison.Ordinal) == 0)
                return Autodesk.ProcessPower.P3dUI.UISettings.JustType.BL;

            if (string.Compare(text, Resources.IDS_BR, StringComparison.Ordinal) == 0)
                return Autodesk.ProcessPower.P3dUI.UISettings.JustType.BR;

            if (string.Compare(text, Resources.IDS_CC, StringComparison.Ordinal) == 0)
                return Autodesk.ProcessPower.P3dUI.UISettings.JustType.CC;

            if (string.Compare(text, Resources.IDS_CL, StringComparison.Ordinal) == 0)
                return Autodesk.ProcessPower.P3dUI.UISettings.JustType.CL;

            if (string.Compare(text, Resources.IDS_CR, StringComparison.Ordinal) == 0)
                return Autodesk.ProcessPower.P3dUI.UISettings.JustType.CR;

            if (string.Compare(text, Resources.IDS_TC, StringComparison.Ordinal) == 0)
                return Autodesk.ProcessPower.P3dUI.UISettings.JustType.TC;

            if (string.Compare(text, Resources.IDS_TL, StringComparison.Ordinal) == 0)
                return Autodesk.ProcessPower.P3dUI.UISettings.JustType.TL;

            if (string.Compare(text, Resources.IDS_TR, StringComparison.Ordinal) == 0)
                return Autodesk.ProcessPower.P3dUI.UISettings.JustType.TR;

            return Autodesk.ProcessPower.P3dUI.UISettings.JustType.CC;
        }

        /// <summary>
        /// Map justification enum type to string value
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string MapTypeToStr(Autodesk.ProcessPower.P3dUI.UISettings.JustType type)
        {
            // Each of the nine JustType values has its own resource string; any other value maps
            // to the CC string, the same fallback that MapStrToType uses.
            if (type == Autodesk.ProcessPower.P3dUI.UISettings.JustType.BC)
                return Resources.IDS_BC;

            if (type == Autodesk.ProcessPower.P3dUI.UISettings.JustType.BL)
                return Resources.IDS_BL;

            if (type == Autodesk.ProcessPower.P3dUI.UISettings.JustType.BR)
                return Resources.IDS_BR;

            if (type == Autodesk.ProcessPower.P3dUI.UISettings.JustType.CC)
                return Resources.IDS_CC;

            if (type == Autodesk.ProcessPower.P3dUI.UISettings.JustType.CL)
                return Resources.IDS_CL;

            if (type == Autodesk.ProcessPower.P3dUI.UISettings.JustType.CR)
                return Resources.IDS_CR;

            if (type == Autodesk.ProcessPower.P3dUI.UISettings.JustType.TC)
                return Resources.IDS_TC;

            if (type == Autodesk.ProcessPower.P3dUI.UISettings.JustType.TL)
                return Resources.IDS_TL;

            if (type == Autodesk.ProcessPower.P3dUI.UISettings.JustType.TR)
                return Resources.IDS_TR;

            return Resources.IDS_CC;
        }

        /// <summary>
        /// Add items to justification item collection
        /// </summary>
        public void AddMoreItems()
        {
            // Returns when the six entries are already present, so repeated calls from
            // GetCurrentItem add no duplicates.
            if (mJustificationItems == null || mIsMoreItemAdded)
                return;

            try
            {
                // The slot at index 3 becomes a separator between the leading entries and the six
                // appended after it.
                ReplaceArrowWithSeparator();
                
                // Icon paths follow the theme at the moment of the call, which is why a ColorTheme
                // change rebuilds the whole list.
                if (Utils.IsDarkTheme())
                {
                    mJustificationItems.Add(new IconTextItem(Resources.IDS_TL, "Images/dark_alignment_lines_top_left_16x16.tif", "Images/dark_alignment_lines_top_left_16x16.tif"));
                    mJustificationItems.Add(new IconTextItem(Resources.IDS_TR, "Images/dark_alignment_lines_top_right_16x16.tif", "Images/dark_alignment_lines_top_right_16x16.tif"));
                    mJustificationItems.Add(new IconTextItem(Resources.IDS_CL, "Images/dark_alignment_lines_center_left_16x16.tif", "Images/dark_alignment_lines_center_left_16x16.tif"));
                    mJustificationItems.Add(new IconTextItem(Resources.IDS_CR, "Images/dark_alignment_lines_center_right_16x16.tif", "Images/dark_alignment_lines_center_right_16x16.tif"));
                    mJustificationItems.Add(new IconTextItem(Resources.IDS_BL, "Images/dark_alignment_lines_bottom_left_16x16.tif", "Images/dark_alignment_lines_bottom_left_16x16.tif"));
                    mJustificationItems.Add(new IconTextItem(Resources.IDS_BR, "Images/dark_alignment_lines_bottom_right_16x16.tif", "Images/dark_alignment_lines_bottom_right_16x16.tif"));
                }
                else
                {
                    mJustificationItems.Add(new IconTextItem(Resources.IDS_TL, "Images/alignment_lines_top_left_16x16.tif", "Images/alignment_lines_top_left_16x16.tif"));
                    mJustificationItems.Add(new IconTextItem(Resources.IDS_TR, "Images/alignment_lines_top_right_16x16.tif", "Images/alignment_lines_top_right_16x16.tif"));
                    mJustificationItems.Add(new IconTextItem(Resources.IDS_CL, "Images/alignment_lines_center_left_16x16.tif", "Images/alignment_lines_center_left_16x16.tif"));
                    mJustificationItems.Add(new IconTextItem(Resources.IDS_CR, "Images/alignment_lines_center_right_16x16.tif", "Images/alignment_lines_center_right_16x16.tif"));
                    mJustificationItems.Add(new IconTextItem(Resources.IDS_BL, "Images/alignment_lines_bottom_left_16x16.tif", "Images/alignment_lines_bottom_left_16x16.tif"));
                    mJustificationItems.Add(new IconTextItem(Resources.IDS_BR, "Images/alignment_lines_bottom_right_16x16.tif", "Images/alignment_lines_bottom_right_16x16.tif"));
                }
                
                // Set only after all six adds succeed; if any step throws, the exception is
                // swallowed and the flag stays false.
                mIsMoreItemAdded = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Remove more items from item collection
        /// </summary>
        public void RemoveMoreItems()
        {
            // With fewer than five entries there is nothing beyond index 3 to remove, so only the
            // flag is reset.
            if (mJustificationItems == null || mJustificationItems.Count < 5 || !mIsMoreItemAdded)
            {
                mIsMoreItemAdded = false;
                return;
            }

            try
            {
                int count = mJustificationItems.Count;
                // Removing at index 3 repeatedly keeps the first three entries. Example: 10
                // entries (3 leading, the separator, 6 extras) take 7 removals, leaving 3, and the
                // Add below makes 4.
                for (int i = 0; i < count - 3; i++)
                {
                    mJustificationItems.RemoveAt(3);
                }
                // Appends an IconTextItem built with (true, false), the reverse flag pair of the
                // separator inserted by ReplaceArrowWithSeparator, so index 3 is filled again.
                mJustificationItems.Add(new IconTextItem(true, false));
                mIsMoreItemAdded = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replace arrow item with separator
        /// </summary>
        private void ReplaceArrowWithSeparator()
        {
            // Acts only when index 3 exists and holds the arrow item; if a separator is already
            // there, the list is left unchanged, so repeated calls change nothing.
            if (mJustificationItems.Count >= 4 && mJustificationItems[3].IsArrowItem)
            {
                mJustificationItems.RemoveAt(3);
                mJustificationItems.Insert(3, new IconTextItem(false, true));
            }
        }
    }
}
