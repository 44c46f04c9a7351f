/*
 * Converts a part category name into an icon image, matching the name without regard to case. Any
 * unknown, empty or null category gets the fittings icon. A new ThemedImageSource is created on
 * each call, and every case passes the same resource path as both of its indexer arguments, so the
 * two arguments never pick different files.
 */
using Autodesk.Windows.Themes;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class PartCategoryIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value becomes an empty string and ends up in the default branch.
            string category = value?.ToString() ?? string.Empty;

            ImageSource resource = null;
            var themedImg = new ThemedImageSource();

            // ToLower uses the current culture, so matching depends on the thread culture rather
            // than the culture argument. The case labels must stay lowercase.
            switch (category.ToLower())
            {
                case "fittings":
                    resource = themedImg["PnP3dCustomControlLibrary;Component/Resources/Fittings_light.tif", "PnP3dCustomControlLibrary;Component/Resources/Fittings_light.tif"];
                    break;
                case "valves":
                    resource = themedImg["PnP3dCustomControlLibrary;Component/Resources/Valves_light.tif", "PnP3dCustomControlLibrary;Component/Resources/Valves_light.tif"];
                    break;
                case "flanges":
                    resource = themedImg["PnP3dCustomControlLibrary;Component/Resources/Flanges_light.tif", "PnP3dCustomControlLibrary;Component/Resources/Flanges_light.tif"];
                    break;
                // The key is the singular "olet", while its image file is named Olets. A value of
                // "Olets" does not match here and falls to the fittings icon.
                case "olet":
                    resource = themedImg["PnP3dCustomControlLibrary;Component/Resources/Olets_light.tif", "PnP3dCustomControlLibrary;Component/Resources/Olets_light.tif"];
                    break;
                case "miscellaneous":
                    resource = themedImg["PnP3dCustomControlLibrary;Component/Resources/Miscellaneous_light.tif", "PnP3dCustomControlLibrary;Component/Resources/Miscellaneous_light.tif"];
                    break;
                case "pipe":
                    resource = themedImg["PnP3dCustomControlLibrary;Component/Resources/Pipe_light.tif", "PnP3dCustomControlLibrary;Component/Resources/Pipe_light.tif"];
                    break;
                case "fasteners":
                    resource = themedImg["PnP3dCustomControlLibrary;Component/Resources/Fasteners_light.tif", "PnP3dCustomControlLibrary;Component/Resources/Fasteners_light.tif"];
                    break;
                case "actuators":
                    resource = themedImg["PnP3dCustomControlLibrary;Component/Resources/Actuators_light.tif", "PnP3dCustomControlLibrary;Component/Resources/Actuators_light.tif"];
                    break;
                case "instruments":
                    resource = themedImg["PnP3dCustomControlLibrary;Component/Resources/Instruments_light.tif", "PnP3dCustomControlLibrary;Component/Resources/Instruments_light.tif"];
                    break;
                // The fallback reuses the fittings image, so a misspelled category cannot be told
                // apart from a real fittings category by its icon.
                default:
                    resource = themedImg["PnP3dCustomControlLibrary;Component/Resources/Fittings_light.tif", "PnP3dCustomControlLibrary;Component/Resources/Fittings_light.tif"];
                    break;
            }
            return resource;
        }
        /// <summary>
        /// Throws, so this converter is only usable in one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }    
}
