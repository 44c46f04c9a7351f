/*
 * Loads the PCF writer settings for one iso type into static fields and answers the formatting
 * questions asked while PCF records are written: the header date, long descriptions from an LDS
 * formula, cutback elbow and custom fixed length pipe item codes and descriptions, bolt size and
 * operator alias mappings, annotation formats, existing status and vent/drain detection.
 * Initialize must run first with an iso type. Most getters then call EnsureInitialize, which
 * reloads that type whenever the manager or the loaded setting is null. All state is static, so
 * the whole process shares one iso type at a time. VentDrainDataTable puts selected parts into a
 * DataTable so that filter expressions from the iso configuration can be tested against them.
 */
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PartsRepository;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.PnP3dDataLinks;
using PartsRepo = Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.P3dProjectParts;
using PnPParts = Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.DataLinks.Interfaces;
using Autodesk.ProcessPower.PnP3dIsoDbx;
using System.Collections;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core.Service;
using static Autodesk.ProcessPower.ProjectManager.IsoVentDrainSortingAndFilteringMgd;
using System.Data;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// class to process PCF writer settings
    /// </summary>
    public class PnPIsoPCFWriterUtil
    {
        /// <summary>
        /// Decimal places kept when a cutback value is rounded before it is appended to a code or
        /// description, so 45.123456 becomes 45.1235.
        /// </summary>
        private const int ROUNDNUMBER = 4;
        #region private members
        /// <summary>
        /// Created anew on each Initialize call; EnsureInitialize treats null here as not loaded.
        /// </summary>
        private static PnPIsoSettingsManager m_settingManager = null;

        /// <summary>
        /// Settings loaded for m_isoType. It is null before Initialize or when loading failed, and
        /// most getters then return their built-in defaults.
        /// </summary>
        private static PnPIsoTypeSettings m_currentSetting = null;

        /// <summary>
        /// Last iso type passed to Initialize; EnsureInitialize reloads this type when the settings
        /// are missing.
        /// </summary>
        private static string m_isoType = string.Empty;

        /// <summary>
        /// LDS file path taken from the client settings; it is read only when LDS is enabled.
        /// </summary>
        private static string m_ldsFilePath = string.Empty;

        /// <summary>
        /// Set from the cutback data's SeparateLine flag only when that data is present, so
        /// otherwise it keeps the value from an earlier Initialize call.
        /// </summary>
        private static bool IsCutbackSpecial = false;

        /// <summary>
        /// Set from SeparateLineForCustomPipe only when fixed length pipe data is present;
        /// otherwise the earlier value stays.
        /// </summary>
        private static bool IsCustomFLPSpecial = false;

        /// <summary>
        /// Set from UseLDS only when LDS data is present. It gates GetConcatenationDescription and
        /// InitializeLdsStyle.
        /// </summary>
        private static bool IsLDSUsed = false;

        private static PnPIsoCutbackElbowsParameters m_cutbackElbowData = null;

        private static PnPIsoFixedLengthPipeParameters m_FLPData = null;

        private static PnPIsoLDSParameters m_ldsData = null;

        /// <summary>
        /// First style in the LDS file. It stays null when the path is empty, the file is missing
        /// or the file holds no styles.
        /// </summary>
        private static LongDescriptionStyle m_ldsStyle = null;

        /// <summary>
        /// Parts repository of the current piping project. InitializeProjectPartsRepository leaves
        /// it unchanged when any link in its lookup chain is missing.
        /// </summary>
        private static PartsRepo.PartsRepository m_projectRep = null;

        /// <summary>
        /// Bolt Size Mappings for Imperial to Metric
        /// </summary>
        private static Dictionary<string, string> m_boltSizeMappingsItoM = new Dictionary<string, string>();

        /// <summary>
        /// Bolt Size Mappings for Metric to Imperial
        /// </summary>
        private static Dictionary<string, string> m_boltSizeMappingsMtoI = new Dictionary<string, string>();

        /// <summary>
        /// Operator Alias Mappings
        /// </summary>
        private static Dictionary<string, string> m_operatorAliasMappings = new Dictionary<string, string>();
        #endregion

        #region public member methods

        /// <summary>
        /// Default constructor
        /// </summary>
        public PnPIsoPCFWriterUtil()
        {

        }

        /// <summary>
        /// Initializes the PCF writer settings for the given iso type
        /// </summary>
        /// <param name="isoType"></param>
        public static void Initialize(string isoType)
        {
            // Any exception is swallowed, leaving the fields as far as they got; callers then see
            // defaults through their own null checks.
            try
            {
                // Bolt and operator mappings are read first and do not depend on the iso type, so
                // they still load when LoadIsoSettings returns null.
                InitializeBoltSizeMappings();
                m_isoType = isoType;
                m_settingManager = new PnPIsoSettingsManager();
                m_currentSetting = m_settingManager.LoadIsoSettings(isoType);

                // Returning here does not clear the cutback, fixed length pipe or LDS data, so
                // values from a previous iso type remain in place.
                if (m_currentSetting == null)
                    return;

                PnPClientIsoSettings clientSettings = m_currentSetting.IsoClientSettings;
                if (clientSettings != null)
                {
                    m_cutbackElbowData = clientSettings.IsoCutbackElbows;
                    if (m_cutbackElbowData != null)
                        IsCutbackSpecial = m_cutbackElbowData.SeparateLine;

                    m_FLPData = clientSettings.IsoFixedLengthPipes;
                    if (m_FLPData != null)
                        IsCustomFLPSpecial = m_FLPData.SeparateLineForCustomPipe;

                    m_ldsData = clientSettings.IsoLDS;
                    // The path is fetched even when LDS is off, so it is ready if a later
                    // Initialize enables LDS.
                    m_ldsFilePath = clientSettings.GetPath(PnP3dIsoDbx.ConstantStrings.LDSFILE);
                    if (m_ldsData != null)
                    {
                        IsLDSUsed = m_ldsData.UseLDS;
                        // IsLDSUsed must be set before InitializeLdsStyle runs, because that
                        // method returns at once when the flag is false.
                        if (IsLDSUsed)
                        {
                            InitializeProjectPartsRepository();
                            InitializeLdsStyle();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// initialization the part database
        /// </summary>
        private static void InitializeProjectPartsRepository()
        {
            // Walks from the current project to its "Piping" part and on to its data links
            // manager. A null at any step ends the walk. Other methods call this on every use so
            // the repository follows the current project.
            PlantProject project = PlantApplication.CurrentProject;
            if (project == null)
                return;

            PipingProject pipingProject = project.ProjectParts["Piping"] as PipingProject;
            if (pipingProject == null)
                return;

            DataLinksManager3d dataLinksManager3d = pipingProject.DataLinksManager3d;
            if (dataLinksManager3d == null)
                return;

            m_projectRep = dataLinksManager3d.ProjectPartsRepository;
        }

        /// <summary>
        /// LDS initilization
        /// </summary>
        private static void InitializeLdsStyle()
        {
            if (!IsLDSUsed)
                return;

            // A missing path or file leaves m_ldsStyle as it was.
            if (string.IsNullOrEmpty(m_ldsFilePath) || !File.Exists(m_ldsFilePath))
                return;

            LongDescriptionStyles styles = LongDescriptionStyles.FromXmlFile(m_ldsFilePath);
            // Only the first style in the file is used.
            if (styles != null && styles.Count > 0)
                m_ldsStyle = styles[0];
        }

        /// <summary>
        /// This method is called to initialize BoltSizeMappings for Bolt size conversion between metric and imperial by reading from BoltSizeMappings.xml in Settings folder
        /// </summary>
        private static void InitializeBoltSizeMappings()
        {
            // The mapping file sits in the iso settings folder. With no path or no file, both the
            // bolt and operator dictionaries keep their previous contents.
            string path = PnPIsoFilePathsManager.GetIsoPath();
            if (string.IsNullOrEmpty(path))
                return;

            string boltSizeMappingsFilePath = Path.Combine(path, "BoltSizeMappings.xml");
            if (!File.Exists(boltSizeMappingsFilePath))
                return;

            try
            {
                // The file is loaded before the dictionaries are cleared, so a load failure keeps
                // the old mappings. A failure later in the loops leaves them partly filled.
                XElement root = XElement.Load(boltSizeMappingsFilePath);

                m_boltSizeMappingsItoM.Clear();
                m_boltSizeMappingsMtoI.Clear();
                XElement boltSizeMappingsElement = root.Element("BoltSizeMappings");
                if (boltSizeMappingsElement != null)
                {
                    // Descendants returns nested elements at every depth, and each one is read as
                    // a mapping. Its first attribute's value becomes the ItoM key and its last
                    // attribute's value the ItoM value; MtoI holds the reverse. For example,
                    // attributes a="A" b="MB" give ItoM["A"]="MB" and MtoI["MB"]="A". An element
                    // with no attributes throws, and the catch below ends reading.
                    foreach (XElement mappingElement in boltSizeMappingsElement.Descendants())
                    {
                        // On duplicate keys the first mapping read wins in each direction on its
                        // own.
                        if (!m_boltSizeMappingsItoM.ContainsKey(mappingElement.FirstAttribute.Value))
                        {
                            m_boltSizeMappingsItoM.Add(mappingElement.FirstAttribute.Value, mappingElement.LastAttribute.Value);
                        }
                        if (!m_boltSizeMappingsMtoI.ContainsKey(mappingElement.LastAttribute.Value))
                        {
                            m_boltSizeMappingsMtoI.Add(mappingElement.LastAttribute.Value, mappingElement.FirstAttribute.Value);
                        }
                    }
                }
                // Operator aliases are keyed by the first attribute's name rather than its value,
                // so an element with Up="N" maps "Up" to "N". Duplicate names keep the first
                // entry.
                m_operatorAliasMappings.Clear();
                XElement operatorAliasMappingsElement = root.Element("ValveOperatorDirectionAliasMappings");
                if (operatorAliasMappingsElement != null)
                {
                    foreach (XElement mappingElement in operatorAliasMappingsElement.Descendants())
                    {
                        if (!m_operatorAliasMappings.ContainsKey(mappingElement.FirstAttribute.Name.ToString()))
                        {
                            m_operatorAliasMappings.Add(mappingElement.FirstAttribute.Name.ToString(), mappingElement.FirstAttribute.Value);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Initializes the settings again for the last iso type if they are not loaded
        /// </summary>
        private static void EnsureInitialize()
        {
            // Nothing is reloaded before any Initialize call. While the settings keep failing to
            // load, every call retries Initialize, which also re-reads the bolt mapping file.
            if(!string.IsNullOrEmpty(m_isoType))
            {
                if (m_settingManager == null || m_currentSetting == null)
                    Initialize(m_isoType);
            }
        }
        #endregion public member methods

        #region About 5 required records - HEADER
        /// <summary>
        /// Method to get The PCF SETTINGS
        /// </summary>
        /// <returns>Returns the Date Output</returns>
        public static string GetDateOutput()
        {
            EnsureInitialize();
            // Uses local time. In the default pattern, "/" is the current culture's date
            // separator, as with every "/" pattern below.
            DateTime todayDate = DateTime.Now;
            string dateString = todayDate.ToString("dd/MM/yyyy");
            string date = "DATE-DMY " + dateString;

            // With no client settings the default day/month/year text is returned.
            if(m_currentSetting == null || m_currentSetting.IsoClientSettings == null)
                return date;

            PnPClientIsoSettings.DateStyle dateFormat = m_currentSetting.IsoClientSettings.DateFormat;

            bool fourDigitYear = m_currentSetting.IsoClientSettings.UseFourDigitYearFormat;

            // Every style keeps the "DATE-DMY" prefix even when the order is month first. Styles
            // not tested here keep the default text.
            if (dateFormat == PnPClientIsoSettings.DateStyle.DDMONYY)
            {
                // Casting the month number 1–12 to DateMonthBritish and calling ToString gives the
                // three-letter name, so March gives "MAR" and the output reads like "DATE-DMY 05
                // MAR 24".
                string month = ((DateMonthBritish)todayDate.Month).ToString();
                if (!fourDigitYear)
                    date = "DATE-DMY " + todayDate.ToString("dd") + " " + month + " " + todayDate.ToString("yy");
                else
                    date = "DATE-DMY " + todayDate.ToString("dd") + " " + month + " " + todayDate.ToString("yyyy");
            }
            else if (dateFormat == PnPClientIsoSettings.DateStyle.MMDDYY)
            {
                if (!fourDigitYear)
                {
                    dateString = todayDate.ToString("MM/dd/yy");
                    date = "DATE-DMY " + dateString;
                }
                else
                {
                    dateString = todayDate.ToString("MM/dd/yyyy");
                    date = "DATE-DMY " + dateString;
                }
            }
            else if (dateFormat == PnPClientIsoSettings.DateStyle.DDMMYY)
            {
                if (!fourDigitYear)
                {
                    dateString = todayDate.ToString("dd/MM/yy");
                    date = "DATE-DMY " + dateString;
                }
                else
                {
                    dateString = todayDate.ToString("dd/MM/yyyy");
                    date = "DATE-DMY " + dateString;
                }
            }
            else if (dateFormat == PnPClientIsoSettings.DateStyle.DD_MON_YY)
            {
                // Same month names as DDMONYY, but joined with hyphens, as in "05-MAR-2024" when
                // the four-digit year is on.
                string month = ((DateMonthBritish)todayDate.Month).ToString();
                if (fourDigitYear)
                    dateString = todayDate.ToString("dd") + "-" + month + "-" + todayDate.ToString("yyyy");
                else
                    dateString = todayDate.ToString("dd") + "-" + month + "-" + todayDate.ToString("yy");
                date = "DATE-DMY " + dateString;
            }
            return date;
        }

        /// <summary>
        /// To get part long description.
        /// </summary>
        /// <param name="partId"></param>
        /// <returns></returns>
        public static string GetConcatenationDescription(int partId)
        {
            EnsureInitialize();
            // The repository is refreshed on each call, in addition to whatever Initialize loaded.
            InitializeProjectPartsRepository();
            string strValue = string.Empty;
            // Part ids below 1 are treated as no part and give an empty string.
            if (partId < 1)
                return strValue;

            if (!IsLDSUsed)
                return strValue;

            // Both the LDS style and the repository are needed. Either one missing gives an empty
            // string, as does LDS being off.
            if (m_ldsStyle == null || m_projectRep == null)
                return strValue;

            try
            {
                // get the part
                PartsRepo.Part part = m_projectRep.FindPart(partId);
                if (part != null)
                {
                    // The formula is chosen by the part's type within the style. With no matching
                    // formula the result stays empty.
                    LongDescriptionFormula formula = m_ldsStyle.FindFormulaForPartType(m_projectRep, part.PartType);
                    if (formula != null)
                    {
                        strValue = formula.Execute(part);
                    }
                }
            }
            catch (Exception)
            {
                // A failure in lookup or in formula execution yields an empty description instead
                // of an exception.
                return string.Empty;
            }

            return strValue;
        }

        #endregion

        #region About Special handling of cutback elbows, fixed length pipes & LDS - ITEM DESCRIPTION
        /// <summary>
        /// Gets the item code with appended but not limited to cut back elbows.
        /// </summary>
        /// <param name="originalStr">original item code</param>
        /// <param name="value">real value to be appended to end of the string</param>
        /// <returns></returns>
        public static string GetCutbackElbowItemCode(string originalStr, double value)
        {
            EnsureInitialize();
            // The code is unchanged unless cutback elbows are set to go on a separate line.
            if (!IsCutbackSpecial || m_cutbackElbowData == null)
                return originalStr;

            // Rounded to four places and appended after a hyphen using current-culture number
            // text, so "EL" with 30.00004 gives "EL-30".
            value = Math.Round(value, ROUNDNUMBER);
            return originalStr + "-" + value;
        }

        /// <summary>
        /// Gets the item description with appended but not limited to cut back elbows
        /// </summary>
        /// <param name="originalStr">original item description</param>
        /// <param name="value">real value to be appended to end of the string</param>
        /// <returns></returns>
        public static string GetCutbackElbowDescription(string originalStr, double value)
        {
            EnsureInitialize();
            // Needs the separate-line flag, cutback data and a non-empty description template;
            // otherwise the original text comes back.
            if (!IsCutbackSpecial || m_cutbackElbowData == null || string.IsNullOrEmpty(m_cutbackElbowData.Description))
                return originalStr;

            value = Math.Round(value, ROUNDNUMBER);
            string desString = string.Empty;
            // The "<cutbackangle>" token is replaced by the rounded value. A template without the
            // token is used as written, through the fallback below.
            if (m_cutbackElbowData.Description.Contains("<cutbackangle>"))
                desString = m_cutbackElbowData.Description.Replace("<cutbackangle>", value.ToString());

            if (string.IsNullOrEmpty(desString))
                desString = m_cutbackElbowData.Description;

            // Keep the original description
            if (m_cutbackElbowData.Format == PnP3dIsoDbx.DescriptionFormat.NONE)
                return originalStr;

            // Prepend the special description
            if (m_cutbackElbowData.Format == PnP3dIsoDbx.DescriptionFormat.PREPEND)
                return desString + originalStr;

            // Append the special description
            if (m_cutbackElbowData.Format == PnP3dIsoDbx.DescriptionFormat.APPEND)
                return originalStr + desString;

            return originalStr;
        }

        /// <summary>
        /// Gets the item code with appended but not limited to fixed length pipes.
        /// </summary>
        /// <param name="originalStr">original item code</param>
        /// <param name="value">real value to be appended to end of the string</param>
        /// <returns></returns>
        public static string GetCustomFLPItemCode(string originalStr, string value)
        {
            EnsureInitialize();
            // The value is appended after a hyphen as given, without rounding, unlike the cutback
            // variant.
            if (!IsCustomFLPSpecial || m_FLPData == null)
                return originalStr;

            return originalStr + "-" + value;
        }

        /// <summary>
        /// Gets the item description with appended but not limited to fixed length pipes
        /// </summary>
        /// <param name="originalStr">original item description</param>
        /// <param name="value">real value to be appended to end of the string</param>
        /// <returns></returns>
        public static string GetCustomFLPDescription(string originalStr, string value)
        {
            EnsureInitialize();
            // Needs the custom pipe separate-line flag and a non-empty custom pipe template.
            if (!IsCustomFLPSpecial || m_FLPData == null || string.IsNullOrEmpty(m_FLPData.CustomPipeDescription))
                return originalStr;

            string desString = m_FLPData.CustomPipeDescription;

            // "<cutlength>" is replaced by the value text. A template without the token is used
            // unchanged.
            if (desString.Contains("<cutlength>"))
                desString = desString.Replace("<cutlength>", value);

            // Prepend the special description
            if (m_FLPData.CustomPipeFormat == PnP3dIsoDbx.DescriptionFormat.PREPEND)
                return desString + originalStr;

            // Append the special description
            if (m_FLPData.CustomPipeFormat == PnP3dIsoDbx.DescriptionFormat.APPEND)
                return originalStr + desString;

            // Formats other than PREPEND and APPEND, NONE included, keep the original description.
            return originalStr;
        }
        #endregion

        #region "About Revision - REVISION DATE"

        /// <summary>
        /// Return the IsoCommon Revision number, or the default one.
        /// </summary>
        /// <returns></returns>
        public static string GetRevision()
        {
            // Read from the user's context settings and not from the loaded iso settings, so no
            // initialization is needed.
            if (IsoUserSettings.ContextDependentSettings != null && !string.IsNullOrEmpty(IsoUserSettings.ContextDependentSettings.RevisionNumber))
            {
                return IsoUserSettings.ContextDependentSettings.RevisionNumber;
            }

            // "0" is returned when there are no context settings or the revision number is empty.
            return "0";
        }

        #endregion

        #region "About Bolt Size Mapping between Imperial and Metric"

        /// <summary>
        /// This method returns the matching Bolt Size value for the input string, that is given as input based on the 
        /// mappings from the XML file.
        /// </summary>
        /// <param name="inValue"></param>
        /// <returns>Returns a string output based on the mappings from the xml file</returns>
        public static string GetBoltSizeMapValueItoM(double inValue)
        {
            // The key is the number's default current-culture text, so it must match the attribute
            // text exactly; 0.5 looks up "0.5". Because there is no EnsureInitialize here, the
            // lookup is empty until Initialize has run.
            string resultStr = string.Empty;
            if (m_boltSizeMappingsItoM.TryGetValue(inValue.ToString(), out resultStr) && !string.IsNullOrEmpty(resultStr))
            {
                // A leading "M" on the mapped value is dropped, so a mapped "M12" returns "12".
                if (resultStr[0] == 'M')
                    resultStr = resultStr.Substring(1);

                return resultStr;
            }

            // An unmapped size, or one mapped to an empty string, comes back as the number's own
            // text.
            return inValue.ToString();
        }

        /// <summary>
        /// This method returns the matching Bolt Size value for the input string, that is given as input based on the 
        /// mappings from the XML file.
        /// </summary>
        /// <param name="inValue"></param>
        /// <returns>Returns a string output based on the mappings from the xml file</returns>
        public static string GetBoltSizeMapValueMtoI(string inValue)
        {
            string resultStr = string.Empty;
            // Looks up the exact text. An unmapped value, or one mapped to an empty string, is
            // returned unchanged.
            if (m_boltSizeMappingsMtoI.TryGetValue(inValue.ToString(), out resultStr) && !string.IsNullOrEmpty(resultStr))
            {
                return resultStr;
            }

            return inValue.ToString();
        }

        #endregion

        #region "About Operator Alias Mappings"

        /// <summary>
        /// This method returns the matching Operator Direction Alias from the input Attribute name.
        /// </summary>
        /// <param name="attributeName"></param>
        /// <returns>Returns a string containing the mapped Operator Direction</returns>
        public static string GetOperatorAlias(string attributeName)
        {
            string resultStr = string.Empty;
            // Returns the alias read from the file for this attribute name, or the name itself
            // when there is none or the alias is empty.
            if (m_operatorAliasMappings.TryGetValue(attributeName, out resultStr) && !string.IsNullOrEmpty(resultStr))
            {
                return resultStr;
            }

            return attributeName;
        }

        #endregion

        #region About iso setting - IGNORE ISO ANNOTATIONS
        /// <summary>
        /// Method to get if ignore iso annotation
        /// </summary>
        /// <returns></returns>
        public static bool IsAnnotationIgnored()
        {
            // This and the next two flags come from the user's context settings and are false when
            // none exist.
            return IsoUserSettings.ContextDependentSettings != null ? IsoUserSettings.ContextDependentSettings.IgnoreIsoAnnotations : false;
        }
        #endregion

        #region About iso setting - IGNORE BREAK POINTS IN MODEL
        /// <summary>
        /// Method to get if ignore break points in model
        /// </summary>
        /// <returns></returns>
        public static bool IsBreakPointsIgnored()
        {
            return IsoUserSettings.ContextDependentSettings != null ? IsoUserSettings.ContextDependentSettings.IgnoreBreakPointsInModel : false;
        }
        #endregion

        #region About iso setting - REVERSED
        /// <summary>
        /// Method to get if reversed
        /// </summary>
        /// <returns></returns>
        public static bool IsReversed()
        {
            return IsoUserSettings.ContextDependentSettings != null ? IsoUserSettings.ContextDependentSettings.ReverseStartEnd : false;
        }
        #endregion

        #region About iso setting - DISPLAY SUPPORT
        /// <summary>
        /// Method to get if display support
        /// </summary>
        /// <returns></returns>
        public static bool IsSupportDisplayed()
        {
            // Supports are shown by default when no settings are loaded.
            EnsureInitialize();
            if (m_currentSetting == null || m_currentSetting.IsoClientSettings == null)
                return true;

            return m_currentSetting.IsoClientSettings.DisplaySupport;
        }
        #endregion

        #region About the setting - USE SINGLE SCH COLUMN
        /// <summary>
        /// Method to get if using one & two schedule parameters
        /// </summary>
        /// <returns>Returns if it is for using one schedule parameter or two</returns>
        public static bool UseSingleSCHColumn()
        {
            // A single schedule column is assumed when settings or BOM columns are missing.
            EnsureInitialize();
            if (m_currentSetting == null || m_currentSetting.IsoClientSettings == null || m_currentSetting.IsoClientSettings.IsoBOMColumns == null)
                return true;

            return m_currentSetting.IsoClientSettings.IsoBOMColumns.UseSingleSCHColumn;
        }
        #endregion

        #region About annotation - CONTINUATION ON PIPE LINES, LINE NO. TAG
        /// <summary>
        /// Method to Get Connected Annotation Text
        /// </summary>
        /// <param name="bPipe">bPipe specifies if the part is a pipe type or not</param>
        /// <param name="strAnnotationFormat">string of the annotation format</param>
        /// <returns>Returns array list of connection texts</returns>
        public static ArrayList GetConnectedAnnotation(bool bPipe, ref string strAnnotationFormat)
        {
            // With no settings the list is empty and strAnnotationFormat keeps the caller's value.
            ArrayList resultList = new ArrayList();
            EnsureInitialize();
            if (m_currentSetting == null || m_currentSetting.IsoClientSettings == null)
                return resultList;

            StringCollection texts = null;
            string format = string.Empty;

            ClientIsoSettingsInteractor interactor = new ClientIsoSettingsInteractor(m_currentSetting.IsoClientSettings);
            // bPipe picks between the continuation-on-pipe-lines text set and the
            // connected-equipment-nozzles text set.
            if (bPipe)
            {
                interactor.FetchConnectionText(IsoSettingsInteractor.ShowCoordinatesUI.ContinuationOnPipeLines, ref texts, ref format);
            }
            else
            {
                interactor.FetchConnectionText(IsoSettingsInteractor.ShowCoordinatesUI.ConnectedEquimentNozzles, ref texts, ref format);
            }

            if (texts != null)
            {
                foreach (string text in texts)
                {
                    resultList.Add(text);
                }
            }

            // Finds the numbered placeholders such as "{0}" in the order they appear.
            MatchCollection matches = Regex.Matches(format, @"({)(\d+)(})");

            // The literal text between placeholders, with empty pieces removed. Each piece is
            // wrapped as \#text\# below.
            IEnumerable<string> subFormats = Regex.Split(format, @"{\d+}").Where(c => !string.IsNullOrEmpty(c));
            Queue<string> queue = new Queue<string>();
            foreach (string subFormat in subFormats)
            {
                queue.Enqueue(string.Format(@"\#{0}\#", subFormat));
            }

            string resultStr = string.Empty;
            // Rebuilds the format by putting each placeholder before the next literal in the
            // queue. "L{0}-{1}" becomes "{0}\#L\#{1}\#-\#", so a leading literal moves after the
            // first placeholder. Extra literals are dropped, and a format with no placeholders
            // gives an empty string.
            foreach (Match match in matches)
            {
                string str = queue.Count > 0 ? queue.Dequeue() : string.Empty;
                resultStr = resultStr + match.Value + str;
            }

            strAnnotationFormat = resultStr;

            return resultList;
        }
        #endregion

        #region About BOM Structure Style - DESCRIPTION TYPE
        /// <summary>
        /// Utility To Get The Long Description Field
        /// </summary>
        /// <returns>Returns the Long DEscription Field</returns>
        public static string GetLongDescPropName()
        {
            // "PartFamilyLongDesc" is the default name when settings are missing or the type is
            // neither recognized value.
            EnsureInitialize();
            if (m_currentSetting == null || m_currentSetting.IsoClientSettings == null || m_currentSetting.IsoClientSettings.IsoBOMDescriptions == null)
                return "PartFamilyLongDesc";

            if (m_currentSetting.IsoClientSettings.IsoBOMDescriptions.DescriptionType
                == BOMLongDescriptionType.PartFamilyLongDesc)
                return "PartFamilyLongDesc";
            else if (m_currentSetting.IsoClientSettings.IsoBOMDescriptions.DescriptionType
                == BOMLongDescriptionType.PartSizeLongDesc)
                return "PartSizeLongDesc";

            return "PartFamilyLongDesc";
        }
        #endregion

        #region About port status - CUSTOM EXISTING STATUS
        /// <summary>
        /// Get if status is existing
        /// </summary>
        /// <param name="strStatus"></param>
        /// <returns></returns>
        public static bool IsExistingStatus(string strStatus)
        {
            // Specify whether an existing component pipes should be treated as new components
            // The default status is "Existing"
            bool bIsExisting = false;

            // A null or empty status is never existing.
            if (string.IsNullOrEmpty(strStatus))
                return bIsExisting;

            // The literal "Existing" matches case-sensitively and is checked before any settings
            // are loaded, so it works even without initialization.
            if (string.Compare(strStatus, "Existing", StringComparison.Ordinal) == 0)
                return true;

            EnsureInitialize();
            if (m_currentSetting == null || m_currentSetting.IsoClientSettings == null)
                return bIsExisting;

            // Otherwise the status must equal the configured custom existing status exactly, using
            // an ordinal, case-sensitive comparison.
            string strExistingStatus = m_currentSetting.IsoClientSettings.CustomExistingStatus;
            if (string.IsNullOrEmpty(strExistingStatus))
                return bIsExisting;

            if (string.Compare(strStatus, strExistingStatus, StringComparison.Ordinal) == 0)
                return true;

            return bIsExisting;
        }
        #endregion

        /// <summary>
        /// Returns the threshold from the first IsoFieldFilter named "SmallBorePiping", parsing its
        /// first field with the current culture. No EnsureInitialize is done here. A null anywhere
        /// in the chain or text that does not parse gives 0.
        /// </summary>
        public static double GetSmallBorePipingSize()
        {
            if (double.TryParse(m_currentSetting?.IsoConfigSettings?.Filters?.Where(c => c.Name == "SmallBorePiping").OfType<IsoFieldFilter>().FirstOrDefault()?.Fields.FirstOrDefault(), out double pipeSizeThreshold))
                return pipeSizeThreshold;
            else
                return 0;//default threshold size
        }

        /// <summary>
        /// Determine whether a vent or grain drain branch is present in the selected items
        /// </summary>
        /// <param name="partId"></param>
        /// <returns></returns>
        public static bool IsVentOrGrainBranch(List<long> partId)
        {
            // Any exception, including one from a null repository or null settings, ends in the
            // false result at the bottom.
            try
            {
                InitializeProjectPartsRepository();
                // Ids are cast to int and unknown parts are skipped. The query is lazy, so each
                // Count below and the table constructor run FindPart again over the ids.
                var parts = partId.Select(c => m_projectRep.FindPart((int)c)).Where(c => c != null);

                var ventDrain = new VentDrainDataTable(parts);
                // The theme is found by name and must implement IIsoVentAndDrainConfig; otherwise
                // the method returns false.
                var theme = m_currentSetting.IsoConfigSettings.Themes.FirstOrDefault(c => c.Name == "Vent/Drain Piping") as IIsoVentAndDrainConfig;
                if (theme != null)
                {
                    // Pipes are counted by a case-insensitive match on the "Pipe" part type.
                    int numPipe = parts.Count(c => string.Compare(c.PartType, "Pipe", StringComparison.OrdinalIgnoreCase) == 0);
                    // Parts whose type is not P3dConnector, EndConnection, Pipe, Bolt or Gasket
                    // are counted as components.
                    int numComp = parts.Count(c => string.Compare(c.PartType, "P3dConnector", StringComparison.OrdinalIgnoreCase) != 0 &&
                                                    string.Compare(c.PartType, "EndConnection", StringComparison.OrdinalIgnoreCase) != 0 &&
                                                    string.Compare(c.PartType, "Pipe", StringComparison.OrdinalIgnoreCase) != 0 &&
                                                    string.Compare(c.PartType, "Bolt", StringComparison.OrdinalIgnoreCase) != 0 &&
                                                    string.Compare(c.PartType, "Gasket", StringComparison.OrdinalIgnoreCase) != 0);

                    

                    // A selection with more pipes or components than the theme allows is not a
                    // vent or drain branch.
                    if (numPipe > theme.MaxPipeCount || numComp > theme.MaxComponentCount)
                        return false;

                    var filters = m_currentSetting.IsoConfigSettings.Filters;
                    // Each rule's filter name is resolved to its expression text. A missing filter
                    // or empty text skips that rule. The starts-with rule passes when at least one
                    // part row matches.
                    string filterText = filters.FirstOrDefault(c => c.Name == theme.StartsWith.Filter)?.Filter ?? string.Empty;
                    if (!string.IsNullOrEmpty(filterText) && ventDrain.Filter(filterText).Count() == 0)
                        return false;

                    filterText = filters.FirstOrDefault(c => c.Name == theme.DoesNotContain.Filter)?.Filter ?? string.Empty;
                    // The does-not-contain rule fails when any part row matches its expression.
                    if (!string.IsNullOrEmpty(filterText) && ventDrain.Filter(filterText).Count() != 0)
                        return false;

                    filterText = filters.FirstOrDefault(c => c.Name == theme.Contains.Filter)?.Filter ?? string.Empty;
                    // The contains rule needs at least one matching row.
                    if (!string.IsNullOrEmpty(filterText) && ventDrain.Filter(filterText).Count() == 0)
                        return false;

                    return true;
                }
            }
            catch
            {
                // Return false
            }
            return false;
        }

        /// <summary>
        /// Values 1–12 line up with DateTime.Month, so a month number can be cast straight to its
        /// three-letter name.
        /// </summary>
        public enum DateMonthBritish
        {
            JAN = 1,
            FEB = 2,
            MAR = 3,
            APR = 4,
            MAY = 5,
            JUN = 6,
            JUL = 7,
            AUG = 8,
            SEP = 9,
            OCT = 10,
            NOV = 11,
            DEC = 12
        }
    }

    /// <summary>
    /// Puts a set of parts into a DataTable so that DataView row-filter expressions from the iso
    /// configuration can select part ids. Each view is cached by its filter text.
    /// </summary>
    internal class VentDrainDataTable
    {
        IEnumerable<Autodesk.ProcessPower.PartsRepository.Part> _parts;
        DataTable _table;
        /// <summary>
        /// Views keyed by filter text, so repeated expressions reuse the view built the first time.
        /// </summary>
        SortedList<string, DataView> _dataViews;
        public VentDrainDataTable(IEnumerable<Autodesk.ProcessPower.PartsRepository.Part> parts)
        {
            _parts = parts;
            _dataViews = new SortedList<string, DataView>();
            BuildTable();
        }

        private void BuildTable()
        {
            // The schema declares many columns, but only Id, Type and ConnectionSize are filled.
            // The rest stay DBNull, so filter terms on them compare against null.
            _table = new DataTable("temp");
            _table.Columns.Add(DataService.Id, typeof(long));
            _table.Columns.Add(DataService.Code, typeof(string));
            _table.Columns.Add(DataService.Type, typeof(string));
            _table.Columns.Add(DataService.Size, typeof(string));
            _table.Columns.Add(DataService.ConnectionSize, typeof(double));
            _table.Columns.Add(DataService.Length, typeof(double));
            _table.Columns.Add(DataService.Quantity, typeof(double));
            _table.Columns.Add(DataService.MeasurementColumnNames, typeof(string[]));
            _table.Columns.Add(DataService.Exists, typeof(bool));
            _table.Columns.Add(DataService.Offset, typeof(string));
            _table.Columns.Add(DataService.Scheme, typeof(string));
            _table.Columns.Add(DataService.HasInsulation, typeof(string));
            _table.Columns.Add(DataService.SymbolName, typeof(string));
            _table.Columns.Add(DataService.NonReporting, typeof(bool));

            foreach (var part in _parts)
            {
                // Ports are listed once per part so the count and the maximum below read the same
                // sequence.
                var ports = part.Ports.ToList();
                var row = _table.NewRow();
                row[DataService.Id] = part.PartId;
                row[DataService.Type] = part.PartType;
                // Connection size is the largest nominal diameter among the part's ports, so ports
                // of 2 and 4 give 4. A part with no ports gets 0.0.
                row[DataService.ConnectionSize] = ports.Count > 0 ? ports.Max(c => c.NominalDiameter.Value) : 0.0;
                _table.Rows.Add(row);
            }
        }

        public IEnumerable<long> Filter(string filter)
        {
            DataView view;

            if (_dataViews.ContainsKey(filter))
            {
                view = _dataViews[filter];
            }
            else
            {
                // An invalid expression throws here, before the view is added, so bad text is
                // never cached. Rows are sorted by Id.
                view = new DataView(_table, filter, DataService.Id, DataViewRowState.CurrentRows);
                _dataViews.Add(filter, view);
            }

            //check that the unique ids are present
            HashSet<long> ids = new HashSet<long>();
            // Collecting ids into a set collapses duplicate rows to one id each.
            for (int n = 0; n < view.Count; n++)
            {
                DataRowView row = view[n];
                ids.Add((long)row[DataService.Id]);
            }

            return ids.ToList();
        }
    }
}
