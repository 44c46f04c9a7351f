/*
 * Static helpers for a WPF catalog-building tool that works on AutoCAD drawings and a parts
 * repository. The class holds the string keys used to index part properties and select parts, and
 * it converts GDI images for WPF. It also compares and sorts display values and size expressions,
 * builds sorted nominal-diameter lists, writes long descriptions onto parts, and keeps a
 * recent-template list in a per-user XML file. Finally, it copies a named block into a per-family
 * drawing file. Shared static state is a lazily created adapter, a flag pairing InitACADRuntime
 * with TerminateACADRuntime, and a cached ND-to-OD XmlDocument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.Threading;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.LegacyBridge;
using Autodesk.ProcessPower.SpecDataProvider;
using Autodesk.ProcessPower.Data;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PartsListPopulator;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PnP3dCommonMgd;

using Autodesk.AutoCAD.DatabaseServices.Filters;
using System.Windows.Controls;
using System.Drawing;
using System.Windows.Interop;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using CatalogBuilderUI.Models;

namespace CatalogBuilderUI
{
    /// <summary>
    /// Every member is static, so the class acts as a namespace of helpers, and its three static
    /// fields are shared by all callers in the process.
    /// </summary>
    public class HelperUtils
    {
        #region Constance
        /// <summary>
        /// These public strings are property and table keys: the code uses them as indexers on Part
        /// (for example part[PartFamilyLongDesc]), as the part type passed to SelectParts, and as
        /// unit tokens.
        /// </summary>
        static public string BlockInfo = "BlockInfo"; 
        static public string Quantity = "Quantity";
        static public string DoNotInclude = "DoNotInclude";
        static public string PartSizeLongDesc = "PartSizeLongDesc";
        static public string ShortDescription = "ShortDescription";
        static public string NominalDiameter = "NominalDiameter";
        static public string NominalUnit = "NominalUnit";
        static public string Length = "Length";
        static public string Size = "Size";
        /// <summary>
        /// The field named OuterDiameter holds the key "MatchingPipeOd", so anything indexed
        /// through it reads or writes that key.
        /// </summary>
        static public string OuterDiameter = "MatchingPipeOd";
        static public string EndType = "EndType";
        static public string PnPClassName = "PnPClassName";
        static public string PartFamilyLongDesc = "PartFamilyLongDesc";
        static public string PressureClass = "PressureClass";
        static public string Schedule = "Schedule";
        static public string Facing = "Facing";
        static public string Material = "Material";
        static public string MaterialCode = "MaterialCode";
        static public string CatalogId = "CatalogId";
        static public string PartCategory = "PartCategory"; 
        static public string PartSubType = "PartSubType"; 
        static public string IndustryStd = "CompatibleStandard";
        static public string DesignPressureFactor = "DesignPressureFactor";
        static public string DesignStd = "DesignStd";
        static public string WallThickness = "WallThickness";
        static public string LengthUnit = "LengthUnit";
        static public string ContentDomain = "ContentDomain";
        static public string Manufacturer = "Manufacturer";
        static public string Weight = "Weight";
        static public string WeightUnit = "WeightUnit";
        static public string LinearWeight = "LinearWeight";
        static public string LinearWeightUnit = "LinearWeightUnit";
        static public string PortName = "PortName";
        /// <summary>
        /// GeometrDefinition and ContentGeometryParamDefinition hold the same key string, so either
        /// name reaches the same property.
        /// </summary>
        static public string GeometrDefinition = "ContentGeometryParamDefinition";
        static public string EngagementLength = "EngagementLength";
        static public string FlangeStd = "FlangeStd";
        static public string GasketStd = "GasketStd";
        static public string ConnectionPortCount = "ConnectionPortCount"; 
        static public string ContentGeometryTemplate = "ContentGeometryTemplate";
        static public string ContentGeometryParamDefinition = "ContentGeometryParamDefinition";
        static public string ContentIsoSymbolDefinition = "ContentIsoSymbolDefinition";
        static public string PartFamilyId = "PartFamilyId"; 
        static public string CatalogPartFamilyId = "CatalogPartFamilyId"; 

        /// <summary>
        /// UpdateLongDescription(string, string, PartsRepository) passes this value to SelectParts
        /// to enumerate the parts it rewrites.
        /// </summary>
        static public string EngineeringItems = "EngineeringItems";
        static public string Equipment = "Equipment";
        static public string SizeRecordId = "SizeRecordId"; 
        static public string Port = "Port";
        static public string Valves = "Valves";
        static public string Valve = "Valve";
        static public string ValveBody = "ValveBody";
        static public string ValveBodyType = "ValveBodyType";
        static public string ValveActuator = "ValveActuator";
         static public string ValveBodyFamilyId = "ValveBodyFamilyId";
        static public string ValveBodyPartSizeId = "ValveBodyPartSizeId"; 
        static public string ValveAlignment = "ValveAlignment";
        static public string ValveDetail = "ValveDetail";
        static public string ActuatorFamilyId = "ActuatorFamilyId";
        static public string ActuatorFamilyName = "ActuatorFamilyName";
        static public string ActuatorType = "ActuatorType";
        static public string ActuatorWidth = "ActuatorWidth";
        static public string ActuatorHeight = "ActuatorHeight";
        static public string ActuatorPartSizeId = "ActuatorPartSizeId"; 
        static public string DefaultOperator = "DefaultOperator";
        static public string OperatorWidth = "OperatorWidth";
        static public string OperatorHeight = "OperatorHeight";
        static public string OperatorType = "OperatorType";
        static public string ReducingDiameter = "ReducingDiameter";
        /// <summary>
        /// Port2Diameter and Port3Diameter are dotted keys with "S2." and "S3." prefixes; use them
        /// exactly as written when indexing parts.
        /// </summary>
        static public string Port2Diameter = "S2.NominalDiameter";
        static public string Port3Diameter = "S3.NominalDiameter";
        static public string ReducingParts = "ReducingParts";
        static public string FlowDependent = "FlowDependent";
        static public string Offset = "Offset";
        static public string ControlValve = "ControlValve";
        static public string Relief = "Relief";
        static public string Check = "Check";
        /// <summary>
        /// GetNDRangeList compares a range's Unit against MM: only an exact "mm" selects metric,
        /// and anything else, including Inch, selects imperial.
        /// </summary>
        static public string Inch = "in";
        static public string MM = "mm";

        /// <summary>
        /// GetLongDescriptionStyle appends this extension after a dot, so a style named X is loaded
        /// from the file X.lds.
        /// </summary>
        static public string LongDescStyleFileExt = "lds";

        static public string ClassName = "ClassName";
        static public string PropertyName = "PropertyName";
        static public string PropertyDisplayName = "PropertyDisplayName";
        static public string PropertyType = "PropertyType";
        static public string PropertyLength = "PropertyLength";
        static public string PropertyDefaultValue = "PropertyDefaultValue";
        static public string PropertyEditor = "PropertyEditor";


        /// <summary>
        /// Created on first read of ACPAdapter; if the constructor throws, the field stays null and
        /// the next read tries again.
        /// </summary>
        static Autodesk.ProcessPower.PnP3dContentMgd.PnP3dACPAdapter m_acpAdapter = null;
        /// <summary>
        /// Set by InitACADRuntime and cleared by TerminateACADRuntime, so repeated init calls do
        /// nothing until a terminate has run.
        /// </summary>
        static private bool S_ACADRuntimeInited = false;
        /// <summary>
        /// Cached by GetOriginalDefaultODByND on its first call and reused by later calls without
        /// reloading the file.
        /// </summary>
        static private System.Xml.XmlDocument S_NDToODXmlDoc = null;

        #endregion

        #region native functions
        /// <summary>
        /// Frees the HBITMAP handles that loadBitmap and loadIcon obtain from GetHbitmap; GDI
        /// handles are not released by the garbage collector.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr handle);

        // Access Windows API
        // Holds window data (Maximize, Minimize, Close etc.)
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hwnd, int nIndex);

        // You can change the style of the window with this
        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hMenu, int nIndex, int dwNewLong);

        // Required updates
        [DllImport("user32.dll")]
        static extern int SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);
        #endregion

        #region check timebomb
        /// <summary>
        /// When the time limit is enabled, every call shows a message box: either the ended message
        /// (returning true) or a days-left message (returning false). When it is disabled, the
        /// method returns false without any UI.
        /// </summary>
        static public bool CheckTimeBombExpired()
        {
            if (!Autodesk.ProcessPower.TimeBomb.IsEnabled)
                return false; ;

            String sMsg;
            int nDateExpires = 0;
            // GetExpired reports expiry through its result and the remaining day count through
            // nDateExpires, which the non-expired branch below displays.
            if (Autodesk.ProcessPower.TimeBomb.GetExpired(out nDateExpires))
            {
                sMsg = String.Format(CatalogBuilderUI.Properties.Resources.IDS_TIME_BOMB_ENDED, CatalogBuilderUI.Properties.Resources.IDS_CATALOGBUILDERNAME);
                System.Windows.MessageBox.Show(sMsg);
                return true;
            }

            // A count of exactly 1 uses the singular resource; any other count is formatted into
            // the plural one, for example 5 gives the days-left text with 5.
            if (nDateExpires == 1)
                sMsg = CatalogBuilderUI.Properties.Resources.IDS_TIME_BOMB_ONE_DAY_LEFT;
            else
                sMsg = String.Format(CatalogBuilderUI.Properties.Resources.IDS_TIME_BOMB_DAYS_LEFT, nDateExpires);

            System.Windows.MessageBox.Show(sMsg);

            return false;
        }
        #endregion
        /// <summary>
        /// Converts a GDI+ bitmap to a WPF BitmapSource through an HBITMAP; null input yields null.
        /// </summary>
        static public BitmapSource loadBitmap(System.Drawing.Bitmap source)
        {
            if (source == null)
                return null;

            // GetHbitmap allocates a GDI handle that must be released with DeleteObject.
            IntPtr ip = source.GetHbitmap();
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                // Runs in finally, so the handle is released whether the conversion returns or
                // throws.
                DeleteObject(ip);
            }
        }
        /// <summary>
        /// Same conversion as loadBitmap, except the icon is first rendered to a Bitmap so an
        /// HBITMAP can be taken from it.
        /// </summary>
        static public BitmapSource loadIcon(System.Drawing.Icon source)
        {
            if (source == null)
                return null;

            IntPtr ip = source.ToBitmap().GetHbitmap();
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(ip);
            }
        }
        #region Argument Utilities

        /// <summary>
        /// Format value to string to be displayed on ComboBox or Label or TextBox.
        /// </summary>
        /// <param name="val">Object should be format</param>
        /// <param name="units">The unit is used to get specified ND on display</param>
        /// <returns></returns>
        static public string ValueToDisplayString(object val, string units)
        {
            // Null and DBNull both display as an empty string, so blank cells show nothing rather
            // than text.
            if (val == null || val == System.DBNull.Value)
            {
                return string.Empty;
            }
            // A NominalDiameter is shown in the requested units when possible; any other value
            // uses ToString.
            if (val is Autodesk.ProcessPower.PartsRepository.NominalDiameter)
            {
                NominalDiameter nd = (NominalDiameter)val;
                // To convert specified ND with the units
                // 
                if (!string.IsNullOrEmpty(units) && string.Compare(nd.Units, units, StringComparison.Ordinal) != 0)
                {
                    Autodesk.ProcessPower.PartsRepository.NominalDiameter nd1 = nd.GetAlternativeND(null);
                    if (!string.IsNullOrEmpty(nd1.Units))
                        nd = nd1;
                }
                return nd.ToDisplayString(null);
            }
            return val.ToString();
        }

        /// <summary>
        /// Orders two values that are stored as valueType but should sort as targetType. Nulls come
        /// first (two nulls are equal). Values are parsed into targetType where possible, with
        /// ordinal string order as the fallback. For example, "10" and "9" as strings with
        /// targetType int parse to 10 and 9 and sort 9 before 10, whereas ordinal order would put
        /// "10" first.
        /// </summary>
        static public int SortCompare(object value1, object value2, Type valueType, Type targetType)
        {
            int retval = 0;
            if (value1 == null && value2 == null)
            {
                retval = 0;
            }
            else if (value1 == null)
            {
                retval = -1;
            }
            else if (value2 == null)
            {
                retval = 1;
            }
            else
            {
                bool bCompareTarget; 
                object cmpValue1;
                object cmpValue2;
                bCompareTarget = false;
                cmpValue1 = value1;
                cmpValue2 = value2;
                // When the types already match, the values are handed unchanged to the
                // three-argument overload, which casts them; they must then really be instances of
                // that type for NominalDiameter, double or int.
                if (valueType == targetType)
                {
                    bCompareTarget = true;
                }
                else
                {
                    // String inputs that are equal ignoring case count as equal before any
                    // parsing, and an empty string sorts before any non-empty one.
                    if (valueType == typeof(string))
                    {
                        string str1 = value1.ToString();
                        string str2 = value2.ToString();
                        if (string.Compare(str1, str2, StringComparison.OrdinalIgnoreCase) == 0)
                            return 0;
                        if (str1 == string.Empty)
                            return -1;
                        else if (str2 == string.Empty)
                            return 1;

                    }
                    if (targetType == typeof(NominalDiameter))
                    {
                        // Both strings are parsed through the default ND map; if either parse
                        // gives a null ND, the pair falls through to the ordinal string
                        // comparison.
                        NominalDiameter nd1 = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, value1.ToString());
                        NominalDiameter nd2 = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, value2.ToString());
                        if (!nd1.IsNull && !nd2.IsNull)
                        {
                            bCompareTarget = true;
                            cmpValue1 = nd1;
                            cmpValue2 = nd2;
                        }
                    }
                    else
                        if (targetType == typeof(double))
                        {
                            double v1;
                            // double.TryParse here uses the current culture, so decimal separators
                            // follow the thread's culture settings.
                            bool bOK1 = double.TryParse(value1.ToString(), out v1);
                            double v2;
                            bool bOK2 = double.TryParse(value2.ToString(), out v2);
                            if (bOK1 && bOK2)
                            {
                                bCompareTarget = true;
                                cmpValue1 = v1;
                                cmpValue2 = v2;
                            }
                        }
                        else
                            if (targetType == typeof(int))
                            {
                                int v1;
                                bool bOK1 = int.TryParse(value1.ToString(), out v1);
                                int v2;
                                bool bOK2 = int.TryParse(value2.ToString(), out v2);
                                if (bOK1 && bOK2)
                                {
                                    bCompareTarget = true;
                                    cmpValue1 = v1;
                                    cmpValue2 = v2;
                                }
                            }

                }
                // The typed comparison is used only when both values converted; otherwise the
                // case-sensitive ordinal comparison of their text decides.
                if (bCompareTarget)
                {
                    retval =  SortCompare(cmpValue1, cmpValue2, targetType);
                }
                else
                {
                    retval = string.Compare(value1.ToString(), value2.ToString(), StringComparison.Ordinal);
                }
            }
            return retval;
        }

        /// <summary>
        /// Compares two values already of valueType: NominalDiameter and double use CompareTo, int
        /// returns the raw difference (so callers should test only the sign), and any other type is
        /// compared ordinally as text.
        /// </summary>
        static public int SortCompare(object value1, object value2, Type valueType)
        {
            int retval = 0;
            if (valueType == typeof(NominalDiameter))
            {
                NominalDiameter nd1 = (NominalDiameter)value1;
                NominalDiameter nd2 = (NominalDiameter)value2;
                retval = nd1.CompareTo(nd2);
            }
            else if (valueType == typeof(double))
            {
                double v1 = (double)value1;
                double v2 = (double)value2;
                retval = v1.CompareTo(v2);
            }
            else if (valueType == typeof(int))
            {
                int v1 = (int)value1;
                int v2 = (int)value2;
                retval = v1 - v2;
            }
            else
            {
                retval = string.Compare(value1.ToString(), value2.ToString(), StringComparison.Ordinal);
            }
            return retval;
        }

        /// <summary>
        /// Uses "x" as the separator, so "4x2" splits into "4" and "2".
        /// </summary>
        static public int SizeExpressionCompare(string sizeExpression1, string sizeExpression2)
        {
            return SizeExpressionCompare(sizeExpression1, sizeExpression2, "x");
        }

        /// <summary>
        /// Compares size expressions segment by segment. Each pair of segments is tried as nominal
        /// diameters first and then as case-insensitive text. For example, "4x2" against "4x3"
        /// finds segment 0 equal (4 and 4) and decides on segment 1, where ND 2 is less than ND 3,
        /// giving a negative result.
        /// </summary>
        static public int SizeExpressionCompare(string sizeExpression1, string sizeExpression2, string sepratorChars)
        {
            bool done = false;
            int result = 0;
            // Whole strings that are equal ignoring case return 0 at once without splitting.
            if (string.Compare(sizeExpression1, sizeExpression2, StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = 0;
                done = true;
            }
            else
            {
                // Each character of sepratorChars is its own separator, so "x*" splits on either x
                // or *.
                char[] separators = sepratorChars.ToCharArray();
                string[] strList1 = sizeExpression1.Split(separators);
                string[] strList2 = sizeExpression2.Split(separators);
                int minCount = (strList1.Length <= strList2.Length) ? strList1.Length : strList2.Length;

                int i;
                for (i = 0; i < minCount; i++)
                { 
                    NominalDiameter nd1 = new NominalDiameter();
                    NominalDiameter nd2 = new NominalDiameter();
                    // If either parse throws, the default-constructed values stay and the IsNull
                    // check below decides whether the ND comparison is used.
                    try
                    {
                        nd1 = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, strList1[i]);
                        nd2 = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, strList2[i]);
                    }
                    catch (System.Exception)
                    {
                    }
                    // Two parsed NDs that are equal skip the text comparison entirely, so "2" and
                    // "2.0" count as equal here when the map parses both to the same ND.
                    if (!nd1.IsNull && !nd2.IsNull)
                    {
                        if (nd1.Equals(nd2))
                            continue;
                        else
                        {
                            result = nd1.CompareTo(nd2);
                            done = true;
                            break;
                        }
                    }
                    // Reached when either segment is not an ND; the first text difference ignoring
                    // case decides the result.
                    int cmp = string.Compare(strList1[i], strList2[i], StringComparison.OrdinalIgnoreCase);
                    if(cmp != 0)
                    {
                        result = cmp;
                        done = true;
                        break;
                    }
                }
                // If no segment decided, the expression that still has segments left is greater.
                // If i stopped short of strList1's length, the result is 1; otherwise it is -1.
                // This gives -1 also when both lists have the same count, for example "4" against
                // "4x2" gives -1.
                if(!done)
                {
                    if (i < strList1.Length)
                        result = 1;
                    else
                        result = -1;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the NDs from the sorted custom list or the sorted valid list whose Value lies
        /// between the range's from and to display sizes, both bounds included. For example, from 1
        /// to 4 keeps 1, 2 and 4 but not 6. An invalid range yields an empty list.
        /// </summary>
        static public List<NominalDiameter> GetNDRangeList(FamilySizeRange range)
        {
            List<NominalDiameter> list = new List<NominalDiameter>();

            if (!range.IsValid())
                return list;

            NominalDiameter from = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(null, range.DisplaySizeFrom); 
            NominalDiameter to = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(null, range.DisplaySizeTo);
            // Only a Unit equal to "mm" selects metric; every other unit string selects imperial.
            Units unit = range.Unit == HelperUtils.MM ? Units.Metric : Units.Imperial;

            ArrayList lstND = new ArrayList(); 
            if(range.BUseCustomSize)
            {
                lstND = StaticGlobalSetting.GetSortedCustomNDList(unit);
            }
            else
                lstND = HelperUtils.GetSortedValidNDList(unit);
            foreach (NominalDiameter nd in lstND)
            {
                // The filter compares Value only, so the list order from the source (sorted by ND)
                // is kept in the result.
                if (nd.Value <= to.Value && nd.Value >= from.Value)
                    list.Add(nd);
            }
            return list;
        }

        /// <summary>
        /// Builds an unsorted list in map order from the default ND map, skipping entries with a
        /// null ND or no alternative ND. Imperial returns each entry's own ND; any other known unit
        /// returns each entry's alternative ND, whatever units the entry itself has. Unknown
        /// returns null.
        /// </summary>
        static public List<NominalDiameter> GetValidNDList(Units unit)
        {
            if(unit.Equals(Units.Unknown))
                return null;

            List<NominalDiameter> validNDList = new List<NominalDiameter>();

            NominalDiameterMap nom = NominalDiameterMap.DefaultMap;

            IEnumerator<NominalDiameterMapEntry> iEnumerator = nom.GetEnumerator();

            while (iEnumerator.MoveNext())
            {
                NominalDiameter nd = iEnumerator.Current.ND;

                if (nd.IsNull)
                    continue;

                NominalDiameter alterND = nd.GetAlternativeND(null);

                if (alterND.IsNull)
                    continue;

                if (unit.Equals(Units.Imperial))
                    validNDList.Add(nd);
                else
                    validNDList.Add(alterND);
            }

            return  validNDList;
        }

        // The entry map should be sorted by value which is not sorted currently
        // Add method for sorting this way
        // Don't change DefaultMap directly because nominal map editor gets the default map in RTS and also a changed NominalDiameterMap is saved
        // at the Initialize() of NominalDiameterMapEditorControl.
        // The NominalDiameterMap.DefaultMap is not sorted by value.
        static public ArrayList GetSortedValidNDList(Units unit)
        {
            if(unit.Equals(Units.Unknown))
                return null;

            NominalDiameterMap nom = NominalDiameterMap.DefaultMap;

            if (nom == null)
                return null;

            ArrayList list = new ArrayList();

            foreach (NominalDiameterMapEntry entry in nom)
            {
                // to get sorted valid ND list ,We need to check the alternate ND is valid or not because the nd might be invalid
                if ((unit == Units.Imperial && string.Compare(entry.ND.Units, Autodesk.ProcessPower.PartsRepository.NominalDiameter.Imperial, StringComparison.OrdinalIgnoreCase) == 0 ) ||
                    (unit == Units.Metric && string.Compare(entry.ND.Units, Autodesk.ProcessPower.PartsRepository.NominalDiameter.Metric, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    if (!(entry.ND.GetAlternativeND(null).IsNull))
                        list.Add(entry.ND);
                }
            }
            // The comparer is set to treat items as NominalDiameter values, so the list is ordered
            // by diameter rather than by text.
            ListItemsSorting sorting = new ListItemsSorting(
                new ComboBoxItemCustomCompare { HasAllFilter = false, TargetValueType = typeof(NominalDiameter) }
                );
            sorting.Sort(list);
            return list;
        }

        /// <summary>
        /// Returns the shared adapter, creating it on first use; because construction errors are
        /// swallowed, the result can be null and callers must check it.
        /// </summary>
        static public Autodesk.ProcessPower.PnP3dContentMgd.PnP3dACPAdapter ACPAdapter
        {
            get
            {
                if (m_acpAdapter == null)
                {
                    try
                    {
                        m_acpAdapter = new Autodesk.ProcessPower.PnP3dContentMgd.PnP3dACPAdapter();
                    }
                    catch (System.Exception)
                    {}
                }

                return m_acpAdapter;
            }
        }
        #endregion
       

        /// <summary>
        /// Stretches the whole source image to exactly destWidth by destHeight with bicubic
        /// interpolation, without keeping the aspect ratio; for example, 200x100 to 64x64 squashes
        /// the width by half as much as the height. Null input returns null.
        /// </summary>
        static public System.Drawing.Image ScaleImage(System.Drawing.Image imgPhoto, int destWidth, int destHeight)
        {
            if (imgPhoto == null)
                return null;

            int sourceWidth = imgPhoto.Width;
            int sourceHeight = imgPhoto.Height;

            // When the size already matches, the same instance is returned rather than a new
            // bitmap, so the caller must not treat the result as a separate image to dispose.
            if (sourceWidth == destWidth && sourceHeight == destHeight)
            {
                return imgPhoto;
            }
            int sourceX = 0;
            int sourceY = 0;
            int destX = 0;
            int destY = 0;


            // The new bitmap is 24-bit RGB, which has no alpha channel, so transparent areas of
            // the source do not stay transparent.
            Bitmap bmPhoto = new System.Drawing.Bitmap(destWidth, destHeight,
                                          System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // Copying the source DPI keeps the new bitmap's physical size consistent with its
            // pixel size when drawn.
            bmPhoto.SetResolution(imgPhoto.HorizontalResolution, imgPhoto.VerticalResolution);

            Graphics grPhoto = Graphics.FromImage(bmPhoto);
            grPhoto.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            grPhoto.DrawImage(imgPhoto,
                new System.Drawing.Rectangle(destX, destY, destWidth, destHeight),
                new System.Drawing.Rectangle(sourceX, sourceY, sourceWidth, sourceHeight),
                GraphicsUnit.Pixel);

            grPhoto.Dispose();
            return bmPhoto;
        }

        /// <summary>
        /// Reads the folder from the SpecEditor registry key's LDStylesFolder value; any exception
        /// yields an empty string.
        /// </summary>
        static public string GetLDStylesPath()
        {
            try
            {
                //  Get the location of long description styles
                return RegUtils.GetHKLMAcadRegKeyValueString("SpecEditor", "LDStylesFolder");
            }
            catch
            { }
            return string.Empty;
        }

        /// <summary>
        /// Loads the first style from the folder's .lds file; for example, "Piping" is read from
        /// LDStylesFolder\Piping.lds. An empty name, an empty or missing style list, or an
        /// exception (reported in a message box) all yield null.
        /// </summary>
        static public LongDescriptionStyle GetLongDescriptionStyle(string styleFile)
        {
            if(string.IsNullOrEmpty(styleFile))
                return null;
            LongDescriptionStyle style = null;
            try
            {
                LongDescriptionStyles styles = LongDescriptionStyles.FromXmlFile(GetLDStylesPath() + "\\" + styleFile + string.Format(".{0}",LongDescStyleFileExt));
                if (styles == null || styles.Count == 0)
                {
                    string.Format("Please check the style file {0} exists or not!", styleFile);
                    return null;
                }
                style = styles[0];
            }
            catch (System.Exception e)
            {
                HelperUtils.PrintException(e, true);
               
            }
            return style;
        }

        /// <summary>
        /// Recomputes the family and size long descriptions on one part. Each style is optional,
        /// and each writes its property only when the style has a formula for the part's type. An
        /// exception shows a message box, and if it happens in the family step the size step does
        /// not run.
        /// </summary>
        static public void UpdateLongDescription(LongDescriptionStyle familyStyle, LongDescriptionStyle sizeStyle, Part part, PartsRepository rep)
        {
            try
            {
                if (familyStyle != null)
                {
                    LongDescriptionFormula formula = familyStyle.FindFormulaForPartType(rep, part.PartType);
                    if (formula != null)
                    {
                        string result = formula.Execute(part);
                        part[PartFamilyLongDesc] = result;
                    }
                }

                if (sizeStyle != null)
                {
                    LongDescriptionFormula formula = sizeStyle.FindFormulaForPartType(rep, part.PartType);
                    if (formula != null)
                    {
                        string result = formula.Execute(part);
                        part[PartSizeLongDesc] = result;
                    }
                }
            }
            catch (System.Exception e)
            {
                HelperUtils.PrintException(e, true);
            }
        }

        /// <summary>
        /// Applies the named family and size styles to every EngineeringItems part in the
        /// repository. The formula logic is the same as the single-part overload, but errors are
        /// swallowed without any message. If neither style name is given, or neither style loads,
        /// the repository is not queried.
        /// </summary>
        static public void UpdateLongDescription(string familyStyleFile, string sizeStyleFile, PartsRepository PR)
        {
            try
            {
                if (string.IsNullOrEmpty(familyStyleFile) && string.IsNullOrEmpty(sizeStyleFile))
                    return;
                LongDescriptionStyle familyStyle = GetLongDescriptionStyle(familyStyleFile);
                LongDescriptionStyle sizeStyle = GetLongDescriptionStyle(sizeStyleFile);

                if (familyStyle == null && sizeStyle == null)
                    return;

                PartQueryResults ResultsPartRecords = PR.SelectParts(HelperUtils.EngineeringItems, null);

                Part part = null;
                // NextPart returns null after the last part, which ends the loop; the query result
                // is disposed after the loop finishes.
                while ((part = ResultsPartRecords.NextPart()) != null)
                {
                    if (familyStyle != null)
                    {
                        LongDescriptionFormula formula = familyStyle.FindFormulaForPartType(PR, part.PartType);
                        if (formula != null)
                        {
                            string result = formula.Execute(part);
                            part[PartFamilyLongDesc] = result;
                        }
                    }

                    if (sizeStyle != null)
                    {
                        LongDescriptionFormula formula = sizeStyle.FindFormulaForPartType(PR, part.PartType);
                        if (formula != null)
                        {
                            string result = formula.Execute(part);
                            part[PartSizeLongDesc] = result;
                        }
                    } 
                }
                ResultsPartRecords.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Joins the messages of the exception and all its inner exceptions, one per line, writes
        /// each to the console, and shows them under the title "Error" when bShowMsgBox is true.
        /// </summary>
        static public void PrintException(System.Exception e, bool bShowMsgBox)
        {
            string info = "";
            System.Exception inner = e;
            while (inner != null)
            {
                info += inner.Message;
                info += "\n";
                System.Console.WriteLine(inner.Message);
                inner = inner.InnerException;
            }
            if (bShowMsgBox)
            {
                System.Windows.MessageBox.Show(info, "Error");
            }
        }

        /// <summary>
        /// Builds the path of CatalogBuilder.RecentTemplateSettings.xml inside the SpecEditor user
        /// app-data folder, creating the folder if it does not exist yet so later writes can
        /// succeed.
        /// </summary>
        static private string GetRecentTemplateSettingsFilePath()
        {
            string path = RegUtils.UserAppDataFolder("SpecEditor");
            string filename = "CatalogBuilder.RecentTemplateSettings.xml";
            string fullname = Path.Combine(path, filename);
            string folder = Path.GetDirectoryName(fullname);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            return fullname;
        }

        /// <summary>
        /// On failure the exception goes to the console only, and settings keeps whatever value it
        /// held before the call.
        /// </summary>
        static public void ReadRecentTemplateSettingsXML(ref CatalogBuilderStartupSettings settings)
        {
            try
            {
                settings = CatalogBuilderStartupSettings.FromXmlFile(GetRecentTemplateSettingsFilePath());
            }
            catch (System.Exception e)
            {
                HelperUtils.PrintException(e, false);
            }
        }

        /// <summary>
        /// Write failures are shown in a message box, unlike read failures.
        /// </summary>
        static public void WriteRecentTemplateSettingsXML(CatalogBuilderStartupSettings settings)
        {
            try
            { 
                settings.ToXmlFile(GetRecentTemplateSettingsFilePath());
            }
            catch (System.Exception e)
            {
                HelperUtils.PrintException(e, true);
            }
        }

        /// <summary>
        /// Read-modify-write of the settings file. If reading fails or yields null, a new empty
        /// settings object is used, so the written file then holds only this entry.
        /// </summary>
        static public void AddRecentTemplateFile(string Name, string File)
        {
            CatalogBuilderStartupSettings setting = null;
            ReadRecentTemplateSettingsXML(ref setting);
            if (setting == null)
                setting = new CatalogBuilderStartupSettings();

            setting.AddRecentFile(Name, File);

            WriteRecentTemplateSettingsXML(setting);

            return;
        }

        /// <summary>
        /// Same read-modify-write as AddRecentTemplateFile, removing the entry that matches
        /// FilePath.
        /// </summary>
        static public void RemoveRecentTemplateFile(string FilePath)
        {
            CatalogBuilderStartupSettings settings = null;
            ReadRecentTemplateSettingsXML(ref settings);

            if (settings == null)
                settings = new CatalogBuilderStartupSettings();
            settings.RemoveRecentFile(FilePath);

            WriteRecentTemplateSettingsXML(settings);

            return;
        }


        //***********************************************************************
        //DisableMaxmizeAndMinimizBox
        //<remarks>Disable the maximize and minmize button on window 
        //</remarks>
        //<param name="win">Window </param>
        //<returns></returns>
        //***********************************************************************
        static public void DisableMaxmizeAndMinimizBox(Window win)
        {
            // Window style bits used below: clearing WS_MAXIMIZEBOX and WS_MINIMIZEBOX from the
            // GWL_STYLE value removes those title-bar buttons.
            const int GWL_STYLE = -16;
            const int WS_MAXIMIZEBOX = 0x10000;
            const int WS_MINIMIZEBOX = 0x20000;
            const int SWP_NOMOVE = 0x2;
            const int SWP_NOSIZE = 0x1;
            const int SWP_NOZORDER = 0x20;

            // Use our access to the dll API's
            IntPtr hwnd = new WindowInteropHelper(win).Handle;
            // The handle is zero until the WPF window has created its native window, so this must
            // run after that point, for example from SourceInitialized or later.
            int valuse = GetWindowLong(hwnd, GWL_STYLE);
            // Only the two button bits are cleared; every other style bit read from the window is
            // written back unchanged.
            valuse &= ~(WS_MAXIMIZEBOX);
            valuse &= ~(WS_MINIMIZEBOX);
            SetWindowLong(hwnd, GWL_STYLE, valuse);

            // Position and size are ignored because of the no-move and no-size flags; the call
            // makes the window pick up the changed style.
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER);

        }
        //***********************************************************************
        //GenerateFamilyDwgFile
        //<remarks>GenerateFamilyDwgFile with guid name 
        //</remarks>
        //<param name="FamilyGuid"></param>
        //<param name="srcDwgFile"></param>
        //<param name="blockName"></param>
        //<param name="partGuid"></param>
        //<param name="dwgFolderPath"></param>
        //<returns></returns>
        //***********************************************************************
        static public bool GenerateFamilyDwgFile(string FamilyGuid, string srcDwgFile, string blockName, string partGuid, string dwgFolderPath)
        {
            Database destDb = new Database(false, true);
            try
            {
                // The source is opened read-only with sharing allowed; only AutoCAD runtime
                // exceptions are caught here, and other exceptions propagate to the caller.
                destDb.ReadDwgFile(srcDwgFile, FileOpenMode.OpenForReadAndAllShare, true, null);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                destDb.Dispose();
                return false;
            }

            ObjectId objID = ObjectId.Null;
            using (Transaction trans = destDb.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(destDb.BlockTableId, OpenMode.ForRead);
                // A missing block disposes the source database and returns false before any target
                // file is touched.
                if (bt.Has(blockName))
                {
                    objID = bt[blockName];
                }
                else
                {
                    trans.Dispose();
                    destDb.Dispose();
                    return false;
                }
                trans.Commit();
            }

            ObjectIdCollection ids = new ObjectIdCollection();
            ids.Add(objID);

            string dwgFilePath = System.IO.Path.Combine(dwgFolderPath, FamilyGuid + ".dwg");

            Database familyDwg = null;
            if (File.Exists(dwgFilePath))
            {
                // An existing family drawing is opened for exclusive write, so another process
                // holding it open makes ReadDwgFile throw here.
                familyDwg = new Database(false, true);
                familyDwg.ReadDwgFile(dwgFilePath, FileOpenMode.OpenForReadAndWriteNoShare, true, null);
            }
            else
            {
                // A new database built with default drawing content is used when no family file
                // exists yet.
                familyDwg = new Database(true, true);
            }


            using (Transaction trans = familyDwg.TransactionManager.StartTransaction())
            {
                // Undo recording is off only around the clone, which avoids recording undo data
                // for it.
                familyDwg.DisableUndoRecording(true);
                IdMapping idMapping = new IdMapping();
                // DuplicateRecordCloning.Ignore keeps any record of the same name that already
                // exists in the target rather than replacing it.
                destDb.WblockCloneObjects(ids, familyDwg.BlockTableId, idMapping, DuplicateRecordCloning.Ignore, false);
                familyDwg.DisableUndoRecording(false);

                ObjectId clonedBlockId = ObjectId.Null;
                // The mapping translates the source block id to its id in the family drawing; if
                // it is absent, the rename below is skipped.
                if (idMapping.Contains(objID))
                {
                    clonedBlockId = idMapping.Lookup(objID).Value;
                }
                idMapping.Dispose();
                ids.Dispose();

                if (!clonedBlockId.IsNull && clonedBlockId.IsValid)
                {
                    BlockTableRecord block = (BlockTableRecord)trans.GetObject(clonedBlockId, OpenMode.ForWrite);
                    // With an empty partGuid, the cloned block keeps blockName.
                    if (!string.IsNullOrEmpty(partGuid))
                    {
                        block.Name = partGuid;
                    }
                }

                trans.Commit();
            }

            // A file that existed was opened from this path and is saved in place; otherwise it is
            // written with SaveAs in the DwgVersion.AC1800 format.
            if (File.Exists(dwgFilePath))
            {
                familyDwg.Save();
            }
            else
            {
                familyDwg.SaveAs(dwgFilePath, DwgVersion.AC1800);
            }

            familyDwg.Dispose();
            destDb.Dispose();

            // Forces a collection and waits for pending finalizers before returning.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return true;
        }
         //***********************************************************************
        //ConvertToDouble
        //<remarks> Convert string to double 
        //Should be use the LCID for culture is invariable, but I found the culture is always MM_DD_YYY
        //Use en-US instead
        //</remarks>
        //<param name="value"></param>
        //<param name="dvalue"></param>
        //<returns></returns>
        //***********************************************************************
        static public bool ConvertToDouble(string value, out double dvalue)
        {
            bool bConvert = double.TryParse(value, System.Globalization.NumberStyles.AllowLeadingSign |
               System.Globalization.NumberStyles.AllowDecimalPoint, new System.Globalization.CultureInfo("en-US"), out dvalue);
            return bConvert;
        }

        //***********************************************************************
        //ConvertToDoubleByCurrentCulture
        //<remarks> Convert string to double 
        //Should be use the LCID for culture is invariable, but I found the culture is always MM_DD_YYY
        //Should use current thread culture  instead
        //</remarks>
        //<param name="value"></param>
        //<param name="dvalue"></param>
        //<returns></returns>
        //***********************************************************************
        static public bool ConvertToDoubleByCurrentCulture(string value, out double dvalue)
        {
            bool bConvert = double.TryParse(value, System.Globalization.NumberStyles.AllowLeadingSign |
               System.Globalization.NumberStyles.AllowDecimalPoint, System.Threading.Thread.CurrentThread.CurrentCulture, out dvalue);
            return bConvert;
        }

        //***********************************************************************
        //InitACADRuntime
        //<remarks> Initialize runtime system with host application 
        //</remarks>
        //<returns></returns>
        //***********************************************************************
        static public void InitACADRuntime()
        {
             // Runs once until TerminateACADRuntime resets the flag, so repeated calls do not
             // initialize the runtime twice.
             if (!S_ACADRuntimeInited)
            { 
                AcDbMgdHost.HostApp host = new AcDbMgdHost.HostApp();
                // The runtime language comes from the current UI culture's LCID, with 1033 used
                // only when that culture is null.
                int lcid = 1033;
                System.Globalization.CultureInfo cInfo = Thread.CurrentThread.CurrentUICulture;
                if (cInfo != null)
                    lcid = cInfo.LCID;

                RuntimeSystem.Initialize(host, lcid);
                S_ACADRuntimeInited = true;
            }
        }
         //***********************************************************************
        //TerminateACADRuntime
        //<remarks> Terminate runtime system with host application 
        //</remarks>
        //<returns></returns>
        //***********************************************************************
        static public void TerminateACADRuntime()
        {
            // Does nothing unless InitACADRuntime succeeded, and clears the flag so a later
            // InitACADRuntime can run again.
            if (S_ACADRuntimeInited)
            {
                RuntimeSystem.Terminate();
                S_ACADRuntimeInited = false;
            }
        }
        //***********************************************************************
        //GetOriginalDefaultODByND
        //<remarks>Gets default OD from the ND to OD mapping file based on ND 
        //</remarks>
        //<param name="ND"></param>
        //<returns>OD in string as PipePortParam.Diameter requires string</returns>
        //***********************************************************************
        public static string GetOriginalDefaultODByND(Autodesk.ProcessPower.PartsRepository.NominalDiameter ND)
        {
            string ret = string.Empty;
            try
            {
                // load xml file
                //
                string xmlFile = "DefaultNDToODMapping";
                // The cache field is assigned before the file check, so after a first call that
                // found no file, later calls query an empty document, match nothing, and return
                // ND.Value as text.
                if (S_NDToODXmlDoc == null)
                {
                    S_NDToODXmlDoc = new XmlDocument();
                    string filePath = Path.Combine(RegUtils.GetLocalMachineVerticalEnvPath(), xmlFile + ".xml");
                    if (File.Exists(filePath))
                        S_NDToODXmlDoc.Load(filePath);
                    else
                        return ret;
                }

                // Example path: unit "in", value 2 gives
                // /NDToODMapping/Items[@Unit='in']/Item[@ND='2']. The value is formatted in
                // en-US, so it must match the file's text exactly.
                string keyName = @"/NDToODMapping/Items[@Unit='" + ND.Units + "']/Item[@ND='" + ND.Value.ToString(new System.Globalization.CultureInfo("en-US")) + "']";
                // SelectSingleNode returns the first matching Item, so if the file lists an ND
                // twice for a unit, only the first entry is used.
                XmlNode xmlNode = S_NDToODXmlDoc.SelectSingleNode(keyName);
                if (xmlNode != null)
                {
                    ret = xmlNode.InnerText;// we should change the number base on current thread culture 

                    double dValue = 0;
                    // Text that parses as an en-US number is re-formatted in the current culture,
                    // for example "60.3" becomes "60,3" under a comma culture. Text that does not
                    // parse is returned as stored.
                    if(HelperUtils.ConvertToDouble(ret, out dValue))
                    {
                        ret = dValue.ToString(Thread.CurrentThread.CurrentCulture);
                    }
                }
                else
                    ret = ND.Value.ToString();
            }
            catch (System.Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// Reads the CatalogBuilder registry key's TemplateFolder value; unlike GetLDStylesPath,
        /// exceptions from the registry read reach the caller.
        /// </summary>
        public static string GetTemplateFolder()
        {
            return RegUtils.GetHKLMAcadRegKeyValueString("CatalogBuilder", "TemplateFolder");
        }
    }

}
