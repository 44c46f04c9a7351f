/*
 * Holds shared static helpers for the spec and catalog editors. It defines the string keys used to
 * index part properties, decides whether a valve part gets an actuator, and converts GDI bitmaps
 * and icons into WPF images. It also compares and sorts size values and size expressions, opens
 * the actuator catalog and packaged databases, parses command-line switches and builds settings
 * and resource paths. The Part-based HaveActuator overloads read the body family id and short
 * description from the part, then pass them to either the spec rule or the catalog rule. The
 * static cat field caches the actuator catalog once GetActuatorCatalog has opened it. The unit
 * lists are built on first access and reused after that.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Res = Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties.Resources;

using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Common;



namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Summary description for HelperUtils.
    /// </summary>
    public class HelperUtils
    {
        /// <summary>
        /// These must stay const because ProcessCommandLineArguments uses them as case labels,
        /// which C# only allows for compile-time constants. Arguments are upper-cased before
        /// matching, so "/product" also matches.
        /// </summary>
        public const string ProductCommandLineArgument = "/PRODUCT";
        public const string LanguageCommandLineArgument = "/LANGUAGE";

        /// <summary>
        /// Frees a GDI object handle. loadBitmap and loadIcon call it in their finally blocks,
        /// because every GetHbitmap call creates a new GDI bitmap that the managed runtime does not
        /// release on its own.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr handle);

        // PartSizeProperties
        public static string BlockInfo = "BlockInfo";
        /// <summary>
        /// Part size property keys, used as indexers such as part[ShortDescription] and in
        /// PropertyNames.Contains checks. These are mutable static fields rather than constants, so
        /// code could reassign them at run time.
        /// </summary>
        public static string Quantity = "Quantity";
        public static string DoNotInclude = "DoNotInclude";
        public static string PartSizeLongDesc = "PartSizeLongDesc";
        public static string ShortDescription = "ShortDescription";
        public static string NominalDiameter = "NominalDiameter";
        public static string NominalUnit = "NominalUnit";
        public static string Length = "Length";
        public static string Size = "Size";
        /// <summary>
        /// The field name and the stored key differ here: the property actually looked up is
        /// "MatchingPipeOd", not "OuterDiameter".
        /// </summary>
        public static string OuterDiameter = "MatchingPipeOd";
        public static string EndType = "EndType";

        // PartFamilyProperties
        public static string PnPClassName = "PnPClassName";
        /// <summary>
        /// Part family property keys. IndustryStd stores "CompatibleStandard", so code should
        /// search for the value rather than the field name.
        /// </summary>
        public static string PartFamilyLongDesc = "PartFamilyLongDesc";
        public static string PressureClass = "PressureClass";
        public static string Schedule = "Schedule";
        public static string Facing = "Facing";
        public static string Material = "Material";
        public static string MaterialCode = "MaterialCode";
        public static string ItemCode = "ItemCode";
        public static string CatalogId = "CatalogId";
        public static string PartCategory = "PartCategory";
        public static string PartSubType = "PartSubType";
        public static string IndustryStd = "CompatibleStandard";
        public static string DesignPressureFactor = "DesignPressureFactor";
        public static string DesignStd = "DesignStd";
        public static string WallThickness = "WallThickness";
        public static string LengthUnit = "LengthUnit";
        public static string ContentDomain = "ContentDomain";
        public static string Manufacturer = "Manufacturer";
        public static string Weight = "Weight";
        public static string WeightUnit = "WeightUnit";
        public static string LinearWeight = "LinearWeight";
        public static string LinearWeightUnit = "LinearWeightUnit";
        public static string PortName = "PortName";
        /// <summary>
        /// GeometrDefinition and ContentGeometryParamDefinition hold the same string, so both
        /// address one property.
        /// </summary>
        public static string GeometrDefinition = "ContentGeometryParamDefinition";
        public static string EngagementLength = "EngagementLength";
        public static string FlangeThickness = "FlangeThickness";
        public static string FlangeStd = "FlangeStd";
        public static string GasketStd = "GasketStd";
        public static string ConnectionPortCount = "ConnectionPortCount";
        public static string ContentGeometryTemplate = "ContentGeometryTemplate";
        public static string ContentGeometryParamDefinition = "ContentGeometryParamDefinition";
        public static string ContentIsoSymbolDefinition = "ContentIsoSymbolDefinition";
        public static string PartFamilyId = "PartFamilyId";
        public static string CatalogPartFamilyId = "CatalogPartFamilyId";
        public static string ComponentDesignation = "ComponentDesignation";
        public static string Shop_Field = "Shop_Field";

        // pipingtypehelper
        public static string EngineeringItems = "EngineeringItems";
        /// <summary>
        /// Part type and class names. HaveActuatorForSpec matches against Valve, while
        /// HaveActuatorForCatalog matches against ValveBody. PipeSupports contains a space, unlike
        /// the other values.
        /// </summary>
        public static string PipeRunComponent = "PipeRunComponent";
        public static string Equipment = "Equipment";
        public static string Nozzles = "Nozzles";
        public static string Nozzle = "Nozzle";
        public static string PipeSupports = "Pipe Supports";
        public static string Supports = "Supports";
        public static string Support = "Support";
        public static string UndefinedET = "Undefined_ET";
        public static string SizeRecordId = "SizeRecordId";
        public static string Port = "Port";
        public static string Valves = "Valves";
        public static string Valve = "Valve";
        public static string ValveBody = "ValveBody";
        public static string ValveBodyType = "ValveBodyType";
        public static string ValveActuator = "ValveActuator";
        public static string ValveBodyFamilyId = "ValveBodyFamilyId";
        public static string ValveBodyPartSizeId = "ValveBodyPartSizeId";
        public static string ValveAlignment = "ValveAlignment";
        public static string ValveDetail = "ValveDetail";
        public static string ActuatorFamilyId = "ActuatorFamilyId";
        public static string ActuatorFamilyName = "ActuatorFamilyName";
        public static string ActuatorType = "ActuatorType";
        public static string ActuatorWidth = "ActuatorWidth";
        public static string ActuatorHeight = "ActuatorHeight";
        public static string ActuatorPartSizeId = "ActuatorPartSizeId";
        public static string DefaultOperator = "DefaultOperator";
        public static string OperatorWidth = "OperatorWidth";
        public static string OperatorHeight = "OperatorHeight";
        public static string OperatorType = "OperatorType";
        public static string ReducingDiameter = "ReducingDiameter";
        /// <summary>
        /// Port-qualified keys made of a port prefix, a dot and the property name. They read the
        /// nominal diameter of the second and third connection ports.
        /// </summary>
        public static string Port2Diameter = "S2.NominalDiameter";
        public static string Port3Diameter = "S3.NominalDiameter";
        public static string ReducingParts = "ReducingParts";
        public static string FlowDependent = "FlowDependent";
        public static string Offset = "Offset";
        public static string ControlValve = "ControlValve";
        public static string Relief = "Relief";
        public static string Check = "Check";
        public static string Pipe = "Pipe";

        //data property
        public static string BoltSet = "BoltSet";
        /// <summary>
        /// Keys for bolt-set data properties. CatReferences stores "CatalogReference", which is the
        /// singular form.
        /// </summary>
        public static string StandardBoltLength = "StandardBoltLength";
        public static string BoltCompatibleStd = "BoltCompatibleStd";
        public static string BoltSize = "BoltSize";
        public static string StandardLength = "StandardLength";
        public static string CatReferences = "CatalogReference";

        // catalog reference
        public static string CatReferenceType = "Plant/SpecificationEditor/CatalogReferences";
        /// <summary>
        /// A relative path that uses a Windows backslash separator. It is combined with a base
        /// folder elsewhere.
        /// </summary>
        public static string CatReferenceUri = "editor\\CatalogReferences.xml";

        /// <summary>
        /// Stored without a leading dot, so callers that compare it against Path.GetExtension
        /// output must add the dot themselves.
        /// </summary>
        public static string LongDescStyleFileExt = "lds";

        // actuator and check and relief valves
        public static string[] ValveWithoutActuators = { "check", "relief" };


        // graphical chooser constants
        public static string Preview = "Previews";
        /// <summary>
        /// Internal column keys for the graphical chooser. Each one is paired with the localized
        /// display name in the *Disp field of the same stem below.
        /// </summary>
        public static string Sizes = "Sizes";
        public static string ShapeName = "ShapeName";
        public static string BlockName = "BlockName";
        public static string DwgPath = "DwgPath";
        public static string ScriptPath = "ScriptPath";
        public static string Skey = "SKEY";
        public static string Type = "TYPE";

        /// <summary>
        /// Localized column captions, read from the resource table once during static
        /// initialization of the class. They reflect the UI culture that is active at that moment.
        /// </summary>
        public static string PreviewDisp = Res.IDS_CB_EXCEL_DISP_COLUMN_PREVIEW;
        public static string SizesDisp = Res.IDS_CB_EXCEL_DISP_COLUMN_SIZES;
        public static string ShapeNameDisp = Res.IDS_CB_EXCEL_DISP_COLUMN_SHAPENAME;
        public static string BlockNameDisp = Res.IDS_CB_EXCEL_DISP_COLUMN_BLOCKNANME;
        public static string DwgPathDisp = Res.IDS_CB_EXCEL_DISP_COLUMN_DWGPATH;
        public static string ScriptPathDisp = Res.IDS_CB_EXCEL_DISP_COLUMN_SCRIPTPATH;
        public static string SkeyDisp = Res.IDS_CB_EXCEL_DISP_COLUMN_SKEY;
        public static string TypeDisp = Res.IDS_CB_EXCEL_DISP_COLUMN_TYPE;

        // Weight list to use in converter
        public static List<string> WeightUnits
        {
            // Built lazily on first read. The same list instance is returned on every later call,
            // so any change a caller makes to it is seen by every other caller.
            get
            {
                // This getter reads LB and KG at access time rather than during static
                // initialization, so the order of the field declarations below does not matter.
                if (S_WeightUnits == null)
                {
                    string[] units = { LB, KG };
                    S_WeightUnits = new List<string>(units);
                }
                return S_WeightUnits;
            }
        }

        /// <summary>
        /// These comma-separated forms are separate literals, not built from LB, KG, LBFT and KGM,
        /// so changing one of those fields does not change these strings.
        /// </summary>
        public static string WeightUnitsString = "LB,KG";
        public static string LinearWeightUnitsString = "LB/FT,KG/M";
        public static string LB = "LB";
        public static string KG = "KG";
        private static List<string> S_WeightUnits = null;

        // Linear Weight list to use in converter
        public static List<string> LinearWeightUnits
        {
            // Built lazily the same way as WeightUnits, and shared in the same way: every caller
            // gets the one cached list.
            get
            {
                if (S_LinearWeightUnits == null)
                {
                    string[] LinearUnits = { LBFT, KGM };
                    S_LinearWeightUnits = new List<string>(LinearUnits);
                }
                return S_LinearWeightUnits;
            }
        }
        public static string LBFT = "LB/FT";
        public static string KGM = "KG/M";
        private static List<string> S_LinearWeightUnits = null;

        /// <summary>
        /// Returns the localized name of the command that checks for updates from the catalog.
        /// </summary>
        public static string GetUpdateCheckCommandName()
        {
            return Res.IDS_SLV_CM_CHECKUPDATEFROMCATALOG;
        }

        #region Actuator

        /// <summary>
        /// determines whether a valve should have an actuator in the target catalog (from Catlaog WB)
        /// </summary>
        /// <param name="type"></param>
        /// <param name="shortdescrip"></param>
        /// <param name="BodyPFId"></param>
        /// <param name="pr"></param>
        /// <param name="isSpec"></param>
        /// <returns></returns>
        public static bool HaveActuator(string type, string shortdescrip, string BodyPFId, PartsRepository.PartsRepository pr, bool isSpec)
        {
            // The isSpec flag picks which rule applies. Spec parts are judged by the repository's
            // actuator map. Catalog parts are judged by type and description text only.
            if (isSpec)
            {
                return HaveActuatorForSpec(type, BodyPFId, pr);
            }
            else
            {
                return HaveActuatorForCatalog(type, shortdescrip);
            }
        }

        /// <summary>
        /// determines if the valve should have an actuator in the source catalog (from Spec Editor)
        /// </summary>
        /// <param name="part"></param>
        /// <param name="IsSpec"></param>
        /// <returns></returns>
        /// <summary>HaveActuator for a part of a spec or of a catalog, as its repository tells.</summary>
        public static bool HaveActuator(Part part)
        {
            // If part is null, the pattern test sees a null repository and yields false, and the
            // two-argument overload then returns false because part is null.
            return HaveActuator(part, part?.Repository is PartsRepository.Specification.PipePartSpecification);
        }

        public static bool HaveActuator(Part part, bool IsSpec)
        {
            // A null part returns false before any property is accessed.
            if (part == null)
            {
                return false;
            }

            string BodyPFId = string.Empty;
            // Each property is read only if the part defines it. A missing body family id stays
            // empty, and HaveActuatorForSpec then returns false.
            if (part.PropertyNames.Contains(HelperUtils.ValveBodyFamilyId))
            {
                BodyPFId = part[HelperUtils.ValveBodyFamilyId].ToString();
            }

            string shortDescr = string.Empty;
            if (part.PropertyNames.Contains(HelperUtils.ShortDescription))
            {
                shortDescr = part[HelperUtils.ShortDescription].ToString();
            }
            // The part's own repository is passed in, so the spec rule queries the actuator map of
            // the repository that actually holds this part.
            return HaveActuator(part.PartType, shortDescr, BodyPFId, part.Repository, IsSpec);
        }

        /// <summary>
        /// determines if the valve should have an actuator in the target catalog
        /// </summary>
        /// <param name="type"></param>
        /// <param name="shortDescription"></param>
        /// <returns></returns>
        public static bool HaveActuatorForCatalog(string type, string shortDescription)
        {
            // A null or empty type never qualifies for an actuator.
            if (string.IsNullOrEmpty(type))
            {
                return false;
            }

            // The match on ValveBody ignores case. For example, type "valvebody" with description
            // "Gate Valve" returns true, while "Swing Check Valve" returns false because the
            // description contains "check".
            if (string.Compare(type, ValveBody, StringComparison.OrdinalIgnoreCase) == 0 && !IsCatalogCheckValve(shortDescription))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// determines whether the valve is a check valve (from Catlaog WB)
        /// </summary>
        /// <param name="shortDescription"></param>
        /// <returns></returns>
        public static bool IsCatalogCheckValve(string shortDescription)
        {
            // A missing description is treated as "not a check or relief valve", so a ValveBody
            // with no description does get an actuator.
            if (string.IsNullOrEmpty(shortDescription))
            {
                return false;
            }

            // Matches by substring on the lower-cased text. For example, "Pressure Relief Valve"
            // becomes "pressure relief valve", which contains "relief", so it returns true.
            foreach (string name in ValveWithoutActuators)
            {
                if (shortDescription.ToLower().Contains(name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// determines if the valve should have an actuator in the source catalog (from Spec Editor)
        /// </summary>
        /// <param name="type"></param>
        /// <param name="BodyPFId"></param>
        /// <param name="pr"></param>
        /// <returns></returns>
        public static bool HaveActuatorForSpec(string type, string BodyPFId, PartsRepository.PartsRepository pr)
        {
            // The spec rule needs all three inputs. If any is missing, it reports no actuator
            // rather than throwing.
            if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(BodyPFId) || pr == null)
            {
                return false;
            }
            // Only the type "Valve" (case ignored) is considered here. ValveBody and every other
            // type return false.
            if (string.Compare(type, Valve, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            // Guid.Parse throws FormatException on text that is not a GUID, and this method does
            // not catch it.
            Guid valvePartFamilyID = Guid.Parse(BodyPFId);
            // If the repository maps at least one actuator entry to the body's family, the valve
            // gets an actuator. An empty result means it does not.
            PartsRepository.Part[] actuatorEntries = pr.SelectValveActuatorMapEntries(valvePartFamilyID);
            if (actuatorEntries.Length != 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region content source
        /// <summary>
        /// load a bitmap into System.Windows.Media.Imaging.BitmapSource
        /// </summary>
        /// <param name="source">
        /// Source bitmap
        /// </param>
        /// <returns>
        /// The corresponding BitmapSource
        /// </returns>
        public static BitmapSource loadBitmap(System.Drawing.Bitmap source)
        {
            // A null source gives a null BitmapSource without creating any GDI handle.
            if (source == null)
            {
                return null;
            }

            // GetHbitmap creates a new GDI bitmap. The finally block deletes it once the
            // BitmapSource has been created, even if creation throws.
            IntPtr ip = source.GetHbitmap();
            try
            {
                // FromWidthAndHeight keeps the source's pixel dimensions, and Int32Rect.Empty
                // takes the whole bitmap.
                return
                    System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(source.Width, source.Height));
            }
            finally
            {
                DeleteObject(ip);
            }
        }

        /// <summary>
        /// load an icon into System.Windows.Media.Imaging.BitmapSource
        /// </summary>
        /// <param name="source">
        /// Source icon
        /// </param>
        /// <returns>
        /// The corresponding BitmapSource
        /// </returns>
        public static BitmapSource loadIcon(System.Drawing.Icon source)
        {
            if (source == null)
            {
                return null;
            }

            // The icon is first converted to a Bitmap so that a GDI handle can be obtained from
            // it. FromEmptyOptions keeps the image at its native size.
            IntPtr ip = source.ToBitmap().GetHbitmap();
            try
            {
                return
                    System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(ip);
            }
        }

        /// <summary>
        /// Prints out error messages
        /// </summary>
        /// <param name="e"></param>
        public static void PrintException(System.Exception e, bool bShowMsgBox = true)
        {
            // Walks the inner-exception chain from outermost to innermost and appends one line per
            // level. For example, an outer "Open failed" wrapping an inner "File not found"
            // produces "Open failed\nFile not found\n". Each message is also written to the
            // console.
            string msg = "";

            while (e != null)
            {
                msg += e.Message;
                msg += "\n";
                //Verbose!
                System.Console.WriteLine(e.Message);
                e = e.InnerException;
            }

            // Passing false only writes to the console, which suits callers that report errors
            // some other way.
            if (bShowMsgBox == true)
            {
                System.Windows.MessageBox.Show(msg, Res.IDS_DLG_TITLE_ERROR);
            }
        }
        #endregion

        #region Graphics Support
        /// <summary>
        /// The cached actuator catalog, filled by GetActuatorCatalog. Once opened, it stays open
        /// and is reused for the rest of the process.
        /// </summary>
        private static PipePartCatalog cat = null;

        #region SpecialRows
        /// <summary>
        /// returns a special string to identify a special row which is
        /// then used in the datatable to identify a row as special so it
        /// can be painted differently.
        /// 
        /// This string may not appear in the classification tree.
        /// </summary>
        /// <param name="RowType"></param>
        /// <returns></returns>
        public static string GetSpecialRowString(SpecialRowType RowType)
        {
            // eNone and any value not listed below both map to the empty string, so such rows are
            // not marked as special.
            switch (RowType)
            {
                case SpecialRowType.eNone: return "";
                case SpecialRowType.eFileDetails: return "FILEDETAILS";
                case SpecialRowType.eConversionError: return "CONVERSIONERROR";
                case SpecialRowType.eClassSeperator: return "CLASSSEPERATOR";
                case SpecialRowType.eEmptySeperator: return "EMPTYSEPERATOR";
                case SpecialRowType.eTypeSeperator: return "TYPESEPERATOR";
                case SpecialRowType.eHeader: return "HEADER";
                case SpecialRowType.eNotes: return "NOTES";
                case SpecialRowType.eInvalidFilters: return "INVALIDFILTERS";
            }
            return "";
        }
        #endregion SpecialRows

        #region GetSymbolForPart
        /// <summary>
        /// Yields GraphicsThumbnail objects for all actuators that can be loaded
        /// from the actuator catalog
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<GraphicsThumbnail> GetActuatorGraphicsThumbnail(PipePartCatalog cat)
        {
            // An iterator: none of this code runs until the result is enumerated. It reads from
            // the catalog passed in as the cat parameter, which hides the static cat field.
            PnP3dContentConfig contentConfig = PnP3dContentConfig.GetInstance();

            if (contentConfig == null)
            {
                yield break;
            }

            // If the actuator catalog file is not in the common content pack folder, the method
            // yields nothing, even when a catalog object was passed in.
            string fileName = System.IO.Path.Combine((contentConfig.CPackCommon as PnP3dContentPack).Path, "Actuator Catalog.acat");
            if (File.Exists(fileName))
            {
                if (cat == null)
                {
                    yield break;
                }

                // Selects the parts of the ValveActuator type. A null result ends the enumeration.
                PartQueryResults res = cat.SelectParts(HelperUtils.ValveActuator, null);
                if (res == null)
                {
                    yield break;
                }
                Part part = null;
                Bitmap image = null; // PreviewImage
                Bitmap sizeimage = null; // Sizing Image

                PnP3dACPAdapter ada = new PnP3dACPAdapter();

                // NextPart returns null when the results are exhausted.
                while ((part = res.NextPart()) != null)
                {
                    // Parts whose geometry domain has no matching content adapter are skipped
                    // rather than yielded without images.
                    if (GetPartGeomertyImage(part, ref image, ref sizeimage))
                    {
                        GraphicsThumbnail thumbnail = new GraphicsThumbnail();

                        thumbnail.Image = loadBitmap(image);
                        // For block-based geometry ("BLK"), the preview image also serves as the
                        // sizing image.
                        if (part.Geometry.Domain == "BLK")
                        {
                            thumbnail.SizeImage = loadBitmap(image);
                        }
                        else
                        {
                            thumbnail.SizeImage = loadBitmap(sizeimage);
                        }

                        // build the description starting with the short tip
                        // and, if that doesn't work - the longdescription
                        thumbnail.Description = ada.getMetaData(part.Geometry.Name).ShortTip;

                        // When the adapter metadata has no short tip, the part family long
                        // description is used instead.
                        if (thumbnail.Description == null)
                        {
                            thumbnail.Description = part[HelperUtils.PartFamilyLongDesc].ToString();
                        }

                        thumbnail.PartFamilyId = part.PartFamilyID;

                        yield return thumbnail;
                    }
                }
            }
        }

        /// <summary>
        /// gets both preview image and sizing image: First look up adapter, then use adapter to get the images
        /// </summary>
        /// <param name="part"></param>
        /// <param name="PreviewImage"></param>
        /// <param name="SizeImage"></param>
        /// <returns></returns>
        public static bool GetPartGeomertyImage(Part part, ref System.Drawing.Bitmap PreviewImage, ref System.Drawing.Bitmap SizeImage)
        {
            // Each step is checked for null. The ref bitmaps are assigned only when an adapter is
            // found, so on a false result the caller's variables keep the values they had before.
            bool valid = false;
            if (part != null)
            {
                PartGeometry pg = part.Geometry;
                if (pg != null)
                {
                    // The geometry domain string is the key used to look up the content adapter.
                    string partAdpterID = pg.Domain; // this is the adapter domain
                    if (string.IsNullOrEmpty(partAdpterID) == false)
                    {
                        PnP3dContentManager pm = PnP3dContentManager.getContentManager();
                        if (pm != null)
                        {
                            PnP3dContentAdapter adapter = pm.findAdapterByContentDomain(partAdpterID);
                            if (adapter != null)
                            {
                                PreviewImage = adapter.getPreviewImage(part);
                                SizeImage = adapter.getSizingImage(part);
                                valid = true;
                            }
                        }
                    }
                }
            }
            return valid;
        }
        #endregion GetSymbolForPart

        /// <summary>
        /// Gets the actuator catalog. This object is used for many operations.
        /// It keeps the file open while the dialog is active
        /// 
        /// when done with it, no special cleanup is necessary (GC handles it)
        /// </summary>
        /// <returns></returns>
        public static PipePartCatalog GetActuatorCatalog()
        {
            // Opens the catalog only once and caches it in cat. A missing config or file returns
            // null without caching anything. If OpenCatalog throws, the error is swallowed and cat
            // stays null, so the next call tries again.
            if (cat == null)
            {
                PnP3dContentConfig contentConfig = PnP3dContentConfig.GetInstance();
                if (contentConfig == null)
                {
                    return null;
                }

                string actuatorCatalogPath = Path.Combine((contentConfig.CPackCommon as PnP3dContentPack).Path, "Actuator Catalog.acat");

                if (File.Exists(actuatorCatalogPath) == false)
                {
                    return null;
                }

                try
                {
                    cat = PipePartCatalog.OpenCatalog(actuatorCatalogPath);
                }
                catch (System.Exception) { }
            }
            return cat;
        }

        /// <summary>
        /// Used to convert the data  store in part sizes to display strings.
        /// Uses the toString of the object except for NDs which are special cased
        /// </summary>
        /// <param name="val"></param>
        /// <param name="units">Null to disable unit conversion</param>
        /// <returns></returns>
        public static string ValueToDisplayString(object val, string units)
        {
            // Both null and DBNull display as an empty string.
            if (val == null || val == DBNull.Value)
            {
                return String.Empty;
            }
            else
            {
                if (val is PartsRepository.NominalDiameter)
                {
                    NominalDiameter tmp = (NominalDiameter)val;

                    // Conversion is attempted only when target units are given and differ from the
                    // stored ones. If the alternative diameter has no units, the original value is
                    // kept.
                    if (!String.IsNullOrEmpty(units) && String.Compare(tmp.Units, units, StringComparison.Ordinal) != 0)
                    {
                        NominalDiameter tmp2 = tmp.GetAlternativeND(null);
                        if (!String.IsNullOrEmpty(tmp2.Units))
                        {
                            tmp = tmp2;
                        }
                    }

                    // Nominal diameters use their own display format. Every other value falls back
                    // to ToString.
                    return tmp.ToDisplayString(null);
                }
                else
                {
                    return val.ToString();
                }
            }
        }

        /// <summary>
        /// Compares two values for sorting, converting them toward targetType when their types
        /// differ. Null sorts before any value. If parsing fails, the method falls back to an
        /// ordinal string compare. For example, "10" and "9" with targetType double parse to 10.0
        /// and 9.0 and give a positive result, whereas the ordinal compare would give a negative
        /// one.
        /// </summary>
        public static int SortCompare(object value1, object value2, Type valueType, Type targetType)
        {
            int ret;

            if (value1 == null && value2 == null)
            {
                ret = 0;
            }
            else if (value1 == null)
            {
                ret = -1;
            }
            else if (value2 == null)
            {
                ret = 1;
            }
            else
            {
                bool didSubCompare = false;
                object realVal1 = value1, realVal2 = value2;

                // When the value type already matches the target, the values are compared directly
                // by the three-argument overload, with no parsing.
                if (valueType == targetType)
                {
                    didSubCompare = true;
                }
                else
                {
                    // For string values, a case-insensitive match returns 0 immediately, and an
                    // empty string sorts before any non-empty one, before any numeric parsing is
                    // tried.
                    if (valueType == typeof(string))
                    {
                        string t1 = value1.ToString();
                        string t2 = value2.ToString();
                        // case insensitive compare
                        if ((String.Compare(t1, t2, StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            return 0;
                        }
                        if (t1 == String.Empty)
                        {
                            return -1;
                        }
                        else if (t2 == String.Empty)
                        {
                            return 1;
                        }
                    }
                    // Both strings must parse to non-null nominal diameters. Otherwise the ordinal
                    // string compare at the end is used.
                    if (targetType == typeof(NominalDiameter))
                    {
                        NominalDiameter val1 = PartsRepository.NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, value1.ToString());
                        NominalDiameter val2 = PartsRepository.NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, value2.ToString());

                        if (val1.IsNull == false && val2.IsNull == false)
                        {
                            didSubCompare = true;
                            realVal1 = val1;
                            realVal2 = val2;
                        }
                    }
                    else if (targetType == typeof(double))
                    {
                        double val1;
                        bool b1 = double.TryParse(value1.ToString(), out val1);
                        double val2;
                        bool b2 = double.TryParse(value2.ToString(), out val2);

                        if (b1 && b2)
                        {
                            didSubCompare = true;
                            realVal1 = val1;
                            realVal2 = val2;
                        }
                    }
                    else if (targetType == typeof(int))
                    {
                        int val1;
                        bool b1 = int.TryParse(value1.ToString(), out val1);
                        int val2;
                        bool b2 = int.TryParse(value2.ToString(), out val2);

                        if (b1 && b2)
                        {
                            didSubCompare = true;
                            realVal1 = val1;
                            realVal2 = val2;
                        }
                    }
                }

                // After conversion, realVal1 and realVal2 are of targetType, which is the
                // precondition the three-argument overload needs for its casts.
                if (didSubCompare)
                {
                    ret = SortCompare(realVal1, realVal2, targetType);
                }
                else
                {
                    ret = string.Compare(value1.ToString(), value2.ToString(), StringComparison.Ordinal);
                }
            }

            return ret;
        }

        /// <summary>
        /// Casts both values to valueType, so they must already be of that type or the cast throws.
        /// For int the result is the difference itself, not just its sign: 7 and 3 give 4.
        /// </summary>
        public static int SortCompare(object value1, object value2, Type valueType)
        {
            int ret;

            if (valueType == typeof(NominalDiameter))
            {
                NominalDiameter nd1 = (NominalDiameter)value1;
                NominalDiameter nd2 = (NominalDiameter)value2;

                ret = nd1.CompareTo(nd2);
            }
            else if (valueType == typeof(double))
            {
                double val1 = (double)value1;
                double val2 = (double)value2;

                ret = val1.CompareTo(val2);
            }
            else if (valueType == typeof(int))
            {
                int val1 = (int)value1;
                int val2 = (int)value2;

                ret = val1 - val2;
            }
            else
            {
                ret = string.Compare(value1.ToString(), value2.ToString(), StringComparison.Ordinal);
            }

            return ret;
        }

        /// <summary>
        /// checks for size expression equality and throws out
        /// the exceptions.
        /// </summary>
        /// <param name="sizeExpression1"></param>
        /// <param name="sizeExpression2"></param>
        /// <returns></returns>
        public static int SizeExpressionCompare(string sizeExpression1, string sizeExpression2)
        {
            // Uses "x" as the separator. For example, "4x2" splits into "4" and "2".
            return SizeExpressionCompare(sizeExpression1, sizeExpression2, "x");
        }

        /// <summary>
        /// Compares size expressions segment by segment, parsing each segment as a nominal
        /// diameter. For example, "4x2" against "4x3": the first segments are equal, then 2 against
        /// 3 gives a negative result. If every compared segment matches, the expression with more
        /// segments is larger. With equal counts the result is -1.
        /// </summary>
        public static int SizeExpressionCompare(string sizeExpression1, string sizeExpression2, string sepratorChars)
        {
            bool foundResult = false;
            int ret = 0;

            // Texts that are equal ignoring case return 0 without being split.
            if (string.Compare(sizeExpression1, sizeExpression2, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // check case insensitive equality
                ret = 0;
                foundResult = true;
            }
            else
            {
                // Every character of sepratorChars is a separator on its own, so "xX" splits on
                // either case.
                char[] splitChars = sepratorChars.ToCharArray();

                string[] val1 = sizeExpression1.Split(splitChars);
                string[] val2 = sizeExpression2.Split(splitChars);

                int count = val1.Length <= val2.Length ? val1.Length : val2.Length;

                int i;
                for (i = 0; i < count; i++)
                {
                    // parse as numeric if possible

                    NominalDiameter nd1;
                    NominalDiameter nd2;

                    // A segment whose parse throws is skipped entirely: it is neither compared as
                    // a diameter nor as a string.
                    try
                    {
                        nd1 = PartsRepository.NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, val1[i]);
                        nd2 = PartsRepository.NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, val2[i]);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    // should not have partial nominal diameters
                    if (nd1.IsNull == false && nd2.IsNull == false)
                    {
                        if (nd1.Equals(nd2))
                        {
                            continue;
                        }

                        ret = nd1.CompareTo(nd2);
                        foundResult = true;
                        break;
                    }
                    else
                    {
                        // string compare x1 x2
                        int tret = String.Compare(val1[i], val2[i], StringComparison.OrdinalIgnoreCase);

                        if (tret != 0)
                        {
                            ret = tret;
                            foundResult = true;
                            break;
                        }
                    }
                }

                if (!foundResult)
                {
                    if (i < val1.Length)
                    {
                        ret = 1;
                    }
                    else
                    {
                        ret = -1;
                    }
                }
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// Attempt to load a BlockInfoCollection.  If this fails,
        /// return a new, empty, collection.
        /// </summary>
        /// <returns></returns>
        public static BlockInfoCollection GetBlockInfoCollection(string dwgPath)
        {
            // Reads block info from a sidecar file named after the drawing path with ".xml"
            // appended, for example "pump.dwg" becomes "pump.dwg.xml". A missing file or any load
            // error gives an empty collection, so the result is never null.
            BlockInfoCollection infocollection = null;
            //Regardless of failure modes in this attempt, just
            //return a new, blank collection.
            try
            {
                string infoFilePath = dwgPath + ".xml";

                if (File.Exists(infoFilePath))
                    infocollection = BlockInfoCollection.FromXml(infoFilePath);
                else
                    infocollection = new BlockInfoCollection();
            }
            catch (Exception)
            {
                infocollection = new BlockInfoCollection();
            }

            return infocollection;
        }

        /// <summary>
        /// Determines whether a dcfx file is read only or not.
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public static bool isFileReadOnly(string strFileName)
        {
            // Tries to open the file for read and write while allowing others to share it.
            // Success, or a missing file, returns false. Any exception, such as denied access or
            // an exclusive lock held elsewhere, leaves the result true.
            bool isReadOnly = true;
            try
            {
                if (File.Exists(strFileName))
                {
                    using (FileStream openStream = new FileStream(strFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite)) { }
                    isReadOnly = false;
                }
                else
                    isReadOnly = false;
            }
            catch { }

            return isReadOnly;
        }

        public static void UpdateEnvironmentVariable()
        {
            // Prepends the parent of the executable's folder to PATH. SetEnvironmentVariable
            // without a target changes only this process's environment, so native libraries in
            // that folder can be found by later loads.
            string strPnidExePath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            string vertical = Path.Combine(strPnidExePath, "..");
            // set the PATH variable.
            string oldPATH = System.Environment.GetEnvironmentVariable("PATH");
            System.Environment.SetEnvironmentVariable("PATH", vertical + ";" + oldPATH);
        }

        /// <summary>
        /// The defaults are assigned first, so every out parameter has a value even on the early
        /// return for null or empty args.
        /// </summary>
        public static void ProcessCommandLineArguments(string[] args, out string Product, out string Lang, out StringCollection FileNames)
        {
            Product = "PLNT3D";
            Lang = "en-US";
            FileNames = new StringCollection();
            if (args == null || args.Length == 0)
            {
                return;
            }
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                // Switches match regardless of case. For example, {"/language","de-DE","a.dcfx"}
                // sets Lang to "de-DE", and a.dcfx is added only if that file exists.
                switch (arg.ToUpper())
                {
                    case ProductCommandLineArgument:
                        // Next command line argument is the product name..
                        if ((i + 1) < args.Length)
                        {
                            string strProduct = args[i + 1];

                            if ((strProduct != null) && (strProduct != String.Empty))
                            {
                                Product = strProduct;
                            }
                            // The value after a switch is always consumed, even when it is empty
                            // and the default is kept. A switch given as the last argument is
                            // ignored.
                            i++;
                        }
                        break;
                    case LanguageCommandLineArgument:
                        // Next command line argument is the language name..
                        if ((i + 1) < args.Length)
                        {
                            string tmpLang = args[i + 1];

                            if ((tmpLang != null) && (tmpLang != String.Empty))
                            {
                                Lang = tmpLang;
                            }
                            i++;
                        }
                        break;
                    default:
                        // Anything that is neither switch is kept only if it names an existing
                        // file. Other text is dropped silently.
                        if (File.Exists(arg))
                        {
                            FileNames.Add(arg);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Attempt to open a PnP database with the specified name.
        /// Supports both PnP.dcfx and PnP2.0 style directory-based dbs
        /// </summary>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static PnPDatabase OpenDatabase(string dbname)
        {
            // Only names ending in .dcfx (case ignored) are opened. Any other name returns null.
            PnPDatabase db = null;

            try
            {
                if (String.Compare(System.IO.Path.GetExtension(dbname), ".dcfx", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Opens the file as a read-only package, then follows the relationship with id
                    // "DataCacheFile", but only when its type equals the expected data cache
                    // schema.
                    using (System.IO.Packaging.Package package = System.IO.Packaging.Package.Open(dbname, FileMode.Open, FileAccess.Read))
                    {
                        System.IO.Packaging.PackagePart packagepart = null;
                        System.Uri partUri = null;

                        System.IO.Packaging.PackageRelationship packagerelationship = package.GetRelationship("DataCacheFile");
                        if (packagerelationship != null)
                        {
                            if (String.Compare(packagerelationship.RelationshipType, "http://schemas.autodesk.com/opc/2006/Project/DataCache", StringComparison.Ordinal) == 0)
                            {
                                string cachePath = packagerelationship.TargetUri.ToString();

                                // Resolves the relationship target against the package root to get
                                // the part URI whose stream holds the database.
                                partUri = System.IO.Packaging.PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), packagerelationship.TargetUri);
                                packagepart = package.GetPart(partUri);

                                db = PnPDatabase.Open(dbname, packagepart.GetStream());
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are shown to the user, and null is returned instead of throwing.
                PrintException(e, true);
            }
            return db;
        }

        // REGISTRY KEY HANDLING -- the Spec and Catalog editor both store
        // several things in the registry and there is a bit of processing to
        // be done when reading/writing from the registry.

        /// <summary>
        /// Gets the SpecEditor folder in the user's local app data folder.
        /// If the directory does not exist, it creates it and returns the name
        /// </summary>
        /// <returns></returns>
        public static string GetSpecEditorLocalAppPath()
        {
            // Combines local app data with a fixed two-level subfolder and creates the folder when
            // it is missing, so callers can write into it right away.
            string str = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            //verticals need to go in their own subfolder..
            str = Path.Combine(str, "Autodesk");
            str = Path.Combine(str, "AutoCAD Plant 3D");
            if (System.IO.Directory.Exists(str) == false)
            {
                System.IO.Directory.CreateDirectory(str);
            }
            return str;
        }
        /// <summary>
        /// The spec template file lives in the vertical environment path read from the local
        /// machine registry.
        /// </summary>
        public static string GetSpecTemplatePath()
        {
            return Path.Combine(Common.RegUtils.GetLocalMachineVerticalEnvPath(), "Pn3DSpecSchema.dcfx");
        }

        /// <summary>
        /// The catalog counterpart of GetSpecTemplatePath, in the same folder.
        /// </summary>
        public static string GetCatalogTemplatePath()
        {
            return Path.Combine(Common.RegUtils.GetLocalMachineVerticalEnvPath(), "Pn3DCatalogSchema.dcfx");
        }

        /// <summary>
        /// Any failure of the registry read returns an empty string rather than an exception.
        /// </summary>
        public static string GetLDStylesPath()
        {
            try
            {
                return RegUtils.GetHKLMAcadRegKeyValueString("SpecEditor", "LDStylesFolder");
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Returns an appropriate string reader for the active culture info based on
        /// the exe file, which is used to derive the path to the localed pnid resources.
        /// </summary>
        /// <param name="exePath"></param>
        /// <returns></returns>
        public static AppStringTableReader GetDisplayStringReader(string exePath, bool bCatalogBuilder)
        {
            // A null or empty exePath returns a reader with no files set.
            AppStringTableReader reader = new AppStringTableReader();

            if (String.IsNullOrEmpty(exePath))
            {
                return reader;
            }

            string verticalPath = Path.GetDirectoryName(exePath);

            CultureInfo culture = CultureInfo.CurrentUICulture;

            // Paths are built from the current UI culture name. For "de-DE", the translation file
            // is "<exe folder>\de-DE\DisplayNames.xml". The customization file is "de-DE.xml"
            // under roaming app data, in the SpecAndCatalogEditor subfolder, or in CatalogBuilder
            // when bCatalogBuilder is true.
            string transFile = Path.Combine(verticalPath, culture.Name);
            transFile = Path.Combine(transFile, "DisplayNames.xml");

            string custfileFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string custFile = Path.Combine(custfileFolder, @"SpecAndCatalogEditor\" + culture.Name + ".xml");

            if (bCatalogBuilder)
            {
                custFile = Path.Combine(custfileFolder, @"CatalogBuilder\" + culture.Name + ".xml");
            }

            reader.TranslationFile = transFile;
            reader.CustomizationFile = custFile;
            return reader;
        }
    }

    /// <summary>PrintException in the extension form the spec editor calls (e.PrintException(true)).</summary>
    public static class HelperUtilsExceptionExtensions
    {
        /// <summary>
        /// Forwards to HelperUtils.PrintException. Unlike that method, this form has no default, so
        /// bShowMsgBox must always be passed.
        /// </summary>
        public static void PrintException(this System.Exception e, bool bShowMsgBox)
        {
            HelperUtils.PrintException(e, bShowMsgBox);
        }
    }
}
