/*
 * Assigns configuration themes to the components of an isometric model. Every component first gets
 * the default theme, and then each enabled entry of the themes list after the first is applied in
 * three passes: general themes go to matching pipe-run components and their non-linear neighbours,
 * vent/drain themes go to chains of connected branches that pass a set of end and count tests, and
 * fitting-to-fitting themes go to branches that a utility test selects. All three passes share one
 * cache of merged configs, keyed by the merged name of base config and theme. This lets components
 * with the same base config and theme share a single config object. Sub-components copy their main
 * component's config last, so they see the result of every theme pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Core;

namespace Autodesk.ProcessPower.Iso.Solver
{
    /// <summary>
    /// A model filter that rewrites the Config and AlternativeConfig of each component in the model
    /// it is given and returns the same model instance.
    /// </summary>
    public class ConfigThemeSolver : IsoModelFilter
    {
        public ConfigThemeSolver(Controller controller):base(controller)
        {
        }

        public override IsoModel ProcessIsoModel(IsoModel isomodel)
        {
            // The trace scope wraps the whole pass, including the three helper passes at the end.
            using (var trace = new IsoTrace(Controller, MethodInfo.GetCurrentMethod()))
            {
                var defaultTheme = Controller.Config.Settings.DefaultTheme;

                //Assign choosen theme to all components (we pick only first theme)
                foreach (var component in isomodel.Components)
                {
                    component.Config = defaultTheme;
                    // Cleared here so that only the fitting-to-fitting pass sets an alternative
                    // config during this run.
                    component.AlternativeConfig = null;
                }


                // Cache of merged configs keyed by IsoConfig.MergeName(base name, theme name),
                // passed on to the vent/drain and fitting-to-fitting passes so that they reuse the
                // same entries.
                var configs = new Dictionary<string, IsoConfig>();
                // The first entry of the themes list is skipped and disabled themes are dropped;
                // the query is lazy and is evaluated again each time a pass enumerates it.
                var themes = Controller.Config.Settings.Themes.Skip(1).Where(t => t.Enabled);

                //process themes that override pipe run
                var pipeThemes = themes.Where(a => !(a is IIsoVentAndDrainConfig) && !(a is IIsoFittingToFittingConfig));
                // General themes are those that are neither vent/drain nor fitting-to-fitting;
                // they run in list order, so a later theme merges on top of the config an earlier
                // one assigned.
                foreach (var theme in pipeThemes)
                {
                    var comps = isomodel.FilterComponents(theme);
                    foreach (var comp in comps)
                    {
                        // Only pipe-run components take the theme directly; other components get
                        // it only by the neighbour copy below.
                        if (comp.Model is PipeRunComponent)
                        {
                            var name = IsoConfig.MergeName(comp.Config.Name, theme.Name);
                            if (!configs.ContainsKey(name))
                            {
                                // Cloning before Merge leaves the shared base config untouched; if
                                // theme T matches two components both on base config A, the second
                                // one finds the cached entry and gets the same object.
                                var config = comp.Config.Clone();
                                config.Merge(theme);
                                configs[name] = config;
                            }
                            comp.Config = configs[name];

                            //assign same config to connected araws that are not a pipes and not in branchs
                            foreach (var rel in isomodel.FindRelations(RelationType.All, comp))
                                if ((rel.Type & RelationType.Linear) == 0)
                                {
                                    // A relation may list the component at either end, so the
                                    // opposite endpoint is picked.
                                    var other = rel.Source == comp ? rel.Target : rel.Source;
                                    if (!(other.Model is PipeRunComponent))
                                    {
                                        // For an end-connection pipe run, a neighbour linked by a
                                        // loose drain or loose vent relation keeps its own config;
                                        // continue moves on to the next relation.
                                        if (Util.IsEndConnection(comp.Model))
                                        {
                                            //if exists connection with type of end connection dont change theme
                                            var endconnectiontypes = RelationType.EndConnectionsLooseDrain
                                                                     | RelationType.EndConnectionsLooseVent;
                                            if ((rel.Type & endconnectiontypes) != 0)
                                            {
                                                continue;
                                            }
                                        }
                                        // The neighbour receives the same config object, not a
                                        // copy.
                                        other.Config = comp.Config;
                                    }
                                }
                        }
                    }
                }

                // The vent/drain pass runs before the fitting-to-fitting pass, which checks for
                // vent/drain configs when it builds its own; sub-components run last so that they
                // copy final configs.
                ProcessVentAndDrainThemes(isomodel, configs, themes);
                ProcessFittingToFittingTheme(isomodel, configs, themes);
                ProcessSubComponments(isomodel);

                return isomodel;
            }
        }

        /// <summary>
        /// For each component whose SUB-COMPONENT attribute is set, looks for the first component
        /// whose MAIN-COMPONENT attribute equals it by == and copies its config; with no match the
        /// sub-component keeps its config.
        /// </summary>
        private void ProcessSubComponments(IsoModel isomodel)
        {
            var subComponents = isomodel.Components.Where(o => o.Model.Attributes["SUB-COMPONENT"] != null);
            foreach (var subComp in subComponents)
            {
                var mainComp = isomodel.Components.FirstOrDefault(o => o.Model.Attributes["MAIN-COMPONENT"] == subComp.Model.Attributes["SUB-COMPONENT"]);
                if (mainComp != null)
                    subComp.Config = mainComp.Config;
            }
        }

        //returns true if processed
        (bool found, Branch branch) MakeSpecialBranch(IsoModel isomodel, IIsoVentAndDrainConfig theme, HashSet<Branch> branches)
        {
            (bool found, Branch branch) result = (false, null);

            // Only the two theme names below build a branch; any other name returns (false, null).
            switch (theme.Name)
            {
                case "Vent/Drain Piping":
                    // The chain must start at a branch whose first or last component is a vent or
                    // drain end position.
                    var ventDrainBranch = PerpareSuperBranch(
                        isomodel,
                        theme,
                        branches,
                        (first, last) => IsVentDrainEndPossition(first, last));
                    // found is true only if the combined branch also passes IsVentOrDrainBranch;
                    // the branch is returned either way.
                    if (ventDrainBranch != null)
                        result = (IsVentOrDrainBranch(isomodel, theme, ventDrainBranch), ventDrainBranch);
                    break;
                case "Offline Instrument Connection":
                    var offlineBranch = PerpareSuperBranch(
                        isomodel,
                        theme,
                        branches,
                        (first, last) => IsOfflineEndPossition(first, last));
                    if (offlineBranch != null)
                        result = (IsOfflineInstrumentBranch(isomodel, theme, offlineBranch), offlineBranch);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Picks as a start the first branch in the set whose first or last component passes
        /// checkEndPossition, then follows FittingConnectsTo relations to collect connected
        /// branches, and flattens their components into a new Branch; returns null when no branch
        /// qualifies.
        /// </summary>
        private Branch PerpareSuperBranch(
            IsoModel isomodel, 
            IIsoVentAndDrainConfig theme,
            HashSet<Branch> branches,
            Func<PipeRunComponent,PipeRunComponent,(bool check,bool reverse)> checkEndPossition)
        {
            Branch current = null;
            bool reverseOrder = false;

            if (checkEndPossition != null)
                foreach (var potential in branches)
                {
                    var first = potential.Components.FirstOrDefault();
                    var last = potential.Components.LastOrDefault();

                    var result = checkEndPossition(first, last);

                    // reverseOrder is taken only from the branch that matches, so a reverse flag
                    // from a failed test is never kept.
                    if (result.check)
                        reverseOrder = result.reverse;

                    if (result.check)
                    {
                        current = potential;
                        break;
                    }
                }

            if (current == null)
                return null;

            List<Branch> branchlist = new List<Branch>();

            // Each pass adds current, so the list grows by at least one per pass; the walk stops
            // when the list reaches the size of the set, or when the first relation found links no
            // new branch.
            do
            {
                branchlist.Add(current);
                // Only the first FittingConnectsTo relation of the branch's logical component is
                // followed.
                var rel = isomodel.FindRelations(RelationType.FittingConnectsTo,
                            Util.GetIsoComponent(isomodel, current, ModelType.Logical))
                            .FirstOrDefault();
                if (rel != null)
                {
                    var sour = rel.Source;
                    var targ = rel.Target;

                    if (branchlist.Contains(sour.Representation) && !branchlist.Contains(targ.Representation))
                    {
                        current = targ.Representation as Branch;
                        branchlist.Add(current);
                    }
                    else if (branchlist.Contains(targ.Representation) && !branchlist.Contains(sour.Representation))
                    {
                        current = sour.Representation as Branch;
                        branchlist.Add(current);
                    }
                    else
                    {
                        break;
                    }
                }
            } while (branchlist.Count < branches.Count);

            var bigone = new Branch();

            // Reversing changes only the order of the branches; components inside each branch keep
            // their order, and Distinct drops components listed more than once.
            if (reverseOrder)
                branchlist.Reverse();
            bigone.Components
                .AddRange(branchlist
                .SelectMany(c => c.Components)
                .Distinct());

            return bigone;
        }

        /// <summary>
        /// Tests the first component and then the last: if the first is an end connection with
        /// class END-POSITION-DRAIN or END-POSITION-VENT, it returns (true, false); otherwise it
        /// returns the result for the last component with reverse set to true.
        /// </summary>
        private (bool check, bool reverse)
        IsVentDrainEndPossition(PipeRunComponent first, PipeRunComponent last)
        {
            string[] endpositions = { "END-POSITION-DRAIN", "END-POSITION-VENT" };

            bool reverse = false;
            bool check = Util.IsEndConnection(first) && endpositions.Contains(first.ClassName);
            if (!check)
            {
                check = Util.IsEndConnection(last) && endpositions.Contains(last.ClassName);
                // When the last component also fails, reverse is still true, but the caller
                // ignores it because check is false.
                reverse = true;
            }
            return (check,reverse);
        }

        /// <summary>
        /// The same first-then-last test as the vent/drain one, but it matches a class name that
        /// begins with INSTRUMENT-, compared case-sensitively, and needs no end connection.
        /// </summary>
        private (bool check, bool reverse)
            IsOfflineEndPossition(PipeRunComponent first, PipeRunComponent last)
        {
            bool reverse = false;
            // A null ClassName counts as no match here. The later check in
            // IsOfflineInstrumentBranch treats a null ClassName the same way.
            var check = (first.ClassName?.StartsWith("INSTRUMENT-") ?? false);
            if (!check)
            {
                check = (last.ClassName?.StartsWith("INSTRUMENT-") ?? false);
                reverse = true;
            }
            return (check, reverse);
        }

        /// <summary>
        /// The end test here lowercases the class name and looks for the prefix instrument, so it
        /// accepts any casing, unlike IsOfflineEndPossition.
        /// </summary>
        bool IsOfflineInstrumentBranch(
            IsoModel isomodel, 
            IIsoVentAndDrainConfig theme, 
            Branch branch)
        {
            return IsSpecialBranch(isomodel, theme, branch, (first, last) =>
            {
                var instrumentEnd = "instrument";
                return (first.ClassName?.ToLower().StartsWith(instrumentEnd) ?? false) || (last.ClassName?.ToLower().StartsWith(instrumentEnd) ?? false);
            });

        }

        /// <summary>
        /// Accepts the branch when either end item is an end connection whose class is a drain or
        /// vent end position.
        /// </summary>
        bool IsVentOrDrainBranch(
            IsoModel isomodel,
            IIsoVentAndDrainConfig theme,
            Branch branch)
        {
            return IsSpecialBranch(isomodel, theme, branch, (first, last) =>
            {
                string[] endpositions = { "END-POSITION-DRAIN", "END-POSITION-VENT" };
                var result = (Util.IsEndConnection(first) && (endpositions.Contains(first.ClassName))) ||
                (Util.IsEndConnection(last) && (endpositions.Contains(last.ClassName)));
                return result;
            });
        }


        /// <summary>
        /// Runs a chain of tests on the combined branch and returns false at the first one that
        /// fails; each empty filter on the theme skips its test.
        /// </summary>
        bool IsSpecialBranch(
            IsoModel isomodel,
            IIsoVentAndDrainConfig theme,
            Branch branch,
            Func<PipeRunComponent,PipeRunComponent,bool> checkBranchType)
        {
            // Welds and anchor fittings are left out of every later count and end test.
            var items = branch.Components
                .Where(a => !Util.IsWeld(a) && !(a is AnchorFitting))
                .ToList();

            if (items.Count == 0)
                return false;

            // For example, with MaxPipeCount 2 a branch holding three pipes is rejected; the
            // component count leaves out end connections, pipes, bolts, gaskets and point
            // components.
            if (items.Count(a => a is Pipe) > theme.MaxPipeCount
                || items.Count(a => !Util.IsEndConnection(a)
                && !(a is Pipe)
                && !Util.IsBolt(a)
                && !Util.IsGasket(a)
                && !Util.IsPointComponent(a)) > theme.MaxComponentCount)
            {
                return false;
            }


            var comps = isomodel.FilterComponents(theme);
            // At least one item must be matched by the theme's own filter.
            var any = items.Any(c => comps.Contains(Util.GetIsoComponent(isomodel, c, ModelType.Logical)));
            if (!any)
                return false;

            // first and last are taken from the filtered items, so a weld or anchor at the end of
            // the branch never counts as its end.
            var first = items.FirstOrDefault();
            var last = items.LastOrDefault();

            // A null delegate yields null, which != true also rejects.
            var checkBranchs = checkBranchType?.Invoke(first,last);
            if (checkBranchs != true)
                return false;

            var firstnotEnd = items.FirstOrDefault(a => !Util.IsEndConnection(a));
            var lastnotEnd = items.LastOrDefault(a => !Util.IsEndConnection(a));
            // The two outermost items and the two outermost non-end-connection items are the only
            // places that the StartsWith and EndsWith filters can match.
            var sizes = new List<Component>();
            sizes.Add(first);
            sizes.Add(firstnotEnd);
            sizes.Add(last);
            sizes.Add(lastnotEnd);

            if(!string.IsNullOrEmpty(theme.StartsWith.Filter))
            {
                var startscomponents = isomodel.FilterComponents(theme.StartsWith)
                                       .Select(isocomp => new { isocomp, comp = isocomp.Representation })
                                       .Where(a => a.comp is PipeRunComponent)
                                       .Select(a => a.comp as PipeRunComponent);

                // Intersect counts distinct shared elements, so one match among the four entries
                // is enough.
                var starts = sizes.Intersect(startscomponents).Count();
                if (starts == 0)
                    return false;
            }
            if (!string.IsNullOrEmpty(theme.EndsWith.Filter))
            {
                var endscomponents = isomodel.FilterComponents(theme.EndsWith)
                                     .Select(isocomp => new { isocomp, comp = isocomp.Representation })
                                     .Where(a => a.comp is PipeRunComponent)
                                     .Select(a => a.comp as PipeRunComponent);

                var ends = sizes.Intersect(endscomponents).Count();
                if (ends == 0)
                    return false;
            }
            // Each item must match the theme filter, except end connections, bolts and the two end
            // items; for example, a single unmatched valve in the middle rejects the branch.
            if (!string.IsNullOrEmpty(theme.Filter))
            {
                var othercomponents = isomodel.FilterComponents(theme)
                                  .Select(isocomp => new { isocomp, comp = isocomp.Representation })
                                  .Where(a => a.comp is PipeRunComponent)
                                  .Select(a => a.comp as PipeRunComponent);

                var others = items.Except(othercomponents)
                                  .Count(a => !Util.IsEndConnection(a) 
                                  && !(a is Bolt) && a != first && a != last);

                if (others != 0)
                    return false;
            }
            // Any match of DoesNotContain among the items rejects the branch.
            if (!string.IsNullOrEmpty(theme.DoesNotContain.Filter))
            {
                var contains = isomodel.FilterComponents(theme.DoesNotContain)
                                  .Select(isocomp => new { isocomp, comp = isocomp.Representation })
                                  .Where(a => a.comp is PipeRunComponent)
                                  .Select(a => a.comp as PipeRunComponent);

                var is_contains = contains.Intersect(items).Count();
                if (is_contains != 0)
                    return false;
            }
            // Contains needs at least one matching item.
            if (!string.IsNullOrEmpty(theme.Contains.Filter))
            {
                var contains = isomodel.FilterComponents(theme.Contains)
                                  .Select(isocomp => new { isocomp, comp = isocomp.Representation })
                                  .Where(a => a.comp is PipeRunComponent)
                                  .Select(a => a.comp as PipeRunComponent);

                var is_contains = contains.Intersect(items).Count();
                if (is_contains == 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Groups candidate branches into connected sets, tries to build one combined special
        /// branch per set, and moves each component of an accepted branch onto a vent/drain config
        /// merged from its current one.
        /// </summary>
        void ProcessVentAndDrainThemes(IsoModel isomodel, Dictionary<string, IsoConfig> configs, IEnumerable<IsoConfig> themes)
        {
            var ventdrainthemes = themes.Where(a => a is IIsoVentAndDrainConfig);
            // Branches are replicated only when a vent/drain theme exists, but the branch list
            // below is built in both cases.
            if (ventdrainthemes.Count() > 0)
            {
                isomodel.ReplicateBranches();
            }

            var branches = isomodel.Find(RelationType.FittingConnectsTo).Select(c => (Branch)c.Representation).ToList();
            foreach (IIsoVentAndDrainConfig theme in ventdrainthemes)
            {


                IEnumerable<IsoComponent> comps = isomodel.FilterComponents(theme);
                // A branch is a candidate if any of its components matches the theme filter; the
                // query is lazy and is evaluated again on each Contains call below.
                var potenrial_branches = branches.Where(x => x.Components.Any(c => comps.Contains(Util.GetIsoComponent(isomodel, c, ModelType.Logical))));
                var potential = new List<HashSet<Branch>>();
                // A branch joins the first set that already holds it, or starts a new one, and its
                // direct in and out neighbours that are candidates join that same set; for
                // example, links A-B and B-C visited in order A, B, C give one set {A, B, C}.
                foreach (var sb in potenrial_branches)
                {
                    var current = potential.FirstOrDefault(c => c.Contains(sb));
                    if (current == null)
                    {
                        current = new HashSet<Branch>();
                        current.Add(sb);
                        potential.Add(current);
                    }
                    var lisocomp = Util.GetIsoComponent(isomodel, sb, ModelType.Logical);
                    IEnumerable<IsoComponent> ins, outs;
                    if (isomodel.Find(RelationType.FittingConnectsTo, lisocomp, out ins, out outs))
                    {
                        foreach (var iso in ins.Select(c => c.Representation).OfType<Branch>())
                        {
                            if (potenrial_branches.Contains(iso))
                                current.Add(iso);
                        }
                        foreach (var iso in outs.Select(c => c.Representation).OfType<Branch>())
                        {
                            if (potenrial_branches.Contains(iso))
                                current.Add(iso);
                        }
                    }

                }

                var ventdrainth = (IIsoVentAndDrainConfig)theme;
                foreach (HashSet<Branch> bs in potential)
                {
                    var special = MakeSpecialBranch(isomodel,ventdrainth, bs);

                    if (special.found)
                    {
                        var branch = special.branch;

                        foreach (var component in branch.Components)
                        {
                            // Components with no logical iso component are skipped.
                            var isocomp = Util.GetIsoComponent(isomodel, component, ModelType.Logical);
                            if (isocomp != null)
                            {
                                string configname = IsoConfig.MergeName(isocomp.Config.Name, ventdrainth.Name);
                                if (!configs.ContainsKey(configname))
                                {
                                    // The new config is built from the component's current config
                                    // and then merged with the theme, and it is cached under the
                                    // merged name.
                                    IsoVentAndDrainConfig newconfig = new IsoVentAndDrainConfig(isocomp.Config);
                                    newconfig.Merge(ventdrainth);
                                    configs[configname] = newconfig;
                                }

                                // The source collection is read from the config in place before
                                // the next line replaces it, so the end-connection schemes come
                                // from the earlier config.
                                IEnumerable<IsoAnnoEndConnectionScheme> endconnectionannotationschemes
                                    = isocomp.Config.Annotations.AnnotationSchemes.Where(s => s is IsoAnnoEndConnectionScheme)
                                    .OfType<IsoAnnoEndConnectionScheme>();

                                isocomp.Config = configs[configname];

                                // Adds to the new config the schemes from the earlier config that
                                // apply to this component.
                                AddVentDrainAnnotationSchemes(isomodel, isocomp, endconnectionannotationschemes);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works only on end connections; each scheme is added when its filter matches this
        /// component and no scheme with the same name, compared ordinally, is already present.
        /// </summary>
        void AddVentDrainAnnotationSchemes(IsoModel isomodel, IsoComponent isoventdrain, IEnumerable<IsoAnnoEndConnectionScheme> endconnectionannotationschemes)
        {
            if (!Util.IsEndConnection(isoventdrain.Model))
            {
                return;
            }

            foreach (IsoAnnoEndConnectionScheme scheme in endconnectionannotationschemes)
            {
                var strings = isomodel.FilterComponents(scheme);
                bool annotationschemeapplies = strings.Contains(isoventdrain);
                bool annotationschemealreadyexists =
                    isoventdrain.Config.Annotations.AnnotationSchemes.Any(s => string.CompareOrdinal(scheme.Name, s.Name) == 0);
                if (annotationschemeapplies && !annotationschemealreadyexists)
                {
                    // The config may be a cached merged one that other components share, so they
                    // also see the added scheme.
                    isoventdrain.Config.Annotations.AnnotationSchemes.Add(scheme);
                }

            }
        }

        void ProcessFittingToFittingTheme(IsoModel isomodel, Dictionary<string, IsoConfig> configs, IEnumerable<IsoConfig> themes)
        {
            // OfType both filters and casts, so the loop below takes IIsoFittingToFittingConfig
            // directly.
            var fittingtofittingthemes = themes.OfType<IIsoFittingToFittingConfig>();

            if (fittingtofittingthemes.Count() == 0)
                return;

            // Branches are replicated again here because this pass runs whether or not the
            // vent/drain pass replicated them.
            isomodel.ReplicateBranches();
            var iso_branches = isomodel.Find(RelationType.FittingConnectsTo).ToList();

            foreach (IIsoFittingToFittingConfig theme in fittingtofittingthemes)
            {
                // A set per theme, so a component that belongs to several selected branches is
                // configured once for that theme.
                HashSet<Component> processed = new HashSet<Component>();
                foreach (var isobranch in iso_branches)
                {
                    var branch = (Branch) isobranch.Representation;
                    // Which branches count as fitting-to-fitting is decided entirely by
                    // Util.IsFittingToFittingBranch for this theme.
                    var isSpecial = Util.IsFittingToFittingBranch(isomodel, branch, theme);
                    if (isSpecial)
                    {
                        foreach (var component in branch.OrderedComponents)
                        {
                            processed.Add(component);
                        }
                    }
                }

                foreach (var item in processed)
                {
                    var isocomp = Util.GetIsoComponent(isomodel, item, ModelType.Logical);
                    if (isocomp != null)
                    {
                        string configname = IsoConfig.MergeName(isocomp.Config.Name, theme.Name);
                        if (!configs.ContainsKey(configname))
                        {
                            IsoConfig newconfig = null;
                            // A component that already holds a vent/drain config gets an
                            // IsoOverallConfig built from both configs instead of a plain merge.
                            if (isocomp.Config is IIsoVentAndDrainConfig)
                            {
                                newconfig = new IsoOverallConfig(isocomp.Config, theme);
                            }
                            else
                            {
                                newconfig = new IsoFittingToFittingConfig(isocomp.Config);
                                newconfig.Merge(theme);
                            }
                            configs[configname] = newconfig;
                        }

                        // The previous config is saved as the alternative only if it is not
                        // already a fitting-to-fitting config; for example, a second fitting theme
                        // leaves in place the alternative that the first one stored.
                        if(!(isocomp.Config is IIsoFittingToFittingConfig))
                            isocomp.AlternativeConfig = isocomp.Config;

                        isocomp.Config = configs[configname];
                    }
                }
            }
        }
    }
}
