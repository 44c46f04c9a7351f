namespace Autodesk.Plant.UnifiedLogging.Entities
{
    /// <summary>
    /// What a span records about one call the plant clients make to a service they depend on.
    /// </summary>
    public abstract class DependentServiceLog
    {
        /// <summary>
        /// The service called, as the span's component.
        /// </summary>
        public abstract string ServiceName { get; }

        /// <summary>
        /// The call made, as the span's method name.
        /// </summary>
        public string MethodName { get; set; }
    }

    /// <summary>
    /// A call to the object storage service (OSS).
    /// </summary>
    public class OSSServiceLog : DependentServiceLog
    {
        public override string ServiceName => "OSS";
    }
}
