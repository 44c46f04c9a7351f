/*
 * Keeps the tolerance snap increment combo and settings.CompassToleranceSnapIncrement equal in
 * both directions. Its list starts from sArray2 rather than the angle defaults the other two
 * combos use. A numeric user choice is stored in the setting. A settings change adds and selects a
 * new increment and re-evaluates the enabled state from the compass and tolerance routing flags.
 * An AUPREC change recomputes Current from the setting. RibbonComboForTolerance reads this combo's
 * list through PnPRibbonUI.toleranceIncrementControl.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.P3dUI;
using System;

namespace MisaVia.PnP3dWorkspace
{
    //ToleranceSnapIncrementCombo Class
    public class ToleranceSnapIncrementCombo : CompassCombo
    {
        public ToleranceSnapIncrementCombo()
        {
            // Assigned before UpdateItems, which iterates mComboItems.
            ComboItems = this.CreateDefaultVaules(sArray2);
            UpdateItems(settings.CompassToleranceSnapIncrement);
            Command = new ToleranceIncrementCmd();
            // This overrides the base constructor's snap-based choice and follows tolerance
            // routing alone until OnSettingChanged also checks CompassEnabled.
            this.IsEnabled = settings.CompassToleranceRoutingEnabled;
        }

        public override void AUPREC_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("ComboItems");
            // Only Current is rebuilt: it becomes the entry matching the setting, or else the
            // setting formatted anew. The list texts are untouched.
            Current = GetCurrentItem(settings.CompassToleranceSnapIncrement, ComboItems);
            // Raised again because an unchanged value does not notify from the setter.
            NotifyPropertyChanged("Current");
        }
        
        public override void CompassCombo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to Current are handled, and none are written while Utils.IsZeroDoc is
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
                    settings.CompassToleranceSnapIncrement = Converter.StringToAngle(Current, AngularUnitFormat.Current);
                }
                catch
                {
                    // The rejected text gives way to the list entry for the stored increment, or
                    // null if no entry matches. The resulting nested call stops at the empty
                    // check.
                    Current = FindItem(Converter.AngleToString(settings.CompassToleranceSnapIncrement, AngularUnitFormat.Current, -1), ComboItems);
                }
            }
        }
        
        public override void OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.CompassEnabled)
            {
                // Whichever of the two flags changed, both must be on for the combo to be enabled.
                if (settings.CompassToleranceRoutingEnabled && settings.CompassEnabled)
                    this.IsEnabled = true;
                else
                    this.IsEnabled = false;
            }
            
            if (type == UISettings.SettingType.CompassToleranceRoutingEnabled)
            {
                if (settings.CompassToleranceRoutingEnabled && settings.CompassEnabled)
                    this.IsEnabled = true;
                else
                    this.IsEnabled = false;
            }
 
            // A new increment is inserted in ascending order if it is absent, and then it is
            // selected.
            if (type == UISettings.SettingType.CompassToleranceSnapIncrement)
                UpdateItems(settings.CompassToleranceSnapIncrement);
        }
    }
}
