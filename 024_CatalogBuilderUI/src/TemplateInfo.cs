/*
 * Process-wide state for the current template: its folder, its full name, and whether it is new
 * and imperial. Null means not set.
 */
namespace CatalogBuilderUI
{
    public static class TemplateInfo
    {
        public static string TemplatePathDir = null;
        public static string TemplateFullName = null;

        public static bool? IsNew = null;
        public static bool? IsImperial = null;

        /// <summary>
        /// Returns all four fields to null, the unset state.
        /// </summary>
        public static void CleanTemplateInfo()
        {
            TemplatePathDir = null;
            TemplateFullName = null;

            IsNew = null;
            IsImperial = null;
        }
    }
}
