/*
 * After each edit, this combo's text is replaced by the tolerance snap increment from settings,
 * formatted with a trailing degree sign. The typed text itself is never parsed, only checked for
 * being empty or already ending in the degree sign.
 */
using Autodesk.Windows;
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.P3dUI;

namespace MisaVia.PnP3dWorkspace
{
    public class RibbonComboForTolerance : RibbonCombo
    {
        static UISettings settings = new UISettings();

        public RibbonComboForTolerance()
        {

        }

        protected override void OnEditableTextChanged(RibbonPropertyChangedEventArgs args)
        {
            base.OnEditableTextChanged(args);

            try
            {
                if (Utils.IsZeroDoc())
                    return;

                if (string.IsNullOrEmpty(EditableText))
                {
                    // An emptied box gets its previous text back.
                    EditableText = args.OldValue as string;
                    return;
                }

                // Text ending in a degree sign counts as already formatted. The assignment below
                // ends with one, so any change it raises returns here instead of repeating.
                if (EditableText.EndsWith("°", StringComparison.Ordinal))
                    return;

                ToleranceSnapIncrementCombo obj = PnPRibbonUI.toleranceIncrementControl;
                if (null == obj)
                    return;

                // The tolerance combo's own spelling is used when one of its entries matches the
                // setting, and a fresh format is used otherwise.
                string s = obj.GetCurrentItem(settings.CompassToleranceSnapIncrement, obj.ComboItems);
                if (string.IsNullOrEmpty(s))
                    s = Converter.AngleToString(settings.CompassToleranceSnapIncrement, AngularUnitFormat.Current, -1);

                double newAngle = Converter.StringToAngle(s, AngularUnitFormat.Current);
                EditableText = Converter.AngleToString(newAngle, AngularUnitFormat.Current, -1) + "°";

                return;
            }
            catch
            {
            }
        } 
    }
}
