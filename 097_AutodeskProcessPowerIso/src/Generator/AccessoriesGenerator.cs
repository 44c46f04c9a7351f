/*
 * Returns the given IsoModel unchanged as a filter step, wrapping the call in an IsoTrace scope
 * built from the controller.
 */
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Generator
{
    public class AccessoriesGenerator : IsoModelFilter
    {
        public AccessoriesGenerator(Controller controller) : base (controller)
        {

        }

        public override IsoModel ProcessIsoModel(IsoModel isomodel)
        {
            // The using block disposes the trace when the return exits it.
            using (new IsoTrace(this.Controller, System.Reflection.MethodBase.GetCurrentMethod()))
            {


                return isomodel;
            }
        }
    }

}
