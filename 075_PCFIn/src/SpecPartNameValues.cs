/*
 * Collects the spec-part values that override values read from a PCF file. Each call to Add routes
 * a name-value pair by its name. "NominalDiameter" and "EndType" feed their own lists. Names with
 * a leading '-' remove earlier entries. Every other name is appended to the mandatory or the
 * optional list. Clear resets all four lists so the instance can be reused.
 */
using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.PartsRepository;

namespace PCFIn
{
    /// <summary>
    /// This class will store the each name-value pair of spec part
    /// which will be used to overwrite the value got from PCF file.
    /// </summary>
    public class SpecPartNameValues
    {
        public List<string> EndTypes { get; private set; }
        public List<NominalDiameter> NDs { get; private set; }
        /// <summary>
        /// Holds the names not handled specially by Add, in insertion order. Duplicate names are
        /// kept.
        /// </summary>
        public List<NameValue> MadatoryNameValues { get; private set; }
        public List<NameValue> OptionalNameValues { get; private set; }

        public SpecPartNameValues()
        {
            MadatoryNameValues = new List<NameValue>();
            OptionalNameValues = new List<NameValue>();
            NDs = new List<NominalDiameter>();
            EndTypes = new List<string>();
        }

        public void Clear()
        {
            MadatoryNameValues.Clear();
            OptionalNameValues.Clear();
            NDs.Clear();
            EndTypes.Clear();
        }

        /// <summary>
        /// Ignores the pair if either the name or the value is null or empty. The name comparisons
        /// that follow are exact and case-sensitive.
        /// </summary>
        public void Add(string name, string value, bool optional = false)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(value))
            {
                return;
            }

            var nv = new NameValue(name, value);
            if (name == "NominalDiameter")
            {
                var nd = NominalDiameter.FromDisplayString(null, nv.Value);
                NDs.Add(nd);
            }
            else if (name == "-NominalDiameter")
            {
                // Parses the display string the same way as the add branch so that equality can
                // find a matching diameter. Only the last equal entry is removed, so one of two
                // equal diameters remains.
                var nd = NominalDiameter.FromDisplayString(null, nv.Value);
                if (NDs.Count > 0 && NDs.Contains(nd))
                {
                    var index = NDs.LastIndexOf(nd);
                    if (index > -1 && index < NDs.Count)
                    {
                        NDs.RemoveAt(index);
                    }
                }
            }
            else if (name == "EndType")
            {
                // One PCF end type can map to several end types, and all of them are appended.
                var endTypes = SpecPartHelper.GetMappedEndTypes(value);
                EndTypes.AddRange(endTypes);
            }
            else if (name == "-Keyword")
            {
                // Removes every entry whose value matches this one regardless of case and whatever
                // its name, from the list chosen by optional.
                if (optional)
                {
                    RemoveNameValue(OptionalNameValues, value);
                }
                else
                {
                    RemoveNameValue(MadatoryNameValues, value);
                }
            }
            else
            {
                if (optional)
                {
                    OptionalNameValues.Add(nv);
                }
                else
                {
                    MadatoryNameValues.Add(nv);
                }
            }
        }

        /// <summary>
        /// Applies the single-value Add to each item in order. The removal names therefore act only
        /// on entries added before them.
        /// </summary>
        public void Add(string name, List<string> values, bool optional = false)
        {
            if (values == null || values.Count == 0)
            {
                return;
            }
            foreach (var value in values)
            {
                Add(name, value, optional);
            }
        }

        /// <summary>
        /// Matching entries are gathered first and removed afterwards, because removing them while
        /// enumerating nvs would throw.
        /// </summary>
        private void RemoveNameValue(List<NameValue> nvs, string value)
        {
            var removeList = new List<NameValue>();
            foreach (var nv in nvs)
            {
                if (nv.Value.ToLower() == value.ToLower())
                {
                    removeList.Add(nv);
                }
            }

            foreach (var nv in removeList)
            {
                nvs.Remove(nv);
            }
            removeList.Clear();
        }

        /// <summary>
        /// Removes only the first entry whose name matches exactly. It returns that entry, or null
        /// when no entry matches.
        /// </summary>
        public NameValue RemoveNameValue(string nameStr, bool optional)
        {
            List<NameValue> nvs = null;
            if (!optional)
            {
                nvs = MadatoryNameValues;
            }
            else
            {
                nvs = OptionalNameValues;
            }

            NameValue nv = null;
            foreach (var tmpNv in nvs)
            {
                if (tmpNv.Name == nameStr)
                {
                    nv = tmpNv;
                    break;
                }
            }

            if (nv != null)
            {
                nvs.Remove(nv);
            }


            return nv;
        }
    }
}
