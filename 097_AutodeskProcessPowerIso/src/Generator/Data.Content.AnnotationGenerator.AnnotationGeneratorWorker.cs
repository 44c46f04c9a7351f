/*
 * Builds annotation objects for components of the iso model from the annotation schemes in an
 * IsoAnnotationConfig and attaches them to those components. ProcessSchemes and CreateAnnotations
 * go through the enabled schemes and get a style for each from EvaluateScheme. They then run a
 * type-specific annotate method and find the annotations it produced by comparing
 * _isoModel.Components with a snapshot taken before the call. The CreateAnnotation overloads turn
 * formatted strings into block or text annotations. The CreateGroupAnnotation overloads format one
 * field across a group of components and hang a single annotation on the group's flange component,
 * or on its first component.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.PnPIso.AdtModel;
using Autodesk.ProcessPower.PnPIso.Data;

namespace Autodesk.ProcessPower.Iso.Generator
{
    public partial class AnnotationGenerator : IsoModelFilter
    {
        public partial class AnnotationGeneratorWorker : IsoModelFilter
        {
            #region populate strings for annotation
            /// <summary>
            /// Runs each enabled scheme once against the given components, then passes only the
            /// annotations created during that scheme's dispatch to ApplySchemeSettings.
            /// </summary>
            private void ProcessSchemes(IsoAnnotationConfig annos, IEnumerable<IsoAnnoScheme> schemes, IEnumerable<IsoComponent> components)
            {
                // The exception carries no parameter name, so a caller cannot tell from it which
                // of the three arguments was null.
                if (annos == null || schemes == null || components == null) throw new ArgumentNullException();

                // With an empty component sequence nothing is evaluated at all, not even
                // EvaluateScheme, so no styles are applied.
                if (components.Count() == 0) return;
                // only apply enabled ones
                foreach (var s in schemes.Where(s => s.Enabled))
                {
                    AnnoStyle style;
                    // A scheme whose style cannot be resolved is skipped entirely; the out style
                    // is only used on success.
                    if (EvaluateScheme(s, annos, out style))
                    {
                        // Group schemes go on even with an invalid style, because they pick their
                        // own styles later rather than using this one.
                        bool applytogrouplines = s is IsoGroupAnnoScheme;
                        // build list of affected annotations
                        if (style.IsValid() || applytogrouplines == true)
                        {
                            // Snapshot of the annotation components that exist before this scheme
                            // runs; anything missing from it afterwards counts as produced by this
                            // scheme.
                            var annotations = new List<IsoComponent>();
                            annotations.AddRange(_isoModel.Components.Where(c => c.Model is Annotation));

                            // Passed to ApplySchemeSettings; the elevation, property-limit and
                            // property-break branches clear it so the whole style is not applied
                            // to their annotations.
                            bool wholestyle = true;
                            if (s is IsoRefDimensionAnnoScheme)
                            {
                                // it is already processed in Model.Annotation.AnnotationFactory
                            }
                            else if (s is IsoCompAnnoScheme || s is IsoAnnoEndConnectionScheme)
                            {
                                // Component schemes and end-connection schemes share this path.
                                AnnotateComponents(s as IsoCompAnnoScheme, style, components);
                            }
                            else if (s is IsoPropChangeAnnoScheme)
                            {
                                AnnotatePropChanges(s as IsoPropChangeAnnoScheme, style, components);
                            }
                            else if (s is IsoElevationAnnoScheme)
                            {
                                // Elevations are computed from the component models rather than
                                // from the components themselves, together with the config.
                                AnnotateElevations(annos, s as IsoElevationAnnoScheme, style, components.Select(c => c.Model));
                                wholestyle = false;
                            }
                            else if (applytogrouplines == true)
                            {
                                AnnotateComponentGroups(annos, s as IsoGroupAnnoScheme, components);
                            }
                            else if (s is IsoPropLimitScheme)
                            {
                                AnnotatePropLimits(s as IsoPropLimitScheme, style, components);
                                wholestyle = false;
                            }
                            else if (s is IsoPropBreakerAnnoScheme)
                            {
                                // The config scale factor is passed through so the break
                                // annotations are sized for the drawing scale.
                                var scale = annos.ScaleFactor;
                                AnnotatePropBreaks(annos, s as IsoPropBreakerAnnoScheme, style, components, scale);
                                wholestyle = false;
                            }
                            else if (s is IsoLineAnnoScheme)
                            {
                                // Any scheme type not matched above produces no new annotations,
                                // so the group below is empty for it.
                                AnnotateLine(s as IsoLineAnnoScheme, style, components);
                            }

                            // set styles
                            var group = _isoModel.Components.Where(c => c.Model is Annotation && !annotations.Contains(c));
                            // The group query is deferred, so it is evaluated inside
                            // ApplySchemeSettings after the annotate call has added its
                            // annotations; its Contains check against the snapshot list is linear
                            // per component.
                            ApplySchemeSettings(annos, group, s, style, wholestyle);
                        }
                    }
                }
            }
            /// <summary>
            /// Entry point for group schemes; it checks the inputs, resolves a group leader style
            /// and forwards the work to CreateAnnotations.
            /// </summary>
            private void ProcessGroupSchemes(IsoAnnotationConfig annos, IEnumerable<IsoAnnoScheme> schemes, IEnumerable<IsoComponent> components)
            {
                if (annos == null || schemes == null || components == null) throw new ArgumentNullException();

                // An empty component sequence returns before the config or schemes are touched.
                if (components.Count() == 0) return;

                // build group lead annotation, add content
                IsoAnnoLeaderStyle leader = null;
                // The configured group leader style is looked up by name; a blank name or a failed
                // lookup falls back to a default IsoAnnoLeaderStyle.
                if (!string.IsNullOrEmpty(annos.GroupLeaderStyle))
                    leader = annos.GetAnnotationLeaderStyle(annos.GroupLeaderStyle);
                if (leader == null)
                    leader = new IsoAnnoLeaderStyle();

                CreateAnnotations(annos, schemes, components);
            }

            /// <summary>
            /// Wraps one formatted string in an annotation: a block annotation when the scheme has
            /// a tag and the style names a block, otherwise a text annotation when the style names
            /// a text style, otherwise null.
            /// </summary>
            private Annotation CreateAnnotation(IsoAnnoScheme s, AnnoStyle style, string text)
            {
                if (s == null) throw new ArgumentNullException();

                // Empty text or an invalid style yields null rather than an exception, so callers
                // must null-check the result.
                if (string.IsNullOrEmpty(text) || style.IsValid() == false)
                    return null;

                Annotation annotation = null;
                // When the style has both a block and a text style, the block form wins as long as
                // the scheme has a tag; the text is stored under that single tag.
                if (!string.IsNullOrEmpty(s.Tag) && !string.IsNullOrEmpty(style.Block))
                {
                    // block annotation
                    annotation = new AnnotationBlock(new Dictionary<string, string>() { { s.Tag, text } });
                    (annotation as AnnotationBlock).BlockName = style.Block;
                }
                else if (!string.IsNullOrEmpty(style.Text))
                {
                    // text annotation
                    annotation = new AnnotationText(text);
                    (annotation as AnnotationText).TextStyle = style.Text;
                    // Only text annotations go through EvaluateDistanceBetweenGroupLines; block
                    // annotations skip it.
                    EvaluateDistanceBetweenGroupLines((annotation as AnnotationText));
                }

                if (annotation != null)
                {
                    // Leader style and owning scheme are set the same way for both annotation
                    // kinds.
                    annotation.LeaderStyle = style.Leader;
                    annotation.Scheme = s;
                }
                return annotation;
            }
            /// <summary>
            /// Builds an annotation from parallel tag and value lists: no tags means a text
            /// annotation, tags mean a block annotation mapping tag i to value i.
            /// </summary>
            private Annotation CreateAnnotation(AnnoStyle style,
                                               List<string> tags, List<string> values,
                                               IsoAnnoScheme s)
            {
                // Unlike the string overload, an invalid style throws here instead of returning
                // null.
                if (style.IsValid() == false) throw new ArgumentException();
                if (values == null) throw new ArgumentNullException();

                if (values.Count == 0) return null;

                Annotation annotation = null;
                // Without tags only values[0] becomes the text; any further values are ignored.
                if (tags == null || tags.Count() == 0)
                {
                    if (!string.IsNullOrEmpty(style.Text)
                        && values.Count > 0)
                    {
                        // text annotation
                        annotation = new AnnotationText(values[0]);
                        (annotation as AnnotationText).TextStyle = style.Text;
                        EvaluateDistanceBetweenGroupLines((annotation as AnnotationText));
                    }
                }
                else
                {
                    // Tags and values must pair up one to one; a length mismatch throws before
                    // anything is built.
                    if (tags.Count() != values.Count) throw new ArgumentOutOfRangeException();
                    // block annotation
                    if (string.IsNullOrEmpty(style.Block)) return null;

                    var dic = new Dictionary<string, string>();
                    for (int i = 0; i < tags.Count(); i++)
                    {
                        // Dictionary.Add throws if the same tag appears twice in the list.
                        dic.Add(tags[i], values[i]);
                    }
                    if (dic.Count() > 0)
                    {
                        annotation = new AnnotationBlock(dic);
                        (annotation as AnnotationBlock).BlockName = style.Block;
                    }
                }

                if (annotation != null)
                {
                    annotation.LeaderStyle = style.Leader;
                    annotation.Scheme = s;
                }

                return annotation;
            }
            /// <summary>
            /// For component and property-change schemes, creates the annotations and then stamps
            /// each new one with scheme name, scale and size limits. It returns the new annotation
            /// components whose first ConnectedTo relative is not a pipe, mapped to their scheme.
            /// </summary>
            private Dictionary<IsoComponent, IsoAnnoScheme> CreateAnnotations(IsoAnnotationConfig annos, IEnumerable<IsoAnnoScheme> schemes, IEnumerable<IsoComponent> components)
            {
                if (annos == null || schemes == null || components == null) throw new ArgumentNullException();

                // Returns null rather than an empty dictionary when there are no components, so a
                // caller has to handle both.
                if (components.Count() == 0) return null;

                // The scale and MText width limit are read once and applied to every annotation
                // created by every scheme.
                var scale = annos.ScaleFactor;
                var textwidth = annos.MTextWidthLimit;

                // only apply enabled ones
                var preSchemewithItems = new Dictionary<IsoComponent, IsoAnnoScheme>();
                foreach (var s in schemes.Where(s => s.Enabled))
                {
                    AnnoStyle style;
                    if (EvaluateScheme(s, annos, out style))
                    {
                        // cache existing annotations
                        var preannos = new List<IsoComponent>();
                        // Taken per scheme, so each pass only post-processes the annotations
                        // created by that same scheme.
                        preannos.AddRange(_isoModel.Components.Where(c => c.Model is Annotation));

                        // retrieve annotation style
                        var astyle = annos.GetAnnotationStyle(style.Name);
                        // GetAnnotationStyle's result is dereferenced directly here.
                        var resizeBlock = astyle.ResizeBlock;

                        IsoAnnoLeaderStyle leader = null;
                        if (!string.IsNullOrEmpty(style.Leader))
                            leader = annos.GetAnnotationLeaderStyle(s.LeaderStyle);
                        if (leader == null)
                            leader = new IsoAnnoLeaderStyle();

                        // build annotations
                        IsoAnnoScheme scheme = null;
                        // scheme stays null for every other scheme type, which skips the
                        // post-processing block below.
                        if (s is IsoCompAnnoScheme)
                        {
                            scheme = s;
                            AnnotateComponents(s as IsoCompAnnoScheme, style, components);
                        }
                        else if (s is IsoPropChangeAnnoScheme)
                        {
                            scheme = s;
                            AnnotatePropChanges(s as IsoPropChangeAnnoScheme, style, components);
                        }

                        // apply general settings

                        if (scheme != null)
                        {
                            var group = _isoModel.Components.Where(c => c.Model is Annotation && !preannos.Contains(c));

                            foreach (var c in group)
                            {
                                var ato = c.Representation as Annotation;
                                var ao = c.Model as Annotation;

                                // Each new annotation component must carry an Annotation both as
                                // representation and as model; anything else throws.
                                if ((ato == null) || (ao == null)) throw new ArgumentException();

                                // The scheme name is written to both the representation and the
                                // model copy so each carries it.
                                ato.Attributes[DataService.Scheme] = s.Name;
                                ao.Attributes[DataService.Scheme] = s.Name;

                                ato.Scale = scale;
                                ao.Scale = scale;

                                // Block annotations get the style's resize flag on both copies;
                                // text annotations only get the width limit on the representation.
                                if (ato is AnnotationBlock)
                                {
                                    (ato as AnnotationBlock).ResizeBlock = resizeBlock;
                                    (ao as AnnotationBlock).ResizeBlock = resizeBlock;
                                }
                                else
                                {
                                    (ato as AnnotationText).MaxWidth = textwidth;
                                }

                                // flange?
                                var flange = _isoModel.FindRelated(RelationType.ConnectedTo, c).FirstOrDefault();
                                // Only the first ConnectedTo relative is inspected; an annotation
                                // with no such relative is neither collected nor redirected.
                                if (flange != null)
                                {
                                    var pipe = flange.Representation as Pipe;
                                    if (pipe == null)
                                    {
                                        // non pipe
                                        preSchemewithItems.Add(c, s);
                                    }
                                    else
                                    {
                                        // When attached to a pipe, the annotation direction is
                                        // derived from that pipe and the scheme alignment instead
                                        // of being collected.
                                        EvaluateDirection(ato, flange, s.Alignment);
                                    }
                                }
                            }
                        }
                    }
                }

                return preSchemewithItems;
            }

            /// <summary>
            /// Chooses the group format whose Count equals the number of values, then builds either
            /// a block with one tag per value or a single formatted text.
            /// </summary>
            private Annotation CreateGroupAnnotation(IsoGroupAnnoScheme s,
                                                             List<string> values, List<AnnoStyle> styles)
            {
                if (s == null || values == null || styles == null) throw new ArgumentNullException();

                // blocks
                var count = values.Count;
                // No values means no annotation; returning early also keeps styles[count - 1]
                // below in range.
                if (count == 0) return null;

                Annotation annotation = null;
                AnnoStyle style = new AnnoStyle();

                // First throws InvalidOperationException when no group format matches the value
                // count, e.g. 3 values with formats only for 2 and 4.
                var format = s.GroupFormats.First(f => f.Count == count);

                if (s.MultipleBlocks)
                {
                    // block annotation
                    var dic = new Dictionary<string, string>();
                    // The style is chosen by value count: 3 values use styles[2], so styles needs
                    // at least count entries.
                    style = styles[count - 1];
                    for (int i = 0; i < values.Count; i++)
                    {
                        // Value i goes under format.Tags[i]; the matched format must list at least
                        // count tags and no duplicates.
                        dic.Add(format.Tags[i], values[i]);
                    }
                    annotation = new AnnotationBlock(dic);
                    (annotation as AnnotationBlock).BlockName = style.Block;
                    annotation.LeaderStyle = style.Leader;
                }
                else
                {
                    // text annotation
                    string text = string.Empty;
                    // All values are merged into one string with the format; the text path always
                    // uses styles[0].
                    EvaluateText(format.Format, values.ToArray(), out text);
                    style = styles[0];
                    if (!string.IsNullOrEmpty(text))
                    {
                        annotation = CreateAnnotation(s, style, text);
                    }
                }

                if (annotation != null)
                {
                    // STYLEMARKER records which style was used so later steps can identify it from
                    // the annotation's attributes.
                    annotation.Attributes[STYLEMARKER] = style.Name;
                    annotation.Scheme = s;
                }
                return annotation;
            }

            /// <summary>
            /// Group annotation with a mate: the components must contain the mate class exactly
            /// twice, and the later one after sorting is treated as the mate. All others must
            /// format to non-empty text, and the mate gets its own annotation or is appended to the
            /// group values.
            /// </summary>
            private void CreateGroupAnnotation(IsoAnnotationConfig annos, IsoGroupAnnoScheme s,
                                               List<IsoComponent> components, List<AnnoStyle> styles,
                                               AnnoStyle mstyle)
            {
                if (s == null || components == null) throw new ArgumentNullException();
                // The group cannot be processed without knowing which class is the mate, so a
                // missing name is treated as a null argument.
                if (string.IsNullOrEmpty(s.MateComponent)) throw new ArgumentNullException();

                if (components.Count() == 0) return;

                var list = new List<string>(s.Components);
                string text = string.Empty;
                string ID = s.Field;

                // Component count before the mate is removed; the checks below compare against it.
                var rgcount = components.Count();

                // Components are sorted by the position of their class name in s.Components
                // (unlisted classes get -1 and sort first, OrderBy is stable). Each component is
                // paired with its field value, empty when absent, and its format; First throws if
                // a class has no format. The query is lazy and reruns on every enumeration below.
                var subset = components.OrderBy(c => list.FindIndex(l => String.Compare(l, c.Representation.ClassName, StringComparison.OrdinalIgnoreCase) == 0)).Select(c =>
                {
                    return new
                    {
                        c,
                        Value = c.Representation.Attributes.AllKeys.Contains(ID, System.StringComparer.InvariantCultureIgnoreCase) ? c.Representation.Attributes[ID] : string.Empty,
                        Format = s.Formats.First(f => string.Compare(f.Component, c.Representation.ClassName, StringComparison.OrdinalIgnoreCase) == 0).Format
                    };
                });

                // the mate component must occur exactly twice, the last one is the mate
                var mates = subset.Where(item => string.Compare(item.c.Representation.ClassName, s.MateComponent, StringComparison.OrdinalIgnoreCase) == 0);
                if (mates.Count() != 2)
                {
                    return;
                }
                // With two mates in sorted order, the later one is the mate and the earlier stays
                // in the group.
                var mate = mates.Last();
                subset = subset.Where(item => item.c != mate.c);

                var values = new List<string>();
                foreach (var item in subset)
                {
                    EvaluateText(item.Format, new object[] { item.Value }, out text);
                    if (!string.IsNullOrEmpty(text))
                        values.Add(text);
                }
                // Every non-mate component must format to non-empty text, e.g. 4 components give
                // exactly 3 values; one empty text abandons the whole group.
                if (values.Count() != rgcount - 1)
                {
                    return;
                }

                var matetext = string.Empty;
                EvaluateText(mate.Format, new object[] { mate.Value }, out text);
                // An empty mate text also abandons the group, before any annotation is attached.
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }
                matetext = text;

                // separate annotation for the mate
                Annotation annotation = null;
                // Excluded mates get their own annotation on the mate component, but only when a
                // valid mate style exists; with a mate tag it is a block, otherwise a text.
                if (!s.IncludeMate && mstyle.IsValid())
                {
                    if (!string.IsNullOrEmpty(s.MateTag))
                        annotation = CreateAnnotation(mstyle, new List<string>() { s.MateTag }, new List<string>() { matetext }, s);
                    else
                        annotation = CreateAnnotation(mstyle, null, new List<string>() { matetext }, s);

                    if (annotation != null)
                    {
                        annotation.LeaderStyle = mstyle.Leader;
                        annotation.Attributes[STYLEMARKER] = mstyle.Name;
                        AppendAnnotation(mate.c, annotation);
                    }
                }
                if (s.IncludeMate)
                {
                    // An included mate is appended last, so the values count is back to the full
                    // component count and the group format for that count is chosen.
                    values.Add(matetext);
                }

                var material_comp = components.FirstOrDefault(a => a.Model is IFlange);
                // The group annotation goes on the first component whose model is an IFlange, or
                // on the first component when there is none.
                var comp_with_anno = material_comp != null ? material_comp : components[0];
                annotation = CreateGroupAnnotation(s, values, styles);
                if (annotation != null)
                {
                    AppendAnnotation(comp_with_anno, annotation);
                }
            }

            /// <summary>
            /// Group annotation without a mate: every component must format to non-empty text, then
            /// runs of adjacent equal texts are collapsed before building one annotation.
            /// </summary>
            private void CreateGroupAnnotation(IsoAnnotationConfig annos, IsoGroupAnnoScheme s,
                                               List<IsoComponent> components, List<AnnoStyle> styles)
            {
                if (s == null || components == null) throw new ArgumentNullException();

                if (components.Count() == 0) return;

                var list = new List<string>(s.Components);
                string text = string.Empty;
                string ID = s.Field;

                // Used below to require one non-empty text per component.
                var rgcount = components.Count();

                // Same lazy sort-and-format query as the mate overload: listed class order, empty
                // value for a missing field, and First throws for a class with no format.
                var subset = components.OrderBy(c => list.FindIndex(l => String.Compare(l, c.Representation.ClassName, StringComparison.OrdinalIgnoreCase) == 0)).Select(c =>
                {
                    return new
                    {
                        c,
                        Value = c.Representation.Attributes.AllKeys.Contains(ID, System.StringComparer.InvariantCultureIgnoreCase) ? c.Representation.Attributes[ID] : string.Empty,
                        Format = s.Formats.First(f => string.Compare(f.Component, c.Representation.ClassName, StringComparison.OrdinalIgnoreCase) == 0).Format
                    };
                });
                text = string.Empty;
                var values = new List<string>();

                foreach (var item in subset)
                {
                    EvaluateText(item.Format, new object[] { item.Value }, out text);
                    if (!string.IsNullOrEmpty(text))
                        values.Add(text);
                }
                // A single empty text cancels the group, since the count would fall short of the
                // component count.
                if (values.Count() != rgcount)
                {
                    return;
                }
                var angvalueslim = new List<string>(); //angle values (the same degree (e.g. 122.0°) dont consider)
                // values[0] exists here because the count equals the component count, which is at
                // least one.
                string displaycurangvalue = values[0];
                angvalueslim.Add(displaycurangvalue);
                // Only adjacent repeats collapse: "90°","90°","45°" becomes "90°","45°", but
                // "A","B","A" stays three values.
                for (int i = 1; i < values.Count(); i++)
                {
                    if (displaycurangvalue != values[i])
                    {
                        displaycurangvalue = values[i];
                        angvalueslim.Add(displaycurangvalue);
                    }
                }
                var material_comp = components.FirstOrDefault(a => a.Model is IFlange);
                var comp_with_anno = material_comp != null ? material_comp : components[0];
                {
                    // The group format is matched against the collapsed count, so in the example
                    // above the format for 2 values is used, not the one for 3.
                    var annotation = CreateGroupAnnotation(s, angvalueslim, styles);
                    if (annotation != null)
                    {
                        AppendAnnotation(comp_with_anno, annotation);
                    }
                }
            }
            #endregion

            #region items annotation
            /// <summary>
            /// Labels the line on its longest pipe, measured after projecting each pipe's
            /// start-to-end vector with the model's view direction. The first text comes from model
            /// attributes, an optional second from that pipe's fields, and both are combined with
            /// s.Format.
            /// </summary>
            private void AnnotateLine(IsoLineAnnoScheme s, AnnoStyle style, IEnumerable<IsoComponent> components)
            {
                IsoComponent pipe = null;
                // Starting at -1 lets even a zero-length pipe be chosen; the strict comparison
                // keeps the first pipe on equal lengths.
                double length = -1.0;
                foreach (var comp in components.Where(c => c.Representation is Pipe))
                {
                    var pp = (comp.Representation.End.Point - comp.Representation.Start.Point).OrthoProjectTo(_isoModel.ViewDirection);
                    var d = pp.Length;
                    if (d > length)
                    {
                        pipe = comp;
                        length = d;
                    }
                }
                // create annotation
                if (pipe == null) return;

                // first line
                System.Collections.ArrayList values = null;
                // Line fields are read from the model-level attributes, not from the chosen pipe.
                if (!EvaluateFields(_isoModel.Attributes, s, s.LineFields, out values))
                {
                    return;
                }
                var linetext = string.Empty;
                EvaluateText(s.LineFormat, values.ToArray(), out linetext);
                if (string.IsNullOrEmpty(linetext))
                {
                    return;
                }

                // second line
                var componenttext = string.Empty;
                values = null;
                var format = string.Empty;
                // Without a component format or fields, s.Format is applied with an empty second
                // text and its result is not checked here.
                if (string.IsNullOrWhiteSpace(s.ComponentFormat) || s.ComponentFields.Count == 0)
                {
                    EvaluateText(s.Format, new object[] { linetext, componenttext }, out format);
                }
                else
                {
                    // Component fields come from the chosen pipe's model; a failed lookup or empty
                    // text abandons the annotation.
                    if (!EvaluateFields(pipe.Model, s, s.ComponentFields, out values))
                    {
                        return;
                    }
                    EvaluateText(s.ComponentFormat, values.ToArray(), out componenttext);
                    if (string.IsNullOrEmpty(componenttext))
                    {
                        return;
                    }
                    EvaluateText(s.Format, new object[] { linetext, componenttext }, out format);
                    if (string.IsNullOrEmpty(format))
                    {
                        return;
                    }
                }
                // create the annotation (by taking the style that was used before)
                Annotation annotation = CreateAnnotation(s, style, format);
                if (annotation != null)
                {
                    AppendAnnotation(pipe, annotation);
                }
            }
            #endregion
        }
    }
}
