/*
 * Typed named collection of P3dGeomPropertyPair items; all its behaviour comes from
 * PnPGenericNamedCollection, and it adds only a constructor that creates it empty.
 */
using System;

using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.ObjectManager;

namespace Autodesk.ProcessPower.PnP3dContentMigration
{
    [Serializable]
    public class P3dGeomPropertyPairCollection : PnPGenericNamedCollection<P3dGeomPropertyPair>
    {
        #region Constructors (1)

        public P3dGeomPropertyPairCollection()
        {
        }

        #endregion Constructors
    }
}
