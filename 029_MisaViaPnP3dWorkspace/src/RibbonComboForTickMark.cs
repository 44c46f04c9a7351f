/*
 * Ribbon combo for the compass tick mark increment that keeps its text in degree-suffixed form.
 * Clearing the text restores the previous value. Text lacking a trailing degree sign is replaced
 * by the current tick mark setting, taken from the matching combo item or formatted directly, in
 * current angular units plus "°".
 */
using System;
using Autodesk.Windows;
using Autodesk.ProcessPower.P3dUI;

namespace MisaVia.PnP3dWorkspace
{
    public class RibbonComboForTickMark : RibbonCombo
    {
        /// <summary>
        /// Shared by every instance and only read here, for CompassTickmarkIncrement.
        /// </summary>
        static UISettings settings = new UISettings();

        public RibbonComboForTickMark()
        {
        }

        protected override void OnEditableTextChanged(RibbonPropertyChangedEventArgs args)
        {
            base.OnEditableTextChanged(args);
            try
            {
                if (Utils.IsZeroDoc())
                {
                    return;
                }
                if (string.IsNullOrEmpty(this.EditableText))
                {
                    this.EditableText = args.OldValue as string;
                }
                else if (!this.EditableText.EndsWith("°", StringComparison.Ordinal))
                {
                    var ctl = PnPRibbonUI.tickMarkControl;
                    if (null == ctl)
                    {
                        return;
                    }
                    string val = ctl.GetCurrentItem(settings.CompassTickmarkIncrement, ctl.ComboItems);
                    if (string.IsNullOrEmpty(val))
                    {
                        val = Autodesk.AutoCAD.Runtime.Converter.AngleToString(settings.CompassTickmarkIncrement, Autodesk.AutoCAD.Runtime.AngularUnitFormat.Current, -1);
                    }
                    // Setting EditableText raises this handler again, but the new text ends with
                    // "°", so the second pass changes nothing and the recursion stops. Any
                    // exception is dropped by the empty catch.
                    this.EditableText = Autodesk.AutoCAD.Runtime.Converter.AngleToString(
                        Autodesk.AutoCAD.Runtime.Converter.StringToAngle(val, Autodesk.AutoCAD.Runtime.AngularUnitFormat.Current), Autodesk.AutoCAD.Runtime.AngularUnitFormat.Current, -1) + "°";
                }
            }
            catch { }
        }
    }
}
