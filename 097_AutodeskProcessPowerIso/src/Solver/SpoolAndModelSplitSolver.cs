/*
 * Prepares an iso model for output by splitting it either into spools or into sub models at its
 * break points, and returns the resulting models. Before splitting, it stores a deep clone of the
 * model in XMLFileMapUtil, clears stored split point infos, sets the minimum split ratio, marks
 * continuation connections and optionally identifies spools. With spool splitting, each sub model
 * is cleaned of leftover welds and rerun through the data, symbol, theme and intersection solvers.
 * With model splitting, unusable break points are dropped, solvers may be rerun with resizing, and
 * break points are mapped onto representation coordinates before splitting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.IO;
using Autodesk.Isogen.FileBase;
using System.Reflection;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Properties;

namespace Autodesk.ProcessPower.Iso.Solver
{
    public class SpoolAndModelSplitSolver : IsoModelCacheFilter
    {
        /// <summary>
        /// Turns IdentifySpools on whenever SpoolSplit is on. This changes the shared controller
        /// settings, so spools are always identified when spool splitting runs.
        /// </summary>
        public SpoolAndModelSplitSolver(Controller controller ) : base (controller)
        {
            controller.Config.Settings.Split.Auto.IdentifySpools = controller.Config.Settings.Split.Auto.SpoolSplit || 
                controller.Config.Settings.Split.Auto.IdentifySpools;
        }

        public override IEnumerable<IsoModel> ProcessIsoModel(IsoModel isomodel)
        {
            using (IsoTrace tr = new IsoTrace(base.Controller, MethodInfo.GetCurrentMethod()))
            {
                if (null == isomodel)
                {
                    throw new ArgumentNullException();
                }

                //clone a model to get split info and keep original model not changed.
                //split info which is stored into original model will be cloned into new sub models while spliting original model.
                XMLFileMapUtil.Model = isomodel.DeepClone();
                // Split point infos from an earlier run are cleared so that only those produced
                // for this model remain.
                XMLFileMapUtil.CleanSplitPointInfos();
                // NoSplitRatio from the system settings becomes the lower limit used by SplitRatio
                // during splitting.
                SplitRatio.MinValue = isomodel.Controller.Config.Settings.System.NoSplitRatio;
                // Continuation split marks are created before spool identification and splitting,
                // so both see the model with those marks and without the removed continuation
                // components.
                ProcessContinuationComponents(isomodel);

                IsoSplitConfig splitConfig = base.Controller.Config.Settings.Split;
                // A false result only means identification ran and found no spools. It is logged
                // as a warning and processing still continues.
                if (!IdentifySpools(isomodel, splitConfig))
                {
                    _log.MessageFormat(LogLevel.Warning, "Failed to identify spools in model.");
                }

                if (splitConfig.Auto.SpoolSplit)
                {
                    // When the spool number comes from a model property, sub models are grouped by
                    // spool name; otherwise they are cut at spool boundaries.
                    IEnumerable<IsoModel> subIsoModels = splitConfig.Spool.SpoolNameFormat.SpoolNumber.UseModelPropertyAsSpoolNumber ? IsoModelSplitter.SplitOnSpoolBySpoolName(isomodel) : IsoModelSplitter.SplitOnSpoolBoundaries(isomodel);

                    if (subIsoModels != null)
                    {
                        List<IsoModel> subModels = new List<IsoModel>();

                        // Each spool sub model goes through the solvers without resizing, so the
                        // intersection solver runs instead of the resize solver.
                        foreach (IsoModel model in subIsoModels)
                        {
                            // splitting might leave welds behind, remove these welds now
                            SplitterBase.ProcessWelds(model);

                            // The solvers are run again on each sub model, so the data for the
                            // symbol solver processing is available after splitting.
                            IsoModel subModel = RunSolvers(model, false);

                            subModels.Add(subModel);  //Spool splitting
                        }

                        return subModels;
                    }
                    else
                    {
                        // When the splitter returns null, the whole model is handled as a single
                        // spool. It gets its own generated file and drawing names before the
                        // solvers run.
                        isomodel.FileName = Util.GenerateFileName(isomodel);
                        isomodel.DrawingName = Util.GenerateDrawingName(isomodel);
                        IsoModel subModel = RunSolvers(isomodel, false);

                        return new IsoModel[] { subModel };
                    }
                }
                else
                {
                    if (NeedModelSplit(isomodel))
                    {
                        // A null result from OnModelSplit falls back to the unsplit model, so the
                        // welds and names below are always processed for at least one model.
                        IEnumerable<IsoModel> subModels = OnModelSplit(isomodel) ?? new IsoModel[] { isomodel };

                        foreach (IsoModel model in subModels)
                        {
                            // splitting might leave welds behind, remove these welds now
                            SplitterBase.ProcessWelds(model);
                        }

                        // File and drawing names of the sub models are reset from the original
                        // model after the welds are removed.
                        SplitModelsLinkSolver.ResetFileAndDrawingNames(isomodel, subModels);

                        return subModels;
                    }
                    else
                    {
                        // Without a configured model split, the model is returned as it is and no
                        // solvers are rerun.
                        return new IsoModel[] { isomodel };
                    }
                }
            }
           
        }

        /// <summary>
        /// Creates a split mark wherever an EndConnection component is linked by a Line relation to
        /// a non-EndConnection continuation component. Continuation components not linked this way
        /// then lose the attribute or are removed from the graph.
        /// </summary>
        private void ProcessContinuationComponents(IsoModel isomodel)
        {
            if (null == isomodel)
                throw new ArgumentNullException();

            List<IsoComponent> closureComponents = isomodel.Components.Where(isoc => isoc.Model is EndConnection).ToList();
            BasicIsoModelSplitter toolSplit = new BasicIsoModelSplitter(isomodel.Controller);

            foreach (IsoComponent comp in closureComponents)
            {
                List<Connection<IsoComponent>> connections = isomodel.FindRelations(RelationType.Line, comp).OfType<Connection<IsoComponent>>().ToList();

                foreach (Connection<IsoComponent> conn in connections)
                {
                    // Takes the far end of the connection, whichever way round the relation is
                    // stored.
                    IsoComponent source = (comp == conn.Source) ? conn.Target : conn.Source;

                    if(!(source.Model is EndConnection) && BasicIsoModelSplitter.IsContinuationComponent(source.Model))
                    {
                        toolSplit.CreateSplitMark(isomodel, comp, isomodel, conn, true, true);
                    }
                }
            }

            // Remove the continuation attribute for data if it is only on a component and not connections on it.

            List<IsoComponent> toRemove = new List<IsoComponent>();

            foreach (IsoComponent comp in isomodel.Components)
            {
                // Only continuation components whose model is not an EndConnection instance are
                // considered. Those whose class name still reads EndConnection keep their place
                // but lose the attribute, and all others are dropped.
                if (!(comp.Model is EndConnection) && BasicIsoModelSplitter.IsContinuationComponent(comp.Model))
                {
                    if (comp.Model.ClassName == typeof(EndConnection).Name)
                    {
                        BasicIsoModelSplitter.ClearContinuationAttribute(comp.Model);
                        BasicIsoModelSplitter.ClearContinuationAttribute(comp.Representation);
                    }
                    else
                    {
                        toRemove.Add(comp);
                    }
                }
            }

            // Removal happens after the scan, so the component graph is not changed while its
            // components are being enumerated.
            foreach (IsoComponent comp in toRemove)
            {
                isomodel.ComponentGraph.RemoveVertex(comp);
            }

        }

        /// <summary>
        /// Returns true whenever identification is skipped: when it is disabled, when there is no
        /// spool number config, or when its name is empty. It returns false only when SpoolSplitter
        /// finds no spools.
        /// </summary>
        private bool IdentifySpools(IsoModel isomodel, IsoSplitConfig config)
        {
            if (!config.Auto.IdentifySpools)
                return true;

            // always reset the flag to false, to avoid to avoid turing the flag turning back to true
            // again in the event there is no spool # he in the drawing
            config.Auto.IdentifySpools = false;

            IsoSpoolNumberConfig spoolNumberConfig = config.Spool.SpoolNameFormat.SpoolNumber;

            if (null == spoolNumberConfig)
                return true;

            string ixCode = spoolNumberConfig.Name;

            if(string.IsNullOrEmpty(ixCode))
                return true;

            SpoolSplitter splitter = new SpoolSplitter(isomodel.Controller);
            splitter.LogMessages = true;

            Spools spools = splitter.IdentifySpools(isomodel, config, false);

            // The shared flag records the outcome, so a later run with the same settings skips
            // identification if this run found no spools.
            config.Auto.IdentifySpools = (null != spools);

            return config.Auto.IdentifySpools;
        }

        /// <summary>
        /// Maps each model break point onto representation coordinates. At a component end point
        /// without a dynamic connection point, the matching representation end point is used.
        /// Otherwise the point is projected onto a component's line segment. Points with no match
        /// are dropped, so the result can be shorter than the input. Each kept pair of old and new
        /// points is added to BasicIsoModelSplitter.BreakPointPairs.
        /// </summary>
        private IEnumerable<Point3d> UpdateBreakPoints(IsoModel model, IEnumerable<Point3d> bps)
        {
            if (null == model || null==bps)
            {
                throw new ArgumentNullException();
            }

            // there is no change in breakPoints, but the tie-in point calculated by the component's IsoPoints that needs to be updated.

            List<Point3d> updatedBreakPoints = new List<Point3d>();

            foreach (Point3d bp in bps)
            {
                IsoComponent isoComponent = model.Components.FirstOrDefault(c => c.Model.GetEndPoints().Any(pt => pt.Value.IsEqualTo(bp) && !c.Model.DynamicConnectionPoints.Any(dcp => dcp.Point.IsEqualTo(bp)))); 

                // The default point is always replaced in both branches before it is added.
                Point3d newTiePoint = new Point3d();

                if (null != isoComponent)
                {
                    IEnumerable<EndPointType> endPointTypes = Util.GetEndPointType(isoComponent.Model, bp);

                    if (null == endPointTypes || endPointTypes.Count()==0)
                        continue;

                    // Only the first end point type found at the break point is used. For example,
                    // a break point at a model end point of type E maps to the representation end
                    // point of type E.
                    newTiePoint = isoComponent.Representation.GetEndPoints()[endPointTypes.First()];
                }
                else
                {
                    isoComponent = model.Components.FirstOrDefault(c => BasicIsoModelSplitter.IsPointOnLineSegment(c.Model, bp));

                    if (null == isoComponent)
                        continue;

                    Point3d? ptCalculated = BasicIsoModelSplitter.GetPointOnLineSegment(isoComponent.Model, bp, isoComponent.Representation);

                    if (!ptCalculated.HasValue || ptCalculated.HasValue == false)
                        continue;

                    newTiePoint = ptCalculated.Value;
                }

                updatedBreakPoints.Add(newTiePoint);
                BasicIsoModelSplitter.BreakPointPairs.Add(new Point3d[] { bp, newTiePoint });
            }

            return updatedBreakPoints;
        }

        /// <summary>
        /// True only when model splitting is enabled and the method is Auto or UserAIntrant.
        /// </summary>
        bool NeedModelSplit(IsoModel model)
        {
            ModelSplitConfig splitConfig = model.Controller.Config.Settings.Split.Model;
            return splitConfig.Split && (splitConfig.ModelSplitMethod == ModelSplitMethod.Auto || splitConfig.ModelSplitMethod == ModelSplitMethod.UserAIntrant);
        }

        /// <summary>
        /// Returns the sub models from the splitter, which may be null or hold only one model. The
        /// caller handles both cases.
        /// </summary>
        private IEnumerable<IsoModel> OnModelSplit(IsoModel model)
        {
            if (null == model)
                throw new ArgumentNullException();

            List<Point3d> BreakPoitsToRemove = new List<Point3d>();

            // Terminal breakpoint means that end connection should break and should not have any other connection/group point
            IEnumerable<IsoComponent> terminalCompoenents = model.Components.Where(component => Util.IsEndConnection(component.Model));

            #region 3A BP EndConnection graphic blocks are Broken
            // A break point is dropped when it lies on the center point of an end connection
            // component, or in the middle of a pulled pipe.
            foreach (Point3d pt in model.BreakPoints)
            {
                bool shouldRemoveBP = false;

                foreach (IsoComponent terminalcomponent in terminalCompoenents)
                {
                    PipeRunComponent prc = terminalcomponent[ModelType.Model] as PipeRunComponent;

                    if (prc.CenterPoint == pt)
                    {
                        shouldRemoveBP = true;
                        break;
                    }
                }

                if (!shouldRemoveBP)
                {
                    // Only the first component whose line segment contains the point is checked
                    // for being a pulled pipe.
                    IsoComponent componentBeingBrokenFromMiddle= model.Components.FirstOrDefault(c => BasicIsoModelSplitter.IsPointOnLineSegment(c.Model, pt));

                    // if the breakpoint falls on a Pulled Pipe than that breakpoint should be removed too
                    if (null != componentBeingBrokenFromMiddle && Util.IsPulledPipe(componentBeingBrokenFromMiddle .Model))
                        shouldRemoveBP = true;
                }

                if (shouldRemoveBP)
                {
                    BreakPoitsToRemove.Add(pt);
                }
            }
            #endregion 3A

            // Removal is done after the scan because model.BreakPoints is being enumerated above.
            if (BreakPoitsToRemove.Count() > 0)
            {
                foreach (Point3d pt in BreakPoitsToRemove)
                {
                    model.BreakPoints.Remove(pt);
                }
            }

            if (model.BreakPoints.Count() > 0)
            {
                // Solvers are rerun with resizing only when break points remain and the model has
                // no loop.
                if (!SplitUtilities.HasLoop(model))
                {
                    model = RunSolvers(model, true);
                }
            }

            IsoModelSplitter modelSplitter = new IsoModelSplitter(base.Controller);

            // The mapping runs after the solvers, so it uses the representation produced by the
            // rerun.
            IEnumerable<Point3d> breakpoints = UpdateBreakPoints(model, model.BreakPoints);
            bool successOfSplit = true;

            var removedRefDimensions = new List<IsoComponent>();
            // Reference dimensions that would form loops are taken out before the split and put
            // back into the sub models afterwards.
            Util.BreakLoopOfRefDim(model, removedRefDimensions);
            var subModels = modelSplitter.ModelBasedSplit(model, breakpoints, ref successOfSplit);
            Util.RestoreRemovedRefDim(subModels, removedRefDimensions);

            // Only a result with more than one sub model counts as a split. With at most one sub
            // model, the message depends on the flag that the splitter reports.
            if (null != subModels && subModels.Count() > 1)
            {
                foreach (var subModel in subModels)
                {
                    subModel.IsSplitModel = true;
                }
                _log.MessageFormat(LogLevel.Info, Resources.ModelSplitDoneInfo, subModels.Count());
            }
            else if (successOfSplit)
            {
                _log.Message(LogLevel.DetailedInfo, Resources.ModelSplitFailedError);
            }
            else
            {
                _log.Message(LogLevel.Info, Resources.ModelSplitNotDoneInfo);
            }


            return subModels;
        }

        /// <summary>
        /// Runs the data, symbol and theme solvers in that order. Then it runs either a single
        /// resize attempt or the intersection solver. Each solver is initialised before use and
        /// terminated at the end.
        /// </summary>
        private IsoModel RunSolvers(IsoModel model, bool bResize)
        {
            ConfigThemeSolver configThemeSolver = new ConfigThemeSolver(Controller);
            configThemeSolver.Init();

            DataSolver dataSolver = new DataSolver(base.Controller);
            dataSolver.Init();

            SymbolSolver symbolSolver = new SymbolSolver(base.Controller);
            symbolSolver.Init();

            // set to false, if to true, for the second call, when the 
            // nearby-components are already identified, the
            // spool # and spool names are assigned twice.
            dataSolver.AssignSpoolNumbers = false;
            // Continuous indexing is switched off only for the data solver pass, and any returned
            // settings are restored straight after.
            var dictLimitIndexing = DrawAreaUtils.TurnOffContinuousIndexing(dataSolver.Controller.Config.Settings);
            IsoModel subModel = dataSolver.ProcessIsoModel(model);
            // The flag is set back to true so that later users of this solver instance get the
            // default behaviour.
            dataSolver.AssignSpoolNumbers = true;
            if (dictLimitIndexing != null)
                DrawAreaUtils.ResetContinuousIndexing(dataSolver.Controller.Config.Settings, dictLimitIndexing);

            subModel = symbolSolver.ProcessIsoModel(subModel);
            subModel = configThemeSolver.ProcessIsoModel(subModel);

            if (bResize)
            {
                ResizeSolver resizeSolver = new ResizeSolver(Controller);
                resizeSolver.Init();
                // The resize pass makes one attempt, keeps exclusions when it fails, and stops
                // once a split is needed.
                resizeSolver.NumberOfResizeAttemps = 1;
                resizeSolver.NoExclusionsIfFailed = false;
                resizeSolver.StopOnSplitNeed = true;
                subModel = resizeSolver.ProcessIsoModel(subModel);
                resizeSolver.Terminate();
            }
            else
            {
                IntersectionSolver intersectionSolver = new IntersectionSolver(Controller);
                intersectionSolver.Init();
                subModel = intersectionSolver.ProcessIsoModel(subModel);
                intersectionSolver.Terminate();
            }

            dataSolver.Terminate();
            configThemeSolver.Terminate();
            symbolSolver.Terminate();

            return subModel;
        }
    }
}
