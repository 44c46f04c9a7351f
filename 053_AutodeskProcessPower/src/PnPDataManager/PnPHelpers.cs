using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Autodesk.ProcessPower.PnPDataManager
{
    /// <summary>Where the data manager finds the assemblies of its extensions.</summary>
    internal static class PnPHelpers
    {
        /// <summary>
        /// The path of the assembly file: in this assembly's folder, else in the folder of an assembly already loaded;
        /// null when none holds it.
        /// </summary>
        public static string FindAssemblyFile(string assemblyName)
        {
            return new[] { Assembly.GetExecutingAssembly() }.Concat(AppDomain.CurrentDomain.GetAssemblies())
                .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                .Select(a => Path.Combine(Path.GetDirectoryName(a.Location), assemblyName))
                .FirstOrDefault(File.Exists);
        }
    }
}
