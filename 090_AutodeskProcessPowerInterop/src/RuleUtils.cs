/*
 * Turns class and subtype names into display names for validation messages, caching them in static
 * state shared by every caller. P&ID and 3D class names sit in parallel StringCollections, where a
 * name and its display name share an index. initClassDisplayNames fills these in bulk, and the two
 * lookup methods add any missing name one at a time from the project's string table. Subtype
 * display names are cached per 3D class in a nested dictionary. BuildErrorClassDisplayName joins
 * class and subtype into "Class (Subtype)", and lookups that throw return null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.ProjectManager;
using static Module1;

namespace Autodesk.ProcessPower.Interop
{
    public partial class RuleUtils
    {
        /// <summary>
        /// Tells initClassDisplayNames whether the collections already exist and must be cleared
        /// rather than created.
        /// </summary>
        private static bool m_bInited = false;

        /// <summary>
        /// Parallel with m_pidDisplayNames: entry i of one is the display name for entry i of the
        /// other.
        /// </summary>
        static StringCollection m_pidClassNames;
        static StringCollection m_pidDisplayNames;

        static StringCollection m_modelClassNames;
        static StringCollection m_modelDisplayNames;

        /// <summary>
        /// The outer key is a 3D class name; the inner dictionary maps each subtype key to its
        /// display name.
        /// </summary>
        static private Dictionary<string, Dictionary<string, string>> m_SubtypeDict;

        public static void initClassDisplayNames()
        {
            // A repeat call clears the caches in place, the subtype cache included, which is then
            // rebuilt on demand.
            if (m_bInited)
            {
                m_pidClassNames.Clear();
                m_pidDisplayNames.Clear();
                m_modelClassNames.Clear();
                m_modelDisplayNames.Clear();
                m_SubtypeDict.Clear();
            }
            else
            {
                m_pidClassNames = new StringCollection();
                m_pidDisplayNames = new StringCollection();
                m_modelClassNames = new StringCollection();
                m_modelDisplayNames = new StringCollection();
                m_SubtypeDict = new Dictionary<string, Dictionary<string, string>>();
            }
            // Both bulk loads fill name and display collections together, which keeps their
            // indexes aligned.
            PnP3dInterop.GetAllPIDClassNames(m_pidClassNames, m_pidDisplayNames);
            PnP3dInterop.GetAll3dClassNames(m_modelClassNames, m_modelDisplayNames);
            m_bInited = true;
        }
        /// <summary>
        /// Returns the cached display name if there is one. Otherwise it reads PID_CLASS_USER_NAME
        /// from the P&amp;ID project's string table, falls back to the class name itself when it is
        /// missing or empty, and caches the result. It works before initClassDisplayNames because
        /// it creates the collections on demand. It returns null only after an exception.
        /// </summary>
        public static string GetPIDClassDisplayName(string pidClassName)
        {
            string displayName = null;
            try
            {
                if (m_pidClassNames != null)
                {
                    int i = m_pidClassNames.IndexOf(pidClassName);
                    if (i >= 0)
                    {
                        return m_pidDisplayNames[i];
                    }
                }
                else
                {
                    m_pidClassNames = new StringCollection();
                    m_pidDisplayNames = new StringCollection();
                }

                PlantProject project = PnP3dInterop.GetPIDProject().OwnerPlantProject;
                displayName = string.Empty;
                // For example, a class "X" with no localized entry is cached and returned as "X",
                // so the next call is answered from the cache.
                if (!project.GetStringTableReader().FindLocalizedString(                        
                        AppStringTableReader.StringTableType.PID_CLASS_USER_NAME,
                        pidClassName,
                        ref displayName) ||
                     string.IsNullOrEmpty(displayName ))
                {
                    displayName = pidClassName;
                }
                m_pidClassNames.Add(pidClassName);
                m_pidDisplayNames.Add(displayName);
                return displayName;
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// The same as the P&amp;ID lookup, but it uses the 3D project and the
        /// BASIC_USER_CLASS_NAME table.
        /// </summary>
        public static string Get3dClassDisplayName(string modelClassName)
        {
            string displayName = null;
            try
            {
                if (m_modelClassNames != null)
                {
                    int i = m_modelClassNames.IndexOf(modelClassName);
                    if (i >= 0)
                    {
                        return m_modelDisplayNames[i];
                    }
                }
                else
                {
                    m_modelClassNames = new StringCollection();
                    m_modelDisplayNames = new StringCollection();
                }

                PlantProject project = PnP3dInterop.Get3dProject().OwnerPlantProject;
                displayName = string.Empty;
                // A failed or empty lookup falls back to the class name, so a null result signals
                // only an exception.
                if (!project.GetStringTableReader().FindLocalizedString(
                        AppStringTableReader.StringTableType.BASIC_USER_CLASS_NAME,
                        modelClassName,
                        ref displayName) ||
                     string.IsNullOrEmpty(displayName))
                {
                    displayName = modelClassName;
                }
                m_modelClassNames.Add(modelClassName);
                m_modelDisplayNames.Add(displayName);
                return displayName;
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        #region Subtype
        /// <summary>
        /// The first request for a class loads all of its subtypes into an inner dictionary, and
        /// later calls read from it. An unknown subtype makes the dictionary indexer throw, which
        /// is caught, so the method returns null, as it also does for a failed Assert.
        /// </summary>
        public static string GetSubtypeDisplayName(string modelClassName, string subtype)
        {
            try 
            {
                Assert(modelClassName);
                Assert(subtype);

                string subtypeDisplayName = string.Empty;
                if (m_SubtypeDict == null)
                {
                    m_SubtypeDict = new Dictionary<string, Dictionary<string, string>>();
                }

                if (m_SubtypeDict.ContainsKey(modelClassName))
                {
                    subtypeDisplayName = m_SubtypeDict[modelClassName][subtype];
                }
                else
                {
                    Dictionary<string, string> dicKey2Dpyname = new Dictionary<string, string>();
                    StringCollection subtypeStrings = new StringCollection();
                    StringCollection subtypeDisplayNameStrings = new StringCollection();
                    PnP3dInteropMapping.Get3dClassSubTypes(modelClassName, subtypeStrings, subtypeDisplayNameStrings);
                    foreach (string str in subtypeStrings)
                    {
                        // Display names are paired by position with their subtype strings.
                        dicKey2Dpyname.Add(str, subtypeDisplayNameStrings[subtypeStrings.IndexOf(str)]);
                    }

                    // The class is cached before its subtype is read, so an unknown subtype still
                    // leaves the class's table in place.
                    m_SubtypeDict.Add(modelClassName, dicKey2Dpyname);
                    subtypeDisplayName = dicKey2Dpyname[subtype];
                }

                return subtypeDisplayName;
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// For example, class "P" with display "Pipe" and an empty subType gives "Pipe"; with
        /// subtype "S" whose display is "Sub", it gives "Pipe (Sub)".
        /// </summary>
        public static string BuildErrorClassDisplayName(
            ref string errClassName,
            string subType)
        {
            string classDpyName = Get3dClassDisplayName(errClassName);
            if (string.IsNullOrEmpty(classDpyName))
            {
                classDpyName = errClassName;
            }
            if (!string.IsNullOrEmpty(subType))
            {
                string subTypeDpyName = GetSubtypeDisplayName(errClassName, subType);
                // for Valve, the 3dSubtypeUserName may be not good
                if (string.IsNullOrEmpty(subTypeDpyName)
                        && errClassName == "Valve")
                {
                    StringCollection sc = PnP3dInteropMapping.DecomposeValveSubtype(subType, true);
                    if (sc != null
                            && sc.Count >1)
                    {
                        string endSubtype = sc[1];
                        subTypeDpyName = PnP3dInteropMapping.BuildValveSubtype(sc[0], endSubtype, false);
                    }
                }
                classDpyName += " (";
                // The raw subtype is used when no display name could be found.
                classDpyName += string.IsNullOrEmpty(subTypeDpyName)? subType: subTypeDpyName;
                classDpyName += ")";
            }

            return classDpyName;
        }
        #endregion
    }
}
