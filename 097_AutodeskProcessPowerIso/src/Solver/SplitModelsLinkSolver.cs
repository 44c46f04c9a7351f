/*
 * Drops empty models, then links and names the rest. A single remaining model only passes through
 * ResetFileAndDrawingNames and is returned as is. Otherwise ModelLinker links the models. They are
 * then grouped by a raw file-name prefix built from configured model properties, and each model is
 * given a sub-index within its group, or 0 when it is alone in the group. Last, end connections
 * get references and sheet numbers keyed by the new drawing names. The static FileNameIndex and
 * CurrentLineNumber are shared by every caller and cleared at the start of each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.DataLinker;

namespace Autodesk.ProcessPower.Iso.Solver
{
    /// <summary>
    /// Check if all models are linked and generate links  
    /// </summary>
    public class SplitModelsLinkSolver : IsoModelPullFilter
    {
        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="controller"></param>
        public SplitModelsLinkSolver(Controller controller)
            : base(controller)
        {
        }
        #endregion

        #region Public methods
        public override IEnumerable<IsoModel> ProcessIsoModel(IEnumerable<IsoModel> isomodels)
        {
            if (isomodels == null)
            {
                throw new ArgumentNullException();
            }

            ResetFileNamingParameters();
            isomodels = isomodels.Where(o => o.Components.Count() != 0);

            // The filtered sequence is lazy, so Count and First each run the filter again, and the
            // single-model branch returns that lazy sequence.
            if (isomodels.Count() == 1)
            {
                IsoModel singleModel = isomodels.First();
                ResetFileAndDrawingNames(singleModel, isomodels);
                return isomodels;
            }
            // The list returned by LinkModels replaces the input, so all later naming works on the
            // linker's output.
            List<IsoModel> linkedModels = isomodels.ToList();
            ModelLinker _linker = new ModelLinker(linkedModels, null);
            linkedModels = _linker.LinkModels();
            isomodels = linkedModels;
            Controller.Data.ResetTableLastIndices();
            // Collect information used for naming respective model in Isomodel List
            Dictionary<string, List<IsoModel>> key_modelsDict = new Dictionary<string, List<IsoModel>>();
            // Must run before SubIndexDrawingNameForModels, which looks up every model's prefix in
            // this dictionary and would throw on a missing key.
            GroupModelsByFileName(isomodels, ref key_modelsDict);

            SubIndexDrawingNameForModels(isomodels, key_modelsDict);

            // Update the end connection's corresponding model info and lower/upper connection drawings list   
            UpdateEndConnectionInfo(isomodels, _linker);

            return isomodels;
        }

        /// <summary>
        /// group all models by using the raw FileName without any suffix
        /// </summary>
        /// <param name="models"></param>
        /// <param name="modelGroupDict"></param>
        private void GroupModelsByFileName(IEnumerable<IsoModel> models, ref Dictionary<string, List<IsoModel>> modelGroupDict)
        {
            // On null or empty input the dictionary is left untouched.
            if (models == null || models.Count() == 0)
            {
                return;
            }
            if (modelGroupDict == null)
            {
                modelGroupDict = new Dictionary<string, List<IsoModel>>();
            }
            else
            {
                modelGroupDict.Clear();
            }

            // group all sub models by using the raw FileName. 
            foreach (var model in models)
            {
                string fileName = GetRawFileName(model);
                // Use FileName as key for grouping
                if (!modelGroupDict.ContainsKey(fileName))
                {
                    List<IsoModel> models_group = new List<IsoModel>();
                    models_group.Add(model);
                    modelGroupDict.Add(fileName, models_group);
                }
                else
                {
                    modelGroupDict[fileName].Add(model);
                }
            }
        }

        /// <summary>
        /// Rename the models by applying a sub-index(TagNo_Suffix) for each models under a raw DrawingName
        /// </summary>
        /// <param name="models"></param>
        /// <param name="modelGroupDict"></param>
        private void SubIndexDrawingNameForModels(IEnumerable<IsoModel> models, Dictionary<string, List<IsoModel>> modelGroupDict)
        {
            // Counters start at 1 for each prefix. For three models with prefix A and one with
            // prefix B, the A models get 1, 2 and 3, and the B model gets 0 because its group
            // holds only one model.
            Dictionary<string, uint> prifix_modelIndexDict = new Dictionary<string, uint>();
            foreach (var model in models)
            {
                string prefix = GetRawFileName(model);
                if (!prifix_modelIndexDict.ContainsKey(prefix))
                {
                    prifix_modelIndexDict.Add(prefix, 1);
                }

                // While the names are generated, LineNumber is temporarily set to the value from
                // Util.GetLineNumber when that is not empty, and it is restored right after.
                string originalLineNumber = Util.GetLineNumber(model);
                string currentLinenumber = model.LineNumber;
                if (!string.IsNullOrEmpty(originalLineNumber))
                {
                    model.LineNumber = originalLineNumber;
                }
                uint index = modelGroupDict[prefix].Count > 1 ? prifix_modelIndexDict[prefix] : 0;
                model.FileName = Util.GenerateFileName(model, index);
                model.DrawingName = Util.GenerateDrawingName(model, index);

                model.LineNumber = currentLinenumber;
                // advance the index for the current prefix
                prifix_modelIndexDict[prefix]++;
            }
        }
        private string GetRawFileName(IsoModel isomodel)
        {
            // The cast throws InvalidCastException if the configured format is not an
            // IsoFileNameFormatConfig.
            IsoFileNameFormatConfig fileNameFormat = (IsoFileNameFormatConfig)isomodel.Controller.Config.Settings.FileNameFormat;
            string fileName = Util.GetModelPropertyComposition(isomodel, ((IsoNameFormatConfig)fileNameFormat).PrefixModelProperties, true);
            return fileName;
        }
        /// <summary>
        /// Checks both the PnID and the Drawing representation of every component. It updates only
        /// end connections that have no symbol name or that Util.IsEndConnectionPipe accepts.
        /// </summary>
        private void UpdateEndConnectionInfo(IEnumerable<IsoModel> models, ModelLinker linker)
        {
            var model_sheetIndexDict = CollectSheetIndex(models);
            ModelType[] modelTypes = new ModelType[2] { ModelType.PnID, ModelType.Drawing };
            foreach (var model in models)
            {
                foreach (var comp in model.Components)
                {
                    foreach (var modelType in modelTypes)
                    {
                        Component modelComp = comp[modelType];
                        // if is EndConnection set IsoModel
                        if (modelComp is EndConnection)
                        {
                            EndConnection ec = (EndConnection)modelComp;
                            if ((string.IsNullOrEmpty(ec.SymbolName)) || (Util.IsEndConnectionPipe(modelComp)))
                            {
                                ec.SetStringReference(model, linker.CompInModelMappingDict);
                                ec.SetSheetIndex(model_sheetIndexDict);
                            }
                        }
                    }
                }
           }
        }
        /// <summary>
        /// Numbers the sheets 1 to n in list order. Two models with the same DrawingName make Add
        /// throw ArgumentException.
        /// </summary>
        private Dictionary<string, int> CollectSheetIndex(IEnumerable<IsoModel> models)
        {
            Dictionary<string, int> model_sheeetIndexDict = new Dictionary<string, int>();
            int sheetIndex = 1;
            foreach (var model in models)
            {
                model_sheeetIndexDict.Add(model.DrawingName, sheetIndex++);
            }
            return model_sheeetIndexDict;
        }
        #endregion
        #region Private methods
        #region File Name Naming Related
        /// <summary>
        /// Static, so the value is shared across all instances and calls, not held per solver.
        /// </summary>
        static public uint FileNameIndex = 1;
        static public string CurrentLineNumber = string.Empty;

        private void ResetFileNamingParameters()
        {
            FileNameIndex = 1;
            CurrentLineNumber = string.Empty;
        }
        /// <summary>
        /// Acts only when the model's line number differs from CurrentLineNumber. The model it
        /// renames is models.First(), which in ProcessIsoModel is the same model that is passed in.
        /// </summary>
        static public void ResetFileAndDrawingNames(IsoModel model, IEnumerable<IsoModel> models)
        {
            if (model == null || models == null)
            {
                throw new ArgumentNullException();
            }
            // check if the model is the first one in the same linenumber group
            if (string.Compare(model.LineNumber, CurrentLineNumber, true) != 0)
            {
                FileNameIndex = 1;
                CurrentLineNumber = model.LineNumber;
                // only one model, do not use incremental number in FileName and DrawingName
                if (!model.IsSplit && models.Count() == 1)
                {
                    IsoModel singleModel = models.First();
                    singleModel.FileName = Util.GenerateFileName(singleModel, 0);
                    // The file name always gets index 0. The drawing name gets FileNameIndex,
                    // which has just been set to 1, only when AutoIncludeSheetNumber is on, and 0
                    // otherwise.
                    uint indexNumber = ((IsoNameFormatConfig)singleModel.Controller.Config.Settings.FileNameFormat).SheetNumber.AutoIncludeSheetNumber ? FileNameIndex : 0;
                    singleModel.DrawingName = Util.GenerateDrawingName(singleModel, indexNumber);
                }
            }
        }

        #endregion
        #endregion
    }
}
