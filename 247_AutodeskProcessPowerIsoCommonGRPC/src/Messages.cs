namespace Autodesk.ProcessPower.Iso.Common.gRPC
{
    /// <summary>An empty request or reply.</summary>
    public class EmptyMessage
    {
    }

    /// <summary>A new per-input time-out for the service (ms, as text).</summary>
    public class TimeoutMessage
    {
        public string Timeout { get; set; }
    }

    /// <summary>A job to queue: the job as JSON (Id, ConfigFilePath, Overrides, Items).</summary>
    public class EnqueueJobRequest
    {
        public string Job { get; set; }
    }

    /// <summary>What a subscriber asks the service to do.</summary>
    public class ActionMessage
    {
        public EnqueueJobRequest EnqueueJob { get; set; }
    }

    /// <summary>A job the service reports back: the job as JSON with each item's results.</summary>
    public class JobMessage
    {
        public string JobData { get; set; }
    }
}
