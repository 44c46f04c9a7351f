using System.Collections.Generic;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Core
{
    /// <summary>
    /// Runs the iso pipeline: the models read by Input pass through each of Filters in turn and
    /// Output writes them. Init sets up the settings, the log and the pipeline's parts.
    /// </summary>
    public partial class Controller : IService
    {
        public Controller()
        {
            Config = new ConfigService(this);
            Log = new LogService(this);
        }

        public ConfigService Config { get; }

        public LogService Log { get; }

        public ISource<IsoModel> Input { get; set; }

        public List<IFilter<IsoModel>> Filters { get; } = new List<IFilter<IsoModel>>();

        public IWriter<IsoModel> Output { get; set; }

        /// <summary>
        /// Makes the drawing entities of the models' components (set by the caller).
        /// </summary>
        public object EntityFactory { get; set; }

        /// <summary>
        /// The folder that relative configuration and log paths are taken from.
        /// </summary>
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Set when an error was logged during a run.
        /// </summary>
        public bool ErrorsEncountered { get; set; }

        public bool IsInitialized { get; private set; }

        public virtual void Init()
        {
            // The log first: a configuration that can't be read is logged (the engine flushes it).
            Log.Init();
            Config.Init();
            (Input as IService)?.Init();
            // A step that builds its own inner chain (the geometry solver) takes its source at Init.
            Chain();
            foreach (IFilter<IsoModel> filter in Filters)
                filter.Init();
            Output?.Init();
            IsInitialized = true;
        }

        public virtual void Terminate()
        {
            Output?.Terminate();
            foreach (IFilter<IsoModel> filter in Filters)
                filter.Terminate();
            (Input as IService)?.Terminate();
            Log.Terminate();
            Config.Terminate();
            IsInitialized = false;
        }

        /// <summary>
        /// Chains Input, Filters and Output and lets Output write all that comes through.
        /// </summary>
        public void ProcessInput()
        {
            if (Input == null)
                throw new SourceNullException();
            if (Output == null)
                throw new OutputNotSpecifiedException();

            Chain();
            Output.Write();
        }

        private void Chain()
        {
            ISource<IsoModel> source = Input;
            foreach (IFilter<IsoModel> filter in Filters)
            {
                filter.Source = source;
                source = filter;
            }
            if (Output != null)
                Output.Source = source;
        }
    }
}
