using System.Collections.Generic;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dDataLinks
{
    /// <summary>
    /// The 3D side of a piping part's data links manager: one per manager, its parts repository
    /// being the part's cache database seen as part tables.
    /// </summary>
    public partial class DataLinksManager3d
    {
        private static readonly Dictionary<DataLinksManager, DataLinksManager3d> s_managers = new Dictionary<DataLinksManager, DataLinksManager3d>();

        private readonly DataLinksManager m_manager;
        private PartsRepository.PartsRepository m_repository;

        private DataLinksManager3d(DataLinksManager manager)
        {
            m_manager = manager;
        }

        /// <summary>The 3D manager of the given data links manager (made once); null for none.</summary>
        public static DataLinksManager3d Get3dManager(DataLinksManager manager)
        {
            if (manager == null)
                return null;
            DataLinksManager3d manager3d;
            if (!s_managers.TryGetValue(manager, out manager3d))
            {
                manager3d = new DataLinksManager3d(manager);
                s_managers[manager] = manager3d;
            }
            return manager3d;
        }

        public PartsRepository.PartsRepository ProjectPartsRepository
        {
            get
            {
                if (m_repository == null)
                    m_repository = PartsRepository.PartsRepository.AttachedRepository(m_manager.GetPnPDatabase(), false);
                return m_repository;
            }
        }
    }
}
