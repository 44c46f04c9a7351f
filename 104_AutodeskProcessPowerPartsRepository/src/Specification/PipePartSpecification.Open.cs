using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    public partial class PipePartSpecification
    {
        /// <summary>Opens a spec; read-only, its changes wait for AcceptChanges (088 calls it).</summary>
        public static PipePartSpecification OpenSpecification(string fileName, bool readOnly)
        {
            PipePartSpecification specification = OpenSpecification(fileName);
            specification.AutoAccept = !readOnly;
            return specification;
        }
    }
}
