/*
 * Keeps a ribbon toggle button in step with the compass setting in both directions. The
 * constructor copies the current setting into IsChecked. A setting-change handler follows later
 * changes, and a check-state handler writes the user's toggles back to the setting.
 */
using System;
using Autodesk.Windows;
using Autodesk.ProcessPower.P3dUI;

namespace MisaVia.PnP3dWorkspace
{
    /// <summary>
    /// Ribbon toggle button that shows and switches the compass setting
    /// </summary>
    public class CompassToggleButton : RibbonToggleButton
    {
        /// <summary>
        /// Static, so every button instance reads and writes the same shared UISettings object.
        /// </summary>
        private static UISettings settings = new UISettings();

        public CompassToggleButton()
        {
            // Runs before CheckStateChanged is hooked, so this first sync does not write the
            // setting back.
            UpdateItem();
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(OnSettingChanged);
            CheckStateChanged += new EventHandler(ToggleButtonCheckStateChanged);
        }

        private void UpdateItem()
        {
            if (settings.CompassEnabled)
            {
                IsChecked = true;
            }
            else
            {
                IsChecked = false;
            }
        }

        private void OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.Compass)
            {
                IsChecked = settings.CompassEnabled;
            }
        }

        private void ToggleButtonCheckStateChanged(object sender, EventArgs e)
        {
            if (IsChecked)
            {
                settings.CompassEnabled = true;
            }
            else
            {
                settings.CompassEnabled = false;
            }
        }
    }
}
