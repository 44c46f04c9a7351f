/*
 * Supplies the fixed choice lists for part properties: categories with their component types,
 * flange facings, and end types from the plant end condition configuration. All lists are built
 * once in the static constructor. EndTypes is a deferred Select over the EndConditions collection
 * captured then, so names are projected each time it is enumerated. GetAllScriptNames asks the ACP
 * adapter for scripts of every component type and returns the distinct names sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.PartsRepository;

namespace CatalogBuilderUI
{
    public static class PropertiesLists
    {
        private static IEnumerable<string> _catagories = null;
        private static IEnumerable<string> _facings = null;
        private static IEnumerable<string> _endTypes = null;
        private static Dictionary<string, IEnumerable<string>> _categoryDict = new Dictionary<string, IEnumerable<string>>();

        static PropertiesLists()
        {
            // Keys are the category names returned by Categories and accepted by ComponentList.
            // Values are component type names, and GetAllScriptNames queries the adapter with each
            // of them.
            _categoryDict.Add("Fittings", new string[] { "Coupling", "Cross", "Crossover", "Elbow", "ElbowSideOutlet", "Lateral", "Nipple", "Reducer", "Sleeve", "Swage", "Tee", "TeeSideOutlet", "Wye"});
            _categoryDict.Add("Flanges", new string[] {"BlindFlange", "Flange"});
            _categoryDict.Add("Fasteners", new string[] {"BackingRing", "BoltSet", "Clamp", "Collar", "Gasket", "Gland", "ReinforcementRing", "StubEnd"});
            _categoryDict.Add("Miscellaneous", new string[] {"BleedRing", "BlindDisk", "Cap", "OrificePlate", "Plug", "SpacerDisk", "SpectacleBlind", "Strainer"});
            _categoryDict.Add("Olets", new string[] {"Olet"});
            _categoryDict.Add("Pipes", new string[] { "Pipe" });
            _categoryDict.Add("Valves and Operators", new string[] {"Valve", "ValveActuator", "ValveBody" });
            _categoryDict.Add("Instruments", new string[] { "Instrument" });

            // Keys is a view over the dictionary, not a copy.
            _catagories = _categoryDict.Keys;
            _facings = new string[] {"FF", "RF", "RTJ"};

            P3dEndConditionsConfiguration endConditionCfg = P3dEndConditionsUtils.Instance;
            // If the configuration or its list is missing, EndTypes is an empty sequence rather
            // than null.
            if (endConditionCfg != null && endConditionCfg.EndConditions != null)
            {
                _endTypes = endConditionCfg.EndConditions.Select(o => o.Name);
            }
            else
            {
                _endTypes = new string[] { };
            }
        }

        public static IEnumerable<string> Categories
        {
            get
            {
                return _catagories;
            }
        }

        public static IEnumerable<string> Facings
        {
            get
            {
                return _facings;
            }
        }

        public static IEnumerable<string> ComponentList(string category)
        {
            // An unknown category returns an empty array. A null category makes ContainsKey throw
            // ArgumentNullException.
            if (_categoryDict.ContainsKey(category))
            {
                return _categoryDict[category];
            }
            return new string[] { };
        }

        public static IEnumerable<string> GetAllScriptNames()
        {
            HashSet<string> scriptNameSet = new HashSet<string>();
            // Without an adapter, the result is an empty list.
            if (HelperUtils.ACPAdapter != null)
            {
                foreach (KeyValuePair<string, IEnumerable<string>> valuePair in _categoryDict)
                {
                    foreach (string category in valuePair.Value)
                    {
                        List<string> scriptNameList = HelperUtils.ACPAdapter.getScripts(category);
                        if (scriptNameList != null)
                        {
                            foreach (string scriptName in scriptNameList)
                            {
                                // The set drops names that appear under several component types.
                                if (!scriptNameSet.Contains(scriptName))
                                {
                                    scriptNameSet.Add(scriptName);
                                }
                            }
                        }
                    }
                }
            }

            List<string> scriptNames = scriptNameSet.ToList();
            // List.Sort on strings uses the default, culture-sensitive comparer.
            scriptNames.Sort();
            return scriptNames;
        }

        public static IEnumerable<string> EndTypes
        {
            get
            {
                return _endTypes;
            }
        }
    }
}
