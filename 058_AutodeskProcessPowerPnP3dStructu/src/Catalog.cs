/*
 * Catalog has only an empty public constructor and holds no state.
 */
using System.Runtime.CompilerServices;

namespace Autodesk.ProcessPower.PnP3dStructureObjects
{
    public class Catalog
    {
        /// <summary>
        /// Constructor 
        /// </summary>
        public Catalog()
        {

        }
    }
}
