/*
 * Finds the map pair for one property of a named class in two lookups: first the class map by
 * class name, then the pair by property name.
 */
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class MappingUtils
    {
        public static PnPPropertyPair GetMappedPropertyPair(PnPMap map, string strPropName,
                                                        string strPnIdClassName)
        {
            // A null map or an empty name returns null instead of throwing, and so does a class
            // with no class map.
            if (map == null ||
                string.IsNullOrEmpty(strPropName) ||
                string.IsNullOrEmpty(strPnIdClassName))
            {
                return null;
            }
            PnPClassMap cm = map.FindClassPropertyMapByClassName(strPnIdClassName);
            if (cm == null)
            {
                return null;
            }
            return cm.FindPairByClassPropertyName(strPropName);
        }
    }
}
