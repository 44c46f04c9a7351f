namespace Autodesk.ProcessPower.Iso.Common.Properties
{
    /// <summary>
    /// The iso engine's messages (Resources.resx beside this file).
    /// </summary>
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager s_resourceManager;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            s_resourceManager ??= new global::System.Resources.ResourceManager("Autodesk.ProcessPower.Iso.Common.Properties.Resources", typeof(Resources).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string IsoTimeout => ResourceManager.GetString("IsoTimeout", Culture);

        internal static string LogSummaryHeader => ResourceManager.GetString("LogSummaryHeader", Culture);

        internal static string LogSummaryNoError => ResourceManager.GetString("LogSummaryNoError", Culture);

        internal static string LogSummaryWarnings => ResourceManager.GetString("LogSummaryWarnings", Culture);

        internal static string LogSummaryFailed => ResourceManager.GetString("LogSummaryFailed", Culture);

        internal static string LogSummaryFooter => ResourceManager.GetString("LogSummaryFooter", Culture);
    }
}
