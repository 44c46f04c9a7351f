using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Core.Service;

namespace Autodesk.ProcessPower.Iso.Common
{
    /// <summary>
    /// Public face of the engine; it turns the tuple results of the base class into result objects.
    /// </summary>
    public class IsoEngine : AbstractIsoEngine
    {
        /// <summary>
        /// Processes input asynchronously to generate output.
        /// </summary>
        /// <param name="inputPath">The input file path.</param>
        /// <param name="outputPath">The output folder path.</param>
        /// <returns>A task that represents the output file paths if the operation succeeds. Otherwise null.</returns>
        public async Task<GenerationResult> ProcessInput(string inputPath, string outputPath)
        {
            // Output file GUIDs are dropped here; only the paths reach the GenerationResult, and a
            // failed run gives an empty list.
            var result = await BaseProcessInput(inputPath, outputPath);

            List<string> outputFilePaths = null;

            if (result.Item2 != null)
            {
                outputFilePaths = new List<string>();
                foreach (var file in result.Item2)
                {
                    outputFilePaths.Add(file.Path);
                }
            }

            return new GenerationResult(result.Item1, outputFilePaths);
        }

        /// <summary>
        /// Sets the ISO configuration file.
        /// </summary>
        /// <param name="configPath">The configuration file path.</param>
        /// <param name="overrides">The configuration overrides.</param>
        /// <returns>The set operations result.</returns>
        public OperationResult SetConfig(string configPath, IsoConfigOverrides overrides)
        {
            var result = BaseSetConfig(configPath, overrides);

            // Tuple items are status, log file path and output log file path, in that order.
            return new OperationResult(result.Item1, result.Item2, result.Item3);
        }
    }
}
