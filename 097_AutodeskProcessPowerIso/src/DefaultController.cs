/*
 * Controller whose constructor fills the filter list and sets the entity factory, so a new
 * instance is ready without further setup.
 */
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Factory;
using Autodesk.ProcessPower.Iso.Generator;
using Autodesk.ProcessPower.Iso.Solver;
using Autodesk.ProcessPower.Iso.Properties;
using Autodesk.ProcessPower.Iso.IO;

namespace Autodesk.ProcessPower.Iso
{
    /// <summary>
    /// Default Controller class
    /// </summary>
    public class DefaultController : Controller
    {
        public DefaultController()
            : base()
        {
            // Filters are registered in this order: config theme, geometry, data, then generator;
            // anything walking Filters sees them in this sequence.
            Filters.Add(new ConfigThemeSolver(this));
            Filters.Add(new GeomSolver(this));
            Filters.Add(new DataSolver(this));
            Filters.Add(new GeneratorBlock(this));

            // The factory is bound to this same controller instance.
            EntityFactory = new IsoEntityFactory(this, false);
        }
    }
}
