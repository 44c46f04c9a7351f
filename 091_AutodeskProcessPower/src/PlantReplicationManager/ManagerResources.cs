/*
 * Looks up the replication manager's user-facing strings by name from the assembly's embedded
 * resources. Each property reads its string fresh on every access, so a change to Culture applies
 * to the next read.
 */
using System.Globalization;
using System.Resources;

namespace Autodesk.ProcessPower.PlantReplicationManager
{
    /// <summary>
    /// The manager's strings, from ManagerResources.resx.
    /// </summary>
    internal static class ManagerResources
    {
        /// <summary>
        /// The base name must match the embedded resource's full name in this assembly, or every
        /// lookup fails at run time.
        /// </summary>
        private static ResourceManager s_resourceManager = new ResourceManager("Autodesk.ProcessPower.PlantReplicationManager.ManagerResources", typeof(ManagerResources).Assembly);

        /// <summary>
        /// When left null, ResourceManager looks strings up in the current UI culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// GetString returns null when the name is missing from the resources.
        /// </summary>
        internal static string ConnectionSuccessful { get { return s_resourceManager.GetString("ConnectionSuccessful", Culture); } }
        internal static string ConnectionFailed { get { return s_resourceManager.GetString("ConnectionFailed", Culture); } }
        internal static string ConnectionTest { get { return s_resourceManager.GetString("ConnectionTest", Culture); } }
        internal static string DatabaseExists { get { return s_resourceManager.GetString("DatabaseExists", Culture); } }
        internal static string ReplicaCreated { get { return s_resourceManager.GetString("ReplicaCreated", Culture); } }
        internal static string ReplicaFailed { get { return s_resourceManager.GetString("ReplicaFailed", Culture); } }
        internal static string ManagerTitle { get { return s_resourceManager.GetString("ManagerTitle", Culture); } }
    }
}
