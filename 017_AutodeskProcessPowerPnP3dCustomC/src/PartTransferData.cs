/*
 * Carries a part, an optional second part and a flag saying whether they come from a catalog; the
 * combination subclass also keeps a list of optional parts.
 */
using Autodesk.ProcessPower.PartsRepository;

using Autodesk.ProcessPower.PartsRepository.Catalog;

using System.Collections;



namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class PartTransferData
    {
        bool m_bCatalogPart;
        Part m_Part;
        Part m_OPart;
        public bool IsCatalogPart { get { return m_bCatalogPart; } set { m_bCatalogPart = value; } }
        public Part Part { get { return m_Part; } set { m_Part = value; } }
        public Part OptionalPart { get { return m_OPart; } set { m_OPart = value; } }
        /// <summary>
        /// Uses as, so this is null whenever the stored part is null or not a CatalogPart,
        /// regardless of IsCatalogPart.
        /// </summary>
        public CatalogPart CatalogPart { get { return m_Part as CatalogPart; } }
        public CatalogPart OptionalCatalogPart { get { return m_OPart as CatalogPart; } }

        public PartTransferData()
        {
        }

        public PartTransferData(Part P, bool IsCatalogPart)
        {
            m_Part = P;
            m_bCatalogPart = IsCatalogPart;
        }
        
        public PartTransferData(Part P, Part OP, bool IsCatalogPart)
        {
            m_Part = P;
            m_OPart = OP;
            m_bCatalogPart = IsCatalogPart;
        }
    }

    public class CombinationPartData : PartTransferData
    {
        ArrayList m_OptionalParts;

        public CombinationPartData()
        {
        }

        /// <summary>
        /// Sets Part through the base property; OptionalPart stays null and IsCatalogPart stays
        /// false, and the list reference is kept as given rather than copied.
        /// </summary>
        public CombinationPartData(Part P, ArrayList OptionalParts)
        {
            Part = P;
            m_OptionalParts = OptionalParts;
        }
    }
}
