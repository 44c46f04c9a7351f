using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnIDServices
{
    /// <summary>The P&amp;ID services of the current project: its P&amp;ID part and that part's symbol and style drawing.</summary>
    public class Services
    {
        private readonly Project m_part;

        private Services(Project part) { m_part = part; }

        /// <summary>The services of the current project's loaded P&amp;ID part; null when there is none.</summary>
        public static Services GetServices()
        {
            Project part = PlantApplication.ProjectPart("PnId");
            return part == null || !part.Isloaded() ? null : new Services(part);
        }

        public Project GetProjectPart() => m_part;

        /// <summary>The part's symbol and style cache drawing.</summary>
        public Database GetSymbolAndStyleCacheFile() => m_part.SymbolAndStyleDwg;
    }
}
