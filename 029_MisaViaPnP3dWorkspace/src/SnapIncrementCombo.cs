/*
 * Keeps the compass snap increment combo and settings.CompassSnapIncrement equal in both
 * directions. The list starts from sArray1, and the stored increment is added if it is not a
 * default. A user choice that parses as a number is written to the setting. A settings change runs
 * UpdateItems and re-evaluates the enabled state from the compass and snap flags. An AUPREC change
 * recomputes Current from the stored setting.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.P3dUI;
using System;

namespace MisaVia.PnP3dWorkspace
{
    //SnapIncrementCombo Class
    public class SnapIncrementCombo : CompassCombo
    {
        public SnapIncrementCombo()
        {
            // ComboItems must be assigned before UpdateItems, which walks mComboItems.
            ComboItems = this.CreateDefaultVaules(sArray1);
            UpdateItems(settings.CompassSnapIncrement);
            Command = new SnapIncrementCmd();
            // This replaces the value the base constructor set and ignores CompassEnabled until
            // OnSettingChanged re-evaluates both flags.
            this.IsEnabled = settings.CompassSnapEnabled;
        }

        public override void AUPREC_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The list strings are not rewritten. Only Current is recomputed: it becomes the
            // list's own text when an entry matches the setting, or else a freshly formatted text.
            NotifyPropertyChanged("ComboItems");
            Current = GetCurrentItem(settings.CompassSnapIncrement, ComboItems);
            // Raised even when the setter found the text unchanged and skipped its own
            // notification.
            NotifyPropertyChanged("Current");
        }

        public override void CompassCombo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to Current matter, and nothing is written while Utils.IsZeroDoc is
            // true.
            if (e.PropertyName == "Current" && !Utils.IsZeroDoc())
            {
                string sText = Current;
                if (string.IsNullOrEmpty(sText))
                    return;

                try
                {
                    // try to convert string to double, otherwise trigger exception.
                    Convert.ToDouble(sText);
 
                    // set the setting value
                    settings.CompassSnapIncrement = Converter.StringToAngle(Current, AngularUnitFormat.Current);
                }
                catch
                {
                    // Rejected text is replaced by the list entry for the stored setting, or by
                    // null if none matches. That assignment re-enters this handler, where the
                    // empty value returns at once.
                    Current = FindItem(Converter.AngleToString(settings.CompassSnapIncrement, AngularUnitFormat.Current, -1), ComboItems);
                }
            }
        }

        public override void OnSettingChanged(object sender, UISettings.SettingType type)
        {
            // A change to either flag re-evaluates both, so the combo is enabled only while both
            // are on.
            if (type == UISettings.SettingType.CompassEnabled)
            {
                if (settings.CompassEnabled && settings.CompassSnapEnabled)
                    this.IsEnabled = true;
                else
                    this.IsEnabled = false;
            }
          
            if (type == UISettings.SettingType.CompassSnapEnabled)
            {
                if (settings.CompassSnapEnabled && settings.CompassEnabled)
                    this.IsEnabled = true;
                else
                    this.IsEnabled = false;
            }
            
            // A new increment is inserted into the list in order if it is absent, and then it is
            // selected.
            if (type == UISettings.SettingType.CompassSnapIncrement)
                UpdateItems(settings.CompassSnapIncrement);
        }
    }
}
