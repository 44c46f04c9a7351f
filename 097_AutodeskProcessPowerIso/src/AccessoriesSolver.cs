/*
 * Pipeline filter that returns the iso model it receives, the same instance, without reading or
 * changing it.
 */
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso
{
    public class AccessoriesSolver : IsoModelFilter
    {
        public AccessoriesSolver(Controller controller)
            : base(controller)
        { }

        public override Autodesk.ProcessPower.Iso.Data.IsoModel ProcessIsoModel(IsoModel isomodel)
        {
            return isomodel;
        }
    }
}
