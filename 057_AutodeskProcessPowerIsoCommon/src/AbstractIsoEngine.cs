using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Exception = System.Exception;

using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Common.Properties;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Generator;
using Autodesk.ProcessPower.Iso.IO;
using Autodesk.ProcessPower.Iso.PCFWriter;

using System.IO;

namespace Autodesk.ProcessPower.Iso.Common
{

    /// <summary>
    /// Represents a hosted service abstract base class that hosts an instance of an iso engine.
    /// </summary>
    public abstract class AbstractIsoEngine : HostedService
    {
        /// <summary>
        /// Represents the source AutoCAD database.
        /// </summary>
        private volatile Database _db = null;

        protected Controller _controller = null;

        private PCFReader _input = null;

        private DWGWriter _dwgOutput = null;

        private CompositeFileWriter<IsoModel> _output = null;

        public override void Init()
        {
            // The UI culture is set before the runtime is initialized with the same locale id, so
            // both use one language.
            int localeId = PnPIsoHost.GetResourceLocaleId();

            Thread.CurrentThread.CurrentUICulture = new CultureInfo(localeId);

            RuntimeSystem.Initialize(new PnPIsoHost(), localeId);

            _db = new Database(true, true);

            // The new database becomes the working database before any controller parts are built,
            // and stays so until Terminate clears it.
            HostApplicationServices.WorkingDatabase = _db;

            _controller = new DefaultController();

            // A job's runs add to one run log, which the job service gathers into the job's log
            // (LogHelper.AggregateLogFiles) and then deletes.
            _controller.Log.AppendToFile = true;

            _input = new PCFReader(_controller);

            _controller.Input = _input;

            // Inserted at indexes 0 and 1, so the weld generator precedes the end flange generator
            // and both precede any filters already in the list.
            _controller.Filters.Insert(0, new WeldGenerator(_controller));

            // add endflange filter
            _controller.Filters.Insert(1, new EndFlangeGenerator(_controller));

            _output = new CompositeFileWriter<IsoModel>(_controller);

            // The DWG writer is also kept in a field because its generated files and GUIDs are
            // read back after each run.
            _dwgOutput = new DWGWriter(_controller);
            _output.Writers.Add(_dwgOutput);

            ReportWriter outputWriter = new ReportWriter(_controller);
            _output.Writers.Add(outputWriter);

            _output.Writers.Add(new PnPIsoPCFWriter(_controller));

            _controller.Output = _output;

            // Called last, so the service reports initialized only once every part above was
            // built; an exception before this leaves Terminate a no-op.
            base.Init();
        }

        public override void Terminate()
        {
            if (!_isInitialized)
            {
                return;
            }

            base.Terminate();            

            if (_controller != null && _controller.IsInitialized)
            {
                _controller.Terminate();
            }

            if (HostApplicationServices.Current != null)
            {
                // The working database is cleared before the database is disposed, so a disposed
                // database never stays current.
                HostApplicationServices.WorkingDatabase = null;

                if (_db != null)
                {
                    _db.Dispose();

                    _db = null;
                }
            }
        }

        /// <summary>
        /// Returns (status, log file path, output log file path). A null configPath returns true
        /// but leaves the controller terminated if it was running.
        /// </summary>
        protected Tuple<bool, string, string> BaseSetConfig(string configPath, IsoConfigOverrides overrides)
        {
            if (!_isInitialized)
            {
                throw new ServiceNotInitializedException();
            }

            // Terminated first so Init below reloads the controller with the new configuration.
            if (_controller.IsInitialized)
            {
                // terminate the controller if already initialized
                //
                _controller.Terminate();
            }

            bool result = true;

            if (configPath != null)
            {
                try
                {
                    // set the config file path property on the controller instance
                    //
                    _controller.Config.ConfigFilePath = configPath;

                    _controller.WorkingDirectory = Path.GetDirectoryName(configPath);

                    _controller.Config.Overrides = overrides;

                    _controller.ErrorsEncountered = false;

                    // initialize the controller instance
                    //
                    _controller.Init();

                    result = _controller.IsInitialized;
                }
                catch (Exception ex)
                {
                    ILogger logger = _controller.Log.GetLogger(GetType());

                    logger.Message(LogLevel.ERROR, ex.Message);
                    logger.Message(LogLevel.DEBUG, ex);

                    // the log must be initialized and flush before the controller is terminated
                    //
                    if (_controller.Log.IsInitialized)
                    {
                        _controller.Log.FlushLogEvents();
                    }

                    _controller.Terminate();

                    result = false;
                }
            }
            else
            {
                result = true;
            }

            string logFilePath = _controller.Log.LogFilePath;

            string outputLogFilePath = _controller.Log.OutputLogFilePath;

            // Path.Combine returns the log path unchanged when it is already rooted; a folder
            // C:\Iso with log.txt gives C:\Iso\log.txt.
            if (!string.IsNullOrEmpty(logFilePath) && _controller.WorkingDirectory != null)
            {
                logFilePath = Path.Combine(_controller.WorkingDirectory, logFilePath);
            }

            return new Tuple<bool, string, string>(result, logFilePath, outputLogFilePath);
        }

