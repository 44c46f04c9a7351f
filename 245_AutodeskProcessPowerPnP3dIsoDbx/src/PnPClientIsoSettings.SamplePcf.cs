namespace Autodesk.ProcessPower.PnP3dIsoDbx
{
    public partial class PnPClientIsoSettings
    {
        public const string DefaultSamplePcfFileName = "Sample.pcf";

        /// <summary>The sample PCF a style previews with when it names none: relative, so it is looked for in the project's Isometric\temp folder.</summary>
        public static string ConstructDefaultSamplePcfPath()
        {
            return DefaultSamplePcfFileName;
        }
    }
}
