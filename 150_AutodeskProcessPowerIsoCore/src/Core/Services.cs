using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.Iso.Core.Service;

namespace Autodesk.ProcessPower.Iso.Core
{
    /// <summary>
    /// A part of the iso pipeline that is set up before a run and torn down after it.
    /// </summary>
    public interface IService
    {
        bool IsInitialized { get; }

        void Init();

        void Terminate();
    }

    /// <summary>
    /// A stream of items read one at a time until EndOfStream.
    /// </summary>
    public interface ISource<T>
    {
        bool EndOfStream { get; }

        T Read();
    }

    /// <summary>
    /// A pipeline step: reads its Source and hands on what it makes of each item.
    /// </summary>
    public interface IFilter<T> : ISource<T>, IService
    {
        ISource<T> Source { get; set; }
    }

    /// <summary>
    /// The pipeline's end: Write reads the whole Source.
    /// </summary>
    public interface IWriter<T> : IService
    {
        ISource<T> Source { get; set; }

        void Write();
    }

    public interface IFileWriter<T> : IWriter<T>
    {
        string OutputPath { get; set; }

        IEnumerable<string> GeneratedFiles { get; }
    }

    public class SourceNullException : InvalidOperationException
    {
        public SourceNullException()
            : base("The source is not set.")
        {
        }
    }

    public class OutputNotSpecifiedException : InvalidOperationException
    {
        public OutputNotSpecifiedException()
            : base("The output path is not set.")
        {
        }
    }

    public class ServiceNotInitializedException : InvalidOperationException
    {
        public ServiceNotInitializedException()
            : this("The service")
        {
        }

        public ServiceNotInitializedException(string service)
            : base(service + " is not initialized.")
        {
        }
    }

    /// <summary>
    /// A source over items queued beforehand.
    /// </summary>
    public class QueueSource<T> : ControlledService, ISource<T>
    {
        private readonly Queue<T> m_items = new Queue<T>();

        public QueueSource(Controller controller)
            : base(controller)
        {
        }

        public void Enqueue(T item) => m_items.Enqueue(item);

        public bool EndOfStream => m_items.Count == 0;

        public T Read() => m_items.Dequeue();
    }

    /// <summary>
    /// Hands the whole source to each of its writers in turn, all writing under its OutputPath.
    /// </summary>
    public class CompositeFileWriter<T> : ControlledService, IFileWriter<T>
    {
        public CompositeFileWriter(Controller controller)
            : base(controller)
        {
        }

        public List<IWriter<T>> Writers { get; } = new List<IWriter<T>>();

        public ISource<T> Source { get; set; }

        public string OutputPath { get; set; }

        public IEnumerable<string> GeneratedFiles
        {
            get
            {
                foreach (IFileWriter<T> writer in Writers.OfType<IFileWriter<T>>())
                    foreach (string file in writer.GeneratedFiles)
                        yield return file;
            }
        }

        public override void Init()
        {
            foreach (IWriter<T> writer in Writers)
                writer.Init();
            base.Init();
        }

        public override void Terminate()
        {
            foreach (IWriter<T> writer in Writers)
                writer.Terminate();
            base.Terminate();
        }

        public void Write()
        {
            if (Source == null)
                throw new SourceNullException();

            var items = new List<T>();
            while (!Source.EndOfStream)
                items.Add(Source.Read());

            foreach (IWriter<T> writer in Writers)
            {
                var queue = new QueueSource<T>(Controller);
                items.ForEach(queue.Enqueue);
                writer.Source = queue;
                if (writer is IFileWriter<T> fileWriter)
                    fileWriter.OutputPath = OutputPath;
                writer.Write();
            }
        }
    }
}
