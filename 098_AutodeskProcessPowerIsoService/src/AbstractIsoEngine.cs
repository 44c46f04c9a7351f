using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Generator;
using Autodesk.ProcessPower.Iso.IO;
using Autodesk.ProcessPower.Iso.Service.Runtime;
using Autodesk.ProcessPower.Iso.PCFWriter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
namespace Autodesk.ProcessPower.Iso.Service
{
	/// <summary>
	/// Class to run iso engine in the background and process events for iso generation.
	/// This class saves each DWG and PCF file obtained from input PCF file processing
	/// </summary>
	public abstract class AbstractIsoEngine : HostedService
	{
        /// <summary>
        /// The iso engine operating database
        /// </summary>
        private volatile Database _db;
		/// <summary>
		/// Application controller
		/// </summary>
		protected Controller _controller;
		/// <summary>
		/// PCF input
		/// </summary>
		private PCFReader _input;
		/// <summary>
		/// DWG output
		/// </summary>
		private DWGWriter _dwgOutput;
		/// <summary>
		/// general output
		/// </summary>
		private CompositeFileWriter<IsoModel> _output;

		/// <summary>
		/// Initialize the iso engine and get it ready for processing
		/// </summary>
		/// <remarks>
		/// This method must be called before
		/// using other methods in the engine. It creates the appropriate objects needed
		/// for iso creation and should be called every time an engine is created and distroyed
		/// to perform each iso creation.
		/// </remarks>		
		public override void Init()
		{
			// The UI culture is set before the runtime initializes, so resources loaded during
			// initialization use the host's resource locale.
			int rescode = PnPIsoHost.GetResourceLocaleId();
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(rescode);
            PnPIsoHost host = new PnPIsoHost();
			RuntimeSystem.Initialize(host, rescode);
            // The engine's private database must become the working database before any writer or
            // generator is created, because they may resolve objects through it.
            _db = new Database(true, true);
            HostApplicationServices.WorkingDatabase = _db;

            _controller = new DefaultController();
            _input = new PCFReader(_controller);
            _controller.Input = (ISource<IsoModel>)_input;
            // The weld generator runs before the end flange generator, and both run ahead of any
            // filters that DefaultController already registered.
            _controller.Filters.Insert(0, (IFilter<IsoModel>)new WeldGenerator(_controller));
            _controller.Filters.Insert(1, (IFilter<IsoModel>)new EndFlangeGenerator(_controller));
            _output = new CompositeFileWriter<IsoModel>(_controller);
            
            // _dwgOutput is kept as a field because BaseProcessInput reads the generated file
            // names and guids from it after each run.
            _dwgOutput = new DWGWriter(_controller);
            _output.Writers.Add((IWriter<IsoModel>)_dwgOutput);

            ReportWriter report = new ReportWriter(_controller);
            _output.Writers.Add((IWriter<IsoModel>)report);
            // Add PCF Writer
            _output.Writers.Add((IWriter<IsoModel>)new PnPIsoPCFWriter(_controller));
            _controller.Output = (IWriter<IsoModel>)_output;

            // HostedService.Init is called last. _isInitialized therefore becomes true only after
            // the whole pipeline is wired.
            base.Init();
		}

		/// <summary>
		/// Terminate the service
		/// </summary>
		/// <remarks>
		/// Releasing static resources gets costlier if followed by re-initialization (GUID reset)
		/// So, do it only at the end, for efficiency reasons
		/// </remarks>
		public override void Terminate()
		{
            // Terminate is safe to call twice or before Init.
            if (!_isInitialized)
            {
                // nothing to terminate, just return silently
                return;
            }

            // be careful about the order of Unload's,
            // though unmanaged releasing order does not matter so most times
            base.Terminate();

            if (_controller != null && _controller.IsInitialized)
            {
                _controller.Terminate();
            }

			// The database and RuntimeSystem are released only while a host services instance
			// exists. Otherwise _db is kept as is.
			if (HostApplicationServices.Current != null)
			{
				// The working database reference is cleared before disposal, so nothing can reach
				// a disposed database through it.
				HostApplicationServices.WorkingDatabase = null;
                if (_db != null)
                {
                    _db.Dispose();
                    _db = null;
                }

				RuntimeSystem.Terminate();
			}
		}

