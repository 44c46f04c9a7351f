/*
 * Holds the selection criteria for a filter: included and excluded component names and end types,
 * plus groups of property conditions, each group a PropertyProfile with its own included and
 * excluded values. AllComponents and AllProperties flatten these into one list and one key-to-text
 * dictionary. Both are recomputed on every read.
 */
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class FilterProfile
    {
        public List<string> Components { get; set; }
        public List<string> ComponentsNot { get; set; }
        public List<string> EndTypes { get; set; }
        public List<string> EndTypesNot { get; set; }
        public List<PropertyProfile> PropertyProfiles { get; set; }
        public PropertyProfile CurrentPropertyProfile { get; set; }
        /// <summary>
        /// Builds a new list on each read, with included names first and then excluded ones.
        /// Changes made to that list do not reach Components or ComponentsNot.
        /// </summary>
        public List<string> AllComponents => Components.Concat(ComponentsNot).ToList() ;
        public Dictionary<string ,string > AllProperties
        {
            get {
                var properts = new Dictionary<string, string>();
                PropertyProfiles.ForEach(p => {
                        foreach (var item in p.Properties)
	                    {
                            if (true == properts.ContainsKey(item.Key))
                            {
                                // A key already seen in an earlier group has the new value
                                // appended after a comma. For example, a first group with
                                // Properties {Size:"2"} and a second with Properties {Size:"4"}
                                // and PropertiesNot {Size:"6"} give "2,4, not 6".
                                properts[item.Key] =  properts[item.Key] + "," + item.Value;
                            }
                            else
                            {                                
                                properts.Add(item.Key, item.Value);
                            }
	                    }
               

                        foreach (var item in p.PropertiesNot)
                        {
                            if (true == properts.ContainsKey(item.Key))
                            {
                                properts[item.Key] = properts[item.Key] + ", not " + item.Value; 
                            }
                            else
                            {
                                // A key that appears only as an exclusion starts its text with
                                // "not ".
                                var val = "not " + item.Value;
                                properts.Add(item.Key, val);
                            }
                        }
                    } 
                );

               return properts;
            }
        }

        /// <summary>
        /// Every list starts empty, so AllComponents and AllProperties work on a new instance. No
        /// property group is selected yet.
        /// </summary>
        public FilterProfile()
        {
            this.Components = new List<string>();
            this.ComponentsNot = new List<string>();
            this.EndTypes = new List<string>();
            this.EndTypesNot = new List<string>();
            this.PropertyProfiles = new List<PropertyProfile>();
            this.CurrentPropertyProfile = null;
        }

        
    }
}
