/*
 * Builds, edits and reads back an XML file of substitution palettes for P&ID classes.
 * CreateSubstitutionPaletteXML walks the project's PnP table hierarchy, recursing through
 * WriteToFile, and writes one BaseClass element per parent table. Each BaseClass holds Class
 * elements for leaf tables flagged with the project's standard, with optional base64 preview
 * images rendered by a native call. GetSubstitutionPaletteInfo, RemoveClass and RenameClass build
 * that file on demand when it is missing, then query or change it by class name. Shared state
 * (writer, table collection, visited names, progress dialog) lives in static fields that each
 * entry point resets before use, and smaller helpers map class names to bitmap resource names or
 * inspect a block's entities.
 */
using System.Xml;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System;
using System.IO;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PlantInstance;
using ApplicationServicesApp = Autodesk.AutoCAD.ApplicationServices.Application;
using ExceptionApp = Autodesk.AutoCAD.Runtime.Exception;
using AcApFormsApp = System.Windows.Forms.Application;
using Autodesk.ProcessPower.PnIDGUIUtil.Properties;
using System.ComponentModel.Design;

namespace Autodesk.ProcessPower.PnIDGUIUtil;
/// <summary>
/// All members are static and share static fields, so every caller and every instance sees the same
/// state; an instance is only useful for the reset its constructor performs.
/// </summary>
public class Util
{
    #region Private Member Variables
    /// <summary>
    /// Writer for the palette file, created in CreateSubstitutionPaletteXML and written by
    /// WriteToFile; it must be open before WriteToFile runs.
    /// </summary>
    static XmlWriter w = null;
    /// <summary>
    /// Filled by GetTablesFromPnPDatabase as a side effect. Callers set it to null first, so a
    /// failed lookup leaves null rather than tables left over from an earlier call.
    /// </summary>
    static PnPTables tables = null;
    /// <summary>
    /// Names of tables already handled during one file build, so a table reached from several
    /// parents is written at most once and the top-level loop skips it.
    /// </summary>
    static StringCollection sNamesVisited = null;
    #endregion
    #region Enumerations
    /// <summary>
    /// Bit values matched against a table's BitwiseFlagValue attribute. Each member is a single bit
    /// so values combine; bit 1 marks a class as substitutable (tested in IsSubstitutionAllowed)
    /// and the other bits are compared with the project's standard in WriteToFile.
    /// </summary>
    [Flags]
    public enum Standards : uint
    {
        None = 0,
        Substitutable = 1,
        PIP = 2,
        ISA = 4,
        ISO = 8,
        DIN = 16,
        JIS = 32
    }
    #endregion
    #region C++ External functions
    /// <summary>
    /// Native export that renders a preview for a named graphical style; the name is passed as
    /// UTF-16 with cdecl calling, and a buffer pointer and byte length come back through the ref
    /// parameters, which CreatePreviewImageForStyle reads.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("PnIdAssetTool.dll", EntryPoint = "AcPpCreatePreviewImageForStyle", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    static extern bool AcPpCreatePreviewImageForStyle([MarshalAs(UnmanagedType.LPWStr)] string strStyleName, ref IntPtr pImageData, ref int nLen, int nSize);
    #endregion
    #region Protected Member Variables
    /// <summary>
    /// Images folder resolved during a file build and created there when missing.
    /// </summary>
    static string g_ImagePath = string.Empty;
    /// <summary>
    /// Standard flag of the current project, set in CreateSubstitutionPaletteXML before any
    /// WriteToFile call; with None (0) the mask in WriteToFile would match no table and no Class
    /// would be written.
    /// </summary>
    static Standards g_prjStandard = Standards.None;
    /// <summary>
    /// Exists only when a build was asked to show progress; WriteToFile tests it for null before
    /// each step.
    /// </summary>
    static ProgressBarCtrl g_processDlg = null;
    /// <summary>
    /// Progress position, advanced once per preview image written and then run up to the table
    /// count when the build ends, then reset to 0.
    /// </summary>
    static int g_Index = 0;
    /// <summary>
    /// Used during a build to leave system tables out of the file.
    /// </summary>
    static DataLinksManager g_DLManager = null;
    #endregion
    /// <summary>
    /// Because the fields are static, this reset affects every caller, not only the new instance.
    /// </summary>
    public Util()
    {
        w = null;
        tables = null;
        sNamesVisited = new StringCollection();
        g_prjStandard = Standards.None;
        g_ImagePath = string.Empty;
        g_DLManager = null;
        g_processDlg = null;
        g_Index = 0;
    }
    #region Public static functions
    /// <summary>
    /// Resolves the PnId project part, its DataLinksManager and its PnP database in turn, and
    /// stores the database's tables in the static field. Returns false at the first missing link;
    /// callers mostly ignore the result and test the field instead, which is why they clear it
    /// first.
    /// </summary>
    private static bool GetTablesFromPnPDatabase()
    {
        Project prj = PlantApplication.ProjectPart("PnId");
        if (prj == null || !prj.Isloaded())
        {
            return false;
        }
        DataLinksManager dlManager = prj.DataLinksManager;
        if (dlManager == null)
        {
            return false;
        }

        PnPDatabase pnpDb = dlManager.GetPnPDatabase();
        if (pnpDb == null)
        {
            return false;
        }
        tables = pnpDb.Tables;
        if (tables == null)
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Path of SubstitutionPalettes.xml: inside the PnId project directory when a project part
    /// exists, otherwise in the folder of the running executable.
    /// </summary>
    public static string GetSubstitutionXmlFileName()
    {
        string filename = string.Empty;

        Project prj = PlantApplication.ProjectPart("PnId");
        if (prj != null)
        {
            filename = prj.ProjectDirectory + "\\SubstitutionPalettes.xml";
        }
        else
        {
            filename = Directory.GetParent(AcApFormsApp.ExecutablePath).FullName + "\\SubstitutionPalettes.xml";
        }
        return filename;
    }
    /// <summary>
    /// Same fallback as GetSubstitutionXmlFileName, for the Images folder; image file names read
    /// from the XML are joined to this path.
    /// </summary>
    public static string GetSubstitutionImagesPath()
    {
        string sImagesPath = string.Empty;
        Project prj = PlantApplication.ProjectPart("PnId");
        if (prj != null)
        {
            sImagesPath = prj.ProjectDirectory + "\\Images";
        }
        else
        {
            sImagesPath = Directory.GetParent(AcApFormsApp.ExecutablePath).FullName + "\\Images";
        }
        return sImagesPath;
    }

    /// <summary>
    /// Loads the file fresh on each call and selects the BaseClass element with the given name that
    /// is a direct child of the root. Deeper elements are not searched, unlike the // queries in
    /// RemoveClass and RenameClass. Any load or XPath error gives null.
    /// </summary>
    static XmlNode GetBaseClassNode(string sXmlSubPalette, string baseClassName)
    {
        XmlNode node = null;
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(sXmlSubPalette);
            if(doc.DocumentElement == null)
            {
                return node;
            }
            string sRoot = doc.DocumentElement.Name;
            if(string.IsNullOrEmpty(sRoot))
            {
                return node;
            }
            // For a root named ProcessPower and name X this builds
            // /ProcessPower/BaseClass[@name="X"].
            string xpath = $"/{sRoot}/BaseClass[@name=\"{baseClassName}\"]";
            node = doc.DocumentElement.SelectSingleNode(xpath);
        }
        catch(System.Exception)
        {

        }
        return node;
    }
    /// <summary>
    /// Returns the project's standard as enum text.
    /// </summary>
    public static string GetCurrentProjectType()
    {
        // Kept when no PnId project part is found, so the result is then the text of this value
        // rather than a standard's member name.
        PnidStandard std = unchecked((PnidStandard)(-1));
        PnIdProject prj = PlantApplication.ProjectPart("PnId") as PnIdProject;
        if (prj != null)
        {
            std = prj.PnidStandard;
        }

        return std.ToString();
    }
    /// <summary>
    /// Deletes the first BaseClass and the first Class element with the given name anywhere in the
    /// file, then saves. Returns true even when neither exists; false for an empty name, when the
    /// file cannot be created or read, or on any error.
    /// </summary>
    public static bool RemoveClass(string sClassName)
    {
        //validate inputs
        if (string.IsNullOrEmpty(sClassName))
        {
            return false;
        }
        //create XML if it does not already exist
        string sFileName = GetSubstitutionXmlFileName();
        bool bTryCreateXMLFile = false;
        // Passing false as the force flag still builds the file here, because that flag only
        // matters when the file already exists.
        if (!File.Exists(sFileName) && !CreateSubstitutionPaletteXML(false, bTryCreateXMLFile))
        {
            return false;
        }
        XmlNode nodeRemove = null;
        XmlNode nodeParent = null;
        //if custom XML located use it
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(sFileName);
            if(doc.DocumentElement == null)
            {
                return false;
            }
            string xpath = string.Format("//BaseClass[@name=\"{0}\"]", sClassName);
            nodeRemove = doc.DocumentElement.SelectSingleNode(xpath);
            if (nodeRemove != null)
            {
                //we are removing a BaseClass element
                nodeParent = nodeRemove.ParentNode;
                if(nodeParent == null)
                {
                    return false;
                }
                nodeParent.RemoveChild(nodeRemove);
            }
            // Searched separately from the BaseClass, so a name used by both kinds of element
            // removes one of each.
            xpath = string.Format("//Class[@name=\"{0}\"]", sClassName);
            nodeRemove  = doc.DocumentElement.SelectSingleNode(xpath);
            if (nodeRemove != null)
            {
                //we are removing a Class element
                nodeParent = nodeRemove.ParentNode;
                if (nodeParent == null)
                {
                    return false;
                }
                nodeParent.RemoveChild(nodeRemove);
            }
            // The whole file is rewritten even when nothing was removed.
            doc.Save(sFileName);
        }
        catch
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Renames the first matching BaseClass and then the first matching Class, and saves. Names
    /// that differ only in case are refused with false, as are empty names and failures to create,
    /// load or save the file.
    /// </summary>
    public static bool RenameClass(string sClassName, string sNewName)
    {
        //validate inputs
        if (string.IsNullOrEmpty(sClassName))
        {
            return false;
        }
        //validate inputs
        if (string.IsNullOrEmpty(sNewName))
        {
            return false;
        }
        if (string.Compare(sClassName, sNewName, StringComparison.OrdinalIgnoreCase) == 0)
        {
            return false;
        }
        //create XML if it does not already exist
        string sFileName = GetSubstitutionXmlFileName();
        bool bTryCreateXMLFile = false;
        if (!File.Exists(sFileName) && !CreateSubstitutionPaletteXML(false, bTryCreateXMLFile))
        {
            return false;
        }
        XmlElement xe = null;
        //if custom XML located use it
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(sFileName);
            if (doc.DocumentElement == null)
            {
                return false;
            }
            string xpath = string.Format("//BaseClass[@name=\"{0}\"]", sClassName);
            xe = (XmlElement)doc.DocumentElement.SelectSingleNode(xpath);
            if (xe != null)
            {
                //we are renaming a BaseClass element
                xe.SetAttribute("name", sNewName);
            }
            // Still searches by the old name: renaming the BaseClass above leaves Class elements
            // untouched, so both kinds can be renamed in one call.
            xpath = string.Format("//Class[@name=\"{0}\"]", sClassName);
            xe = (XmlElement)doc.DocumentElement.SelectSingleNode(xpath);
            if (xe != null)
            {
                //we are renaming a Class element
                xe.SetAttribute("name", sNewName);
            }
            doc.Save(sFileName);
        }
        catch
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Fills sItems with the classes listed under the BaseClass of sClassame's base table, for
    /// display in a palette. The table must exist and have a base table, and that base must have at
    /// least two derived tables, otherwise there is nothing to substitute and false is returned.
    /// Project timestamp checks are suppressed for the whole call and turned back on in finally.
    /// </summary>
    public static bool GetSubstitutionPaletteInfo(string sClassame, out SubPaletteItem[] sItems, bool bLoadImages)
    {
        //called to populate the palette with a particular set of assets. Typically after  right click event on tree view
        bool retValue = false;
        Project prj = PlantApplication.ProjectPart("PnId");
        //reset members for local use
        w = null;
        tables = null;
        sNamesVisited = new StringCollection();
        // Assigned before any return so the out array is empty, never null, on every early exit.
        sItems = new SubPaletteItem[0];

        try
        {
            if (prj != null)
            {
                prj.SuppressTimestampChecks = true;
            }
            if (string.IsNullOrEmpty(sClassame))
            {
                return false;
            }
            // Its return value is ignored; the null test on the field below decides.
            GetTablesFromPnPDatabase();
            if (tables == null)
            {
                return false;
            }
            //get table from pnpDB
            PnPTable table3 = tables[sClassame];
            PnPTable table2;
            if (table3 == null)
            {
                return false;
            }
            table2 = table3.BaseTable;
            if (table2 == null)
            {
                return false;
            }
            // Entries under a Lines table need no image, so they are kept even without ImageData
            // or an image attribute.
            bool bImageNotNeeded = table3.IsKindOf("Lines");
            if (table2.DerivedTables.Count < 2)
            {
                return false;
            }
            string tableName = table2.Name;
            if (string.IsNullOrEmpty(tableName))
            {
                return false;
            }
            string sFileName = GetSubstitutionXmlFileName();
            XmlElement xmlElement = null;
            bool bTryCreateXMLFile = false;
            // Builds the palette file when it does not exist yet; an existing file is read as is.
            if (!File.Exists(sFileName) && !CreateSubstitutionPaletteXML(false, bTryCreateXMLFile))
            {
                return false;
            }
            xmlElement = (XmlElement)GetBaseClassNode(sFileName, tableName);
            //getting here needs to get assets
            if (xmlElement == null)
            {
                return false;
            }

            //count total nodes
            if (xmlElement.ChildNodes == null)
            {
                return false;
            }
            int nCount = xmlElement.ChildNodes.Count;
            // Sized to all child nodes. Entries dropped by the filters below are not written, so
            // only the first nItem slots are filled and the rest stay null.
            sItems = new SubPaletteItem[nCount];
            //start 
            //DevDiv Defect #801342 - Substitution is not working for architectural assets
            XmlElement xmlAssetElement = (XmlElement)xmlElement.FirstChild;
            XmlAttribute strAttr = null;
            int nItem = 0;
            // These flags narrow particular base tables: under NonEngineeringItems only
            // ClosedDrainNoPID and OpenDrainNoPID are kept, under Connectors only ClosedDrain and
            // OpenDrain, and under InlineInstruments everything except ControlValve and
            // ReliefValves. Any other base table keeps every named child.
            bool bManualBreaks = string.Compare(tableName, "NonEngineeringItems", StringComparison.OrdinalIgnoreCase) == 0;
            bool bConnections = string.Compare(tableName, "Connectors", StringComparison.OrdinalIgnoreCase) == 0;
            bool bInLines = string.Compare(tableName, "InlineInstruments", StringComparison.OrdinalIgnoreCase) == 0;
            string sImagesPath = GetSubstitutionImagesPath();
            for (; xmlAssetElement != null; xmlAssetElement = (XmlElement)xmlAssetElement.NextSibling)
            {
                strAttr = xmlAssetElement.Attributes["name"];
                // Children with no name attribute or an empty one are skipped.
                if (strAttr != null && !string.IsNullOrEmpty(strAttr.Value))
                {
                    //See Defect #503162
                    if (!bManualBreaks || ((string.Compare(strAttr.Value, "ClosedDrainNoPID", StringComparison.OrdinalIgnoreCase) == 0) || (string.Compare(strAttr.Value, "OpenDrainNoPID", StringComparison.OrdinalIgnoreCase) == 0)))
                    {
                        if (!bConnections || ((string.Compare(strAttr.Value, "ClosedDrain", StringComparison.OrdinalIgnoreCase) == 0) || (string.Compare(strAttr.Value, "OpenDrain", StringComparison.OrdinalIgnoreCase) == 0)))
                        {
                            if (!bInLines || ((string.Compare(strAttr.Value, "ControlValve", StringComparison.OrdinalIgnoreCase) != 0) && (string.Compare(strAttr.Value, "ReliefValves", StringComparison.OrdinalIgnoreCase) != 0)))
                            {
                                SubPaletteItem item = new SubPaletteItem();
                                item.ClassName = strAttr.Value;
                                string sDispName = string.Empty;

                                // Display name is the localized DataLinks string when the
                                // project's string table has one, otherwise the raw class name.
                                if (prj != null)
                                {
                                    //support localization
                                    if (prj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.DataLinks, item.ClassName, ref sDispName))
                                    {
                                        item.DisplayName = sDispName;
                                    }
                                    else
                                    {
                                        item.DisplayName = strAttr.Value;
                                    }
                                }
                                else
                                {
                                    item.DisplayName = strAttr.Value;
                                }

                                //do not load if any of these is true-1. call to load images,2.table not in line, doesn't have image data, and dn't have image path
                                if (bLoadImages)
                                {
                                    // ImageData holds base64 text, the form WriteToFile writes,
                                    // and is decoded to bytes here. Malformed base64 throws and
                                    // the whole call returns false.
                                    XmlNode node = xmlAssetElement.SelectSingleNode("ImageData");
                                    if (node != null && !string.IsNullOrEmpty(node.InnerXml))
                                    {
                                        item.ImageData = Convert.FromBase64String(node.InnerXml);
                                    }
                                    strAttr = xmlAssetElement.Attributes["image"];
                                    if (strAttr != null && !string.IsNullOrEmpty(strAttr.Value))
                                    {
                                        // Only the trimmed file name of the image attribute is
                                        // kept and joined to the Images folder, so any directory
                                        // in the attribute is ignored: "sub\\a.png" becomes the
                                        // Images path plus "\\a.png".
                                        string sFilename = Path.GetFileName(strAttr.Value).Trim();
                                        string sImageFilePath = $"{sImagesPath}\\{sFilename}";
                                        item.ImagePath = sImageFilePath;
                                    }
                                    //if not line we need to check
                                    if (!bImageNotNeeded && string.IsNullOrEmpty(item.ImagePath))
                                    {
                                        if (item.ImageData == null)
                                        {
                                            continue;
                                        }
                                        else if (item.ImageData.Length == 0)
                                        {
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    //This is not Lines
                                    if (!bImageNotNeeded && xmlAssetElement.SelectSingleNode("ImageData") == null && xmlAssetElement.Attributes["image"] == null)
                                    {
                                        continue;
                                    }
                                }
                                // strAttr was reused for the image attribute; it is read again
                                // here so the style name comes from its own attribute.
                                strAttr = xmlAssetElement.Attributes["GraphicalStyleName"];
                                if (strAttr != null && !string.IsNullOrEmpty(strAttr.Value))
                                {
                                    item.GraphicalStyleName = strAttr.Value;
                                }
                                // nItem counts only kept items, so kept entries are packed at the
                                // front of the array.
                                sItems[nItem++] = item;
                            }
                        }
                    }
                }
            }
            retValue = true;
        }
        catch (System.Exception)
        {
            return false;
        }
        finally
        {
            // Runs on every exit path, including the early returns inside try, so the project is
            // never left with checks suppressed.
            if (prj != null)
            {
                prj.SuppressTimestampChecks = false;
            }
        }
        return retValue;
    }

    /// <summary>
    /// Returns the line image name based on the className and ProjectType.
    /// </summary>
    /// <param name="className">Assets name</param>
    /// <param name="projectType">Project types like PIP/DIN/ISO/ISA.</param>
    /// <returns>Image name of the corresponding Asset</returns>
    public static string GetLineImageName(string className, PnidStandard projectType)
    {
        string imageName = "IDB_BITMAP_JUST_SIMPLE_LINE_32";
        switch (projectType)
        {
            case PnidStandard.PnidStandard_ISO:
                if (string.Compare(className, "ExistingPrimary", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_PIPELINE_EXISTINGPRIMARY32";
                }
                else if (string.Compare(className, "ExistingSecondary", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_PIPELINE_EXISTINGSECONDARY32";
                }
                else if (string.Compare(className, "NewPrimary", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_PIPELINE_NEWPRIMARY32";
                }
                else if (string.Compare(className, "NewSecondary", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_PIPELINE_NEWSECONDARY32";
                }
                else if (string.Compare(className, "Primary", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_PIPELINE_PRIMARY32";
                }
                else if (string.Compare(className, "Secondary", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_PIPELINE_SECONDARY32";
                }
                else if (string.Compare(className, "CapillaryTube", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_ISO_CAPILLARY_32";
                }
                else if (string.Compare(className, "Electrical", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_ISO_ELECTRICAL_32";
                }
                else if (string.Compare(className, "GeneralSignal", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_ISA_UNDEFINEDSIGNAL32";
                }
                else if (string.Compare(className, "Hydraulic", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_ISO_HYDRAULIC_32";
                }
                else if (string.Compare(className, "Leader", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_SIGNALLINE_LEADER32";
                }
                else if (string.Compare(className, "Pneumatic", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_ISO_PNEUMATIC_32";
                }
                else if (string.Compare(className, "Radiation", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_ISO_RADIATION_32";
                }
                else if (string.Compare(className, "Software", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_SIGNALLINE_SOFTWARE32";
                }
                else if (string.Compare(className, "Tubing", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_SIGNALLINE_TUBE32";
                }
                break;
            case PnidStandard.PnidStandard_DIN:
                if (string.Compare(className, "ExistingPrimary", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_PIPELINE_EXISTINGPRIMARY32";
                }
                else if (string.Compare(className, "ExistingSecondary", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_PIPELINE_EXISTINGSECONDARY32";
                }
                else if (string.Compare(className, "Steam", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_STEAM32";
                }
                else if (string.Compare(className, "OilySteam", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_OILY_STEAM32";
                }
                else if (string.Compare(className, "CirculationWater", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_CIRC_WATER32";
                }
                else if (string.Compare(className, "OilyWater", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_OILY_WATER32";
                }
                else if (string.Compare(className, "UntreatedWater", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_UNTREATED_WATER32";
                }
                else if (string.Compare(className, "SludgeWater", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_SLUDGE_WATER32";
                }
                else if (string.Compare(className, "SolutionsChemicals", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_SOLUTIONS32";
                }
                else if (string.Compare(className, "Oil", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_OIL32";
                }
                else if (string.Compare(className, "LiquidMetal", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_LIQUID_METAL32";
                }
                else if (string.Compare(className, "Air", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_AIR32";
                }
                else if (string.Compare(className, "CombustibleGases", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_COMB_GAS32";
                }
                else if (string.Compare(className, "NonCombustibleGases", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_NCOMB_GAS32";
                }
                else if (string.Compare(className, "SolidFuels", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_SOLID_FUELS32";
                }
                else if (string.Compare(className, "CombustibleWaste", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_COMBUS_WASTE32";
                }
                else if (string.Compare(className, "OtherMedia", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_OTHER_MEDIA32";
                }
                else if (string.Compare(className, "CapillaryTube", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_SIGNALLINE_CAPILLARY32";
                }
                else if (string.Compare(className, "AdditionalIdentification", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_ADDITIONAL_IDENT32";
                }
                break;
            default:
                if (string.Compare(className, "Primary", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_PIPELINE_PRIMARY32";
                }
                else if (string.Compare(className, "Secondary", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_PIPELINE_SECONDARY32";
                }
                else if (string.Compare(className, "NewPrimary", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_PIPELINE_NEWPRIMARY32";
                }
                else if (string.Compare(className, "NewSecondary", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_PIPELINE_NEWSECONDARY32";
                }
                else if (string.Compare(className, "ExistingPrimary", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_PIPELINE_EXISTINGPRIMARY32";
                }
                else if (string.Compare(className, "ExistingSecondary", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_PIPELINE_EXISTINGSECONDARY32";
                }
                else if (string.Compare(className, "Jacketed", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_PIPELINE_JACKED32";
                }
                else if (string.Compare(className, "Electrical", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_SIGNALLINE_ELECTRICAL32";
                }
                else if (string.Compare(className, "Pneumatic", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_SIGNALLINE_PNEUMATIC32";
                }
                else if (string.Compare(className, "Hydraulic", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_SIGNALLINE_HYDRAULIC32";
                }
                else if (string.Compare(className, "Software", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_SIGNALLINE_SOFTWARE32";
                }
                else if (string.Compare(className, "CapillaryTube", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_SIGNALLINE_CAPILLARY32";
                }
                else if (string.Compare(className, "Tubing", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_SIGNALLINE_TUBE32";
                }
                else if (string.Compare(className, "Leader", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_SIGNALLINE_LEADER32";
                }
                else if (string.Compare(className, "ElectromagneticSignal", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_ISA_ELECTROMAGNETIC32";
                }
                else if (string.Compare(className, "ElectromagneticSignalNotGuided", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_ISA_ELECTROMAGNETIC_NOT32";
                }
                else if (string.Compare(className, "MechanicalLink", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_ISA_MECHANICALLINK32";
                }
                else if (string.Compare(className, "UndefinedSignal", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_ISA_UNDEFINEDSIGNAL32";
                }
                else if (string.Compare(className, "AdditionalIdentification", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    imageName = "IDB_BITMAP_ADDITIONAL_IDENT32";
                }
                break;
        }
        return imageName;
    }
    /// <summary>
    /// Case-insensitive; any class outside the five listed gives null, so callers must handle null.
    /// </summary>
    public static string GetAssetImageName(string className)
    {
        if (string.Compare(className, "ControlValve", StringComparison.OrdinalIgnoreCase) == 0)
        {
            return "IDB_BITMAP_CONTROLVALVESTYLE32";
        }
        else if (string.Compare(className, "OffPageConnector", StringComparison.OrdinalIgnoreCase) == 0)
        {
            return "IDB_BITMAP_OFFPAGECONNECTORSTYLE32";
        }
        else if (string.Compare(className, "OpenDrain", StringComparison.OrdinalIgnoreCase) == 0)
        {
            return "IDB_BITMAP_OPENDRAINSTYLE32";
        }
        else if (string.Compare(className, "ClosedDrain", StringComparison.OrdinalIgnoreCase) == 0)
        {
            return "IDB_BITMAP_CLOSEDDRAINSTYLE32";
        }
        else if (string.Compare(className, "UtilityConnector", StringComparison.OrdinalIgnoreCase) == 0)
        {
            return "IDB_BITMAP_UTILITYCONNECTORSTYLE32";
        }
        return null;

    }

    // Return true if the class is flagged as substitutable
    public static bool IsSubstitutionAllowed(string sClassame)
    {
        try
        {
            //reset members for local use
            tables = null;

            //validate inputs		
            if (string.IsNullOrEmpty(sClassame))
            {
                return false;
            }
            //get document
            GetTablesFromPnPDatabase();
            if (tables == null)
            {
                return false;
            }

            PnPTable table = tables[sClassame];
            if (table == null)
            {
                return false;
            }
            //which dataset we are trying to load?  Does it have a multi select attribute?
            string strBitWise = table.GetTableAttributeValue("BitwiseFlagValue");
            uint nBitWiseValue = 0;
            if (!UInt32.TryParse(strBitWise, out nBitWiseValue))
            {
                return false;
            }
            if ((nBitWiseValue & 1) == 0)
            {
                return false;
            }

        }
        catch (System.Exception)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Writes the palette file. Unless forced, an existing file is left alone and true returned.
    /// Order: load tables, ensure the Images folder, get the project and DataLinksManager, map the
    /// standard to a flag, make the symbol and style cache drawing the working database, write the
    /// XML, then restore the previous working database. Returns false when tables, project or
    /// manager are unavailable or a non-AutoCAD exception escapes; an AutoCAD exception during
    /// writing is reported on the command line and the partial file is deleted.
    /// </summary>
    public static bool CreateSubstitutionPaletteXML(bool bShowProgressBar, bool bCreateEvenIfFileExists)
    {
        string strFilename = GetSubstitutionXmlFileName();
        if (!bCreateEvenIfFileExists && File.Exists(strFilename))
        {
            return true;
        }
        //reset members for local use
        w = null;
        tables = null;
        sNamesVisited = new StringCollection();

        Document pCreatedDoc = null;
        bool returnValue = true;
        try
        {
            GetTablesFromPnPDatabase();
            if (tables == null)
            {
                return false;
            }
            g_ImagePath = GetSubstitutionImagesPath();
            if (!Directory.Exists(g_ImagePath))
            {
                Directory.CreateDirectory(g_ImagePath);
            }

            PnIdProject prj = PlantApplication.ProjectPart("PnId") as PnIdProject;
            if(prj == null || !prj.Isloaded())
            {
                return false;
            }
            g_DLManager = prj.DataLinksManager;
            if(g_DLManager == null)
            {
                return false;
            }
            PnidStandard projType = prj.PnidStandard;
            // PIP and any unlisted standard map to PIP. A DIN project sets DIN (16), so only
            // tables whose BitwiseFlagValue has bit 16 become Class elements.
            switch(projType)
            {
                case PnidStandard.PnidStandard_ISA:
                    {
                        g_prjStandard = Standards.ISA;
                    }
                    break;
                case PnidStandard.PnidStandard_ISO:
                    {
                        g_prjStandard = Standards.ISO;
                    }
                    break;
                case PnidStandard.PnidStandard_DIN:
                    {
                        g_prjStandard = Standards.DIN;
                    }
                    break;
                case PnidStandard.PnidStandard_JIS:
                    {
                        g_prjStandard = Standards.JIS;
                    }
                    break;
                case PnidStandard.PnidStandard_PIP:
                default:
                    {
                        g_prjStandard = Standards.PIP;
                    }
                    break;
            }


            String sCacheFile = prj.SymbolAndStyleCacheFile;

            bool bIsOpen = false;
            Database DocDB = null;
            bool bIsActive = false;
            // Matches the cache drawing among open documents by case-insensitive name. bIsOpen
            // means its database is used instead of reading the file from disk; bIsActive means it
            // is already current, so the working database is not switched.
            foreach (Document doc in Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager)
            {
                if (string.Compare(doc.Name, sCacheFile, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    bIsOpen = true;
                    DocDB = doc.Database;
                    if (doc == Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument)
                    {
                        bIsActive = true;
                        break;
                    }
                    break;
                }
            }
            //This is a hack to get around Mtext Fonts in the xrefs 
            //getting font not substituted is because of the cache file 
            //getting some error when loading the file directly because if no documents in the AutoCAD the current database is a non graphical database 
            //so if not open we open the document and when we need to create a preview image we will activate it and use it as the current one 
            if (Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Count == 0)
            {
                // A document created here is closed without saving once the build ends.
                pCreatedDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Add("");
            }
            if (DocDB == null)
            {
                // Database made without a default drawing and with no document, to be filled by
                // ReadDwgFile below.
                DocDB = new Database(false, true);
            }
            using (Database db = DocDB)
            {
                Database pPrevDb = null;
                try
                {
                    if (!bIsOpen)
                    {
                        // The file is read with shared read access; the previous working database
                        // is saved before switching so it can be restored afterwards.
                        DocDB.ReadDwgFile(sCacheFile, System.IO.FileShare.Read, true, null);
                        pPrevDb = HostApplicationServices.WorkingDatabase;
                        HostApplicationServices.WorkingDatabase = DocDB;
                    }
                    else if (!bIsActive)
                    {
                        pPrevDb = HostApplicationServices.WorkingDatabase;
                        HostApplicationServices.WorkingDatabase = DocDB;
                    }

                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    settings.IndentChars = ("   ");
                    // Fragment conformance with a three-space indent; all content goes inside one
                    // ProcessPower root carrying Version 2.0.
                    settings.ConformanceLevel = ConformanceLevel.Fragment;
                    w = XmlWriter.Create(strFilename, settings);

                    w.WriteStartElement("ProcessPower");
                    w.WriteAttributeString("Version", "2.0");

                    if (bShowProgressBar)
                    {
                        g_processDlg = new ProgressBarCtrl();
                        // Shown modeless so the build continues while the bar updates; its range
                        // is 0 to the table count.
                        ApplicationServicesApp.ShowModelessDialog(null, g_processDlg, false);
                        g_processDlg.Update();

                        if (g_processDlg != null)
                        {
                            g_processDlg.BeginProgress(0, tables.Count);
                        }
                        g_Index = 0;
                    }
                    // Top-level pass. WriteToFile adds names to sNamesVisited, so tables already
                    // reached through recursion from an earlier table are skipped here.
                    foreach (PnPTable curTable in tables)
                    {
                        if (!g_DLManager.IsSystemTable(curTable.Name) && !sNamesVisited.Contains(curTable.Name)) 
                        {
                            WriteToFile(curTable);
                        }
                    }
                    w.WriteEndElement();
                    w.Flush();
                    w.Close();
                    if (pPrevDb != null)
                    {
                        HostApplicationServices.WorkingDatabase = pPrevDb;
                    }
                }
                catch (ExceptionApp e)
                {
                    Document curDoc = ApplicationServicesApp.DocumentManager.MdiActiveDocument;
                    if (curDoc != null)
                    {
                        Editor ed = curDoc.Editor;
                        if (e.ErrorStatus == ErrorStatus.FileNotFound)
                        {
                            ed.WriteMessage(Resources.IDS_PROGRAM_FILE_NOT_FOUND, sCacheFile);
                        }
                        else
                        {
                            String sEx = e.ToString();
                            ed.WriteMessage(sEx);
                        }
                    }
                }
                finally
                {
                    // Restores the working database after an exception too; the restore inside try
                    // covers the normal path.
                    if (pPrevDb != null)
                    {
                        HostApplicationServices.WorkingDatabase = pPrevDb;
                    }
                    // A writer still open means writing stopped midway; closing it and deleting
                    // the file removes the partial output, so the next call rebuilds it instead of
                    // finding a file present.
                    if (w != null && w.WriteState != WriteState.Closed)
                    {
                        w.Close();
                        File.Delete(strFilename);
                    }
                }
                if (g_processDlg != null)
                {
                    // Steps the bar up to the table count, since during writing it only advanced
                    // once per preview image.
                    while (g_Index < tables.Count)
                    {
                        g_processDlg.ProgressStepTo(g_Index++);
                    }
                    g_processDlg.Dispose();
                    g_processDlg = null;
                    g_Index = 0;
                }
            }
        }
        catch (System.Exception )
        {
            returnValue = false;
        }
        // Only a document created above for an empty session is closed, without saving.
        if (pCreatedDoc != null)
        {
            pCreatedDoc.CloseAndDiscard();
        }
        return returnValue;
    }

    /// <summary>
    /// Calls the native renderer for a style, passing nSize through (WriteToFile uses 32), and
    /// copies the returned buffer into a managed array. Returns true only when a non-empty array
    /// was copied; otherwise arrImageData stays null. The native buffer is released with
    /// FreeHGlobal after copying.
    /// </summary>
    public static bool CreatePreviewImageForStyle(string sClassName, ref byte[] arrImageData, int nSize)
    {
        arrImageData = null;
        int arrayLen = 0;
        IntPtr intPtr = new IntPtr();
        AcPpCreatePreviewImageForStyle(sClassName, ref intPtr, ref arrayLen, nSize);
        if (arrayLen != 0 && intPtr != IntPtr.Zero)
        {
            arrImageData = new byte[arrayLen];
            Marshal.Copy(intPtr, arrImageData, 0, arrayLen);
        }
        Marshal.FreeHGlobal(intPtr);

        return (arrImageData) != null && arrImageData.Length > 0;
    }
    #endregion
    #region Private/protected helper functions 
    /// <summary>
    /// Recursive walk below inTable. A derived table that is a system table or already visited is
    /// skipped, and one that has its own derived tables is recursed into. At the first leaf whose
    /// base is not PnPBase, the method writes a BaseClass for that base, adds Class elements for
    /// the base's flagged leaf children and returns, leaving inTable's remaining derived tables for
    /// the top-level loop. For base T with leaves A (flags 9) and B (flags 3) in an ISO project
    /// (8): 9 &amp; 8 = 8 writes A; 3 &amp; 8 = 0 skips B.
    /// </summary>
    private static void WriteToFile(PnPTable inTable)
    {
        if (!inTable.HasDerivedTables)
        {
            return;
        }
        foreach (string sTableName in inTable.DerivedTables)
        {
            if (!g_DLManager.IsSystemTable(sTableName) && !sNamesVisited.Contains(sTableName))
            {
                PnPTable curTable = tables[sTableName];
                //Defect 540616 found issue with writing this file is that if there is a circular relation in base/derived 
                //we get an infloop error here
                if (curTable != null)
                {
                    if (!curTable.HasDerivedTables)
                    {
                        // Marked visited before the PnPBase test, so a leaf directly under PnPBase
                        // is neither written nor looked at again.
                        sNamesVisited.Add(curTable.Name);
                        string baseTableName = curTable.BaseTableName;
                        if (string.Compare(baseTableName, "PnPBase", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            continue;
                        }
                        PnPTable table3 = curTable.BaseTable;
                        w.WriteStartElement("BaseClass");
                        w.WriteAttributeString("name", table3.Name.ToString());
                        // Marking the base visited keeps the top-level loop in
                        // CreateSubstitutionPaletteXML from processing it a second time.
                        sNamesVisited.Add(baseTableName);
                        // This list includes the leaf that triggered the write, so that leaf also
                        // gets a Class element when its flags match.
                        StringCollection derivedNames = table3.DerivedTables;
                        while (table3 != null && table3.Name != "PnPBase")
                        {
                            curTable = table3;
                            table3 = table3.BaseTable;
                        }

                        //we are going to write the table name
                        foreach (string name in derivedNames)
                        {
                            PnPTable table = tables[name];
                            if (table != null)
                            {
                                //Added guard if UnsubstitutableClass is Line or Custom Line we should not be creating a palette.
                                //We should have an explicit list of classes to include maybe, rather than this approach
                                string strBitWise = table.GetTableAttributeValue("BitwiseFlagValue");
                                uint nBitWiseValue = 0;
                                if (UInt32.TryParse(strBitWise, out nBitWiseValue))
                                {
                                    if ((nBitWiseValue & (uint)g_prjStandard) != 0)
                                    {
                                        // Children that have their own derived tables get no Class
                                        // element here; they stay unvisited for the recursion or
                                        // the top-level loop.
                                        if (!table.HasDerivedTables)
                                        {
                                            // Marked so the same class is not listed under another
                                            // BaseClass later in the build.
                                            sNamesVisited.Add(name);
                                            w.WriteStartElement("Class");
                                            w.WriteAttributeString("name", name);
                                            string graphicalStyleName = table.GetTableAttributeValue("GraphicalStyleName");
                                            if (!string.IsNullOrEmpty(graphicalStyleName))
                                            {
                                                w.WriteAttributeString("GraphicalStyleName", graphicalStyleName);

                                                byte[] arrImageData = null;
                                                int nSize = 32;
                                                // An ImageData child is written only when the native
                                                // call returned bytes, and the progress bar advances
                                                // only in that case.
                                                if (CreatePreviewImageForStyle(graphicalStyleName, ref arrImageData, nSize) && arrImageData != null)
                                                {
                                                    if (g_processDlg != null)
                                                    {
                                                        g_processDlg.SetText(string.Format(Resources.IDS_CREATE_IMAGE_TXT, graphicalStyleName));
                                                        g_processDlg.ProgressStepTo(g_Index++);
                                                    }
                                                    w.WriteStartElement("ImageData");
                                                    w.WriteBase64(arrImageData, 0, arrImageData.Length);
                                                    w.WriteEndElement();
                                                }
                                            }

                                            // Closes the Class element; it is written even when no
                                            // style name or image was found.
                                            w.WriteEndElement();
                                        }
                                    }
                                }
                            }
                        }
                        // Closes the BaseClass; the return then ends this call, so one leaf writes
                        // the whole group for its base.
                        w.WriteEndElement();
                        return;
                    }
                    // Descends into a table that has its own derived tables; after it returns, the
                    // loop continues with the next derived table of inTable.
                    WriteToFile(curTable);
                }
            }
        }
    }
    #endregion
    /// <summary>
    /// This API Provides the info @Block(Group name) and IsAllByBlock(Entities Color and Transparency is ByBlock in Block).
    /// </summary>
    /// <param name="btrId">BlockTable Record ID</param>
    /// <returns>*BlockTableRecordInfo containing info</returns>
    public static BlockTableRecordInfo GetBlockInfo(ObjectId btrId)
    {
        //make sure the symbol table id is valid
        if (btrId.IsNull || !btrId.IsValid)
        {
            return null;
        }

        Database symDB = btrId.Database;

        if (null == symDB)
        {
            return null;
        }

        // From here on the info object is returned, with default fields if anything below throws;
        // null comes only from an invalid id, a missing database or an id that is not a block
        // table record.
        BlockTableRecordInfo pBlockTableRecordInfo = new BlockTableRecordInfo();

        // creat transaction and start the symbol table 
        using Transaction pTransaction = symDB.TransactionManager.StartTransaction();
        BlockTableRecordEnumerator btrEnumerator = null;
        try
        {
            BlockTableRecord pBlockTableRecord = pTransaction.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
            if (null == pBlockTableRecord)
            {
                return null;
            }
            // Starts true, so a block with no entities counts as all ByBlock. Color index 0 is
            // ByBlock in AutoCAD; the first entity with another index or with non-ByBlock
            // transparency sets false and ends the scan.
            bool isAllByBlock = true;
            btrEnumerator = pBlockTableRecord.GetEnumerator();
            while (btrEnumerator.MoveNext())
            {
                ObjectId entId = btrEnumerator.Current;
                // Opened for read only; an erased entity throws and the catch returns the info
                // with defaults.
                Entity entity = pTransaction.GetObject(entId, OpenMode.ForRead) as Entity;
                if (null != entity)
                {
                    if (entity.ColorIndex != 0)
                    {
                        isAllByBlock = false;
                        break;
                    }
                    else if (!entity.Transparency.IsByBlock)
                    {
                        isAllByBlock = false;
                        break;
                    }
                }
            }
            pBlockTableRecordInfo.BlockName = pBlockTableRecord.Name;
            pBlockTableRecordInfo.IsAllByBlock = isAllByBlock;
            // When an exception skips this commit, disposing the transaction at the end of the
            // method aborts it; only reads were made either way.
            pTransaction.Commit();
        }
        catch
        {
        }
        finally
        {
            // Disposed explicitly because the enumerator is obtained from GetEnumerator outside a
            // foreach.
            if (null != btrEnumerator)
            {
                btrEnumerator.Dispose();
            }
        }
        return pBlockTableRecordInfo;
    }
}
