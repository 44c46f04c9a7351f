using Autodesk.Plant.UnifiedLogging.Entities;

namespace Autodesk.Plant.UnifiedLogging
{
    public static class DependentServiceLogFactory
    {
        /// <summary>
        /// A log of one call to the service T stands for.
        /// </summary>
        public static T Create<T>(string methodName) where T : DependentServiceLog, new()
        {
            return new T { MethodName = methodName };
        }
    }
}
