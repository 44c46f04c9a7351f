using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.ObjectManager
{
    /// <summary>
    /// The base of the plant 3D class mappings: holds the map of plant classes to the classes of
    /// another schema, which a derived mapping loads into m_pnpMap.
    /// </summary>
    public class PnP3dClassMapping
    {
        protected PnPMap m_pnpMap;

        /// <summary>
        /// Drops every class map of the mapping.
        /// </summary>
        public virtual void Clear()
        {
            if (m_pnpMap != null)
                m_pnpMap.ClassPropertyMaps.Clear();
        }
    }
}
