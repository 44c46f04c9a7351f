/*
 * Regenerates every linear and angular dimension of the iso model. It first removes all existing
 * Dimension and AngDimension components. It then runs theme-driven generation twice: once for the
 * fitting-to-fitting themes, and once for the remaining themes after swapping alternative configs
 * into pipe run components that carry one. Skew and angular dimensions come last. For each theme
 * and branch, every dimension type is generated over the continuous component groups from
 * SplitDiscontinuousComponentSet. ReduceCrossing may then swap the string and locating order
 * indices before extension lines are adjusted, and _dimensionDictionary carries per-type
 * DimensionData between these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Generator
{
    using IsoComponents = List<Data.IsoComponent>;
    using GroupedThemes = List<System.Linq.IGrouping<Config.IsoConfig, Data.IsoComponent>>;

    /// <summary>
    /// This class generate dimensions and add to IsoModel.
    /// </summary>
    public partial class DimensionGenerator : IsoModelFilter
    {
        /// <summary>
        /// Genereate dimensions for the model.
        /// </summary>
        private void GenerateDimensions()
        {
            // Without a model there is nothing to remove or generate, so the method ends before
            // touching any configuration.
            if (_IsoModel == null)
            {
                return;
            }

            // Destroy all dimensions generated before.
            foreach (Data.IsoComponent component in _IsoModel.Components.Where(c => c.Model is Data.Dimension || c.Model is Data.AngDimension).ToList())
            {
                // The ToList above copies the matching components first, so removing them from the
                // model does not alter the collection being enumerated.
                _IsoModel.Remove(component);
            }
            // End of destroy

            IsoUnitsConfigInfo unitsConfigInfo = _IsoModel.Controller.Config.Settings.Units.DimensionsStyle;
            // The dimension style config is indexed by a bool, so the coordinate unit system alone
            // selects which style name is used for every dimension generated below.
            bool isMetric = _IsoModel.Units.Coordinates.IsMetric;
            string dimStyleName = unitsConfigInfo[isMetric];

            // Get and prepare the common use dimension collections in advance
            // 1.Branches those need to generate dimensions.
            List<Data.IsoComponent> branches = Util.GetBranchesToDimension(_IsoModel);
            // 2.Iso components grouped by theme, including pipe runs and branches.
            ILookup<IsoConfig, Data.IsoComponent> themeComps = _IsoModel.ComponentsByTheme;
            // 3.Grouped by fittingtofitting theme.
            GroupedThemes groupedThemes = themeComps.Where(c => c.Key is Config.IIsoFittingToFittingConfig).ToList();
            // 4.Find the fittingtofitting branches. 
            HashSet<Data.IsoComponent> fittingToFittingComponents = Util.GetFittingToFittingBranches(_IsoModel);
            // Keeps only the fitting-to-fitting components that are also in the list of branches
            // to dimension, and stores their Branch representations. The explicit cast means each
            // such Representation must be a Branch.
            HashSet<Data.Branch> fittingToFittingBranches = new HashSet<Data.Branch>();
            foreach (Data.IsoComponent comp in fittingToFittingComponents)
            {
                if (branches.Contains(comp))
                {
                    fittingToFittingBranches.Add((Data.Branch)comp.Representation);
                }
            }
            // End of prepare the common use dimension collections

            GenerateDimensionForThemes(dimStyleName, branches, groupedThemes, fittingToFittingBranches);

            // To support generate different dimensions for different components in addition to 
            // duplicate pipe runs. if the pipe run item has alternative theme, it will has two copies of config.

            // Log all the components which had been reconfiged.
            HashSet<Data.IsoComponent> reconfigedComponents = new HashSet<Data.IsoComponent>();
            // Swaps Config and AlternativeConfig on pipe run components of ordinary branches, so
            // that the regrouping by theme places them under their alternative theme for the
            // second generation pass.
            foreach (Data.IsoComponent comp in branches)
            {
                Data.Branch branch = (Data.Branch)comp.Representation;
                // We don' support replaced dimension for fitting2fitting line.
                if (fittingToFittingBranches.Contains(branch))
                {
                    // Fitting-to-fitting branches keep their original config, so they never take
                    // part in the alternative-theme pass.
                    continue;
                }

                foreach (Data.Component branchComp in branch.Components)
                {
                    // Looks up the model's PIPERUN iso component for the branch component.
                    // Components without one, or without an alternative config, keep their config.
                    Data.IsoComponent isoComp = Util.GetIsoComponent(_IsoModel, branchComp, Data.ModelType.PIPERUN);
                    if (isoComp != null && isoComp.AlternativeConfig != null) // offline
                    {
                        // The set stops a component shared by several branches from being swapped
                        // twice, which would restore its original config. It also records exactly
                        // which components must be swapped back later.
                        if (!reconfigedComponents.Contains(isoComp))
                        {
                            // Switch the config and alternativeconfig as the iso component's theme config, to generate the offline dimension.
                            Config.IsoConfig origConfig = isoComp.Config;
                            isoComp.Config = isoComp.AlternativeConfig;
                            isoComp.AlternativeConfig = origConfig;
                            reconfigedComponents.Add(isoComp);
                        }
                    }
                }
            }

            // Should re-get the components by theme dictionary because the branches configs had been changed (branch -> alternativeConfig).
            themeComps = _IsoModel.ComponentsByTheme;

            // Handle the components already had dimensions for non-fittingtofitting theme respectively.
            // Get the grouped theme those are the other themes suppose to be handled.
            GroupedThemes remainThemes = themeComps.Where(c => !(c.Key is Config.IIsoFittingToFittingConfig)).ToList();
            // Second pass. It runs over the non fitting-to-fitting themes taken from the regrouped
            // lookup, so swapped components are dimensioned under their alternative theme.
            GenerateDimensionForThemes(dimStyleName, branches, remainThemes, fittingToFittingBranches);

            // To generate the normal linear dimension for skew line
            GenerateDimensionForSkews(dimStyleName);

            // Switch back config for the draws those has been reconfiged.
            foreach (Data.IsoComponent comp in reconfigedComponents)
            {
                // Restores each swapped component by swapping again. This happens after the second
                // pass and the skew generation so that both see the alternative configs, and
                // before the angular steps so that they see the original ones.
                Config.IsoConfig origConfig = comp.Config;
                comp.Config = comp.AlternativeConfig;
                comp.AlternativeConfig = origConfig;
            }


            // Read here but used only when OptimizeGenerator is false, where it gates the skew
            // angular dimensions.
            bool enableSkewDim = _IsoModel.Controller.Config.Settings.Skew.EnableDimension;
            // When OptimizeGenerator is set, the operator angular dimensions and the skew angular
            // dimensions are both skipped.
            if (!OptimizeGenerator)
            {
                // To generate the angle dimension for operator.
                GenerateAngularDimensionForOperator(dimStyleName);
                if (enableSkewDim)
                {
                    //To generate the angle dimension for skew line
                    GenerateAngDimForSkews(dimStyleName);
                }
            }
        }

        /// <summary>
        /// Split the components list to several groups. every group is continuous and ordered.
        /// like: exist 1..10 in comps list,and the list need to generate dimensions except [4, 6]. Then the return data will be [[1,2,3],[5],[7,8,9,10]]
        /// fitting Uoet will be used as the boundary.
        /// </summary>
        /// <param name="branch"></param>
        /// <param name="comps"></param>
        /// <returns></returns>
        private IEnumerable<HashSet<PipeRunComponent>> SplitDiscontinuousComponentSet(Data.Branch branch, HashSet<PipeRunComponent> comps)
        {
            // Members of comps that lie outside this branch, such as olets or pooled components
            // from other branches. The query is lazy, so it is re-evaluated on each UnionWith
            // below, and every group gets all of them.
            IEnumerable<PipeRunComponent> baseComps = comps.Where(comp => !branch.Contains(comp));

            var splittedGroups = new List<HashSet<PipeRunComponent>>();
            var orderedComps = branch.OrderedComponents;

            HashSet<PipeRunComponent> tmpGroup = null;
            // Walks the branch in order. A member of comps extends the current group. A non-member
            // closes the group only if it is not an end connection, not a connector, and has
            // non-zero length. Zero-length items and connectors are passed over without splitting.
            // Example: order 1..10 with 4 and 6 missing from comps gives [1,2,3],[5],[7..10] when
            // 4 and 6 are real components, but [1,2,3,5],[7..10] if 4 is a connector.
            foreach (var comp in orderedComps)
            {
                if (comps.Contains(comp))
                {
                    if (tmpGroup == null)
                    {
                        tmpGroup = new HashSet<PipeRunComponent>();
                    }
                    tmpGroup.Add(comp);
                }
                else if (!Util.IsEndConnection(comp) && !Util.IsConnector(comp) && comp.Length!=0)
                {
                    if (tmpGroup != null)
                    {
                        // A group is only stored when a splitting component follows it, so
                        // consecutive splitting components create no empty groups.
                        tmpGroup.UnionWith(baseComps);
                        splittedGroups.Add(tmpGroup);
                        tmpGroup = null;
                    }
                }
            }
            // Flushes the group still open at the end of the branch. If no branch component is in
            // comps, the result is empty and the caller generates nothing for this branch.
            if (tmpGroup != null)
            {
                tmpGroup.UnionWith(baseComps);
                splittedGroups.Add(tmpGroup);
                tmpGroup = null;
            }

            return splittedGroups;
        }

        /// <summary>
        /// Settle down a theme for the dimension, and generate the dimension for it.
        /// <paramref name="dimStyleName"/>: the dimension style name.
        /// <paramref name="branches"/>: To accelerate the speed, pass the calculated branches which need to generate dimensions into as the parameter.
        /// <paramref name="compsbytheme"/>: Components grouped by theme.
        /// <paramref name="fittingToFittingBranches"/>: Pass the calculated fittingtofitting branches as the parameter.
        ///     Identify if a branch is a fitting2fitting element branch. this is mainly used by rmb generted fitting2fitting, 
        ///     they should not overwrite the default fitting2f(like a vessel) dimension generation properties specified in the 
        ///     theme config.
        /// </summary>
        /// <param name="branches"></param>
        private void GenerateDimensionForThemes(string dimStyleName, IsoComponents branches, GroupedThemes compsbytheme, HashSet<Data.Branch> fittingToFittingBranches)
        {
            // Non-end-connection olets from the whole model. They are added to every theme's
            // component set below, so olets take part in each theme's dimensions. The query is
            // lazy and is evaluated at each UnionWith.
            IEnumerable<PipeRunComponent> olets = _IsoModel.Components.Where(a => Util.IsOlet(a.Representation) && !Util.IsEndConnection(a.Representation)).Select(a => a.Representation).OfType<PipeRunComponent>();


            // Pools for vent-and-drain themes, so that all themes of one kind are dimensioned
            // together as one set.
            HashSet<PipeRunComponent> offlineComps = new HashSet<PipeRunComponent>();
            HashSet<PipeRunComponent> offlineBranchComps = new HashSet<PipeRunComponent>();
            List<Config.IsoConfig> config_offline_Comps = new List<Config.IsoConfig>(); ;
            List<Config.IsoConfig> configBranchComps = new List<Config.IsoConfig>();;

            // IndexOf returns -1 when the theme name lacks "offline" (case-insensitive). Those
            // themes go to the configBranchComps pool, and the rest go to the config_offline_Comps
            // pool.
            foreach (var theme in compsbytheme.Where(a => a.Key is Config.IIsoVentAndDrainConfig))
            {
                switch (theme.Key.Name.IndexOf("offline",StringComparison.OrdinalIgnoreCase))
                {
                    case -1:
                        configBranchComps.Add(theme.Key);
                        offlineBranchComps.UnionWith(theme.Select(c => c.Representation).OfType<Data.PipeRunComponent>());                      
                        break;
                    default:
                        config_offline_Comps.Add(theme.Key);
                        offlineComps.UnionWith(theme.Select(c => c.Representation).OfType<Data.PipeRunComponent>());
                        break;
                }
            }

            // Each pool is dimensioned once, with the dimension config of the first theme in it
            // that has one. Later themes of the same pool are skipped, even though their configs
            // may differ.
            bool ignoreBranchDimOffline = false;
            bool processedOfflineDim = false;
            
            // Process the themes one by one.
            foreach (var theme in compsbytheme)
            {
                if (theme.Key != null)
                {
                    Config.IsoDimensionConfig dimConfig = theme.Key.Dimensions;
                    if (dimConfig == null)
                    {
                        // A theme with no dimension config is skipped before the pool flags are
                        // set, so the next theme of the same pool can still process that pool.
                        continue;
                    }

                    HashSet<PipeRunComponent> comps = null;

                    if (config_offline_Comps.Contains(theme.Key))
                    {
                        if (processedOfflineDim)
                        {
                            continue;
                        }
                        comps = offlineComps;
                        processedOfflineDim = true;
                    }
                    else if (configBranchComps.Contains(theme.Key))
                    {
                        if (ignoreBranchDimOffline)
                        {
                            continue;
                        }
                        comps = offlineBranchComps;
                        ignoreBranchDimOffline = true;
                    }
                    else
                    {
                        comps = new HashSet<PipeRunComponent>(theme.Select(c => c.Representation).OfType<PipeRunComponent>());
                    }

                    // Mutates the chosen set, including the shared pools. Adding the olets again
                    // is harmless because HashSet ignores duplicates.
                    comps.UnionWith(olets);

                    // Every branch will generate all.
                    foreach (var branchItem in branches)
                    {
                        // The as-cast yields null for a non-Branch representation. That null then
                        // reaches the fitting-to-fitting checks and
                        // SplitDiscontinuousComponentSet.
                        Branch curBranch = branchItem.Representation as Autodesk.ProcessPower.Iso.Data.Branch;
                        Config.IIsoFittingToFittingConfig fittingToFitting = theme.Key as Config.IIsoFittingToFittingConfig;

                        // A fitting-to-fitting theme only dimensions branches that Util confirms
                        // match it. A non fitting-to-fitting theme skips the precomputed
                        // fitting-to-fitting branches, so those branches get fitting-to-fitting
                        // dimensions only.
                        if (fittingToFitting != null && !Util.IsFittingToFittingBranch(_IsoModel, curBranch, fittingToFitting))
                        {
                            continue;
                        }
                        if (fittingToFitting == null && fittingToFittingBranches.Contains(curBranch))
                        {
                            //ignore any dimensions except fitting to fitting
                            continue;
                        }
                        // The Enabled flag depends only on the theme, yet it is checked per
                        // branch, so a disabled theme still iterates branches without generating
                        // anything.
                        bool overallWillGen = dimConfig.Enabled;
                        if (!overallWillGen)
                        {
                            continue;
                        }

                        // Branches classed as reference-dimension branches are dimensioned only
                        // when the theme asks to show reference dimensions.
                        if (Util.IsReferenceDimensionBranch(branchItem.Representation) && !dimConfig.ShowReferenceDimensions)
                        {
                            continue;
                        }

                        // Only types that produce at least one dimension receive an index, so
                        // indices run 1, 2, 3 without gaps. Example: with overall, string and
                        // locating applied, and string yielding nothing, overall gets 1 and
                        // locating gets 2.
                        int index = 1;

                        // Each type of dimensions will be generated for every continuous pipe run group respectively.
                        // Sort the dimension types to make the "Constrained" type to be handle first.
                        IEnumerable<IsoDimensionType> orderedDimTypes = SortDimType(dimConfig.TypesToApply /*from overall to locating*/);
                        //Key -> Dimension Type Name,Value: DimensionData -> holds the metainformation on for creating dimension
                        _dimensionDictionary.Clear();
                        // One empty list per type name, which generation fills and which
                        // ReduceCrossing and the extension-line step read back. Dictionary.Add
                        // throws if two applied types share a Name.
                        foreach(IsoDimensionType type in orderedDimTypes)
                        {
                            List<DimensionData> diminfolist = new List<DimensionData>();
                            _dimensionDictionary.Add(type.Name, diminfolist);
                        }

                        // True when at most one overall or string type is applied. Example: string
                        // plus locating counts 1, so true; overall, string and locating count 2,
                        // so false. The flag is passed as the constrained argument together with
                        // curType.Constrained.
                        bool lastIsLocating = orderedDimTypes.Count(t => !t.IsLocatingType() /*equals to eIST_OVERALL or eIST_STRING*/) < 2;

                        Dictionary<string, int> dimOrderDic = new Dictionary<string, int>();

                        foreach (IsoDimensionType curType in orderedDimTypes)
                        {
                            // If any dimension generated in every single group,
                            // the generation procedure mark will be true.
                            bool oneIsGenerated = false;
                            // The split depends only on the branch and comps, so each dimension
                            // type gets the same groups.
                            IEnumerable<HashSet<PipeRunComponent>> splittedGroups = SplitDiscontinuousComponentSet(curBranch, comps);
                            foreach (HashSet<PipeRunComponent> comp in splittedGroups)
                            {
                                if (IsLocatingDimension(curType))
                                {
                                    // The call sits on the left of the OR, so generation runs for
                                    // every group even after an earlier group has produced a
                                    // dimension.
                                    oneIsGenerated = GenerateLocatingDimensions(branchItem, comp, dimConfig, dimStyleName, curType) || oneIsGenerated;
                                }
                                else // generate overall/string dimension for this branch.
                                {
                                    oneIsGenerated = GenerateOverallStringDimensions(branchItem, comp, dimConfig, dimStyleName, curType, curType.Constrained || lastIsLocating) || oneIsGenerated;
                                }
                            }

                            if (oneIsGenerated)
                            {
                                dimOrderDic.Add(curType.Name, index);
                                index++;
                            }
                        }

                        //Keeping Track of Cross points that's dimensions lies exactly on circle points
                        List<KeyValuePair<Data.Dimension,Data.Dimension>> IdealcrosspairordList;
                        // May rewrite the STRINGDIM and LOCATINGDIM indices in dimOrderDic. For
                        // each returned pair, the key dimension records the value dimension's
                        // IntersectionGuid as one it crosses.
                        bool dimCorrection=ReduceCrossing(dimOrderDic, out IdealcrosspairordList);
                        if (dimCorrection && IdealcrosspairordList !=null && IdealcrosspairordList.Count > 0)
                        {
                            foreach (var crosspair in IdealcrosspairordList)
                            {
                                crosspair.Key.IntersectedDimensionGuids.Add(crosspair.Value.IntersectionGuid);
                            }
                        }

                        // Adjusts the extension lines of every generated dimension with the final
                        // order index of its type. Types that generated nothing have no entry and
                        // are passed over.
                        foreach(string dimtype in dimOrderDic.Keys)
                        {
                            int index1 = dimOrderDic[dimtype];
                            List<DimensionData> diminfolist=  _dimensionDictionary[dimtype];
                            foreach(DimensionData diminfo in diminfolist)
                            {
                                Data.IsoComponent dimension = diminfo.ISODimension;
                                List<Data.IsoComponent> components= diminfo.DimensionComponents;
                                AdjustDimensionExtensionLine(dimension, components,dimConfig, index1);
                            }
                        }
                    }
                    // Clearing after each theme leaves no per-type data behind for the next theme.
                    // Inside the branch loop the dictionary is also cleared and rebuilt per
                    // branch.
                    _dimensionDictionary.Clear();
                }
            }
        }

        /// <summary>
        /// Adds the point only if no stored point lies within fuzzy-zero distance of it. The list
        /// therefore counts distinct crossing locations, and a point shared by several dimension
        /// pairs counts once.
        /// </summary>
        private static void AddCrossPoint(List<Point3d> ptList, Point3d point)
        {
            foreach (Point3d pt in ptList)
            {
                double dist = pt.DistanceTo(point);
                if (Util.FuzzyZero(dist))
                {
                    return;
                }
            }
            ptList.Add(point);
        }

        /// <summary>
        /// Chooses which of the string and locating types takes the larger order index, by counting
        /// distinct crossing points for each arrangement. The crossing pairs for the chosen
        /// arrangement are returned through idealCrossPairs.
        /// </summary>
        private bool ReduceCrossing(Dictionary<string, int> dimOrderDic, out List<KeyValuePair<Data.Dimension, Data.Dimension>> idealCrossPairs)
        {
            idealCrossPairs = null;

            // Nothing to compare unless both string and locating dimensions were generated.
            // idealCrossPairs stays null, and the caller then adds no intersection guids.
            if (dimOrderDic == null || !dimOrderDic.ContainsKey(STRINGDIM) || !dimOrderDic.ContainsKey(LOCATINGDIM) )
                return false;

            // With equal indices there is no order to choose, so false is returned and no pairs
            // are produced.
            if (dimOrderDic[STRINGDIM] == dimOrderDic[LOCATINGDIM])
                return false; // Order is already Ideal

            bool optimized = true;


            // Maps each relationship to a pair of counts, added to the string-then-locating and
            // locating-then-string totals respectively. eTotalInside adds 0 and 2, and eTotalCover
            // adds 2 and 0.
            Dictionary<DimRelationship, KeyValuePair<int, int>> relCrossCountDic = new Dictionary<DimRelationship, KeyValuePair<int, int>>();
            relCrossCountDic.Add(DimRelationship.eOverlap, new KeyValuePair<int, int>(0,0));
            relCrossCountDic.Add(DimRelationship.eLeftOutAndRightInside, new KeyValuePair<int, int>(1,1));
            relCrossCountDic.Add(DimRelationship.eLeftOnAndRightInside, new KeyValuePair<int, int>(0, 1));
            relCrossCountDic.Add(DimRelationship.eLeftOnAndRightOutside, new KeyValuePair<int, int>(1, 0));
            relCrossCountDic.Add(DimRelationship.eRightOutAndLeftInside, new KeyValuePair<int, int>(1, 1));
            relCrossCountDic.Add(DimRelationship.eRightOnAndLeftInside, new KeyValuePair<int, int>(0, 1));
            relCrossCountDic.Add(DimRelationship.eRightOnAndLeftOutside, new KeyValuePair<int, int>(1, 0));
            relCrossCountDic.Add(DimRelationship.eTotalInside, new KeyValuePair<int, int>(0, 2));
            relCrossCountDic.Add(DimRelationship.eTotalCover, new KeyValuePair<int, int>(2, 0));
            relCrossCountDic.Add(DimRelationship.eOther, new KeyValuePair<int, int>(0, 0));

            List<DimWrapper> stringdimWrapperList;
            // A type missing from the dictionary is treated as having no dimensions, which gives
            // an empty wrapper list.
            List<DimensionData> stringdimDataList = _dimensionDictionary.ContainsKey(STRINGDIM) ? _dimensionDictionary[STRINGDIM] : new List<DimensionData>();
            GetDimWrapperList(stringdimDataList, out stringdimWrapperList);

            List<DimWrapper> locatingdimWrapperList;
            List<DimensionData> locatingdimDataList = _dimensionDictionary.ContainsKey(LOCATINGDIM) ? _dimensionDictionary[LOCATINGDIM] : new List<DimensionData>();
            GetDimWrapperList(locatingdimDataList, out locatingdimWrapperList);

            List<DimWrapper> overalldimWrapperList;
            List<DimensionData> overalldimDataList = _dimensionDictionary.ContainsKey(OVERALLDIM) ? _dimensionDictionary[OVERALLDIM] : new List<DimensionData>();
            GetDimWrapperList(overalldimDataList, out overalldimWrapperList);

            List<Point3d> selectCrossPointList = new List<Point3d>();
            List<Point3d> locCrossPointList = new List<Point3d>();

            List<KeyValuePair<Data.Dimension, Data.Dimension>> dimOrderstoStringThenLoc = new List<KeyValuePair<Data.Dimension, Data.Dimension>>();
            List<KeyValuePair<Data.Dimension, Data.Dimension>> dimOrderstoLocthenString = new List<KeyValuePair<Data.Dimension, Data.Dimension>>();

            int crossCountToStringThenLoc = 0;
            int crossCountToLocThenString = 0;

            // Compares every string dimension with every locating dimension, giving a cost
            // proportional to the product of their counts.
            for (int i = 0;i < stringdimWrapperList.Count; i++)
            {
                DimWrapper strDim = stringdimWrapperList[i];

                for(int j = 0; j< locatingdimWrapperList.Count; j++)
                {
                    DimWrapper locDim = locatingdimWrapperList[j];

                    DimRelationship rel = strDim.DimensionRelationWith(locDim);

                    // Unrelated pairs, and relationships without a table entry, add no crossings
                    // and no pairs.
                    if (rel == DimRelationship.eOther || !relCrossCountDic.ContainsKey(rel))
                        continue;

                    KeyValuePair<int, int> crosscount = relCrossCountDic[rel];
                    crossCountToStringThenLoc += crosscount.Key;
                    crossCountToLocThenString += crosscount.Value; 

                    // Records the crossing points for each arrangement. Example: for
                    // eLeftOutAndRightInside, the string start point is added to the
                    // string-then-locating set and the locating end point to the
                    // locating-then-string set.
                    switch (rel)
                    {
                        case DimRelationship.eLeftOutAndRightInside:
                            AddCrossPoint(selectCrossPointList, strDim.startPoint);
                            AddCrossPoint(locCrossPointList, locDim.endPoint);
                            break;
                        case DimRelationship.eLeftOnAndRightInside:
                            AddCrossPoint(locCrossPointList, locDim.endPoint);
                            break;
                        case DimRelationship.eLeftOnAndRightOutside:
                            AddCrossPoint(selectCrossPointList, strDim.endPoint);
                            break;
                        case DimRelationship.eRightOutAndLeftInside:
                            AddCrossPoint(selectCrossPointList, strDim.endPoint);
                            AddCrossPoint(locCrossPointList, locDim.startPoint);
                            break;
                        case DimRelationship.eRightOnAndLeftInside:
                            AddCrossPoint(locCrossPointList, locDim.startPoint);
                            break;
                        case DimRelationship.eRightOnAndLeftOutside:
                            AddCrossPoint(selectCrossPointList, strDim.startPoint);
                            break;
                        case DimRelationship.eTotalInside:
                            AddCrossPoint(locCrossPointList, locDim.startPoint);
                            AddCrossPoint(locCrossPointList, locDim.endPoint);
                            break;
                        case DimRelationship.eTotalCover:
                            AddCrossPoint(selectCrossPointList, strDim.startPoint);
                            AddCrossPoint(selectCrossPointList, strDim.endPoint);
                            break;
                        case DimRelationship.eOverlap:
                            break;
                        case DimRelationship.eOther:
                            break;
                    }


                    // Records which dimension pairs would cross in each arrangement. The key of
                    // each pair is the dimension that later stores the other's IntersectionGuid.
                    switch (rel)
                    {
                        case DimRelationship.eOverlap://Both Configuration are same 
                            continue;
                        case DimRelationship.eOther:
                            continue;
                        case DimRelationship.eLeftOutAndRightInside:
                            dimOrderstoStringThenLoc.Add(new KeyValuePair<Data.Dimension, Data.Dimension>(strDim.dimension, locDim.dimension));
                            dimOrderstoLocthenString.Add(new KeyValuePair<Data.Dimension, Data.Dimension>(locDim.dimension, strDim.dimension));
                            break;
                        case DimRelationship.eLeftOnAndRightOutside:
                            dimOrderstoStringThenLoc.Add(new KeyValuePair<Data.Dimension, Data.Dimension>(strDim.dimension, locDim.dimension));
                            break;
                        case DimRelationship.eLeftOnAndRightInside:
                            dimOrderstoLocthenString.Add(new KeyValuePair<Data.Dimension, Data.Dimension>(locDim.dimension, strDim.dimension));
                            break;
                        case DimRelationship.eRightOutAndLeftInside:
                            dimOrderstoStringThenLoc.Add(new KeyValuePair<Data.Dimension, Data.Dimension>(strDim.dimension, locDim.dimension));
                            dimOrderstoLocthenString.Add(new KeyValuePair<Data.Dimension, Data.Dimension>(locDim.dimension, strDim.dimension));
                            break;
                        case DimRelationship.eRightOnAndLeftInside:
                            dimOrderstoLocthenString.Add(new KeyValuePair<Data.Dimension, Data.Dimension>(locDim.dimension, strDim.dimension));
                            break;
                        case DimRelationship.eRightOnAndLeftOutside:
                            dimOrderstoStringThenLoc.Add(new KeyValuePair<Data.Dimension, Data.Dimension>(strDim.dimension, locDim.dimension));
                            break;
                        case DimRelationship.eTotalInside:
                            dimOrderstoLocthenString.Add(new KeyValuePair<Data.Dimension, Data.Dimension>(locDim.dimension, strDim.dimension));
                            break;
                        case DimRelationship.eTotalCover:
                            dimOrderstoStringThenLoc.Add(new KeyValuePair<Data.Dimension, Data.Dimension>(strDim.dimension, locDim.dimension));
                            break;
                        default:
                            break;
                    }
                }
            }

            // The decision uses the counts of distinct crossing points, not the totals from the
            // relationship table.
            int countStringThenLoc = selectCrossPointList.Count;
            int countLocThenString = locCrossPointList.Count;

            // stringDimOrder holds the larger of the two current indices and locDimOrder the
            // smaller, whatever their current owners.
            int stringDimOrder = dimOrderDic[STRINGDIM] > dimOrderDic[LOCATINGDIM] ? dimOrderDic[STRINGDIM] : dimOrderDic[LOCATINGDIM];
            int locDimOrder = dimOrderDic[STRINGDIM] > dimOrderDic[LOCATINGDIM] ? dimOrderDic[LOCATINGDIM] : dimOrderDic[STRINGDIM];
            // Fewer crossings with string then locating gives string the larger index. Example:
            // string 1, locating 2, with 1 string-side point against 3 locating-side points,
            // becomes string 2, locating 1, and returns the string-then-locating pairs.
            if (countStringThenLoc < countLocThenString)
            {
                dimOrderDic[STRINGDIM] = stringDimOrder;
                dimOrderDic[LOCATINGDIM] = locDimOrder;
                idealCrossPairs = dimOrderstoStringThenLoc;
            }
            else if (countStringThenLoc > countLocThenString)
            {
                dimOrderDic[STRINGDIM] = locDimOrder;
                dimOrderDic[LOCATINGDIM] = stringDimOrder;
                idealCrossPairs = dimOrderstoLocthenString;
            }
            else if (countStringThenLoc == countLocThenString)
            {
                if (dimOrderDic[STRINGDIM] > dimOrderDic[LOCATINGDIM])
                {
                    idealCrossPairs = dimOrderstoStringThenLoc;
                }
                else
                {
                    idealCrossPairs = dimOrderstoLocthenString;
                }
            }

            // Overall dimensions that partly overlap a locating dimension are always added as
            // crossings. idealCrossPairs is non-null here because one of the three branches above
            // always assigns it.
            foreach (DimWrapper overallDim in overalldimWrapperList)
            {
                foreach (DimWrapper locdimWrapper in locatingdimWrapperList)
                {
                    DimRelationship rel = overallDim.DimensionRelationWith(locdimWrapper);
                    if (rel == DimRelationship.eLeftOutAndRightInside || rel == DimRelationship.eRightOutAndLeftInside)
                    {
                        idealCrossPairs.Add(new KeyValuePair<Data.Dimension, Data.Dimension>(overallDim.dimension,locdimWrapper.dimension));
                    }
                }
            }


            // Reached only when both types exist with different indices, so the result is then
            // always true.
            return optimized;
        }

        /// <summary>
        /// Wraps the dimension representation of each generated entry. Only wrappers that report
        /// valid are kept for the crossing analysis.
        /// </summary>
        private void GetDimWrapperList(List<DimensionData> dimDataList,out List<DimWrapper> dimWrapperList)
        {
            dimWrapperList = new List<DimWrapper>();
            foreach(DimensionData dimData in dimDataList)
            {
                Data.IsoComponent isodim = dimData.ISODimension;
                Data.Dimension dim = isodim.Representation as Data.Dimension;
                DimWrapper dimWrapper = new DimWrapper(dim);
                if (dimWrapper.IsValid())
                {
                    dimWrapperList.Add(dimWrapper);
                }
            }
        }

        /// <summary>
        /// For a 2D skew pointing downward, hides both extension lines and the dimension line and
        /// returns true. Any other skew leaves the dimension unchanged and returns false.
        /// </summary>
        private bool TryUpdateForAlternativeDimension(Autodesk.ProcessPower.Iso.Data.Dimension dim, Autodesk.ProcessPower.Iso.Data.Skew skew)
        {
            if (skew.Is2d && skew.Skew2d == Skew2D.DOWNWARD)
            {
                dim.ExtensionLinesSupressStatus[0] = true;
                dim.ExtensionLinesSupressStatus[1] = true;
                dim.SupressDimensionLine = true;
                return true;
            }
            return false;
        }
    }
}
