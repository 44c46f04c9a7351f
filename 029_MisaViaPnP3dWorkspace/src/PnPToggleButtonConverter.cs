using Autodesk.ProcessPower.PnP3dIsoUI;
using adWin = Autodesk.AutoCAD.Windows;
using System;
using System.Linq;
using System.Windows.Data;



namespace MisaVia.PnP3dWorkspace
{
    /// <summary>
    /// This converter class converts cmd value flag to Boolean values.
    /// </summary>
    class CommandDrivenValueToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Macro sent when the toggle is switched on; null or empty sends nothing.
        /// </summary>
        public string OnMacro { get; set; }

        /// <summary>
        /// Macro sent when the toggle is switched off; null or empty sends nothing.
        /// </summary>
        public string OffMacro { get; set; }

        /// <summary>
        /// If Value is not 0. It will be checked.
        /// </summary>
        /// <param name="value"> the value get from PnP3DIsoUI.Commands propertys.</param>
        /// <returns></returns>
        protected virtual bool IsChecked(object value)
        {
            // The cast requires a boxed Int16; any other type throws InvalidCastException.
            return (Int16)value != 0;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return IsChecked(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean isToggleUp = (Boolean)value;

            // Send macro string to execute.

            if (isToggleUp && !string.IsNullOrEmpty(OnMacro))
                Utils.SendStringToExecute(OnMacro, null, Utils.SenderType.Ribbon);
            else if (!isToggleUp && !string.IsNullOrEmpty(OffMacro))
                Utils.SendStringToExecute(OffMacro, null, Utils.SenderType.Ribbon);

            // DoNothing leaves the source untouched, so the checked state comes back only through
            // the command's own change of the bound value.
            return adWin.Data.DataBindings.DoNothing;
        }

        #endregion
    }

    class PnPToggleButtonConverter : CommandDrivenValueToBooleanConverter
    {
    }
}
