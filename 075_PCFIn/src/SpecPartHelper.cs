/*
 * Looks up and scores catalog spec parts so that imported piping items can be matched to a part
 * from a project spec, and answers small questions about a part's type, diameters and dimensions.
 * Candidate parts come from FetchSpecParts, which queries the spec manager by the first nominal
 * diameter and scores each part with MatchedSpecPart; only parts scoring above zero are kept. The
 * TryFetch methods wrap that query in a fallback chain: the requested spec first, then a
 * placeholder spec, then a custom-parts spec, with the last two found by name in the project's
 * spec list. When end points are supplied, candidates are also checked against the distance
 * between the first two end points, and a geometric match is preferred over a higher score.
 * Cutback elbows take a separate path: each fetched elbow's angle parameter is rewritten to the
 * requested angle before its geometry is built and measured.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection.Metadata;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Collections;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.P3dUtil.DataManager;
using Autodesk.P3dUtil.Utilities;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dPipeRouting;
using Autodesk.ProcessPower.ProjectManager;

namespace PCFIn
{
    public class SpecPartHelper
    {
        /// <summary>
        /// A port whose end condition equals this, compared upper-case, is left out of the end-type
        /// comparison in MatchedSpecPart and costs the part one score point.
        /// </summary>
        const string UNIVERSAL_ET = "UNIVERSAL_ET";

        public SpecPartHelper() { }

        /// <summary>
        /// Reads the current spec from a new UISettings instance on each call, so no value is
        /// cached here.
        /// </summary>
        public static string GetCurrentSpec()
        {
            UISettings uiSettings = new UISettings();
            return uiSettings.CurrentSpec;
        }

        /// <summary>
        /// Returns the names of every spec the UI settings know; GetSpecNameByKeyword scans this
        /// list to find the placeholder and custom-parts specs.
        /// </summary>
        public static StringCollection GetAllSpecs()
        {
            UISettings uiSettings = new UISettings();
            return uiSettings.AllSpecs();
        }

        /// <summary>
        /// Compares the part's Type with the given type, ignoring case through ToLower on both
        /// sides, so "Valve" and "valve" match. A null part, an empty requested type or an empty
        /// part Type all give false.
        /// </summary>
        public static bool IsType(SpecPart specPart, string type)
        {
            if (specPart == null || String.IsNullOrEmpty(type)) { return false; }

            string specPartType = specPart.Type;
            if (!String.IsNullOrEmpty(specPartType) &&
                specPartType.ToLower() == type.ToLower())
            {
                return true;
            }
            return false;
        }

        public static bool IsBleedRing(SpecPart specPart)
        {
            return IsType(specPart, "bleedring");
        }

        public static bool IsValve(SpecPart specPart)
        {
            return IsType(specPart, "valve");
        }

        /// <summary>
        /// True only for a valve whose PartFamilyLongDesc property exists, is not null and contains
        /// "angle" in any letter case; every other part gives false.
        /// </summary>
        public static bool IsAngleValve(SpecPart specPart)
        {
            if (IsValve(specPart) && specPart.PropNames.Contains("PartFamilyLongDesc"))
            {
                object familyLongDesc = specPart.PropValue("PartFamilyLongDesc");
                if (familyLongDesc != null && familyLongDesc.ToString().ToLower().Contains("angle"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects every second-column entry of PCFDefinitions.EndTypeMappings whose first column
        /// equals the given end type, ignoring case. Any exception during the scan ends it and
        /// keeps what was collected so far. When nothing was collected, the input end type itself
        /// is returned, so the result always holds at least one entry.
        /// </summary>
        public static List<string> GetMappedEndTypes(string endType)
        {
            List<string> mappedEndTypes = new List<string>();
            if (PCFDefinitions.EndTypeMappings.Length > 0)
            {
                try
                {
                    for (int i = 0; i < PCFDefinitions.EndTypeMappings.Length; i++)
                    {
                        if (PCFDefinitions.EndTypeMappings[i, 0].ToLower() == endType.ToLower())
                        {
                            mappedEndTypes.Add(PCFDefinitions.EndTypeMappings[i, 1]);
                        }
                    }
                }
                catch (Exception e) { }
            }

            if (mappedEndTypes.Count == 0) { mappedEndTypes.Add(endType); }

            return mappedEndTypes;
        }

        /// <summary>
        /// Treats a flange as slip-on when its definition parameters L and B both parse to positive
        /// numbers and B is greater than L. For example, L=20 and B=35 gives true, while L=20 and
        /// B=15, or a missing L that stays 0, gives false.
        /// </summary>
        public static bool IsSlipOnFlange(SpecPart specPart)
        {
            if (IsType(specPart, "Flange"))
            {
                string partDefinition = specPart.Definition;
                ParameterList definitionParameters = ParameterList.FromDefinition(partDefinition);
                if (definitionParameters != null && definitionParameters.Count > 0)
                {
                    double l = 0.0, b = 0.0;
                    foreach (ParameterInfo param in definitionParameters)
                    {
                        if (param.Name == "L") { Utils.TryParseInvariant(param.Value, out l); }
                        else if (param.Name == "B") { Utils.TryParseInvariant(param.Value, out b); }
                    }

                    if (l > 0 && b > 0 && b > l)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns one value per port in PortNames order, each converted to the project unit by
        /// GetOuterDiameterFromPort.
        /// </summary>
        public static List<double> GetOuterDiameters(SpecPart specPart, Units projectUnit)
        {
            List<double> outerDiameters = new List<double>();
            foreach (SpecPort specPort in GetSpecPartPorts(specPart))
            {
                double outerDiameter = GetOuterDiameterFromPort(specPort, projectUnit);
                outerDiameters.Add(outerDiameter);
            }

            return outerDiameters;
        }

        /// <summary>
        /// Uses the first port whose nominal diameter equals nd. If no port matches, the nominal
        /// value scaled to the project unit stands in for the outer diameter, so a caller always
        /// gets a number.
        /// </summary>
        public static double FindMatchingPipeOD(SpecPart part, NominalDiameter nd, Units projectUnit)
        {
            // find an ND that matches the given input 
            foreach (SpecPort port in GetSpecPartPorts(part))
            {
                if (port.NominalDiameter.Equals(nd))
                {
                    return GetOuterDiameterFromPort(port, projectUnit);
                }
            }

            double scale = NominalDiameter.GetScale(nd.EUnits, projectUnit);
            return nd.Value * scale;
        }

        /// <summary>
        /// Only the principal port is read; it gives 0 when that port has no FlangeThickness
        /// property.
        /// </summary>
        public static double GetFlangeThickness(SpecPart part, Units projectUnit)
        {
            return GetFlangeThicknessFromPort(part.PrincipalPort, projectUnit);
        }

        /// <summary>
        /// Takes the engagement length from the first port whose nominal diameter equals nd, and
        /// returns 0 when no port has that diameter or when the matching port has no
        /// EngagementLength property.
        /// </summary>
        public static double GetEngamementLength(SpecPart part, NominalDiameter nd, Units projectUnit)
        {
            foreach (SpecPort port in GetSpecPartPorts(part))
            {
                if (port.NominalDiameter.Equals(nd))
                {
                    return GetEngagementLengthFromPort(port, projectUnit);
                }
            }

            return 0.0;
        }

        /// <summary>
        /// Returns the best geometric match if any exists and sets geometryMatched to true.
        /// Otherwise it returns the best-scored candidate from any spec tried, with geometryMatched
        /// false. It returns null only when no spec in the fallback chain gave a candidate. Because
        /// a cutback elbow's Definition is rewritten during matching, the returned part may carry
        /// the requested angle rather than its catalog angle.
        /// </summary>
        public static SpecPart TryFetchSpecPart(string specName, string partName, SpecPartNameValues nameValues, List<Point3d> endPts, Units units, out bool geometryMatched)
        {
            geometryMatched = false;
            Dictionary<SpecPart, int> geoMatchedSpecParts = new Dictionary<SpecPart, int>();
            Dictionary<SpecPart, int> specParts = TryFetchSpecParts(specName, partName, nameValues, endPts, units, out geoMatchedSpecParts);
            if (specParts.Count == 0) { return null; }

            SpecPart result = null;
            if (geoMatchedSpecParts.Count > 0)
            {
                // Both dictionaries were sorted by descending score before they were returned, so
                // the first entry is the highest-scored part.
                result = geoMatchedSpecParts.First().Key;
                geometryMatched = true;
            }
            else { result = specParts.First().Key; }

            return result;
        }

        /// <summary>
        /// Searches only the custom-parts spec, using a copy of the request that keeps the NDs and
        /// mandatory values but only the Keyword entries of the optional values. The caller's
        /// object is not changed. When the named part type yields nothing, the search is retried as
        /// InlineInstrument, unless that was already the part type. Returns null when the part name
        /// is empty, no ND is given, or no custom-parts spec exists for the project's unit system.
        /// </summary>
        public static SpecPart TryFetchCustomPartsSpecPart(string partName, SpecPartNameValues nameValues, List<Point3d> endPts, Units units)
        {
            if (string.IsNullOrEmpty(partName) || nameValues.NDs.Count == 0) { return null; }

            SpecPartNameValues partNameValues = new SpecPartNameValues();
            partNameValues.NDs.AddRange(nameValues.NDs);
            partNameValues.MadatoryNameValues.AddRange(nameValues.MadatoryNameValues);
            if (nameValues.OptionalNameValues != null)
            {
                foreach (NameValue nameValue in nameValues.OptionalNameValues)
                {
                    if (nameValue.Name == "Keyword")
                    {
                        partNameValues.OptionalNameValues.Add(nameValue);
                    }
                }
            }
            
            SpecPart result = null;
            string customPartsSpecName = GetCustomPartsSpecName();
            if (!string.IsNullOrEmpty(customPartsSpecName))
            {
                Dictionary<SpecPart, int> specParts = FetchSpecParts(customPartsSpecName, partName, partNameValues);
                if (specParts != null && specParts.Count > 0)
                {
                    SortSpecPartsByKeywords(ref specParts, partNameValues.OptionalNameValues);
                    // The score sort is stable, so parts with equal scores keep the order that the
                    // keyword pass gave them; the keyword order only breaks ties.
                    specParts = specParts.OrderByDescending(o => o.Value).ToDictionary(o => o.Key, o => o.Value);
                    result = specParts.First().Key;
                }
                else if (partName.ToLower() != "inlineinstrument")
                {
                    // The retry reuses the same filtered name values, so a Keyword given for the
                    // original part type also has to fit the instrument parts.
                    partName = "InlineInstrument";
                    specParts = FetchSpecParts(customPartsSpecName, partName, partNameValues);
                    if (specParts != null && specParts.Count > 0)
                    {
                        SortSpecPartsByKeywords(ref specParts, partNameValues.OptionalNameValues);
                        specParts = specParts.OrderByDescending(o => o.Value).ToDictionary(o => o.Key, o => o.Value);
                        result = specParts.First().Key;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Applies no geometry check and simply takes the top-scored candidate from the first spec
        /// in the fallback chain that yields any part.
        /// </summary>
        public static SpecPart TryFetchOneSpecPart(string specName, string partName, SpecPartNameValues nameValues)
        {
            Dictionary<SpecPart, int> specParts = TryFetchSpecParts(specName, partName, nameValues);
            if (specParts.Count == 0) { return null; }

            return specParts.First().Key;
        }

        /// <summary>
        /// Matches any spec name that contains "placeholder" in any case. A null or empty name
        /// gives false.
        /// </summary>
        public static bool IsPlaceHolderSpecPart(string spec)
        {
            if (!string.IsNullOrEmpty(spec) && spec.ToLower().Contains("placeholder")) { return true; }

            return false;
        }

        public static bool IsCustomPartsSpecPart(string spec)
        {
            if (!string.IsNullOrEmpty(spec) && spec.ToLower().Contains("customparts")) { return true; }

            return false;
        }

        /// <summary>
        /// True only when a part moves from a non-placeholder spec to a placeholder spec. If both
        /// names are placeholders, or neither is, it returns false.
        /// </summary>
        public static bool IsReplacedWithPlaceHolderSpecPart(string originSpec, string newSpec)
        {
            if (!IsPlaceHolderSpecPart(originSpec) && IsPlaceHolderSpecPart(newSpec)) { return true; }

            return false;
        }

        public static bool IsReplacedWithCustomPartsSpecPart(string originSpec, string newSpec)
        {
            if (!IsCustomPartsSpecPart(originSpec) && IsCustomPartsSpecPart(newSpec)) { return true; }

            return false;
        }

        /// <summary>
        /// Each non-empty Keyword value reorders the parts by their PartFamilyLongDesc through
        /// CustomKeywordsSort. A later keyword therefore reorders the result of an earlier one. The
        /// parameter is passed by ref because every pass builds a new dictionary and the caller
        /// must see it. If ordering by a keyword throws, that keyword is skipped and the order from
        /// before it stays.
        /// </summary>
        private static void SortSpecPartsByKeywords(ref Dictionary<SpecPart, int> specParts, List<NameValue> nameValues)
        {
            if (specParts == null || specParts.Count == 0 || nameValues == null || nameValues.Count == 0) { return; }

            foreach (NameValue nameValue in nameValues)
            {
                if (nameValue.Name == "Keyword" && !string.IsNullOrEmpty(nameValue.Value))
                {
                    try
                    {
                        specParts = specParts.OrderByDescending(o => o.Key.PropValue("PartFamilyLongDesc").ToString(), new CustomKeywordsSort(nameValue.Value)).ToDictionary(o => o.Key, o => o.Value);
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Falls back to the placeholder spec, and then to the custom-parts spec, only when the
        /// spec before it gave no candidate at all. A fallback spec with the same name as the
        /// requested spec is not queried again. Empty inputs return an empty dictionary, never
        /// null.
        /// </summary>
        private static Dictionary<SpecPart, int> TryFetchSpecParts(string specName, string partName, SpecPartNameValues nameValues)
        {
            Dictionary<SpecPart, int> specParts = new Dictionary<SpecPart, int>();
            if (string.IsNullOrEmpty(specName) || string.IsNullOrEmpty(partName) || nameValues.NDs.Count == 0) { return specParts; }

            specParts = FetchSpecParts(specName, partName, nameValues);

            if (specParts.Count == 0)
            {
                string placeHolderSpecName = GetPlaceHolderSpecName();
                if (!string.IsNullOrEmpty(placeHolderSpecName) && placeHolderSpecName != specName)
                {
                    specParts = FetchSpecParts(placeHolderSpecName, partName, nameValues);
                }

                if (specParts.Count == 0)
                {
                    string customPartsSpecName = GetCustomPartsSpecName();
                    if (!string.IsNullOrEmpty(customPartsSpecName) && customPartsSpecName != specName)
                    {
                        specParts = FetchSpecParts(customPartsSpecName, partName, nameValues);
                    }
                }
            }

            // Sorting by descending score lets TryFetchOneSpecPart take the first entry as the
            // best match.
            specParts = specParts.OrderByDescending(o => o.Value).ToDictionary(o => o.Key, o => o.Value);

            return specParts;
        }

        /// <summary>
        /// Only ELBOW and BEND part names, compared without case, can be cutbacks. The angle must
        /// differ from 45, 90 and 135 by at least 1e-6, so 60 gives true and 90.0000001 gives
        /// false.
        /// </summary>
        private static bool IsCutbackElbow(string partName, double pathAngle)
        {
            if(string.IsNullOrEmpty(partName)) { return false; }

            if ((string.Compare(partName, "ELBOW", StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(partName, "BEND", StringComparison.OrdinalIgnoreCase) == 0)) 
            {
                // not a cutback elbow if the angle is already 45, 90, or 135 
                if (Math.Abs(pathAngle - 90.0) < 1e-6 ||
                    Math.Abs(pathAngle - 45.0) < 1e-6 ||
                    Math.Abs(pathAngle - 135.0) < 1e-6)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Parses the first PathAngle among the mandatory values. It returns false with the angle
        /// left at 0 when there is no PathAngle or its text does not parse.
        /// </summary>
        private static bool GetPathAngle(SpecPartNameValues nameValues, out double pathAngle)
        {
            pathAngle = 0;
            foreach (NameValue nameValue in nameValues.MadatoryNameValues)
            {
                if (nameValue.Name == "PathAngle")
                {
                    return Utils.TryParseInvariant(nameValue.Value, out pathAngle);
                }
            }

            return false;
        }

        /// <summary>
        /// Builds two results: every candidate fetched from each spec tried, returned as the
        /// method's value, and the subset whose geometry fits the end points, returned in
        /// geoMatchedSpecParts. Unlike the overload without geometry, it keeps falling back to the
        /// placeholder and custom-parts specs while no geometric match exists, even when the
        /// requested spec had scored candidates. Geometric matches always come from the last spec
        /// that was tried.
        /// </summary>
        private static Dictionary<SpecPart, int> TryFetchSpecParts(string specName, string partName, SpecPartNameValues nameValues, List<Point3d> endPts, Units units, out Dictionary<SpecPart, int> geoMatchedSpecParts)
        {
            geoMatchedSpecParts = new Dictionary<SpecPart, int>();
            Dictionary<SpecPart, int> specParts = new Dictionary<SpecPart, int>();

            if (string.IsNullOrEmpty(specName) || string.IsNullOrEmpty(partName) || nameValues.NDs.Count == 0) { return specParts; }

            bool isSpecialElbow = false;
            double pathAngle = 0.0;
            foreach (NameValue nameValue in nameValues.MadatoryNameValues)
            {
                // A PathAngle that fails to parse leaves the part on the normal route, because the
                // cutback test is never reached.
                if (nameValue.Name == "PathAngle" && Utils.TryParseInvariant(nameValue.Value, out pathAngle) && 
                    IsCutbackElbow(partName, pathAngle))
                {
                    isSpecialElbow = true;
                }
            }

            if (isSpecialElbow)
            {
                // temporarily remove the PathAngle name value to fetch elbows regardless of angle
                NameValue origAngleNameValue = nameValues.RemoveNameValue("PathAngle", false);
                // With PathAngle removed, a spec that holds only 90° elbows can still supply
                // candidates for a 60° bend; the angle is forced onto each part afterwards.
                Dictionary<SpecPart, int> cutbackElbows = FetchSpecParts(specName, partName, nameValues);    
                specParts = specParts.Union(cutbackElbows).ToDictionary(o => o.Key, o => o.Value);
                
                // get parts which exactly match the end point distance at the pathAngle
                geoMatchedSpecParts = GetGeometryMatchedCutbackElbowSpecParts(cutbackElbows, endPts, pathAngle);

                // add back the PathAngle name value
                if (origAngleNameValue != null)
                {
                    // The value is restored on the caller's object because the placeholder and
                    // custom-parts fetches below, and the caller, expect PathAngle to be present
                    // again.
                    nameValues.Add(origAngleNameValue.Name, origAngleNameValue.Value, false);
                }
            }
            else
            {
                // Ordinary parts keep PathAngle as a mandatory value, so IsMatchedSpecPart accepts
                // only parts whose angle equals the request or is its supplement.
                Dictionary<SpecPart, int> specialSpecParts = FetchSpecParts(specName, partName, nameValues);
                specParts = specParts.Union(specialSpecParts).ToDictionary(o => o.Key, o => o.Value);
                
                geoMatchedSpecParts = GetGeometryMatchedSpecParts(specParts, endPts, units);
            }

            // The fallback specs use the ordinary geometry test, even for a cutback elbow, and
            // query with PathAngle in place.
            if (geoMatchedSpecParts.Count == 0)
            {
                string placeHolderSpecName = GetPlaceHolderSpecName();
                if (!string.IsNullOrEmpty(placeHolderSpecName) && placeHolderSpecName != specName)
                {
                    Dictionary<SpecPart, int> placeHolderSpecParts = FetchSpecParts(placeHolderSpecName, partName, nameValues);
                    specParts = specParts.Union(placeHolderSpecParts).ToDictionary(o => o.Key, o => o.Value);
                    geoMatchedSpecParts = GetGeometryMatchedSpecParts(placeHolderSpecParts, endPts, units);
                }

                if (geoMatchedSpecParts.Count == 0)
                {
                    string customPartsSpecName = GetCustomPartsSpecName();
                    if (!string.IsNullOrEmpty(customPartsSpecName) && customPartsSpecName != specName)
                    {
                        Dictionary<SpecPart, int> customSpecParts = FetchSpecParts(customPartsSpecName, partName, nameValues);
                        specParts = specParts.Union(customSpecParts).ToDictionary(o => o.Key, o => o.Value);
                        geoMatchedSpecParts = GetGeometryMatchedSpecParts(customSpecParts, endPts, units);
                    }
                }
            }

            // Both dictionaries are sorted so that TryFetchSpecPart can take the first entry of
            // each as the best candidate.
            specParts = specParts.OrderByDescending(o => o.Value).ToDictionary(o => o.Key, o => o.Value);
            geoMatchedSpecParts = geoMatchedSpecParts.OrderByDescending(o => o.Value).ToDictionary(o => o.Key, o => o.Value);
            return specParts;
        }

        /// <summary>
        /// Rewrites each elbow's angle to the requested path angle before measuring it. This
        /// changes every candidate's Definition, including parts that fail the geometry test.
        /// </summary>
        private static Dictionary<SpecPart, int> GetGeometryMatchedCutbackElbowSpecParts(Dictionary<SpecPart, int> specParts, List<Point3d> endPts, double pathAngle)
        {
            Dictionary<SpecPart, int> results = new Dictionary<SpecPart, int>();
            foreach(SpecPart specPart in specParts.Keys)
            {
                UpdateSpecPartParameterForCutbackAngle(specPart, pathAngle);
                if (IsGeometryMatchedCutbackElbow(specPart, endPts))
                {
                    results.Add(specPart, specParts[specPart]);
                }
            }

            return results;
        }

        /// <summary>
        /// Angles above 90 are mirrored to their supplement, so 135 becomes 45 and 120 becomes 60,
        /// and the result is written into parameter A in invariant culture. Errors are printed as a
        /// debug message and leave the Definition unchanged.
        /// </summary>
        private static void UpdateSpecPartParameterForCutbackAngle(SpecPart specPart, double angle)
        {
            if (specPart == null) { return; }

            double degree = angle;
            if (degree > 90.0) { degree = 180.0 - degree; }

            try
            {
                ParameterList parameterList = ParameterList.FromDefinition(specPart.Definition);
                foreach(ParameterInfo parameter in parameterList)
                {
                    if (parameter.Name == "A") { parameter.Value = degree.ToString(System.Globalization.CultureInfo.InvariantCulture); }
                }
                // The change only takes effect when the rebuilt parameter text is assigned back to
                // the part's Definition.
                specPart.Definition = parameterList.ToString();
            }
            catch(Exception ex)
            {
                Utils.PrintDebugMessage(ex.ToString());
            }
        }
        
        /// <summary>
        /// Builds the elbow at the angle now stored in parameter A and compares the distance
        /// between its first two ports with the distance between the first two end points. It needs
        /// at least two end points and a null-free part. Any exception during construction gives
        /// false.
        /// </summary>
        private static bool IsGeometryMatchedCutbackElbow(SpecPart specPart, List<Point3d> endPts)
        {
            if (specPart == null || endPts.Count < 2) { return false; }

            bool isMatched = false;
            ElbowPart elbowPart = null;
            try
            {
                elbowPart = new ElbowPart(specPart);

                double elbowAngle = 0.0;
                foreach (ParameterInfo parameter in ParameterList.FromDefinition(specPart.Definition))
                {
                    if (parameter.Name == "A") { Utils.TryParseInvariant(parameter.Value, out elbowAngle); }
                }
                if(elbowAngle > 90.0) { elbowAngle = 180.0 - elbowAngle; }
                // Parameter A is held in degrees but CreateCutbackElbow takes radians, so 45
                // becomes about 0.7854.
                elbowAngle = (elbowAngle * Math.PI) / 180.0;
                // The using declaration disposes the cutback elbow when the try block ends, and
                // elbowPart is disposed by hand on both the success and the exception path.
                using var cutbackElbow = elbowPart.CreateCutbackElbow(elbowAngle);
                var ports = cutbackElbow.CreateElbow().GetPorts(PortType.Both);
                if (ports.Count >= 2)
                {
                    // Example: end points 2.00 apart and ports 2.05 apart differ by 0.05, which is
                    // under 0.1 and accepted. At 10.00 and 10.15 the difference is 0.15, but
                    // 0.15/10 = 1.5% is under 2%, so that is accepted too.
                    double expectedDist = endPts[0].DistanceTo(endPts[1]);
                    double actualDist = ports[0].Position.DistanceTo(ports[1].Position);
                    double difference = Math.Abs(expectedDist - actualDist);

                    // accept the parts if the difference is within either 2% of the expected distance or 0.1m 
                    if (difference < 0.1 || (difference / expectedDist) < 0.02)
                    {
                        isMatched = true;
                    }
                }

                elbowPart.Dispose();
            }
            catch (Exception ex) 
            {
                if (null != elbowPart)
                {
                    elbowPart.Dispose();
                }
            }

            return isMatched;
        }

        /// <summary>
        /// Keeps each part's original score for the parts that pass IsGeometryMatched.
        /// </summary>
        private static Dictionary<SpecPart, int> GetGeometryMatchedSpecParts(Dictionary<SpecPart, int> specParts, List<Point3d> endPts, Units units)
        {
            Dictionary<SpecPart, int> results = new Dictionary<SpecPart, int>();
            foreach (SpecPart specPart in specParts.Keys)
            {
                if (IsGeometryMatched(specPart, endPts, units))
                {
                    results.Add(specPart, specParts[specPart]);
                }
            }

            return results;
        }

        /// <summary>
        /// Scores one name value against a part: 0 for no match, 1 for a match, and 2 only for an
        /// exact pressure-class match. Keyword is a case-insensitive substring test on
        /// PartFamilyLongDesc. Any other name must be a property of the part: an equal string
        /// scores 1, and a differing string scores 1 only through the per-name rules below. A
        /// missing or null property scores 0.
        /// </summary>
        private static int IsMatchedSpecPart(SpecPart specPart, NameValue nameValue)
        {
            if (nameValue.Name == "Keyword" && !string.IsNullOrEmpty(nameValue.Value) && specPart.PropNames.Contains("PartFamilyLongDesc"))
            {
                object val = specPart.PropValue("PartFamilyLongDesc");
                if (val != null && val.ToString().ToLower().Contains(nameValue.Value.ToLower()))
                {
                    return 1;
                }
            }
            else if (nameValue.Name == "PressureClass")
            {
                // PressureClass is depreciated and removed from spec parts, we still need classpoint information to distinguish valve types
                SpecPort port = specPart.PrincipalPort;
                if (port != null && port.PropNames.Contains(nameValue.Name))
                {
                    object pressureClass = port.PropValue(nameValue.Name);
                    if (pressureClass != null)
                    {
                        // Only the leading digits of the port's value are compared, so a value
                        // such as "300 lb" is read as 300.
                        string newCPValue = pressureClass.ToString();
                        Match match = Regex.Match(newCPValue, @"^[0-9]+");
                        if (match != null) { newCPValue = match.ToString(); }

                        double cp0, cp1;
                        bool isCp0ParsableInvariant = Utils.TryParseInvariant(newCPValue, out cp0);
                        bool isCp1ParsableInvariant = Utils.TryParseInvariant(nameValue.Value, out cp1);
                        if (isCp0ParsableInvariant && isCp1ParsableInvariant)
                        {
                            // A higher class than requested scores 1 and an equal one scores 2, so
                            // an exact class ranks above a stronger one. A lower class scores 0,
                            // which MatchedSpecPart treats as fatal.
                            if (cp0 > cp1)
                            {
                                return 1;
                            }
                            else if(Math.Abs(cp0 - cp1) < 1e-3)
                            {
                                return 2;
                            }
                        }
                    }
                }
            }
            else
            {
                if(specPart.PropNames.Contains(nameValue.Name))
                {
                    object val = specPart.PropValue(nameValue.Name);

                    if (val == null) { return 0; }

                    string defValue = val.ToString();
                    if (defValue != nameValue.Value)
                    {
                        if (nameValue.Name == "NominalDiameter")
                        {
                            if (specPart.NominalDiameter.ToString() == nameValue.Value)
                            {
                                return 1;
                            }
                        }
                        else if (nameValue.Name == "PathAngle")
                        {
                            double angle0, angle1;
                            bool isAngle0ParsableInvariant = Utils.TryParseInvariant(defValue, out angle0);
                            bool isAngle1ParsableInvariant = Utils.TryParseInvariant(nameValue.Value, out angle1);
                            if (isAngle0ParsableInvariant && isAngle1ParsableInvariant)
                            {
                                // Supplementary angles count as a match, so a part stored at 45
                                // matches a request of 135, and the reverse.
                                if (Math.Abs((angle0 + angle1) - 180.0) < 1e-6)
                                {
                                    return 1;
                                }
                            }
                        }
                        else if (nameValue.Name == "ContentIsoSymbolDefinition")
                        {
                            // The symbol definition is a comma-separated list; one entry equal to
                            // "SKEY=" plus the requested value, ignoring case, is enough.
                            string[] symDefArray = defValue.Split(',');
                            foreach (string symDef in symDefArray)
                            {
                                if (String.Compare("SKEY=" + nameValue.Value, symDef, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    return 1;
                                }
                            }
                        }
                        else if(nameValue.Name == "PressureClass")
                        {
                            double cp0, cp1;
                            bool isCp0ParsableInvariant = Utils.TryParseInvariant(defValue, out cp0);
                            bool isCp1ParsableInvariant = Utils.TryParseInvariant(nameValue.Value, out cp1);
                            if (isCp0ParsableInvariant && isCp1ParsableInvariant)
                            {
                                if (cp0 > cp1 || Math.Abs(cp0 - cp1) < 1e-3)
                                {
                                    return 1;
                                }
                            }
                        }


                        return 0;

                    }
                    else { return 1; }
                }
            }
            
            return 0;
        }

        /// <summary>
        /// Adds up a score for how well a part fits the request, or returns 0 to reject it.
        /// Example: two ports of the requested NDs give 1. End types that match give 1 more, plus a
        /// further 1 when no port is universal, for a total of 3. A matching Keyword gives 4. An
        /// optional PressureClass then adds 2 when equal and 1 when higher, for a total of 6 or 5,
        /// while a lower class rejects the part.
        /// </summary>
        private static int MatchedSpecPart(SpecPart specPart, SpecPartNameValues nameValues)
        {
            int val = 0;

            List<NominalDiameter> nds = new List<NominalDiameter>();
            List<string> endTypes = new List<string>();
            bool isBleedRing = IsBleedRing(specPart);
            bool hasUniversalEndCond = false;
            var portNames = specPart.PortNames;
            foreach (string portName in portNames)
            {   
                // For BLEED_RING, the MinCoord and MaxCoord port as well as the ND of the MinCoord and MaxCoord port should not be counted
                if (!isBleedRing || nameValues.NDs.Count != 2 || portName.ToUpper() == "S1" || portName.ToUpper() == "S2")
                {
                    // For a bleed ring requested with exactly two NDs, only ports S1 and S2 are
                    // collected; every other part type collects all of its ports.
                    SpecPort port = specPart.Port(portName);
                    nds.Add(port.NominalDiameter);
                    string endCond = port.EndCondition;
                    if (!string.IsNullOrEmpty(endCond))
                    {
                        // check if port has universal end condition
                        if (endCond.ToUpper() == UNIVERSAL_ET)
                        {
                            hasUniversalEndCond = true;
                        }
                        else
                        {
                            endTypes.Add(endCond);
                        }
                    }
                }
            }

            // A multi-port part must have exactly as many ports as requested NDs. Bleed rings are
            // exempt, so their extra ports do not reject them.
            if (!isBleedRing && portNames.Count > 1 && nds.Count != nameValues.NDs.Count) { return val; }

            // compare ND
            if (nds.All(nameValues.NDs.Contains) && nameValues.NDs.All(nds.Contains))
            {
                // The ND test compares the two lists as sets in both directions, so duplicates do
                // not matter: part NDs {4, 4, 2} match a request of {2, 4, 4}, but {4, 4} does not
                // match a request of {4, 2}.
                ++val;
            }
            else { return val; }
            
            // compare good end conditions
            if (nameValues.EndTypes.Count > 0)
            {
                // Some catalog parts may contain some but not all port's ends
                if (nameValues.EndTypes.All(endTypes.Contains) || endTypes.All(nameValues.EndTypes.Contains))
                {
                    // If every port is universal, endTypes is empty and the containment test holds
                    // trivially, so the part gains this point but not the next one.
                    ++val;

                    // The extra point ranks a part with explicit end conditions above one that
                    // relies on a universal port.
                    if (!hasUniversalEndCond)
                    {
                        ++val;
                    }
                }
                else // since this is never a match then no point continuing
                {
                    val = 0;
                    return val;
                }
            }

            // match the mandatory name values
            //  typically Keyword, PathAngle, etc
            foreach (NameValue nv in nameValues.MadatoryNameValues)
            {
                int funcVal = IsMatchedSpecPart(specPart, nv);
                // if we didn't find a match for this "mandatory" name (ex. keyword) then the specPart is not a match:
                if (nv.Name == "Keyword" || nv.Name == "PressureClass")
                {
                    // Only Keyword and PressureClass can reject a part here; other mandatory
                    // values that fail simply add 0.
                    if (funcVal == 0)
                    {
                        val = 0;
                        return val;
                    }
                }
                //    add in any matching functVal
                val += funcVal;
            }

            if (val == 0) { return val; }

            // match the optional name values
            //  typically PressureClass
            foreach (NameValue nv in nameValues.OptionalNameValues)
            {
                // Optional values that do not match only add nothing, except PressureClass, which
                // rejects the part on a mismatch.
                int iRet = IsMatchedSpecPart(specPart, nv);
                // a mismatch on PressureClass is considered fatal
                if (nv.Name == "PressureClass" && iRet == 0)
                {
                    val = 0;
                    return val;
                }
                //    add in any matching functVal
                val += iRet;
            }

            return val;
        }

        /// <summary>
        /// Queries the spec manager for parts of the given type filtered by the first requested ND
        /// only. Each part is then scored against the full request, and parts scoring above zero
        /// are kept. A spec without that part type, or empty input, gives an empty dictionary. The
        /// spec manager and the reader are disposed by their using blocks.
        /// </summary>
        private static Dictionary<SpecPart, int> FetchSpecParts(string specName, string partName, SpecPartNameValues nameValues)
        {
            Dictionary<SpecPart, int> specParts = new Dictionary<SpecPart, int>();
            if (string.IsNullOrEmpty(specName) || string.IsNullOrEmpty(partName) || nameValues.NDs.Count == 0) { return specParts; }

            using (SpecManager specManager = SpecManager.GetSpecManager())
            {
                if (specManager.HasType(specName, partName))
                {
                    using (var specPartReader = specManager.SelectParts(specName, partName, nameValues.NDs[0]))
                    {
                        while (specPartReader.Next())
                        {
                            SpecPart specPart = specPartReader.Current;

                            // look for a match for the nameValues
                            int qMatch = MatchedSpecPart(specPart, nameValues);
                            // A part yielded more than once by the reader would throw on Add, so
                            // each part is assumed to be read only once.
                            if (qMatch > 0)
                            {
                                specParts.Add(specPart, qMatch);
                            }
                        }
                    }
                }
            }

            return specParts;
        }

        /// <summary>
        /// Ports come back in the order of PortNames, which GetOuterDiameters and the ND lookups
        /// rely on when several ports share an ND.
        /// </summary>
        private static List<SpecPort> GetSpecPartPorts(SpecPart specPart)
        {
            List<SpecPort> results = new List<SpecPort>();
            var portNames = specPart.PortNames;
            foreach(string portName in portNames)
            {
                SpecPort port = specPart.Port(portName);
                results.Add(port);
            }

            return results;
        }

        /// <summary>
        /// The scale converts from the port's ND units to the project unit. Both MatchingPipeOd and
        /// the fallback nominal value are multiplied by it, so the two cases return the same unit.
        /// </summary>
        private static double GetOuterDiameterFromPort(SpecPort port, Units projectUnit)
        {
            double scale = NominalDiameter.GetScale(port.NominalDiameter.EUnits, projectUnit);

            object propValue = port.PropValue("MatchingPipeOd");
            if (propValue != null)
            {
                // The cast needs the property to hold a boxed double; a boxed integer or string
                // would throw an InvalidCastException.
                return (double)propValue * scale;
            }

            return port.NominalDiameter.Value * scale;
        }

        private static double GetFlangeThicknessFromPort(SpecPort port, Units projectUnit)
        {
            double scale = NominalDiameter.GetScale(port.NominalDiameter.EUnits, projectUnit);

            object propValue = port.PropValue("FlangeThickness");
            if (propValue != null)
            {
                return (double)propValue * scale;
            }

            // Without a FlangeThickness property no thickness is known.
            return 0.0;
        }

        /// <summary>
        /// Converts a stored EngagementLength the same way as the outer diameter; a port without
        /// that property gives 0.
        /// </summary>
        private static double GetEngagementLengthFromPort(SpecPort port, Units projectUnit)
        {
            double scale = NominalDiameter.GetScale(port.NominalDiameter.EUnits, projectUnit);

            object propValue = port.PropValue("EngagementLength");
            if (propValue != null)
            {
                return (double)propValue * scale;
            }

            return 0.0;
        }

        /// <summary>
        /// Accepts a part when its symbol's first two ports lie about as far apart as the first two
        /// end points, using the same tolerance as the cutback-elbow test. Pipes always match,
        /// since their length is not fixed by the catalog. A part with fewer than two ports, or
        /// fewer than two distinct end points, also matches, because there is no distance to
        /// compare. A part whose symbol cannot be resolved does not match.
        /// </summary>
        private static bool IsGeometryMatched(SpecPart specPart, List<Point3d> endPts, Units units)
        {
            if (IsType(specPart, "pipe")) { return true; }

            // nothing to compare if only one or less end points or only one distinct endpoint
            if ( endPts.Count < 2 || endPts.Distinct().Count() < 2) { return true; }

            // The part has to resolve to a valid symbol; otherwise the method falls through to
            // false and the part never counts as a geometric match.
            ObjectId specPartSymId = Utils.GetSpecPartSymbolId(specPart, units);
            if (specPartSymId.IsValid)
            {
                // The temporary inline asset exists only to read port positions from the symbol,
                // and the using block disposes it.
                using (PipeInlineAsset inline = new PipeInlineAsset())
                {
                    inline.SymbolId = specPartSymId;
                    PortCollection ports = inline.GetPorts(PortType.Both);
                    if (ports.Count > 1)
                    {
                        double endPtsDist = endPts[0].DistanceTo(endPts[1]);
                        double inlineDist = ports[0].Position.DistanceTo(ports[1].Position);
                        double d = Math.Abs(endPtsDist - inlineDist);
                        // accept the parts if the difference is within 2% of the endPtsDist or 0.1m
                        if (d < 0.1 || (d / endPtsDist) < 0.02)
                            return true;
                    }
                    else
                    {
                        return true; 
                    }

                }
            }

            return false;
        }

        private static string GetSpecNameByKeyword(string keyword)
        {
            // The Piping project part is cast directly to PipingProject; only a null result leads
            // to the empty-string return.
            PipingProject pipingProject = (PipingProject)PlantApplication.CurrentProject.ProjectParts["Piping"];

            if (pipingProject == null) { return string.Empty; }

            var allSpecs = GetAllSpecs();

            foreach (string spec in allSpecs)
            {
                // The keyword test is case-sensitive. The first spec in list order that contains
                // the keyword and also the unit word for the project's unit system is returned:
                // Imperial for English projects, Metric for millimeter or meter projects. An empty
                // result makes the fallback steps skip that spec.
                if (spec.Contains(keyword))
                {
                    if (pipingProject.ProjectUnitsType == ProjectUnitsType.ENGLISH && spec.Contains("Imperial"))
                    {
                        return spec;
                    }
                    else if ((pipingProject.ProjectUnitsType == ProjectUnitsType.METRIC_MILLIMETERS ||
                        pipingProject.ProjectUnitsType == ProjectUnitsType.METRIC_METER) &&
                        spec.Contains("Metric"))
                    {
                        return spec;
                    }
                }
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Gives the placeholder spec for the project's unit system, or an empty string when none
        /// exists.
        /// </summary>
        public static string GetPlaceHolderSpecName()
        {
            return GetSpecNameByKeyword("PlaceHolder");
        }

        /// <summary>
        /// Gives the custom-parts spec for the project's unit system, or an empty string, in which
        /// case the custom-parts fallback is skipped.
        /// </summary>
        static string GetCustomPartsSpecName()
        {
            return GetSpecNameByKeyword("CustomParts");
        }

        #region testing

        static void PrintLog(string specName, string partName, SpecPartNameValues nameValues, Dictionary<SpecPart, int> specParts, bool checkedGeo = false)
        {
        }

        #endregion
    }
}
