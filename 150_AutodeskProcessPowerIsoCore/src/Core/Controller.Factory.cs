using Autodesk.ProcessPower.Iso.Core.Service;

namespace Autodesk.ProcessPower.Iso.Core
{
    public partial class Controller
    {
        private SymbolService _symbol;

        /// <summary>
        /// The blocks and styles the drawings' entities take, from the configured drawing template.
        /// </summary>
        public SymbolService Symbol => _symbol ?? (_symbol = new SymbolService(this));
    }
}
