namespace Autodesk.ProcessPower.Migration
{
    /// <summary>
    /// State of the ISA symbol migration to the 2025 symbols: while it runs, SYNCASSETSTYLEMODE is overridden once;
    /// the project manager puts the saved mode back after the drawing's styles are synchronized.
    /// </summary>
    public static class MigrateISASymbolsTo2025
    {
        /// <summary>Whether SYNCASSETSTYLEMODE is overridden and CurrentMode is to be put back.</summary>
        public static bool SyncAssetStyleModeOverride { get; set; }

        /// <summary>The SYNCASSETSTYLEMODE value saved before the override.</summary>
        public static int CurrentMode { get; set; }
    }
}
