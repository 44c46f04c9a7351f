/*
 * Shared static settings and a lookup for the spec sheet editor. It exposes two fixed string
 * lists: categories with branch fitting disabled, and end types that can be welded. It also
 * returns the first part of a family from a repository. The getters return the same
 * StringCollection instances each time, so a change made by one caller is seen by all.
 */
using System.Collections.Specialized;
using System.Windows.Controls;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    using PartsRepository = Autodesk.ProcessPower.PartsRepository.PartsRepository;
    class SpecSheetEditorHelper
    {
        #region private members

        static StringCollection m_DisabledBranchFittingCategory = new StringCollection() { "Fasteners", "Valve" };
        static StringCollection m_weldCapableEndTypes = new StringCollection() { "PL", "BV", "BW", "SO", "SW", "Universal_ET" };

        #endregion

        #region public members

        public static StringCollection DisabledBranchFittingCategory
        {
            get
            {
                return m_DisabledBranchFittingCategory;
            }
        }

        public static StringCollection WeldCapableEndTypes
        {
            get
            {
                return m_weldCapableEndTypes;
            }
        }

        #endregion
        
        //DF 9.4
        public static Part GetFirstPartFromReposity(PartsRepository partsReposity, string partName, string partFamilyID)
        {
            // partName is passed in the position PartCollection uses for the part type.
            PartQueryResults parts = partsReposity.SelectPartsByFamilyGuid(partName, partFamilyID);
            Part partToReturn = null;
            using (parts)
            {
                // Takes only the first result, or null when the family has no parts; the query
                // results are disposed right after.
                partToReturn = parts.NextPart();
            }
            return partToReturn;
        }


    }
}