        /// <summary>
        /// Processes input to generate output.
        /// </summary>
        /// <param name="inputPath">The input file path.</param>
        /// <param name="outputPath">The output folder path.</param>
        /// <returns>{False, null} if the operation fails. Otherwise, {True, OutputFileInfo list}.</returns>
        protected async Task<Tuple<bool, IEnumerable<OutputFileInfo>>> BaseProcessInput(string inputPath, string outputPath)
        {
            if (!IsInitialized)
            {
                throw new ServiceNotInitializedException();
            }

            _input.FilePath = inputPath;

            _output.OutputPath = outputPath;

            bool reset = false;

            Tuple<bool, IEnumerable<OutputFileInfo>> result = null;

            try
            {
                // if the controller has not yet been initialized, do so
                //
                if (!_controller.IsInitialized)
                {
                    _controller.Init();
                }
                else if (!_input.IsInitialized)
                {
                    // The input reader is terminated at the end of every call, so a
                    // still-initialized controller needs only its reader initialized again.
                    _input.Init();
                }

                _controller.ErrorsEncountered = false;

                CancellationTokenSource cancellationToken = new CancellationTokenSource();

                // start the create operation as a ThreadPool queued task
                //
                Task createTask = Task.Run(() =>
                    {
                        _controller.ProcessInput();
                    }, cancellationToken.Token);

                // start a task that will signal a timeout after timeOut
                Task delayTask = Task.Delay(PnPIsoHost.TimeOut);

                // wait for either task to complete (whichever happens first)
                if (await Task.WhenAny(createTask, delayTask) == delayTask)
                {
                    // If we get here, the delay task completed first - assume timeout
                    //
                    cancellationToken.Token.ThrowIfCancellationRequested();

                    // TimeOut is in milliseconds and the message shows whole minutes: 1800000
                    // gives 30, and 90000 gives 1 by integer division.
                    throw new TimeoutException(string.Format(Resources.IsoTimeout, PnPIsoHost.TimeOut / 60000));
                }

                await createTask;

                var outputFileInfos = new List<OutputFileInfo>();
                foreach (var file in _dwgOutput.GeneratedFiles)
                {
                    outputFileInfos.Add(new OutputFileInfo { Path = file });
                }
                int i = 0;
                // GUIDs are paired with files by position; surplus GUIDs are dropped and files
                // without one keep a null Guid.
                foreach (var guid in _dwgOutput.GeneratedFileGuids)
                {
                    if (i < outputFileInfos.Count)
                    {
                        outputFileInfos[i++].Guid = guid;
                    }
                }

                // Status is false when the run logged errors, yet the generated files are still
                // returned.
                result = new Tuple<bool, IEnumerable<OutputFileInfo>>(!_controller.ErrorsEncountered, outputFileInfos);
            }
            catch (Exception ex)
            {
                _controller.Log.GetLogger(GetType()).Message(LogLevel.ERROR, ex.Message);

                // Makes finally terminate the controller, so the next call starts with a fresh
                // Init.
                reset = true;

                result = new Tuple<bool, IEnumerable<OutputFileInfo>>(false, null);
            }
            finally
            {
                // serialize startpoint map
                try
                {
                    // Runs after success and failure alike; a failure here is logged only as a
                    // warning and does not change the result.
                    XMLFileMapUtil.SerializeStartPointMap(outputPath);
                }
                catch (Exception ex)
                {
                    _controller.Log.GetLogger(GetType()).Message(LogLevel.WARNING, ex.Message);
                }

                // the log must be initialized and flush before the controller is terminated
                //
                if (_controller.Log.IsInitialized)
                {
                    _controller.Log.FlushLogEvents();
                }

                // The controller is terminated only after an exception, while the input reader
                // below is terminated after every call.
                if (reset)
                {
                    _controller.Terminate();
                }

                ((ControlledService)_input).Terminate();
            }

            return result;
        }
    }
}
