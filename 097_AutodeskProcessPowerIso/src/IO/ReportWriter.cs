/*
 * Exports table data from iso models to files, with the output controlled by the table schemes in
 * the configuration. For each model read from Source, Write creates a drawing from the configured
 * template and makes it the host working database for the duration. It fills the table templates
 * through a TableEntityFactory. Then, for each scheme marked for export, it gathers the object ids
 * of that table type and writes them to a file named from the scheme, OutputPath and the model's
 * file name. Init prepares the entity factory, defaulting to IsoEntityFactory, and Terminate
 * releases it. VerifyTableHeights reuses the template population step to test whether generated
 * tables fit the given extents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Factory;
using System.IO;
using Table = Autodesk.ProcessPower.Iso.Data.Table;

namespace Autodesk.ProcessPower.Iso.IO
{
    public class ReportWriter : WriterBase, IFileWriter<IsoModel>
    {
        /// <summary>
        /// Destinations whose export returned without throwing during the latest Write. Init and
        /// Write both clear it.
        /// </summary>
        private List<string> _exportedFiles;

        public string OutputPath{ get; set;}

        public IEnumerable<string> GeneratedFiles
        {
            get{ return _exportedFiles; }
        }

        public override ISource<IsoModel> Source {get; set;}

        public ReportWriter(Controller controller) : base(controller)
        { _exportedFiles = new List<string>(); }
        
        /// <summary>
        /// A factory passed here is kept by Init rather than being replaced by a new
        /// IsoEntityFactory.
        /// </summary>
        public ReportWriter(Controller controller, IEntityFactoryService factory)
            : base(controller)
        { _exportedFiles = new List<string>(); Factory = factory; }

        public override void Init()
        {
            base.Init();

            if (Factory == null)
            { Factory = new IsoEntityFactory(Controller); }
            Factory.Init();
            
            _exportedFiles.Clear();
        }

        public override void Terminate()
        {
            // Factory may still be null if Init never ran.
            if (Factory != null)
            { Factory.Terminate(); }
            base.Terminate();
        }

        /// <summary>
        /// Generate templates for tables in the model
        /// </summary>
        /// <returns>The populated table, or null if there is none or population failed</returns>
        private Table PopulateTables(IsoModel isomodel, Database db, TableEntityFactory tef)
        {
            if (isomodel == null || db == null || tef == null)
            { throw new ArgumentNullException(); }
            tef.SuppressOverflow = true;

            //Tables should be singly defined
            IEnumerable<IsoComponent> comps = from isocomp in isomodel.Components where isocomp.Model is Table select isocomp;

            // Only the first table component is used, and any others are ignored.
            if(comps.Count() == 0)
            { return null; }
            Table tableobj = comps.First().Model as Table;
            if (tableobj == null)
            { return null; }

            //Initialize Tables
            bool success = tef.PopulateTableTemplates(db, tableobj, true, null);
            // A null result makes Write skip table export for this model.
            if (!success)
            { return null; }

            return tableobj;
        }

        /// <summary>
        /// ReportWriter doesn't assume ownership of output directory
        /// </summary>
        public override void Write()
        {
            VerifyInitialized();

            if (Source == null)
            { throw new SourceNullException(); }

            if (string.IsNullOrEmpty(OutputPath))
            { throw new OutputNotSpecifiedException(); }

            _exportedFiles.Clear();

            if (!Directory.Exists(OutputPath))
            { Directory.CreateDirectory(OutputPath); }

            IsoConfigDefinition configuration = Controller.Config.Settings;

            // A separate factory from Factory, shared by every model in the loop. Write reads its
            // CombList after population to find the object ids per table type.
            TableEntityFactory test = new TableEntityFactory(Controller);
            test.Init();

            //Loop on each model and output it to a drawing
            while (!Source.EndOfStream)
            {
                IsoModel isomodel = Source.Read();
                if (isomodel != null)
                {
                    //Get Drawing for model
                    string tmpl = configuration.Files.DrawingTemplate;
                    Database db = this.CreateDrawing(tmpl, configuration, Controller.Symbol);
                    // Factory is pointed at the new drawing, so entity creation targets this
                    // model's database.
                    Factory.Database = db;

                    //Setup drawing environment
                    Database olddb = HostApplicationServices.WorkingDatabase;
                    // The finally block restores the previous working database and disposes the
                    // drawing. This also happens when continue leaves the try early or an
                    // exception escapes.
                    HostApplicationServices.WorkingDatabase = db;
                    try
                    {
                        //Populate Templates
                        Table t = PopulateTables(isomodel, db, test);
                        if (t != null)
                        {
                            //Export Tables
                            IsoTableConfig tableconfig = configuration.Table;
                            // continue skips only this model. The finally block still runs first.
                            if (tableconfig == null || tableconfig.TableSchemes == null)
                            { continue; }
                            //Check if anything is being exported
                            if (!tableconfig.TableSchemes.Any((TableScheme s) => { return s.ExportToFile != null && s.ExportToFile.Export; }))
                            {
                                // The warning is logged once for each model that has tables when
                                // no scheme enables export.
                                _log.MessageFormat(LogLevel.WARNING, Properties.Resources.TableExportSettingWarning);
                                continue;
                            }
                            foreach (var scheme in tableconfig.TableSchemes)
                            {
                                //Collect components by each table type
                                if (scheme != null && scheme.ExportToFile != null && scheme.ExportToFile.Export)
                                {
                                    List<ObjectId> ids = new List<ObjectId>();
                                    foreach (var comblist in test.CombList)
                                    {
                                        // Flattens the id lists of every entry whose key has this
                                        // scheme's TableType. For example, two matching entries
                                        // with 3 and 2 ids add 5 ids.
                                        var objs = from item in comblist where item.Key.Type == scheme.TableType from id in item.Value select id;
                                        ids.AddRange(objs);
                                    }
                                    // No matching ids means no file and no entry in GeneratedFiles
                                    // for this scheme.
                                    if (ids.Count == 0)
                                    { continue; }
                                    //Export Table by format
                                    string destination = Table.GetExportFileName(scheme, OutputPath, isomodel.FileName);
                                    ExportFileType filetype = scheme.ExportToFile.ExportFileType;
                                    //Handle any errors that pop up during export
                                    try
                                    {
                                        // The destination is recorded only when ExportTable
                                        // returns. Any exception is logged with the file type, and
                                        // the loop moves on to the next scheme.
                                        Table.ExportTable(db, ids, filetype, destination, scheme.ExportToFile.ForceExportOnEmptyData, _log);
                                        _exportedFiles.Add(destination);
                                    }
                                    catch
                                    {
                                        _log.MessageFormat(LogLevel.ERROR, 
											Properties.Resources.FailedToExportTableError, 
											new object[] { filetype.ToString() });
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        //Exit environment changes
                        HostApplicationServices.WorkingDatabase = olddb;

                        //Cleanup Drawing
                        db.Dispose();
                    }
                }
            }

            test.Terminate();
            
            //Print final report
            if (_exportedFiles.Count > 0)
            {
                // One INFO message is logged for each exported file.
                foreach (string file in _exportedFiles)
                {
                    _log.MessageFormat(LogLevel.INFO, Properties.Resources.GeneratedReport, new object[] { file });
                }
            }
        }

        /// <summary>
        /// Verify if auto-generated tables fit in their region
        /// </summary>
        public bool VerifyTableHeights(IsoModel isomodel, List<Extents3d> tabextents)
        {
            // Returns true, meaning the tables fit, when there is nothing to check. That covers no
            // table component, no TableInfos, or any TableInfo whose MaxHeight is negative or
            // roughly zero.
            if (isomodel == null)
            { throw new SourceNullException(); }

            IsoConfigDefinition configuration = Controller.Config.Settings;

            TableEntityFactory test = new TableEntityFactory(Controller);
            test.Init();

            string tmpl = configuration.Files.DrawingTemplate;
            Table t = null;
            bool result = false;
            // The using block disposes the drawing on every return inside it, including the early
            // ones.
            using (Database db = CreateDrawing(tmpl, configuration, Controller.Symbol))
            {
                //Find table in model
                IEnumerable<IsoComponent> comps = from isocomp in isomodel.Components where isocomp.Model is Table select isocomp;
                if(comps.Count() == 0)
                { return true; }
                t = comps.First().Model as Table;
                //Check if table dimension is uninitialized
                if (t.TableInfos == null || t.TableInfos.Count() == 0)
                { return true; }
                foreach (var info in t.TableInfos)
                {
                    if (info.MaxHeight < 0d || Util.FuzzyZero(info.MaxHeight))
                    { return true; }
                }

                // Passing false and tabextents makes this a fit test. When it returns false, the
                // table did not fit.
                if (!test.PopulateTableTemplates(db, t, false, tabextents))
                { //Failed to fit table
                    result = true;
                }
            }

            test.Terminate();

            // result is true when the fit failed, so the method returns false in that case.
            return !result;
        }
    }
}
