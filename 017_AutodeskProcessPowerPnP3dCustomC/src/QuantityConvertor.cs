/*
 * Formats a nominal diameter range for display from three bound values: the minimum, the maximum
 * and a unit. Each side may list several diameters split by NominalDiameter separators. Each part
 * is parsed with the unit appended and shown in display form, and the two sides are joined as "min
 * - max".
 */
using Autodesk.ProcessPower.PartsRepository;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class QuantityConvertor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {

            // values must hold at least three non-null entries, or indexing and ToString throw.
            string minDiameter = values[0].ToString();
            string maxDiameter = values[1].ToString();
            string uom = values[2].ToString();

            Autodesk.ProcessPower.PartsRepository.NominalDiameter nd = new NominalDiameter();

            string[] minDiameters = minDiameter.Split(NominalDiameter.Separators);
            string[] maxDiameters = maxDiameter.Split(NominalDiameter.Separators);

            // The loop length comes from the minimum list. The maximum list therefore needs at
            // least as many parts, and any extra maximum parts are dropped.
            for (int i = 0; i < minDiameters.Length; i++)
            {
                PartsRepository.NominalDiameter.TryParse(minDiameters[i] + uom, null, ref nd);
                minDiameters[i] = nd.ToDisplayString();

                PartsRepository.NominalDiameter.TryParse(maxDiameters[i] + uom, null, ref nd);
                maxDiameters[i] = nd.ToDisplayString();
            }

            // Parts within each side are rejoined with the first separator only, whichever
            // separator appeared in the input.
            return string.Format("{0} - {1}", string.Join(NominalDiameter.Separators[0].ToString(), minDiameters), string.Join(NominalDiameter.Separators[0].ToString(), maxDiameters));

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
