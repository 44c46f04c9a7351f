/*
 * Builds the annotation settings and working state for an isometric model, and ranks its branches
 * for alternative layout attempts. A worker reads the default theme's annotation settings into
 * fields, may own a WhiteSpaceManager, and keeps per-run collections that are filled as each
 * scheme is annotated. Callers run, in order: constructor, Init, InitializeWorkSpace,
 * InitializeWS, AnnotateComponents once per scheme, DetachAnnotationDictionary, then Terminate.
 * The two severity orderings sort stored branch stats and map each stat back to a model branch by
 * start and end. Style and scheme checks test configuration entries and log a warning for each
 * rejection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Autodesk.PnP.NativeDBXLib.Measurement;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Algorithms;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core.Unit;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Diagnostic;
using Autodesk.ProcessPower.Iso.Factory;

using Autodesk.ProcessPower.Iso.Service.Units;
using Autodesk.ProcessPower.Iso.Service;
using Autodesk.ProcessPower.Iso.Properties;
using Autodesk.ProcessPower.Iso.Core.Config;


namespace Autodesk.ProcessPower.Iso.Generator
{
    public partial class AnnotationGenerator : IsoModelFilter
    {
        /// <summary>
        /// Returns the model's non-empty branches ordered from highest to lowest CombinedSeverity,
        /// labelled for the caller, or null when CreateOrder cannot match every stat to a branch.
        /// Example: stats with severities 3, 7 and 5 give branches in the order 7, 5, 3, and any
        /// branch without a stat comes last. List.Sort is not stable, so branches with equal
        /// severity may come out in any order.
        /// </summary>
        private Tuple<string, List<IsoComponent>>
            HigherSeverityFirst(IsoModel model)
        {
            // Only branches that hold at least one component take part, so stats for empty
            // branches find no match and make the whole order null.
            var branchFindResult = new List<IsoComponent>(model.Find(RelationType.BranchToComponent).Where(
                b => (b.Representation as Branch).Components.Count > 0));
            // Sorting a copy leaves the order of AnnotationBranchStats itself unchanged for other
            // callers.
            var branchstats = new List<WSBranchStats>(AnnotationBranchStats);
            branchstats.Sort((a, b) => b.CombinedSeverity - a.CombinedSeverity);
            var order = CreateOrder(branchstats, branchFindResult);
            if (order != null)
                return new Tuple<string, List<IsoComponent>>(
                    "Start from higher severity", order);
            return null;
        }

        /// <summary>
        /// Same as HigherSeverityFirst but sorts ascending, so the branch with the lowest
        /// CombinedSeverity comes first.
        /// </summary>
        private Tuple<string, List<IsoComponent>>
            LowerSeverityFirst(IsoModel model)
        {
            var branchFindResult = new List<IsoComponent>(model.Find(RelationType.BranchToComponent).Where(
                b => (b.Representation as Branch).Components.Count > 0));
            var branchstats = new List<WSBranchStats>(AnnotationBranchStats);
            branchstats.Sort((a, b) => a.CombinedSeverity - b.CombinedSeverity);
            var order = CreateOrder(branchstats, branchFindResult);
            if (order != null)
                return new Tuple<string, List<IsoComponent>>(
                    "Start from lower severity", order);
            return null;
        }

        /// <summary>
        /// Maps each stat, in the given order, to the branch in srcbranch with the same start and
        /// end. A single unmatched stat makes the result null, so callers drop this ordering
        /// entirely. Branches that have no stat are then appended in their srcbranch order.
        /// Example: srcbranch A, B, C with stats sorted as C, A gives C, A, B.
        /// </summary>
        private List<IsoComponent> CreateOrder(
            List<WSBranchStats> stats, List<IsoComponent> srcbranch)
        {
            var order = new List<IsoComponent>();
            foreach (var stat in stats)
            {
                var branch = FindBranchByStartEnd(srcbranch, stat.Start, stat.End);
                if (branch != null)
                {
                    order.Add(branch);
                }
                else
                {
                    return null;
                }
            }

            // When every source branch already has a place, the append pass is skipped.
            if (order.Count != srcbranch.Count)
            {
                foreach (var i in srcbranch)
                {
                    var branch = i.Representation as Branch;
                    // A branch is appended only if no branch with the same start and end is
                    // already in the order, so none is listed twice by this pass.
                    if (FindBranchByStartEnd(order, branch.Start, branch.End) == null)
                    {
                        order.Add(i);
                    }
                }
            }

            return order;
        }
    }

    public partial class AnnotationGenerator : IsoModelFilter
    {
        /// <summary>
        /// Maps the upper-case direction keywords to their display strings from the project
        /// resources.
        /// </summary>
        static private Dictionary<string, string> s_valveOperatorDirdict = new Dictionary<string, string>
        {
            {"SOUTH", Autodesk.ProcessPower.Iso.Properties.Resources.ValveDirectionSouth},
            {"NORTH", Autodesk.ProcessPower.Iso.Properties.Resources.ValveDirectionNorth},
            {"EAST", Autodesk.ProcessPower.Iso.Properties.Resources.ValveDirectionEast},
            {"WEST", Autodesk.ProcessPower.Iso.Properties.Resources.ValveDirectionWest},
            {"UP", Autodesk.ProcessPower.Iso.Properties.Resources.ValveDirectionUp},
            {"DOWN", Autodesk.ProcessPower.Iso.Properties.Resources.ValveDirectionDown}
        };

        public static WhiteSpaceManager _preparedWsm = null;

        /// <summary>
        /// Static entry point that returns the component-to-annotation map without placing
        /// annotations into the model; it hands the work to the worker's method of the same name.
        /// </summary>
        public static Dictionary<IsoComponent, List<IsoComponent>> GetComponentsAnnotations(
            Controller controller, IsoModel isoModel)
        {
            return AnnotationGeneratorWorker.GetComponentsAnnotations(controller, isoModel);
        }
    }

    public partial class AnnotationGenerator
    {
        public partial class AnnotationGeneratorWorker : IsoModelFilter
        {
            public const string X = "X";
            public const string Y = "Y";
            public const string Z = "Z";
            public const string MESSAGE = "MESSAGE";
            public const string SPEC = "PIPING-SPEC";
            public const string COORD_POINT = "CO-ORDS";
            /// <summary>
            /// Matches placeholders such as "{0}" or "{12}" in format strings; INDEXLEFT and
            /// INDEXRIGHT are the bracket characters around the index.
            /// </summary>
            public const string REGEXPRESSION = @"{[0-9]+}";
            public const char INDEXLEFT = '{';
            public const char INDEXRIGHT = '}';
            public const string STYLEMARKER = "ANNOTATIONSTYLE";
            public const string SIZE = "Size";

            private bool _isMetric;
            private string _unitsstyle;
            private string _east;
            private string _west;
            private string _north;
            private string _south;
            private string _elevPos;
            private string _elevNeg;
            private string _pointdelim;
            private double _leaderMin;
            private IsoModel _isoModel;
            private bool _defaults;
            private string _defaultText;
            private bool _flatten;
            private WhiteSpaceManager _wsmanager;
            private PropertyTranslator _translator;
            /// <summary>
            /// Maps a component to the components tied to its annotation; created in
            /// InitializeWorkSpace, handed off by DetachAnnotationDictionary, cleared in
            /// TerminateWorkSpace.
            /// </summary>
            private Dictionary<IsoComponent, List<IsoComponent>> _annoDict;
            /// <summary>
            /// Base point overrides keyed by a numeric id; DeepClone copies the keys as they are
            /// rather than remapping them.
            /// </summary>
            private Dictionary<long, Point3d> _annoBasePtOverrides;
            private List<IsoComponent> _processedgroup;
            /// <summary>
            /// Components already handled, grouped by elevation value; DeepClone matches branch
            /// entries by start and end and others by Id.
            /// </summary>
            private Dictionary<double, List<IsoComponent>> _processedElevations;
            private bool m_bGrouplinesspacingset = false;
            private bool m_bUseSASearch;
            private int m_combinedSeverity;
            private int m_annotationsPlaced;
            /// <summary>
            /// Set to false by GetComponentsAnnotations before annotating; DeepClone does not copy
            /// it, so a clone keeps true.
            /// </summary>
            private bool m_addToModel = true;
            private List<WSBranchStats> m_dimBranchStats = new List<WSBranchStats>();

            /// <summary>
            /// With bUseWSM false no WhiteSpaceManager is made, so InitializeWS returns at once and
            /// TerminateWorkSpace skips the manager. The two factories differ only in the boolean
            /// passed to IsoEntityFactory.
            /// </summary>
            public AnnotationGeneratorWorker(
                Controller controller,
                bool bUseWSM,
                bool bUseSASearch = false)
                : base(controller)
            {
                if (bUseWSM)
                {
                    IsoEntityFactory entityFact =
                        new IsoEntityFactory(controller, true);
                    IsoEntityFactory successFact =
                        new IsoEntityFactory(controller, false);
                    _wsmanager =
                        new WhiteSpaceManager(controller, entityFact, successFact);
                }

                m_bUseSASearch = bUseSASearch;
                _translator = new PropertyTranslator(controller);
            }

            public override void Init()
            {
                base.Init();
                _translator.Init();
            }

            /// <summary>
            /// The translator is released first and TerminateWorkSpace runs last, after the base
            /// class; TerminateWorkSpace reads the manager's totals before it terminates it.
            /// </summary>
            public override void Terminate()
            {
                _translator.Terminate();
                base.Terminate();
                TerminateWorkSpace();
            }

            public IsoModel Model
            {
                get { return _isoModel; }
                set { _isoModel = value; }
            }

            public WhiteSpaceManager WSM
            {
                get { return _wsmanager; }
                set { _wsmanager = value; }
            }

            /// <summary>
            /// Hands ownership of the annotation map to the caller and drops the worker's
            /// reference, so TerminateWorkSpace cannot clear the returned dictionary. A second call
            /// returns null.
            /// </summary>
            public Dictionary<IsoComponent, List<IsoComponent>>
                DetachAnnotationDictionary()
            {
                Dictionary<IsoComponent, List<IsoComponent>> annodict = _annoDict;
                _annoDict = null;
                return annodict;
            }

            /// <summary>
            /// Ignores its argument and returns the model stored by InitializeWorkSpace or the
            /// Model setter.
            /// </summary>
            public override IsoModel ProcessIsoModel(IsoModel isoModel)
            {
                return _isoModel;
            }

            /// <summary>
            /// Runs the full scheme sequence without a WhiteSpaceManager. InitializeWS is still
            /// called but returns at once because _wsmanager is null.
            /// </summary>
            public static Dictionary<IsoComponent, List<IsoComponent>>
                GetComponentsAnnotations(Controller controller, IsoModel isoModel)
            {
                var aw = new AnnotationGeneratorWorker(controller, false, false);
                try
                {
                    aw.Init();
                    // Must be set before AnnotateComponents so the schemes only fill the map.
                    aw.m_addToModel = false;
                    aw.InitializeWorkSpace(isoModel);
                    aw.InitializeWS(isoModel, null, null, false);
                    aw.AnnotateComponents(
                        AnnotationGeneratorWorker.AnnotationSchemeType.
                            PropBreakerScheme);
                    aw.AnnotateComponents(
                        AnnotationGeneratorWorker.AnnotationSchemeType.
                            PulledPipeScheme);
                    aw.AnnotateComponents(
                        AnnotationGeneratorWorker.AnnotationSchemeType.
                            RegularScheme);
                    aw.AnnotateComponents(
                        AnnotationGeneratorWorker.AnnotationSchemeType.
                            ElevationScheme);
                    // The map is detached before the finally block runs Terminate, which would
                    // otherwise clear it.
                    return aw.DetachAnnotationDictionary();
                }
                finally
                {
                    // Terminate runs even when a scheme throws, so the translator and the base
                    // filter are always released.
                    aw.Terminate();
                }
            }

            /// <summary>
            /// Checks that a model and an annotation configuration exist, then starts fresh
            /// collections, which drops anything left from an earlier run. It then copies the
            /// direction words, elevation signs, point delimiter, minimum leader length and default
            /// text from the default theme into fields.
            /// </summary>
            public void InitializeWorkSpace(IsoModel isoModel)
            {
                if (isoModel == null)
                    throw new ArgumentNullException();
                if (Controller.Config.Settings.DefaultTheme == null)
                    throw new InvalidOperationException(
                        @"Missing default configuration theme.");
                if (Controller.Config.Settings.DefaultTheme.Annotations == null)
                    throw new InvalidOperationException(
                        @"Missing annotation configuration.");
                _annoDict = new Dictionary<IsoComponent, List<IsoComponent>>();
                _annoBasePtOverrides = new Dictionary<long, Point3d>();
                _processedgroup = new List<IsoComponent>();
                _processedElevations = new Dictionary<double, List<IsoComponent>>();
                _isoModel = isoModel;
                IsoConfigDefinition config = Controller.Config.Settings;
                IsoConfig theme = config.DefaultTheme;
                IsoAnnotationConfig annoconfig = theme.Annotations;
                _flatten = Controller.Config.Settings.Output.Flatten;
                _isMetric = _isoModel.Units.Coordinates.IsMetric;
                // The coordinate style is looked up by the model's metric flag, so metric and
                // imperial models can use different styles.
                _unitsstyle =
                    config.Units.CoordinatesStyle[_isMetric];
                _east = annoconfig.East;
                _west = annoconfig.West;
                _north = annoconfig.North;
                _south = annoconfig.South;
                _elevPos = annoconfig.ElevationPos;
                _elevNeg = annoconfig.ElevationNeg;
                _pointdelim = annoconfig.PointDelimiter;
                _leaderMin = annoconfig.MinLeaderLength;
                _defaults = annoconfig.Defaults;
                _defaultText = annoconfig.DefaultText;
                // A null default text becomes an empty string, so later text building never sees
                // null.
                if (String.IsNullOrEmpty(_defaultText))
                    _defaultText = String.Empty;
            }

            /// <summary>
            /// Does nothing when the worker was built without a manager. A prepared manager
            /// replaces the worker's own one and gets only Init(true). Otherwise the worker's
            /// manager gets Init(dau, false), is published as PreparedWsm, and then gets
            /// Init(true).
            /// </summary>
            public void InitializeWS(IsoModel isoModel,
                                     IDrawAreaUtils dau,
                                     WhiteSpaceManager preparedWsm = null,
                                     bool useShallowDimensionInit = false)
            {
                if (_wsmanager == null)
                    return;
                if (preparedWsm != null)
                {
                    _wsmanager = preparedWsm;
                    _wsmanager.Model = isoModel;
                    _wsmanager.Init(true);
                    return;
                }
                _wsmanager.Model = isoModel;
                // The shallow flag is only ever switched on here, never back off.
                if (useShallowDimensionInit)
                    _wsmanager.UseShallowDimensionInit = true;
                _wsmanager.Init(dau, false);
                AnnotationGenerator.PreparedWsm = _wsmanager;
                _wsmanager.Init(true);
            }

            /// <summary>
            /// Fixed scheme order: property breakers first, then slope indicators, then pulled
            /// pipe, regular and elevation annotations. The isoModel argument is used only for the
            /// slope indicators.
            /// </summary>
            public void GenerateInitialLayout(IsoModel isoModel)
            {
                EvaluateAnnotations();
                AnnotateComponents(
                    AnnotationGeneratorWorker.AnnotationSchemeType.PropBreakerScheme);
                AddSlopeIndicators(isoModel);
                AnnotateComponents(
                    AnnotationGeneratorWorker.AnnotationSchemeType.PulledPipeScheme);
                AnnotateComponents(
                    AnnotationGeneratorWorker.AnnotationSchemeType.RegularScheme);
                AnnotateComponents(
                    AnnotationGeneratorWorker.AnnotationSchemeType.ElevationScheme);
            }

            /// <summary>
            /// True only when both lists have the same length and each pair of entries at the same
            /// index are branches with equal start and end. A non-branch entry in either list makes
            /// the result false.
            /// </summary>
            private bool BranchOrderTheSame(List<IsoComponent> l1,
                                            List<IsoComponent> l2)
            {
                if (l1.Count != l2.Count)
                    return false;
                for (int i = 0; i < l1.Count; i++)
                {
                    Branch b1 = l1[i].Representation as Branch;
                    Branch b2 = l2[i].Representation as Branch;
                    if (b1 == null || b2 == null)
                        return false;
                    if ((b1.Start != b2.Start) || (b1.End != b2.End))
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Needs the worker to have been built with a WhiteSpaceManager, since _wsmanager is
            /// used without a null check.
            /// </summary>
            public IsoModel GenerateAnnotationLayoutBySA(IsoModel isomodel)
            {
                _wsmanager.Model = isomodel;
                return _wsmanager.GenerateAnnotationLayout();
            }

            /// <summary>
            /// The manager's CombinedSeverity and AnnotationsPlaced are copied to this worker
            /// before the manager is terminated. Each collection is cleared and then set to null;
            /// the null checks let this run again after an earlier call.
            /// </summary>
            private void TerminateWorkSpace()
            {
                if (_wsmanager != null)
                {
                    CombinedSeverity = _wsmanager.CombinedSeverity;
                    AnnotationsPlaced = _wsmanager.AnnotationsPlaced;
                    _wsmanager.Terminate();
                }
                _wsmanager = null;

                if (_annoDict != null) 
                    _annoDict.Clear();
                _annoDict = null;
                if (_annoBasePtOverrides != null)
                    _annoBasePtOverrides.Clear();
                _annoBasePtOverrides = null;
                if (_processedgroup != null) 
                    _processedgroup.Clear();
                _processedgroup = null;
                if (_processedElevations != null) 
                    _processedElevations.Clear();
                _processedElevations = null;
            }

            /// <summary>
            /// Builds an independent worker for trying another layout. Settings are copied and the
            /// manager is deep-cloned, and the clone's model is taken from the cloned manager.
            /// Every stored component is then looked up again in that cloned model, and entries
            /// that cannot be found are dropped. This needs a worker that has a manager and has
            /// passed InitializeWorkSpace, since those fields are used without null checks.
            /// </summary>
            public AnnotationGeneratorWorker DeepClone()
            {
                // Passing false for bUseWSM avoids building a manager that would be replaced at
                // once by the clone below.
                var ret = new AnnotationGeneratorWorker(this.Controller, false, false);
                ret.m_bUseSASearch = this.m_bUseSASearch;
                ret._flatten = this._flatten;
                ret._isMetric = this._isMetric;
                ret._unitsstyle = this._unitsstyle;
                ret._east = this._east;
                ret._west = this._west;
                ret._north = this._north;
                ret._south = this._south;
                ret._elevPos = this._elevPos;
                ret._elevNeg = this._elevNeg;
                ret._pointdelim = this._pointdelim;
                ret._leaderMin = this._leaderMin;
                ret._defaults = this._defaults;
                ret._defaultText = this._defaultText;
                ret._wsmanager = this._wsmanager.DeepClone(false);
                ret._isoModel = ret._wsmanager.Model;

                ret._annoDict = new Dictionary<IsoComponent, List<IsoComponent>>();
                foreach (var pair in this._annoDict)
                {
                    // An annotation entry is kept only if its key component exists in the cloned
                    // model; linked components not found there are left out of the list.
                    var key = ret._isoModel.FindComponentById(pair.Key.Id);
                    if (key != null)
                    {
                        var searchList = new List<IsoComponent>();
                        foreach (var connectedComp in pair.Value)
                        {
                            var tempKey = ret._isoModel.FindComponentById(connectedComp.Id);
                            if (tempKey != null)
                                searchList.Add(tempKey);
                        }
                        ret._annoDict[key] = searchList;
                    }
                }

                ret._annoBasePtOverrides = new Dictionary<long, Point3d>();
                // Point3d is a value type, so each override point is copied and not shared with
                // the source.
                foreach (var pair in this._annoBasePtOverrides)
                {
                    ret._annoBasePtOverrides[pair.Key] = pair.Value;
                }

                ret._processedgroup = new List<IsoComponent>();
                foreach (var entry in this._processedgroup)
                {
                    var resent = ret._isoModel.FindComponentById(entry.Id);
                    if (resent != null)
                        ret._processedgroup.Add(resent);
                }

                ret._processedElevations = new Dictionary<double, List<IsoComponent>>();
                foreach (var pair in this._processedElevations)
                {
                    var resList = new List<IsoComponent>();

                    foreach (var item in pair.Value)
                    {
                        if (item == null)
                            continue;

                        IsoComponent resFindItem = null;
                        // Branch entries are found in the cloned model by start and end, and all
                        // other entries are found by Id.
                        if(item.Representation is  Branch)
                        {
                            foreach (var clonedItem in ret._wsmanager.Model.Find(RelationType.BranchToComponent))
                            {
                                var clonedBranch = clonedItem.Representation as Branch;
                                if (clonedBranch.Start == item.Representation.Start &&
                                   clonedBranch.End == item.Representation.End)
                                {
                                    resFindItem = clonedItem;
                                    break;
                                }
                            }
                        }
                        else
                            resFindItem = ret._isoModel.FindComponentById(item.Id);
                        if (resFindItem != null)
                            resList.Add(resFindItem);
                    }
                    ret._processedElevations[pair.Key] = resList;
                }
                return ret;
            }

            /// <summary>
            /// Checks one annotation style and builds an AnnoStyle from it. A style with a block
            /// must define every attribute tag in tags; a style without a block must name a text
            /// style found in the symbol library. Leader problems only log a warning and leave the
            /// leader style empty, so the style can still pass. The result comes from
            /// AnnoStyle.IsValid, and style is always set, even when false is returned.
            /// </summary>
            private bool EvaluateStyle(IsoAnnotationConfig config,
                                       IsoAnnoStyle annostyle,
                                       string leaderStyle,
                                       List<string> tags,
                                       out AnnoStyle style)
            {
                if (annostyle == null || config == null || tags == null)
                    throw new ArgumentNullException();
                style = new AnnoStyle();
                var symService = Controller.Symbol;
                ObjectId textstyleId = ObjectId.Null;
                string blockname = annostyle.BlockName;
                string textstyle = String.Empty;
                string leaderlinestyle = String.Empty;
                string stylename = annostyle.Name;
                if (string.IsNullOrEmpty(stylename))
                {
                    _log.MessageFormat(LogLevel.Warning,
                                       @"Invalid style - Name must be specified");
                    return false;
                }

                if (!string.IsNullOrEmpty(blockname))
                {
                    if (!symService.HasAttributeDefinitions(blockname, tags))
                    {
                        _log.MessageFormat(LogLevel.Warning,
                                           @"Invalid Style: '{0}' - Invalid block and attributes in Block '{1}'",
                                           stylename, blockname);
                        return false;
                    }
                }
                else
                {
                    string ts = annostyle.TextStyle;
                    if (string.IsNullOrEmpty(ts))
                    {
                        _log.MessageFormat(LogLevel.Warning,
                                           @"Invalid style '{0}' applied to scheme - Missing text style",
                                           stylename);
                        return false;
                    }
                    textstyleId = symService.FindTextStyle(ts);
                    if (!textstyleId.IsValid)
                    {
                        _log.MessageFormat(LogLevel.Warning,
                                           @"Invalid Style: '{0}' - Text style '{1}' not in symbol library",
                                           stylename, ts);
                        return false;
                    }
                    textstyle = ts;
                }

                if (!string.IsNullOrEmpty(leaderStyle))
                {
                    IsoAnnoLeaderStyle leader = config.GetAnnotationLeaderStyle(leaderStyle);
                    if (leader == null || string.IsNullOrEmpty(leader.MLeaderStyle))
                    {
                        _log.MessageFormat(LogLevel.Warning,
                                           @"Style: '{0}' - No leader lines will be generated",
                                           stylename);
                    }
                    else if (leader.LeaderUsage == LeaderUsage.Disabled)
                    {
                        _log.MessageFormat(LogLevel.Warning,
                                           @"Style: '{0}' - Leader Line Disabled",
                                           stylename);
                    }
                    else
                    {
                        // textstyleId is reused here to hold the multileader style lookup; the
                        // text style id is not needed after the block or text check.
                        textstyleId = symService.FindMLeaderStyle(leader.MLeaderStyle);
                        if (!textstyleId.IsValid)
                        {
                            _log.MessageFormat(LogLevel.Warning,
                                               @"Scheme: '{0}' - No leader lines will be generated",
                                               stylename);
                        }
                        else
                        {
                            leaderlinestyle = leader.MLeaderStyle;
                        }
                    }
                }
                else
                {
                    _log.MessageFormat(LogLevel.Warning,
                                       @"Scheme: '{0}' - Missing leader style no leader lines will be generated",
                                       stylename);
                }

                style = new AnnoStyle(annostyle.Name, textstyle, leaderlinestyle,
                                      blockname);
                return style.IsValid();
            }

            /// <summary>
            /// Checks a map scheme: it needs an existing style with a block name, no scale
            /// resizing, a non-empty field map, and valid formats and tags for each entry. Each tag
            /// is appended to the caller's tags list, so on an early failure the list is left
            /// partly filled.
            /// </summary>
            private bool EvaluateMapScheme(IsoMapAnnoScheme s,
                                           IsoAnnotationConfig config,
                                           List<string> tags)
            {
                if (s == null || config == null || tags == null)
                    throw new ArgumentNullException();
                string name = s.Name;
                if (string.IsNullOrEmpty(name))
                    throw new ArgumentNullException();
                IsoAnnoStyle style = config.GetAnnotationStyle(s.AnnotationStyle);
                if (style == null)
                {
                    _log.MessageFormat(
                        LogLevel.Warning,
                        @"Invalid Scheme: {0}, Style needs to be specified", name);
                    return false;
                }
                if (s.FieldMap.Count <= 0)
                {
                    _log.MessageFormat(LogLevel.Warning,
                                       @"Invalid scheme: {0}, Missing FieldMap",
                                       name);
                    return false;
                }
                string stylename = style.Name;
                if (string.IsNullOrEmpty(style.BlockName))
                {
                    _log.MessageFormat(
                        LogLevel.Warning, @"Invalid scheme: {0}, " +
                                          "block name missing in " +
                                          "style: {1} ", name, stylename);
                    return false;
                }
                if (style.ResizeBlock == ResizeBlock.Scale)
                {
                    _log.MessageFormat(LogLevel.Warning,
                                       @"Invalid style: {0}, " +
                                       @"scale resize cannot be " +
                                       @"performed for map scheme: {1}",
                                       stylename, name);
                    return false;
                }
                foreach (var item in s.FieldMap)
                {
                    MatchCollection matches = null;
                    if (item.Fields.Count < 0)
                    {
                        _log.MessageFormat(LogLevel.Warning,
                                           @"Invalid scheme: {0}, Missing fields in field map",
                                           name);
                        return false;
                    }
                    // EvaluateFormat gets the number of fields in this entry so the format can be
                    // checked against it.
                    if (!EvaluateFormat(item.Format, item.Fields.Count, out matches))
                    {
                        _log.MessageFormat(LogLevel.Warning,
                                           @"Invalid scheme: {0} invalid format string",
                                           name);
                        return false;
                    }
                    if (string.IsNullOrEmpty(item.Tag))
                    {
                        _log.MessageFormat(LogLevel.Warning,
                                           @"Invalid scheme: {0}, Missing tag for field",
                                           name);
                        return false;
                    }
                    tags.Add(item.Tag);
                }
                // Tags are compared ignoring case: tags "SIZE" and "size" give one distinct tag
                // for two field map entries, so the scheme is rejected.
                if (tags.Distinct(StringComparer.InvariantCultureIgnoreCase).Count() < s.FieldMap.Count())
                {
                    _log.MessageFormat(LogLevel.Warning,
                                       @"Invalid scheme: {0}, Duplicate tags in field map",
                                       name);
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Each format must name one of the scheme's components (ignoring case) and must pass
            /// EvaluateFormat with one field. A matched component is removed from the working list,
            /// so a second format for the same component fails. Components left without a format
            /// also fail the check: components Size and Spec with only a Size format leave Spec,
            /// and the result is false.
            /// </summary>
            private bool EvaluateAnnoFormats(string name,
                                             Collection<string> components,
                                             Collection<IsoAnnoFormat> formats)
            {
                List<string> list = components.ToList();
                MatchCollection matches = null;
                foreach (var item in formats)
                {
                    string component = list.FirstOrDefault(
                        n => String.Compare(n, item.Component,
                                            StringComparison.OrdinalIgnoreCase) == 0);
                    if (string.IsNullOrEmpty(component))
                    {
                        _log.MessageFormat(LogLevel.Warning,
                                           @"Invalid scheme: {0}, " +
                                           @"invalid component in format",
                                           name);
                        return false;
                    }
                    if (!EvaluateFormat(item.Format, 1, out matches))
                    {
                        _log.MessageFormat(LogLevel.Warning,
                                           @"Invalid scheme: {0} " +
                                           @"invalid format string",
                                           name);
                        return false;
                    }
                    list.Remove(component);
                }
                if (list.Count != 0)
                {
                    _log.MessageFormat(LogLevel.Warning,
                                       @"Invalid scheme: {0} ",
                                       name);
                    return false;
                }
                return true;
            }
        }
    }
}
