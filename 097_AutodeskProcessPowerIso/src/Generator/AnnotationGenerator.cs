/*
 * Places annotations on an iso model. A worker first builds an initial layout. Deep clones of that
 * worker then try combinations of a branch ordering and a set of component filters. The clone with
 * the lowest combined severity is kept, and its statistics are copied into the public properties.
 * ProcessIsoModel runs these steps in a fixed order: initial layout, the trial search, an optional
 * GenerateAnnotationLayoutBySA pass on the best result, then Terminate on the best worker and the
 * base worker. The search stops when the layout is good enough, when the time limit passes, or
 * when the depth setting allows no further pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.GraphUtilities;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Support;
using Autodesk.ProcessPower.Iso.Support.Data;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Iso.Generator
{
	public partial class AnnotationGenerator : IsoModelFilter
	{
		/// <summary>
		/// Overwritten from the configuration at the start of every ProcessIsoModel call, so the
		/// initial false value only holds before the first call.
		/// </summary>
		private bool m_bUseSASearch = false;
		private bool m_bUseWM = true;
		/// <summary>
		/// Chains to the two-argument constructor with bUseWM set to true, then sets the same
		/// target and suppression defaults again.
		/// </summary>
		public AnnotationGenerator(Controller controller)
			: this(controller, true)
		{
			MaxTargetSeverity = Int32.MaxValue;
			// 10000000000.0 acts as the "not set" value. GenerateAnnotationLayer compares against
			// exactly this number to decide whether a mean target applies.
			MaxTargetMeanSeverity = 10000000000.0;
			SupressOptimization = false;
		}

		public AnnotationGenerator(Controller controller, bool bUseWM)
			: base(controller)
		{
			m_bUseWM = bUseWM;
			BranchStats = new List<WSBranchStats>();
			AnnotationBranchStats = new List<WSBranchStats>();
			DimBranchStats = new List<WSBranchStats>();
			MaxTargetSeverity = Int32.MaxValue;
			MaxTargetMeanSeverity = 10000000000.0;
			SupressOptimization = false;
		}

		public override void Init()
		{
			base.Init();
		}

		public override void Terminate()
		{
			base.Terminate();
		}

		/// <summary>
		/// Stored as ten times the per-annotation mean plus the per-dimension mean, truncated to
		/// int. For example, a combined mean of 2.35 is stored as 23.
		/// </summary>
		public int MeanSeverity { get; internal set; }
		public int Severity { get; internal set; }
		/// <summary>
		/// Int32.MaxValue means no total target. GenerateAnnotationLayer overwrites this value when
		/// only MaxTargetMeanSeverity was given.
		/// </summary>
		public int MaxTargetSeverity { get; set; }
		public double MaxTargetMeanSeverity { get; set; }
		public List<WSBranchStats> BranchStats { get; private set; }
		public List<WSBranchStats> AnnotationBranchStats { get; private set; }

		public List<WSBranchStats> DimBranchStats { get; private set; }
		public bool SupressOptimization { get; set; }
		public bool IsInitializeModel { get; set; }
		public bool UseShallowDimensionInit
		{
			get
			{
				return _useShallowDimensionInit;
			}
			set
			{
				_useShallowDimensionInit = value;
			}
		}

		private bool _useShallowDimensionInit = false;
		public override IsoModel ProcessIsoModel(IsoModel isoModel)
		{
			return ProcessIsoModel(isoModel, null);
		}

		/// <summary>
		/// Each entry pairs a label with an ordered list of predicates over components. The list is
		/// handed unchanged to worker.GenerateAnnotationLayout. In the first set, a non-annotation
		/// component matches only the second predicate. In the third set, it matches only the
		/// first.
		/// </summary>
		private List<Tuple<string, List<Func<IsoComponent, bool>>>> GetFilterTypes()
		{
			var filters = new List<Tuple<string, List<Func<IsoComponent, bool>>>>()
			{
				new Tuple<string, List<Func<IsoComponent, bool>>>("EndConnection,LineNumber,EverythingElse", new List<Func<IsoComponent, bool>>()
				{
					(a) => ((a.Representation as Annotation)?.Scheme is IsoAnnoEndConnectionScheme),
					(a) => !(a.Representation is Annotation) || ((a.Representation as Annotation)?.Scheme is IsoLineAnnoScheme),
					(a) => (a.Representation is Annotation) && !((a.Representation as Annotation)?.Scheme is IsoLineAnnoScheme) && !((a.Representation as Annotation)?.Scheme is IsoAnnoEndConnectionScheme)
				}),

				new Tuple<string, List<Func<IsoComponent, bool>>>("No filters", new List<Func<IsoComponent, bool>>()
				{
					(a) => (true)
				}),

				new Tuple<string, List<Func<IsoComponent, bool>>>("End Connection, EverythingElse", new List<Func<IsoComponent, bool>>()
				{
					(a) => !(a.Representation is Annotation) || ((a.Representation as Annotation)?.Scheme is IsoAnnoEndConnectionScheme),
					(a) => (a.Representation is Annotation) && !((a.Representation as Annotation)?.Scheme is IsoAnnoEndConnectionScheme)

				}),

				new Tuple<string, List<Func<IsoComponent, bool>>>("Blocks/Grouping, End Connection, EverythingElse", new List<Func<IsoComponent, bool>>()
				{
					(a) => {
						// In this set a non-annotation component matches both the first and second
						// predicates. A grouping scheme or an AnnotationBlock matches only the
						// first. A plain end-connection annotation matches only the second, and
						// every other annotation matches only the third.
						Annotation cur = (a.Representation as Annotation);
						if (cur == null)
						{
							return true;
						}

						if (cur.Scheme.Grouping)
						{
							return true;
						}

						if (cur is AnnotationBlock)
						{
							return true;
						}

						return false;
					},
					(a) => {
						Annotation cur = (a.Representation as Annotation);

						if (cur == null)
						{
							return true;
						}

						if (cur.Scheme.Grouping)
						{
							return false;
						}

						if (cur is AnnotationBlock)
						{
							return false;
						}

						return cur.Scheme is IsoAnnoEndConnectionScheme;
					},
					(a) => {
						Annotation cur = (a.Representation as Annotation);

						if (cur == null)
						{
							return false;
						}

						if (cur.Scheme.Grouping)
						{
							return false;
						}

						if (cur is AnnotationBlock)
						{
							return false;
						}

						if (cur.Scheme is IsoAnnoEndConnectionScheme)
						{
							return false;
						}

						return true;
					},
				}),
			};
			return filters;
		}

		/// <summary>
		/// Each function returns a label and the branches that own at least one component. Each is
		/// called once on the base worker's model, for the history check, and again on every
		/// clone's model, so the listed components belong to the model being laid out.
		/// </summary>
		private List<Func<IsoModel, Tuple<string, List<IsoComponent>>>> GetBranchOrder()
		{
			var ret = new List<Func<IsoModel, Tuple<string, List<IsoComponent>>>>()
			{
				(IsoModel a) =>
				{
					//lots of empty branches  grouping everything...
					//pick all populated branches...
					var branches = new List<IsoComponent>(a.Find(RelationType.OWNS_BRANCH).Where(b => (b.Representation as Branch).Components.Count > 0));
					return new Tuple<string, List<IsoComponent>>("Default branch order", branches);
				},

				(IsoModel a) =>
				{
					//lots of empty branches  grouping everything...
					//pick all populated branches...
					var branches = new List<IsoComponent>(a.Find(RelationType.OWNS_BRANCH).Where(b => (b.Representation as Branch).Components.Count > 0));
					// Sorts ascending by Count. For example, branches with counts 5 and 2 end up
					// ordered 2, 5. The next ordering reverses this.
					branches.Sort((d, e) => { return (d.Representation as Branch).Count - (e.Representation as Branch).Count; });
					return new Tuple<string, List<IsoComponent>>("Starting from least populated", branches);
				},

				(IsoModel a) =>
				{
					//lots of empty branches  grouping everything...
					//pick all populated branches...
					var branches = new List<IsoComponent>(a.Find(RelationType.OWNS_BRANCH).Where(b => (b.Representation as Branch).Components.Count > 0));
					branches.Sort((d, e) => { return (e.Representation as Branch).Count - (d.Representation as Branch).Count; });
					return new Tuple<string, List<IsoComponent>>("Starting from most populated", branches);
				},

				EndBranchesFirst,
			};

			return ret;
		}

		private void GenerateInitialLayout(AnnotationGeneratorWorker annogen, IsoModel isoModel, WhiteSpaceManager preparedWsm)
		{
			Stopwatch sw = new Stopwatch();
			sw.Start();
			// The workspace and white space are initialised before GenerateInitialLayout, and
			// every later trial clone inherits this state.
			annogen.InitializeWorkSpace(isoModel);
			annogen.InitializeWS(isoModel, new DrawAreaUtils(), preparedWsm, _useShallowDimensionInit);
			annogen.GenerateInitialLayout(isoModel);
			sw.Stop();

			if (Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 2)
			{
				_log.Message(Data.LogLevel.STATUS, string.Format("Initial layout generated in {0}", sw.Elapsed));
			}
	
		}

		/// <summary>
		/// bestModel and bestWorker stay null unless some trial ends with a CombinedSeverity
		/// strictly below the starting budget.
		/// </summary>
		private void GenerateAnnotationLayer(AnnotationGeneratorWorker annogen, IsoModel isoModel, out IsoModel bestModel, out AnnotationGeneratorWorker bestWorker)		
		{
			bestModel = null;
			bestWorker = null;

			//generatorto worker to generate annotation layout
			int bestSeverity = Int32.MaxValue;
			int initialSeverity = -1;
			double meanSeverity = 100000000;
			bool good = false;
			bool aborted = false;

			double pereferedSeverity = Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.DesiredSeverity;
			// Converts the target percentage into a ratio. For example, TargetPercentage 30 gives
			// 0.7, so the search counts as good once bestSeverity drops below 70% of
			// initialSeverity.
			double stopImpoveTresh = 1 - Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.TargetPercentage / 100.0;
			int maxDepth = Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.Depth;

			// When only a mean target is set, the total budget is the mean times the annotation
			// count; for example, 2.5 × 40 gives 100. Otherwise the budget is the total target
			// minus the severity the dimensions already use.
			if (MaxTargetSeverity == Int32.MaxValue && MaxTargetMeanSeverity != 10000000000.0)
			{
				int annoCount = isoModel.Components.Count(a => a.Representation is Annotation);
				MaxTargetSeverity = (int)(MaxTargetMeanSeverity * annoCount);
				bestSeverity = MaxTargetSeverity;
			}
			else
			{
				bestSeverity = MaxTargetSeverity - annogen.DimLayoutSeverity;
			}

			if (MaxTargetSeverity != Int32.MaxValue)
			{
				initialSeverity = bestSeverity;
			}

			// A TimeLimit of zero or less leaves a 24-hour cap.
			TimeSpan timeLimit = new TimeSpan(24, 0, 0);
			if (Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.TimeLimit > 0)
			{
				timeLimit = new TimeSpan(0, 0, Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.TimeLimit);
			}
			List<Tuple<string, List<Func<IsoComponent, bool>>>> filters = GetFilterTypes();
			List<Func<IsoModel, Tuple<string, List<IsoComponent>>>> branchFilters = GetBranchOrder();


			Stopwatch totalStopwatch = new Stopwatch();
			totalStopwatch.Start();
			// Holds orderings already tried. They are compared by branch start and end points,
			// because each ordering function is re-run on a fresh clone.
			List<List<IsoComponent>> history = new List<List<IsoComponent>>();
			// The first pass uses the four orderings from GetBranchOrder. If the result is not
			// good and maxDepth exceeds 2, later passes use HigherSeverityFirst and
			// LowerSeverityFirst. A pass that produces no unvisited ordering, which includes any
			// pass after an abort, empties the list and ends the loop.
			while (branchFilters.Count > 0)
			{
				bool hasBranchOrder = false;
				for (int indB = 0; indB < branchFilters.Count && !good && !aborted; indB++)
				{
					if (branchFilters[indB]==null)
					{
						continue;
					}
					var branchOrder = branchFilters[indB](annogen.Model);
					if (branchOrder == null)
					{
						continue;
					}
					if (BranchOrderVisited(history, branchOrder.Item2))
					{
						continue;
					}
					history.Add(branchOrder.Item2);
					hasBranchOrder = true;
					for (int ind = 0; ind < filters.Count && !good && !aborted; ind++)
					{
						var filter = filters[ind];

						// Trials run on a deep clone so that annogen keeps the initial layout for
						// every later combination.
						AnnotationGeneratorWorker worker = annogen.DeepClone();
						Tuple<string, List<IsoComponent>> branchOrderTest = branchFilters[indB](worker.Model);

						try
						{
							// A LayoutTooBadException is swallowed and the clone's
							// CombinedSeverity is compared like any other. If this happens before
							// any trial completes, initialSeverity stays -1.
							worker.GenerateAnnotationLayout(worker.Model, branchOrderTest.Item2, filter.Item2, bestSeverity);
							if (initialSeverity < 0)
							{
								initialSeverity = worker.CombinedSeverity;
							}
						}
						catch (LayoutTooBadException)
						{

						}

						// Only a strictly lower severity is accepted. The previous best model is
						// disposed and its worker terminated, while the new worker is kept for the
						// later GenerateAnnotationLayoutBySA pass.
						if (bestSeverity > worker.CombinedSeverity)
						{
							if (bestModel != null)
							{
								bestModel.Dispose();
								bestModel = null;
							}
							if (bestWorker != null)
							{
								bestWorker.Terminate();
								bestWorker = null;
							}
							bestModel = worker.Model.DeepClone();
							bestWorker = worker;
							bestSeverity = worker.CombinedSeverity;
							AnnotationBranchStats = worker.GetBranchStatistics();
							DimBranchStats = worker.DimBranchStats;
							BranchStats = WSBranchStats.CombinedBranchStats(AnnotationBranchStats, DimBranchStats);

							if (Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 2)
							{
								_log.Message(Data.LogLevel.STATUS, string.Format("Layout accepted."));
							}
							// For example, a CombinedSeverity of 120 over 40 placed annotations
							// gives 3.0. A DimLayoutSeverity of 30 over 10 dimensions adds 3.0, so
							// MeanSeverity becomes 60 and Severity becomes 150.
							meanSeverity = worker.CombinedSeverity / (double)worker.AnnotationsPlaced;
							double dimesionAnnoSeverity = worker.DimPlaced == 0 ? 0 : worker.DimLayoutSeverity / (double)worker.DimPlaced;
							MeanSeverity = (int)((meanSeverity + (SupressOptimization ? 0 : dimesionAnnoSeverity)) * 10);
							Severity = worker.CombinedSeverity + worker.DimLayoutSeverity;
						}
						else
						{
							if (Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 2)
							{
								_log.Message(Data.LogLevel.STATUS, string.Format("Layout rejected."));
							}
							worker.Terminate();
						}

						if (Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 2)
						{
							_log.Message(Data.LogLevel.STATUS, "============================================================================================");
						}

						// The stopwatch is paused while the stop conditions are evaluated and
						// restarted before the next trial.
						totalStopwatch.Stop();

						// Any one of these conditions ends the search. With optimisation disabled
						// or suppressed, the first trial that finishes stops it.
						good = SupressOptimization || meanSeverity < pereferedSeverity || !Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.Enabled ||
									 bestSeverity < initialSeverity * stopImpoveTresh;
						if (!good && totalStopwatch.Elapsed > timeLimit)
						{
							aborted = true;
						}
						totalStopwatch.Start();
					}

				}
				totalStopwatch.Stop();
				// A Depth of 2 or less restricts the search to the first pass.
				if (good || maxDepth <= 2)
				{
					break;
				}
				branchFilters = new List<Func<IsoModel, Tuple<string, List<IsoComponent>>>>();
				if (hasBranchOrder)
				{
					branchFilters.Add(HigherSeverityFirst);
					branchFilters.Add(LowerSeverityFirst);
				}

			}
		}

		public IsoModel ProcessIsoModel(IsoModel isoModel, WhiteSpaceManager preparedWsm)
		{
			//make sure SA is not used if disabled
			m_bUseSASearch = Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.Enabled;
			// The GenerateAnnotationLayoutBySA pass and the worker's optimisation flag need the
			// configuration switch on, with neither SupressOptimization nor IsInitializeModel set.
			bool useOptimizationVal = m_bUseSASearch && !SupressOptimization && !IsInitializeModel;

			AnnotationGeneratorWorker annogen = new AnnotationGeneratorWorker(Controller, m_bUseWM, useOptimizationVal);
			annogen.Init();
					
			GenerateInitialLayout(annogen, isoModel, preparedWsm);

			IsoModel bestModel = null;
			AnnotationGeneratorWorker bestWorker = null;
			GenerateAnnotationLayer(annogen, isoModel, out bestModel, out bestWorker);

			if (bestWorker != null)
			{
				if (useOptimizationVal && bestModel != null)
				{
					// The result of GenerateAnnotationLayoutBySA replaces the model chosen by the
					// trial search.
					bestModel = bestWorker.GenerateAnnotationLayoutBySA(bestModel);
				}

				bestWorker.Terminate();
			}

			annogen.Terminate();
			if (Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 1)
			{
				_log.Message(Data.LogLevel.STATUS, "********************************************************************************************");
				_log.Message(Data.LogLevel.STATUS, string.Format("Annotation placement completed."));
			}

			// Can return null when no trial beat the starting budget.
			return bestModel;
		}

		public const string COORD_POINT = "CO-ORDS";

		public static WhiteSpaceManager PreparedWsm
		{
			get
			{
				if (_preparedWsm != null)
				{
					//don't prepare components as we will have problem trying to prepare deep clone again
					return _preparedWsm.DeepClone(true);
				}
				return null;
			}
			set
			{
				//prepare the components only once here.
				_preparedWsm = value.DeepClone(false);
			}
		}

		/// <summary>
		/// Linear scan: returns true as soon as any stored ordering matches, and false for an empty
		/// history.
		/// </summary>
		private bool BranchOrderVisited(List<List<IsoComponent>> visited, List<IsoComponent> order)
		{
			foreach (var l in visited)
			{
				if (BranchOrderTheSame(l, order))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Two orderings are the same only if they have equal length and the branches at each
		/// position share start and end points. A non-branch entry makes them differ.
		/// </summary>
		private bool BranchOrderTheSame(List<IsoComponent> l1, List<IsoComponent> l2)
		{
			if (l1.Count != l2.Count)
			{
				return false;
			}
			for (int ind = 0; ind < l1.Count; ind++)
			{
				Branch b1 = (l1[ind].Representation as Branch);
				Branch b2 = (l2[ind].Representation as Branch);
				if (b1 == null || b2 == null)
				{
					return false;
				}
				if (!(b1.Start == b2.Start && b1.End == b2.End))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the first branch whose start and end equal the given points, or null if none
		/// match.
		/// </summary>
		private IsoComponent FindBranchByStartEnd(List<IsoComponent> branches, Point3d start, Point3d end)
		{
			foreach (var b in branches)
			{
				Branch cur = b.Representation as Branch;
				if (cur != null && cur.Start == start && cur.End == end)
				{
					return b;
				}
			}
			return null;
		}

		/// <summary>
		/// Branches whose first or last component is an end connection come first. Other branches
		/// are then added once they are related through OWNS_BRANCH to a branch already in the
		/// result. Whatever cannot be reached is appended in its original order.
		/// </summary>
		private Tuple<string, List<IsoComponent>> EndBranchesFirst(IsoModel model)
		{
			var tmp = model.Find(RelationType.OWNS_BRANCH).Where(b => (b.Representation as Branch).Components.Count > 0).ToArray();

			List<IsoComponent> res = new List<IsoComponent>();
			List<IsoComponent> list = new List<IsoComponent>();


			foreach (var t in tmp)
			{
				var branch = t.Representation as Branch;
				if (Util.IsEndConnection((Component)branch.Components.FirstOrDefault()) || Util.IsEndConnection((Component)branch.Components.LastOrDefault()))
				{
					res.Add(t);
				}
				else
				{
					list.Add(t);
				}
			}

			int prevCount = -1;
			// Each pass keeps only the branches that could not be placed. A pass that places none
			// leaves the count unchanged and stops the loop. For example, with end branch A and a
			// list [C, B] where B relates to A and C relates to B, the first pass adds B and the
			// second adds C.
			while (list.Count != 0 && list.Count != prevCount)
			{
				prevCount = list.Count;
				List<IsoComponent> tmpList = new List<IsoComponent>(list);
				list.Clear();
				foreach (var t in tmpList)
				{
					var up = model.FindRelated(RelationType.OWNS_BRANCH, t).ToArray();
					bool notAdded = true;
					foreach (var u in up)
					{
						if (res.Contains(u))
						{
							// Branches added earlier in the same pass count immediately, so one
							// pass can chain through several levels when the list order allows it.
							res.Add(t);
							notAdded = false;
							break;
						}
					}
					if (notAdded)
					{
						list.Add(t);
					}
				}
			}

			foreach (var t in list)
			{
				res.Add(t);
			}


			return new Tuple<string, List<IsoComponent>>("Starting from end connections", res);
		}
	}
}
