/*
 * Keeps the compass tickmark increment combo and settings.CompassTickmarkIncrement equal in both
 * directions. The list starts from sArray1, the same defaults the snap combo uses, and the stored
 * increment is added if it is missing. A numeric user choice is written to the setting. A settings
 * change runs UpdateItems and re-evaluates the enabled state from the compass and tickmark flags.
 * An AUPREC change recomputes Current from the setting.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.P3dUI;
using System;

namespace MisaVia.PnP3dWorkspace
{
    // TickmarkCombo class.
    public class TickmarkCombo : CompassCombo
    {
        public TickmarkCombo()
        {
            // The list must exist before UpdateItems walks it.
            ComboItems = this.CreateDefaultVaules(sArray1);
            UpdateItems(settings.CompassTickmarkIncrement);
            Command = new TickMarkCmd();
            // This replaces the state the base constructor derived from the snap flags.
            // CompassEnabled is ignored until OnSettingChanged checks both flags.
            this.IsEnabled = settings.CompassTickmarkEnabled;
        }

        public override void AUPREC_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("ComboItems");
            // The list strings stay as they are. Current becomes the matching entry's text, or the
            // setting freshly formatted when no entry matches.
            Current = GetCurrentItem(settings.CompassTickmarkIncrement, ComboItems);
            // Raised again because the setter stays silent when the text is unchanged.
            NotifyPropertyChanged("Current");
        }

        public override void CompassCombo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Current is handled, and the setting is left alone while Utils.IsZeroDoc is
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
                    settings.CompassTickmarkIncrement = Converter.StringToAngle(Current, AngularUnitFormat.Current);
                }
                catch
                {

                    // Rejected text is replaced by the list entry for the stored increment, or by
                    // null without a match. The nested call this triggers returns at the empty
                    // check.
                    Current = FindItem(Converter.AngleToString(settings.CompassTickmarkIncrement, AngularUnitFormat.Current, -1), ComboItems);
                }
            }
        }

        public override void OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.CompassEnabled)
            {
                // Enabled only while both the compass and the tickmark flags are on, whichever of
                // the two changed.
                if (settings.CompassEnabled && settings.CompassTickmarkEnabled)
                    this.IsEnabled = true;
                else
                    this.IsEnabled = false;
            }

            if (type == UISettings.SettingType.CompassTickmarkEnabled)
            {
                if (settings.CompassTickmarkEnabled && settings.CompassEnabled)
                    this.IsEnabled = true;
                else
                    this.IsEnabled = false;
            }

            // An increment not yet listed is inserted in ascending order and selected.
            if (type == UISettings.SettingType.CompassTickmarkIncrement)
                UpdateItems(settings.CompassTickmarkIncrement);
        }
    }
}
