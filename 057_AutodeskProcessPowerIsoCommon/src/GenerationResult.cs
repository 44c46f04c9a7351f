/*
 * Carries an operation's status and its output file paths; the list is never null, because the
 * constructors create it before copying.
 */
using System.Collections.Generic;
namespace Autodesk.ProcessPower.Iso.Common
{
    public class GenerationResult : OperationResult
    {
        public List<string> OutputFilePaths { get; set; }
        public GenerationResult()
        {
            this.OutputFilePaths = new List<string>();
        }

        public GenerationResult(bool status, IEnumerable<string> outputPaths):this()
        {
            this.Status = status;
            // A null path list leaves OutputFilePaths empty.
            if (outputPaths != null)
            {
                foreach (var path in outputPaths)
                {
                    this.OutputFilePaths.Add( path);
                }
            }
        }
    }
}
