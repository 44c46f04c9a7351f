/*
 * Looks up display names for 3D piping classes and for their subtypes, and returns an empty string
 * whenever nothing matches. The static constructor fills two parallel collections once per process
 * through PnP3dInterop.GetAll3dClassNames, with a class name and its display name at the same
 * index. GetDisplayNameOfPipingClass finds the name's index in the first collection and reads the
 * second at that index. Subtypes load lazily: the first request for a class asks
 * PnP3dInteropMapping for that class's subtypes, and the result is cached in a per-class
 * dictionary that later calls read without another interop call.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnIDInterop;
using Autodesk.ProcessPower.PnPCommonDatabase;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPCommonUIFaces;

namespace Autodesk.ProcessPower.InteropUtils
{
    public class PnIDObjectMappingUtils
    {
        private static StringCollection m_arrStrPipingClassNames;
        private static StringCollection m_arrStrPipingDisplayNames;
        /// <summary>
        /// Keyed by piping class name; each value maps subtype name to subtype display name, and a
        /// class with no subtypes is stored with an empty map.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> m_dirPipingClassSubTypes;


        static PnIDObjectMappingUtils()
        {
            m_arrStrPipingClassNames = new StringCollection();
            m_arrStrPipingDisplayNames = new StringCollection();
            m_dirPipingClassSubTypes = new Dictionary<string, Dictionary<string, string>>();

			PnP3dInterop.GetAll3dClassNames(m_arrStrPipingClassNames, m_arrStrPipingDisplayNames);
        }

        #region Get 3D piping class SubTypes and names

        //Returns the dispaly name of the specified subtype for the given piping class
        public static string GetDisplayNameOfSubType(string strPipingClassName, string strSubTypeName)
        {
            string strDisplayName = string.Empty;

            //if the map is already in dictionary
            if (m_dirPipingClassSubTypes.ContainsKey(strPipingClassName))
            {
                Dictionary<string, string> subTypeMap = m_dirPipingClassSubTypes[strPipingClassName];

                if (subTypeMap.ContainsKey(strSubTypeName))
                {
                    strDisplayName = subTypeMap[strSubTypeName];
                }
            }
            else	// if the map is not already in dictionary
            {
                // Parallel lists filled by the interop call, where display name i belongs to
                // subtype name i.
                StringCollection arrSubTypeNames = new StringCollection();
                StringCollection arrSubTypeDispNames = new StringCollection();
                PnP3dInteropMapping.Get3dClassSubTypes(strPipingClassName, arrSubTypeNames, arrSubTypeDispNames);

                //load all data into dictionary
                Dictionary<string, string> subTypeMap = new Dictionary<string, string>();

                if (arrSubTypeNames != null && arrSubTypeNames.Count > 0)
                {
                    for (int i = 0; i < arrSubTypeNames.Count; i++)
                    {
                        // Add throws if the interop returns the same subtype name twice, and the
                        // class is then never cached, so each later request queries again.
                        subTypeMap.Add(arrSubTypeNames[i], arrSubTypeDispNames[i]);
                    }
                }

                // The class is cached before the subtype lookup, so a subtype that is not found
                // still leaves the class cached and is not searched for again.
                m_dirPipingClassSubTypes.Add(strPipingClassName, subTypeMap);

                if (subTypeMap.ContainsKey(strSubTypeName))
                {
                    strDisplayName = subTypeMap[strSubTypeName];
                }
            }

            return strDisplayName;
        }

        public static string GetDisplayNameOfPipingClass(string strPipingClassName)
        {
            // An empty list, for example when the interop returned no classes, gives an empty
            // string for every name.
            if (m_arrStrPipingClassNames == null || m_arrStrPipingClassNames.Count <= 0)
            {
                return string.Empty;
            }

            // IndexOf is an exact, case-sensitive match; if the name is at index 3, the display
            // name at index 3 is returned.
            int nIndex = m_arrStrPipingClassNames.IndexOf(strPipingClassName);
            if (nIndex < 0)
            {
                return string.Empty;
            }

            return m_arrStrPipingDisplayNames[nIndex];
        }

        #endregion
    }
}
