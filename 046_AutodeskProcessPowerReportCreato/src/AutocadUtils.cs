/*
 * Reads AutoCAD settings from the Windows registry and from a profile XML file. The product
 * registry root comes from RegUtils and is cached in m_acadRegRoot. Every registry path here is
 * built under that root, either below HKEY_CURRENT_USER for the MRU lookup or below a hive the
 * caller names. To get the MRU list, the code reads a ProfileStorage path from the fixed profile,
 * falls back to the active profile, and then parses the MRULIST attributes in that file. The
 * LangAbbrev value is read once and cached, and two project-version helpers forward to
 * PnPProjectUtils.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using Autodesk.ProcessPower.Common;
using System.Collections.Specialized;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ReportCreator.Resources;
using Microsoft.Win32;

namespace Autodesk.ProcessPower.ReportCreator
{
    static class AutocadUtils
    {
        /// <summary>
        /// Registry value name that holds the path of a profile's storage file, which
        /// ReadMRUFromProfile loads as XML. It is read from both the fixed and the active profile.
        /// </summary>
        private const string c_profileStorageKey = "ProfileStorage";
        private static string m_appLangAbbrev;
        private static string m_acadRegRoot;

        public static string AutocadCurrentUserRegistryRootKey
        {
            // Builds a path of the form HKEY_CURRENT_USER\<root>. The first read triggers the
            // AcadRegRoot lookup, which can throw if the product root cannot be found.
            get { return "HKEY_CURRENT_USER\\" + AcadRegRoot; }
        }

        //------------------------------------------------------------------------------------
        /// <summary>Returns the most recently used (MRU) Plant Projects list.</summary>
        //------------------------------------------------------------------------------------
        public static StringCollection MostRecentlyUsedAutocadProjects()
        {
            StringCollection mruCollection = null;
            string autocadCurrentUserRoot = AutocadCurrentUserRegistryRootKey;

            // If the fixed profile has no storage value, this yields null and the code goes
            // straight to the active profile.
            string fixedProfileStorage = GetFixedProfileStorage(autocadCurrentUserRoot);
            if (!String.IsNullOrEmpty(fixedProfileStorage))
            {
                mruCollection = ReadMRUFromProfile(fixedProfileStorage);
            }

            //if MRU list not found in the fixed profile, read from the current active profile
            if (mruCollection == null || mruCollection.Count == 0)
            {
                // Runs when the fixed profile gave no storage path or its file held no entries. A
                // null path here makes the load inside ReadMRUFromProfile fail, and that method
                // then returns an empty collection.
                mruCollection = ReadMRUFromProfile(GetUnnamedProfileStorage(autocadCurrentUserRoot));
            }

            // if we still could not find anything, assign empty string collection
            if (mruCollection == null)
            {
                mruCollection = new StringCollection();
            }

            return mruCollection;
        }

        public static bool IsCurrentProjectVersion(string version)
        {
            return PnPProjectUtils.IsProjectVersionCurrent(version);
        }

        //------------------------------------------------------------------------------------
        /// <summary>Gets the FixedProfile's ProfileStorage details given 
        /// the Autocad current user root key</summary>
        //------------------------------------------------------------------------------------
        private static string GetFixedProfileStorage(string autocadUserRootKey)
        {
            if (String.IsNullOrEmpty(autocadUserRootKey))
                return null;

            // Registry.GetValue returns null when the key is missing, and with this null default
            // it also returns null when the ProfileStorage value is absent.
            object value = Registry.GetValue(autocadUserRootKey + "\\FixedProfile\\General",
                c_profileStorageKey,
                null);

            if (value == null)
                return null;

            // A value that is not a string, such as a DWORD, becomes null through the as cast.
            return value as string;
        }

        //------------------------------------------------------------------------------------
        /// <summary>Gets the details of the currently 
        /// active autocad profile's ProfileStorage given the 
        /// autocad current user root key</summary>
        //------------------------------------------------------------------------------------
        private static string GetUnnamedProfileStorage(string autocadUserRootKey)
        {
            if (String.IsNullOrEmpty(autocadUserRootKey))
                return null;

            string regKey = autocadUserRootKey + "\\Profiles";
            // An empty value name reads the key's default value, which is then used as the name of
            // the active profile subkey.
            object value = Registry.GetValue(regKey,
                String.Empty,
                null);
            if (value != null)
            {
                string currentProfileRegKey = value as string;
                // For example, a default value of P gives <root>\Profiles\P\General, and
                // ProfileStorage is read from there.
                regKey = regKey + "\\" + currentProfileRegKey + "\\General";
                value = Registry.GetValue(regKey,
                    c_profileStorageKey,
                    null);

                if (value == null)
                    return null;

                return value as string;
            }
            return null;
        }

        //------------------------------------------------------------------------------------
        /// <summary>Reads the MRU from the profile.</summary>
        //------------------------------------------------------------------------------------
        private static StringCollection ReadMRUFromProfile(string profileFile)
        {
            // Any failure below returns this collection, so the caller gets an empty or partial
            // list and never an exception.
            StringCollection mruCollection = new StringCollection();

            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities that the
                // profile file refers to.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(profileFile);
                if (null != xmlDocument.DocumentElement)
                {
                    // The path is relative to the document element, so StorageRoot must be its
                    // direct child. Only the first matching MRULIST node is used.
                    XmlNodeList mruNodes = xmlDocument.DocumentElement.SelectNodes(
                        "./StorageRoot/AcApData/AdUiTools/ToolsInfo/Tool/MRULIST");
                    if (mruNodes == null || mruNodes.Count == 0)
                    {
                        return mruCollection;
                    }

                    XmlNode mruNode = mruNodes[0];
                    if (null == mruNode)
                    {
                        return mruCollection;
                    }

                    List<XmlAttribute> orderedAttributes = new List<XmlAttribute>();

                    foreach (XmlAttribute attribute in mruNode.Attributes)
                    {
                        // Attributes are collected in document order, but the numeric suffix, not
                        // this order, sets each entry's position below.
                        if (attribute.Name.StartsWith("MRU", StringComparison.OrdinalIgnoreCase))
                        {
                            orderedAttributes.Add(attribute);
                        }
                    }

                    if (orderedAttributes.Count > 0)
                    {
                        foreach (XmlAttribute attribute in orderedAttributes)
                        {
                            if (!String.IsNullOrEmpty(attribute.InnerText))
                            {
                                // Only the text before the first '?' is kept, so MRU1="P1?extra"
                                // yields P1.
                                string[] pieces = attribute.InnerText.Split(new char[] { '?' });
                                // The part after the three-letter prefix must parse as an integer.
                                // A name like MRUX throws FormatException, which the catch
                                // swallows, and the entries gathered so far are returned.
                                int index = Convert.ToInt32(attribute.Name.Substring(3), CultureInfo.InvariantCulture);

                                // Insert needs index-1 to be between 0 and Count. MRU1 then MRU2
                                // fill positions 0 and 1, but MRU3 arriving first on an empty list
                                // throws and ends the read early.
                                mruCollection.Insert(index - 1, pieces[0]);
                            }
                        }
                    }
                }
            }
            catch (Exception) { }

            return mruCollection;
        }

        //------------------------------------------------------------------------------------
        /// <summary>Reads the Registry.</summary>
        //------------------------------------------------------------------------------------
        public static string GetAcadRegKeyValueString(string hiveName, string keyName, string valueName)
        {
            // Builds hive\root, plus \keyName when one is given. A null or empty keyName reads
            // from the product root key itself.
            StringBuilder regKeyStr = new StringBuilder(hiveName);
            regKeyStr.Append("\\");
            regKeyStr.Append(AcadRegRoot);
            if ((keyName != null) && (keyName.Length > 0))
            {
                regKeyStr.Append("\\");
                regKeyStr.Append(keyName);
            }

            object value = Registry.GetValue(regKeyStr.ToString(), valueName, null);
            // Returns null when the key or value is missing, or when the value is not a string.
            return value as string;
        }

        private static string GetAcadRegRoot()
        {
            try
            {
                // Asks RegUtils again on every call; AcadRegRoot is the cached path. The two
                // RegUtils failures are rethrown as plain Exceptions that carry only a localized
                // message.
                return RegUtils.GetMachineProductRegRoot();
            }
            catch (RegUtils.RegUtilsProductRegRootEmptyOrNullException)
            {
                throw new System.Exception(Resources.ReportCreator.Msg_ProductRegRootEmptyOrNull);
            }
            catch (RegUtils.RegUtilsProductRegRootTruncatedException)
            {
                throw new System.Exception(Resources.ReportCreator.Msg_ProductRegRootTruncated);
            }
        }

        public static string GetAppRegRoot(string appName)
        {
            // Calls GetAcadRegRoot directly, so it queries RegUtils each time and can throw its
            // translated exceptions. The result has no hive prefix, for example <root>\AppName.
            StringBuilder regKeyStr = new StringBuilder(GetAcadRegRoot());
            regKeyStr.Append("\\");
            regKeyStr.Append(appName);

            return regKeyStr.ToString();
        }

        public static string GetHKLMAcadRegKeyValueString(string keyName, string valueName)
        {
            string valueStr = AutocadUtils.GetAcadRegKeyValueString("HKEY_LOCAL_MACHINE", keyName, valueName);
            // Missing and empty values are treated the same way, and the message includes keyName
            // and valueName.
            if (valueStr == null || valueStr.Length == 0)
                throw new Exception(String.Format(Resources.ReportCreator.Msg_RegValueStringEmptyOrNull, keyName, valueName));
            return valueStr;
        }

        public static string GetProjectNameVersionString(string version)
        {
            return PnPProjectUtils.GetProjectNameVersionString(version);
        }

        public static string AppLangAbbrev
        {
            get
            {
                if (null == m_appLangAbbrev)
                {
                    // A null keyName reads LangAbbrev straight from HKEY_LOCAL_MACHINE\<root>. If
                    // this throws, the field stays null, so the next access tries again.
                    m_appLangAbbrev = GetHKLMAcadRegKeyValueString(null, "LangAbbrev");
                }
                return m_appLangAbbrev;
            }
        }

        //------------------------------------------------------------------------------------
        /// <summary>Gets the AcadRegRoot.</summary>
        //------------------------------------------------------------------------------------
        private static string AcadRegRoot
        {
            get
            {
                // Filled on first use. A failed lookup leaves the field null, so a later access
                // tries again.
                if (null == m_acadRegRoot)
                {
                    m_acadRegRoot = GetAcadRegRoot();
                }
                return m_acadRegRoot;
            }
        }
    }
}
