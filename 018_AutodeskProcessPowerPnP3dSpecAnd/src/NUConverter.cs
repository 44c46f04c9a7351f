using System.Windows.Data;


namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{

    /// <summary>
    /// This converter is used to display nominal unit user friendly in grid
    /// </summary>
    public class NUConverter : IValueConverter
    {
        /// <summary>
        ///  From source(double type) to target(String type)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Helper.SwitchNominalUnitToDisplayName does the whole conversion; targetType,
            // parameter and culture are ignored.
            return Helper.SwitchNominalUnitToDisplayName(value);
        }


        /// <summary>
        /// From target(String type) to source(double type)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Inverse of Convert through Helper.SwitchNominalUnitFromDisplayName, so edited grid
            // text goes back to the source value; culture is ignored here as well.
            return Helper.SwitchNominalUnitFromDisplayName(value);
        }
    }
}
