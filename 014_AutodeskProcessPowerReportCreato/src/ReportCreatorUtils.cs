using Autodesk.ProcessPower.ReportCreatorUtils.Resources;
using Autodesk.ProcessPower.ReportCreatorUtils.Project;
using ReportCreatorUtilsStrings = Autodesk.ProcessPower.ReportCreatorUtils.Resources.ReportCreatorUtils;

namespace Autodesk.ProcessPower.ReportCreatorUtils
{
    /// <summary>
    /// Report creator utility class.
    /// This class contains methods to create reports.
    /// </summary>
    public static class ReportCreatorUtils
    {
        /// <summary>
        /// Set a new language (culture) for the Report Creator Utility resources.
        /// </summary>
        /// <param name="culture">Use new <see cref="System.Globalization.CultureInfo"/> for a supported language.</param>
        /// <example>
        /// <code>
        /// // Set resources to English-Australia
        /// using System.Globalization;
        /// SetResourcesLanguage(new CultureInfo("en-AU"));
        /// 
        /// // Set resources to current culture
        /// using System.Globalization;
        /// SetResourcesLanguage(CultureInfo.CurrentCulture);
        /// 
        /// // Set resources to current UI culture
        /// using System.Globalization;
        /// SetResourcesLanguage(CultureInfo.CurrentUICulture);
        /// </code>
        /// </example>
        public static void SetResourcesLanguage(System.Globalization.CultureInfo culture)
        {
            // This sets a process-wide static culture, so it affects every later resource lookup,
            // including sort order labels and exception messages.
            ReportCreatorUtilsStrings.Culture = culture;
        }
    }
}
