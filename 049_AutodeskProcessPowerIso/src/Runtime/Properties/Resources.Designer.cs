namespace Autodesk.ProcessPower.Iso.Runtime.Properties
{
    /// <summary>
    /// PnPIso's messages (Resources.resx beside this file).
    /// </summary>
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager s_resourceManager;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            s_resourceManager ??= new global::System.Resources.ResourceManager("Autodesk.ProcessPower.Iso.Runtime.Properties.Resources", typeof(Resources).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string Usage => ResourceManager.GetString("Usage", Culture);

        internal static string Error => ResourceManager.GetString("Error", Culture);

        internal static string InvalidInput => ResourceManager.GetString("InvalidInput", Culture);

        internal static string Processing => ResourceManager.GetString("Processing", Culture);

        internal static string Indent => ResourceManager.GetString("Indent", Culture);

        internal static string IsoTimeout => ResourceManager.GetString("IsoTimeout", Culture);
    }
}
