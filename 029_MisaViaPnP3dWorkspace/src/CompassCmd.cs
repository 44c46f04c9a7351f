/*
 * Ribbon commands that reset the compass combos to their defaults. CompassCmd is an always-enabled
 * ICommand whose Execute does nothing. Each subclass overrides Execute for one control from
 * PnPRibbonUI, refilling its items from a default array and selecting the first one. Snap
 * increment and tick mark use CompassCombo.sArray1, while tolerance increment uses sArray2.
 */
using System;
using System.Windows.Input;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.AutoCAD.Runtime;

namespace MisaVia.PnP3dWorkspace
{
    public class CompassCmd : ICommand
    {
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public virtual void Execute(object parameter)
        {
        }
        /// <summary>
        /// Notifies listeners, though CanExecute itself never changes; it always returns true.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new EventArgs());
            }
        }
    }

    public class SnapIncrementCmd : CompassCmd
    {
        public SnapIncrementCmd() { }
        /// <summary>
        /// Returns quietly when Utils.IsZeroDoc() is true or the control is not set. ComboItems[0]
        /// needs at least one default item, which is parsed and reformatted in the current angular
        /// unit format so Current matches the display form.
        /// </summary>
        public override void Execute(object parameter)
        {
            if (Utils.IsZeroDoc())
            {
                return;
            }
            var ctl = PnPRibbonUI.snapIncrementControl;
            if (null == ctl)
            {
                return;
            }
            ctl.ComboItems = ctl.CreateDefaultVaules(CompassCombo.sArray1);
            ctl.Current = Converter.AngleToString(
                Converter.StringToAngle(ctl.ComboItems[0], AngularUnitFormat.Current),
                AngularUnitFormat.Current, (short)(-1));
        }
    }

    public class TickMarkCmd : CompassCmd
    {
        public TickMarkCmd() { }
        public override void Execute(object parameter)
        {
            if (Utils.IsZeroDoc())
            {
                return;
            }
            var ctl = PnPRibbonUI.tickMarkControl;
            if (null == ctl)
            {
                return;
            }
            ctl.ComboItems = ctl.CreateDefaultVaules(CompassCombo.sArray1);
            ctl.Current = Converter.AngleToString(
                Converter.StringToAngle(ctl.ComboItems[0], AngularUnitFormat.Current),
                AngularUnitFormat.Current, (short)(-1));
        }
    }

    public class ToleranceIncrementCmd : CompassCmd
    {
        public ToleranceIncrementCmd() { }
        public override void Execute(object parameter)
        {
            if (Utils.IsZeroDoc())
            {
                return;
            }
            var ctl = PnPRibbonUI.toleranceIncrementControl;
            if (null == ctl)
            {
                return;
            }
            ctl.ComboItems = ctl.CreateDefaultVaules(CompassCombo.sArray2);
            ctl.Current = Converter.AngleToString(
                Converter.StringToAngle(ctl.ComboItems[0], AngularUnitFormat.Current),
                AngularUnitFormat.Current, (short)(-1));
        }
    }
}
