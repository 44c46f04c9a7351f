/*
 * Runs in the engine process as a WCF service and turns the tuple results of the inherited base
 * engine into the result objects sent back over the pipe. With InstanceContextMode.Single, one
 * instance serves every call.
 */
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.ServiceModel;
using Autodesk.ProcessPower.Iso.Common;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Service;

namespace Autodesk.ProcessPower.Iso.Runtime
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class IsoEngine : AbstractIsoEngine, IIsoEngine
    {
        [HandleProcessCorruptedStateExceptions]
        public GenerationResult ProcessInput(string inputPath, string outputPath)
        {
            var processResult = BaseProcessInput(inputPath, outputPath);

            // A null file collection from the base stays null rather than becoming an empty list,
            // and each returned file is reduced to its Path.
            List<string> resultFiles = null;
            if (processResult.Item2 != null)
            {
                resultFiles = new List<string>();
                foreach (var file in processResult.Item2)
                {
                    resultFiles.Add(file.Path);
                }
            }

            return new GenerationResult(processResult.Item1, resultFiles);
        }

        [HandleProcessCorruptedStateExceptions]
        public OperationResult SetConfig(string configPath, IsoConfigOverrides overrides)
        {
            var result = BaseSetConfig(configPath, overrides);
            return new OperationResult(result.Item1, result.Item2);
        }

        /// <summary>
        /// Explicit implementation that forwards the contract's Shutdown to the inherited Shutdown.
        /// </summary>
        void IIsoEngine.Shutdown()
        {
            Shutdown();
        }
    }
}
