/*
 * Checks annotation schemes from the configuration and turns component and model attribute values
 * into annotation text keyed by block tag. EvaluateScheme rejects a scheme that has no name or no
 * usable style, then dispatches on the scheme type: group schemes go to EvaluateGroupScheme,
 * component and line schemes go to their own validators, and the other types are checked inline.
 * Each path collects the block tags it will fill, and those tags feed EvaluateStyle.
 * EvaluateFormat validates format strings by bounding every placeholder by the number of values
 * available. At generation time, EvaluateAttributeMap reads values through EvaluateFields and
 * FormatField, substitutes defaults via NormalizeEmptyAttribute, and renders the text with
 * EvaluateText, which translates and optionally upper-cases the result.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GF = Autodesk.ProcessPower.Iso.Core;
using Autd = Autodesk.ProcessPower.PnP;
using Gen = Autodesk.ProcessPower.Iso.Generator;
using Util = Autodesk.ProcessPower.Iso.Util;
using Autodesk.ProcessPower.Iso.ModelFilter;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Stopwatch = System.Diagnostics.Stopwatch;
using NonGeo = Autodesk.AutoCAD.DatabaseServices;
using SdgDebug = Autodesk.ProcessPower.Iso.Data.SdgDebug;

namespace Autodesk.ProcessPower.Iso.Generator
{
    /// <summary>
    /// Annotation Generator for Annotations
    /// Evaluates Annotation File Settings
    /// Generates Leader & Annotation Objects
    /// Interacts with Isometric Drawing
    /// </summary>
    public partial class AnnotationGenerator : IsoModelFilter
    {
        #region Processing

        /// <summary>
        /// Class Handling Actual Generation
        /// </summary>
        public partial class AnnotationGeneratorWorker : IsoModelFilter         
        {
            #region evaluate scheme
            /// <summary>
            /// Evaluate group format 
            /// </summary>
            /// <param name="name"></param>
            /// <param name="count"></param>
            /// <param name="formats"></param>
            /// <param name="multiblocks"></param>
            /// <returns></returns>
            private bool EvaluateGroupFormats(string name, int count, Collection<IsoGroupFormat> formats, bool multiblocks)
            {
                // A null or empty name and a null format list are caller errors and throw. Bad
                // content is logged and reported by returning false.
                if (string.IsNullOrEmpty(name) || formats == null)
                    throw new ArgumentNullException();
                if (count <= 0)
                    throw new ArgumentOutOfRangeException();
                // count is the number of group formats the scheme needs: the component count, plus
                // one when the mate is included. Fewer entries fail validation; for example, two
                // components plus the mate need at least three formats.
                if (formats.Count < count)
                {
                    _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} invalid format list", name);
                    return false;
                }
                
                MatchCollection mc = null;
                // Every format is checked in turn. The first bad one logs and ends the loop with
                // false.
                foreach (var format in formats)
                {
                    // Multiple-block groups are checked by their tag lists and single-block groups
                    // by their format strings. Each format's own Count, not the count argument,
                    // bounds its placeholders.
                    if (multiblocks)
                    {
                        // With multiple blocks, each group format must list exactly Count distinct
                        // tags, ignoring case. Two tags that differ only in case shrink the
                        // distinct count and fail.
                        if (format.Tags.Distinct(StringComparer.OrdinalIgnoreCase).Count() != format.Count)
                        {
                            _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} invalid tags", name);
                            return false;
                        }
                    }
                    else if (!EvaluateFormat(format.Format, format.Count, out mc))
                    {
                        _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} invalid format string", name);
                        return false;
                    }
                }
                return true;
            }
            /// <summary>
            /// Group Annotation Formats
            /// </summary>
            /// <param name="s"></param>
            /// <param name="config"></param>
            /// <returns></returns>
            private bool EvaluateGroupScheme(IsoGroupAnnoScheme s, IsoAnnotationConfig config)
            {
                string name = s.Name;
                string sty = s.AnnotationStyle;

                // Components, Formats and GroupFormats are all required, and an empty component
                // list counts as missing.
                if (s.Components == null || s.Components.Count == 0 || s.Formats == null || s.GroupFormats == null)
                {
                    _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} Missing fields", name);
                    return false;
                }
                // gcount starts as the number of group components. It grows by one below when the
                // mate is included, and that value is what EvaluateGroupFormats receives.
                int gcount = s.Components.Count;
                // A single-block group draws everything with the scheme's own style, so that style
                // must exist and evaluate, with the scheme tag as its only block tag.
                // Multiple-block groups skip this check.
                if (!s.MultipleBlocks)
                {
                    if (string.IsNullOrEmpty(sty))
                    {
                        _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} - Style must be specified", (s as IsoAnnoScheme).Name);
                        return false;
                    }
                    IsoAnnoStyle style = config.GetAnnotationStyle(sty);
                    if (style == null)
                    {
                        _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} - Style not available", (s as IsoAnnoScheme).Name);
                        return false;
                    }

                    AnnoStyle dstyle;
                    List<string> stags = new List<string>();
                    // An empty scheme tag leaves the tag list empty for EvaluateStyle.
                    if (!string.IsNullOrEmpty((s as IsoAnnoScheme).Tag))
                        stags.Add((s as IsoAnnoScheme).Tag);
                    if (!EvaluateStyle(config, style, (s as IsoAnnoScheme).LeaderStyle, stags, out dstyle) || !dstyle.IsValid())
                    {
                        _log.MessageFormat(LogLevel.SEV_1, "Scheme {0}: Style - {1} invalid", name, sty);
                        return false;
                    }
                }
                // A mate component, when given, must be one of the group's component types,
                // compared without case.
                string matecomp = s.MateComponent;
                if (!string.IsNullOrEmpty(matecomp) && !s.Components.Contains(matecomp, StringComparer.InvariantCultureIgnoreCase))
                {
                    _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} need to specify mate component type and should be one of the group components", name);
                    return false;
                }
                // rcounts holds the distinct Count values of the group formats. It is a lazy
                // query, so it only runs when Count() is called below.
                IEnumerable<int> rcounts = s.GroupFormats.Where(i => i.Count <= gcount + 1).Select(i => i.Count);
                rcounts = rcounts.Distinct();

                if (s.IncludeMate)
                {
                    // Including the mate adds one member to the group, so gcount grows by one. The
                    // Where lambda captures gcount and the query runs later, so this also widens
                    // its filter: with 2 components, gcount becomes 3, formats with Count up to 4
                    // are kept, and exactly 3 distinct counts are required.
                    int rcounts2 = gcount++;
                    // Including the mate requires a mate component type.
                    if (string.IsNullOrEmpty(matecomp))
                    {
                        _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} need to specify mate component type", name);
                        return false;
                    }
                    else if (rcounts.Count() != gcount)
                    {
                        _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} ", name);
                        return false;
                    }
                }
                else
                {
                    // Without the mate included, the distinct format counts must equal either the
                    // component count or one more. For example, 2 components accept 2 or 3
                    // distinct counts among formats with Count up to 3.
                    if (rcounts.Count() != gcount && rcounts.Count() != gcount + 1)
                    {
                        _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} ", name);
                        return false;
                    }
                    // In this branch a separate mate style is required. It is evaluated with the
                    // mate tag and the scheme's leader style, in the same way as the main style
                    // above.
                    string sty2 = s.MateAnnoStyle;
                    if (string.IsNullOrEmpty(sty2))
                    {
                        _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} - Mate style must be specified", name);
                        return false;
                    }
                    IsoAnnoStyle style = config.GetAnnotationStyle(sty2);
                    if (style == null)
                    {
                        _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} - Mate style not available", name);
                        return false;
                    }

                    AnnoStyle dstyle;
                    List<string> stags = new List<string>();
                    if (!string.IsNullOrEmpty(s.MateTag))
                        stags.Add(s.MateTag);
                    if (!EvaluateStyle(config, style, (s as IsoAnnoScheme).LeaderStyle, stags, out dstyle) || !dstyle.IsValid())
                    {
                        _log.MessageFormat(LogLevel.SEV_1, "Scheme {0}: Mate style - {1} invalid", name, sty2);
                        return false;
                    }
                }

                // Per-component formats are checked before the group formats, and either failure
                // ends validation.
                if (!EvaluateAnnoFormats(name, s.Components, s.Formats))
                    return false;

                if (!EvaluateGroupFormats(name, gcount, s.GroupFormats, s.MultipleBlocks))
                    return false;
                return true;
            }
            /// <summary>
            /// Component Scheme
            /// </summary>
            /// <param name="s"></param>
            /// <param name="config"></param>
            /// <returns></returns>
            private bool EvaluateCompScheme(IsoCompAnnoScheme s, IsoAnnotationConfig config, List<string> tags)
            {
                if (s == null || config == null || tags == null)
                    throw new ArgumentNullException();
                string name = s.Name;
                if (string.IsNullOrEmpty(name))
                    throw new ArgumentNullException();

                // Map schemes are validated entirely by EvaluateMapScheme, including their tags.
                // The checks below apply to plain component schemes.
                var map = s as IsoMapAnnoScheme;
                if (null != map)
                    return EvaluateMapScheme(map, config, tags);

                MatchCollection mc = null;
                if (s.Fields.Count < 0)
                {
                    _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} Missing fields", name);
                    return false;
                }
                // Placeholders in Format must index into Fields, so with two fields only indices 0
                // and 1 pass. An empty Format throws from EvaluateFormat instead of returning
                // false.
                if (!EvaluateFormat(s.Format, s.Fields.Count, out mc))
                {
                    _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} invalid format string", name);
                    return false;
                }

                // The scheme tag, if any, is added to the caller's list, so EvaluateScheme can
                // pass it on to EvaluateStyle.
                if (!string.IsNullOrEmpty(s.Tag))
                    tags.Add(s.Tag);
                return true;
            }
            /// <summary>
            /// Line Scheme
            /// </summary>
            /// <param name="s"></param>
            /// <param name="config"></param>
            /// <returns></returns>
            private bool EvaluateLineScheme(IsoLineAnnoScheme s, IsoAnnotationConfig config, List<string> tags)
            {
                if (s == null || config == null || tags == null)
                    throw new ArgumentNullException();
                string name = s.Name;
                if (string.IsNullOrEmpty(name))
                    throw new ArgumentNullException();

                if (s.LineFields.Count < 0)
                {
                    _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} invalid line number properties", name);
                    return false;
                }
                MatchCollection mc = null;
                // The line-number text is built from LineFields with LineFormat, so LineFormat's
                // placeholders are bounded by the line field count.
                if (!EvaluateFormat(s.LineFormat, s.LineFields.Count, out mc))
                {
                    _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} invalid format string", name);
                    return false;
                }

                int count = s.ComponentFields.Count;
                // The component part is optional, and its format is checked only when component
                // fields exist.
                if (count > 0 && !EvaluateFormat(s.ComponentFormat, s.ComponentFields.Count, out mc))
                {
                    _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} invalid format string", name);
                    return false;
                }
                // The outer Format combines the already rendered parts. It may use index 0 only,
                // or indices 0 and 1 when a component part exists.
                if (!EvaluateFormat(s.Format, (count > 0 ? 2 : 1), out mc))
                {
                    _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} invalid format string", name);
                    return false;
                }

                if (!string.IsNullOrEmpty(s.Tag))
                    tags.Add(s.Tag);
                return true;
            }
            /// <summary>
            /// Evaluate scheme
            /// </summary>
            /// <param name="scheme"></param>
            /// <param name="config"></param>
            /// <param name="style"></param>
            /// <returns></returns>
            private bool EvaluateScheme(IsoAnnoScheme scheme, IsoAnnotationConfig config, out AnnoStyle style)
            {
                if (scheme == null || config == null)
                    throw new ArgumentNullException();
                // style is assigned up front so that every return path, failures and group schemes
                // included, leaves a default instance.
                style = new AnnoStyle();

                // scheme name
                if (string.IsNullOrEmpty(scheme.Name))
                {
                    _log.Message(LogLevel.SEV_1, "Scheme name missing - ignoring scheme");
                    return false;
                }

                // Group schemes handle their own styles and return before the single-style checks
                // below, so style stays the default instance for them.
                if (scheme is IsoGroupAnnoScheme)
                    return EvaluateGroupScheme(scheme as IsoGroupAnnoScheme, config);

                string name = scheme.Name;

                // verify style
                string styname = scheme.AnnotationStyle;
                if (string.IsNullOrEmpty(styname))
                {
                    _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} - Style must be specified", name);
                    return false;
                }
                // The style is looked up from the scheme object itself; the style name was only
                // checked for presence.
                IsoAnnoStyle s = config.GetAnnotationStyle(scheme);
                if (s == null)
                {
                    _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} - Style not available", name);
                    return false;
                }

                var ss = Controller.Symbol;
                bool check = true;
                var tags = new List<string> ();
                // Each scheme type adds the block tags it will fill to tags. Inline branches
                // return false directly on missing fields, while the component and line validators
                // report through check.
                if (scheme is IsoCompAnnoScheme)
                    check = EvaluateCompScheme(scheme as IsoCompAnnoScheme, config, tags);
                else if (scheme is IsoPropChangeAnnoScheme)
                {
                    var s2 = scheme as IsoPropChangeAnnoScheme;
                    // Property-change schemes need a Field; their tag is optional.
                    if (string.IsNullOrEmpty(s2.Field))
                    {
                        _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} Missing fields", name);
                        return false;
                    }
                    if (!string.IsNullOrEmpty(s2.Tag))
                        tags.Add(scheme.Tag);
                }
                else if (scheme is IsoPropBreakerAnnoScheme)
                {
                    var s2 = scheme as IsoPropBreakerAnnoScheme;
                    if (string.IsNullOrEmpty(s2.Tag) || string.IsNullOrEmpty(s2.Field))
                    {
                        _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} Missing fields", name);
                        return false;
                    }

                    // A property-breaker tag holds two tag names separated by white space. Split()
                    // with no arguments splits at each white-space character, so a double space
                    // yields an empty middle part and fails the count of two.
                    var ss2 = s2.Tag.Split();
                    if (ss2.Count() != 2)
                    {
                        _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0}, tag invalid for prop breaker scheme", name);
                        return false;
                    }

                    tags.AddRange(ss2);
                }
                else if (scheme is IsoLineAnnoScheme)
                    check = EvaluateLineScheme(scheme as IsoLineAnnoScheme, config, tags);
                else if (scheme is IsoElevationAnnoScheme)
                {
                    var s2 = scheme as IsoElevationAnnoScheme;
                    if (!string.IsNullOrEmpty(s2.Tag))
                        tags.Add(s2.Tag);
                }
                else if (scheme is IsoPropLimitScheme)
                {
                    var s2 = scheme as IsoPropLimitScheme;
                    // Property-limit schemes need a tag, a value and a field, and the tag is
                    // always collected.
                    if (string.IsNullOrEmpty(s2.Tag) || string.IsNullOrEmpty(s2.Value) || string.IsNullOrEmpty(s2.Field))
                    {
                        _log.MessageFormat(LogLevel.SEV_1, "Invalid scheme: {0} Missing fields", name);
                        return false;
                    }
                    tags.Add(s2.Tag);
                }
                else
                {
                    _log.MessageFormat(LogLevel.SEV_1, "Undefined scheme: {0}", name);
                    return false;
                }
                // A failed type-specific check stops here, before the tag default and style
                // evaluation.
                if (!check)
                    return false;
                // check tag
                string tagdef = config.DefaultTag;
                // A style that has a block name but no collected tags receives the configuration's
                // default tag. The tag is also written back to scheme.Tag, so later use of this
                // scheme sees the default.
                if (!string.IsNullOrEmpty(s.BlockName) && tags.Count == 0 && !string.IsNullOrEmpty(tagdef))
                {
                    tags.Add(tagdef);
                    scheme.Tag = tagdef;
                }

                // style
                if (!EvaluateStyle(config, s, scheme.LeaderStyle, tags, out style) || !style.IsValid())
                {
                    _log.MessageFormat(LogLevel.SEV_1, "Scheme {0}: Style - {1} invalid", name, styname);
                    return false;
                }
                return true;
            }

            #endregion

            #region evaluate fields attributes
            /// <summary>
            /// Evaluate fields - Attribute dictionary
            /// </summary>
            /// <param name="attributes"></param>
            /// <param name="schenme"></param>
            /// <param name="fields"></param>
            /// <param name="text"></param>
            /// <returns></returns>
            private bool EvaluateFields(AttributeDictionary attributes, IsoAnnoScheme scheme, IEnumerable<string> fields, out ArrayList array)
            {
                // fields itself is not checked and is enumerated twice, once to read the values
                // and once to count them.
                if (attributes == null || scheme == null)
                    throw new ArgumentNullException();
                // The result has one entry per field, in field order, so placeholder indices in a
                // format line up with field positions.
                array = new ArrayList();
                foreach (var field in fields)
                {
                    // Missing or empty values pass through NormalizeEmptyAttribute and may become
                    // the default text.
                    var val = NormalizeEmptyAttribute(scheme, attributes[field]);
                    array.Add(val == null ? string.Empty : val);
                }
                // Fails only when at least one field was requested and every value is still empty,
                // so non-empty default text always lets it pass. An empty field list succeeds with
                // an empty array.
                if (fields.Count() > 0 && !array.Cast<string>().Any(s => !string.IsNullOrEmpty(s)))
                    return false;
                return true;
            }
            /// <summary>
            /// Evaluate Fields - Component
            /// </summary>
            /// <param name="comp"></param>
            /// <param name="schenme"></param>
            /// <param name="fields"></param>
            /// <param name="text"></param>
            /// <returns></returns>
            private bool EvaluateFields(Component comp, IsoAnnoScheme scheme, IEnumerable<string> fields, out ArrayList array)
            {
                if (comp == null || scheme == null)
                    throw new ArgumentNullException();
                array = new ArrayList();
                foreach (var field in fields)
                {
                    // Values come through FormatField, which adds end-connection lookups,
                    // coordinate formatting and valve direction text.
                    var val = NormalizeEmptyAttribute(scheme, FormatField(field, comp));
                    // Reference fields are matched case-sensitively here and parsed after default
                    // substitution, so default text also goes through the reference parser.
                    if (field == "PIPELINE-REFERENCE" || field == "CONNECTION-REFERENCE")
                        val = EndConnection.ParseReferenceLineWithPatten(val, null);
                    array.Add(val == null ? string.Empty : val);
                }
                // Same all-empty rule as the attribute-dictionary overload.
                if (fields.Count() > 0 && !array.Cast<string>().Any(s => !string.IsNullOrEmpty(s)))
                    return false;
                return true;
            }

            /// <summary>
            /// Normalize empty attribute
            /// </summary>
            /// <param name="scheme"></param>
            /// <param name="text"></param>
            /// <returns></returns>
            private string NormalizeEmptyAttribute(IsoAnnoScheme scheme, string text)
            {
                // Non-empty text is kept as is. Null or empty text becomes _defaultText when
                // defaults are enabled for the worker or overridden by the scheme, and the empty
                // string otherwise.
                if (!string.IsNullOrEmpty(text))
                    return text;
                if (_defaults || scheme.DefaultsOverride)
                    return _defaultText;
                return string.Empty;
            }
            /// <summary>
            /// Format field
            /// </summary>
            /// <param name="id"></param>
            /// <param name="comp"></param>
            /// <returns></returns>
            private string FormatField(string id, Component comp)
            {
                if (comp == null)
                    throw new ArgumentNullException();
                // An empty field id yields an empty string rather than an error.
                if (string.IsNullOrEmpty(id))
                    return string.Empty;

                string val = comp.Attributes[id];

                // An end connection with no value of its own borrows it from a connected
                // component, found via its plane-model counterpart. A single connection is used
                // directly, the first continuation component is taken among several, and with none
                // val becomes null.
                if (Util.IsEndConnection(comp) && string.IsNullOrEmpty(val))
                {
                    IsoComponent other = null;
                    var related = _isoModel.FindRelated(RelationType.Connection,
                        Util.GetIsoComponent(_isoModel, comp, ModelType.Plane));
                    if (related.Count() == 1)
                        other = related.First();
                    else if (related.Count() > 1)
                        other = related.FirstOrDefault(c => Util.IsContinuationComponent(c));
                    // ITEM-DESCRIPTION is read from the other component's DESCRIPTION attribute,
                    // and other ids are read under their own name. The id comparison ignores case.
                    if (string.Compare("ITEM-DESCRIPTION", id, true) == 0)
                        val = other == null ? null : other.Model.Attributes["DESCRIPTION"];
                    else
                        val = other == null ? null : other.Model.Attributes[id];
                }

                // CO-ORDS is rendered as formatted X, Y and Z values joined by _pointdelim.
                if (string.Compare(id, "CO-ORDS", true) == 0)
                {
                    // triple
                    var coords = new List<double>();
                    // With no stored value, the component's center point supplies the coordinates.
                    if (string.IsNullOrEmpty(val))
                        coords.AddRange(comp.CenterPoint.ToArray());
                    else
                    {
                        // The stored value is split on white space. Parsing stops at the first
                        // token that is not a number and keeps the numbers before it.
                        var sp = val.Split(default(char[]), StringSplitOptions.RemoveEmptyEntries);
                        if (sp != null && sp.Length > 0)
                        {
                            double vv = 0.0;
                            foreach (var s in sp)
                            {
                                if (!Util.TryParseInvariant(s, out vv))
                                    break;
                                coords.Add(vv);
                            }
                        }
                    }

                    // Only three or four numbers are formatted, and a fourth is ignored. Any other
                    // count leaves val as the raw stored text, or empty when the center point was
                    // used. For example, "1000 -250 300" becomes FormatField(X, 1000),
                    // FormatField(Y, -250) and FormatField(Z, 300), joined by the delimiter.
                    if (coords.Count == 3 || coords.Count == 4)
                    {
                        val = FormatField(X, coords[0]) + _pointdelim;
                        val += FormatField(Y, coords[1]) + _pointdelim;
                        val += FormatField(Z, coords[2]);
                    }
                }

                // Windows line breaks become \P, the MText paragraph break, so multi-line values
                // keep their breaks in annotation text.
                if (!string.IsNullOrEmpty(val))
                    val = val.Replace("\r\n", "\\P");

                // For valves only, every key of s_valveOperatorDirdict found in DIRECTION text is
                // replaced by its value. Keys are applied in dictionary order on the text as
                // already replaced.
                if (!string.IsNullOrEmpty(val) && string.Compare(id, "DIRECTION", StringComparison.OrdinalIgnoreCase) == 0 && string.Compare(comp.OrigClassName, "VALVE", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    foreach (var item in s_valveOperatorDirdict)
                    {
                        if (val.Contains(item.Key))
                            val = val.Replace(item.Key, item.Value);
                    }
                }

                return val;
            }
            /// <summary>
            /// Format field
            /// </summary>
            /// <param name="id"></param>
            /// <param name="val"></param>
            /// <returns></returns>
            private string FormatField(string id, double val)
            {
                if (id == null)
                    throw new ArgumentNullException();
                // The prefix is chosen by axis, compared without case: Z uses the elevation texts,
                // X the east and west texts, and Y the north and south texts. An id that matches
                // no axis gets no prefix.
                string flagText = string.Empty;
                if (string.Compare(id, Z, true) == 0)
                {
                    // With both texts set, the sign picks the prefix and the magnitude is printed,
                    // with zero counting as positive. With only the positive text set, that text
                    // is always prefixed and the sign is kept.
                    if (!string.IsNullOrEmpty(_elevPos) && !string.IsNullOrEmpty(_elevNeg))
                    {
                        flagText = val >= 0.0 ? _elevPos : _elevNeg;
                        val = Math.Abs(val);
                    }
                    else if (!string.IsNullOrEmpty(_elevPos))
                        flagText = _elevPos;
                }
                else if (string.Compare(id, X, true) == 0)
                {
                    // For example, X = -250 with both east and west texts set gives the west text
                    // followed by the formatted 250.
                    if (!string.IsNullOrEmpty(_east) && !string.IsNullOrEmpty(_west))
                    {
                        flagText = val >= 0.0 ? _east : _west;
                        val = Math.Abs(val);
                    }
                    else if (!string.IsNullOrEmpty(_east))
                        flagText = _east;
                }
                else if (string.Compare(id, Y, true) == 0)
                {
                    if (!string.IsNullOrEmpty(_north) && !string.IsNullOrEmpty(_south))
                    {
                        flagText = val >= 0.0 ? _north : _south;
                        val = Math.Abs(val);
                    }
                    else if (!string.IsNullOrEmpty(_north))
                        flagText = _north;
                }
                // The number is formatted with the configured units, units style and metric flag,
                // then appended to the prefix.
                flagText += Util.FormatMeasurement(Controller.Config.Settings.Units, val, _unitsstyle, _isMetric, true, Controller.Symbol, false);
                return flagText;
            }

            #endregion

            #region text generation

            /// <summary>
            /// Evaluate Format string and retrieve proper 
            /// replacement indicies
            /// </summary>
            /// <param name="format"></param>
            /// <param name="count"></param>
            /// <param name="mc"></param>
            /// <returns></returns>
            private bool EvaluateFormat(string format, int count, out MatchCollection mc)
            {
                // An empty format throws rather than returning false, so callers must hold a
                // format before calling.
                if (string.IsNullOrEmpty(format))
                    throw new ArgumentNullException("Scheme format is empty");

                if (count < 0)
                    throw new ArgumentOutOfRangeException();

                // Every match of REGEXPRESSION is taken as a placeholder. With its braces trimmed,
                // its text must parse as an integer from 0 to count - 1. A format with no matches
                // always passes, and with count 0 any match fails.
                Regex regexpat = new Regex(REGEXPRESSION);
                mc = regexpat.Matches(format);
                bool success = true;
                char[] sep = new char[2] { '{', '}' };
                for (int i = 0; i < mc.Count; i++)
                {
                    Match m = mc[i];
                    if (m.Success)
                    {
                        int v = 0;
                        success = Util.TryParseInvariant(m.Value.Trim(sep), out v) && v < count && !(v < 0);
                        if (!success)
                        {
                            // mc is cleared on failure so callers never get a partial match list.
                            mc = null;
                            return false;
                        }
                    }
                    else
                    {
                        mc = null;
                        return false;
                    }
                }

                // On success mc holds every match, and EvaluateText uses its count as the number
                // of replacements.
                return true;
            }
            /// <summary>
            /// Evaluate text according to the format string
            /// Missing values are replace with ""
            /// </summary>
            /// <param name="format"></param>
            /// <param name="array"></param>
            private void EvaluateText(string format, object[] array, out string text)
            {
                // text stays empty when the format does not fit the array length, and translation
                // and upper-casing still run on it. An empty format throws from EvaluateFormat.
                text = string.Empty;
                Regex regexpat = new Regex(REGEXPRESSION);
                char[] sep = new char[2] { '{', '}' };

                MatchCollection mc = null;
                if (EvaluateFormat(format, array.Count(), out mc))
                {
                    if (mc != null)
                    {
                        text = format;
                        // The loop runs once per original placeholder. Each pass matches the
                        // current text again from its start and swaps the first placeholder for
                        // the array element at its index, so replacements go left to right. For
                        // example, if placeholders are written {0} and {1}, "{0}/{1}" with ["A",
                        // "B"] becomes "A/B".
                        for (int i = 0; i < mc.Count; i++)
                        {
                            Match m = regexpat.Match(text);
                            if (m.Success)
                            {
                                int v = 0;
                                Util.TryParseInvariant(m.Value.Trim(sep), out v);
                                text = text.Remove(m.Index, m.Value.Length);
                                // Elements are read as strings; the field evaluators fill their
                                // arrays with strings, never null.
                                text = text.Insert(m.Index, array[v] as string);
                            }
                        }
                    }
                }

                // translate property
                text = _translator.Translate(text);

                // Upper-casing runs after translation, so translated text is also upper-cased when
                // ForceUpcase is set.
                if (Controller.Config.Settings.Output.ForceUpcase)
                {
                    if (!string.IsNullOrEmpty(text))
                        text = text.ToUpper();
                }
            }
            #endregion

            #region Scheme evaluation
            /// <summary>
            /// Evaluation key/text based on IsoMapAnnoScheme
            /// </summary>
            /// <param name="comp"></param>
            /// <param name="tags"></param>
            /// <returns></returns>
            Dictionary<string, string> EvaluateAttributeMap(IsoCompAnnoScheme scheme, Component isoc)
            {
                // map type
                var internalDict = new Dictionary<string, string>();
                // Map schemes yield one entry per field-map tag. Other component schemes yield at
                // most one entry, under the scheme tag or MESSAGE.
                var map = scheme as IsoMapAnnoScheme;
                if (null != map)
                {
                    // Field-map entries without fields or without a tag are skipped.
                    foreach (var field in map.FieldMap.Where(f => f.Fields.Count > 0 && !string.IsNullOrEmpty(f.Tag)))
                    {
                        ArrayList array = null;

                        // Each kept entry has fields, so array always has at least one element and
                        // the entry is formatted even when all its values are empty.
                        if (EvaluateFields(isoc, scheme as IsoAnnoScheme, field.Fields, out array)
                            || (array != null && array.Count > 0))
                        {
                            // An entry's own format takes precedence over the scheme format.
                            string format = string.IsNullOrEmpty(field.Format) ? (scheme as IsoAnnoScheme).Format : field.Format;

                            string text = string.Empty;
                            EvaluateText(format, array.ToArray(), out text);
                            // The first non-empty text for each tag is kept, and later entries
                            // with the same tag add nothing.
                            if (!internalDict.ContainsKey(field.Tag)
                                && !string.IsNullOrEmpty(text))
                                internalDict.Add(field.Tag, text);
                        }
                    }
                }
                else
                {
                    // A component whose class name equals the EndConnection type name but which is
                    // not an EndConnection object yields no annotation.
                    ArrayList array = null;

                    // itemdesc
                    if (!(isoc is EndConnection) && isoc.ClassName == typeof(EndConnection).Name)
                        return internalDict;

                    //format the format from the IsoAnnoScheme
                    //evaluate with this component
                    //with the container model attributes
                    //combine the format with the found values.

                    bool checkIS = EvaluateFields(isoc, scheme as IsoAnnoScheme, scheme.Fields, out array);

                    ArrayList array2 = new ArrayList();
                    bool checkPL = false;

                    // Model-level attributes are read only when the component carries a pipeline
                    // reference.
                    if (!string.IsNullOrEmpty(isoc.Attributes["PIPELINE-REFERENCE"]))
                    {
                        checkPL = EvaluateFields(_isoModel.Attributes, scheme as IsoAnnoScheme, scheme.Fields, out array2);
                    }

                    ArrayList array3 = null;

                    // When both sources succeed, they are merged index by index. The component
                    // value is used unless it is empty or the default text, in which case the
                    // model value fills in: component ["", "6"] and model ["L1", "4"] give ["L1",
                    // "6"]. The merge stops at the shorter array.
                    if (checkIS & checkPL)
                    {
                        array3 = new ArrayList();

                        for (int i = 0; i < array.Count && i < array2.Count; i++)
                        {
                            string firstValue = (string)array[i];

                            if (string.IsNullOrEmpty(firstValue) || firstValue == _defaultText)
                            {
                                array3.Add(array2[i]);
                            }
                            else
                            {
                                array3.Add(firstValue);
                            }
                        }
                    }
                    else if (checkIS)
                    {
                        array3 = array;
                    }
                    else if (checkPL)
                    {
                        array3 = array2;
                    }

                    // The | operator binds tighter than &&, so the test reads as either source
                    // succeeding and a non-empty value array.
                    if (checkIS | checkPL && array3 != null && array3.Count > 0)
                    {
                        // The text is stored under the scheme tag, or MESSAGE when none is set,
                        // and empty text adds no entry.
                        string tag = string.IsNullOrEmpty(scheme.Tag) ? MESSAGE : scheme.Tag;
                        string text = string.Empty;
                        EvaluateText(scheme.Format, array3.ToArray(), out text);
                        if (!string.IsNullOrEmpty(text))
                            internalDict.Add(tag, text);
                    }
                }
                return internalDict;
            }
            #endregion
        }

        #endregion
    }
}
