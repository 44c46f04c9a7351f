/*
 * Holds shared import state for PCF files: settings per file, the file currently being processed,
 * a log file path and two spec-name mappings. GetMappingSpec resolves a spec name through a
 * fallback chain: the direct SpecMapping entry, then the MissingSpecInfoMapping entry for the
 * current file's path, then the given name itself, and finally a placeholder spec name when the
 * input is empty.
 */
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PCFIn;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Res = global::PCFIn.Resource;

namespace PCFIn
{
    /// <summary>
    /// Settings for one PCF file: line number, file path, line group id and its PCFUnits value.
    /// </summary>
    public class PCFWholePageSetting
    {
        public string LineNumber = "";
        public string PCFFile = "";
        public int LineGroupId = 0;
        public PCFUnits NDUnit;
    }

    public static class PCFSetting
    {
        public static void Clear()
        {
            // Only the per-file settings and the current selection are reset; SpecMapping,
            // MissingSpecInfoMapping and LogFile keep their contents.
            SettingPerPCF.Clear();
            CurrentPCFSetting = null;
        }

        public static string GetMappingSpec(string spec)
        {
            string returnString = string.Empty;

            // Any exception is swallowed, and whatever was resolved up to that point, possibly an
            // empty string, is returned.
            try
            {
                if (!string.IsNullOrEmpty(spec))
                {
                    string value = string.Empty;
                    if (SpecMapping.TryGetValue(spec, out value))
                    {
                        returnString = value;
                    }
                }

                // This fallback is used when spec is empty or has no entry, and it looks up the
                // current file's path instead.
                if (string.IsNullOrEmpty(returnString))
                {
                    // If current PCF file missing specs 
                    if (CurrentPCFSetting != null && !string.IsNullOrEmpty(CurrentPCFSetting.PCFFile))
                    {
                        string resultSpec = string.Empty;
                        if (MissingSpecInfoMapping.TryGetValue(CurrentPCFSetting.PCFFile, out resultSpec))
                        {
                            returnString = resultSpec;
                        }
                    }
                }

                // Example: an unmapped "A1" with no file entry returns "A1", while an empty spec
                // returns the placeholder name.
                if (string.IsNullOrEmpty(returnString))
                {
                    if (!string.IsNullOrEmpty(spec))
                    {
                        returnString = spec;
                    }
                    else
                    {
                        returnString = SpecPartHelper.GetPlaceHolderSpecName();
                    }
                }
            }
            catch (Exception) { }
           

            return returnString;
        }

        public static Dictionary<string, PCFWholePageSetting> SettingPerPCF = new Dictionary<string, PCFWholePageSetting>();
        /// <summary>
        /// Must be set before GetMappingSpec for the per-file fallback to apply, because a null
        /// value skips that step.
        /// </summary>
        public static PCFWholePageSetting CurrentPCFSetting = null;

        public static string LogFile = "";
        public static Dictionary<string, string> SpecMapping = new Dictionary<string, string>();
        public static Dictionary<string, string> MissingSpecInfoMapping = new Dictionary<string, string>();
    }
}
