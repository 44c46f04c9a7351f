using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Core
{
    /// <summary>
    /// A pipeline step over iso models: each model read from Source comes out through
    /// ProcessIsoModel.
    /// </summary>
    public abstract class IsoModelFilter : ControlledService, IFilter<IsoModel>
    {
        protected IsoModelFilter(Controller controller)
            : base(controller)
        {
        }

        public ISource<IsoModel> Source { get; set; }

        public virtual bool EndOfStream
        {
            get
            {
                if (Source == null)
                    throw new SourceNullException();
                return Source.EndOfStream;
            }
        }

        public virtual IsoModel Read()
        {
            if (Source == null)
                throw new SourceNullException();
            return ProcessIsoModel(Source.Read());
        }

        public abstract IsoModel ProcessIsoModel(IsoModel isomodel);
    }

    /// <summary>
    /// A step that makes any number of models of each model read (a split): the models made are
    /// kept and handed out one by one.
    /// </summary>
    public abstract class IsoModelCacheFilter : ControlledService, IFilter<IsoModel>
    {
        private readonly Queue<IsoModel> m_cache = new Queue<IsoModel>();

        protected IsoModelCacheFilter(Controller controller)
            : base(controller)
        {
        }

        public ISource<IsoModel> Source { get; set; }

        public virtual bool EndOfStream
        {
            get
            {
                Fill();
                return m_cache.Count == 0;
            }
        }

        public virtual IsoModel Read()
        {
            Fill();
            return m_cache.Dequeue();
        }

        public abstract IEnumerable<IsoModel> ProcessIsoModel(IsoModel isomodel);

        public override void Terminate()
        {
            m_cache.Clear();
            base.Terminate();
        }

        private void Fill()
        {
            if (Source == null)
                throw new SourceNullException();
            while (m_cache.Count == 0 && !Source.EndOfStream)
            {
                foreach (IsoModel model in ProcessIsoModel(Source.Read()) ?? new IsoModel[0])
                    m_cache.Enqueue(model);
            }
        }
    }

    /// <summary>
    /// A step that needs all models at once: the first read pulls the whole source through
    /// ProcessIsoModel, then the models made are handed out one by one; once all are handed out, what
    /// the source has then (the next input file's models) is pulled the same way.
    /// </summary>
    public abstract class IsoModelPullFilter : ControlledService, IFilter<IsoModel>
    {
        private Queue<IsoModel> m_models;

        protected IsoModelPullFilter(Controller controller)
            : base(controller)
        {
        }

        public ISource<IsoModel> Source { get; set; }

        public virtual bool EndOfStream
        {
            get
            {
                Pull();
                return m_models.Count == 0;
            }
        }

        public virtual IsoModel Read()
        {
            Pull();
            return m_models.Dequeue();
        }

        public abstract IEnumerable<IsoModel> ProcessIsoModel(IEnumerable<IsoModel> isomodels);

        public override void Terminate()
        {
            m_models = null;
            base.Terminate();
        }

        private void Pull()
        {
            if (Source == null)
                throw new SourceNullException();
            if (m_models != null && (m_models.Count > 0 || Source.EndOfStream))
                return;
            var models = new List<IsoModel>();
            while (!Source.EndOfStream)
                models.Add(Source.Read());
            m_models = new Queue<IsoModel>(ProcessIsoModel(models));
        }
    }

    /// <summary>
    /// Logs (debug) the entry into a method and, when disposed, the time spent in it.
    /// </summary>
    public sealed class IsoTrace : IDisposable
    {
        private readonly ILogger m_logger;
        private readonly string m_method;
        private readonly System.Diagnostics.Stopwatch m_watch = System.Diagnostics.Stopwatch.StartNew();

        public IsoTrace(Controller controller, System.Reflection.MethodBase method)
        {
            m_method = method == null ? "?" : method.DeclaringType?.Name + "." + method.Name;
            m_logger = controller?.Log.GetLogger(method?.DeclaringType ?? typeof(IsoTrace));
            m_logger?.Message(LogLevel.Debug, "> " + m_method);
        }

        public void Dispose()
        {
            m_logger?.Message(LogLevel.Debug, $"< {m_method} ({m_watch.ElapsedMilliseconds} ms)");
        }
    }

    /// <summary>
    /// Marks an entity factory method with the component type it makes entities of (subtypes included).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ComponentTypeAttribute : Attribute
    {
        public ComponentTypeAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }
}
