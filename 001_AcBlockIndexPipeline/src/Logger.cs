namespace AcBlockIndexPipeline
{
    /// <summary>
    /// The pipeline's progress log, one per process; written to the console only when Verb is set.
    /// </summary>
    internal class Logger
    {
        private static readonly Lazy<Logger> lazy = new Lazy<Logger>(() => new Logger());

        public static Logger Instance { get { return lazy.Value; } }

        public bool Verb { get; set; }

        public void Log(string message)
        {
            if (Verb)
                Console.WriteLine(message);
        }
    }
}
