namespace Autodesk.ProcessPower.Iso.Runtime
{
    /// <summary>
    /// The iso test commands' prompts and messages (LocalResources.resx beside this file).
    /// </summary>
    internal static class LocalResources
    {
        private static global::System.Resources.ResourceManager s_resourceManager;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            s_resourceManager ??= new global::System.Resources.ResourceManager("Autodesk.ProcessPower.Iso.Runtime.LocalResources", typeof(LocalResources).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string OpenPCF => ResourceManager.GetString("OpenPCF", Culture);

        internal static string PCFFileFilter => ResourceManager.GetString("PCFFileFilter", Culture);

        internal static string SaveFolder => ResourceManager.GetString("SaveFolder", Culture);

        internal static string SaveDWG => ResourceManager.GetString("SaveDWG", Culture);

        internal static string ProcessFailed => ResourceManager.GetString("ProcessFailed", Culture);

        internal static string EdMsg_OutputOK => ResourceManager.GetString("EdMsg_OutputOK", Culture);

        internal static string ElapsedTime => ResourceManager.GetString("ElapsedTime", Culture);

        internal static string SelectUnitType => ResourceManager.GetString("SelectUnitType", Culture);

        internal static string SelectTableType => ResourceManager.GetString("SelectTableType", Culture);

        internal static string AddTable => ResourceManager.GetString("AddTable", Culture);

        internal static string SelectTableArea => ResourceManager.GetString("SelectTableArea", Culture);

        internal static string TableAreaStart => ResourceManager.GetString("TableAreaStart", Culture);

        internal static string TableAreaEnd => ResourceManager.GetString("TableAreaEnd", Culture);
    }
}
