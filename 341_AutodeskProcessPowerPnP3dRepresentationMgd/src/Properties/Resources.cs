using System.Globalization;
using System.Resources;

namespace Autodesk.ProcessPower.Representation.Properties
{
    /// <summary>The iso representation's texts (Resources.resx beside this file), public for the XAML that names them.</summary>
    public class Resources
    {
        /// <summary>
        /// Created on first use without a lock. Two threads may each build one, which only costs a
        /// duplicate.
        /// </summary>
        private static ResourceManager resourceMan;

        /// <summary>
        /// The base name must match the embedded Resources.resx's manifest name. Otherwise every
        /// lookup throws MissingManifestResourceException.
        /// </summary>
        public static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("Autodesk.ProcessPower.Representation.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Null uses the current UI culture. Set it to force one language for all the texts below.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Each property's name is its key in Resources.resx, so renaming one needs both changed. A
        /// key missing from the resources gives null.
        /// </summary>
        public static string Isometric_Filter_And => ResourceManager.GetString("Isometric_Filter_And", Culture);

        public static string Isometric_Filter_Or => ResourceManager.GetString("Isometric_Filter_Or", Culture);

        public static string Isometric_General_ThemeHeader => ResourceManager.GetString("Isometric_General_ThemeHeader", Culture);

        public static string Isometric_Theme_Contains => ResourceManager.GetString("Isometric_Theme_Contains", Culture);

        public static string Isometric_Theme_ContainsOnly => ResourceManager.GetString("Isometric_Theme_ContainsOnly", Culture);

        public static string Isometric_Theme_Dimension_ElbowAndTee_MakeUp => ResourceManager.GetString("Isometric_Theme_Dimension_ElbowAndTee_MakeUp", Culture);

        public static string Isometric_Theme_EndsWith => ResourceManager.GetString("Isometric_Theme_EndsWith", Culture);

        public static string Isometric_Theme_Existing_Piping => ResourceManager.GetString("Isometric_Theme_Existing_Piping", Culture);

        public static string Isometric_Theme_Header_Contains => ResourceManager.GetString("Isometric_Theme_Header_Contains", Culture);

        public static string Isometric_Theme_Header_ContainsOnly => ResourceManager.GetString("Isometric_Theme_Header_ContainsOnly", Culture);

        public static string Isometric_Theme_Header_EnableDimensioning => ResourceManager.GetString("Isometric_Theme_Header_EnableDimensioning", Culture);

        public static string Isometric_Theme_Header_Enabled => ResourceManager.GetString("Isometric_Theme_Header_Enabled", Culture);

        public static string Isometric_Theme_Header_EndsWith => ResourceManager.GetString("Isometric_Theme_Header_EndsWith", Culture);

        public static string Isometric_Theme_Header_NotContain => ResourceManager.GetString("Isometric_Theme_Header_NotContain", Culture);

        public static string Isometric_Theme_Header_StartsWith => ResourceManager.GetString("Isometric_Theme_Header_StartsWith", Culture);

        public static string Isometric_Theme_Header_Theme => ResourceManager.GetString("Isometric_Theme_Header_Theme", Culture);

        public static string Isometric_Theme_Max_Number_Components => ResourceManager.GetString("Isometric_Theme_Max_Number_Components", Culture);

        public static string Isometric_Theme_Max_Number_Pipes => ResourceManager.GetString("Isometric_Theme_Max_Number_Pipes", Culture);

        public static string Isometric_Theme_NotContain => ResourceManager.GetString("Isometric_Theme_NotContain", Culture);

        public static string Isometric_Theme_PipingCriteria => ResourceManager.GetString("Isometric_Theme_PipingCriteria", Culture);

        public static string Isometric_Theme_Plus => ResourceManager.GetString("Isometric_Theme_Plus", Culture);

        public static string Isometric_Theme_Smallbore_Sizes => ResourceManager.GetString("Isometric_Theme_Smallbore_Sizes", Culture);

        public static string Isometric_Theme_StartsWith => ResourceManager.GetString("Isometric_Theme_StartsWith", Culture);

        public static string Isometric_Theme_SymbolScale => ResourceManager.GetString("Isometric_Theme_SymbolScale", Culture);
    }
}
