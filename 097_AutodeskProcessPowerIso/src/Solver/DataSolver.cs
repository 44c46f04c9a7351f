/*
 * Runs spool identification on an iso model, then copies index values from aggregated list tables
 * onto the components those tables describe. Spool identification runs only when the split
 * settings ask for it and a spool number name is configured. Its result is checked only for null.
 * After the model's data fields are reset and found present, each list with an index column writes
 * its row values onto the model and representation attributes of every component whose id the row
 * lists. A "WeldNumber" index first clears the existing weld numbers, so that duplicate welds
 * build up a fresh '|'-joined value.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

using Autodesk.ProcessPower;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Generator;

namespace Autodesk.ProcessPower.Iso.Solver
{
    public class DataSolver : IsoModelFilter
    {
        public DataSolver(Controller controller)
            : base(controller)
        {
            // Defaults to true. The value is only handed on to SpoolSplitter.IdentifySpools.
            AssignSpoolNumbers = true;
        }

        //filter service implementation
        //part of implementation of ISink<IsoModel>, ISource<IsoModel>
        public override IsoModel ProcessIsoModel(IsoModel isomodel)
        {
            using (IsoTrace t = new IsoTrace(this.Controller, MethodInfo.GetCurrentMethod()))
            {
                AssignSpoolNumber(isomodel);
                isomodel.ResetDataFields();
                // Index assignment reads the model's data through AggregatedLists, so a model that
                // still has no data after the reset is rejected.
                if (null == isomodel.Data)
                    throw new InvalidOperationException();
                AssignComponentIndices(isomodel);
                return isomodel;
            }
        }

        private void AssignSpoolNumber(IsoModel isomodel)
        {
            IsoSplitConfig config = Controller.Config.Settings.Split;
            // Each of the three guards below returns silently, which leaves spool numbers
            // unassigned without logging anything.
            if (!config.Auto.IdentifySpools)
                return;
            IsoSpoolNumberConfig spoolconfig = config.Spool.SpoolNameFormat.SpoolNumber;
            if (null == spoolconfig)
                return;
            string SpoolNumber = spoolconfig.Name;
            if (string.IsNullOrEmpty(SpoolNumber))
                return;
            SpoolSplitter ss = new SpoolSplitter(isomodel.Controller);
            Spools spools = ss.IdentifySpools(isomodel, config, AssignSpoolNumbers);
            // A null result is only logged at Info level and is not treated as an error. The
            // spools that are returned are not used here.
            if (null == spools)
            {
                _log.MessageFormat(Data.LogLevel.Info, "Failed to assign spool numbers ('{0}') to components.", SpoolNumber);
                return;
            }
        }

        private void AssignComponentIndices(IsoModel isomodel)
        {
            // This is a deferred query, so it is evaluated again for each row at the Where below.
            // The `as` casts yield null for components that are not PipeRunComponent, and those
            // components are filtered out later.
            var source = isomodel.Find(RelationType.Models).Select(c => new { Id = c.Id, Model = c.Model as PipeRunComponent, Representation = c.Representation as PipeRunComponent });
            TableGenerator generator = new TableGenerator(this.Controller);
            // Table configurations are refreshed from the templates before the aggregated lists
            // are read.
            generator.UpdateTableConfigurationFromTableTemplates();
            var lists = isomodel.AggregatedLists;
            foreach (KeyValuePair<IsoDataListConfig, DataTable> kvp in lists)
            {
                IsoDataListConfig listconfig = kvp.Key;
                if (null == listconfig.Index)
                    continue;
                if (string.IsNullOrEmpty(listconfig.Index.Name))
                    continue;
                string IndexName = listconfig.Index.Name;
                DataTable datatable = kvp.Value;
                if (!datatable.Columns.Contains(IndexName))
                    continue;
                if (!datatable.Columns.Contains(DataService.Id))
                    continue;
                // This runs once for each qualifying list, before any of its rows are written, so
                // weld numbers never mix with values from an earlier run.
                RestetWeldAttribute(isomodel, IndexName);
                foreach (DataRow row in datatable.Rows)
                {
                    if (row.IsNull(DataService.Id))
                        continue;
                    if (row.IsNull(IndexName))
                        continue;
                    // One row can stand for several components, so the Id cell must hold a
                    // sequence of long ids. A row with any other value is skipped.
                    if (!(row[DataService.Id] is IEnumerable<long>))
                        continue;
                    IEnumerable<long> ids = row[DataService.Id] as IEnumerable<long>;
                    if (ids.Count() == 0)
                        continue;
                    string value = row[IndexName].ToString();
                    var result = source.Where(isoc => ids.Contains(isoc.Id) && null != isoc.Model && null != isoc.Representation);
                    foreach (var isocasync in result)
                    {
                        // A weld that carries a duplicate number collects the values of every row
                        // that refers to it: a previous "W1" plus a row value "W2" becomes
                        // "W1|W2". Any other component is overwritten, so the last matching row
                        // wins.
                        if (Util.IsWeld(isocasync.Model) && !string.IsNullOrEmpty(isocasync.Model.Attributes[Connector.DuplicateNumber]))
                        {
                            string previous = isocasync.Model.Attributes[IndexName];
                            if (string.IsNullOrEmpty(previous))
                            {
                                isocasync.Model.Attributes[IndexName] = value;
                                isocasync.Representation.Attributes[IndexName] = value;
                            }
                            else
                            {
                                string newValues = string.Format("{0}|{1}", previous, value);
                                isocasync.Model.Attributes[IndexName] = newValues;
                                isocasync.Representation.Attributes[IndexName] = newValues;
                            }
                        }
                        else
                        {
                            isocasync.Model.Attributes[IndexName] = value;
                            isocasync.Representation.Attributes[IndexName] = value;
                        }
                    }
                }
            }
        }

        private void RestetWeldAttribute(IsoModel isomodel, string attribName)
        {
            if (attribName == "WeldNumber")
            {
                // This is a no-op for any index name other than "WeldNumber". Only welds that
                // already have a non-empty value are blanked, on both the model and the
                // representation.
                IEnumerable<IsoComponent> weldComponents = isomodel.Components.Where(c => Util.IsWeld(c.Model) && !string.IsNullOrEmpty(c.Model.Attributes[attribName]));
                foreach (IsoComponent isoc in weldComponents)
                {
                    isoc.Model.Attributes[attribName] = string.Empty;
                    isoc.Representation.Attributes[attribName] = string.Empty;
                }
            }
        }

        public bool AssignSpoolNumbers
        {
            get;
            set;
        }
    }
}
