/*
 * Static helpers for the isometric UI: wildcard name filtering, quick-iso line setup, output
 * folder checks, a DWF setting read, nominal size display, and turning a query filter string into
 * a list of FilterProfile objects. ParseFilter drives the parsing path. It splits the parsed tree
 * into Or branches with ParseFirstOrNodes, then splits each branch into And terms with
 * ParseFirstAndNodes. Each term goes to ParsePropertyNode or ParseNode, which recurse until the
 * second ParseNode overload files a name and value into that branch's FilterProfile. Negation
 * travels down as two flags, the NodeProfile's IsNot and a bool argument, combined by exclusive or
 * at each step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataObjects.Expression;
using Autodesk.ProcessPower.P3dObjects.Annotating.Tables;
using Autodesk.ProcessPower.P3dObjects.ISODwg;
using Autodesk.ProcessPower.P3dObjects.OpcClient;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.P3dProjectParts.Piping;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.R3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class ISOUIHelper
    {
        /// <summary>
        /// Text with no '.', '?' or '*' is wrapped in asterisks so it matches anywhere in the
        /// input; for example "ABC" becomes "*ABC*", while "AB?" reaches ISOUIUtils.checkFilter
        /// unchanged.
        /// </summary>
        static public bool checkFilter(string sFilterText, string sInputText)
        {
            bool bWildSet = false;
            if ((sFilterText.Contains(".")) ||
            (sFilterText.Contains("?")) ||
            (sFilterText.Contains("*")))
            {
                bWildSet = true;
            }
            if (!bWildSet)
            {
                sFilterText = string.Format("*{0}*", sFilterText);
            }
            return ISOUIUtils.checkFilter(sFilterText, sInputText, true);
        }
        /// <summary>
        /// Runs the drawing-only quick-iso line setup when bCurrentDrawingOnly is true, otherwise
        /// the one covering all lines.
        /// </summary>
        static public void DrawingOrProjectSelectionChanged(bool bCurrentDrawingOnly)
        {
            if (!bCurrentDrawingOnly)
            {
                Commands.callArx_setupQuickIsoLinesAll();
            }
            else
            {
                Commands.callArx_setupQuickIsoLinesDwg();
            }
        }
        /// <summary>
        /// Returns true when the trimmed path is usable: not empty, free of invalid path
        /// characters, and either existing or creatable. sOutputDir must not be null, because Trim
        /// runs before any check. Trailing backslashes are removed and the result is expanded to a
        /// full path, so " C:\Iso\ " yields C:\Iso. Any exception while creating or resolving the
        /// folder, such as denied access, gives false. In that case the out value may already hold
        /// the trimmed text, so it only counts when true is returned.
        /// </summary>
        static public bool validateIsoOutputDirectory(string sOutputDir, out string sFormattedOutputDir)
        {
            sFormattedOutputDir = string.Empty;

            sOutputDir = sOutputDir.Trim();
            if (string.IsNullOrEmpty(sOutputDir))
            {
                return false;
            }

            char[] invalid = Path.GetInvalidPathChars();
            if (sOutputDir.IndexOfAny(invalid) != -1)  // does output dir have  invalid chars?
            {
                return false;
            }

            try
            {
                // Force an IO exception by creating the directory
                if (sOutputDir.EndsWith("\\", StringComparison.Ordinal))
                {
                    sFormattedOutputDir = sOutputDir.TrimEnd('\\');
                }
                else
                {
                    sFormattedOutputDir = sOutputDir;
                }

                if (!System.IO.Directory.Exists(sFormattedOutputDir))
                {
                    System.IO.Directory.CreateDirectory(sFormattedOutputDir);
                }

                sFormattedOutputDir = Path.GetFullPath(sFormattedOutputDir);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does the same checks and folder creation as validateIsoOutputDirectory, but on success
        /// the full path ends with exactly one backslash: both "D:\Out" and "D:\Out\" give D:\Out\.
        /// </summary>
        static public bool validatePCFOutputDirectory(string sOutputDir, out string sFormattedOutputDir)
        {
            sFormattedOutputDir = string.Empty;

            sOutputDir = sOutputDir.Trim();
            if (string.IsNullOrEmpty(sOutputDir))
            {
                return false;
            }

            char[] invalid = Path.GetInvalidPathChars();
            if (sOutputDir.IndexOfAny(invalid) != -1)  // does output dir have  invalid chars?
            {
                return false;
            }

            try
            {
                // Force an IO exception by creating the directory
                if (sOutputDir.EndsWith("\\", StringComparison.Ordinal))
                {
                    sFormattedOutputDir = sOutputDir.TrimEnd('\\');
                }
                else
                {
                    sFormattedOutputDir = sOutputDir;
                }

                if (!System.IO.Directory.Exists(sFormattedOutputDir))
                {
                    System.IO.Directory.CreateDirectory(sFormattedOutputDir);
                }

                sFormattedOutputDir = Path.GetFullPath(sFormattedOutputDir);
                // The trailing backslash stripped before creation is added back here; the check
                // keeps it from being doubled when GetFullPath already returns one.
                if (!sFormattedOutputDir.EndsWith("\\", StringComparison.Ordinal))
                {
                    sFormattedOutputDir = sFormattedOutputDir + @"\";
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the PLANTISOCREATEDWF system variable. A missing variable gives false, and only a
        /// value of exactly 1 gives true. The unboxing cast requires the value to be stored as a
        /// short.
        /// </summary>
        public static bool IsCreateDWFEnabled()
        {
            Variable variable = SystemObjects.Variables["PLANTISOCREATEDWF"];
            if (variable == null)
                return false;
            return (short)variable.Value == 1;
        }

        /// <summary>
        /// Returns null for a null or empty filter, otherwise one FilterProfile per top-level Or
        /// branch. A tree (X Or Y) yields two profiles with Y's first, because ParseFirstOrNodes
        /// lists the right operand before the left. Any exception thrown while parsing is
        /// swallowed, so a malformed filter returns the profiles completed before the failure,
        /// possibly an empty list.
        /// </summary>
        public static List<FilterProfile> ParseFilter(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return null;
            }

            List<FilterProfile> filterList = new List<FilterProfile>();

            try
            {
                PnPQryParser parser = new PnPQryParser();
                PnPQryNode node = parser.ParseCondition(filter);
                var orNodes = ParseFirstOrNodes(node);

                foreach (NodeProfile orNode in orNodes)
                {
                    FilterProfile info = new FilterProfile();
                    var andNodes = ParseFirstAndNodes(orNode);
                    foreach (NodeProfile andNode in andNodes)
                    {
                        // Terms that NodeProfile marks as property nodes go through
                        // ParsePropertyNode, which gives each of their Or operands a separate
                        // PropertyProfile; other terms are filed directly into this branch's
                        // profile.
                        if (andNode.IsPropertyNode)
                        {
                            ParsePropertyNode(andNode, info);
                        }
                        else
                        {
                            ParseNode(andNode, info);
                        }
                    }

                    if (info != null)
                    {
                        filterList.Add(info);
                    }
                }
            }
            catch { }

            return filterList;
        }

        /// <summary>
        /// Flattens a left-nested Or chain into its operands, right operand first: ((a Or b) Or c)
        /// gives [c, b, a]. A Not wrapping part of the chain passes bIsNot as true, so every
        /// operand found beneath it is marked negated. Any other node is returned as a single
        /// element carrying the current flag. A null node returns null.
        /// </summary>
        private static List<NodeProfile> ParseFirstOrNodes(PnPQryNode node, bool bIsNot = false)
        {
            List<NodeProfile> result = new List<NodeProfile>();

            if (node == null)
            {
                return null;
            }

            if (node.Type() == EQryNodeType.ENode_Or)
            {
                PnPQryOr orNode = node as PnPQryOr;
                if (orNode != null)
                {
                    result.Add(new NodeProfile(orNode.Right, bIsNot));
                    List<NodeProfile> rets = ParseFirstOrNodes(orNode.Left, bIsNot);
                    if (rets != null || rets.Count > 0)
                    {
                        rets.ForEach(n =>
                        {
                            result.Add(n);
                        });
                    }
                }
            }
            else if (node.Type() == EQryNodeType.ENode_Not)
            {
                PnPQryNot notNode = node as PnPQryNot;
                if (notNode != null)
                {
                    List<NodeProfile> rets = ParseFirstOrNodes(notNode.Child, true);

                    if (rets != null || rets.Count > 0)
                    {
                        rets.ForEach(n =>
                        {
                            result.Add(n);
                        });
                    }
                }
            }
            else
            {
                result.Add(new NodeProfile(node, bIsNot));
            }

            return result;
        }

        /// <summary>
        /// Flattens a left-nested And chain the same way, right operand first. Each entry's IsNot
        /// is the exclusive or of the incoming profile's IsNot and bIsNot. So a negated profile
        /// with bIsNot false gives true. A Not met inside a negated profile recurses with bIsNot
        /// true and gives false, so the two negations cancel. A null profile or node returns null.
        /// </summary>
        private static List<NodeProfile> ParseFirstAndNodes(NodeProfile nodeProfile, bool bIsNot = false)
        {
            List<NodeProfile> result = new List<NodeProfile>();

            if (nodeProfile == null || nodeProfile.Node == null)
            {
                return null;
            }

            if (nodeProfile.Node.Type() == EQryNodeType.ENode_And)
            {
                PnPQryAnd andNode = nodeProfile.Node as PnPQryAnd;

                if (andNode != null)
                {
                    // !a == b is true exactly when a and b differ, which is the same exclusive or
                    // used for the single-node case below.
                    result.Add(new NodeProfile(andNode.Right, !nodeProfile.IsNot == bIsNot));
                }

                NodeProfile profile = new NodeProfile(andNode.Left, nodeProfile.IsNot);
                List<NodeProfile> rets = ParseFirstAndNodes(profile, bIsNot);

                if (rets != null || rets.Count > 0)
                {
                    rets.ForEach(n =>
                    {
                        result.Add(n);
                    });
                }
            }
            else if (nodeProfile.Node.Type() == EQryNodeType.ENode_Not)
            {
                PnPQryNot notNode = nodeProfile.Node as PnPQryNot;
                if (notNode != null)
                {
                    NodeProfile profle = new NodeProfile(notNode.Child, nodeProfile.IsNot);
                    List<NodeProfile> rets = ParseFirstAndNodes(profle, true);

                    if (rets != null || rets.Count > 0)
                    {
                        rets.ForEach(n =>
                        {
                            result.Add(n);
                        });
                    }
                }
            }
            else
            {
                result.Add(new NodeProfile(nodeProfile.Node, !(nodeProfile.IsNot == bIsNot)));
            }

            return result;
        }

        /// <summary>
        /// Splits the term by its Or operands and parses each one with CurrentPropertyProfile
        /// cleared first, so each operand that files an ordinary property starts a new
        /// PropertyProfile. Each operand's negation is the exclusive or of the term's IsNot and its
        /// own flag.
        /// </summary>
        private static void ParsePropertyNode(NodeProfile nodeProfile, FilterProfile info, bool bNot = false)
        {
            List<NodeProfile> rets = ParseFirstOrNodes(nodeProfile.Node);
            if (rets != null && rets.Count > 0)
            {
                foreach (NodeProfile profile in rets)
                {
                    info.CurrentPropertyProfile = null;
                    ParseNode(new NodeProfile(profile.Node, !(nodeProfile.IsNot == profile.IsNot)), info);
                }
            }
        }

        /// <summary>
        /// Walks one term and files what it finds into info. Comparisons go to the second overload
        /// with a "&gt;" prefix for greater-than, "&lt;" for less-than and an empty prefix
        /// otherwise. Like is filed only when its left side is a property reference and its right
        /// side a literal. Not recurses with bNot true, which flips the exclusive or applied at the
        /// comparison. And and Or both recurse into both sides with the same info, so every operand
        /// of a nested Or lands in the same profile.
        /// </summary>
        private static void ParseNode(NodeProfile nodeProfile, FilterProfile info, bool bNot = false)
        {
            if (nodeProfile == null)
            {
                return;
            }

            PnPQryNode node = nodeProfile.Node;

            if (node == null)
            {
                return;
            }

            if (info == null)
            {
                info = new FilterProfile();
            }

            if (node is PnPQryCompare)
            {
                PnPQryCompare compareNode = node as PnPQryCompare;
                string preStr = string.Empty;

                if (node.Type() == EQryNodeType.ENode_Gt)
                {
                    preStr = ">";
                }
                else if (node.Type() == EQryNodeType.ENode_Lt)
                {
                    preStr = "<";
                }
                // A right side that is not a literal arrives as null and is filed as the text
                // "NULL".
                ParseNode(compareNode.Left, compareNode.Right as PnPQryLiteral, info, !(nodeProfile.IsNot == bNot), preStr);
            }
            else if (node.Type() == EQryNodeType.ENode_Like)
            {
                PnPQryLike likeNode = node as PnPQryLike;
                if (likeNode.Left is PnPQryObjectRef)
                {
                    PnPQryObjectRef propNode = likeNode.Left as PnPQryObjectRef;
                    if (likeNode.Right is PnPQryLiteral)
                    {
                        PnPQryLiteral data = likeNode.Right as PnPQryLiteral;
                        ParseNode(propNode, data, info, !(nodeProfile.IsNot == bNot));
                    }
                }
            }
            else if (node.Type() == EQryNodeType.ENode_Not)
            {
                PnPQryNot notNode = node as PnPQryNot;
                if (notNode != null)
                {
                    NodeProfile proflle = new NodeProfile(notNode.Child, nodeProfile.IsNot);
                    ParseNode(proflle, info, true);
                }
            }
            else if (node.Type() == EQryNodeType.ENode_And)
            {
                PnPQryAnd andNode = node as PnPQryAnd;

                if (andNode != null)
                {
                    NodeProfile profile = new NodeProfile(andNode.Left, nodeProfile.IsNot);
                    ParseNode(profile, info, bNot);

                    NodeProfile profile1 = new NodeProfile(andNode.Right, nodeProfile.IsNot);
                    ParseNode(profile1, info, bNot);
                }
            }
            else if (node.Type() == EQryNodeType.ENode_Or)
            {
                PnPQryOr orNode = node as PnPQryOr;
                if (orNode != null)
                {
                    NodeProfile profile = new NodeProfile(orNode.Left, nodeProfile.IsNot);
                    ParseNode(profile, info, bNot);

                    NodeProfile profile1 = new NodeProfile(orNode.Right, nodeProfile.IsNot);
                    ParseNode(profile1, info, bNot);
                }
            }
        }

        /// <summary>
        /// Files one name and value into info. The name comes from a property reference or a
        /// literal on the left; a node that yields no name is ignored. "Type", in any letter case,
        /// goes to the component lists. Names starting with "End" (case-sensitive) go to the
        /// end-type lists without duplicates. Every other name goes to the current PropertyProfile,
        /// which is created and registered on first use.
        /// </summary>
        private static void ParseNode(PnPQryNode node, PnPQryLiteral qLit, FilterProfile info, bool bNot = false, string preStr = "")
        {
            if (node == null || info == null)
            {
                return;
            }

            string name = string.Empty;
            if (node is PnPQryObjectRef)
            {
                name = (node as PnPQryObjectRef).Name.Name.ToString();
            }
            else if (node is PnPQryLiteral)
            {
                name = ((PnPQryLiteral)node).Data.ToString();
            }

            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            string data = qLit == null ? "NULL" : qLit.Data.ToString();

            if (string.Compare(name, "Type", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Component entries are added even when the same value is already listed, unlike
                // the end-type lists below.
                if (bNot)
                {
                    info.ComponentsNot.Add(data);
                }
                else
                {
                    info.Components.Add(data);
                }

                return;
            }

            if (name.StartsWith("End", StringComparison.Ordinal))
            {
                List<string> endTypes = bNot ? info.EndTypesNot : info.EndTypes;
                if (!endTypes.Contains(data))
                {
                    endTypes.Add(data);
                }

                return;
            }
            else
            {
                if (info.CurrentPropertyProfile == null)
                {
                    info.CurrentPropertyProfile = new PropertyProfile();
                    info.PropertyProfiles.Add(info.CurrentPropertyProfile);
                }

                Dictionary<string, string> properties = bNot ? info.CurrentPropertyProfile.PropertiesNot : info.CurrentPropertyProfile.Properties;
                // The stored value is the prefix, a space and the data, so Size > 6 stores "> 6"
                // and an equality stores " 6". A repeated name is appended with a comma unless the
                // value is already present, ignoring case: " 4" followed by "> 6" gives " 4,> 6".
                string value = preStr + " " + data;
                if (properties.ContainsKey(name))
                {
                    if (!IsDuplicate(properties[name], value))
                    {
                        string joined = properties[name] + "," + value;
                        properties[name] = joined;
                    }
                }
                else
                {
                    properties.Add(name, value);
                }
            }
        }

        /// <summary>
        /// Checks whether data equals, ignoring case, the whole of value or any of its
        /// comma-separated parts; " 4,&gt; 6" checked against "&gt; 6" is true. Parts are not
        /// trimmed, so spacing must match exactly.
        /// </summary>
        private static bool IsDuplicate(string value, string data)
        {
            char split = ',';

            if (value.Contains(split))
            {
                string[] values = value.Split(split);

                foreach (string val in values)
                {
                    if (string.Compare(val, data, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (string.Compare(value, data, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Formats a bare size in the current piping project's units. The NominalDiameter.Imperial
        /// suffix is appended, or the Metric one for any non-Imperial project, and the text is
        /// parsed against the default map. MetricImperial projects then show the alternative
        /// nominal diameter instead. Null or empty input, or no piping project, gives an empty
        /// string.
        /// </summary>
        public static string ToDisplayNominalSize(string size)
        {
            if (string.IsNullOrEmpty(size))
            {
                return string.Empty;
            }

            string units = NominalDiameter.Imperial;
            PipingProject project = PlantApplication.ProjectPart("Piping") as PipingProject;
            if (project != null)
            {
                if (project.ProjectUnitsType != ProjectUnitsType.Imperial)
                {
                    units = NominalDiameter.Metric;
                }

                string displaySize = size + units;

                NominalDiameter nomDiaInp = NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, displaySize);

                if (project.ProjectUnitsType == ProjectUnitsType.MetricImperial)
                {
                    nomDiaInp = nomDiaInp.GetAlternativeND(NominalDiameterMap.DefaultMap);
                }

                return nomDiaInp.ToDisplayString(NominalDiameterMap.DefaultMap);
            }

            return string.Empty;
        }
    }
}