        /// <summary>
        /// Reads setting from config file
        /// </summary>
        /// <param name="configPath">the full absolute path to config file from which to read settings</param>
        /// <param name="overrides">override config settings.
        /// Pass null to use defaults, do not override anything.</param>
        /// <returns>Tuple of ok flag and presumed full absolute path to log file path
        /// (which may or may not exists, depending on the success of operation)
        /// If a working directory is set, the log file path is combined with it</returns>
        /// <remark>
        /// The configpath itself should be absolute.
        /// 
        /// Set configpath to null in order to not to perform any configfile related work
        /// </remark>
        [HandleProcessCorruptedStateExceptions]
        protected Tuple<bool, string> BaseSetConfig(string configPath, IsoConfigOverrides overrides)
        {
            if (!_isInitialized)
            {
                throw new ServiceNotInitializedException();
            }

            // Reconfiguring always starts from a terminated controller, so any previous config and
            // log state is dropped before the new path and overrides are applied.
            if (_controller.IsInitialized)
            {
                _controller.Terminate();
            }

            bool res = true;
            if (configPath != null)
            {
                try
                {
                    _controller.Config.ConfigFilePath = configPath;
                    // The working directory comes from the config file's folder. A relative log
                    // file path reported below is resolved against it.
                    _controller.WorkingDirectory = Path.GetDirectoryName(configPath);
                    _controller.Config.Overrides = overrides;
                    _controller.ErrorsEncountered = false;
                    _controller.Init();
                    // Init may fail without throwing. IsInitialized is the result either way, and
                    // a failing Init that does throw is handled below.
                    res = _controller.IsInitialized;
                }
                catch (System.Exception ex)
                {
                    var logger = _controller.Log.GetLogger(GetType());
                    logger.Message(LogLevel.Error, ex.Message);
                    logger.Message(LogLevel.Debug, ex);
                    if (_controller.Log.IsInitialized)
                    {
                        _controller.Log.FlushLogEvents();
                    }
                    // After a failed configuration the controller is left terminated.
                    // BaseProcessInput will then call Init again on the next run.
                    _controller.Terminate();
                    res = false;
                }
            }
            else
            {
                // With no config path, the controller stays terminated and uncommitted. The result
                // is still reported as success.
                res = true;
            }

            // An empty or null log path is returned unchanged. The path is not checked for
            // existence.
            string logfile = _controller.Log.LogFilePath;
            if (!String.IsNullOrEmpty(logfile))
            {
                if (_controller.WorkingDirectory != null)
                {
                    logfile = Path.Combine(_controller.WorkingDirectory, logfile);
                }
            }

            return new Tuple<bool, string>(res, logfile);
        }


		/// <summary>
		/// Processes a input pcf file into a corresponding output dwg file
		/// </summary>
		/// <param name="inputPath">path to input file</param>
		/// <param name="outputPath">path to output file</param>
		/// <returns>Tuple of status and files with their unique ids for all generated dwg's.
        /// 
        /// Status = false iff errors set by controller, exceptions, etc.
        /// </returns>
        [HandleProcessCorruptedStateExceptions]
		protected Tuple<bool, IEnumerable<OutputFileInfo>> BaseProcessInput(string inputPath, string outputPath)
		{
            if (!IsInitialized)
            {
                throw new ServiceNotInitializedException();
            }


			// Paths are assigned before any Init call, so the reader and the writers see the
			// current run's files even when the controller is initialized here.
			_input.FilePath = inputPath;
			_output.OutputPath = outputPath;

            // Only an exception during processing tears down the controller. A run that merely
            // sets ErrorsEncountered leaves it initialized, so the next call can reuse the loaded
            // config without calling Init again.
            bool reallyterminate = false;
            Tuple<bool, IEnumerable<OutputFileInfo>> res = null;
            try
            {
                // When the controller is already initialized, for example by BaseSetConfig or a
                // previous run, only the reader is re-initialized. The finally block always
                // terminates _input, so every later run needs this.
                if (!_controller.IsInitialized)
                    _controller.Init();
                else if (!_input.IsInitialized)
                    _input.Init();

                // This may be a second run. So, reset this flag.
                // otherwise, the second run would look immediately failed.
                _controller.ErrorsEncountered = false;
                // May throw
                _controller.ProcessInput();

                var files = new List<OutputFileInfo>();
                foreach (var name in this._dwgOutput.GeneratedFiles)
                {
                    files.Add(new OutputFileInfo() { Path = name });
                }
                // Guids are paired with files by position: the n-th guid goes to the n-th file.
                // Guids past the file count are dropped, and files without a matching guid keep a
                // null Guid.
                int i = 0;
                foreach (var guid in this._dwgOutput.GeneratedFileGuids)
                {
                    if (i < files.Count)
                    {
                        files[i++].Guid = guid;
                    }
                }

                res = new Tuple<bool, IEnumerable<OutputFileInfo>>(!_controller.ErrorsEncountered, files);
            }
            catch (System.Exception e)
            {
                var logger = _controller.Log.GetLogger(GetType());
                logger.Message(LogLevel.Error, e.Message);
                reallyterminate = true;
                // A null file list signals an exception. Callers must check the status flag before
                // enumerating the second item.
                res = new Tuple<bool, IEnumerable<OutputFileInfo>>(false, null);
            }
            finally
            {
                try
                {
                    // We serialize the start point map anyway, so the that data may still be
                    // off use in cases such as overall dwg has failed. 
                   XMLFileMapUtil.SerializeStartPointMap(outputPath);
                }
                catch (System.Exception ex)
                {
                    var logger = _controller.Log.GetLogger(GetType());
                    logger.Message(LogLevel.Warning, ex.Message);
                }

                // Logs are flushed in every outcome, before any Terminate, so buffered messages
                // from a failed run still reach the log file.
                if (_controller.Log.IsInitialized)
                {
                    _controller.Log.FlushLogEvents();
                }

                if (reallyterminate)
                {
                    _controller.Terminate();
                }

                _input.Terminate();
                // don't unload current logger, because this is maintained by controller
            }

            return res;
        }
    }

    public class OutputFileInfo
    {
        public string Path { get; set; }
        public string Guid { get; set; }
    }
}
