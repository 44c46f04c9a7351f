using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.PartsRepository.Specification;

namespace Autodesk.ProcessPower.PnIDUi
{
    /// <summary>
    /// The P&amp;ID UI's open specs, by spec name (without case).
    /// </summary>
    public static partial class SpecUtils
    {
        private static readonly Dictionary<string, PipePartSpecification> s_specs = new Dictionary<string, PipePartSpecification>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Drops the open copy of the spec, so the next use reads the spec file anew.
        /// </summary>
        public static void ReloadSpec(string specName)
        {
            PipePartSpecification spec;
            if (specName != null && s_specs.TryGetValue(specName, out spec))
            {
                s_specs.Remove(specName);
                spec.Dispose();
            }
        }
    }
}
