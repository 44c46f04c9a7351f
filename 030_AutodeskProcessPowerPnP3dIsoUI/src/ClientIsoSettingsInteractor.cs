/*
 * Wraps one PnPClientIsoSettings object so UI code can read and edit iso client settings without
 * its own null checks. When the wrapped reference is null, getters return a fixed default and
 * setters do nothing. Path properties convert between the stored form and the form shown to users
 * through PnPIsoFilePathsManager, keyed by the settings' IsoStyleName. Nested parameter groups are
 * created on first write, and reading a missing group returns a default. Connection-text methods
 * find, add, update and expand ConnectionText entries, matching them by show-coordinates name
 * without regard to case.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.PnP3dIsoDbx;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// The settings reference can be null or can be replaced through IsoClientSettings, so every
    /// member checks it again on each call.
    /// </summary>
    public class ClientIsoSettingsInteractor
    {

        /// <summary>
        /// The argument may be null; the instance then acts as an empty settings source until
        /// IsoClientSettings is assigned.
        /// </summary>
        public ClientIsoSettingsInteractor(PnPClientIsoSettings isoclientSettings)
        {
            m_isoClientSettings = isoclientSettings;
        }

        /// <summary>
        /// No member caches anything from the settings object, so assigning a new one here
        /// retargets every other member at once.
        /// </summary>
        public PnPClientIsoSettings IsoClientSettings
        {
            get { return m_isoClientSettings; }
            set { m_isoClientSettings = value; }
        }

        /// <summary>
        /// The getter resolves the stored StyleFilesDirectory through GetFullFilePath for the
        /// current style. The setter stores what GetRelativePathIfAvailable returns, so the stored
        /// string and the returned string can differ.
        /// </summary>
        public string StyleFilesDirectory
        {
            get
            {
                if (m_isoClientSettings == null)
                    return String.Empty;
                return PnPIsoFilePathsManager.GetFullFilePath(m_isoClientSettings.IsoStyleName, m_isoClientSettings.StyleFilesDirectory);
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                m_isoClientSettings.StyleFilesDirectory = PnPIsoFilePathsManager.GetRelativePathIfAvailable(m_isoClientSettings.IsoStyleName, value);
            }
        }

        /// <summary>
        /// Uses the same stored-to-shown conversion as StyleFilesDirectory, applied to the
        /// production output folder.
        /// </summary>
        public string ProdOutputDirectory
        {
            get
            {
                if (m_isoClientSettings == null)
                    return String.Empty;
                return PnPIsoFilePathsManager.GetFullFilePath(m_isoClientSettings.IsoStyleName, m_isoClientSettings.ProdOutputDirectory);
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                m_isoClientSettings.ProdOutputDirectory = PnPIsoFilePathsManager.GetRelativePathIfAvailable(m_isoClientSettings.IsoStyleName, value);
            }
        }

        /// <summary>
        /// Uses the same conversion as the other output folders, applied to the quick output
        /// folder.
        /// </summary>
        public string QuickOutputDirectory
        {
            get
            {
                if (m_isoClientSettings == null)
                    return String.Empty;
                return PnPIsoFilePathsManager.GetFullFilePath(m_isoClientSettings.IsoStyleName, m_isoClientSettings.QuickOutputDirectory);
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                m_isoClientSettings.QuickOutputDirectory = PnPIsoFilePathsManager.GetRelativePathIfAvailable(m_isoClientSettings.IsoStyleName, value);
            }
        }

        /// <summary>
        /// Uses a different resolver pair from the directory properties: GetAbsolutePathFromStyle
        /// when reading and GetRelativeDirectoryPath when writing.
        /// </summary>
        public string SamplePCFPath
        {
            get
            {
                if (m_isoClientSettings == null)
                    return String.Empty;
                return PnPIsoFilePathsManager.GetAbsolutePathFromStyle(m_isoClientSettings.IsoStyleName, m_isoClientSettings.IsoSamplePcfPath);
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                m_isoClientSettings.IsoSamplePcfPath = PnPIsoFilePathsManager.GetRelativeDirectoryPath(m_isoClientSettings.IsoStyleName, value);
            }
        }

        /// <summary>
        /// Read-only view of PCFsOutputDirectory, resolved through GetFullFilePath; nothing here
        /// writes it.
        /// </summary>
        public string PCFsStorageLocation
        {
            get
            {
                if (m_isoClientSettings == null)
                    return String.Empty;
                return PnPIsoFilePathsManager.GetFullFilePath(m_isoClientSettings.IsoStyleName, m_isoClientSettings.PCFsOutputDirectory);
            }
        }

        /// <summary>
        /// Appends a Drawings folder to the resolved ProdOutputDirectory with Path.Combine.
        /// </summary>
        public string ProdIsoDrawingsDirectory
        {
            get
            {
                // Without this check the result would be the bare "Drawings", because
                // ProdOutputDirectory returns an empty string when there are no settings.
                if (m_isoClientSettings == null)
                    return String.Empty;
                return Path.Combine(ProdOutputDirectory, @$"Drawings");
            }
        }
        
        /// <summary>
        /// Quick-output counterpart of ProdIsoDrawingsDirectory, with the same empty result when
        /// there are no settings.
        /// </summary>
        public string QuickIsoDrawingsDirectory
        {
            get
            {
                if (m_isoClientSettings == null)
                    return String.Empty;
                return Path.Combine(QuickOutputDirectory, @$"Drawings");
            }
        }

        public string CustomExistingStatus
        {
            get
            {
                if (m_isoClientSettings == null)
                    return String.Empty;
                return m_isoClientSettings.CustomExistingStatus;
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                m_isoClientSettings.CustomExistingStatus = value;
            }
        }

        /// <summary>
        /// Year is the reported format when no settings object is held.
        /// </summary>
        public PnPClientIsoSettings.DateStyle DateFormat
        {
            get
            {
                if (m_isoClientSettings == null)
                    return PnPClientIsoSettings.DateStyle.Year;
                return m_isoClientSettings.DateFormat;
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                m_isoClientSettings.DateFormat = value;
            }
        }

        public bool UseFourDigitYearFormat
        {
            get
            {
                if (m_isoClientSettings == null)
                    return false;
                return m_isoClientSettings.UseFourDigitYearFormat;
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                m_isoClientSettings.UseFourDigitYearFormat = value;
            }
        }

        /// <summary>
        /// Returns false when either the settings object or its IsoLDS group is missing. Writing
        /// creates the group first so the flag has somewhere to be stored.
        /// </summary>
        public bool UseLDSFile
        {
            get
            {
                if (m_isoClientSettings == null || m_isoClientSettings.IsoLDS == null)
                    return false;
                return m_isoClientSettings.IsoLDS.UseLDS;
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                if (m_isoClientSettings.IsoLDS == null)
                {
                    m_isoClientSettings.IsoLDS = new PnPIsoLDSParameters();
                }
                m_isoClientSettings.IsoLDS.UseLDS = value;
            }
        }

        /// <summary>
        /// Stores the LDS path in the settings' path table under ConstantStrings.LDSFILE and
        /// converts it to and from the style-relative form. Returns null when there are no
        /// settings.
        /// </summary>
        public string LDSFilePath
        {
            get
            {
                if (m_isoClientSettings == null)
                    return null;

                string path = m_isoClientSettings.GetPath(ConstantStrings.LDSFILE);
                // If resolution throws, the exception is discarded and the stored value is
                // returned unresolved.
                try
                {
                    path = PnPIsoFilePathsManager.GetAbsolutePathFromStyle(m_isoClientSettings.IsoStyleName, path);
                }
                catch
                { }
                return path;
            }
            set 
            {
                if (m_isoClientSettings == null)
                    return;
                string path = PnPIsoFilePathsManager.GetRelativeDirectoryPath(m_isoClientSettings.IsoStyleName, value);
                m_isoClientSettings.AddPath(ConstantStrings.LDSFILE, path);
            }
        }

        /// <summary>
        /// Counterpart of LDSFilePath for the LDTFILE key. Resolution here is not wrapped, so an
        /// exception from GetAbsolutePathFromStyle reaches the caller.
        /// </summary>
        public string LDTFilePath
        {
            get
            {
                if (m_isoClientSettings == null)
                    return null;

                string path = m_isoClientSettings.GetPath(ConstantStrings.LDTFILE);
                path = PnPIsoFilePathsManager.GetAbsolutePathFromStyle(m_isoClientSettings.IsoStyleName, path);
                
                return path;
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                string path = PnPIsoFilePathsManager.GetRelativeDirectoryPath(m_isoClientSettings.IsoStyleName, value);
                m_isoClientSettings.AddPath(ConstantStrings.LDTFILE, path);
            }
        }
        
        /// <summary>
        /// The three cutback-elbow properties share one PnPIsoCutbackElbowsParameters group created
        /// on first write. Reading a missing group gives false, B31Description and null
        /// respectively.
        /// </summary>
        public bool CutbackElbowSeparateLine
        {
            get
            {
                if (m_isoClientSettings == null)
                    return false;
                PnPIsoCutbackElbowsParameters cutbackParams = m_isoClientSettings.IsoCutbackElbows;
                if (cutbackParams == null)
                    return false;
                return cutbackParams.SeparateLine;
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                if (m_isoClientSettings.IsoCutbackElbows == null)
                {
                    // Once this creates the group, later reads of the other two cutback fields
                    // return the new object's own values instead of the getters' fallback values.
                    m_isoClientSettings.IsoCutbackElbows = new PnPIsoCutbackElbowsParameters();
                }
                m_isoClientSettings.IsoCutbackElbows.SeparateLine = value;
            }
        }

        public DescriptionFormat CutbackElbowFormat
        {
            get
            {
                if (m_isoClientSettings == null)
                    return DescriptionFormat.B31Description;
                PnPIsoCutbackElbowsParameters cutbackParams = m_isoClientSettings.IsoCutbackElbows;
                if (cutbackParams == null)
                    return DescriptionFormat.B31Description;
                return cutbackParams.Format;
            }
            set 
            {
                if (m_isoClientSettings == null)
                    return;
                if (m_isoClientSettings.IsoCutbackElbows == null)
                {
                    m_isoClientSettings.IsoCutbackElbows = new PnPIsoCutbackElbowsParameters();
                }
                m_isoClientSettings.IsoCutbackElbows.Format = value;
            }
        }

        public string CutbackElbowDescription
        {
            get
            {
                if (m_isoClientSettings == null)
                    return null;
                PnPIsoCutbackElbowsParameters cutbackParams = m_isoClientSettings.IsoCutbackElbows;
                if (cutbackParams == null)
                    return null;
                return cutbackParams.Description;
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                if (m_isoClientSettings.IsoCutbackElbows == null)
                {
                    m_isoClientSettings.IsoCutbackElbows = new PnPIsoCutbackElbowsParameters();
                }
                m_isoClientSettings.IsoCutbackElbows.Description = value;
            }
        }       
        
        /// <summary>
        /// Follows the same create-on-write pattern as the cutback elbows, over
        /// IsoFixedLengthPipes, and exposes only the custom-pipe fields.
        /// </summary>
        public bool FixedLengthPipeSeparateLineForCustomPipe
        {
            get
            {
                if (m_isoClientSettings == null)
                    return false;
                PnPIsoFixedLengthPipeParameters cutbackParams = m_isoClientSettings.IsoFixedLengthPipes;
                if (cutbackParams == null)
                    return false;
                return cutbackParams.SeparateLineForCustomPipe;
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                if (m_isoClientSettings.IsoFixedLengthPipes == null)
                {
                    m_isoClientSettings.IsoFixedLengthPipes = new PnPIsoFixedLengthPipeParameters();
                }
                m_isoClientSettings.IsoFixedLengthPipes.SeparateLineForCustomPipe = value;
            }
        }

        public DescriptionFormat FixedLengthPipeFormatForCustomPipe
        {
            get
            {
                if (m_isoClientSettings == null)
                    return DescriptionFormat.B31Description;
                PnPIsoFixedLengthPipeParameters cutbackParams = m_isoClientSettings.IsoFixedLengthPipes;
                if (cutbackParams == null)
                    return DescriptionFormat.B31Description;
                return cutbackParams.CustomPipeFormat;
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                if (m_isoClientSettings.IsoFixedLengthPipes == null)
                {
                    m_isoClientSettings.IsoFixedLengthPipes = new PnPIsoFixedLengthPipeParameters();
                }
                m_isoClientSettings.IsoFixedLengthPipes.CustomPipeFormat = value;
            }
        }

        public string FixedLengthPipeDescriptionForCustomPipe
        {
            get
            {
                if (m_isoClientSettings == null)
                    return null;
                PnPIsoFixedLengthPipeParameters cutbackParams = m_isoClientSettings.IsoFixedLengthPipes;
                if (cutbackParams == null)
                    return null;
                return cutbackParams.CustomPipeDescription;
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                if (m_isoClientSettings.IsoFixedLengthPipes == null)
                {
                    m_isoClientSettings.IsoFixedLengthPipes = new PnPIsoFixedLengthPipeParameters();
                }
                m_isoClientSettings.IsoFixedLengthPipes.CustomPipeDescription = value;
            }
        }
        
        /// <summary>
        /// The getter tries three stored forms of the template path in order and returns the first
        /// that names an existing file. The order is: the relative path resolved against the folder
        /// of the style's config file, then the UNC path, then the plain path. It returns empty
        /// when none of them exists.
        /// </summary>
        public string DWTTemplate
        {
            get
            {
                if (m_isoClientSettings == null)
                    return String.Empty;

                var styleFullPath = PnPIsoFilePathsManager.GetIsoConfigFilePath(m_isoClientSettings.IsoStyleName);
                var styleFolder = Path.GetDirectoryName(styleFullPath);
                var styleFileName = Path.GetFileName(styleFullPath);

                var DWTpath = m_isoClientSettings.IsoDWTPath;

                // Existence is checked on the fully resolved path, but the relative string itself
                // is what gets returned.
                if (System.IO.File.Exists(Path.GetFullPath(Path.Combine(styleFolder, DWTpath.DWTRelativePath))))
                    return DWTpath.DWTRelativePath;

                if (File.Exists(DWTpath.DWTUncPath))
                    return DWTpath.DWTUncPath;

                if (File.Exists(DWTpath.DWTPath))
                    return DWTpath.DWTPath;

                return String.Empty;
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                // Assigns a new path object built from the value and the style's config file path,
                // which replaces all three stored forms at once.
                var styleFullPath = PnPIsoFilePathsManager.GetIsoConfigFilePath(m_isoClientSettings.IsoStyleName);
                m_isoClientSettings.IsoDWTPath = new(value, styleFullPath);
            }
        }

        /// <summary>
        /// Support display defaults to true when there is no settings object, unlike most flags
        /// here, which default to false.
        /// </summary>
        public bool IsSupportDisplayed
        {
            get
            {
                if (m_isoClientSettings == null)
                    return true;
                return m_isoClientSettings.DisplaySupport;
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                m_isoClientSettings.DisplaySupport = value;
            }
        }

        /// <summary>
        /// Adds or updates the connection-text entry for a scheme and reports whether anything was
        /// stored or changed. The scheme name is first converted to a ShowCoordinatesUI value, and
        /// that enum's name is the match key, compared without regard to case.
        /// </summary>
        public bool UpdateConnectionText(string schemeName, StringCollection fields, string format)
        {
            bool isModified = true; //for creating new one

            try
            {
                if (m_isoClientSettings == null)
                    return false;

                string showCoordsName = IsoSettingsInteractor.ConvertAnnotationSchemeNameToShowCoordinatesUI(schemeName).ToString();

                ConnectionText oConnText = m_isoClientSettings.ConnectionsTexts?.Find(c => string.Compare(showCoordsName, c.ShowCoordsName, StringComparison.OrdinalIgnoreCase) == 0);

                if (oConnText == null)
                {
                    // A new entry needs a non-blank format; blank input with no existing entry
                    // returns false and adds nothing.
                    if (string.IsNullOrWhiteSpace(format))
                        return false;

                    oConnText = new ConnectionText();
                    oConnText.ShowCoordsName = showCoordsName;
                    oConnText.PropertyFields = fields;
                    oConnText.Format = format;
                    // Modified is set only on newly created entries. The update path below changes
                    // Format and PropertyFields but leaves this flag untouched.
                    oConnText.Modified = true;
                    // With no ConnectionsTexts list there is nowhere to store the entry, so
                    // nothing changes and false is returned.
                    if (m_isoClientSettings.ConnectionsTexts == null)
                        return false;
                    m_isoClientSettings.ConnectionsTexts.Add(oConnText);
                }
                else
                {
                    bool isFormatModified = true;
                    // Formats that differ only in letter case count as unchanged, and the stored
                    // text is kept.
                    if (string.Compare(format, oConnText.Format, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        isFormatModified = false;
                    }
                    else
                        oConnText.Format = format;

                    bool isFieldModified = true;
                    // Fields count as unchanged when both references are the same (including both
                    // null), or when both lists hold the same strings in the same order ignoring
                    // case. For example, stored ["Size","Spec"] against new ["size","spec"] is
                    // unchanged, while ["Spec","Size"] replaces the stored list.
                    if (oConnText.PropertyFields == fields)
                    {
                        isFieldModified = false;
                    }
                    else if (oConnText.PropertyFields != null && fields != null && fields.OfType<string>().SequenceEqual(oConnText.PropertyFields.OfType<string>(), StringComparer.InvariantCultureIgnoreCase))
                    {
                        isFieldModified = false;
                    }
                    else
                        oConnText.PropertyFields = fields;

                    // True if either part changed; for example, the same format with reordered
                    // fields gives true.
                    isModified = isFormatModified || isFieldModified;
                }
            }
            catch { }

            return isModified;
        }

        /// <summary>
        /// Passes the enum name in as the scheme name, so the other overload converts it again;
        /// that overload's bool result is dropped.
        /// </summary>
        public void UpdateConnectionText(IsoSettingsInteractor.ShowCoordinatesUI ShowCoords, StringCollection Fields, string Format)
        {
            UpdateConnectionText(ShowCoords.ToString(), Fields, Format);
        }

        /// <summary>
        /// Returns null for an empty name, missing settings, a missing entry list or no matching
        /// entry.
        /// </summary>
        public ConnectionText GetClientConnectionText(string schemeName)
        {
            if (string.IsNullOrEmpty(schemeName) || m_isoClientSettings == null)
                return null;

            string showCoordsName = IsoSettingsInteractor.ConvertAnnotationSchemeNameToShowCoordinatesUI(schemeName).ToString();
            return m_isoClientSettings.ConnectionsTexts?.Find(c => string.Compare(c.ShowCoordsName, showCoordsName, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Fetch matched ShowCoords with settings data in client.
        /// </summary>
        /// <param name="ShowCoords">The input ShowCoords used for fetching</param>
        /// <param name="Fields">Output string collection settings data fetched</param>
        /// <param name="Format">output format settings data fetched</param>
        public void FetchConnectionText(IsoSettingsInteractor.ShowCoordinatesUI ShowCoords, ref StringCollection Fields, ref string Format)
        {
            // The outputs are reset before the search, so the caller gets an empty format and an
            // empty collection when nothing matches or the settings are missing.
            Format = string.Empty;
            Fields = new StringCollection();

            try
            {
                if (m_isoClientSettings == null)
                    return;

                // Matches on the enum name directly, without the scheme-name conversion that
                // UpdateConnectionText uses. A missing entry list throws here, and the catch
                // leaves the reset values in place.
                foreach (ConnectionText oConnText in m_isoClientSettings.ConnectionsTexts)
                {
                    if (string.Compare(oConnText.ShowCoordsName, ShowCoords.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Hands back the entry's own PropertyFields reference, which may be null.
                        Fields = oConnText.PropertyFields;
                        Format = oConnText.Format;
                        break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// cut the format string into many sections to adapt the client config table.
        /// </summary>
        /// <param name="ConnectionFields">connection fileds from client config</param>
        /// <param name="ConnectionFormat">connection format from client config</param>
        /// <returns>The formatted strings for adapt the client config table</returns>
        public string[] FormatClientConfigConnectionText(StringCollection ConnectionFields, string ConnectionFormat)
        {
            try
            {
                // Splits the format at each "$" into sections, then uses each section as a
                // composite format string whose {n} placeholders take the n-th field wrapped in
                // angle brackets. For fields ["Size","Spec"] and format "{0}${1} x {0}", the
                // result is ["<Size>", "<Spec> x <Size>"].
                string[] seps = { "$" };
                string[] sFormat = ConnectionFormat.Split(seps, StringSplitOptions.None);

                if (sFormat == null || sFormat.Length == 0)
                    return null;

                string[] props = new string[ConnectionFields.Count];

                for (int i = 0; i < ConnectionFields.Count; ++i)
                {
                    props[i] = string.Format("<{0}>", ConnectionFields[i]);
                }

                for (int i = 0; i < sFormat.Length; ++i)
                {
                    string sf = sFormat[i];
                    // A placeholder index beyond the field count throws FormatException, and, as
                    // with a null argument, the method then returns null.
                    sFormat[i] = string.Format(sf, props);
                }

                return sFormat;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Defaults to true when the settings or their IsoBOMColumns group is missing; the group is
        /// created on first write.
        /// </summary>
        public bool UseSingeSCHColumn
        {
            get
            {
                if (m_isoClientSettings == null || m_isoClientSettings.IsoBOMColumns == null)
                    return true;
                return m_isoClientSettings.IsoBOMColumns.UseSingleSCHColumn;
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                if (m_isoClientSettings.IsoBOMColumns == null)
                    m_isoClientSettings.IsoBOMColumns = new Autodesk.ProcessPower.PnP3dIsoDbx.PnPIsoBOMColumns();
                m_isoClientSettings.IsoBOMColumns.UseSingleSCHColumn = value;
            }
        }

        /// <summary>
        /// Table is the fallback for missing settings or a missing IsoBOMDescriptions group; the
        /// group is created on first write.
        /// </summary>
        public BOMLongDescriptionType BOMDescriptionType
        {
            get
            {
                if (m_isoClientSettings == null || m_isoClientSettings.IsoBOMDescriptions == null)
                    return BOMLongDescriptionType.Table;
                return m_isoClientSettings.IsoBOMDescriptions.DescriptionType;
            }
            set
            {
                if (m_isoClientSettings == null)
                    return;
                if (m_isoClientSettings.IsoBOMDescriptions == null)
                    m_isoClientSettings.IsoBOMDescriptions = new Autodesk.ProcessPower.PnP3dIsoDbx.PnPIsoBOMDescriptions();
                m_isoClientSettings.IsoBOMDescriptions.DescriptionType = value;
            }
        }

        /// <summary>
        /// Supplied by the constructor or IsoClientSettings and may be null. Every member reads and
        /// writes through this reference.
        /// </summary>
        private PnPClientIsoSettings m_isoClientSettings;
    }
}
