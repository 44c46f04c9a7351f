/*
 * Static helpers build display names from Resourses strings, adding the release year after one
 * space for the spec catalog, catalog builder, plant product and, by default, report creator
 * names.
 */
namespace Autodesk.ProcessPower.PnPAcExeBrandRes

{
    public class Helper

    {
        public static string GetPlantProductName()
        {
            return Resourses.PLANTPRODUCTNAME;

        }
        public static string GetSpecCatalogName()
        {
            return Resourses.SPECCATALOGNAME + " " + Resourses.RELEASEYEAR;
        }
        public static string GetCatalogBuilderName()
        {
            return Resourses.CATALOGBUILDERNAME + " " + Resourses.RELEASEYEAR;
        }
        /// <summary>
        /// Passing false returns the bare report creator name, with no trailing space.
        /// </summary>
        public static string GetReportCreatorName(bool bWithReleaseYear = true)
        {
            if (bWithReleaseYear)
                return Resourses.REPORTCREATORNAME + " " + Resourses.RELEASEYEAR;
            else
                return Resourses.REPORTCREATORNAME;
        }
        public static string GetIsoStyleEditorName()
        {
            return Resourses.ISOCONFIGEDITORNAME;
        }
        public static string GetReleaseYear()
        {
            return Resourses.RELEASEYEAR;
        }

        public static string GetPlantProuctNameWithReleaseYear()
        {
            // Adding the char ' ' gives the same single-space separator as the " " string used in
            // the other methods.
            return GetPlantProductName() + ' ' + GetReleaseYear();
        }
    }
}
